/*
 * Links a feature table to an OGR layer. The constructor maps the layer's fields to table columns,
 * adds a long FID primary key and, for an existing layer, loads the features. StartEditing and
 * StopEditing bracket edits: a save walks the row states and deletes, creates or sets OGR
 * features, while a revert rejects the table's changes and reads the geometries again. Column
 * mappings tie each column to its OGR field index and type and are kept in step by AddColumns and
 * DeleteColumns, and all layer access goes through useLayer.
 */
using System.Data;
using System.Globalization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

/// <summary>
/// Fills a feature table from an OGR layer (one row a feature, the OGR FID in a temporary FID column)
/// and writes its edits back to the layer when editing stops with save. The layer given is used
/// while it is open; once its owner has disposed it, it is opened again from the loader for each
/// save and reload.
/// </summary>
public sealed class GDALFeatureTableUpdater<TType> : IFeatureTableUpdater where TType : FeatureTable
{
    private readonly TType featClass;
    /// <summary>
    /// Holds the name, filters and column settings, and lets useLayer open the layer again.
    /// </summary>
    private readonly FeatureTableLoader creationInfo;
    private readonly OgrLayer ogrLayer;
    /// <summary>
    /// Capabilities given at construction; they decide IsReadOnly, CanAddColumns and
    /// CanDeleteColumns.
    /// </summary>
    private readonly FeatureTableCaps caps;
    private readonly DataColumn fidColumn;
    /// <summary>
    /// One entry per OGR field, linking the table column, the field index, the OGR name and the
    /// type; FID is not among them.
    /// </summary>
    private readonly List<GDALColumnMapping> columnMappings;
    /// <summary>
    /// Counts down from -1, so the first new row gets -1, the next -2, and so on.
    /// </summary>
    private long nextNewFid = -1;

    /// <summary>
    /// existing: read the layer's features into the table (false for a layer that was just created).
    /// </summary>
    public GDALFeatureTableUpdater(ProcessInfo processInfo, TType featClass, FeatureTableLoader creationInfo, OgrLayer ogrLayer, bool existing,
        FeatureTableCaps caps, GeometryType geoType, bool zAware, bool measured, bool wasConverted, ISpatRef srcSpatRef, ISpatRef destSpatRef,
        ICoordTransform fwTransform = null, ICoordTransform bwTransform = null)
    {
        this.featClass = featClass;
        this.creationInfo = creationInfo;
        this.ogrLayer = ogrLayer;
        this.caps = caps;
        GeometryWasConverted = wasConverted;

        // The mappings are copied into a list of their own, which AddColumns and DeleteColumns
        // later change.
        columnMappings = [.. GDALFeatureTableHelpers.GetColumnMapping(ogrLayer, out _)];
        fidColumn = new DataColumn("FID", typeof(long)) { Unique = true, AllowDBNull = false };
        // The FID column is added before the field columns, so a field named FID finds its name
        // taken and is renamed.
        featClass.Columns.Add(fidColumn);
        foreach (var mapping in columnMappings)
        {
            // An OGR field named like the temporary FID column (the shapefile driver adds "FID" to a
            // layer created without fields) takes the next free name; the mapping keeps the OGR name.
            var name = mapping.Column.ColumnName;
            while (featClass.Columns.Contains(name))
                MiscHelpers.nextName(ref name, 2);
            mapping.Column.ColumnName = name;
            featClass.Columns.Add(mapping.Column);
        }
        featClass.PrimaryKey = [fidColumn];
        featClass.TableName = creationInfo.Name;
        featClass.InitializeFeatureTable(creationInfo, this, creationInfo.SpecialColumnNames, creationInfo.ShapeTypeSetting, fidColumn,
            geoType, zAware, measured, srcSpatRef, destSpatRef, fwTransform, bwTransform);

        if (existing)
        {
            // A layer that was just created has nothing to read, so the table starts empty.
            readFeatures(processInfo, ogrLayer);
        }
    }

    /// <summary>
    /// Writable as soon as the layer allows any one of adding, editing or deleting features.
    /// </summary>
    public bool IsReadOnly => !(caps.AddFeature || caps.EditFeature || caps.DeleteFeature);

    public bool OnlyEditableAfterCreate => ogrLayer.LayerSource.OnlyEditableAfterCreate;

    /// <summary>
    /// Null when writable; otherwise the message names the layer's driver.
    /// </summary>
    public string IsReadOnlyReason => IsReadOnly ? "The OGR layer can not be written (" + ogrLayer.LayerSource.DriverName + ")." : null;

    public bool GeometryWasConverted { get; }

