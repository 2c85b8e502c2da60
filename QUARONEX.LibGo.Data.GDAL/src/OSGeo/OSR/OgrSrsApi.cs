/*
 * Declares extern bindings into the native gdal library for spatial references and coordinate
 * transformations, with no managed logic of its own. Inputs arrive as SpatialReference,
 * CoordinateTransformation or CoordinateTransformationOptions arguments, while creating calls
 * return raw OGRSpatialReferenceH or OGRCoordinateTransformationH values, released with OSRRelease
 * or OCTDestroyCoordinateTransformation. Strings go in as byte arrays that native code reads up to
 * a zero byte, and come out as byte pointers. Results are OGRErr codes, or ints where nonzero
 * means true.
 */
using System.Runtime.InteropServices;
using QUARONEX.LibGo.CoordinateSystems;
using OSGeo.OGR;

namespace OSGeo.OSR
{
    /// <summary>
    /// Provides static methods for P/Invoke calls to C API provided by gdal_srs_api.h
    /// </summary>
    internal static class OgrSrsApi
    {
        /// <summary>
        /// Takes a NULL-terminated array of NUL-terminated paths, which replaces the directories
        /// PROJ searches for its database.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void OSRSetPROJSearchPaths(byte** papszPaths);

        /// <summary>
        /// The returned NULL-terminated list belongs to the caller, who frees it with CSLDestroy
        /// after reading.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte** OSRGetPROJSearchPaths();

        /// <summary>
        /// In 64-bit processes CallingConvention is ignored; on 32-bit Windows it must match how
        /// the native function was built, or the stack is left unbalanced after the call.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern void OCTDestroyCoordinateTransformation(OGRCoordinateTransformationH hCT);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)] // OGRCoordinateTransformationH 
        internal static extern OGRCoordinateTransformationH OCTNewCoordinateTransformation(OSGeo.OSR.SpatialReference hSourceSRS, OSGeo.OSR.SpatialReference hTargetSRS);

        /// <summary>
        /// Transforms nCount points in place through three parallel arrays; z may be null for 2D
        /// data, and the result is nonzero only if every point succeeded.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe int OCTTransform(CoordinateTransformation hCT,
            int nCount, double* x, double* y, double* z);

