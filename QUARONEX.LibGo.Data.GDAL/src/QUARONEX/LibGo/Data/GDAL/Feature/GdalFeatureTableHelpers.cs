/*
 * Converts between OGR layers and the library's feature tables. It opens or creates a GDAL layer,
 * works out its edit capabilities, geometry type, Z/M flags and spatial reference, and passes them
 * to a GDALFeatureTableUpdater built over the given feature table. Attribute schemas are
 * translated in both directions: OGR field definitions become DataColumns (GetColumnFromOgrField,
 * collected by GetColumnMapping), and DataColumns become OGR fields (GetOgrFieldType,
 * GetOgrFieldFromColumn). Width, precision and defaults use the quoted text form that the reverse
 * path parses. GetGeometryType and GetShapeType convert geometry types together with their Z and M
 * modifiers, and the finally blocks of CreateNew and OpenExisting decide whether the OGR layer
 * stays open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    /// <summary>
    /// Stateless helper class: every member is static and the only shared data is the
    /// DefaultValueKeywords array.
    /// </summary>
    public static class GDALFeatureTableHelpers
    {

        /// <summary>
        /// Asks the driver about each capability by its OGR name; a capability counts only when
        /// TestCapability returns exactly 1. Any exception from the native calls is logged and
        /// yields caps built with false, so a failing driver gives a read-only table instead of a
        /// failed open.
        /// </summary>
        internal static FeatureTableCaps GetFeatureTableCaps(Layer ogrLayer)
        {
            try
            {
                return new FeatureTableCaps(sequentialWrite: ogrLayer.TestCapability("SequentialWrite") == 1,
                    deleteFeature: ogrLayer.TestCapability("DeleteFeature") == 1,
                    updateFeature: ogrLayer.TestCapability("RandomWrite") == 1,
                    createField: ogrLayer.TestCapability("CreateField") == 1,
                    deleteField: ogrLayer.TestCapability("DeleteField") == 1);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "TestCapability failed.");
                return new FeatureTableCaps(false);
            }
        }

        /// <summary>
        /// Used right after a layer is created: row writes, deletes and updates follow the editable
        /// flag without asking the driver, and only field creation and deletion are tested, each
        /// also requiring editable. With editable false, short-circuiting means TestCapability is
        /// never called and every flag is false.
        /// </summary>
        internal static FeatureTableCaps GetFeatureTableCapsEx(bool editable, Layer ogrLayer)
        {
            try
            {
                return new FeatureTableCaps(sequentialWrite: editable,
                    deleteFeature: editable,
                    updateFeature: editable,
                    createField: editable && ogrLayer.TestCapability("CreateField") == 1,
                    deleteField : editable && ogrLayer.TestCapability("DeleteField") == 1);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "TestCapability failed.");
                return new FeatureTableCaps(false);
            }
        }

        /// <summary>
        /// Creates a new OGR layer from the given columns, builds a GDALFeatureTableUpdater over
        /// featClass for it, and returns featClass itself; the updater instance is not kept here.
        /// fieldMapping is assigned by OgrDataSource.CreateLayer before anything else can fail. The
        /// layer is created with the geoType, zAware and srcSpatRef arguments, and explicit
        /// settings in creationInfo replace them only afterwards, for the updater.
        /// </summary>
        public static TType CreateNew<TType>(TType featClass, FeatureTableLoader creationInfo,
                                      GeometryType geoType, bool zAware, List<DataColumn> fields,
                                      ISpatRef srcSpatRef, ISpatRef destSpatRef, out Dictionary<string, string> fieldMapping, FeatureTableCreationOptions creationOptions)
          where TType :FeatureTable
        {
            //create layer with filedefninition based on datatoble
            var ogrLayer = OgrDataSource.CreateLayer(creationInfo.Connection, creationInfo.Name, geoType, zAware, srcSpatRef, creationOptions,  fields, out fieldMapping);
            // From here on the layer exists, so the finally block has to run whatever the updater
            // does.
            try
            {
                //layer now exists -> set capabilities
                var caps = GetFeatureTableCapsEx(true, ogrLayer.Layer);

                // An explicit shape-type setting overrides the type the layer was created with,
                // and the Z flag is taken from ZAwareSetting in the same branch.
                if (creationInfo.ShapeTypeSetting.IsSet)
                {
                    geoType = creationInfo.ShapeTypeSetting.Value;
                    zAware = creationInfo.ZAwareSetting.Value;
                }

                if (creationInfo.SrcSpatRefSetting.IsSet)
                {
                    srcSpatRef = creationInfo.SrcSpatRefSetting.Value;
                }
                
                // The fifth argument is false here and true in OpenExisting; measured and
                // wasConverted are false and no coordinate transforms are passed.
                new GDALFeatureTableUpdater<TType>(ProcessInfo.NoDialog, featClass, creationInfo, ogrLayer,
                                                              false, caps, geoType, zAware, false, false, srcSpatRef, destSpatRef, null, null);
                return featClass;
            }
            finally
            {
                // The layer stays open only when its source is marked KeepOpen or
                // OnlyEditableAfterCreate; otherwise it is released, even when the updater
                // constructor throws.
                if (!ogrLayer.LayerSource.KeepOpen && !ogrLayer.LayerSource.OnlyEditableAfterCreate)
                {
                    ogrLayer.Dispose();
                }
            }
        }
   
        /// <summary>
        /// Opens an existing layer, derives capabilities, geometry type and spatial reference, and
        /// builds the updater over featClass, which is returned as passed in. Geometry detection
        /// uses the explicit setting if there is one; otherwise it starts from the layer definition
        /// and then runs driver-specific probes of the file itself. Exceptions from opening, from
        /// GetShapeType or from the updater propagate after the finally block has released the
        /// layer.
        /// </summary>
        public static TType OpenExisting<TType>(ProcessInfo processInfo, TType featClass, FeatureTableLoader creationInfo,
                                                                ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
            where TType : FeatureTable
        {
            OgrDataLayer ogrLayer = null;
            // Starts true so that any exception before the updater is built releases the layer;
            // only the success path may clear it.
            bool disposeLayer = true;
            PackedOgrLayerHelper packedOgrLayerHelper = null;
            try
            {
                // A non-null packedOgrLayerHelper marks a layer opened through the packed path; it
                // is disposed in the finally block in every case.
                ogrLayer = PackedOgrLayerHelper.OpenLayer(creationInfo, true, out packedOgrLayerHelper);

                FeatureTableCaps caps;
                // Read-only sources and packed layers get all-false caps without asking the
                // driver; only an updatable, unpacked layer calls TestCapability.
                if (ogrLayer.LayerSource.Update == 0 || packedOgrLayerHelper != null)
                {
                    caps = new FeatureTableCaps(false);
                }
                else
                {
                    caps = GetFeatureTableCaps(ogrLayer.Layer);
                }
                GeometryType geoType;
                bool zAware;
                bool measured;
                bool wasConverted;
                ISpatRef srcSpatRef;

                // An explicit shape type skips every probe below, including the single-to-multi
                // folding, and measured and wasConverted are then false.
                if (creationInfo.ShapeTypeSetting.IsSet)
                {
                    geoType = creationInfo.ShapeTypeSetting.Value;
                    zAware = creationInfo.ZAwareSetting.Value;
                    measured = false;
                    wasConverted = false;
                }
                else
                {

                    // The layer definition is a native handle and is disposed as soon as the
                    // geometry type has been read.
                    var def = ogrLayer.Layer.GetLayerDefn();
                    var ogrGeoType = def.GetGeomType();
                    def.Dispose();

                    // Splits the OGR type into a base type and Z/M flags; unsupported curve types
                    // throw here and abort the open. Example: a 25D polygon yields SinglePolygon
                    // with zAware true, which is later folded into MultiPolygon.
                    GetShapeType(ogrGeoType, out geoType, out zAware, out measured, out wasConverted);

                    // Compared against the unflattened OGR type, so only a Z geometry collection
                    // matches; for that driver such layers are read as Z multipolygons with
                    // wasConverted set, replacing the GeometryCollection that GetShapeType
                    // returned.
                    if (ogrGeoType == OGRwkbGeometryType.wkbGeometryCollection25D)
                    {
                        var driverName = ogrLayer.LayerSource.DriverName;
                        if (driverName.Contains("FileGDB", StringComparison.InvariantCultureIgnoreCase))
                        {
                            geoType = GeometryType.MultiPolygon;
                            zAware = true;
                            measured = false;
                            wasConverted = true;
                        }
                    }

                    // When the shapefile driver reports an unknown type, the file header is read
                    // directly.
                    if (ogrGeoType.Equals(OGRwkbGeometryType.wkbUnknown) && "ESRI Shapefile".Equals(ogrLayer.LayerSource.DriverName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //check values
                        try
                        {
                            //get header of shapefile to check if value == 31 (x, y, z, Multipatch)
                            var length = 36;
                            // Only the first 36 bytes are needed, because the shapefile header
                            // stores the shape type as a 32-bit little-endian integer at byte
                            // offset 32.
                            Span<byte> data = stackalloc byte[length];
                            using (
                                var fs = System.IO.File.Open(creationInfo.FilePath, System.IO.FileMode.Open,
                                                      System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)
                                )
                            {
                                // If fewer than 36 bytes come back, detection is skipped and the
                                // type stays unknown.
                                if (fs.ForceRead(data) == length)
                                {
                                    unsafe
                                    {
                                        fixed (byte* pData = &MemoryMarshal.GetReference(data))
                                        {
                                            int type = 0;
                                            var pType = (byte*)(&type);
                                            // Copies the four bytes at offset 32 into type and
                                            // passes the host byte order to ByteCopyHelper.
                                            ByteCopyHelper.Copy4(pData + 32, pType, BitConverter.IsLittleEndian);
                                            // A match makes the layer a Z multipolygon with
                                            // wasConverted set; any other value keeps the unknown
                                            // type.
                                            if (type == 31)
                                            {
                                                geoType = GeometryType.MultiPolygon;
                                                zAware = true;
                                                measured = false;
                                                wasConverted = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Open or read errors only leave the type as GetShapeType returned it;
                            // the open itself continues.
                            GlobalLog.LogWarning(ex, "Could not determine Shape GeometryType by analyzing header");
                        }
                    }
                    // For the GML driver with an unknown type, the first three lines of the file
                    // are searched for the citygml token, ignoring case.
                    if (ogrGeoType.Equals(OGRwkbGeometryType.wkbUnknown) && "GML".Equals(ogrLayer.LayerSource.DriverName, StringComparison.OrdinalIgnoreCase))
                    {
                        //check values
                        try
                        {
                            //read the first lines of the file to check whether it is a citygml
                            var gmlHeader = System.IO.File.ReadLines(creationInfo.FilePath).Take(3);
                           
                            bool isCityGml = false;
                            foreach(var line in gmlHeader)
                            {
                              
                                if (line != null && line.ContainsNoCase("citygml"))
                                {
                                     
                                    isCityGml = true;
                                    break;
                                }
                            }

                            // A match is treated like the other 3D probes: Z multipolygon with
                            // wasConverted set.
                            if (isCityGml)
                            {
                                geoType = GeometryType.MultiPolygon;
                                zAware = true;
                                measured = false;
                                wasConverted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogWarning(ex, "Could not determine whether this is a citygml");
                        }
                    }
                    // Only for measured shapefiles: if the layer has no feature, measured is
                    // cleared, so an empty file reports no M values. A feature that is found is
                    // disposed at once, and its content is not examined.
                    if (measured && "ESRI Shapefile".Equals(ogrLayer.LayerSource.DriverName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //check values
                        ogrLayer.Layer.ResetReading();
                        // Reads one feature from the start of the layer, right after the reset
                        // above.
                        var ogrFeature = ogrLayer.Layer.GetNextFeature(ProcessInfo.NoDialog, null);
                        if (ogrFeature != null)
                        {
                            ogrFeature.Dispose();
                        }
                        else
                        {
                            measured = false;
                        }
                        // Rewinds again so that later readers still start at the first feature.
                        ogrLayer.Layer.ResetReading();
                    }

                    //single polygons and lines are handled as their multi types
                    if (geoType == GeometryType.SinglePolygon)
                    {
                        // This folding runs after all probes and only on the detected path, never
                        // for an explicit shape type.
                        geoType = GeometryType.MultiPolygon;
                    }
                    else if (geoType == GeometryType.Line)
                    {
                        geoType = GeometryType.Polyline;
                    }

                }
                // An explicit spatial reference wins. Otherwise it is read from the layer, and a
                // failure there is logged as an error and the open continues with a null
                // reference.
                if (creationInfo.SrcSpatRefSetting.IsSet)
                {
                    srcSpatRef = creationInfo.SrcSpatRefSetting.Value;
                }
                else
                {
                    try
                    {
                        srcSpatRef = ogrLayer.GetSpatRef();
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex, ResLibGoDataStrings.Could_not_determine_SpatialReference_);
                        srcSpatRef = null;
                    }
                }               

                // Gets true as the fifth argument, the detected measured and wasConverted flags,
                // and both coordinate transforms.
                new GDALFeatureTableUpdater<TType>(processInfo, featClass, creationInfo, ogrLayer,
                                                              true, caps, geoType, zAware, measured, wasConverted, srcSpatRef, destSpatRef, fwTransform, bwTransform);

                // The layer outlives this call only when it is not packed and its source is
                // KeepOpen; a packed layer is always released.
                disposeLayer = packedOgrLayerHelper != null || !ogrLayer.LayerSource.KeepOpen;
                return featClass;
            }
            finally
            {
                if (disposeLayer)
                {
                    ogrLayer?.Dispose();
                }
                packedOgrLayerHelper?.Dispose(); //not necessary to shut e.g. zip file while editing attribute table ...
            }
        }

        /// <summary>
        /// Builds one GDALColumnMapping for each OGR field that GetColumnFromOgrField can turn into
        /// a column, returned as an array in field order and also keyed by column name. Fields of
        /// unsupported types are skipped, but each mapping keeps its OGR field index i and its OGR
        /// name, so array positions need not match OGR indexes.
        /// </summary>
        public static GDALColumnMapping[] GetColumnMapping(OgrLayer ogrLayer, out Dictionary<string, GDALColumnMapping> mappings)
        {
            var def = ogrLayer.Layer.GetLayerDefn();
            var fieldCount = def.GetFieldCount();

            // Lookup ignores case, so names that differ only in case count as duplicates.
            mappings = new Dictionary<string, GDALColumnMapping>(fieldCount,
                                                                  StringComparer.InvariantCultureIgnoreCase);
            var mappingsList = new List<GDALColumnMapping>(fieldCount);
            for (int i = 0; i < fieldCount; i++)
            {
                var field = def.GetFieldDefn(i);
                var column = GetColumnFromOgrField(field, ogrLayer.LayerSource.DriverName);
                if (column != null)
                {
                    bool changed = false;
                    var name = column.ColumnName;
                    // A duplicate column name is passed through MiscHelpers.nextName until the
                    // name is unused; the OGR field name stored in the mapping keeps its original
                    // value.
                    while (mappings.ContainsKey(name))
                    {
                        MiscHelpers.nextName(ref name, 2);
                        changed = true;
                    }
                    if (changed)
                        column.ColumnName = name;

                    var gdalMapping = new GDALColumnMapping(column,
                                                             i,
                                                             field.GetName(),
                                                             field.GetFieldType(),
                                                             field.GetSubType(),
                                                             field.GetDomainName());

                    mappings.Add(name, gdalMapping);
                    mappingsList.Add(gdalMapping);
                }
                // Each field definition handle is disposed on every pass, whether or not a column
                // was made from it.
                field.Dispose();
            }
            def.Dispose();

            return mappingsList.ToArray();
        }


        /// <summary>
        /// Maps a CLR type to an OGR field type and subtype, or returns null when there is no
        /// mapping. Type.GetTypeCode reports an enum as its underlying integer type, so enums map
        /// like that type. Arrays, Guid and other object types fall through the switch to the
        /// explicit checks below.
        /// </summary>
        public static (OGRFieldType ogrType, OGRFieldSubType ogrSubType)? GetOgrFieldType(Type dataType)
        {
            switch (Type.GetTypeCode(dataType))
            {
                case TypeCode.Boolean:
                    return (OGRFieldType.OFTInteger, OGRFieldSubType.OFSTBoolean);

                // Signed and unsigned bytes share the Int16 subtype, so GetColumnFromOgrField
                // reads them back as short columns.
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                    return (OGRFieldType.OFTInteger, OGRFieldSubType.OFSTInt16);

                // UInt16 and UInt32 use the plain 32-bit integer with no subtype and are read back
                // as int.
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return (OGRFieldType.OFTInteger, OGRFieldSubType.OFSTNone);

                // Both 64-bit types use the 64-bit integer field and are read back as long.
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return (OGRFieldType.OFTInteger64, OGRFieldSubType.OFSTNone);


                case TypeCode.Single:
                    return (OGRFieldType.OFTReal, OGRFieldSubType.OFSTFloat32);

                case TypeCode.Double:
                    return (OGRFieldType.OFTReal, OGRFieldSubType.OFSTNone);

                // Char becomes a string field and is read back as string.
                case TypeCode.Char:
                case TypeCode.String:
                    return (OGRFieldType.OFTString, OGRFieldSubType.OFSTNone);

                case TypeCode.DateTime:
                    return (OGRFieldType.OFTDateTime, OGRFieldSubType.OFSTNone);
                case TypeCode.Decimal: //decimal not supported natively
                    return (OGRFieldType.OFTReal, OGRFieldSubType.OFSTNone);
                case TypeCode.Empty:
                    break;
                case TypeCode.Object:
                    break;
                case TypeCode.DBNull:
                    break;
            }

            if (dataType == typeof(string[]))
                return (OGRFieldType.OFTStringList, OGRFieldSubType.OFSTNone);
            if (dataType == typeof(float[]))
                return (OGRFieldType.OFTRealList, OGRFieldSubType.OFSTFloat32);
            if (dataType == typeof(double[]))
                return (OGRFieldType.OFTRealList, OGRFieldSubType.OFSTNone);
            if (dataType == typeof(int[]))
                return (OGRFieldType.OFTIntegerList, OGRFieldSubType.OFSTNone);
            if (dataType == typeof(long[]))
                return (OGRFieldType.OFTInteger64List, OGRFieldSubType.OFSTNone);
            if (dataType == typeof(byte[]))
                return (OGRFieldType.OFTBinary, OGRFieldSubType.OFSTNone);
            // Guid becomes a string field with the UUID subtype, which GetColumnFromOgrField turns
            // back into a Guid column.
            if (dataType == typeof(Guid))
                return (OGRFieldType.OFTString, OGRFieldSubType.OFSTUUID);

            return null;
        }

        /// <summary>
        /// Builds an OGR field definition for a DataColumn, or returns null when GetOgrFieldType
        /// has no mapping. Width and precision come from the column's ExtendedProperties and fall
        /// back to fixed defaults per type, some of them only for the shapefile driver. For a
        /// non-nullable column, the default value is written in the quoted text form that
        /// GetColumnFromOgrField parses back.
        /// </summary>
        public static FieldDefn GetOgrFieldFromColumn(DataColumn column, string driverName)
        {
            var ret = GetOgrFieldType(column.DataType);
            if (ret != null)
            {
                var field = new FieldDefn(column.ColumnName, ret.Value.ogrType);

                // The subtype is set only when there is one, so plain fields keep the driver's
                // default.
                if (ret.Value.ogrSubType != OGRFieldSubType.OFSTNone)
                    field.SetSubType(ret.Value.ogrSubType);


                if (column.DataType == typeof(string))
                {
                    // A positive MaxLength becomes the field width; DataColumn's default MaxLength
                    // of -1 means unlimited and falls through to the driver branch.
                    if (column.MaxLength > 0)
                    {
                        field.SetWidth(column.MaxLength);
                    }
                    else
                    {
                        // Without a MaxLength, only the shapefile driver gets an explicit width of
                        // 254; other drivers keep their own default.
                        if ("ESRI Shapefile".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            field.SetWidth(254);
                        }
                    }
                }
                else if (column.DataType == typeof(short))
                {
                    // For integers the Width property wins; otherwise short gets 4, int 9 and long
                    // 18, for any driver.
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                    {
                        // The stored property must be a boxed int, which is how
                        // GetColumnFromOgrField stores it; any other boxed type throws here,
                        // outside any catch.
                        field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                    }
                    else
                    {
                        field.SetWidth(4);
                    }
                }
                else if (column.DataType == typeof(int))
                {
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                    {
                        field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                    }
                    else
                    {
                        field.SetWidth(9);
                    }
                }
                else if (column.DataType == typeof(long))
                {
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                    {
                        field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                    }
                    else
                    {
                        field.SetWidth(18);
                    }
                }
                else if (column.DataType == typeof(double))
                {
                    // For double, width and precision each come from properties, with 19 and 11 as
                    // fallbacks for the shapefile driver only; other drivers leave them unset.
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                    {
                        field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                    }
                    else
                    {
                        if ("ESRI Shapefile".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            field.SetWidth(19);
                        }
                    }
                    // UnnecessaryDecimals carries the OGR precision in both directions;
                    // GetColumnFromOgrField fills it from GetPrecision.
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.UnnecessaryDecimals))
                    {
                        field.SetPrecision((int)column.ExtendedProperties[ExtendedColumnProperty.UnnecessaryDecimals]);
                    }
                    else
                    {
                        if ("ESRI Shapefile".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            field.SetPrecision(11);
                        }
                    }
                }
                else if (column.DataType == typeof(float))
                {
                    // For float the same pattern applies, with 7 and 3 as the fallbacks for the
                    // shapefile driver only.
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                    {
                        field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                    }
                    else
                    {
                        if ("ESRI Shapefile".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            field.SetWidth(7);
                        }
                    }
                    if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.UnnecessaryDecimals))
                    {
                        field.SetPrecision((int)column.ExtendedProperties[ExtendedColumnProperty.UnnecessaryDecimals]);
                    }
                    else
                    {
                        if ("ESRI Shapefile".Equals(driverName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            field.SetPrecision(3);
                        }
                    }
                }
                else
                {
                    // The remaining integer types (bool, byte, sbyte, ushort, uint) get a width
                    // and decimal gets width and precision, but only from explicit properties.
                    // ulong, char, Guid, DateTime, binary and list fields get neither.
                    if (ret.Value.ogrType == OGRFieldType.OFTInteger)
                    {
                        if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                        {
                            field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                        }
                    }
                    else if (ret.Value.ogrType == OGRFieldType.OFTReal)
                    {
                        if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
                        {
                            field.SetWidth((int)column.ExtendedProperties[ExtendedColumnProperty.Width]);
                        }
                        if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.UnnecessaryDecimals))
                        {
                            field.SetPrecision((int)column.ExtendedProperties[ExtendedColumnProperty.UnnecessaryDecimals]);
                        }
                    }
                }

                // Defaults are written only for columns that disallow nulls; nullable columns give
                // a nullable OGR field with no default.
                if (!column.AllowDBNull)
                {
                    try
                    {

                        string defaultString = null;
                        if (column.DefaultValue != null && column.DefaultValue != DBNull.Value)
                        {
                            if (column.DataType == typeof(string))
                            {
                                // Single quotes are doubled inside the quotes, so it's is written
                                // as 'it''s'; GetColumnFromOgrField reverses this.
                                defaultString = "'" + ((string)column.DefaultValue).Replace("'","''") + "'";
                            }
                            else if (column.DataType == typeof(DateTime))
                            {
                                // DateTime is written in quotes in the invariant yyyy/MM/dd
                                // HH:mm:ss.fff form, one of the two formats the reader accepts.
                                defaultString = "'" + String.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd HH:mm:ss.fff}", (DateTime)column.DefaultValue) + "'";
                            }
                            else
                            {

                                // Other types use invariant formatting, so 2.5 is written as 2.5
                                // and never with a decimal comma.
                                defaultString = Convert.ToString(column.DefaultValue, CultureInfo.InvariantCulture);
                            }
                        }

                        // Only a non-blank default marks the field non-nullable, so a non-null
                        // column without a default still gives a nullable OGR field.
                        if (!String.IsNullOrWhiteSpace(defaultString))
                        {
                            field.SetNullable(0);
                            field.SetDefault(defaultString);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the default is logged and the field is still
                        // returned, without the default.
                        GlobalLog.LogWarning(ex, "Problem setting default value.");
                    }                  
                }

                return field;
            }

            return null;
        }

        /// <summary>
        /// Turns an OGR field definition into a nullable DataColumn of the matching CLR type, or
        /// returns null for field types not listed here, which GetColumnMapping skips. Width and
        /// precision go into ExtendedProperties, and string width goes into MaxLength. For
        /// non-nullable OGR fields the default is then parsed, and where it converts, the column is
        /// made non-nullable with that DefaultValue.
        /// </summary>
        public static DataColumn GetColumnFromOgrField(FieldDefn field, string driverName)
        {
            DataColumn col = null;
            var fieldType = field.GetFieldType();
            var fieldSubType = field.GetSubType();
            switch (fieldType)
            {
                // Date, time and date-time fields all become DateTime columns, and the
                // CustomFormat property records which part is meaningful.
                case OGRFieldType.OFTDate:
                    col = new DataColumn(field.GetName(), typeof(DateTime))
                    {
                        AllowDBNull = true
                    };
                    col.ExtendedProperties[ExtendedColumnProperty.CustomFormat] = "yyyy-MM-dd";
                    break;
                case OGRFieldType.OFTTime:
                    col = new DataColumn(field.GetName(), typeof(DateTime))
                    {
                        AllowDBNull = true
                    };
                    col.ExtendedProperties[ExtendedColumnProperty.CustomFormat] = "HH:mm:ss.FFF";
                    break;
                case OGRFieldType.OFTDateTime:
                    col = new DataColumn(field.GetName(), typeof(DateTime))
                    {
                        AllowDBNull = true
                    };
                    col.ExtendedProperties[ExtendedColumnProperty.CustomFormat] = "yyyy-MM-dd HH:mm:ss.FFF";
                    break;
                case OGRFieldType.OFTInteger:
                {
                    switch (fieldSubType)
                    {
                        case OGRFieldSubType.OFSTBoolean:
                            col = new DataColumn(field.GetName(), typeof(bool))
                            {
                                AllowDBNull = true
                            };
                            break;
                        case OGRFieldSubType.OFSTInt16:
                            col = new DataColumn(field.GetName(), typeof(Int16))
                            {
                                AllowDBNull = true
                            };
                            break;
                        default:
                            col = new DataColumn(field.GetName(), typeof(int))
                            {
                                AllowDBNull = true
                            };

                            break;
                    }
                    // OGR width zero means unset and is not recorded, so GetOgrFieldFromColumn
                    // falls back to its own handling for that type.
                    var width = field.GetWidth();
                    if (width != 0)
                    {
                        col.ExtendedProperties[ExtendedColumnProperty.Width] = width;
                    }
                    break;
                }
                case OGRFieldType.OFTInteger64:
                    col = new DataColumn(field.GetName(), typeof(long))
                    {
                        AllowDBNull = true
                    };
                    {
                        var width = field.GetWidth();
                        if (width != 0)
                        {
                            col.ExtendedProperties[ExtendedColumnProperty.Width] = width;
                        }
                    }
                    break;
                case OGRFieldType.OFTReal:

                    if (fieldSubType == OGRFieldSubType.OFSTFloat32)
                    {
                        col = new DataColumn(field.GetName(), typeof(float));
                    }
                    else
                    {
                        col = new DataColumn(field.GetName(), typeof(double));
                    }
                    {
                        // Precision goes into UnnecessaryDecimals, which GetOgrFieldFromColumn
                        // writes back with SetPrecision.
                        var precision = field.GetPrecision();
                        if (precision != 0)
                        {
                            col.ExtendedProperties[ExtendedColumnProperty.UnnecessaryDecimals] = precision;
                        }

                        var width = field.GetWidth();
                        if (width != 0)
                        {
                            col.ExtendedProperties[ExtendedColumnProperty.Width] = width;
                        }
                    }

                    col.AllowDBNull = true;
                    break;
                case OGRFieldType.OFTString:
                case OGRFieldType.OFTWideString:
                    // The UUID subtype becomes a Guid column with no width; other strings keep a
                    // positive width as MaxLength.
                    if (fieldSubType == OGRFieldSubType.OFSTUUID)
                    {
                        col = new DataColumn(field.GetName(), typeof(Guid))
                        {
                            AllowDBNull = true
                        };
                    }
                    else
                    {
                        col = new DataColumn(field.GetName(), typeof(string))
                        {
                            AllowDBNull = true 
                        };

                        var width = field.GetWidth();
                        if (width > 0)
                        {
                            col.MaxLength = width;
                        }
                    }
                    break;
                case OGRFieldType.OFTBinary:
                    col = new DataColumn(field.GetName(), typeof(byte[]))
                    {
                        AllowDBNull = true
                    };
                    break;
                case OGRFieldType.OFTIntegerList:
                    col = new DataColumn(field.GetName(), typeof(int[]))
                    {
                        AllowDBNull = true
                    };
                    break;
                case OGRFieldType.OFTInteger64List:
                    col = new DataColumn(field.GetName(), typeof(long[]))
                    {
                        AllowDBNull = true
                    };
                    break;
                case OGRFieldType.OFTRealList:
                    col = new DataColumn(field.GetName(), typeof(double[]))
                    {
                        AllowDBNull = true
                    };
                    break;
                case OGRFieldType.OFTStringList:
                case OGRFieldType.OFTWideStringList:
                    col = new DataColumn(field.GetName(), typeof(string[]))
                    {
                        AllowDBNull = true
                    };
                    break;
            }

            if (col != null)
            {
                //are there defaul value
                try
                {
                    // Only non-nullable fields are examined; nullable fields keep AllowDBNull true
                    // and get no default.
                    if (field.IsNullable() == 0)
                    {
                        var defaultString = field.GetDefault();

                        if (!String.IsNullOrEmpty(defaultString) && field.IsDefaultDriverSpecific() == 0)
                        {
                            defaultString = defaultString.Trim();

                            bool ogrValueCanBeConvertedToDataColumnValue = true;
                            // A keyword default, compared case-insensitively after trimming,
                            // cannot be a column value, so the column stays nullable and gets no
                            // default.
                            foreach (var defaultValueKeyword in DefaultValueKeywords)
                            {
                                if (defaultString.Equals(defaultValueKeyword, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    ogrValueCanBeConvertedToDataColumnValue = false;
                                    break;
                                }
                            }

                            if (ogrValueCanBeConvertedToDataColumnValue)
                            {
                                // A quoted literal is unwrapped and its doubled quotes collapsed,
                                // so 'it''s' becomes it's. It is used only for string and DateTime
                                // columns; for other types a quoted value leaves the column
                                // nullable with no default.
                                if (defaultString.StartsWith('\'') && defaultString.EndsWith('\'') && defaultString.Length >= 2)
                                {
                                    defaultString = defaultString.Substring(1, defaultString.Length - 2);
                                    defaultString = defaultString.Replace("''", "'");

                                    if (col.DataType == typeof(string))
                                    {
                                        col.AllowDBNull = false;
                                        col.DefaultValue = defaultString;
                                    }
                                    else if (col.DataType == typeof(DateTime))
                                    {
                                        //determine format of string
                                        if (DateTime.TryParseExact(defaultString, new[] {"yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd HH:mm:ss.fff"}, CultureInfo.InvariantCulture,
                                             DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite |
                                            DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal,
                                            out var dateTime))
                                        {
                                            // Reached only when the text matches the writer's
                                            // format, with or without milliseconds.
                                            // AssumeUniversal reads it as UTC and, without
                                            // AdjustToUniversal, returns local time; text that
                                            // does not parse leaves the column nullable.
                                            col.AllowDBNull = false;
                                            col.DefaultValue = dateTime;
                                        }

                                    }

                                }
                                //in some formats "CURRENT_TIMESTAMP" como along with 'NULL' that do not really convert to a datatable value
                                else
                                {
                                    // Unquoted text goes through Convert.ChangeType with invariant
                                    // culture, so 42 becomes an int and 1.5 a double. Text that
                                    // does not convert throws, is logged below, and leaves the
                                    // column nullable.
                                    var defaultValue = Convert.ChangeType(defaultString, col.DataType, CultureInfo.InvariantCulture);
                                    col.AllowDBNull = false;
                                    col.DefaultValue = defaultValue;
                                }
                            }

                        }
                        else
                        {
                            // An empty or driver-specific default still makes the column
                            // non-nullable, with DBNull as its DefaultValue.
                            col.AllowDBNull = false;
                            col.DefaultValue = DBNull.Value;
                        }

                    }


                }
                catch (Exception ex)
                {
                    // Any failure here leaves the column as it was built above instead of losing
                    // it.
                    GlobalLog.LogWarning(ex, "Problem with converting OGR field default value.");
                }
            }

            return col;
        }

        /// <summary>
        /// Default texts that name a database function or NULL instead of a literal;
        /// GetColumnFromOgrField does not turn them into column defaults.
        /// </summary>
        public static readonly string[] DefaultValueKeywords =
        {
            "CURRENT_TIMESTAMP",
            "CURRENT_DATE",
            "CURRENT_TIME",
            "NULL"
        };

        /// <summary>
        /// Maps a library geometry type to its flat OGR type and then applies the Z and M modifiers
        /// with GT_SetModifier; for example, Polyline with zAware gives the Z variant of the
        /// multi-line string. Types without a case throw.
        /// </summary>
        public static OGRwkbGeometryType GetGeometryType(GeometryType shapeType, bool zAware, bool measured = false)
        {
            OGRwkbGeometryType ogrGeotype;
            switch (shapeType)
            {
                case GeometryType.Unknown:
                    ogrGeotype = OGRwkbGeometryType.wkbUnknown;
                    break;
                case GeometryType.Point:
                    ogrGeotype = OGRwkbGeometryType.wkbPoint;
                    break;
                case GeometryType.Line:
                    ogrGeotype = OGRwkbGeometryType.wkbLineString;
                    break;
                case GeometryType.SinglePolygon:
                    ogrGeotype = OGRwkbGeometryType.wkbPolygon;
                    break;
                case GeometryType.MultiPoint:
                    ogrGeotype = OGRwkbGeometryType.wkbMultiPoint;
                    break;
                case GeometryType.Polyline:
                    ogrGeotype = OGRwkbGeometryType.wkbMultiLineString;
                    break;
                case GeometryType.MultiPolygon:
                    ogrGeotype = OGRwkbGeometryType.wkbMultiPolygon;
                    break;
                case GeometryType.GeometryCollection:
                    ogrGeotype = OGRwkbGeometryType.wkbGeometryCollection;
                    break;
                case GeometryType.None:
                    ogrGeotype = OGRwkbGeometryType.wkbNone;
                    break;
                case GeometryType.Ring:
                    ogrGeotype = OGRwkbGeometryType.wkbLinearRing;
                    break;
                default:
                    throw new Exception("Geometry Type not supported by OGR");
            }

            return Ogr.GT_SetModifier(ogrGeotype, zAware ? 1 : 0, measured ? 1 : 0);
           
        }

        /// <summary>
        /// Reverse of GetGeometryType: reads Z and M from the full type, then strips them and maps
        /// the flat type. wasConverted is set for the surface, polyhedral surface, TIN and triangle
        /// types, which are stored as a different library type. Curve types and any type not listed
        /// throw, so callers have to expect exceptions.
        /// </summary>
        public static void GetShapeType(OGRwkbGeometryType type, out GeometryType shapeType, out bool zAware, out bool measured, out bool wasConverted)
        {
           
           
            zAware = Ogr.GT_HasZ(type) != 0;
            measured = Ogr.GT_HasM(type) != 0;

            // The flags have to be read before this line, since the flattened type no longer
            // carries them.
            type = Ogr.GT_SetModifier(type, 0, 0);

            wasConverted = false;
            switch (type)
            {
                case OGRwkbGeometryType.wkbUnknown:
                    shapeType = GeometryType.Unknown;
                    break;
                case OGRwkbGeometryType.wkbPoint:
                    shapeType = GeometryType.Point;
                    break;
                // A linestring maps to Line here; OpenExisting then folds Line into Polyline,
                // which GetGeometryType writes as a multi-line string.
                case OGRwkbGeometryType.wkbLineString:
                    shapeType = GeometryType.Line;
                    break;
                case OGRwkbGeometryType.wkbPolygon:
                    shapeType = GeometryType.SinglePolygon;
                    break;
                case OGRwkbGeometryType.wkbMultiPoint:
                    shapeType = GeometryType.MultiPoint;
                    break;
                case OGRwkbGeometryType.wkbMultiLineString:
                    shapeType = GeometryType.Polyline;
                    break;
                case OGRwkbGeometryType.wkbMultiPolygon:
                    shapeType = GeometryType.MultiPolygon;
                    break;
                case OGRwkbGeometryType.wkbMultiSurface:
                case OGRwkbGeometryType.wkbPolyhedralSurface:
                case OGRwkbGeometryType.wkbSurface:
                    shapeType = GeometryType.MultiPolygon;
                    wasConverted = true;
                    break;
                case OGRwkbGeometryType.wkbGeometryCollection:
                    shapeType = GeometryType.GeometryCollection;
                    break;
                case OGRwkbGeometryType.wkbTIN:
                    shapeType = GeometryType.GeometryCollection;
                    wasConverted = true;
                    break;
                case OGRwkbGeometryType.wkbTriangle:
                    shapeType = GeometryType.SinglePolygon;
                    wasConverted = true;
                    break;
                case OGRwkbGeometryType.wkbCircularString:
                case OGRwkbGeometryType.wkbCompoundCurve:
                case OGRwkbGeometryType.wkbCurve:
                case OGRwkbGeometryType.wkbCurvePolygon:
                case OGRwkbGeometryType.wkbMultiCurve:
                    throw new Exception("Geometry Type not supported");
                case OGRwkbGeometryType.wkbNone:
                    shapeType = GeometryType.None;
                    break;
                case OGRwkbGeometryType.wkbLinearRing:
                    shapeType = GeometryType.Ring;
                    break;              
                default:
                    throw new Exception("Geometry Type not supported");
            }
        }


    }
}