    public bool Editing { get; private set; }

    public void StartEditing()
    {
        // Read-only is checked before the editing flag, so a read-only table always reports that
        // reason.
        if (IsReadOnly)
            throw new Exception($"FeatureTable ({featClass.TableName}) is readonly ({IsReadOnlyReason})");
        if (Editing)
            throw new Exception($"FeatureTable ({featClass.TableName}): Editing already started before");
        Editing = true;
    }

    public void StopEditing(ProcessInfo processInfo, bool save)
    {
        // The progress scope covers the whole stop, including the Editing check; when Pbc is null,
        // using gets null and does nothing.
        using (processInfo.Pbc?.Create(save ? ResLibGoDataStrings.Saving_Features___ : ResLibGoDataStrings.Reverting_Features___, ProgressStyle.Marquee))
        {
            if (Editing == false)
                throw new Exception($"FeatureTable ({featClass.TableName}): Editing was not started");
            if (save)
            {
                // The layer is written before AcceptChanges, because writeChanges needs the row
                // states and original FIDs that AcceptChanges clears; if writing throws, the table
                // keeps its pending changes and Editing stays true.
                useLayer(layer => writeChanges(layer));
                featClass.AcceptChanges();
            }
            else
            {
                // Deleted and modified rows are collected before RejectChanges, which restores
                // their column values but not their geometries; added rows are removed by
                // RejectChanges and need nothing more.
                var modifiedRows = featClass.Rows.OfType<FeatureRow>().Where(r => r.RowState == DataRowState.Deleted || r.RowState == DataRowState.Modified).ToList();
                featClass.RejectChanges();
                // The geometries are not columns, so they are read again from the layer.
                if (modifiedRows.Count > 0)
                {
                    useLayer(layer =>
                    {
                        foreach (var row in modifiedRows)
                        {
                            // The feature is fetched by the restored FID; one no longer in the
                            // layer leaves the row with a null geometry.
                            using var feature = layer.Layer.GetFeature((long)row[fidColumn]);
                            row.SetInternalGeometry(feature == null ? null : readGeometry(feature));
                        }
                    });
                }
            }
            // Reached only when no step threw, so a failed save or revert leaves editing on.
            Editing = false;
        }
    }

    private void writeChanges(OgrLayer layer)
    {
        // A table without a geometry field (its geometry read from a column such as GEO_WKT) takes no OGR geometry.
        bool hasGeometryField = layer.Layer.GetGeomType() != OGRwkbGeometryType.wkbNone;
        // The loop walks a copy of the rows; unchanged rows fall through the switch.
        foreach (FeatureRow row in featClass.Rows.OfType<FeatureRow>().ToList())
        {
            switch (row.RowState)
            {
                case DataRowState.Deleted:
                    // A deleted row has no current values, so its FID is read from the Original
                    // version.
                    layer.Layer.DeleteFeature((long)row[fidColumn, DataRowVersion.Original]);
                    break;
                case DataRowState.Added:
                    using (var def = layer.Layer.GetLayerDefn())
                    using (var feature = new OSGeo.OGR.Feature(def))
                    {
                        writeFeature(feature, row, hasGeometryField);
                        layer.Layer.CreateFeature(feature);
                        // The FID OGR gives the new feature replaces the negative placeholder, so
                        // later saves find this feature.
                        row[fidColumn] = feature.GetFID();
                    }
                    break;
                case DataRowState.Modified:
                    // A modified row starts from the stored feature, so any field without a
                    // mapping keeps its stored value.
                    using (var feature = layer.Layer.GetFeature((long)row[fidColumn]))
                    {
                        writeFeature(feature, row, hasGeometryField);
                        layer.Layer.SetFeature(feature);
                    }
                    break;
            }
        }
        // The layer is flushed once after all rows, not after each feature.
        layer.Layer.SyncToDisk();
    }

