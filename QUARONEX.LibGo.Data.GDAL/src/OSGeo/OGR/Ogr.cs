/*
 * Wraps the native OGR vector API. Static entry points in Ogr build geometries from GML, WKB, WKT
 * and shapefile binary, open a geocoding session and query geometry-type flags. GeocodingSession,
 * FieldDomain, Layer, Feature and FeatureDefn each hold a native handle plus an IsOwned flag, and
 * that flag decides whether Dispose destroys the handle. Most calls run between Cpl.ResetLastError
 * and Cpl.CheckLastError, and calls that return OGRErr go through Ogr.CheckErrorCode, so native
 * failures surface as exceptions. Objects handed out by a parent, such as a layer's definition, a
 * feature's geometry or a layer's features, keep a reference to that parent, and borrowed handles
 * are wrapped as not owned.
 */
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.OGR
{
    public static class Ogr
    {
        /// <summary>
        /// Capability names meant for Layer.TestCapability, which passes the string to the native
        /// layer as UTF-8.
        /// </summary>
        public const string OLCCreateField = "CreateField";
        public const string OLCSequentialWrite = "SequentialWrite";
        public const string OLCDeleteFeature = "DeleteFeature";
        public const string OLCRandomWrite = "RandomWrite";
        public const string OLCDeleteField = "DeleteField";

        /// <summary>
        /// Returns null, rather than throwing, when the native call yields a null session; the
        /// resulting session is owned and must be disposed to free the native object.
        /// </summary>
        public static unsafe GeocodingSession GeocodeCreateSession(string[] options)
        {
            Cpl.ResetLastError();
            try
            {
                // The managed options are copied into a native string list that exists only for
                // the duration of the native call and is released right after it.
                QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList papszOptions = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(options);
                OGRGeocodingSessionH cPtr = OgrApi.OGRGeocodeCreateSession(papszOptions.paList);
                papszOptions.FreeMemory();
                return cPtr.Pointer == IntPtr.Zero ? null : new GeocodingSession(cPtr, true);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Returns an owned geometry with no parent, or null when the GML could not be parsed into
        /// a geometry.
        /// </summary>
        public static Geometry GeometryCreateFromGML(string gml)
        {
            byte[] utf8Data = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(gml);

            Cpl.ResetLastError();
            try
            {
                OGRGeometryH cPtr = OgrApi.OGR_G_CreateFromGML(utf8Data);
                return cPtr.Pointer == IntPtr.Zero ? null : new Geometry(cPtr, true, null);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Reads nBytes from the caller's buffer, which must stay valid for the call, and assigns
        /// no spatial reference because SpatialReference.Null is passed.
        /// </summary>
        public static unsafe Geometry GeometryCreateFromWkb(byte* wkbData, int nBytes)
        {
            Cpl.ResetLastError();
            OGRGeometryH cPtr;
            OGRErr error;
            error = OgrApi.OGR_G_CreateFromWkb(wkbData, SpatialReference.Null, out cPtr, nBytes);
            // The wrapper is built before the error check, so a handle returned alongside an error
            // code is still wrapped as owned.
            Geometry g = (cPtr.Pointer == IntPtr.Zero) ? null : new Geometry(cPtr, true, null);
            // A non-NONE OGRErr becomes an exception here, after any pending native error has been
            // checked.
            CheckErrorCode(error);
            return g;

        }

        public static unsafe Geometry GeometryCreateFromWkt(string wkt)
        {
            Cpl.ResetLastError();
            // Pinning keeps the UTF-8 buffer from moving while native code reads through a raw
            // pointer.
            fixed (byte* data = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(wkt))
            {
                // A fixed local is read-only and its address cannot be taken, yet the native call
                // wants a pointer to a pointer that it may advance past the parsed text, so a
                // mutable copy is passed instead.
                byte* data2 = data;
                OGRGeometryH cPtr;
                OGRErr error;
                error = OgrApi.OGR_G_CreateFromWkt(&data2, SpatialReference.Null, out cPtr);
                Geometry g = (cPtr.Pointer == IntPtr.Zero) ? null : new Geometry(cPtr, true, null);
                CheckErrorCode(error);
                return g;
            }
        }

        /// <summary>
        /// Follows the same pattern as GeometryCreateFromWkb, except that no spatial reference
        /// parameter is involved: wrap a non-null handle as owned, then turn a failing OGRErr into
        /// an exception.
        /// </summary>
        public static unsafe Geometry GeometryCreateFromShapeBin(byte* binData, int nBytes)
        {
            Cpl.ResetLastError();
            OGRGeometryH cPtr;
            OGRErr error;
            error = OgrApi.OGRCreateFromShapeBin(binData, out cPtr, nBytes);
            Geometry g = (cPtr.Pointer == IntPtr.Zero) ? null : new Geometry(cPtr, true, null);
            CheckErrorCode(error);
            return g;
        }
        /// <summary>
        /// Returns a nonzero int when the geometry type carries an M component, and zero otherwise.
        /// </summary>
        public static int GT_HasM(OGRwkbGeometryType type)
        {
            return OgrApi.OGR_GT_HasM(type);
        }

        /// <summary>
        /// Returns a nonzero int when the geometry type carries a Z component, and zero otherwise.
        /// </summary>
        public static int GT_HasZ(OGRwkbGeometryType type)
        {
            return OgrApi.OGR_GT_HasZ(type);
        }

        /// <summary>
        /// The type is flattened first and the requested flags are then added, so nonzero bSetZ and
        /// bSetM on a 2D point give the ZM point type, while zero for both gives the plain 2D type.
        /// </summary>
        public static OGRwkbGeometryType GT_SetModifier(OGRwkbGeometryType eType, int bSetZ, int bSetM)
        {
            return OgrApi.OGR_GT_SetModifier(eType, bSetZ, bSetM);
        }

        /// <summary>
        /// Sets a process-wide native switch, so it affects later geometry reads in every layer and
        /// thread, not only in the caller's objects.
        /// </summary>
        public static void SetNonLinearGeometriesEnabledFlag(int b)
        {
            OSGeo.GDAL.Cpl.ResetLastError();
            try
            {
                OgrApi.OGRSetNonLinearGeometriesEnabledFlag(b);
            }
            finally
            {
                OSGeo.GDAL.Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Calling CheckLastError first lets a recorded native error message surface before the
        /// fallback exception, which carries only the enum name, is thrown.
        /// </summary>
        internal static void CheckErrorCode(OGRErr error)
        {
            if (error != OGRErr.OGRERR_NONE)
            {
                Cpl.CheckLastError();
                throw new Exception(error.ToString());
            }
        }
    }

    /// <summary>
    /// Owns a native geocoding session created by Ogr.GeocodeCreateSession; the results of Geocode
    /// and GeocodeReverse are layers that must be disposed separately from the session.
    /// </summary>
    public sealed class GeocodingSession : QUARONEX.LibGo.Data.GDAL.IGdalObject, IDisposable
    {
        internal GeocodingSession(OGRGeocodingSessionH cPtr, bool isOwned)
        {
            IsOwned = isOwned;
            Pointer = cPtr;
        }

        internal OGRGeocodingSessionH Pointer { get; private set; }

        public bool IsOwned { get; private set; }

        /// <summary>
        /// Locking on the instance serialises concurrent Dispose calls, and clearing IsOwned before
        /// the destroy call means a second Dispose never frees the session twice.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (IsOwned)
                {
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        OgrApi.OGRGeocodeDestroySession(Pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }
                // The handle is cleared even when the session was not owned, so a disposed wrapper
                // never points at the native object again.
                Pointer = default(OGRGeocodingSessionH);
            }
        }

        /// <summary>
        /// The free-text query is converted to UTF-8 bytes, while the structured query and the
        /// options become temporary native string lists that are freed once the native call
        /// returns.
        /// </summary>
        public unsafe Layer Geocode(string pszQuery, string[] papszStructuredQuery, string[] papszOptions)
        {
            Cpl.ResetLastError();
            try
            {
                QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList listQuery = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(papszStructuredQuery);
                QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList listOptions = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(papszOptions);
                OGRLayerH cPtr = OgrApi.OGRGeocode(Pointer, StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(pszQuery), listQuery.paList, listOptions.paList);
                listQuery.FreeMemory();
                listOptions.FreeMemory();
                // The result is flagged as a geocoding result with no dataset parent, so
                // Layer.Dispose releases it through the geocoding free function.
                return cPtr.Pointer == IntPtr.Zero ? null : new Layer(cPtr, true, null, true);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Runs a reverse lookup at the given longitude and latitude, and returns null when the
        /// native call gives no result layer.
        /// </summary>
        public unsafe Layer GeocodeReverse(double dfLon, double dfLat, string[] papszOptions)
        {
            Cpl.ResetLastError();
            try
            {
                QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList listOptions = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(papszOptions);
                OGRLayerH cPtr = OgrApi.OGRGeocodeReverse(Pointer, dfLon, dfLat, listOptions.paList);
                listOptions.FreeMemory();
                // As with Geocode, the layer is owned and flagged as a geocoding result so that
                // its Dispose frees it correctly.
                return cPtr.Pointer == IntPtr.Zero ? null : new Layer(cPtr, true, null, true);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
    /// <summary>
    /// Wraps a native field domain; Dispose destroys it only when IsOwned is set.
    /// </summary>
    public sealed class FieldDomain : QUARONEX.LibGo.Data.GDAL.IGdalObject, IDisposable
    {
        internal FieldDomain(OGRFieldDomainH cPtr, bool isOwned)
        {
            IsOwned = isOwned;
            Pointer = cPtr;
        }

        internal OGRFieldDomainH Pointer { get; private set; }

        public bool IsOwned { get; private set; }

        /// <summary>
        /// Uses the same guarded dispose as the other wrappers: destroy only while owned, then
        /// clear the handle.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (IsOwned)
                {
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        OgrApi.OGR_FldDomain_Destroy(Pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }
                Pointer = default(OGRFieldDomainH);
            }
        }
        /// <summary>
        /// The native enumeration is an array of code/value entries whose end is marked by an entry
        /// with a null code pointer. For example, two entries followed by that terminator yield a
        /// list of two tuples.
        /// </summary>
        public unsafe List<(string Code, string Value)> GetCodedValues()
        {
            var enumeration = OgrApi.OGR_CodedFldDomain_GetEnumeration(Pointer);
            // When there is no enumeration, or its first entry is already the terminator, the
            // method returns null instead of an empty list.
            if (enumeration != null && enumeration->pszCode != IntPtr.Zero)
            {
                List<(string Code, string Value)> vals = new List<(string Code, string Value)>();
                while (enumeration != null && enumeration->pszCode != IntPtr.Zero)
                {
                    string code = StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(enumeration->pszCode);
                    string value = StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(enumeration->pszValue);

                    vals.Add((code, value));
                    // Pointer arithmetic moves to the next struct in the native array, one whole
                    // entry per step.
                    enumeration += 1;
                }
                return vals;
            }

            return null;
        }
    }



    /// <summary>
    /// Holds a native layer handle. A layer can come from a dataset, which is kept as parent, or
    /// from geocoding, and the origin decides how Dispose releases it. errorCount survives across
    /// GetNextFeature calls so that a run of failing reads can be stopped.
    /// </summary>
    public sealed class Layer : QUARONEX.LibGo.Data.GDAL.IGdalObject, IDisposable
    {
        private bool isGeocodingResult;
        private Dataset parent;
        /// <summary>
        /// Counts consecutive failed reads in GetNextFeature; it is cleared on any successful read
        /// and by ResetReading.
        /// </summary>
        private int errorCount = 0;

        internal Layer(OGRLayerH cPtr, bool isOwned, Dataset parent, bool isGeocodingResult)
        {
            IsOwned = isOwned;
            Pointer = cPtr;
            this.parent = parent;
            this.isGeocodingResult = isGeocodingResult;
        }
        internal OGRLayerH Pointer { get; private set; }

        public bool IsOwned { get; private set; }

        /// <summary>
        /// An owned layer with a dataset parent is handed back to that dataset. An owned geocoding
        /// result is freed natively. An owned layer that is neither has no release call, and only
        /// its handle is cleared.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (IsOwned)
                {
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        if (parent != null)
                        {
                            parent.ReleaseResultSet(this);
                        }
                        else if (isGeocodingResult)
                        {
                            OgrApi.OGRGeocodeFreeResult(Pointer);
                        }
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }
                Pointer = default(OGRLayerH);
                this.parent = null;
            }
        }

        /// <summary>
        /// A transaction failure surfaces as an exception through Ogr.CheckErrorCode; the same
        /// holds for every OGRErr-returning call in this class, including unsupported operations.
        /// </summary>
        public void CommitTransaction()
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_CommitTransaction(Pointer));
        }

        /// <summary>
        /// Writes the feature's current field and geometry values into the layer; the feature
        /// wrapper stays owned by the caller.
        /// </summary>
        public void CreateFeature(Feature ogrFeat)
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_CreateFeature(Pointer, ogrFeat.Pointer));
        }

        /// <summary>
        /// bApproxOK is passed through as an int flag; a nonzero value lets the native layer adjust
        /// the field definition when it cannot store the exact one.
        /// </summary>
        public void CreateField(FieldDefn field, int bApproxOK)
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_CreateField(Pointer, field.Pointer, bApproxOK));
        }

        /// <summary>
        /// The fid identifies the feature to remove, and any failure, such as an unknown fid,
        /// becomes an exception.
        /// </summary>
        public void DeleteFeature(long fid)
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_DeleteFeature(Pointer, fid));
        }

        public void DeleteField(int fieldIdx)
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_DeleteField(Pointer, fieldIdx));
        }

        /// <summary>
        /// The returned feature is owned and holds this layer as parent, so the caller must dispose
        /// it; null means no feature has that fid.
        /// </summary>
        public Feature GetFeature(long fid)
        {
            Cpl.ResetLastError();
            try
            {
                OGRFeatureH cPtr = OgrApi.OGR_L_GetFeature(Pointer, fid);
                return cPtr.Pointer == IntPtr.Zero ? null : new Feature(cPtr, true, this);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch the feature geometry type.
        /// </summary>
        /// <returns></returns>
        public OGRwkbGeometryType GetGeomType()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_L_GetGeomType(Pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// The definition belongs to the layer, so it is wrapped as not owned, and disposing it
        /// only clears the wrapper.
        /// </summary>
        public FeatureDefn GetLayerDefn()
        {
            Cpl.ResetLastError();
            try
            {
                OGRFeatureDefnH cPtr = OgrApi.OGR_L_GetLayerDefn(Pointer);
                return cPtr.Pointer == IntPtr.Zero ? null : new FeatureDefn(cPtr, false, this);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Converts the native UTF-8 name pointer into a managed string; the native string itself
        /// stays with the layer.
        /// </summary>
        public unsafe string GetName()
        {
            Cpl.ResetLastError();
            try
            {
                return StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(OgrApi.OGR_L_GetName(Pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Returns null both at the end of the layer and once too many consecutive reads have
        /// failed. Because errorCount is not cleared when the limit is reached, later calls return
        /// null at once until ResetReading is called. For example, with a limit of 3, three
        /// straight failures end the loop and log the stop message.
        /// </summary>
        public Feature GetNextFeature(ProcessInfo processInfo, string logPrefix)
        {
            Feature next = null;
            while (errorCount < QUARONEX.LibGo.Data.GDAL.GDALInitializer.MaxConsecutiveErrors)
            {
                try
                {
                    Cpl.ResetLastError();
                    try
                    {
                        OGRFeatureH cPtr = OgrApi.OGR_L_GetNextFeature(Pointer);
                        next = cPtr.Pointer == IntPtr.Zero ? null : new Feature(cPtr, true, this);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                    // A clean read ends any run of errors, so later failures start counting from
                    // zero again.
                    errorCount = 0;
                    return next;
                }
                catch(Exception ex)
                {
                    // Each failure is logged and counted, and the loop retries the read, which
                    // moves on through the native cursor.
                    errorCount++;
                    processInfo.LogWarning(ex, logPrefix);
                    // A feature read before CheckLastError threw is still handed back, so a
                    // warning raised by the native read does not drop the record; since a feature
                    // was read, the run of errors is cleared.
                    if (next != null)
                    {
                        errorCount = 0;
                        return next;
                    }
                }
            }

            processInfo.LogWarning(LoggingStackTrace.Create(), logPrefix + "Got too many consecutive errors. Stopping.");
            return null;
        }

        /// <summary>
        /// Fetch the spatial reference of a layer. Note: the owner of a shared (non-owned) SpatialReference will get 
        /// disposed when the Layer is disposed, destroying the shared SpatialReference. 
        /// So we return a cloned SpatialReference token.  
        /// </summary>
        /// <returns></returns>
        public SpatialReference GetSpatialRef()
        {
            // Returns null when the layer has no spatial reference. The temporary non-owned
            // wrapper is disposed by the using block once the clone has been made.
            Cpl.ResetLastError();
            try
            {
                OGRSpatialReferenceH cPtr = OgrApi.OGR_L_GetSpatialRef(Pointer);
                if (cPtr.Pointer != IntPtr.Zero)
                {
                    using (SpatialReference r = new SpatialReference(cPtr, false))
                    {
                        return r.Clone();
                    }
                }
                return null;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Rewinds the native read cursor and clears the error run, so that a layer stopped by
        /// GetNextFeature can be read again from the start.
        /// </summary>
        public void ResetReading()
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_L_ResetReading(Pointer);
                errorCount = 0;
            }
            finally
            {
                Cpl.CheckLastError();
            }

        }

        public void RollbackTransaction()
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_RollbackTransaction(Pointer));
        }

        /// <summary>
        /// The filter text is sent to the native layer as UTF-8 bytes, and a rejected expression
        /// becomes an exception.
        /// </summary>
        public void SetAttributeFilter(string filter_string)
        {
            Cpl.ResetLastError();
            byte[] utf8Filter = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(filter_string);
            Ogr.CheckErrorCode(OgrApi.OGR_L_SetAttributeFilter(Pointer, utf8Filter));
        }

        /// <summary>
        /// Rewrites the existing feature that has the same fid as ogrFeat.
        /// </summary>
        public void SetFeature(Feature ogrFeat)
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_SetFeature(Pointer, ogrFeat.Pointer));
        }

        /// <summary>
        /// Passing null sends a null handle, which removes any spatial filter that is in place.
        /// </summary>
        public void SetSpatialFilter(Geometry geom)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_L_SetSpatialFilter(Pointer, geom != null ? geom.Pointer : default(OGRGeometryH));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Limits later reads to features that intersect the given rectangle, with the corners
        /// given in the layer's own coordinates.
        /// </summary>
        public void SetSpatialFilterRect(double xmin, double ymin, double xmax, double ymax)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_L_SetSpatialFilterRect(Pointer, xmin, ymin, xmax, ymax);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Begins a transaction, to be ended by CommitTransaction or RollbackTransaction; a layer
        /// that does not support transactions makes this throw.
        /// </summary>
        public void StartTransaction()
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_StartTransaction(Pointer));
        }

        /// <summary>
        /// Asks the native layer to flush pending writes, and a failure becomes an exception.
        /// </summary>
        public void SyncToDisk()
        {
            Cpl.ResetLastError();
            Ogr.CheckErrorCode(OgrApi.OGR_L_SyncToDisk(Pointer));
        }

        /// <summary>
        /// Returns TRUE if the layer supports the requested capability. 
        /// </summary>
        /// <param name="cap"></param>
        /// <returns></returns>
        public int TestCapability(string cap)
        {
            // Meant for names such as the Ogr.OLC constants; a nonzero result means the capability
            // is available.
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_L_TestCapability(Pointer, StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(cap));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
    /// <summary>
    /// Wraps a native feature that is either read from a layer or created from a FeatureDefn. The
    /// parent field holds whichever of those two produced it and is dropped on Dispose. The getters
    /// and setters below call the native field functions directly, without the error reset and
    /// check that the other members use.
    /// </summary>
    public sealed class Feature : QUARONEX.LibGo.Data.GDAL.IGdalObject, IDisposable
    {
        private object parent;
        private OGRFeatureH pointer;

        internal Feature(OGRFeatureH cPtr, bool isOwned, Layer parent)
        {
            IsOwned = isOwned;
            pointer = cPtr;
            this.parent = parent;
        }
        /// <summary>
        /// Creates a new, empty, owned feature that follows the given definition, and throws when
        /// the native create returns a null handle.
        /// </summary>
        public Feature(FeatureDefn featDefn)
        {
            IsOwned = true;
            Cpl.ResetLastError();
            try
            {
                pointer = OgrApi.OGR_F_Create(featDefn.Pointer);
                if (pointer.Pointer == IntPtr.Zero)
                {
                    throw new Exception("Could not create Feature.");
                }
                this.parent = featDefn;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        internal OGRFeatureH Pointer
        {
            get { return this.pointer; }
        }

        public bool IsOwned { get; private set; }

        /// <summary>
        /// Uses the same guarded dispose as the other wrappers; for an owned feature, geometries
        /// obtained from GetGeometryRef refer into it and must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (IsOwned)
                {
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        OgrApi.OGR_F_Destroy(pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }
                this.pointer = default(OGRFeatureH);
                this.parent = null;
            }
        }


        public long GetFID()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_F_GetFID(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// The native buffer belongs to the feature, so its bytes are copied one by one into a new
        /// managed array. A null pointer or a length of zero gives null, not an empty array.
        /// </summary>
        public unsafe byte[] GetFieldAsBinary(int iField)
        {
            int numBytesReturned;
            byte* ptrBinaryData = OgrApi.OGR_F_GetFieldAsBinary(pointer, iField, out numBytesReturned);
            
            if (ptrBinaryData != null && numBytesReturned > 0)
            {
                byte[] ret = new byte[numBytesReturned];
                for (int i = 0; i < ret.Length; i++)
                {
                    ret[i] = ptrBinaryData[i];
                }
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Date parts come from the native call, the fractional float seconds are split into whole
        /// seconds and milliseconds, and the time-zone output wait is not used, so the result
        /// always has DateTimeKind.Unspecified.
        /// </summary>
        public DateTime GetFieldAsDateTime(int iField)
        {
            int year, month, day, hour, minute;
            float second;
            int wait;

            OgrApi.OGR_F_GetFieldAsDateTimeEx(pointer, iField, out year, out month, out day,
                out hour, out minute, out second, out wait);

            var kind = System.DateTimeKind.Unspecified;
            // Worked example: a second value of 12.5 gives lsec 12 and lmsec 500. The truncating
            // casts drop anything below one millisecond.
            int lsec = (int)second;
            int lmsec = (int)((second - lsec) * 1000);
            return new DateTime(year, month, day, hour, minute, lsec, lmsec, kind);
        }

        //Invalid values will be returned as 0.0. OGR_F_IsFieldSetAndNotNull should be used to verify if the field is valid.
        public double GetFieldAsDouble(int iField)
        {
            return OgrApi.OGR_F_GetFieldAsDouble(pointer, iField);
        }

        /// <summary>
        /// A null native pointer gives null, while a valid pointer with nElements of zero gives an
        /// empty array. Marshal.Copy then moves exactly nElements values out of the feature's own
        /// buffer.
        /// </summary>
        public unsafe double[] GetFieldAsDoubleList(int iField)
        {
            int nElements;
            double* dbls = OgrApi.OGR_F_GetFieldAsDoubleList(pointer, iField, out nElements);

            if (dbls == null)
            {
                return null;
            }

            double[] rgbl = new double[nElements];
            System.Runtime.InteropServices.Marshal.Copy(new IntPtr(dbls), rgbl, 0, nElements);
            return rgbl;
        }

        //Invalid values will be returned as 0. OGR_F_IsFieldSetAndNotNull should be used to verify if the field is valid.
        public int GetFieldAsInteger(int iField)
        {
            return OgrApi.OGR_F_GetFieldAsInteger(pointer, iField);
        }

        //Invalid values will be returned as 0. OGR_F_IsFieldSetAndNotNull should be used to verify if the field is valid.
        public long GetFieldAsInteger64(int iField)
        {
            return OgrApi.OGR_F_GetFieldAsInteger64(pointer, iField);
        }

        /// <summary>
        /// Follows the same copy pattern as GetFieldAsDoubleList, but for 64-bit integer lists:
        /// null for a null pointer, and otherwise a managed copy of nElements values.
        /// </summary>
        public unsafe long[] GetFieldAsInteger64List(int iField)
        {
            int nElements;
            long* lls = OgrApi.OGR_F_GetFieldAsInteger64List(pointer, iField, out nElements);
            if (lls == null)
            {
                return null;
            }

            long[] rgl = new long[nElements];
            System.Runtime.InteropServices.Marshal.Copy(new IntPtr(lls), rgl, 0, nElements);
            return rgl;
        }

        /// <summary>
        /// Follows the same copy pattern for 32-bit integer lists; the returned array does not
        /// depend on the feature's buffer once it has been copied.
        /// </summary>
        public unsafe int[] GetFieldAsIntegerList(int iField)
        {
            
            int nElements;
            int* ints = OgrApi.OGR_F_GetFieldAsIntegerList(pointer, iField, out nElements);

            if (ints == null)
            {
                return null;
            }

            int[] rgi = new int[nElements];
            System.Runtime.InteropServices.Marshal.Copy(new IntPtr(ints), rgi, 0, nElements);
            return rgi;
        }


        /// <summary>
        /// Fetch field value as a string.
        /// Currently list fields are treated as the first element.
        /// Binary fields are treated as NULL.
        /// </summary>
        /// <param name="iField"></param>
        /// <returns></returns>
        public unsafe string GetFieldAsString(int iField)
        {
            return StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(OgrApi.OGR_F_GetFieldAsString(pointer, iField));            
        }

        /// <summary>
        /// Fetch field value as a list of strings.
        /// Currently this method only works for StringList fields.
        /// </summary>
        /// <param name="iField"></param>
        /// <returns></returns>
        public unsafe string[] GetFieldAsStringList(int iField)
        {
            // The native list belongs to the feature, so it is wrapped only to be read into
            // managed strings and is never freed here.
            byte** strList = OgrApi.OGR_F_GetFieldAsStringList(pointer, iField);
            QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList strWrap = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(strList);
            return strWrap.GetManagedStringList();
        }

        public int GetFieldCount()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_F_GetFieldCount(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// The geometry belongs to the feature, so it is wrapped as not owned, with this feature as
        /// parent; it stays valid only while the feature keeps that geometry.
        /// </summary>
        public Geometry GetGeometryRef()
        {
            Cpl.ResetLastError();
            try
            {
                OGRGeometryH cPtr = OgrApi.OGR_F_GetGeometryRef(pointer);
                return cPtr.Pointer == IntPtr.Zero ? null : new Geometry(cPtr, false, this);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Test if a field has ever been assigned a value or not. 
        /// </summary>
        /// <param name="fieldIdx"></param>
        /// <returns></returns>
        public int IsFieldSet(int fieldIdx)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_F_IsFieldSet(pointer, fieldIdx);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Test if a field is null.
        /// </summary>
        /// <param name="fieldIdx"></param>
        /// <returns></returns>
        public int IsFieldNull(int fieldIdx)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_F_IsFieldNull(pointer, fieldIdx);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Returns TRUE if the given field has been set (even temporarily by a prior call to OGR_F_UnsetField()) and is not null.
        /// www.gdal.org/ogr__api_8h.html#acd169d2e21119df99a98ea9dcc89fc82
        /// </summary>
        /// <param name="fieldIdx"></param>
        /// <returns></returns>
        public int IsFieldSetAndNotNull(int fieldIdx)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_F_IsFieldSetAndNotNull(pointer, fieldIdx);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }


        /// <summary>
        /// Marks the field as set but null, which differs from UnsetField, where the field is left
        /// as never assigned.
        /// </summary>
        public void SetFieldNull(int fieldIdx)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_F_SetFieldNull(pointer, fieldIdx);
            }
            finally
            {
                Cpl.CheckLastError();
            }

        }
        /// <summary>
        /// A null array is passed with a length of zero.
        /// </summary>
        public void SetFieldBinary(int iField, byte[] data)
        {
            int nBytes = 0;

            if (data != null)
                nBytes = data.Length;

            OgrApi.OGR_F_SetFieldBinary(pointer, iField, nBytes, data);
        }

        /// <summary>
        /// Worked example: 10:15:30.250 is sent as second 30.25f. The time-zone flag of zero marks
        /// the zone as unknown, so DateTime.Kind is not passed on.
        /// </summary>
        public void SetFieldDateTime(int iField, DateTime dateTime)
        {
            int timeZoneFlag=0;
            System.Single second = dateTime.Second+ dateTime.Millisecond/1000f;

            OgrApi.OGR_F_SetFieldDateTimeEx(pointer, iField,
                dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, second, timeZoneFlag);
        }

        public void SetFieldDouble(int iField, double value)
        {
            OgrApi.OGR_F_SetFieldDouble(pointer, iField, value);
        }

        /// <summary>
        /// A null array is passed with a count of zero; otherwise the array length sets the element
        /// count.
        /// </summary>
        public void SetFieldDoubleList(int iField, double[] items)
        {
            OgrApi.OGR_F_SetFieldDoubleList(pointer, iField, items != null ? items.Length : 0, items);
        }

        public void SetFieldInteger(int iField, int value)
        {
            OgrApi.OGR_F_SetFieldInteger(pointer, iField, value);
        }

        public void SetFieldInteger64(int iField, long value)
        {
            OgrApi.OGR_F_SetFieldInteger64(pointer, iField, value);
        }

        /// <summary>
        /// Uses the same null handling as the other list setters: null means zero elements.
        /// </summary>
        public void SetFieldInteger64List(int iField, long[] items)
        {
            OgrApi.OGR_F_SetFieldInteger64List(pointer, iField, items != null ? items.Length : 0, items);
        }

        public void SetFieldIntegerList(int iField, int[] items)
        {
            OgrApi.OGR_F_SetFieldIntegerList(pointer, iField, items != null ? items.Length : 0, items);
        }

        public void SetFieldString(int iField, string value)
        {
            byte[] utf8 = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(value);
            OgrApi.OGR_F_SetFieldString(pointer, iField, utf8);
        }

        /// <summary>
        /// The strings are placed in a temporary native list that is freed after the native call,
        /// which keeps its own copy of the strings.
        /// </summary>
        public unsafe void SetFieldStringList(int iField, string[] value)
        {
            var utf8 = new QUARONEX.LibGo.Data.GDAL.Helpers.UnmanagedStringList(value);
            OgrApi.OGR_F_SetFieldStringList(pointer, iField, utf8.paList);
            utf8.FreeMemory();
        }

        /// <summary>
        /// ogrGeo must not be used after this call. A null argument removes the feature's geometry.
        /// An owned geometry is handed to the feature, and its wrapper is disowned so that it never
        /// frees the geometry again. A borrowed geometry is copied into the feature, and then its
        /// wrapper is disposed.
        /// </summary>
        public void SetGeometryDirectlyAndDispose(Geometry ogrGeo)
        {
            Cpl.ResetLastError();
            OGRErr error;
            //The OGR_F_SetGeometryDirectly() will reset the geometry created from GetGeometryRef.
            //Instead, use OGR_F_SetGeometry   
            if (ogrGeo == null)
            {
                error = OgrApi.OGR_F_SetGeometryDirectly(pointer, default(OGRGeometryH));
            }
            else if (ogrGeo.IsOwned)
            {
                error = OgrApi.OGR_F_SetGeometryDirectly(pointer, ogrGeo.Pointer);
                ogrGeo.DisownAndDispose();
            }
            else
            {
                error = OgrApi.OGR_F_SetGeometry(pointer, ogrGeo.Pointer);
                ogrGeo.Dispose();
            }
            Ogr.CheckErrorCode(error);
        }

        /// <summary>
        /// Returns the field to the never-assigned state, so IsFieldSet then reports zero.
        /// </summary>
        public void UnsetField(int fieldIdx)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_F_UnsetField(pointer, fieldIdx);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
    /// <summary>
    /// Describes the fields and geometry type of a layer's features. In the shown code it is
    /// created only by Layer.GetLayerDefn, as a non-owned view, so Dispose there only clears the
    /// handle and the parent.
    /// </summary>
    public sealed class FeatureDefn : QUARONEX.LibGo.Data.GDAL.IGdalObject, IDisposable
    {
        private Layer parent;

        internal FeatureDefn(OGRFeatureDefnH cPtr, bool isOwned, Layer parent)
        {
            IsOwned = isOwned;
            Pointer = cPtr;
            this.parent = parent;
        }
        internal OGRFeatureDefnH Pointer { get; private set; }

        public bool IsOwned { get; private set; }

        public void Dispose()
        {
            lock (this)
            {
                if (IsOwned)
                {
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        OgrApi.OGR_FD_Destroy(Pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }
                Pointer = default(OGRFeatureDefnH);
                this.parent = null;
            }
        }

        public int GetFieldCount()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_FD_GetFieldCount(Pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Each field definition belongs to this definition and is wrapped as not owned; an index
        /// outside the range gives null when the native call returns a null handle.
        /// </summary>
        public FieldDefn GetFieldDefn(int i)
        {
            Cpl.ResetLastError();
            try
            {
                OGRFieldDefnH cPtr = OgrApi.OGR_FD_GetFieldDefn(Pointer, i);
                return cPtr.Pointer == IntPtr.Zero ? null : new FieldDefn(cPtr, false, this);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// The name is sent as UTF-8 bytes; a name that matches no field gives -1 rather than an
        /// exception.
        /// </summary>
        public int GetFieldIndex(string name)
        {
            byte[] fieldName = StringEncoding.UnsafeUtf8Encoder.StringToUtf8Bytes(name);

            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_FD_GetFieldIndex(Pointer, fieldName);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Returns the geometry type declared in the definition, which is the type that features of
        /// the layer are expected to carry.
        /// </summary>
        public OGRwkbGeometryType GetGeomType()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_FD_GetGeomType(Pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
}
