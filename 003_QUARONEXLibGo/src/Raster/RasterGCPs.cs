namespace QUARONEX.LibGo.Raster
{
    using System.Collections;
    using System.Collections.Generic;
    using CoordinateSystems;

    /// <summary>
    /// Holds ground control points together with the spatial reference their map coordinates are
    /// expressed in.
    /// </summary>
    public class RasterGCPs : IEnumerable<RasterGCP>
    {
        public readonly RasterGCP[] Gcps;
        public readonly ISpatRef SpatRef;

        public int Count
        {
            get { return Gcps.Length; }
        }

        public RasterGCPs(RasterGCP[] gcps, ISpatRef spatRef)
        {
            Gcps=gcps;
            SpatRef=spatRef;

            // A null array becomes an empty one, so Count and enumeration never need a null check.
            if(Gcps==null)
                Gcps=new RasterGCP[0];
        }

        public IEnumerator<RasterGCP> GetEnumerator()
        {
            return ((IEnumerable<RasterGCP>) Gcps).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Gcps.GetEnumerator();
        }
    }
}