        /// <summary>
        /// Also writes one flag per point into pabSuccess, which needs room for nCount ints; with
        /// three points where the second fails, it holds 1, 0, 1.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe int OCTTransformEx(CoordinateTransformation hCT,
            int nCount, double* x, double* y, double* z, int* pabSuccess);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRAutoIdentifyEPSG(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRAddGuessedTOWGS84(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)] // OGRSpatialReferenceH
        internal static extern OGRSpatialReferenceH OSRClone(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)] // OGRSpatialReferenceH
        internal static extern OGRSpatialReferenceH OSRCloneGeogCS(
            SpatialReference hSource);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)] // OGRCoordinateTransformationH
        internal static extern OGRCoordinateTransformationH OCTClone(
            CoordinateTransformation hTransform);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OSRAxisMappingStrategy OSRGetAxisMappingStrategy(SpatialReference hSRS);

        /// <summary>
        /// Writes the length to pnCount and returns an array owned by the spatial reference, never
        /// freed here; entries are 1-based SRS axis numbers, negative when inverted, so {2, 1}
        /// swaps the first two axes.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int* OSRGetDataAxisToSRSAxisMapping(SpatialReference hSRS, int* pnCount);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRGetAxesCount(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern OGRErr OSRSetAxes(SpatialReference hSRS,
            byte[] pszTargetKey, byte[] pszXAxisName, OGRAxisOrientation eXAxisOrientation,
            byte[] pszYAxisName, OGRAxisOrientation eYAxisOrientation);

        /// <summary>
        /// iAxis counts from zero; the returned name points into the spatial reference, is null
        /// when the axis is absent, and is not freed.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OSRGetAxis(SpatialReference hSRS,
            byte[] pszTargetKey, int iAxis, out OGRAxisOrientation peOrientation);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OSRSetAxisMappingStrategy(SpatialReference hSRS,
            OSRAxisMappingStrategy strategy);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSREPSGTreatsAsLatLong(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSREPSGTreatsAsNorthingEasting(SpatialReference hSRS);

        /// <summary>
        /// On success ppszResult gets a newly allocated string that the caller frees with CPLFree;
        /// nonzero bSimplify strips AXIS, AUTHORITY and EXTENSION nodes.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe OGRErr OSRExportToPrettyWkt(SpatialReference hSRS,
            out byte* ppszResult, int bSimplify);

        /// <summary>
        /// The string written to ppszResult is owned and freed by the caller, as with
        /// OSRExportToPrettyWkt.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe OGRErr OSRExportToWkt(SpatialReference hSRS,
            out byte* ppszResult);

        /// <summary>
        /// pszName is a node path such as PROJCS|GEOGCS|DATUM and iChild a zero-based child index;
        /// the result points into the spatial reference, or is null if absent.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe byte* OSRGetAttrValue(SpatialReference hSRS,
            byte[] pszName, int iChild);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OSRGetAuthorityCode(SpatialReference hSRS,
            byte[] pszTargetKey);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OSRGetAuthorityName(SpatialReference hSRS,
            byte[] pszTargetKey);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double OSRGetInvFlattening(SpatialReference hSRS,
            out OGRErr pnErr);

        /// <summary>
        /// Returns the factor to metres, for example 0.3048 for feet; ppszName points to a unit
        /// name held by the spatial reference and is not freed.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe double OSRGetLinearUnits(SpatialReference hSRS
            , out byte* ppszName);

        /// <summary>
        /// When the parameter is absent, the call returns dfDefaultValue and sets pnErr to a
        /// failure code.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double OSRGetProjParm(SpatialReference hSRS,
            byte[] pszName, double dfDefaultValue, out OGRErr pnErr);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double OSRGetSemiMajor(SpatialReference hSRS,
            out OGRErr pnErr);

        /// <summary>
        /// Copies up to nCoeffCount coefficients, at most seven, into padfCoeff, which must hold
        /// that many; it fails when the definition has no TOWGS84 values.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRGetTOWGS84(SpatialReference hSRS,
            double[] padfCoeff, int nCoeffCount);

        /// <summary>
        /// Returns the zone, or 0 when the system is not UTM; zone 33 north gives 33 with pbNorth
        /// nonzero.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRGetUTMZone(SpatialReference hSRS, out int pbNorth);

        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern OGRErr OSRImportFromEPSG(SpatialReference hSRS, int nCode);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OSRImportFromESRI(SpatialReference hSRS, byte** papszPrj);

        /// <summary>
        /// One NUL-terminated string may hold several definition forms, such as EPSG:4326, WKT or a
        /// PROJ string.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)]
        internal static extern OGRErr OSRSetFromUserInput(SpatialReference hSRS, byte[] pszDef);


        /// <summary>
        /// These OSRIs predicates return nonzero for true and zero for false.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsCompound(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsGeocentric(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsGeographic(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsLocal(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsProjected(SpatialReference hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsSame(SpatialReference hSRS1, SpatialReference hSRS2);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int OSRIsSameEx(SpatialReference hSRS1, SpatialReference hSRS2, byte** papszOptions);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsSameGeogCS(SpatialReference hSRS1, SpatialReference hSRS2);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsSameVertCS(SpatialReference hSRS1, SpatialReference hSRS2);


        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRIsVertical(SpatialReference hSRS);

        /// <summary>
        /// A null pszWKT creates an empty spatial reference; the returned handle starts with a
        /// reference count of one.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.StdCall)] // OGRSpatialReferenceH 
        internal static extern OGRSpatialReferenceH OSRNewSpatialReference(byte[] pszWKT);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OSRReference(SpatialReference hSRS);

        /// <summary>
        /// Decrements the reference count and destroys the object at zero; after one OSRReference
        /// on a new handle, two OSRRelease calls are needed.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OSRRelease(OGRSpatialReferenceH hSRS);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRSetAuthority(SpatialReference hSRS,
            byte[] pszTargetKey, byte[] pszAuthority, int nCode);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRSetProjCS(SpatialReference hSRS, byte[] pszName);

        /// <summary>
        /// Seven-parameter datum shift: translations in metres, rotations in arc seconds, then
        /// scale difference in parts per million.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRSetTOWGS84(SpatialReference hSRS, double dfDX, double dfDY, double dfDZ,
            double dfEX, double dfEY, double dfEZ, double dfPPM);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRSetUTM(SpatialReference hSRS, int nZone, int bNorth);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRSetWellKnownGeogCS(SpatialReference hSRS, byte[] pszName);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRDemoteTo2D(SpatialReference hSRS, byte[] pszName);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OSRPromoteTo3D(SpatialReference hSRS, byte[] pszName);

        /// <summary>
        /// Returns nonzero when an area of use is known, writing four degree bounds and pointing
        /// ppszAreaName at a name owned by the spatial reference.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int OSRGetAreaOfUse(SpatialReference hSRS, double* pdfWestLongitudeDeg,
            double* pdfSouthLatitudeDeg, double* pdfEastLongitudeDeg, double* pdfNorthLatitudeDeg, byte** ppszAreaName);

        /// <summary>
        /// Returns matches sorted by falling confidence, with the count in pnEntries and per-entry
        /// confidences from 0 to 100, which the caller frees with CPLFree.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRSpatialReferenceH* OSRFindMatches(SpatialReference hSRS, byte** papszOptions,
            int* pnEntries, int** ppanMatchConfidence);

        /// <summary>
        /// Frees every handle in an OSRFindMatches result and the array itself.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void OSRFreeSRSArray(OGRSpatialReferenceH* pahSRS);

        /// <summary>
        /// Options are created here, set with the two setters below, passed to
        /// OCTNewCoordinateTransformationEx, then freed with
        /// OCTDestroyCoordinateTransformationOptions.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRCoordinateTransformationOptionsH OCTNewCoordinateTransformationOptions();

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OCTCoordinateTransformationOptionsSetOperation(CoordinateTransformationOptions hOptions, byte[] pszCO, int bReverseCO);

        /// <summary>
        /// Bounds are in degrees; west may exceed east for an area crossing the antimeridian, as
        /// with west 170 and east -170.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OCTCoordinateTransformationOptionsSetAreaOfInterest(CoordinateTransformationOptions hOptions, double dfWestLongitudeDeg, double dfSouthLatitudeDeg, double dfEastLongitudeDeg, double dfNorthLatitudeDeg);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OCTDestroyCoordinateTransformationOptions(OGRCoordinateTransformationOptionsH options);

        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRCoordinateTransformationH OCTNewCoordinateTransformationEx(SpatialReference hSourceSRS, SpatialReference hTargetSRS, CoordinateTransformationOptions hOptions);
    }
}
