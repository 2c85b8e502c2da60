/*
 * Wraps a GDAL/OSR spatial reference behind the library's ISpatRef interface. It also supplies
 * static helpers that build instances, compare two references and create reprojection transforms
 * between them. The factories turn WKT, EPSG codes or existing OSR objects into instances; the WKT
 * and EPSG factories force traditional GIS axis order, and all three can rescale TOWGS84
 * parameters that look like radians. Instance methods lock lockObject around their use of the
 * wrapped OSR object, and the static two-reference operations take both locks through DualLock in
 * instance-ID order. Derived values such as the EPSG code, linear units, projection flags and
 * valid extent are computed on first request and then cached per instance.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
using OSGeo.OSR;
using System;
using System.Threading;

namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems
{
    /// <summary>
    /// This class encapsulates the spatial reference `OSGeo.OSR.SpatialReference` class.
    /// </summary>
    public class GDALSpatRef : QUARONEX.LibGo.CoordinateSystems.ISpatRef
    {

        /// <summary>
        /// The spatial reference variable
        /// </summary>
        public OSGeo.OSR.SpatialReference OsrSpatialReference { get; }

        /// <summary>
        /// Guards access to OsrSpatialReference and the lazy caches below. Monitor locks are
        /// reentrant, so methods that call each other while holding it (for example
        /// TryGetValidExtent calling GetEPSG) do not deadlock.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Unique per instance and taken from the shared counter; DualLock uses it to decide which
        /// of two locks to take first.
        /// </summary>
        private readonly long instanceID;
        private readonly bool _isGeographic;
        /// <summary>
        /// int.MinValue means not yet computed. GetEPSG replaces it with the lookup result, which
        /// is 0 when no code was found, so a failed lookup is not repeated either.
        /// </summary>
        private int _epsg;
        /// <summary>
        /// Built lazily by getAdditionalInfo and never reset.
        /// </summary>
        private AdditionalInfo _additionalInfo;
        private static long instanceCounter;

        /// <summary>
        /// Reads the geographic flag from OSR once here; IsGeographic later returns the stored
        /// value without asking OSR again.
        /// </summary>
        private GDALSpatRef(OSGeo.OSR.SpatialReference spatRef) : this(spatRef, spatRef.IsGeographic() > 0)
        {
        }

        /// <summary>
        /// Chooses the default precision from the geographic flag and passes int.MinValue so the
        /// EPSG code is looked up lazily.
        /// </summary>
        private GDALSpatRef(OSGeo.OSR.SpatialReference spatRef, bool isGeographic)
            : this(spatRef, isGeographic, isGeographic ? CoordinatePrecision.DefaultGeographicPrecision : CoordinatePrecision.DefaultProjectedPrecision, int.MinValue)
        {
        }

        /// <summary>
        /// class private constructor. do not use.
        /// </summary>
        private GDALSpatRef(OSGeo.OSR.SpatialReference spatRef, bool isGeographic, CoordinatePrecision coordinatePrecision, int epsg)
        {
            // The passed OSR object is stored as is, not cloned, so this instance shares it with
            // whoever created it.
            OsrSpatialReference = spatRef;
            _isGeographic = isGeographic;
            this.CoordinatePrecision = coordinatePrecision;
            _epsg = epsg;
            // Interlocked keeps IDs distinct when instances are created on several threads at
            // once; the first instance gets 1.
            instanceID = Interlocked.Increment(ref instanceCounter);
        }

        /// <summary>
        /// Returns a valid <c>GDALSpatRef</c> corresponding to the supplied <c>spatRef</c>
        /// </summary>
        /// <param name="spatRef"></param>
        /// <returns></returns>
        public static GDALSpatRef GetGDALSpatRef(QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef)
        {
            // Null maps to null so callers can convert optional references without checking first.
            if (spatRef == null)
            {
                return null;
            }
            else if (spatRef is GDALSpatRef gdalSpatRef)
            {
                return gdalSpatRef;
            }
            else
            {
                // Any other ISpatRef implementation is rebuilt from its WKT without the TOWGS84
                // check, giving a new instance on every call; an empty WKT makes this return null.
                return CreateFromWkt(spatRef.GetSpatRefWkt(), false);
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="a">The object to compare with the current object.</param>
        /// <param name="b"></param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEqual(QUARONEX.LibGo.CoordinateSystems.ISpatRef a, QUARONEX.LibGo.CoordinateSystems.ISpatRef b)
        {
            // Reference equality, including both being null, short-circuits before any conversion
            // or locking.
            if (a == b) { return true; }
            if (a == null || b == null) { return false; }
            var gA = GetGDALSpatRef(a);
            var gB = GetGDALSpatRef(b);
            using (var l = new DualLock(gA, gB))
            {
                // IsSame is asked in both directions and either match counts, so the result does
                // not depend on argument order.
                return (gB.OsrSpatialReference.IsSame(gA.OsrSpatialReference) != 0) ||
                    (gA.OsrSpatialReference.IsSame(gB.OsrSpatialReference) != 0);
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="a">The object to compare with the current object.</param>
        /// <param name="b"></param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsEqualOrCannotTransform(QUARONEX.LibGo.CoordinateSystems.ISpatRef a, QUARONEX.LibGo.CoordinateSystems.ISpatRef b)
        {
            if (a == b) { return true; }
            // Unlike IsEqual, a missing reference is treated as nothing to transform and returns
            // true.
            if (a == null || b == null) { return true; }
            var gA = GetGDALSpatRef(a);
            var gB = GetGDALSpatRef(b);
            using (var l = new DualLock(gA, gB))
            {
                // Only references that OSR does not consider the same go on to the transformation
                // test.
                if (gB.OsrSpatialReference.IsSame(gA.OsrSpatialReference) == 0 && gA.OsrSpatialReference.IsSame(gB.OsrSpatialReference) == 0)
                {
                    try
                    {
                        // The transformation is created only to see whether OSR can build one, and
                        // it is disposed at once. Success means the two differ but are
                        // convertible, so the answer is false.
                        using (new CoordinateTransformation(gA.OsrSpatialReference, gB.OsrSpatialReference)) { }
                        return false;
                    }
                    catch (Exception)
                    {
                        // Any exception while building the transformation is read as "cannot
                        // transform".
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns an instance of <c>GDALReprojectionTransform</c>
        /// </summary>
        public static GDALReprojectionTransform GetReprojectionTransformIfNeededAndPossible(QUARONEX.LibGo.CoordinateSystems.ISpatRef fromSR, QUARONEX.LibGo.CoordinateSystems.ISpatRef toSR, out bool isNotNeeded)
        {
            // Five outcomes: the same object or OSR-equal references give null with isNotNeeded
            // true; one side null or a failed transformation gives null with isNotNeeded false;
            // otherwise a new transform is returned. Callers need isNotNeeded to tell "nothing to
            // do" from "impossible" when the result is null.
            if (fromSR == toSR)
            {
                isNotNeeded = true;
                return null;
            }
            if (fromSR == null || toSR == null)
            {
                isNotNeeded = false;
                return null;
            }
            var gA = GetGDALSpatRef(fromSR);
            var gB = GetGDALSpatRef(toSR);
            using (var l = new DualLock(gA, gB))
            {
                if (gB.OsrSpatialReference.IsSame(gA.OsrSpatialReference) == 0 && gA.OsrSpatialReference.IsSame(gB.OsrSpatialReference) == 0)
                {
                    try
                    {
                        // Wrapped at once in a GDALReprojectionTransform, which receives the
                        // native transformation together with both original references.
                        var ct = new CoordinateTransformation(gA.OsrSpatialReference, gB.OsrSpatialReference);
                        isNotNeeded = false;
                        return new GDALReprojectionTransform(ct, true, fromSR, toSR);
                    }
                    catch (Exception)
                    {
                        isNotNeeded = false;
                        return null;
                    }
                }
                else
                {
                    isNotNeeded = true;
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a CoordinateTransform object which can be used to transform geometries from the fromSR to the toSR
        /// </summary>
        /// <param name="fromSR"></param>
        /// <param name="toSR"></param>
        /// <returns>a GDALReprojectionTransform wrapping a new CoordinateTransformation instance</returns>
        public static GDALReprojectionTransform GetReprojectionTransform(QUARONEX.LibGo.CoordinateSystems.ISpatRef fromSR, QUARONEX.LibGo.CoordinateSystems.ISpatRef toSR)
        {
            // No null checks or equality short-cut here: a transform is always attempted, and any
            // failure from OSR propagates to the caller.
            var gA = GetGDALSpatRef(fromSR);
            var gB = GetGDALSpatRef(toSR);
            // Both source objects stay locked while OSR reads them to build the transformation.
            using (var l = new DualLock(gA, gB))
            {
                return new GDALReprojectionTransform(new CoordinateTransformation(gA?.OsrSpatialReference, gB?.OsrSpatialReference), true, fromSR, toSR);
            }
        }

        /// <summary>
        /// Returns a CoordinateTransform object which can be used to transform geometries from the fromSR to the toSR
        /// </summary>
        /// <param name="fromSR"></param>
        /// <param name="toSR"></param>
        /// <param name="options">The transformation options, or null/empty if unset.</param>
        /// <param name="reverse">Whether the operation must be reversed.</param>
        /// <param name="areaOfInterest">Area of interest (in the source CRS)</param>
        /// <returns>a GDALReprojectionTransform wrapping a new CoordinateTransformation instance</returns>
        public static GDALReprojectionTransform GetReprojectionTransform(QUARONEX.LibGo.CoordinateSystems.ISpatRef fromSR, QUARONEX.LibGo.CoordinateSystems.ISpatRef toSR, string options, bool reverse, Extent areaOfInterest)
        {
            var gA = GetGDALSpatRef(fromSR);
            var gB = GetGDALSpatRef(toSR);
            using (var l = new DualLock(gA, gB))
            {
                // Options start unset; each setting below is applied only when the caller supplied
                // it.
                var t = new CoordinateTransformationOptions();
                if (!string.IsNullOrEmpty(options))
                {
                    // The operation string is passed straight to OSR; reverse becomes the 1/0 flag
                    // the native call takes.
                    t.SetOperation(options, reverse ? 1 : 0);
                }

                // An empty extent leaves the area of interest unset; otherwise it is passed as min
                // X, min Y, max X, max Y in source coordinates.
                if (!areaOfInterest.isEmpty)
                {
                    t.SetAreaOfInterest(areaOfInterest.Min.X, areaOfInterest.Min.Y, areaOfInterest.Max.X, areaOfInterest.Max.Y);
                }
                var ct = new CoordinateTransformation(gA?.OsrSpatialReference, gB?.OsrSpatialReference, t);
                return new GDALReprojectionTransform(ct, true, fromSR, toSR);
            }
        }

        /// <summary>
        /// The first caller builds AdditionalInfo under lockObject and later callers get the same
        /// object. Its constructor calls GetSpatRefWkt, which takes the same lock again; this works
        /// because the lock is reentrant.
        /// </summary>
        private AdditionalInfo getAdditionalInfo()
        {
            lock (lockObject)
            {
                if (_additionalInfo == null)
                {
                    _additionalInfo = new AdditionalInfo(this);
                }
                return _additionalInfo;
            }
        }

        // Caches information derived from the spatial reference, so that it is
        // calculated only once per instance.
        private class AdditionalInfo
        {
            public readonly double Units;
            public readonly string UnitsName;
            public readonly bool IsTransverseMercator;
            public readonly bool IsLambertAzimuthalEqualArea;
            public AdditionalInfo(GDALSpatRef spatRef)
            {
                // GetLinearUnits returns the unit size and fills UnitsName through its out
                // parameter in one call.
                Units = spatRef.OsrSpatialReference.GetLinearUnits(out UnitsName);
                var wkt = spatRef.GetSpatRefWkt();
                // Matches the text anywhere in the WKT, ignoring case, so any node containing it
                // sets the flag, not only the projection method.
                IsTransverseMercator = wkt.IndexOf("transverse_mercator", StringComparison.InvariantCultureIgnoreCase) > -1;
                IsLambertAzimuthalEqualArea = wkt.IndexOf("lambert_azimuthal_equal_area", StringComparison.InvariantCultureIgnoreCase) > -1;
            }

        }

        /// <summary>
        /// Does nothing unless checkToWgs84Units is set and the global LibGoTryFixTOWGS84 switch is
        /// on; spatRef is changed in place.
        /// </summary>
        private static void CheckSpatRef(ref OSGeo.OSR.SpatialReference spatRef, bool checkToWgs84Units)
        {
            if (checkToWgs84Units)
            {
                var pr = new double[7];
                // Any exception while reading or rewriting the parameters is swallowed, leaving
                // the object as it was at that point.
                try
                {
                    // Acts only when all three rotations are below 2π in magnitude and the scale
                    // term is below 0.001 in magnitude, that is, when they look like radians and a
                    // plain fraction rather than arc seconds and parts per million.
                    if (GDALInitializer.LibGoTryFixTOWGS84 && spatRef.TryGetTOWGS84(pr) && Math.Abs(pr[6]) < 0.001 && Math.Abs(pr[3]) < 2 * Math.PI && Math.Abs(pr[4]) < 2 * Math.PI && Math.Abs(pr[5]) < 2 * Math.PI)
                    {
                        // Converts radians to arc seconds and flips the sign: 0.0001 / (2π) ×
                        // 1,296,000 × −1 ≈ −20.626.
                        pr[3] = (pr[3] / (2 * Math.PI)) * 360 * 3600 * -1;
                        pr[4] = (pr[4] / (2 * Math.PI)) * 360 * 3600 * -1;
                        pr[5] = (pr[5] / (2 * Math.PI)) * 360 * 3600 * -1;
                        // A scale of 0.000005 becomes 5.
                        pr[6] = (pr[6]) * 1000000;
                        // The translations pr[0..2] are written back unchanged.
                        spatRef.SetTOWGS84(pr[0], pr[1], pr[2], pr[3], pr[4], pr[5], pr[6]);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Creates a new GDALSpatRef instance from the passed spatRef object
        /// </summary>
        /// <param name="spatRef">OsrSpatialReference object</param>
        /// <param name="checkToWgs84Units">This will check for valid TOWGS84 and Units in the projection and fix them if detected as incorrect</param>
        /// <returns></returns>
        public static GDALSpatRef CreateFromOsr(OSGeo.OSR.SpatialReference spatRef, bool checkToWgs84Units = true)
        {
            // Null input gives null. The OSR object is wrapped directly, without a clone and
            // without changing its axis mapping strategy.
            if (spatRef != null)
            {
                CheckSpatRef(ref spatRef, checkToWgs84Units);
                return new GDALSpatRef(spatRef);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new GDALSpatRef instance from the passed wkt string
        /// </summary>
        /// <param name="origWkt">string</param>
        /// <param name="checkToWgs84Units">This will check for valid TOWGS84 and Units in the projection and fix them if detected as incorrect</param>
        /// <returns></returns>
        public static GDALSpatRef CreateFromWkt(string origWkt, bool checkToWgs84Units = true)
        {
            // Null or whitespace-only input ends up empty and returns null.
            origWkt = origWkt?.Trim();
            if (!string.IsNullOrEmpty(origWkt))
            {
                OSGeo.OSR.SpatialReference spatRef = new OSGeo.OSR.SpatialReference(null);
                // ImportFromUserInput accepts more than WKT, so any form that call understands can
                // be passed here.
                spatRef.ImportFromUserInput(origWkt);
                // Fixes bug where some CRS may not have flipped axes when they should
                spatRef.SetAxisMappingStrategy(OSRAxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);

                // The TOWGS84 check runs after the axis strategy is set; both change the same OSR
                // object before it is wrapped.
                CheckSpatRef(ref spatRef, checkToWgs84Units);
                return new GDALSpatRef(spatRef);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new GDALSpatRef instance from the passed epsg code
        /// </summary>
        /// <param name="epsg"></param>
        /// <param name="checkToWgs84Units"></param>
        /// <returns></returns>
        public static GDALSpatRef CreateFromEpsg(int epsg, bool checkToWgs84Units = true)
        {
            var spatRef = new OSGeo.OSR.SpatialReference(null);
            // The code is not checked here; an unknown code is left for OSR to report.
            spatRef.ImportFromEPSG(epsg);
            // Fixes bug where some CRS may not have flipped axes when they should
            spatRef.SetAxisMappingStrategy(OSRAxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
            CheckSpatRef(ref spatRef, checkToWgs84Units);
            return new GDALSpatRef(spatRef);
        }

        /// <summary>
        /// Tries two strategies and returns the first hit. It first identifies on a clone, so the
        /// stored object is not changed by TryAutoIdentifyEPSG, then falls back to OSR's match
        /// search. Each failure is logged as a warning rather than thrown, and 0 means nothing was
        /// found.
        /// </summary>
        private static unsafe int getEpsg(OSGeo.OSR.SpatialReference spatRef)
        {
            // Reads the authority of the PROJCS node for projected systems or the GEOGCS node for
            // geographic ones. Any other system, a non-EPSG authority or an unparsable code gives
            // 0.
            int getEpsgHelper(OSGeo.OSR.SpatialReference spatialReference)
            {
                var ret = 0;
                if (spatialReference.IsProjected() == 1)
                {
                    var authority = spatialReference.GetAuthorityName("PROJCS");
                    if (authority != null && authority.Equals("EPSG", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // TryParse sets ret to 0 on failure, so a bad code falls through as "not
                        // found".
                        int.TryParse(spatialReference.GetAuthorityCode("PROJCS"), out ret);
                    }
                }
                else if (spatialReference.IsGeographic() == 1)
                {
                    var authority = spatialReference.GetAuthorityName("GEOGCS");
                    if (authority != null && authority.Equals("EPSG", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int.TryParse(spatialReference.GetAuthorityCode("GEOGCS"), out ret);
                    }
                }

                return ret;
            }

            try
            {
                using (var clone = spatRef.Clone())
                {
                    // The return value is ignored; the helper below decides from whatever
                    // authority codes the clone now carries.
                    clone.TryAutoIdentifyEPSG();
                    var epsg = getEpsgHelper(clone);
                    if (epsg != 0) { return epsg; }
                }
            }
            catch (Exception e)
            {
                GlobalLog.LogWarning(e);
            }

            try
            {
                var l = new Helpers.UnmanagedStringList(Array.Empty<string>());
                int nf = 0;
                int* cof;
                // OSRFindMatches returns the candidate array and writes the candidate count into
                // nf and the per-candidate confidences into cof.
                var ms = OSGeo.OSR.OgrSrsApi.OSRFindMatches(spatRef, l.paList, &nf, &cof);
                try
                {
                    for (var i = 0; i < nf; i++)
                    {
                        // Only matches with confidence 100 are considered; the first one with an
                        // EPSG code is returned.
                        if (cof[i] == 100)
                        {
                            // Wraps the native handle without taking ownership (false), since the
                            // whole array is freed below.
                            var epsg = getEpsgHelper(new SpatialReference(ms[i], false));
                            if (epsg != 0) { return epsg; }
                        }
                    }
                }
                finally
                {
                    // Frees both native arrays even when a code is returned from inside the loop.
                    OSGeo.OSR.OgrSrsApi.OSRFreeSRSArray(ms);
                    Cpl.VSIFree(cof);
                }
            }
            catch (Exception e)
            {
                GlobalLog.LogWarning(e);
            }

            return 0;
        }



        /// <summary>
        /// Gets the name of the spatial reference string from projection string
        /// </summary>
        public string Name
        {
            // Returns the text between the first two double quotes of the WKT, which is the root
            // node's name: PROJCS["WGS 84 / UTM zone 33N",...] gives WGS 84 / UTM zone 33N. No
            // quote, a single quote or an empty name "" all end in "Unknown".
            get
            {
                lock (lockObject)
                {
                    var sSpatialRef = OsrSpatialReference.ExportToWkt();
                    if (!string.IsNullOrEmpty(sSpatialRef))
                    {
                        // With no quote IndexOf gives −1, so iStart becomes 0 and iEnd becomes −1,
                        // which fails the check below.
                        var iStart = sSpatialRef.IndexOf('"') + 1;
                        var iEnd = sSpatialRef.IndexOf('"', iStart);
                        if (iEnd > iStart)
                        {
                            return sSpatialRef.Substring(iStart, iEnd - iStart);
                        }
                    }
                    return "Unknown";
                }
            }
        }

        /// <inheritdoc />
        public CoordinatePrecision CoordinatePrecision { get; }

        /// <summary>
        /// Gets projection string similar to ESRI style.
        /// </summary>
        public string GetSpatRefString()
        {
            lock (lockObject)
            {
                // The argument 0 asks for the full, unsimplified pretty WKT; a null result is
                // returned as an empty string.
                var ret = OsrSpatialReference.ExportToPrettyWkt(0);
                if (ret == null) { ret = string.Empty; }
                return ret;
            }
        }

        /// <summary>
        /// Gets the WKT of the underling SpatialReference
        /// </summary>
        public string GetSpatRefWkt()
        {
            lock (lockObject)
            {
                var ret = OsrSpatialReference.ExportToWkt();
                if (ret == null) { ret = string.Empty; }
                return ret;
            }
        }

        /// <summary>
        /// Gets utm zone as integer
        /// </summary>
        public int GetUtmZone()
        {
            lock (lockObject)
            {
                return OsrSpatialReference.GetUTMZone();
            }
        }

        /// <summary>
        /// Returns true if the object is geographic.
        /// </summary>
        public bool IsGeographic()
        {
            // Cached at construction.
            return _isGeographic;
        }

        /// <summary>
        /// Returns true if the object is transverse mercator.
        /// </summary>
        public bool IsTransverseMercator()
        {
            return getAdditionalInfo().IsTransverseMercator;
        }

        /// <summary>
        /// Returns true if the object is LambertAzimuthalEqualArea.
        /// </summary>
        public bool IsLambertAzimuthalEqualArea()
        {
            return getAdditionalInfo().IsLambertAzimuthalEqualArea;
        }

        /// <inheritdoc />
        public bool IsGlobal()
        {
            // Geographic systems and anything equal to GcsPseudoMercator count as global.
            return IsGeographic() || QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.IsEqual(QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsPseudoMercator, this);
        }

        /// <summary>
        /// Gets the underlying geographic coordinate system
        /// </summary>
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef GetGcs()
        {
            lock (lockObject)
            {
                // Clones only the geographic part, so the result is independent of this object;
                // CreateFromOsr is then told to skip the TOWGS84 check.
                var spatRef = OsrSpatialReference.CloneGeogCS();
                // Fixes bug where some CRS may not have flipped axes when they should
                spatRef.SetAxisMappingStrategy(OSRAxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
                return CreateFromOsr(spatRef, false);
            }
        }

        /// <summary>
        /// Attempts to get the the towgs84 parameters
        /// </summary>
        public bool TryGetToWgs84(out double[] p)
        {
            lock (lockObject)
            {
                // The array is always allocated, so p has seven elements even when the result is
                // false.
                p = new double[7];
                try
                {
                    return OsrSpatialReference.TryGetTOWGS84(p);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates a new spatial reference with the specified towgs84 parameters
        /// </summary>
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateWithAdjustedToWgs84(double[] p)
        {
            lock (lockObject)
            {
                var spatRef = OsrSpatialReference.Clone();
                // p must hold at least seven values, in the order SetTOWGS84 takes them: three
                // translations, three rotations and a scale. The clone leaves this instance
                // unchanged.
                spatRef.SetTOWGS84(p[0], p[1], p[2], p[3], p[4], p[5], p[6]);
                // The clone keeps this instance's geographic flag, precision and EPSG cache, so a
                // cached EPSG code carries over unchanged.
                return new GDALSpatRef(spatRef, _isGeographic, CoordinatePrecision, _epsg);
            }
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateWithGuessedToWgs84(out bool wasAdded)
        {
            lock (lockObject)
            {
                var spatRef = OsrSpatialReference.Clone();
                // wasAdded reports whether OSR added guessed parameters; the new instance is
                // returned either way.
                wasAdded = spatRef.TryAddGuessedTOWGS84();
                return new GDALSpatRef(spatRef, _isGeographic, CoordinatePrecision, _epsg);
            }
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreatePromotedTo3D()
        {
            lock (lockObject)
            {
                var spatRef = OsrSpatialReference.Clone();
                try
                {
                    spatRef.PromoteTo3D(null);
                    // Uses the one-argument constructor, so the geographic flag and precision are
                    // re-derived and the EPSG code is looked up anew for the 3D system.
                    return new GDALSpatRef(spatRef);
                }
                catch
                {
                    // Frees the clone when promotion or wrapping fails, then rethrows the original
                    // exception.
                    spatRef?.Dispose();
                    throw;
                }
            }
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateDemotedTo2D()
        {
            lock (lockObject)
            {
                var spatRef = OsrSpatialReference.Clone();
                try
                {
                    spatRef.DemoteTo2D(null);
                    // Same pattern as CreatePromotedTo3D: a fresh instance with derived defaults,
                    // and the clone freed on failure.
                    return new GDALSpatRef(spatRef);
                }
                catch
                {
                    spatRef?.Dispose();
                    throw;
                }
            }
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateWithAdjustedPrecision(CoordinatePrecision precision)
        {
            lock (lockObject)
            {
                // Works on a clone of the OSR object; the new instance only differs in precision.
                return new GDALSpatRef(OsrSpatialReference.Clone(), _isGeographic, precision, _epsg);
            }
        }

        /// <inheritdoc />
        public QUARONEX.LibGo.CoordinateSystems.ISpatRef CreateWithAuthorityCompliantAxisMapping()
        {
            lock (lockObject)
            {
                var spatRef = OsrSpatialReference.Clone();
                // Only the axis strategy differs from this instance; the geographic flag,
                // precision and EPSG cache are reused.
                spatRef.SetAxisMappingStrategy(OSRAxisMappingStrategy.OAMS_AUTHORITY_COMPLIANT);
                return new GDALSpatRef(spatRef, _isGeographic, CoordinatePrecision, _epsg);
            }
        }

        /// <summary>
        /// Gets false easting parameter.
        /// </summary>
        public bool TryGetFalseEasting(out double falseEasting)
        {
            lock (lockObject)
            {
                // Non-projected systems report no false easting, and the out value is NaN.
                if (OsrSpatialReference.IsProjected() != 1)
                {
                    falseEasting = double.NaN;
                    return false;
                }

                try
                {
                    // double.MinValue is passed as the default so a missing parameter can be told
                    // apart from a real value, including 0.
                    falseEasting = OsrSpatialReference.GetProjParm("False_Easting", double.MinValue);
                }
                catch
                {
                    falseEasting = double.NaN;
                    return false;
                }

                // A missing parameter (the default came back) or NaN counts as not found, but the
                // out value keeps that value.
                if (falseEasting == double.MinValue || double.IsNaN(falseEasting))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets false northing parameter.
        /// </summary>
        public bool TryGetFalseNorthing(out double falseNorthing)
        {
            lock (lockObject)
            {
                if (OsrSpatialReference.IsProjected() != 1)
                {
                    falseNorthing = double.NaN;
                    return false;
                }

                try
                {
                    // Same sentinel scheme as TryGetFalseEasting.
                    falseNorthing = OsrSpatialReference.GetProjParm("False_Northing", double.MinValue);
                }
                catch
                {
                    falseNorthing = double.NaN;
                    return false;
                }

                if (falseNorthing == double.MinValue || double.IsNaN(falseNorthing))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets central meridian parameter.
        /// </summary>
        public bool TryGetCentralMeridian(out double centralMeridian)
        {
            lock (lockObject)
            {
                if (OsrSpatialReference.IsProjected() != 1)
                {
                    centralMeridian = double.NaN;
                    return false;
                }

                try
                {
                    // Same sentinel scheme as TryGetFalseEasting.
                    centralMeridian = OsrSpatialReference.GetProjParm("Central_Meridian", double.MinValue);
                }
                catch
                {
                    centralMeridian = double.NaN;
                    return false;
                }

                if (centralMeridian == double.MinValue || double.IsNaN(centralMeridian))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets semi major axis.
        /// </summary>
        public double GetSemiMajor()
        {
            lock (lockObject)
            {
                return OsrSpatialReference.GetSemiMajor();
            }
        }

        /// <summary>
        /// Gets inv flattening.
        /// </summary>
        public double GetInvFlattening()
        {
            lock (lockObject)
            {
                return OsrSpatialReference.GetInvFlattening();
            }
        }

        /// <summary>
        /// Gets EPSG code, if the spatial reather encodes a known projection system.
        /// </summary>
        public int GetEPSG()
        {
            lock (lockObject)
            {
                // The check runs under the lock, so concurrent first callers run the lookup only
                // once.
                if (_epsg == int.MinValue)
                {
                    _epsg = getEpsg(OsrSpatialReference);
                }
                return _epsg;
            }
        }

        /// <summary>
        /// Gets linear units like meters.
        /// </summary>
        public double GetLinearUnits()
        {
            return getAdditionalInfo().Units;
        }

        /// <summary>
        /// Gets Name of units, like "meters" for the GetLinearUnits value
        /// </summary>
        /// <returns></returns>
        public string GetLinearUnitsName()
        {
            return getAdditionalInfo().UnitsName;
        }

        /// <summary>
        /// Gets Spheroid name, such as International 1909 (Hayford)
        /// </summary>
        /// <returns></returns>
        public string GetSpheroidName()
        {
            lock (lockObject)
            {
                try
                {
                    // Index 0 is the spheroid node's first value, its name; an exception from OSR
                    // becomes the fixed text "unknown spheroid".
                    return OsrSpatialReference.GetAttrValue("SPHEROID", 0);
                }
                catch
                {
                    return "unknown spheroid";
                }
            }
        }

        /// <inheritdoc />
        public int[] GetDataAxisToSRSAxisMapping()
        {
            lock (lockObject)
            {
                return OsrSpatialReference.GetDataAxisToSRSAxisMapping();
            }
        }

        /// <inheritdoc />
        public (string Name, QUARONEX.LibGo.CoordinateSystems.OGRAxisOrientation Orientation)[] GetDataAxis()
        {
            lock (lockObject)
            {
                return OsrSpatialReference.GetDataAxis();
            }
        }

        /// <inheritdoc />
        public bool TryGetAreaOfUse(out Extent extent)
        {
            lock (lockObject)
            {
                return OsrSpatialReference.TryGetAreaOfUse(out extent);
            }
        }

        /// <inheritdoc />
        public bool TryGetAreaOfUse(out Extent extent, out string name)
        {
            lock (lockObject)
            {
                return OsrSpatialReference.TryGetAreaOfUse(out extent, out name);
            }
        }

        /// <summary>
        /// Null until the first TryGetValidExtent call. Afterwards it holds both the found flag and
        /// the extent, so a negative answer is cached too.
        /// </summary>
        private Cached<(bool found, Extent extent)> cachedValidExtent;
        /// <inheritdoc />
        public bool TryGetValidExtent(out Extent extent)
        {
            lock (lockObject)
            {
                var cachedValidExtent_ = cachedValidExtent;
                // On a cache hit, returns the stored flag and extent without touching OSR.
                if (cachedValidExtent_ != null) { extent = cachedValidExtent_.Value.extent; return cachedValidExtent_.Value.found; }

                var found = false;
                extent = Extent.Empty;
                // A UTM system with known false easting and northing gets a box around them: FE ±
                // 3,000,000 and FN ± 9,450,000. For FE 500,000 and FN 0 this gives (−2,500,000,
                // −9,450,000) to (3,500,000, 9,450,000).
                if (GetUtmZone() != 0 && TryGetFalseEasting(out var fe) && TryGetFalseNorthing(out var fn))
                {
                    var d = 3000000.0;
                    var h = 9450000.0;
                    var min = new DVector2(fe - d, fn - h);
                    var max = new DVector2(fe + d, fn + h);
                    extent = new Extent(ref min, ref max);
                    found = true;
                }
                else if (GetEPSG() == 3857)
                {
                    // Reached only when the UTM branch did not apply. GetEPSG caches its result,
                    // so the repeated call for 3035 costs nothing; EPSG 3857 gets a square of
                    // ±20,037,508.34 on both axes.
                    var d = 20037508.34;
                    var min = new DVector2(-d, -d);
                    var max = new DVector2(d, d);
                    extent = new Extent(ref min, ref max);
                    found = true;
                }
                else if (GetEPSG() == 3035)
                {
                    // Extent of the LAEA Europe https://epsg.io/3035
                    extent = new Extent(800000, 800000, 8000000, 6900000);
                    found = true;
                }
                // Stores the result, found or not, together with the extent, which stays empty
                // when no branch matched.
                cachedValidExtent = new Cached<(bool found, Extent extent)>((found, extent));
                return found;
            }
        }

        /// <summary>
        /// Takes the locks of two instances in ascending instanceID order, so two threads locking
        /// the same pair in opposite argument order cannot deadlock. Being a ref struct, it lives
        /// only on the stack and is released by the using statement through its Dispose method.
        /// </summary>
        private readonly ref struct DualLock
        {
            private readonly GDALSpatRef g1, g2;

            public DualLock(GDALSpatRef ga, GDALSpatRef gb)
            {
                g1 = g2 = null;
                // A single non-null argument fills both slots; two nulls leave g1 and g2 null, and
                // no lock is taken.
                if (ga == null) { if (gb == null) { return; } ga = gb; }
                else if (gb == null) { gb = ga; }
                // The same instance is entered twice, which the reentrant Monitor allows; Dispose
                // exits it twice to balance.
                if (ga.instanceID == gb.instanceID) { g1 = ga; g2 = ga; }
                else if (ga.instanceID < gb.instanceID) { g1 = ga; g2 = gb; }
                else { g1 = gb; g2 = ga; }
                Monitor.Enter(g1.lockObject);
                Monitor.Enter(g2.lockObject);
            }

            /// <summary>
            /// Releases in reverse order of acquisition; the null checks cover the case where no
            /// lock was taken.
            /// </summary>
            public void Dispose()
            {
                if (g2 != null) { Monitor.Exit(g2.lockObject); }
                if (g1 != null) { Monitor.Exit(g1.lockObject); }
            }
        }

    }
}
