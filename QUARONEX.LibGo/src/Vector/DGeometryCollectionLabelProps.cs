/*
 * Produces label anchor points and label parts by delegating to the children. When a single label
 * is requested, only the most significant part is asked: polygons take priority over lines, and
 * lines over the first child. Otherwise results from all children are concatenated lazily in child
 * order.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override IEnumerable<DVector2> LabelPoints
    {
        get
        {
            foreach (var geometry in Geometries)
            {
                foreach (var point in geometry.LabelPoints)
                {
                    yield return point;
                }
            }
        }
    }

    public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq)
    {
        // Recomputes GetMostSignificantPart on every call, which builds merged polygon or line
        // components first.
        if (onlyOne) return GetMostSignificantPart().EnumerateLabelPoints(true, minExtentDiagLenSq);
        // Children are asked with onlyOne false so each one yields all of its points.
        return Geometries.SelectMany(g => g.EnumerateLabelPoints(false, minExtentDiagLenSq));
    }

    public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq)
    {
        if (onlyOne) return GetMostSignificantPart().EnumerateRotatedLabelPoints(true, minExtentDiagLenSq);
        return Geometries.SelectMany(g => g.EnumerateRotatedLabelPoints(false, minExtentDiagLenSq));
    }

    /// <summary>
    /// Every child appends to the same list, with the caller's onlyOneLabel passed through
    /// unchanged.
    /// </summary>
    public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel)
    {
        foreach (var geometry in Geometries)
        {
            geometry.AddLabelParts(parts, onlyOneLabel);
        }
    }

    /// <summary>
    /// For a collection holding a point and a polygon, the polygon components win. A one-child
    /// collection defers to that child's own component extraction.
    /// </summary>
    public DGeometry GetMostSignificantPart()
    {
        var polygonComponents = GetPolygonComponents();
        if (polygonComponents != null) return polygonComponents;
        var lineComponents = GetLineComponents();
        if (lineComponents != null) return lineComponents;
        return Geometries[0]; // Point (or MultiPoint or GeometryCollection), return the 1st one.
    }
}
