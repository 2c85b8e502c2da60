using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Helpers.StringEncoding;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace OSGeo.OGR
{
    /// <summary>
    /// Wrapper around a native geometry handle. Owned geometries are destroyed on Dispose. Borrowed
    /// ones, such as parts fetched from a container, only drop their handle.
    /// </summary>
    public sealed class Geometry : IGdalObject
    {
        /// <summary>
        /// The container whose native memory holds this geometry. The reference keeps that wrapper
        /// reachable while the part is in use.
        /// </summary>
        private object parent;

        internal OGRGeometryH pointer;

        internal Geometry(OGRGeometryH cPtr, bool isOwned, object parent)
        {
            IsOwned = isOwned;
            pointer = cPtr;
            this.parent = parent;
        }

        /// <summary>
        /// Creates an empty geometry of the given type, owned by this wrapper.
        /// </summary>
        public Geometry(OGRwkbGeometryType wkbGeometryType)
        {
            IsOwned = true;
            Cpl.ResetLastError();
            try
            {
                pointer = OgrApi.OGR_G_CreateGeometry(wkbGeometryType);
                if (pointer.Pointer == IntPtr.Zero)
                    throw new Exception("Could not create Geometry.");
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        internal OGRGeometryH Pointer
        {
            get { return pointer; }
        }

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
                        OgrApi.OGR_G_DestroyGeometry(pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }

                pointer = default(OGRGeometryH);
                parent = null;
            }
        }

        /// <summary>
        /// Add a geometry directly to another geometry container that accepts them (e.g. MULTIPOLYGON) 
        ///  OR Add a part to a multipoint, multilinestring, or multipolygon.
        /// </summary>
        /// <remarks>
        /// <para>Implements OGRGeometry::addGeometryDirectly().</para>
        /// <para>This method adds the geometry to the collection (a copy is made { the "ogrGeo" member is disposed}).</para>
        /// </remarks>
        /// <param name="ogrGeo">
        /// <para>Geometry to add to the multi-geometry.</para>
        /// <para>The passed geometry is no more usable and SHOULD NOT be disposed.</para>
        /// </param>
        public void AddGeometryDirectlyAndDispose(Geometry ogrGeo)
        {
            Cpl.ResetLastError();
            {
                OGRErr error;
                // An owned part is handed to the container without copying. DisownAndDispose then
                // drops the wrapper's handle without destroying the native object, which now
                // belongs to the container.
                if (ogrGeo.IsOwned)
                {
                    error = OgrApi.OGR_G_AddGeometryDirectly(pointer, ogrGeo.Pointer);
                    ogrGeo.DisownAndDispose();
                }
                else
                {
                    // A borrowed part cannot be handed over, so the container receives a copy and
                    // the wrapper is only detached.
                    error = OgrApi.OGR_G_AddGeometry(pointer, ogrGeo.Pointer);
                    ogrGeo.Dispose();
                }
                // Checked after the argument has been disposed, so ogrGeo is unusable even when
                // this throws.
                Ogr.CheckErrorCode(error);
            }
        }

        public void AddGeometry(Geometry ogrGeo)
        {
            Cpl.ResetLastError();
            {
                // The container stores a copy. ogrGeo stays with the caller and must still be
                // disposed.
                Ogr.CheckErrorCode(OgrApi.OGR_G_AddGeometry(pointer, ogrGeo.Pointer));
            }
        }

        /// <summary>
        /// Add a point to a geometry (line string or point).
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_G_AddPoint().</para>
        /// </remarks>
        /// <param name="x">Input X coordinate.</param>
        /// <param name="y">Input Y coordinate.</param>
        /// <param name="z">Input Z coordinate.</param>
        public void AddPoint(double x, double y, double z)
        {
            OgrApi.OGR_G_AddPoint(pointer, x, y, z);
        }

        /// <summary>
        /// Add a point to a geometry (line string or point).
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_G_AddPoint_2D().</para>
        /// </remarks>
        /// <param name="pointX">Input X coordinate.</param>
        /// <param name="pointY">Input Y coordinate.</param>
        public void AddPoint_2D(double pointX, double pointY)
        {
            OgrApi.OGR_G_AddPoint_2D(pointer, pointX, pointY);
        }

        public void AssignSpatialReference(SpatialReference spatialReference)
        {
            Cpl.ResetLastError();
            try
            {
                // A null argument is accepted and mapped to SpatialReference.Null instead of
                // reaching the native call as a managed null.
                OgrApi.OGR_G_AssignSpatialReference(pointer, spatialReference ?? SpatialReference.Null);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry Buffer(double dfDist, int nQuadSegs)
        {
            Cpl.ResetLastError();
            try
            {
                // Returns null when the native call yields no geometry. Otherwise the result is
                // owned by the caller.
                return create(OgrApi.OGR_G_Buffer(pointer, dfDist, nQuadSegs));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public bool IsSimple()
        {
            Cpl.ResetLastError();
            try
            {
                // Only an exact 1 counts as simple; any other native value gives false.
                return OgrApi.OGR_G_IsSimple(pointer) == 1;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public bool IsValid()
        {
            return OgrApi.OGR_G_IsValid(pointer) == 1;
        }

        public Geometry MakeValid()
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_MakeValid(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry Centroid()
        {
            Cpl.ResetLastError();
            try
            {
                // The native call writes into an existing point, so one is allocated first.
                Geometry centroid = new Geometry(OGRwkbGeometryType.wkbPoint);
                // A nonzero return means no centroid was computed. The preallocated point is
                // released and null returned, so callers must check for null.
                if (OgrApi.OGR_G_Centroid(pointer, centroid.pointer) != 0) {
                    centroid.Dispose();
                    return null;
                }
                return centroid;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry Clone()
        {
            Cpl.ResetLastError();
            try
            {
                // The clone is always owned by the caller and has no parent, whatever this
                // geometry's ownership.
                return new Geometry(OgrApi.OGR_G_Clone(pointer), true, null);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Contains(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                // getPtr turns a null argument into a zero handle, and the native predicate
                // decides the result.
                return OgrApi.OGR_G_Contains(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry ConvexHull()
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_ConvexHull(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Shared by the operations that return a new geometry. A zero handle becomes null;
        /// anything else becomes a caller-owned wrapper with no parent.
        /// </summary>
        private static Geometry create(OGRGeometryH ptr)
        {
            if (ptr.Pointer == IntPtr.Zero)
            {
                return null;
            }

            return new Geometry(ptr, true, null);
        }

        public int Crosses(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Crosses(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry Difference(Geometry inPoly)
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_Difference(pointer, getPtr(inPoly)));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Disjoint(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Disjoint(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Removes the associated lifetime with the geometry, letting it live beyond .NET lifetime.
        /// Any Dispose() and the default garbage collection WILL NOT free the unmanaged memory.
        /// This should only be used when loading an geometry inside using() and then passing it out to the calling function.
        /// </summary>
        public void DisownAndDispose()
        {
            // Monitor locks are reentrant, so the nested Dispose can take the same lock.
            lock (this)
            {
                // Only an owned geometry has native memory to hand over, so disowning a borrowed
                // one is refused.
                if (!IsOwned)
                    throw new Exception("Cannot disown geometry, because it is not owned in the first place!");
                // Cleared first, so the following Dispose skips the native destroy and only drops
                // the handle.
                IsOwned = false;
                Dispose();
            }
        }

        public double Distance(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Distance(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public unsafe string ExportToGML()
        {
            Cpl.ResetLastError();
            try
            {
                byte* utf8_bytes = OgrApi.OGR_G_ExportToGML(pointer);
                string result = UnsafeUtf8Encoder.Utf8PointerToString(utf8_bytes);

                // The native string is allocated for the caller, so it is freed with VSIFree once
                // it has been copied.
                CplApi.VSIFree(utf8_bytes);

                return result;
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// buffer must hold at least WkbSize() bytes. The native call writes that many, and no
        /// length is checked here.
        /// </summary>
        public unsafe void ExportToIsoWkb(OGRwkbByteOrder byteOrder, byte* buffer)
        {
            Cpl.ResetLastError();
            {
                Ogr.CheckErrorCode(OgrApi.OGR_G_ExportToIsoWkb(pointer, byteOrder, buffer));
            }
        }

        public unsafe string ExportToIsoWkt()
        {
            Cpl.ResetLastError();
            {
                byte* utf8_bytes;
                OGRErr err = OgrApi.OGR_G_ExportToIsoWkt(pointer, out utf8_bytes);
                // Converted and freed before the error check, so the native buffer is released
                // even when CheckErrorCode throws.
                var result = UnsafeUtf8Encoder.Utf8PointerToString(utf8_bytes);

                CplApi.VSIFree(utf8_bytes);
                Ogr.CheckErrorCode(err);

                return result;
            }
        }

        public unsafe void ExportToWkb(OGRwkbByteOrder byteOrder, byte* buffer)
        {
            Cpl.ResetLastError();
            {
                Ogr.CheckErrorCode(OgrApi.OGR_G_ExportToWkb(pointer, byteOrder, buffer));
            }
        }

        public unsafe byte[] ExportToShapeBin()
        {
            Cpl.ResetLastError();
            {
                byte* buffer;
                int buflen;
                OGRErr err = OgrApi.OGRWriteToShapeBin(pointer, out buffer, out buflen);
                byte[] result;
                // A zero length or a null buffer yields null rather than an empty array.
                if (buflen > 0 && buffer != null)
                {
                    result = new byte[buflen];
                    // Copied into managed memory because the native buffer is freed below.
                    for (int i = 0; i < buflen; i++)
                    {
                        result[i] = buffer[i];
                    }
                }
                else
                {
                    result = null;
                }
                // Freed whenever it was allocated, even when the length was zero. This happens
                // before the error check, so a throw does not leak it.
                if (buffer != null)
                {
                    CplApi.VSIFree(buffer);
                }
                Ogr.CheckErrorCode(err);
                return result;
            }
        }

        public unsafe string ExportToWkt()
        {
            Cpl.ResetLastError();
            {
                byte* utf8_bytes;
                OGRErr err = OgrApi.OGR_G_ExportToWkt(pointer, out utf8_bytes);
                string result = UnsafeUtf8Encoder.Utf8PointerToString(utf8_bytes);

                CplApi.VSIFree(utf8_bytes);

                Ogr.CheckErrorCode(err);

                return result;
            }
        }

        /// <summary>
        /// Fetch the number of elements in a geometry or number of geometries in
        /// container.
        /// </summary>
        /// <remarks>
        /// <para>Only geometries of type wkbPolygon, wkbMultiPolygon, wkbMultiLineString,
        /// wkbMultiPoint and wkbGeometryCollection may return a non-zero value.  Other
        /// geometry types will return 0.</para>
        /// <para>For a polygon, the returned number is the number of rings (exterior ring + interior rings).</para>
        /// </remarks>
        /// <returns>Count of elements.</returns>
        public int GetGeometryCount()
        {
            return OgrApi.OGR_G_GetGeometryCount(pointer);
        }
        
        /// <summary>
        /// Fetch geometry from a geometry container.
        /// </summary>
        /// <remarks>
        /// <para>This method returns a pointer to a geometry within another container geometry.
        /// The returned geometry remains owned by the container, and should not be modified.  The
        /// returned geometry is only valid as long as the parent container exists and is not modified.</para>
        /// <para>For polygons, the returned geometry is the exterior ring for i=0 and the interior rings for i&gt;0.</para>
        /// </remarks>
        /// <param name="i">The index of the geometry to fetch, between 0 and getNumGeometries()-1</param>
        /// <returns>A pointer to the internal geometry, null on failure.</returns>
        public Geometry GetGeometryRef(int i)
        {
            // The index must be in 0..GetGeometryCount()-1. Outside that range the native call
            // gives a zero handle, which becomes null.
            OGRGeometryH ptr = OgrApi.OGR_G_GetGeometryRef(pointer, i);
            if (ptr.Pointer == IntPtr.Zero)
                return null;
            // Borrowed: not owned, with this container as parent. Disposing it never frees the
            // part, and it becomes invalid once this geometry is disposed or modified.
            return new Geometry(ptr, false, this);
        }

        /// <summary>
        /// Fetch geometry type.
        /// </summary>
        /// <returns>The geometry type code.</returns>
        public OGRwkbGeometryType GetGeometryType()
        {
            return OgrApi.OGR_G_GetGeometryType(pointer);
        }

        /// <summary>
        /// Fetch a point in line string or a point geometry.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_G_GetPoint().</para>
        /// </remarks>
        /// <param name="i">Index of vertex to fetch (zero based).</param>
        /// <param name="x">Value of X are returned here.</param>
        /// <param name="y">Value of Y are returned here.</param>
        /// <param name="z">Value of Z are returned here.</param>
        public void GetPoint(int i, out double x, out double y, out double z)
        {
            OgrApi.OGR_G_GetPoint(pointer, i, out x, out y, out z);
        }

        /// <summary>
        /// Get number of points from a Linestring or Point.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_G_GetPointCount().</para>
        /// </remarks>
        /// <returns>Number of points inside this geometry.</returns>
        public int GetPointCount()
        {
            return OgrApi.OGR_G_GetPointCount(pointer);
        }

        /// <summary>
        /// <para>This method is the same as the C function OGR_G_GetPoints().</para>
        /// </summary>
        /// <param name="pabyX">A buffer of at least (sizeof(double) * nMaxPoints) bytes, or NULL.</param>
        /// <param name="nXStride">The number of bytes between each X value in the pabyX array.</param>
        /// <param name="pabyY">A buffer of at least (sizeof(double) * nMaxPoints) bytes, or NULL.</param>
        /// <param name="nYStride">The number of bytes between each Y value in the pabyY array.</param>
        /// <param name="pabyZ">A buffer of at least (sizeof(double) * nMaxPoints) bytes, or NULL.</param>
        /// <param name="nZStride">The number of bytes between each Z value in the pabyZ array.</param>
        public unsafe void GetPoints(double* pabyX, int nXStride, double* pabyY, int nYStride, double* pabyZ, int nZStride)
        {
            // Each non-null buffer needs room for GetPointCount() values at its stride. For
            // example, for interleaved x, y, z in one double array, pass stride 24 with pointers
            // at element offsets 0, 1 and 2.
            OgrApi.OGR_G_GetPoints(pointer, pabyX, nXStride, pabyY, nYStride, pabyZ, nZStride);
        }
        
        /// <summary>
        /// A null geometry becomes the zero handle instead of throwing.
        /// </summary>
        private static OGRGeometryH getPtr(Geometry geo)
        {
            return geo == null ? default(OGRGeometryH) : geo.pointer;
        }

        public Geometry Intersection(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_Intersection(pointer, getPtr(g2)));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Intersects(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Intersects(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Is3D()
        {
            return OgrApi.OGR_G_Is3D(pointer);
        }

        public int IsMeasured()
        {
            return OgrApi.OGR_G_IsMeasured(pointer);
        }

        public int IsEmpty()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_IsEmpty(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Overlaps(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Overlaps(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry SymmetricDifference(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_SymDifference(pointer, getPtr(g2)));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Touches(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Touches(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Apply arbitrary coordinate transformation to geometry.
        /// </summary>
        /// <remarks>
        /// <para>This method will transform the coordinates of a geometry from
        /// their current projection to a new projection.  The actual
        /// transformation is done via the OGRCoordinateTransformation::Transform()
        /// method.</para>
        /// <para>Note that this method rewrite the existing geometry</para>
        /// </remarks>
        public void Transform(CoordinateTransformation coordTrans)
        {
            // Rewrites the coordinates in place. Any error code other than OGRERR_NONE is raised
            // as a CoordTransformException carrying that code.
            OGRErr err = OgrApi.OGR_G_Transform(pointer, coordTrans);
            if (err != OGRErr.OGRERR_NONE)
            {
                throw new CoordTransformException("Could not transform Geometry, OgrError: " + err);
            }
        }

        public Geometry Union(Geometry exPoly)
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_Union(pointer, getPtr(exPoly)));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry UnionCascaded()
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_UnionCascaded(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry UnaryUnion()
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_UnaryUnion(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public Geometry PointOnSurface()
        {
            Cpl.ResetLastError();
            try
            {
                return create(OgrApi.OGR_G_PointOnSurface(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        public int Within(Geometry g2)
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_G_Within(pointer, getPtr(g2));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Returns size of related binary representation.
        /// </summary>
        public int WkbSize()
        {
            Cpl.ResetLastError();
            try
            {
                // The byte count a buffer needs for ExportToWkb or ExportToIsoWkb.
                return OgrApi.OGR_G_WkbSize(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

    }
}
