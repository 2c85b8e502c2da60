/*
 * Holds one ground control point, fixed at construction: an identifier, a 2D position in the
 * raster file, its 3D map position and free text.
 */
namespace QUARONEX.LibGo.Raster
{
    using Vector;

    public class RasterGCP
    {
        public readonly DVector2 FileCoordinate;
        public readonly DVector3 MapCoordinate;
        public readonly string ID;
        public readonly string Info;

        public RasterGCP(string id, DVector2 fileCoordinate, DVector3 mapCoordinate, string info)
        {
            FileCoordinate=fileCoordinate;
            MapCoordinate=mapCoordinate;
            ID=id;
            Info=info;
        }
    }
}
