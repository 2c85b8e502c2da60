/*
 * Computes height and Z ranges as min and max over the children's own values.
 */
using System;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override double MinHeight
    {
        get
        {
            // Starts at the extreme so the first child's value replaces it.
            double height = Double.MaxValue;
            foreach (var geometry in Geometries)
                height = Math.Min(height, geometry.MinHeight);
            return height;
        }
    }
    public override double MaxHeight
    {
        get
        {
            double height = Double.MinValue;
            foreach (var geometry in Geometries)
                height = Math.Max(height, geometry.MaxHeight);
            return height;
        }
    }

    public override double MinZ
    {
        get
        {
            // The Z bounds fold the same way, starting from the opposite extreme.
            double z = Double.MaxValue;
            foreach (var geometry in Geometries)
                z = Math.Min(z, geometry.MinZ);
            return z;
        }
    }
    public override double MaxZ
    {
        get
        {
            double z = Double.MinValue;
            foreach (var geometry in Geometries)
                z = Math.Max(z, geometry.MaxZ);
            return z;
        }
    }
}
