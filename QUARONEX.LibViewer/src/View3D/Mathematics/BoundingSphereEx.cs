/*
 * Returns whichever sphere contains the other, or else builds one enclosing both.
 */
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Mathematics;

public static class BoundingSphereEx
{
    /// <summary>The smallest sphere holding both spheres.</summary>
    public static void Merge(in BoundingSphere value1, in BoundingSphere value2, out BoundingSphere result)
    {
        var difference = value2.Center - value1.Center;
        var length = difference.Length();
        if (value1.Radius >= length + value2.Radius)
        {
            result = value1;
            return;
        }

        if (value2.Radius >= length + value1.Radius)
        {
            result = value2;
            return;
        }

        // For example, centers at x=0 and x=10 with radii 1 and 3 give radius 7 and center x=6,
        // spanning -1 to 13. Equal centers always pass a containment test above, so length is
        // nonzero here.
        var radius = (length + value1.Radius + value2.Radius) * 0.5f;
        var center = value1.Center + difference * ((radius - value1.Radius) / length);
        result = new BoundingSphere(center, radius);
    }
}
