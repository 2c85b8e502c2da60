/*
 * Converts geometries between DGeometry and SQL Server's SqlGeometry in both directions, and uses
 * flags in a GeoOpCheckModeBase value to decide whether each result is repaired with MakeValid.
 */
using QUARONEX.LibGo.Vector;
using Microsoft.SqlServer.Types;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.SqlGeometry.Helpers;

internal static class ConversionHelpers
{
    internal static Microsoft.SqlServer.Types.SqlGeometry? ToSqlGeometry(
        this DGeometry geometry,
        GeoOpCheckModeBase geoOpCheckModeBase)
    {
        var sqlGeometry = SqlGeometryConverter.ToSqlGeometry(geometry, null);
        // MakeValid runs only when conversion produced a geometry and MSSQL_ValidateOutputs is
        // set; otherwise the converter's output is returned unchanged.
        if(sqlGeometry is not null && geoOpCheckModeBase.HasFlag(GeoOpCheckModeBase.MSSQL_ValidateOutputs))
        {
            sqlGeometry = sqlGeometry.MakeValid();
        }
        return sqlGeometry;
    }

    internal static DGeometry? ToDGeometry(
        this Microsoft.SqlServer.Types.SqlGeometry? sqlGeometry,
        GeoOpCheckModeBase geoOpCheckModeBase,
        ISpatRef? spatRef)
    {
        if(sqlGeometry is null)
        {
            return null;
        }
        // ForceValidator alone controls both the MakeValid repair before conversion and the
        // winding-order check afterwards.
        bool valid = geoOpCheckModeBase.HasFlag(GeoOpCheckModeBase.ForceValidator);
        if(valid)
        {
            sqlGeometry = sqlGeometry.MakeValid();
        }
        var geo = SqlGeometryConverter.FromSqlGeometry(sqlGeometry, spatRef); 
        if(valid && geo is not null)
        {
            geo = geo.GetWindingOrderChecked();
        }
        return geo;
    }
}