    private void writeFeature(OSGeo.OGR.Feature feature, FeatureRow row, bool hasGeometryField)
    {
        foreach (var mapping in columnMappings)
        {
            var value = row[mapping.Column];
            // Both null and DBNull clear the OGR field rather than write a default.
            if (value == null || value == DBNull.Value)
            {
                feature.SetFieldNull(mapping.FieldIndex);
                continue;
            }
            switch (mapping.FieldType)
            {
                // Numbers convert with the invariant culture, so a string such as "1.5" parses the
                // same on every machine; date, binary and list fields need exactly the matching
                // CLR type and throw InvalidCastException otherwise.
                case OGRFieldType.OFTInteger: feature.SetFieldInteger(mapping.FieldIndex, Convert.ToInt32(value, CultureInfo.InvariantCulture)); break;
                case OGRFieldType.OFTInteger64: feature.SetFieldInteger64(mapping.FieldIndex, Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
                case OGRFieldType.OFTReal: feature.SetFieldDouble(mapping.FieldIndex, Convert.ToDouble(value, CultureInfo.InvariantCulture)); break;
                case OGRFieldType.OFTDate:
                case OGRFieldType.OFTTime:
                case OGRFieldType.OFTDateTime: feature.SetFieldDateTime(mapping.FieldIndex, (DateTime)value); break;
                case OGRFieldType.OFTBinary: feature.SetFieldBinary(mapping.FieldIndex, (byte[])value); break;
                case OGRFieldType.OFTIntegerList: feature.SetFieldIntegerList(mapping.FieldIndex, (int[])value); break;
                case OGRFieldType.OFTInteger64List: feature.SetFieldInteger64List(mapping.FieldIndex, (long[])value); break;
                case OGRFieldType.OFTRealList: feature.SetFieldDoubleList(mapping.FieldIndex, (double[])value); break;
                case OGRFieldType.OFTStringList:
                case OGRFieldType.OFTWideStringList: feature.SetFieldStringList(mapping.FieldIndex, (string[])value); break;
                // String fields and all other types take the invariant string form, e.g. a Guid as
                // its standard text.
                default: feature.SetFieldString(mapping.FieldIndex, Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }
        if (!hasGeometryField)
            return;
        // TransToSrc carries the row geometry back into the layer's reference; a null geometry
        // clears the feature's geometry.
        var geometry = row.Geometry?.CreateTransformed(featClass.TransToSrc);
        feature.SetGeometryDirectlyAndDispose(geometry == null ? null : GDALGeometryConverter.GetGDAL(geometry));
    }

    private void readFeatures(ProcessInfo processInfo, OgrLayer layer)
    {
        // The layer reads only what the loader's filters let through: its where clause with the working unit
        // filter, and its filter geometry in the layer's spatial reference (no filter clears the layer's own).
        layer.Layer.SetAttributeFilter(creationInfo.GetFullFilterWhereClause(featClass.Columns));
        using (var filterGeometry = GDALGeometryConverter.GetGDAL(creationInfo.GetFilterGeometry(featClass.SrcSpatRef)))
            layer.Layer.SetSpatialFilter(filterGeometry);
        // BeginLoadData suspends notifications, index upkeep and constraints during the bulk add;
        // finally restores them even if reading throws.
        featClass.BeginLoadData();
        try
        {
            foreach (var feature in layer.GetFeatureEnumerable(processInfo, featClass.TableName))
            {
                using (feature)
                {
                    var row = featClass.CreateNewFeature();
                    row.BeginEdit();
                    row[fidColumn] = feature.GetFID();
                    foreach (var mapping in columnMappings)
                    {
                        // Unset and null fields are skipped, leaving the column at its default
                        // value or DBNull.
                        if (feature.IsFieldSetAndNotNull(mapping.FieldIndex) == 1)
                        {
                            row[mapping.Column] = readValue(feature, mapping);
                        }
                    }
                    row.SetInternalGeometry(readGeometry(feature));
                    featClass.AttachNewFeature(row);
                    // Marks the loaded row Unchanged, so the next save does not write it back as
                    // an added feature.
                    row.AcceptChanges();
                    row.EndEdit();
                }
            }
        }
        finally
        {
            featClass.EndLoadData();
        }
    }

    private DGeometry readGeometry(OSGeo.OGR.Feature feature)
    {
        // The geometry is read in the table's source reference, then carried into the working
        // reference by TransToDest.
        var geometry = GDALGeometryConverter.FromGDAL(feature.GetGeometryRef(), featClass.SrcSpatRef, OrganizePolygonMode.Skip);
        // a row holds its table's kind of geometry (an OGR polygon of a polygon layer as the DMultiPolygon its readers take)
        return DGeometry.ToGeometryType(featClass.ShapeType, geometry?.CreateTransformed(featClass.TransToDest), true, false);
    }

    private static object readValue(OSGeo.OGR.Feature feature, GDALColumnMapping mapping)
    {
        var type = mapping.Column.DataType;
        var index = mapping.FieldIndex;
        object value = mapping.FieldType switch
        {
            OGRFieldType.OFTInteger => feature.GetFieldAsInteger(index),
            OGRFieldType.OFTInteger64 => feature.GetFieldAsInteger64(index),
            OGRFieldType.OFTReal => feature.GetFieldAsDouble(index),
            OGRFieldType.OFTDate or OGRFieldType.OFTTime or OGRFieldType.OFTDateTime => feature.GetFieldAsDateTime(index),
            OGRFieldType.OFTBinary => feature.GetFieldAsBinary(index),
            OGRFieldType.OFTIntegerList => feature.GetFieldAsIntegerList(index),
            OGRFieldType.OFTInteger64List => feature.GetFieldAsInteger64List(index),
            OGRFieldType.OFTRealList => feature.GetFieldAsDoubleList(index),
            OGRFieldType.OFTStringList or OGRFieldType.OFTWideStringList => feature.GetFieldAsStringList(index),
            _ => feature.GetFieldAsString(index),
        };
        // Guid columns are parsed from the field value as a string; text that is not a GUID makes
        // Guid.Parse throw.
        if (type == typeof(Guid))
            return Guid.Parse((string)value);
        // Values already of the column type pass as they are; otherwise ChangeType converts them,
        // e.g. an OFTInteger 1 read into a bool column gives true, while a list read into a column
        // of another type throws.
        return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs action on the given layer while it is open, else on the layer opened again (for writing) from the loader.
    /// </summary>
    private void useLayer(Action<OgrLayer> action)
    {
        // A non-null Layer means the given layer is still open; it is used and not disposed here.
        if (ogrLayer.Layer != null)
        {
            action(ogrLayer);
            return;
        }
        // The reopened layer and any packed helper are disposed in finally, even when the action
        // throws.
        var layer = PackedOgrLayerHelper.OpenLayer(creationInfo, true, out var packedHelper);
        try
        {
            action(layer);
        }
        finally
        {
            layer?.Dispose();
            packedHelper?.Dispose();
        }
    }

    public bool CanAddColumns => caps.AddField;

    public bool CanDeleteColumns => caps.DeleteField;

    public void AddColumns(params DataColumn[] columns)
    {
        useLayer(layer =>
        {
            foreach (var column in columns)
            {
                using (var field = GDALFeatureTableHelpers.GetOgrFieldFromColumn(column, layer.LayerSource.DriverName))
                    layer.Layer.CreateField(field, 1);
                using var def = layer.Layer.GetLayerDefn();
                // The new field is taken to be the last one, so its index is the count minus one;
                // its name, type, subtype and domain are read back from the layer, so the mapping
                // carries what the driver actually created.
                var index = def.GetFieldCount() - 1;
                using var created = def.GetFieldDefn(index);
                // The column joins the table only after its OGR field exists.
                featClass.Columns.Add(column);
                columnMappings.Add(new GDALColumnMapping(column, index, created.GetName(), created.GetFieldType(), created.GetSubType(), created.GetDomainName()));
            }
        });
    }

    public void DeleteColumns(params DataColumn[] columns)
    {
        useLayer(layer =>
        {
            foreach (var column in columns)
            {
                // First throws when the column has no mapping, e.g. the FID column or a column
                // from another table.
                var mapping = columnMappings.First(m => m.Column == column);
                layer.Layer.DeleteField(mapping.FieldIndex);
                columnMappings.Remove(mapping);
                featClass.Columns.Remove(column);
            }
            // The fields after a deleted one move down, so the indices are read again.
            using var def = layer.Layer.GetLayerDefn();
            for (int i = 0; i < columnMappings.Count; i++)
            {
                var m = columnMappings[i];
                // Each field is found again by its OGR name: with fields at 0, 1 and 2 and field 1
                // deleted, the one at 2 now gets index 1.
                columnMappings[i] = new GDALColumnMapping(m.Column, def.GetFieldIndex(m.FieldName), m.FieldName, m.FieldType, m.FieldSubType, m.DomainName);
            }
        });
    }

    /// <summary>
    /// A new feature gets a negative FID until it is written and OGR gives it its own.
    /// </summary>
    public void SetPrimaryKeyValue(FeatureRow newFeat)
    {
        // Post-decrement: the row takes the current value, then the counter moves one lower.
        newFeat[fidColumn] = nextNewFid--;
    }

    public bool CanReloadData => true;

    public void ReloadData(ProcessInfo processInfo)
    {
        using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
        {
            // Clear drops every row, unsaved changes included, before the layer is read again with
            // the loader's current filters.
            featClass.Clear();
            useLayer(layer => readFeatures(processInfo, layer));
        }
    }

    public void Dispose()
    {
        // The layer is disposed here only when its source is set to KeepOpen.
        if (ogrLayer.LayerSource.KeepOpen)
        {
            ogrLayer.Dispose();
        }
    }
}
