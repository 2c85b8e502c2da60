using System;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace OSGeo.OSR;

public sealed class SpatialReference : System.Runtime.InteropServices.SafeHandle
{
    /// <summary>
    /// Each access creates a new instance with a zero handle that does not own anything, so
    /// releasing it never calls the native release.
    /// </summary>
    internal static SpatialReference Null => new SpatialReference();

    public override bool IsInvalid => handle == IntPtr.Zero;

    SpatialReference() : base(IntPtr.Zero, false)
    {
    }

    /// <summary>
    /// ownsHandle decides whether ReleaseHandle frees the native object; pass false when the
    /// pointer belongs to another owner.
    /// </summary>
    internal SpatialReference(OGRSpatialReferenceH cPtr, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
        SetHandle(cPtr.Pointer);
    }

    public SpatialReference(string wkt) : base(IntPtr.Zero, true)
    {
        Cpl.ResetLastError();
        try
        {
            var id = OgrSrsApi.OSRNewSpatialReference(QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(wkt));
            // A zero pointer is rejected here; CheckLastError in the finally still runs and may
            // raise the native error first.
            if (id.Pointer == IntPtr.Zero)
                throw new Exception("Could not create SpatialReference.");
            handle = id.Pointer;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Errors during release are logged and reported as false rather than thrown, since release
    /// runs during disposal or finalization.
    /// </summary>
    protected override bool ReleaseHandle()
    {
        try
        {
            Cpl.ResetLastError();
            try
            {
                OgrSrsApi.OSRRelease(new OGRSpatialReferenceH(handle));
                return true;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
        catch (Exception ex)
        {
            QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(ex);
            return false;
        }
    }

    internal bool TryAutoIdentifyEPSG()
    {
        Cpl.ResetLastError();
        var err = OgrSrsApi.OSRAutoIdentifyEPSG(this);
        // An unsupported SRS is an expected "not identified" result and returns false instead of
        // throwing; any other error code is raised.
        if(err != OGRErr.OGRERR_UNSUPPORTED_SRS)
            Ogr.CheckErrorCode(err);
        return err == OGRErr.OGRERR_NONE;
    }

    /// <summary>
    /// Failure is reported only as false; no error state is reset or checked.
    /// </summary>
    internal bool TryAddGuessedTOWGS84() => OgrSrsApi.OSRAddGuessedTOWGS84(this) == OGRErr.OGRERR_NONE;

    public SpatialReference Clone()
    {
        Cpl.ResetLastError();
        try
        {
            // The clone is owned by the new wrapper and released independently of this instance.
            return new SpatialReference(OgrSrsApi.OSRClone(this), true);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal SpatialReference CloneGeogCS()
    {
        Cpl.ResetLastError();
        try
        {
            return new SpatialReference(OgrSrsApi.OSRCloneGeogCS(this), true);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Determine whether this CRS should be treated as having lat/long
    /// coordinate ordering.
    /// 
    /// This function is the same as the C++ method
    /// OGRSpatialReference::EPSGTreatsAsLatLong()
    /// </summary>
    /// <returns></returns>
    public int EPSGTreatsAsLatLong()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSREPSGTreatsAsLatLong(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Returns whether northing, easting is the preferred axis ordering.
    ///
    /// This method should be consulted before using
    /// OSGeo.OSR.CoordinateTransformation.TransformPoint() when the northing/easting vs
    /// easting/northing is important.
    /// 
    /// Equivalent of the C++ OGRSpatialReference::EPSGTreatsAsNorthingEasting() method.
    /// </summary>
    /// <returns></returns>
    public int EPSGTreatsAsNorthingEasting()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSREPSGTreatsAsNorthingEasting(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Get the current axis mapping strategy
    /// </summary>
    /// <returns></returns>
    public OSRAxisMappingStrategy GetAxisMappingStrategy()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRGetAxisMappingStrategy(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Provide a mapping from the data/coordinate tuples to the CRS axes(as
    /// returned by GetAxis(), as they apply to the content of the aVal array).
    /// </summary>
    /// <returns></returns>
    public unsafe int[] GetDataAxisToSRSAxisMapping()
    {
        Cpl.ResetLastError();
        try
        {
            int len;
            // retPtr points into memory held by the native object, so it is copied out here and
            // not freed; len is written by the call and drives the array size.
            var retPtr = OgrSrsApi.OSRGetDataAxisToSRSAxisMapping(this, &len);
            var retArray = new int[len];
            for (int index = 0; index < retArray.Length; index++)
                retArray[index] = retPtr[index] - 1;
            return retArray;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public void SetAxes(string xAxisName, QUARONEX.LibGo.CoordinateSystems.OGRAxisOrientation xAxisOrientation, string yAxisName, QUARONEX.LibGo.CoordinateSystems.OGRAxisOrientation yAxisOrientation)
    {
        Cpl.ResetLastError();
        // The axis node key depends on the current system type, so axes of a geographic system are
        // set on GEOGCS and all others on PROJCS.
        var pszTargetKey = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(IsGeographic() > 0 ? "GEOGCS" : "PROJCS");
        var pszXAxisName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(xAxisName);
        var pszYAxisName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(yAxisName);
        var err = OgrSrsApi.OSRSetAxes(this, pszTargetKey, pszXAxisName, xAxisOrientation, pszYAxisName, yAxisOrientation);
        Ogr.CheckErrorCode(err);
    }

    public unsafe (string name, QUARONEX.LibGo.CoordinateSystems.OGRAxisOrientation orientation)[] GetDataAxis()
    {
        Cpl.ResetLastError();
        try
        {
            var axisCount = OgrSrsApi.OSRGetAxesCount(this);
            var retValue = new (string name, QUARONEX.LibGo.CoordinateSystems.OGRAxisOrientation orientation)[axisCount];
            // With zero axes an empty array is returned without querying axis names.
            if(axisCount > 0)
            {
                // Encoded once outside the loop; the same key is used to read every axis.
                var pszTargetKey = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(IsGeographic() > 0 ? "GEOGCS" : "PROJCS");
                for (int index = 0; index < retValue.Length; index++)
                {
                    var name = OgrSrsApi.OSRGetAxis(this, pszTargetKey, index, out var orentation);
                    retValue[index] = (QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(name), orentation);
                }
            }
            return retValue;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public void SetAxisMappingStrategy(OSRAxisMappingStrategy strategy)
    {
        Cpl.ResetLastError();
        try
        {
            OgrSrsApi.OSRSetAxisMappingStrategy(this, strategy);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public unsafe string? ExportToPrettyWkt(int simplify)
    {
        Cpl.ResetLastError();
        var err = OgrSrsApi.OSRExportToPrettyWkt(this, out var ppszReturn, simplify);
        // The string is copied before VSIFree and the error code is checked only after freeing, so
        // the native buffer is released even when an exception follows.
        var str = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(ppszReturn);
        CplApi.VSIFree(ppszReturn);
        Ogr.CheckErrorCode(err);
        return str;
    }

    public unsafe string? ExportToWkt()
    {
        Cpl.ResetLastError();
        var err = OgrSrsApi.OSRExportToWkt(this, out var ppszReturn);
        // Same order as ExportToPrettyWkt: copy, free the native buffer, then check the error
        // code.
        var str = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(ppszReturn);
        CplApi.VSIFree(ppszReturn);
        Ogr.CheckErrorCode(err);
        return str;
    }

    public unsafe string? GetAttrValue(string pszName, int iChild)
    {
        Cpl.ResetLastError();
        try
        {
            return QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(OgrSrsApi.OSRGetAttrValue(this, QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszName), iChild));
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal unsafe string? GetAuthorityCode(string pszTargetKey)
    {
        Cpl.ResetLastError();
        try
        {
            return QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(OgrSrsApi.OSRGetAuthorityCode(this, QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszTargetKey)));
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal unsafe string? GetAuthorityName(string pszTargetKey)
    {
        Cpl.ResetLastError();
        try
        {
            return QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(OgrSrsApi.OSRGetAuthorityName(this, QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszTargetKey)));
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal double GetInvFlattening()
    {
        Cpl.ResetLastError();
        var ret = OgrSrsApi.OSRGetInvFlattening(this, out var err);
        Ogr.CheckErrorCode(err);
        return ret;
    }
    
    internal unsafe double GetLinearUnits(out string? ppszName)
    {
        Cpl.ResetLastError();
        try
        {
            var ret = OgrSrsApi.OSRGetLinearUnits(this, out var ppszNamePtr);
            ppszName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(ppszNamePtr);
            return ret;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal double GetProjParm(string pszName, double dfDefaultValue)
    {
        Cpl.ResetLastError();
        var ret = OgrSrsApi.OSRGetProjParm(this, QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszName), dfDefaultValue, out var err);
        Ogr.CheckErrorCode(err);
        return ret;
    }

    internal double GetSemiMajor()
    {
        Cpl.ResetLastError();
        var ret = OgrSrsApi.OSRGetSemiMajor(this, out var err);
        Ogr.CheckErrorCode(err);
        return ret;
    }

    /// <summary>
    /// The buffer length passed is padfCoeff.Length, so the caller decides how many coefficients
    /// are filled.
    /// </summary>
    internal bool TryGetTOWGS84(double[] padfCoeff) => OgrSrsApi.OSRGetTOWGS84(this, padfCoeff, padfCoeff.Length) == OGRErr.OGRERR_NONE;

    internal int GetUTMZone()
    {
        Cpl.ResetLastError();
        try
        {
            var zone = OgrSrsApi.OSRGetUTMZone(this, out var bNorth);
            // The native call reports the hemisphere separately; folding it into the sign gives
            // one value, e.g. zone 33 south is returned as -33. Zero stays zero.
            if (bNorth == 0)
                zone *= -1;
            return zone;
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    internal void ImportFromEPSG(int nCode)
    {
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRImportFromEPSG(this, nCode));
    }

    public unsafe void ImportFromESRI(string[] ppszInput)
    {
        Cpl.ResetLastError();
        var list = new UnmanagedStringList(ppszInput);
        var err = OgrSrsApi.OSRImportFromESRI(this, list.paList);
        // Native memory for the list is freed before the error check so it is released even when
        // the import failed.
        list.FreeMemory();
        Ogr.CheckErrorCode(err);
    }
    
    public void ImportFromUserInput(string pszDef)
    {
        Cpl.ResetLastError();
        var pszDefBytes = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszDef);
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetFromUserInput(this, pszDefBytes));
    }

    public int IsCompound()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsCompound(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Check for geocentric coordinate system.
    ///
    /// This method is the same as the C++ OGRSpatialReference::IsGeocentric()</summary>
    /// <returns></returns>
    public int IsGeocentric()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsGeocentric(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Check for geographic coordinate system.
    ///
    /// This method is the same as the C++ OGRSpatialReference::IsGeographic()
    /// </summary>
    /// <returns></returns>
    public int IsGeographic()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsGeographic(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public int IsLocal()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsLocal(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Check for projected coordinate system.
    ///
    /// This method is the same as the C++ OGRSpatialReference::IsProjected()
    /// </summary>
    /// <returns></returns>
    public int IsProjected()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsProjected(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Do these two spatial references describe the same system ?
    /// </summary>
    public int IsSame(SpatialReference rhs)
    {
        SpatialReference? sm = null;
        Cpl.ResetLastError();
        try
        {
            var lhs = this;
            // A geographic and a non-geographic system are reported as different without calling
            // the native comparison.
            if (lhs.IsGeographic() != rhs.IsGeographic())
                return 0;
            var axisLhs = lhs.GetDataAxis();
            var lhsMap = lhs.GetDataAxisToSRSAxisMapping();
            var axisRhs = rhs.GetDataAxis();
            var rhsMap = rhs.GetDataAxisToSRSAxisMapping();
            // Comparing only up to the shortest of the four arrays keeps every index in range when
            // the systems have different axis counts.
            var len = Math.Min(Math.Min(axisLhs.Length, lhsMap.Length), Math.Min(axisRhs.Length, rhsMap.Length));
            // Because of GetDataAxisToSRSAxisMapping(), both orientations should be the same for N-S / NO-W-SO-E systems.
            var haveSameOrient = false;
            var haveSameOrientWithMap = false;
            // With fewer than two comparable axes both flags stay false, so no axis rewrite
            // happens and the native comparison decides alone.
            if(len >= 2)
            {
                haveSameOrient = true;
                haveSameOrientWithMap = true;
                for (var i = 0; i < len; i++)
                {
                    haveSameOrient &= (axisLhs[i].orientation == axisRhs[i].orientation);
                    haveSameOrientWithMap &= (axisLhs[lhsMap[i]].orientation == axisRhs[rhsMap[i]].orientation);
                }
            }
            // Orientations differ position by position but agree once each side's data-to-CRS
            // mapping is applied, so the two differ only in axis order. The right-hand side is
            // rewritten to the left-hand axis order before the native comparison, which would
            // otherwise report them as different.
            if(!haveSameOrient && haveSameOrientWithMap)
            {
                // A clone is changed so the caller's rhs is never mutated; the clone is disposed
                // in the finally block.
                sm = rhs.Clone();
                rhs = sm;
                // Only the first two axes are copied; len >= 2 is required for
                // haveSameOrientWithMap to be true, so indexes 0 and 1 exist here.
                rhs.SetAxes(axisLhs[0].name, axisLhs[0].orientation, axisLhs[1].name, axisLhs[1].orientation);
                rhs.SetAxisMappingStrategy(lhs.GetAxisMappingStrategy());
            }
            return OgrSrsApi.OSRIsSame(lhs, rhs);
        }
        finally
        {
            Cpl.CheckLastError();
            // Disposed after CheckLastError so the clone's release cannot mask or reset an error
            // raised by the comparison.
            sm?.Dispose();
        }
    }

    /// <summary>
    /// Do the GeogCS'es match?
    /// </summary>
    public int IsSameGeogCS(SpatialReference rhs)
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsSameGeogCS(this, rhs);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Do the VertCS'es match?
    /// </summary>
    public int IsSameVertCS(SpatialReference rhs)
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsSameVertCS(this, rhs);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    public int IsVertical()
    {
        Cpl.ResetLastError();
        try
        {
            return OgrSrsApi.OSRIsVertical(this);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Set the authority for a node.
    ///
    /// This method is the same as the C++ method OGRSpatialReference::SetAuthority()
    ///</summary>
    /// <param name="pszTargetKey">string (upper case
    /// recommended) indicating the portion of the coordinate system the
    /// authority value relates to.  For instance "PROJCS", "GEOGCS" or "GEOGCS|UNIT".
    /// </param>
    /// <param name="pszAuthority">authority name, normally either "EPSG" or "ESRI".</param>
    /// <param name="nCode">code for this node as defined by the authority.</param>
    public void SetAuthority(string pszTargetKey, string pszAuthority, int nCode)
    {
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetAuthority(this,
            QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszTargetKey),
            QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszAuthority),
            nCode));
    }

    /// <summary>
    /// Set the user visible PROJCS name.
    ///
    /// There is no SetProj method as it would be totally ambiguous as to
    /// what all would be changed.
    /// </summary>
    /// <param name="name"></param>
    public void SetProjCS(string name)
    {
        var pszName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetProjCS(this, pszName));
    }

    internal void SetTOWGS84(double dfDX, double dfDY, double dfDZ, double dfEX, double dfEY, double dfEZ, double dfPPM)
    {
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetTOWGS84(this, dfDX, dfDY, dfDZ, dfEX, dfEY, dfEZ, dfPPM));
    }

    internal void SetUTM(int nZone, int bNorth)
    {
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetUTM(this, nZone, bNorth));
    }

    /// <summary>
    /// Set a GeogCS based on well known name.
    /// </summary>
    public void SetWellKnownGeogCS(string name)
    {
        var pszName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRSetWellKnownGeogCS(this, pszName));
    }

    /// <summary>
    /// Convert a 3D spatial reference system to a 2D one, removing the
    /// Z component from PROJCS and GEOGCS.
    /// </summary>
    public void DemoteTo2D(string name)
    {
        var pszName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRDemoteTo2D(this, pszName));
    }

    /// <summary>
    /// Convert a 2D spatial reference system to a 3D one, add the
    /// Z component from PROJCS and GEOGCS for SRS not having Z or M.
    /// </summary>
    public void PromoteTo3D(string name)
    {
        var pszName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);
        Cpl.ResetLastError();
        Ogr.CheckErrorCode(OgrSrsApi.OSRPromoteTo3D(this, pszName));
    }

    /// <summary>
    /// Get the Area of Use for OGRSpatialReference
    /// </summary>
    /// <returns>
    /// Area of use for current OGRSpatialReference or an empty Extent if no area of use was specified
    /// </returns>
    public unsafe bool TryGetAreaOfUse(out Extent areaOfUse)
    {
        Extent temp = default;
        // The area counts only when the call succeeds and the box has positive width and height; a
        // degenerate box yields Extent.Empty and false.
        if (OgrSrsApi.OSRGetAreaOfUse(this, &temp.Min.X, &temp.Min.Y, &temp.Max.X, &temp.Max.Y, null) == 1 && temp.Width > 0 && temp.Height > 0)
        {
            areaOfUse = temp;
            return true;
        }
        areaOfUse = Extent.Empty;
        return false;
    }
    /// <summary>
    /// Get the Area of Use for OGRSpatialReference and the name of the area
    /// </summary>
    /// <returns>
    /// Area of use for current OGRSpatialReference or an empty Extent if no area of use was specified
    /// </returns>
    public unsafe bool TryGetAreaOfUse(out Extent areaOfUse, out string? areaName)
    {
        // Stays null when the native call does not set it, so areaName may be null even on
        // success.
        byte* pDest = null;
        Extent temp = default;
        areaName = null;
        areaOfUse = Extent.Empty;
        // Unlike the overload without a name, success returns true even for a degenerate box,
        // leaving areaOfUse empty while still returning the area name.
        if (OgrSrsApi.OSRGetAreaOfUse(this, &temp.Min.X, &temp.Min.Y, &temp.Max.X, &temp.Max.Y, &pDest) == 1)
        {
            if(temp.Width > 0 && temp.Height > 0)
                areaOfUse = temp;
            areaName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(pDest);
            return true;
        }
        return false;
    }
}
