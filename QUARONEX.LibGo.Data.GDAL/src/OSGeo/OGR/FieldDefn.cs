using System;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Helpers.StringEncoding;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace OSGeo.OGR
{
    /// <summary>
    /// Managed wrapper around a native field definition handle. IsOwned decides whether Dispose
    /// destroys the native object. A definition borrowed from a FeatureDefn is not owned, so
    /// Dispose only detaches it.
    /// </summary>
    public sealed class FieldDefn : IGdalObject
    {
        /// <summary>
        /// Holds the feature definition that owns a borrowed field, keeping it reachable while this
        /// wrapper uses its handle. It is cleared on Dispose.
        /// </summary>
        FeatureDefn parent;

        OGRFieldDefnH pointer;

        /// <summary>
        /// With isOwned false the native object belongs to parent, and Dispose never destroys it.
        /// </summary>
        internal FieldDefn(OGRFieldDefnH cPtr, bool isOwned, FeatureDefn parent)
        {
            IsOwned = isOwned;
            pointer = cPtr;
            this.parent = parent;
        }

        public FieldDefn(string name, OGRFieldType type)
        {
            // Marked owned before the native call. If creation fails the constructor throws, so no
            // instance with a zero handle reaches a caller.
            IsOwned = true;
            Cpl.ResetLastError();
            try
            {
                // The name is passed as UTF-8 bytes, so non-ASCII names reach the native library
                // intact.
                pointer = OgrApi.OGR_Fld_Create(UnsafeUtf8Encoder.StringToUtf8Bytes(name), type);
                if (pointer.Pointer == IntPtr.Zero)
                    throw new Exception("Could not create FieldDefn.");
            }
            finally
            {
                // Runs even when the zero-handle check throws, so a recorded native error is still
                // checked on a failed creation.
                Cpl.CheckLastError();
            }
        }

        internal OGRFieldDefnH Pointer
        {
            get { return pointer; }
        }

        public bool IsOwned { get; private set; }

        public void Dispose()
        {
            // Locking on the instance serialises concurrent Dispose calls, so the native destroy
            // runs at most once.
            lock (this)
            {
                if (IsOwned)
                {
                    // Cleared before the destroy call, so a second Dispose skips it.
                    IsOwned = false;
                    Cpl.ResetLastError();
                    try
                    {
                        OgrApi.OGR_Fld_Destroy(pointer);
                    }
                    finally
                    {
                        Cpl.CheckLastError();
                    }
                }

                // Reset for owned and borrowed wrappers alike. Any later call passes a zero handle
                // to native code.
                pointer = default(OGRFieldDefnH);
                parent = null;
            }
        }

        /// <summary>
        /// Return default value.
        /// </summary>
        public unsafe string GetDefault()
        {
            Cpl.ResetLastError();
            try
            {
                // The native default string is copied into a managed string before returning. It
                // is not freed here, because the field definition keeps it.
                return UnsafeUtf8Encoder.Utf8PointerToString(OgrApi.OGR_Fld_GetDefault(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch type of this field.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_GetType().</para>
        /// </remarks>
        public OGRFieldType GetFieldType()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_Fld_GetType(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch name of this field.
        /// </summary>
        /// <remarks>
        /// <para>The returned pointer is to an internal string that should not be altered and may change on the next call.</para>
        /// <para>This method is the same as the C function OGR_Fld_GetNameRef().</para>
        /// </remarks>
        public unsafe string GetName()
        {
            Cpl.ResetLastError();
            try
            {
                // Copied at once, because the native name buffer may change on the next call and
                // must not be held.
                return UnsafeUtf8Encoder.Utf8PointerToString(OgrApi.OGR_Fld_GetNameRef(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch field domain name. 
        /// </summary>
        public unsafe string GetDomainName()
        {
            Cpl.ResetLastError();
            try
            {
                return UnsafeUtf8Encoder.Utf8PointerToString(OgrApi.OGR_Fld_GetDomainName(pointer));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Get the formatting precision for this field.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_GetPrecision().</para>
        /// </remarks>
        /// <returns>
        /// The precision.
        /// </returns>
        public int GetPrecision()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_Fld_GetPrecision(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Get the formatting width for this field.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_GetWidth().</para>
        /// </remarks>
        public int GetWidth()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_Fld_GetWidth(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Fetch subtype of this field.
        /// </summary>
        public OGRFieldSubType GetSubType()
        {
            Cpl.ResetLastError();
            try
            {
                return OgrApi.OGR_Fld_GetSubType(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Return whether the default value is driver specific.
        /// </summary>
        /// <remarks>
        /// <para>Driver specific default values are those that are not NULL, a numeric value, a
        /// literal value enclosed between single quote characters, CURRENT_TIMESTAMP, CURRENT_TIME,
        /// CURRENT_DATE or datetime literal value (e.g. '2015/04/01 12:34:56.789')</para>
        /// </remarks>
        public int IsDefaultDriverSpecific()
        {
            Cpl.ResetLastError();
            try
            {
                // Native flag kept as int: nonzero means driver specific, zero means not.
                return OgrApi.OGR_Fld_IsDefaultDriverSpecific(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Return whether the field is nullable.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_IsNullable().</para>
        /// <para>Note: in some cases, this might return true while the field may contain null
        /// value due to the driver unability to retrieve that information. It might also
        /// return false and still be able to contain null values, but not using the
        /// natural way to assign a null value. For example, a numeric field with a
        /// not-null constraint might contain null values due to the driver not being
        /// able to address them.</para>
        /// </remarks>
        public int IsNullable()
        {
            Cpl.ResetLastError();
            try
            {
                // Same native convention: nonzero means nullable, zero means not nullable.
                return OgrApi.OGR_Fld_IsNullable(pointer);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set default field value.
        /// </summary>
        public void SetDefault(string defaultValStr)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_Fld_SetDefault(pointer, UnsafeUtf8Encoder.StringToUtf8Bytes(defaultValStr));
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Reset the name of this field.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_SetName().</para>
        /// </remarks>
        /// <param name="name">New name.</param>
        public void SetName(string name)
        {
            Cpl.ResetLastError();
            try
            {
                // Encoded before the call, so the native side receives UTF-8 bytes rather than a
                // managed string.
                byte[] name_bytes = UnsafeUtf8Encoder.StringToUtf8Bytes(name);
                OgrApi.OGR_Fld_SetName(pointer, name_bytes);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set whether this field can be NULL.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_SetNullable().</para>
        /// </remarks>
        public void SetNullable(int bNullableIn)
        {
            Cpl.ResetLastError();
            try
            {
                // Pass 1 for nullable or 0 for not nullable. The value reaches the native library
                // unchanged.
                OgrApi.OGR_Fld_SetNullable(pointer, bNullableIn);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set the formatting precision for this field in characters.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_SetPrecision().</para>
        /// </remarks>
        /// <param name="nPrecision">New precision with respect to this field.</param>
        public void SetPrecision(int nPrecision)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_Fld_SetPrecision(pointer, nPrecision);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set the formatting width for this field in characters.
        /// </summary>
        /// <remarks>
        /// <para>This method is the same as the C function OGR_Fld_SetWidth().</para>
        /// </remarks>
        /// <param name="nNewWidth">New width with respect to this field.</param>
        public void SetWidth(int nNewWidth)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_Fld_SetWidth(pointer, nNewWidth);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }

        /// <summary>
        /// Set subtype of this field.
        /// </summary>
        /// <param name="subType">New subtype.</param>
        public void SetSubType(OGRFieldSubType subType)
        {
            Cpl.ResetLastError();
            try
            {
                OgrApi.OGR_Fld_SetSubType(pointer, subType);
            }
            finally
            {
                Cpl.CheckLastError();
            }
        }
    }
}
