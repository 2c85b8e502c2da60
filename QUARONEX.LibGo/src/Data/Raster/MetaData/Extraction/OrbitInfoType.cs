/*
 * Names three orbit identifier kinds, PathID, RowID and OrbitID, numbered 0 to 2 by default.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    public enum OrbitInfoType { PathID, RowID, OrbitID };
}
