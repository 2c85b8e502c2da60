/*
 * Keeps a fixed set of ground control points with the spatial reference of their map coordinates.
 * It exposes them as a sequence and derives the set for a raster window by moving their file
 * coordinates.
 */
namespace QUARONEX.LibGo.Raster
{
    using System.Collections;
    using System.Collections.Generic;
    using CoordinateSystems;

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

            // A null array becomes empty, so Count and enumeration work without null checks.
            if(Gcps==null)
                Gcps=new RasterGCP[0];
        }

        /// <summary>
        /// The same points for the part of the raster that starts at pixel indexExtent.Start: file
        /// coordinates shifted by that start.
        /// </summary>
        public RasterGCPs GetAdjustedGcps(Indices.IndexExtent indexExtent)
        {
            var gcps = new RasterGCP[Gcps.Length];
            for (int i = 0; i < gcps.Length; i++)
                gcps[i] = new RasterGCP(Gcps[i].ID, Gcps[i].FileCoordinate - new Vector.DVector2(indexExtent.Start.X, indexExtent.Start.Y), Gcps[i].MapCoordinate, Gcps[i].Info);
            return new RasterGCPs(gcps, SpatRef);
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
