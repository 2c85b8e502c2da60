using System;
using System.Runtime.InteropServices;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace OSGeo.OGR
{
    /// <summary>
    /// Raw P/Invoke declarations for the OGR C API in the "gdal" native library, all using cdecl.
    /// Strings go in as null-terminated byte arrays and come back as byte pointers. Whether the
    /// caller or the library owns a returned handle or buffer depends on the native function, so
    /// each caller must release results with the matching Destroy or Free function.
    /// </summary>
    internal static class OgrApi
    {
        #region Prepared Geometry Functions

        /// <summary>
        /// Create a prepared geometry from a Geometry.
        /// </summary>
        /// <param name="hGeom">handle to a geometry</param>
        /// <returns>Returns handle to a prepared geometry or NULL.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRPreparedGeometryH OGRCreatePreparedGeometry(OGRGeometryH hGeom);

        /// <summary>
        /// Destroy a prepared geometry.
        /// </summary>
        /// <param name="hPreparedGeom">Handle to a prepared geometry.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGRDestroyPreparedGeometry(OGRPreparedGeometryH hPreparedGeom);

        /// <summary>
        /// Returns TRUE if a prepared geometry intersects another geometry.
        /// </summary>
        /// <param name="hPreparedGeom">Handle to a prepared geometry.</param>
        /// <param name="hOtherGeom">Handle to another geometry.</param>
        /// <returns>Returns TRUE if geometries intersect.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int
        OGRPreparedGeometryIntersects(OGRPreparedGeometryH hPreparedGeom,
                                        OGRGeometryH hOtherGeom);

        #endregion

        #region Feature Functions

        /// <summary>
        /// Create a new feature from given definition.
        /// </summary>
        /// <param name="hDefn">Feature definition defining the fields and geometry for this feature.</param>
        /// <returns>A new OGRFeatureH if available., otherwise NULL.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFeatureH OGR_F_Create(OGRFeatureDefnH hDefn);

        /// <summary>
        /// Destroy feature.
        /// </summary>
        /// <param name="hFeat">Handle to feature to destroy.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_Destroy(OGRFeatureH hFeat);

        /// <summary>
        /// Fetch the feature identifier.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <returns>The feature identifier or OGRNullFID, if none has been assigned.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long OGR_F_GetFID(OGRFeatureH hFeat);

        /// <summary>
        /// Fetch field value as binary.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <param name="pnBytes">The number of bytes available in return value.</param>
        /// <returns>
        /// The field value. This data should not be altered. pnBytes may be NULL to just determine the number of bytes, 
        /// OFTBinary fields may have NULL values.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte*
        OGR_F_GetFieldAsBinary(OGRFeatureH hFeat, int iField, out int pnBytes);

        /// <summary>
        /// Fetch field value as a datetime.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <param name="pnYear">Return location for year (ie 2010)</param>
        /// <param name="pnMonth">Return location for month [1,12]</param>
        /// <param name="pnDay">Return location for day of the month [1,31]</param>
        /// <param name="pnHour">Return location for hour of the day [0,23]</param>
        /// <param name="pnMinute">Return location for minute of the hour [0,59]</param>
        /// <param name="pfSecond">Return location for seconds of the minute [0,59]</param>
        /// <param name="pnTZFlag">Return location for timezone offset in @ref GMT_FLAGS</param>
        /// <returns>TRUE on success or FALSE on failure.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_GetFieldAsDateTimeEx(OGRFeatureH hFeat, int iField, out int pnYear, out int pnMonth,
                                           out int pnDay, out int pnHour, out int pnMinute,
                                           out float pfSecond, out int pnTZFlag);

        /// <summary>
        /// Fetch field value as a double.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double OGR_F_GetFieldAsDouble(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Fetch field value as a double list from a OFTRealList or OFTIntegerList field.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <param name="pnCount">Places to put the count of returned doubles, may be NULL.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe double* 
        OGR_F_GetFieldAsDoubleList(OGRFeatureH hFeat, int iField, out int pnCount);

        /// <summary>
        /// Fetch field value as integer.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <returns>
        /// The field value. OFTReal fields values are converted into integer.
        /// </returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_GetFieldAsInteger(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Fetch field value as integer64.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <returns>
        /// The field value. OFTInteger fields values are converted into int64.
        /// </returns>
	[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long OGR_F_GetFieldAsInteger64(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Fetch field value as a integer64 list from a OFTInteger64List field.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <param name="pnCount">Places to put the count of returned integer64, may be NULL.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe long*
        OGR_F_GetFieldAsInteger64List(OGRFeatureH hFeat, int iField, out int pnCount);

        /// <summary>
        /// Fetch field value as a integer list from a OFTIntegerList field.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <param name="pnCount">Places to put the count of returned integers, may be NULL.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int* 
        OGR_F_GetFieldAsIntegerList(OGRFeatureH hFeat, int iField, out int pnCount);

        /// <summary>
        /// Fetch field value as string.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <returns>
        /// The field value. Formatted in form determined by the OGRFieldType. The returned string is owned by the OGRFeature 
        /// and should not be modified or freed by the application.OFTInteger or OFTReal fields will be translated to string using
        /// 'C' number locale.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OGR_F_GetFieldAsString(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Fetch field value as a string list.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to fetch.</param>
        /// <returns>
        /// The field value. This list is internal, should not be modified, and may change on the next call to OGR_F_GetFieldAsStringList().
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte** OGR_F_GetFieldAsStringList(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Fetch number of fields on this feature. This will always be the same as the field count for the OGRFeatureDefn.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <returns>Count of fields.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_GetFieldCount(OGRFeatureH hFeat);

        /// <summary>
        /// Fetch an handle to feature geometry.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <returns>The returned pointer is to an internal copy of the geometry. It should not be modified or freed by the application,
        /// and the geometry will become invalid on the next OGR call on the handle.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_F_GetGeometryRef(OGRFeatureH hFeat);

        /// <summary>
        /// Test if a field has ever been assigned a value or not.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <returns>TRUE if the field has been set, otherwise false.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_IsFieldSet(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Test if a field is null.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <returns>TRUE if the field is null.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_IsFieldNull(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Clear a fields value to null. 
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldNull(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Test if a field is set and not null.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <returns>TRUE if the field is set and not null for the feature.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_F_IsFieldSetAndNotNull(OGRFeatureH hFeat, int iField);

        /// <summary>
        /// Set field to binary data.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nBytes">The number of bytes pabyData contains.</param>
        /// <param name="pabyData">The binary data.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldBinary(OGRFeatureH hFeat, int iField, int nBytes, byte[] pabyData);

        /// <summary>
        /// Set field to datetime.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nYear">Year (including century). </param>
        /// <param name="nMonth">Month [1-12]. </param>
        /// <param name="nDay">Day of month [1-31]. </param>
        /// <param name="nHour">Hour [0-23]. </param>
        /// <param name="nMinute">Minute [0,59]. </param>
        /// <param name="fSecond">Seconds (including fractional part). </param>
        /// <param name="nTZFlag">timezone offset, GMT_FLAGS</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldDateTimeEx(OGRFeatureH hFeat, int iField, int nYear, int nMonth,
                                          int nDay, int nHour, int nMinute, float fSecond,
                                          int nTZFlag);

        /// <summary>
        /// Set field to double.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="dfValue">The value to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldDouble(OGRFeatureH hFeat, int iField, double dfValue);

        /// <summary>
        /// Set field to list of doubles.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nCount">The number of values in pdfValues.</param>
        /// <param name="panValues">The lists of values to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldDoubleList(OGRFeatureH hFeat, int iField, int nCount, 
                                              double[] panValues);

        /// <summary>
        /// Set field to integer value.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nValue">The value to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldInteger(OGRFeatureH hFeat, int iField, int nValue);

        /// <summary>
        /// Set field to integer 64 value.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nValue">The value to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldInteger64(OGRFeatureH hFeat, int iField, long nValue);

        /// <summary>
        /// Set field to list of integer64 integers.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nCount">The number of values in panValues.</param>
        /// <param name="panValues">The lists of values to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldInteger64List(OGRFeatureH hFeat, int iField, int nCount, 
                                              long[] panValues);

        /// <summary>
        /// Set field to list of integers.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="nCount">The number of values in panValues.</param>
        /// <param name="panValues">The lists of values to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldIntegerList(OGRFeatureH hFeat, int iField, int nCount, 
                                              int[] panValues);

        /// <summary>
        /// Set field.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="pszValue">The value to assign.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_SetFieldString(OGRFeatureH hFeat, int iField, byte[] pszValue);

        /// <summary>
        /// Set field to list of strings.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to test (zero based). Must be in range 0-(feature's_feature_definition_field_count-1).</param>
        /// <param name="pszValue">
        /// The value to assign. The array is terminate by a NULL pointer.
        /// </param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void OGR_F_SetFieldStringList(OGRFeatureH hFeat, int iField, byte** pszValue);

        /// <summary>
        /// Set feature geometry.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="hGeom">Handle to new geometry to apply to feature.</param>
        /// <returns>
        /// Currently OGRERR_NONE is always returned.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_F_SetGeometry(OGRFeatureH hFeat, OGRGeometryH hGeom);

        /// <summary>
        /// Take ownership of the geometry and apply to feature.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="hGeom">Handle to new geometry to apply to feature.</param>
        /// <returns>
        /// Currently OGRERR_NONE is always returned.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_F_SetGeometryDirectly(OGRFeatureH hFeat, OGRGeometryH hGeom);

        /// <summary>
        /// Clear a field, marking it as unset.
        /// </summary>
        /// <param name="hFeat">Handle to feature.</param>
        /// <param name="iField">Field to clear.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_F_UnsetField(OGRFeatureH hFeat, int iField);
        #endregion

        #region Feature Definition Functions

        /// <summary>
        /// Destroy a feature definition object and release all memory associated with it.
        /// </summary>
        /// <param name="hDefn">Handle to the definition to destroy.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_FD_Destroy(OGRFeatureDefnH hDefn);

        /// <summary>
        /// Fetch number of fields on the passed feature definition.
        /// </summary>
        /// <param name="hDefn">Handle to the feature definition to get the field count from.</param>
        /// <returns>Count of fields.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_FD_GetFieldCount(OGRFeatureDefnH hDefn);

        /// <summary>
        /// Fetch field definition of the passed feature definition.
        /// </summary>
        /// <param name="hDefn">Handle to the feature definition to get the field definition from.</param>
        /// <param name="iField">The field to fetch, between 0 and GetFieldCount()-1.</param>
        /// <returns>
        /// An handle to an internal field definition object or NULL if invalid index. 
        /// This object should not be modified or freed by the application.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFieldDefnH OGR_FD_GetFieldDefn(OGRFeatureDefnH hDefn, int iField);

        /// <summary>
        /// Find field by name.
        /// </summary>
        /// <param name="hDefn">Handle to the feature definition to get the field index from.</param>
        /// <param name="name">The field name to search for.</param>
        /// <returns>
        /// The field index, or -1 if no matching field is found.
        /// </returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int OGR_FD_GetFieldIndex(OGRFeatureDefnH hDefn, byte[] name);

        /// <summary>
        /// Fetch the geometry base type of the given feature definition.
        /// </summary>
        /// <param name="hDefn">Handle to the feature definition to get the type from.</param>
        /// <returns>the base geometry type.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRwkbGeometryType OGR_FD_GetGeomType(OGRFeatureDefnH hDefn);
        #endregion

        #region Field Definition Functions

        /// <summary>
        /// Create a new field definition 
        /// </summary>
        /// <param name="pszName">the name of the new field definition.</param>
        /// <param name="eType">the type of the new field definition.</param>
        /// <returns>
        /// An handle to the newly create object, or NULL if the allocation fails. 
        /// This should be free by calling OGR_Fld_Destroy() at one point
        /// </returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern OGRFieldDefnH OGR_Fld_Create(byte[] pszName, OGRFieldType eType);

        /// <summary>
        /// Destroy a field definition.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to destroy.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_Destroy(OGRFieldDefnH hDefn);

        /// <summary>
        /// Fetch default field value. This is only intended for use with newly created field definitions.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to get default from.</param>
        /// <returns>
        /// The field value. Formatted in form determined by the OGRFieldType. The returned string is owned by the OGRFeature 
        /// and should not be modified or freed by the application.OFTInteger or OFTReal fields will be translated to string using
        /// 'C' number locale.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OGR_Fld_GetDefault(OGRFieldDefnH hDefn);

        /// <summary>
        /// Fetch name of this field. 
        /// </summary>
        /// <param name="fieldDefn">Handle to the field definition to get the name from.</param>
        /// <returns>
        ///  The name of the field definition. This name should not be altered.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe byte* OGR_Fld_GetNameRef(OGRFieldDefnH fieldDefn);

		/// <summary>
		/// Fetch name of the domain in which values of this field must be. 
		/// </summary>
		/// <param name="fieldDefn">Handle to the field definition to get the name from.</param>
		/// <returns>
		///  The name of the field domain. This name should not be altered.
		/// </returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe byte* OGR_Fld_GetDomainName(OGRFieldDefnH fieldDefn);

        /// <summary>
        /// Get the formatting precision for this field. 
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to get precision from.</param>
        /// <returns>Precision.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_Fld_GetPrecision(OGRFieldDefnH hDefn);

        /// <summary>
        /// Fetch type of this field. 
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to get type from.</param>
        /// <returns>Field Type.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFieldType OGR_Fld_GetType(OGRFieldDefnH hDefn);

        /// <summary>
        /// Get the formatting width for this field.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to get width from.</param>
        /// <returns>Width.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_Fld_GetWidth(OGRFieldDefnH hDefn);

        /// <summary>
        /// Fetch subtype of this field.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to get subtype from.</param>
        /// <returns>Subtype.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFieldSubType OGR_Fld_GetSubType(OGRFieldDefnH hDefn);

        /// <summary>
        /// Check whether the field is driver specific
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to check.</param>
        /// <returns>TRUE if if the field is driver specific.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_Fld_IsDefaultDriverSpecific(OGRFieldDefnH hDefn);

        /// <summary>
        /// Return whether this field can receive null values.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to check.</param>
        /// <returns>TRUE if null values are permitted on this field. Fields are nullable by default.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_Fld_IsNullable(OGRFieldDefnH hDefn);

        /// <summary>
        /// Set field default value.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to set default on.</param>
        /// <param name="pszDefault">Default field value.</param>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void OGR_Fld_SetDefault(OGRFieldDefnH hDefn, byte[] pszDefault);

		/// <summary>
		/// Reset the name of this field. 
		/// </summary>
		/// <param name="layer">Handle to the field definition.</param>
		/// <param name="filter">The new name to assign</param>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_SetName(OGRFieldDefnH layer, byte[] filter);

		/// <summary>
		/// Set whether this field can receive null values.
		/// </summary>
		/// <param name="hDefn">Handle to the field definition to set nullable flag on.</param>
		/// <param name="bNullableIn">TRUE if the field may be null</param>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_SetNullable(OGRFieldDefnH hDefn, int bNullableIn);

        /// <summary>
        /// Set the formatting precision for this field in characters.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to set precision on.</param>
        /// <param name="nPrecision">Precision value.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_SetPrecision(OGRFieldDefnH hDefn, int nPrecision);

        /// <summary>
        /// Set the formatting width for this field in characters.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to set width on.</param>
        /// <param name="nNewWidth">New width value.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_SetWidth(OGRFieldDefnH hDefn, int nNewWidth);

        /// <summary>
        /// Set the field subtype.
        /// </summary>
        /// <param name="hDefn">Handle to the field definition to set subtype on.</param>
        /// <param name="subType">New subtype value.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_Fld_SetSubType(OGRFieldDefnH hDefn, OGRFieldSubType subType);

        #endregion

        #region Geometry Functions

        /// <summary>
        /// Add a geometry to an existing geometry of type GeometryCollection, MultiPoint, MultiLineString, MultiPolygon or MultiCurve.
        /// </summary>
        /// <param name="hGeom">handle of the geometry to which to add a geometry.</param>
        /// <param name="hNewSubGeom">new geometry to add to the existing geometry.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_G_AddGeometry(OGRGeometryH hGeom, OGRGeometryH hNewSubGeom);

        /// <summary>
        /// Add a geometry directly to an existing geometry.
        /// </summary>
        /// <param name="hGeom">handle of the geometry to which to add a geometry.</param>
        /// <param name="hNewSubGeom">new geometry to add to the existing geometry.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_G_AddGeometryDirectly(OGRGeometryH hGeom, OGRGeometryH hNewSubGeom);

		/// <summary>
		/// Assign all points of a point or a line string geometry.
		/// </summary>
		/// <param name="hGeom">handle of the geometry to which to assign the points.</param>
		/// <param name="nPointsIn">the number of points to be added</param>
		/// <param name="pabyX">pointer to the start of xvalues. If null further points will be set to zero.</param>
		/// <param name="nXStride">the number of bytes between subsequent x values, i.e. the stride.</param>
		/// <param name="pabyY">pointer to the start of yvalues. If null further points will be set to zero.</param>
		/// <param name="nYStride">the number of bytes between subsequent y values, i.e. the stride.</param>
		/// <param name="pabyZ">pointer to the start of zvalues, may be null.</param>
		/// <param name="nZStride">the number of bytes between subsequent z values, i.e. the stride.</param>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe void OGR_G_SetPoints(OGRGeometryH hGeom, int nPointsIn, void* pabyX, int nXStride, void* pabyY,
                                      int nYStride, void* pabyZ, int nZStride);

        /// <summary>
        /// Add a point to a geometry (line string or point). Exists as OGR_G_SetPoint() in GDAL 1.x.
        /// </summary>
        /// <param name="hGeom">geometry onto which to add a point.</param>
        /// <param name="dfX">x coordinate of point to add.</param>
        /// <param name="dfY">y coordinate of point to add.</param>
        /// <param name="dfZ">z coordinate of point to add (defaults to zero).</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_G_AddPoint(OGRGeometryH hGeom, double dfX, double dfY, double dfZ);

        /// <summary>
        /// Add a 2D point to a geometry (line string or point).
        /// </summary>
        /// <param name="hGeom">geometry onto which to add a point.</param>
        /// <param name="dfX">x coordinate of point to add.</param>
        /// <param name="dfY">y coordinate of point to add.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_G_AddPoint_2D(OGRGeometryH hGeom, double dfX, double dfY);

        /// <summary>
        /// Assign spatial reference to this object
        /// </summary>
        /// <param name="hGeom">The geometry to apply the new spatial reference system.</param>
        /// <param name="hSRS">Handle to the new OGRSpatialReference to apply.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_G_AssignSpatialReference(OGRGeometryH hGeom, SpatialReference hSRS);

        /// <summary>
        /// Buffer the object.
        /// </summary>
        /// <param name="hTarget">The input geometry.</param>
        /// <param name="dfDist">The buffer distance to be applied.</param>
        /// <param name="nQuadSegs">The number of segments used to approximate a 90 degree (quadrant) of curvature. </param>
        /// <returns>Geometry representing the buffered target geometry.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_Buffer(OGRGeometryH hTarget, double dfDist, int nQuadSegs);

        /// <summary>
        /// Compute the geometry centroid.
        /// </summary>
        /// <param name="hGeom">handle to geometry</param>
        /// <param name="hCentroidPoint">handle to point to receive the centroid result.</param>
        /// <returns>Returns OGRERR_NONE on success or OGRERR_FAILURE on error.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_Centroid(OGRGeometryH hGeom, OGRGeometryH hCentroidPoint);

        /// <summary>
        /// Make a copy of this object.
        /// </summary>
        /// <param name="hGeom">handle to the geometry to clone from.</param>
        /// <returns>an handle to a new clone geometry will be returned or null.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_Clone(OGRGeometryH hGeom);

        /// <summary>
        /// Make the geometry valid
        /// </summary>
        /// <param name="hGeom">handle to the geometry to make valid</param>
        /// <returns>an handle to a new geometry which is valid, or NULL upon failure</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_MakeValid(OGRGeometryH hGeom);

        /// <summary>
        /// Test if the geometry is valid.
        /// </summary>
        /// <param name="hThis">The geometry to test.</param>
        /// <returns>TRUE if the geometry is valid.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_G_IsValid")]
		internal static extern int OGR_G_IsValid(OGRGeometryH hThis);

        /// <summary>
        /// Test if the geometry is simple.
        /// </summary>
        /// <param name="hThis">The geometry to test.</param>
        /// <returns>TRUE if the geometry has no points of self-intersection nor self-tangency.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_G_IsSimple")]
		internal static extern int OGR_G_IsSimple(OGRGeometryH hThis);

        /// <summary>
        /// Test if geometry contains another geometry of the geometry.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>TRUE if hThis contains other, otherwise FALSE.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_G_Contains")]
        internal static extern int OGR_G_Contains(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Compute convex hull of a geometry.
        /// </summary>
        /// <param name="hTarget">The Geometry to calculate the convex hull of.</param>
        /// <returns>Geometry for the convex hull or NULL if it fails.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_G_ConvexHull")]
        internal static extern OGRGeometryH OGR_G_ConvexHull(OGRGeometryH hTarget);

        /// <summary>
        /// Create a geometry object from GML.
        /// </summary>
        /// <param name="pszGML">An XML fragment of GML containing a single geometry.</param>
        /// <returns>NULL on failure, otherwise the geometry.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern OGRGeometryH OGR_G_CreateFromGML(byte[] pszGML);

        /// <summary>
        /// Create geometry from WKB object.
        /// </summary>
        /// <param name="pabyData">Pointer to the input BLOB data.</param>
        /// <param name="hSRS">Handle to the spatial reference to be assigned to the created geometry object. This may be NULL.</param>
        /// <param name="phGeometry">The newly created geometry object will be assigned to this handle.</param>
        /// <param name="nBytes">The number of bytes of data available in pabyData, or -1 if it is not known, but assumed to be sufficient.</param>
        /// <returns>An error code.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr
        OGR_G_CreateFromWkb(byte* pabyData, SpatialReference hSRS,
                            out OGRGeometryH phGeometry, int nBytes);

        /// <summary>
        /// Create geometry from WKT object.
        /// </summary>
        /// <param name="ppszData">Input zero terminated string containing well known text. 
        /// Only the portion of the string used to represent the object will be updated.</param>
        /// <param name="hSRS">Spatial reference to be attached to the new geometry.</param>
        /// <param name="phGeometry">pointer to a handle to hold the new geometry. If the geometry cannot be created the handle will be NULL.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OGR_G_CreateFromWkt(byte** ppszData, SpatialReference hSRS, out OGRGeometryH phGeometry);

        /// <summary>
        /// Create a OGR geometry.
        /// </summary>
        /// <param name="eGeometryType">the geometry type code.</param>
        /// <returns>
        /// NULL on failure, or a new OGRGeometry handle.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_CreateGeometry(OGRwkbGeometryType eGeometryType);

        /// <summary>
        /// Test for crossing geometries.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>TRUE if hThis crosses other, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_Crosses(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Destroy geometry object.
        /// </summary>
        /// <param name="hGeom">handle to the geometry to destroy.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_G_DestroyGeometry(OGRGeometryH hGeom);

        /// <summary>
        /// Compute difference of two geometries.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>New geometry representing the difference or NULL if the difference is empty or an error occurs.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_Difference(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Test for disjointness.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>TRUE if the geometries are disjoint, otherwise FALSE.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int OGR_G_Disjoint(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Compute distance between two geometries.
        /// </summary>
        /// <param name="hFirst">The first geometry to to calculate the distance from.</param>
        /// <param name="hOther">The second geometry to to calculate the distance to.</param>
        /// <returns>Returns the distance between the geometries or -1 if an error occurs.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern double OGR_G_Distance(OGRGeometryH hFirst, OGRGeometryH hOther);

        /// <summary>
        /// Convert to GML format.
        /// </summary>
        /// <param name="hGeometry">The geometry to operate on.</param>
        /// <returns>A lcoally owned string containing the GML represenation of the geometry. Or NULL if the conversion fails.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OGR_G_ExportToGML(OGRGeometryH hGeometry);

        /// <summary>
        /// Convert geometry to well known BLOB format.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <param name="byteOrder">One of wkbXDR or wkbNDR indicating MSB or LSB byte order respectively.</param>
        /// <param name="buffer">a buffer into which the 
        /// binary representation is written. This buffer must be at least OGR_G_WkbSize() byte in size.</param>
        /// <returns>Currently OGRErr is always returned as OGRERR_NONE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OGR_G_ExportToIsoWkb(OGRGeometryH hGeom, OGRwkbByteOrder byteOrder,
                                              byte* buffer);

        /// <summary>
        /// Convert to ISO WKT format.
        /// </summary>
        /// <param name="hGeom">The geometry to operate on.</param>
        /// <param name="ppszSrcText">The pointer to location to place pointer to WKT in.</param>
        /// <returns>
        /// Currently OGRErr is always returned as OGRERR_NONE.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OGR_G_ExportToIsoWkt(OGRGeometryH hGeom, out byte* ppszSrcText);

        /// <summary>
        /// Convert geometry to well known BLOB format.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <param name="byteOrder">One of wkbXDR or wkbNDR indicating MSB or LSB byte order respectively.</param>
        /// <param name="buffer">a buffer into which the 
        /// binary representation is written. This buffer must be at least OGR_G_WkbSize() byte in size.</param>
        /// <returns>Currently OGRErr is always returned as OGRERR_NONE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OGR_G_ExportToWkb(OGRGeometryH hGeom, OGRwkbByteOrder byteOrder, 
                                byte* buffer);

        /// <summary>
        /// Convert to well-known text format.
        /// </summary>
        /// <param name="hGeom">geometry to convert to well-known text format.</param>
        /// <param name="ppszSrcText">The pointer to location to place pointer to WKT in.</param>
        /// <returns>Currently OGRErr is always returned as OGRERR_NONE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe OGRErr OGR_G_ExportToWkt(OGRGeometryH hGeom, out byte* ppszSrcText);

        /// <summary>
        /// Fetch number of elements in a geometry or number of geometries in container.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>Return the number of elements.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_GetGeometryCount(OGRGeometryH hGeom);

        /// <summary>
        /// Fetch geometry from a geometry container.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <param name="iSubGeom">the index of the subgeometry to fetch. Note geometry count is queried 
        /// with OGR_G_GetGeometryCount().</param>
        /// <returns>An handle to the geometry.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_GetGeometryRef(OGRGeometryH hGeom, int iSubGeom);

        /// <summary>
        /// Fetch geometry type.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>
        /// the geometry type code.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRwkbGeometryType OGR_G_GetGeometryType(OGRGeometryH hGeom);

        /// <summary>
        /// Fetch a point in line string or a point geometry.
        /// </summary>
        /// <param name="hGeom">The handle to the geometry to read the points from.</param>
        /// <param name="i">the vertex to fetch, from 0 to getNumPoints()-1, zero for a point.</param>
        /// <param name="pdfX">Pointer to value to set to x location.</param>
        /// <param name="pdfY">Pointer to value to set to y location.</param>
        /// <param name="pdfZ">Pointer to value to set to z location.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_G_GetPoint(OGRGeometryH hGeom, int i, out double pdfX, out double pdfY, out double pdfZ);

        /// <summary>
        /// Fetch number of points from a Line String or a Point.
        /// </summary>
        /// <param name="hGeom">The handle to the geometry to read the points count from.</param>
        /// <returns>Number of points or 0 if passed an invalid geometry.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_GetPointCount(OGRGeometryH hGeom);

        /// <summary>
        /// Returns all points in a line string or a point geometry.
        /// </summary>
        /// <param name="hGeom">The handle to the geometry to read the points from.</param>
        /// <param name="pabyX">Pointer to value to hold the x locations, may be NULL</param>
        /// <param name="nXStride">The number of bytes between each X value in the pabyX array, defaults to sizeof(double)</param>
        /// <param name="pabyY">Pointer to value to hold the y location, may be NULL</param>
        /// <param name="nYStride">The number of bytes between each Y value in the pabyY array, defaults to sizeof(double)</param>
        /// <param name="pabyZ">Pointer to value to hold the z location, may be NULL</param>
        /// <param name="nZStride">The number of bytes between each Z value in the pabyZ array, defaults to sizeof(double)</param>
        /// <returns>The number of points returned.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe int OGR_G_GetPoints(OGRGeometryH hGeom, double* pabyX, int nXStride, 
                             double* pabyY, int nYStride, double* pabyZ, int nZStride);

        /// <summary>
        /// Compute intersection.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>New geometry representing the intersection or NULL if the geometries have no common area.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_Intersection(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Do these features intersect?
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <param name="hOtherGeom">handle to the other geometry.</param>
        /// <returns>Returns TRUE if the geometries intersect, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl, 
        EntryPoint = "OGR_G_Intersects")]
        internal static extern int OGR_G_Intersects(OGRGeometryH hGeom, OGRGeometryH hOtherGeom);

        /// <summary>
        /// Checks if a geometry has the Z component.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>Returns TRUE if geometry has the Z component, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_Is3D(OGRGeometryH hGeom);

        /// <summary>
        /// Checks if a geometry has the M component.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>Returns TRUE if geometry has the M component, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_IsMeasured(OGRGeometryH hGeom);

        /// <summary>
        /// returns if the geometry is empty.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>Returns TRUE if geometry is empty, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_IsEmpty(OGRGeometryH hGeom);

        /// <summary>
        /// Test for overlap of geometries.
        /// </summary>
        /// <param name="hThis">The first geometry to test for overlaps against</param>
        /// <param name="hOther">The second geometry to test for overlaps against</param>
        /// <returns>Returns TRUE if one geometry overlaps another, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_G_Overlaps")]
        internal static extern int OGR_G_Overlaps(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Compute symmetric difference of two geometries.
        /// </summary>
        /// <param name="hThis">The first geometry to test against.</param>
        /// <param name="hOther">The second geometry to test against.</param>
        /// <returns>New geometry representing the XOR or NULL if the difference is empty or an error occurs.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_SymDifference(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Test for touching.
        /// </summary>
        /// <param name="hThis">The first geometry to test against.</param>
        /// <param name="hOther">The second geometry to test against.</param>
        /// <returns>TRUE if the geometries touch, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_Touches(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Apply arbitrary coordinate transformation to geometry.
        /// </summary>
        /// <param name="hGeom">handle to the geometry to transform.</param>
        /// <param name="hTransform">handle to the transformation to apply.</param>
        /// <returns>
        /// OGRERR_NONE on success or an error code.
        /// </returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_G_Transform(OGRGeometryH hGeom, CoordinateTransformation hTransform);

        /// <summary>
        /// Compute union of two geometries.
        /// </summary>
        /// <param name="hThis">The first geometry.</param>
        /// <param name="hOther">The other geometry.</param>
        /// <returns>Handle to a new geometry representing the union or NULL if the union is empty or an error occurs.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_Union(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Compute union of a geometry by recursively unioning its primitive elements.
        /// </summary>
        /// <param name="hThis">The input geometry.</param>
        /// <returns>New geometry representing the union or NULL if the union is empty or an error occurs.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_UnionCascaded(OGRGeometryH hThis);


        /// <summary>
        /// Returns a new geometry that unions all the parts of hThis. The caller owns the result
        /// and must free it with OGR_G_DestroyGeometry. Check for a NULL handle before use.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_UnaryUnion(OGRGeometryH hThis);

        /// <summary>
        /// Returns a new point that lies on the surface of hThis. The caller owns it and must free
        /// it with OGR_G_DestroyGeometry. Check for a NULL handle before use.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRGeometryH OGR_G_PointOnSurface(OGRGeometryH hThis);

        /// <summary>
        /// Test for containment.
        /// </summary>
        /// <param name="hThis">The first geometry to test against.</param>
        /// <param name="hOther">The second geometry to test against.</param>
        /// <returns>TRUE if the first geometry is contained in the second, otherwise FALSE.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_Within(OGRGeometryH hThis, OGRGeometryH hOther);

        /// <summary>
        /// Returns the size of the well known binary representation of a geometry.
        /// </summary>
        /// <param name="hGeom">handle to the geometry.</param>
        /// <returns>Returne the size of the geometry.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_G_WkbSize(OGRGeometryH hGeom);

        /// <summary>
        /// Return if the geometry type is a type with M.
        /// </summary>
        /// <param name="eType">geometry type to test.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_GT_HasM(OGRwkbGeometryType eType);

        /// <summary>
        /// Return if the geometry type is a 3D geometry type.
        /// </summary>
        /// <param name="eType">geometry type to test.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int OGR_GT_HasZ(OGRwkbGeometryType eType);

        /// <summary>
        /// Adds to or removes from the input geometry type (Z/M).
        /// </summary>
        /// <param name="eType">the input geometry type.</param>
        /// <param name="bSetZ">Add (true) or remove(false) Z component.</param>
        /// <param name="bSetM">Add (true) or remove(false) M component.</param>
        /// <returns>modified OGRwkbGeometryType</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRwkbGeometryType OGR_GT_SetModifier(OGRwkbGeometryType eType, int bSetZ, int bSetM);

        #endregion

        #region Layer Functions

        /// <summary>
        /// Commits a transaction.
        /// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_CommitTransaction(OGRLayerH hLayer);

        /// <summary>
        /// Create and write a new feature within a layer.
        /// </summary>
        /// <param name="hLayer">handle to the layer to write the feature to.</param>
        /// <param name="hFeat">handle to the feature to write to disk.</param>
        /// <returns>OGRERR_NONE on success.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_CreateFeature(OGRLayerH hLayer, OGRFeatureH hFeat);

        /// <summary>
        /// Create a new field on a layer.
        /// </summary>
        /// <param name="hLayer">handle to the layer to write the field definition.</param>
        /// <param name="hField">handle of the field definition to write to disk.</param>
        /// <param name="bApproxOK">If true, the field may be created in a slightly different form depending on the limitations of the format driver.</param>
        /// <returns>OGRERR_NONE on success.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_CreateField(OGRLayerH hLayer, OGRFieldDefnH hField,int bApproxOK);

        /// <summary>
        /// Delete feature from layer.
        /// </summary>
        /// <param name="hLayer">handle to the layer to delete the feature from.</param>
        /// <param name="nFID">Feature id of the feature to delete.</param>
        /// <returns>OGRERR_NONE if deletion is successful.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_DeleteFeature(OGRLayerH hLayer, long nFID);

        /// <summary>
        /// Delete an existing field on a layer.
        /// </summary>
        /// <param name="hLayer">the layer to read the field definition from.</param>
        /// <param name="iField">index to field in layer, from 0 to getFieldCount()-1.</param>
        /// <returns>OGRERR_NONE on success.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_DeleteField(OGRLayerH hLayer, int iField);

        /// <summary>
        ///  Fetch a feature by its identifier.
        /// </summary>
        /// <param name="hLayer">layer to read the feature from.</param>
        /// <param name="nFeatureId">feature id of the feature to read.</param>
        /// <returns>the requested feature or NULL if the feature doesn't exist or some error occurs.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFeatureH OGR_L_GetFeature(OGRLayerH hLayer, long nFeatureId);

        /// <summary>
        /// Fetch the geometry type or the all geometries of the OGRFeatures.
        /// </summary>
        /// <param name="hLayer">layer to get the geometry type of.</param>
        /// <returns>the geometry type or OGRwkbGeometryType.wkbUnknown if there are many possible types included (or if the driver can't inform)</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRwkbGeometryType OGR_L_GetGeomType(OGRLayerH hLayer);

        /// <summary>
        /// Fetch the schema information for this layer.
        /// </summary>
        /// <param name="hLayer">the layer to get the definition from.</param>
        /// <returns>An OGRFeatureDefn containing the schema of this layer; this object should not be modified or freed by the application.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFeatureDefnH OGR_L_GetLayerDefn(OGRLayerH hLayer);

        /// <summary>
        /// Fetch the name of this layer.
        /// </summary>
        /// <param name="hLayer">the layer to get the name from.</param>
        /// <returns>the layer name (the phisical name).</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern unsafe byte* OGR_L_GetName(OGRLayerH hLayer);

        /// <summary>
        /// Fetch the next available feature from this layer.
        /// </summary>
        /// <param name="hLayer">handle to the layer to read the feature from.</param>
        /// <returns>OGR feature or NULL if no more features are available.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRFeatureH OGR_L_GetNextFeature(OGRLayerH hLayer);

        /// <summary>
        /// Fetch the spatial reference system for this layer.
        /// Do not release returned SR with OSRRelease() or while iterating over features in case of
        /// a shapefile (@see bug https://github.com/OSGeo/gdal/issues/1592).
        /// </summary>
        /// <param name="hLayer">handle to the layer to get the spatial ref from</param>
        /// <returns>A handle to the OGRSpatialReference or null on in case of a error.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRSpatialReferenceH OGR_L_GetSpatialRef(OGRLayerH hLayer);

        /// <summary>
        /// Reset feature reading to start on the first feature.
        /// </summary>
        /// <param name="hLayer">The layer to reset.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_L_ResetReading(OGRLayerH hLayer);

        /// <summary>
        /// Roll back a transaction.
        /// </summary>
        /// <param name="hLayer">Layer.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_RollbackTransaction(OGRLayerH hLayer);

        /// <summary>
        /// Set a new attribute query.
        /// </summary>
        /// <param name="layer">handle to the layer on which to set the query.</param>
        /// <param name="filter">query in restricted SQL WHERE format.</param>
        /// <returns>OGR Error code</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern OGRErr OGR_L_SetAttributeFilter(OGRLayerH layer, byte[] filter);

        /// <summary>
        /// Rewrite an existing feature.
        /// </summary>
        /// <param name="hLayer">layer to write the feature to.</param>
        /// <param name="hFeat">the feature to write.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_SetFeature(OGRLayerH hLayer, OGRFeatureH hFeat);

        /// <summary>
        /// Set a new spatial filter.
        /// </summary>
        /// <param name="hLayer">handle to the layer on which to set the spatial filter.</param>
        /// <param name="hGeom">handle to the geometry to use as a filtering region.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_L_SetSpatialFilter(OGRLayerH hLayer, OGRGeometryH hGeom);

        /// <summary>
        /// Set a new rectangular spatial filter.
        /// </summary>
        /// <param name="hLayer">handle to the layer on which to set the spatial filter.</param>
        /// <param name="dfMinX">the minX value for rectangle.</param>
        /// <param name="dfMinY">the minY value for rectangle.</param>
        /// <param name="dfMaxX">the maxX value for rectangle.</param>
        /// <param name="dfMaxY">the maxY value for rectangle.</param>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void OGR_L_SetSpatialFilterRect(OGRLayerH hLayer, double dfMinX, double dfMinY,
                                                double dfMaxX, double dfMaxY);

        /// <summary>
        /// For datasources which support transactions, starts a transaction
        /// </summary>
        /// <param name="hLayer">The layer to start the transaction on.</param>
        /// <returns>OGRERR_NONE on success.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_StartTransaction(OGRLayerH hLayer);

        /// <summary>
        /// Flush pending changes to disk.
        /// </summary>
        /// <param name="hLayer">the layer to flush.</param>
        /// <returns>OGRERR_NONE if no error occurs (even if nothing is done) or an error code.</returns>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
        internal static extern OGRErr OGR_L_SyncToDisk(OGRLayerH hLayer);

        /// <summary>
        /// Test if this layer supported the named capability.
        /// </summary>
        /// <param name="hLayer">The layer to query</param>
        /// <param name="pszCap">The name of the capability to test.</param>
        /// <returns>TRUE if the layer has the requested capability, or FALSE otherwise. OGRLayers will return FALSE for any unrecognised capabilities.</returns>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "OGR_L_TestCapability")]
        internal static extern int OGR_L_TestCapability(OGRLayerH hLayer, byte[] pszCap);

		#endregion
		#region Utility Functions
		#region Geocoding

		/// <summary>
		/// Runs a forward geocoding query within a session. The query string and both string lists
		/// are passed as native pointers, so byte arrays must be null-terminated and pointer lists
		/// must end with a NULL entry. The returned layer must be released with
		/// OGRGeocodeFreeResult, not with the ordinary layer functions.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe OGRLayerH
		OGRGeocode(OGRGeocodingSessionH hSession, byte[] pszQuery, byte** papszStructuredQuery, byte** papszOptions);

		/// <summary>
		/// Opens a geocoding session configured by a NULL-terminated list of option strings.
		/// Release the handle with OGRGeocodeDestroySession once no more queries will use it.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe OGRGeocodingSessionH OGRGeocodeCreateSession(byte** papszOptions);

		/// <summary>
		/// Releases a session created by OGRGeocodeCreateSession. The handle must not be used for
		/// further queries after this call.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void OGRGeocodeDestroySession(OGRGeocodingSessionH hSession);

		/// <summary>
		/// Frees a result layer returned by OGRGeocode or OGRGeocodeReverse. Features read from
		/// that layer should be finished with before this is called.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void OGRGeocodeFreeResult(OGRLayerH hLayer);

		/// <summary>
		/// Reverse geocoding for one coordinate. Longitude comes before latitude, so swapping them
		/// silently queries a different place. Free the result with OGRGeocodeFreeResult.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe OGRLayerH
		OGRGeocodeReverse(OGRGeocodingSessionH hSession, double dfLon, double dfLat, byte** papszOptions);

		#endregion


		#region Flags

		/// <summary>
		/// Sets a process-wide flag in the native library rather than one tied to a handle. It
		/// therefore affects every layer and geometry the process reads afterwards. Pass 0 for
		/// FALSE and any other value for TRUE.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void OGRSetNonLinearGeometriesEnabledFlag(int bFlag);

		#endregion

		#region Field Domain

		/// <summary>
		/// Frees a field domain handle that the caller owns. Pointers obtained from the domain,
		/// such as its coded-value enumeration, must not be used after this call.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void OGR_FldDomain_Destroy(OSGeo.GDAL.OGRFieldDomainH hFieldDomain);

		#endregion

		#region Coded Domain

		/// <summary>
		/// Returns a pointer into the domain's own coded-value array. The array belongs to the
		/// domain and is valid only as long as the domain handle is. Read it before calling
		/// OGR_FldDomain_Destroy, and do not free it separately.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl)]
		internal static extern unsafe OSGeo.GDAL.OGRCodedValue* 
		OGR_CodedFldDomain_GetEnumeration(OSGeo.GDAL.OGRFieldDomainH hFieldDomain);

		#endregion
		#endregion
		/// <summary>
		/// Bound through a decorated C++ symbol rather than a plain C name, which ties it to one
		/// pointer width. Use it only through OGRCreateFromShapeBin, which calls it when
		/// Environment.Is64BitProcess is false.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl, 
			EntryPoint = "?OGRCreateFromShapeBin@@YAHPAEPAPAVOGRGeometry@@H@Z")]
		internal static extern unsafe OGRErr OGRCreateFromShapeBinX86(byte* pabyShape, out OGRGeometryH geo, int nBytes);

		/// <summary>
		/// The 64-bit counterpart of OGRCreateFromShapeBinX86. The decorated symbol is specific to
		/// 64-bit builds, so it is reached only through OGRCreateFromShapeBin.
		/// </summary>
		[DllImport("gdal", CallingConvention = CallingConvention.Cdecl,
			EntryPoint = "?OGRCreateFromShapeBin@@YAHPEAEPEAPEAVOGRGeometry@@H@Z")]
		internal static extern unsafe OGRErr OGRCreateFromShapeBinX64(byte* pabyShape, out OGRGeometryH geo, int nBytes);

        /// <summary>
        /// Decorated C++ entry point for the 32-bit build. Call it only through OGRWriteToShapeBin,
        /// which selects it when the process is not 64-bit.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "?OGRWriteToShapeBin@@YAHPBVOGRGeometry@@PAPAEPAH@Z")]
        internal static extern unsafe OGRErr OGRWriteToShapeBinX86(OGRGeometryH geometry, out byte* ppabyShape, out int pnBytes);

        /// <summary>
        /// Decorated C++ entry point for the 64-bit build. Call it only through OGRWriteToShapeBin,
        /// which selects it when Environment.Is64BitProcess is true.
        /// </summary>
        [DllImport("gdal", CallingConvention = CallingConvention.Cdecl,
            EntryPoint = "?OGRWriteToShapeBin@@YAHPEBVOGRGeometry@@PEAPEAEPEAH@Z")]
        internal static extern unsafe OGRErr OGRWriteToShapeBinX64(OGRGeometryH geometry, out byte* ppabyShape, out int pnBytes);

        /// <summary>
        /// Builds a geometry from a shape-binary buffer by calling the import that matches the
        /// bitness of the current process. The two imports point at different decorated C++ entry
        /// points, so only one of them exists in a given native build. Callers must use this method
        /// rather than either import directly. nBytes is passed through unchanged, so it must match
        /// the length of the data at pabyShape.
        /// </summary>
        internal static unsafe OGRErr OGRCreateFromShapeBin(byte* pabyShape, out OGRGeometryH geo, int nBytes)
		{
			// P/Invoke binds an import on its first call, not when the class loads. Because of
			// that, checking bitness here means the entry point for the other pointer width is
			// never looked up. Calling it would throw EntryPointNotFoundException.
			if (Environment.Is64BitProcess)
			{
				// On success geo receives a new native geometry. The code here never releases it,
				// so the caller owns it.
				return OGRCreateFromShapeBinX64(pabyShape, out geo, nBytes);
			}

			// Any process that is not 64-bit takes this path. It therefore relies on the 32-bit
			// decorated entry point being present in the loaded library.
			return OGRCreateFromShapeBinX86(pabyShape, out geo, nBytes);
		}

        /// <summary>
        /// Converts a geometry to shape-binary using the import that matches the bitness of the
        /// current process, for the same reason as OGRCreateFromShapeBin. On return, ppabyShape
        /// points to a buffer allocated by the native side, and pnBytes gives its length. Nothing
        /// here frees that buffer, so releasing it is up to the caller.
        /// </summary>
        internal static unsafe OGRErr OGRWriteToShapeBin(OGRGeometryH geometry, out byte* ppabyShape, out int pnBytes)
        {
            // The bitness check must come before either call. Binding happens on the first call,
            // so an import that does not exist in this build is never resolved.
            if (Environment.Is64BitProcess)
            {
                // 64-bit processes only. The output values come straight from the native call, and
                // this method does not inspect the error code.
                return OGRWriteToShapeBinX64(geometry, out ppabyShape, out pnBytes);
            }

            // Fallback for 32-bit processes. No further checks are made, so the error code
            // returned by the native call is passed to the caller as it stands.
            return OGRWriteToShapeBinX86(geometry, out ppabyShape, out pnBytes);
        }

    }
}
