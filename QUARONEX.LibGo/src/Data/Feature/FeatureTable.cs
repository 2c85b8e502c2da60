/*
 * Extends DataTable into a table of FeatureRow records that each carry a geometry, and handles
 * spatial references, editing, undo/redo and derived column values around it.
 * InitializeFeatureTable wires in the loader, the IFeatureTableUpdater that does the storage work,
 * the special column names and the spatial references. It then calls InitializeSpecialFields,
 * which finds the name, date and geometry-derived columns. Edits flow through SetFeatureGeometry,
 * the OnColumnChanging/OnColumnChanged overrides and DeleteFeatures; these record inverse
 * operations in the UndoRedoManager, apply auto values and stamp update dates, and PerformChange
 * replays those operations. Cached extent and height ranges are cleared on each geometric or
 * structural change, and Dispose removes a working-unit locking row created at load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter;
using QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;
using QUARONEX.LibGo.Data.Feature.UndoRedo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.CoordinateSystems;
using System.IO;

namespace QUARONEX.LibGo.Data.Feature
{
  /// <summary>
  /// Rows are FeatureRow instances, the edit state lives in the IFeatureTableUpdater, and undo
  /// records go to an external UndoRedoManager that may be null, in which case edits are simply not
  /// recorded.
  /// </summary>
  public class FeatureTable : DataTable, ICanUndoRedo, IDisposableEx, IDisposable
  {
    #region Development Support

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are compiled away unless
    /// ENABLE_DEBUG_CHECKS is defined where the call is made, so tracking costs nothing in normal
    /// builds.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void trackInstance()
    {
      // The stack trace is captured only when the static CollectStackTrace flag is set; otherwise
      // null is passed to the tracker.
      UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void stopTracking()
    {
      UndisposedObjectTracker.StopTracking(this);
    }

    #endregion

    #region additional crash safety key

    /// <summary>
    /// Extra columns that identify a feature besides the real primary key. GetFeatureKey and
    /// HasAtLeastInformalPrimaryKey read them, and CreateNewFeature fills any Guid-typed ones with
    /// a fresh Guid.
    /// </summary>
    public DataColumn[] AdditionalInformalKey { get; set; }

    #endregion

    #region Constructor and DataRow Creation

    public FeatureTable()
    {
      // DataTable calls OnTableNewRow from NewRow only when a TableNewRow handler is attached.
      // This empty handler makes the override further down run for every new row, so each new row
      // records its undo step and clears the cached extents.
      TableNewRow += (sender, args) => { };
    }

    /// <summary>
    /// Returning FeatureRow here makes DataTable build FeatureRow arrays in Select, which is why
    /// the (FeatureRow[]) casts in GetFeatures succeed.
    /// </summary>
    protected override Type GetRowType()
    {
      return typeof(FeatureRow);
    }

    /// <summary>
    /// Every row the table creates, through NewRow or loading, is a FeatureRow, so the casts to
    /// FeatureRow throughout this class hold.
    /// </summary>
    protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
    {
      return new FeatureRow(builder);
    }

    #endregion

    #region Editing

    /// <summary>
    /// Nesting counter for SuspendUpdateAutoValues/ResumeUpdateAutoValues; auto-value helpers are
    /// rebuilt only when it is back at zero.
    /// </summary>
    private int suspendUpdateAutoValuesCount;
    /// <summary>
    /// Set when a helper or the expression creator changes while rebuilding is suspended, so that
    /// ResumeUpdateAutoValues rebuilds once at the end instead of once per change.
    /// </summary>
    private bool columnHelperChangedWhileSuspended;

    #endregion
    #region Critical protected Members

    protected FeatureTableLoader creationInfo;
    protected SpecialColumnNames specialColumnNames;
    protected Setting<GeometryType> shapeTypeSetting;
    protected DataColumn tempFidColumn;
    protected IFeatureTableUpdater featClassUpdater;

    protected GeometryType shapeType;
    protected bool zAware;
    protected bool measured;
    protected UndoRedoManager undoRedoManager;
    /// <summary>
    /// Primary key of the working-unit locking row that FeatureTableLoaded inserted; Dispose finds
    /// and deletes that row by this key.
    /// </summary>
    private object[] deleteOnDispose;

    /// <summary>
    /// Counter rather than a flag so that nested suspensions, for example an undo replay that calls
    /// SetFeatureGeometry, can each increment it and restore it; dates are stamped only while it is
    /// zero.
    /// </summary>
    protected int suspendDateColumnUpdates;

    protected IColumnToGeometryConverter columnToGeometryConverter;
    protected List<IGeometryColumnValueSetter> geometryColumnValueSetters;

    /// <summary>
    /// Keyed case-insensitively, so helpers for "Name" and "NAME" are the same entry, and lookups
    /// by column name need not match the column's exact casing.
    /// </summary>
    protected readonly Dictionary<string, ColumnHelper> columnHelpers = new Dictionary<string, ColumnHelper>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Uses the default comparer, so unlike columnHelpers these names are matched case-sensitively.
    /// </summary>
    protected readonly Dictionary<string, PredefinedFeatureAttributes> sourcePredefinedAttributes = new Dictionary<string, PredefinedFeatureAttributes>();

    #endregion

    #region SpatRef and projection

    /// <summary>
    /// Chooses one of three modes: custom transforms supplied by the caller, no transformation, or
    /// a computed reprojection. disposeTransforms runs in each branch before IsCustomTransformation
    /// is overwritten, so the old transforms are released according to the previous mode's
    /// ownership rule.
    /// </summary>
    protected void initializeSpatRefs(ISpatRef _srcSpatRef, ISpatRef _destSpatRef, ICoordTransform customTransToDest, ICoordTransform customTransToSrc)
    {
      // Custom transforms must come as a pair; passing exactly one of them throws, while passing
      // none selects the automatic paths.
      if ((customTransToDest == null) != (customTransToSrc == null))
        throw new Exception("For custom transformation both transformations need to be defined.");
      // Custom transforms are caller-owned: disposeTransforms will not dispose them later because
      // IsCustomTransformation is set to true here.
      if (customTransToDest != null)
      {
        //--- custom transformation ---
        InvalidateFullExtent();
        disposeTransforms();
        IsReprojected = true;
        IsCustomTransformation = true;
        SrcSpatRef = _srcSpatRef;
        DestSpatRef = _destSpatRef;
        TransToDest = customTransToDest;
        TransToSrc = customTransToSrc;
      }
      else if (SpatRefHelpers.IsEqualOrCannotTransform(_srcSpatRef, _destSpatRef))
      {
        //--- no transformation ---
        InvalidateFullExtent();
        disposeTransforms();
        IsReprojected = false;
        IsCustomTransformation = false;
        SrcSpatRef = _srcSpatRef;
        // Dest is set to the same object as Src, so later IsEqual checks between them succeed.
        DestSpatRef = SrcSpatRef;
      }
      else
      {
        // --- reproject ---
        try
        {
          // Each of the two GetReprojectionTransform calls can fail; the catch below then falls
          // back to the no-transformation state.
          InvalidateFullExtent();
          disposeTransforms();
          IsReprojected = true;
          IsCustomTransformation = false;
          SrcSpatRef = _srcSpatRef;
          DestSpatRef = _destSpatRef;
          TransToDest = SpatRefHelpers.GetReprojectionTransform(_srcSpatRef, _destSpatRef);
          TransToSrc = SpatRefHelpers.GetReprojectionTransform(_destSpatRef, _srcSpatRef);
        }
        catch
        {
          //--- no transformation ---
          disposeTransforms();
          IsReprojected = false;
          IsCustomTransformation = false;
          SrcSpatRef = _srcSpatRef;
          DestSpatRef = SrcSpatRef;
        }
      }
    }

    /// <summary>
    /// True only outside editing and when geometries can be rebuilt, either by reloading from the
    /// source or by recomputing them from column values.
    /// </summary>
    public virtual bool CanUseCustomTransformation => !Editing && (CanReloadData || columnToGeometryConverter != null);

    /// <summary>
    /// Re-projects the loaded geometries to a new destination reference. Outside editing it fires
    /// DestSpatRefChanging, switches the transforms, and then rebuilds the geometries by reloading,
    /// by recomputing from columns, or by transforming them from the old destination to the new
    /// one.
    /// </summary>
    public void ChangeDestSpatRef(ProcessInfo processInfo, ISpatRef _destSpatRef, ICoordTransform customTransToDest = null, ICoordTransform customTransToSrc = null)
    {
      if ((customTransToDest == null) != (customTransToSrc == null))
        throw new Exception("For custom transformation both transformations need to be defined.");
      ISpatRef oldDestSpatRef = DestSpatRef;
      bool mustChange;
      // A custom request counts as a change if the table is not yet custom, the destination
      // differs, or either transform is a different instance; reference comparison is used, so an
      // equivalent but new transform object still triggers a rebuild.
      if (customTransToDest != null)
        mustChange = (!IsCustomTransformation || !SpatRefHelpers.IsEqual(_destSpatRef, oldDestSpatRef) || customTransToDest != this.TransToDest || customTransToSrc != this.TransToSrc);
      else
        mustChange = (IsCustomTransformation || !SpatRefHelpers.IsEqualOrCannotTransform(_destSpatRef, oldDestSpatRef));
      if (mustChange)
      {
        // The check happens only after a change is known to be needed, so a call that changes
        // nothing is allowed while editing.
        if (Editing)
          throw new Exception("Cannot change DestSpatRef while Editing");
        DestSpatRefChanging?.Invoke(this, oldDestSpatRef, _destSpatRef);
        try
        {
          // The source reference stays as it is; only the destination and the transforms are
          // rebuilt.
          initializeSpatRefs(SrcSpatRef, _destSpatRef, customTransToDest, customTransToSrc);
          // Tables without geometry or without rows only need their references switched; there is
          // nothing to re-project.
          if (shapeType != GeometryType.None && Rows.Count > 0)
          {
            if (CanReloadData)
              ReloadData(processInfo);
            else
            {
              using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
              {
                // When geometries come from column values, rebuilding them with the new transforms
                // already yields destination coordinates.
                if (SetInitialGeometriesFromColumnValues(processInfo))
                {
                  // --- nothing more to do - geometry is constructed from column value ---
                }
                else
                {
                  // This transform maps from the previous destination to the new one, so the
                  // geometries already in memory are converted directly, without going back to the
                  // source.
                  ICoordTransform trans = SpatRefHelpers.GetReprojectionTransform(oldDestSpatRef, DestSpatRef);
                  foreach (FeatureRow feature in Features)
                  {
                    if (feature.Geometry != null)
                    {
                      DGeometry geom = feature.Geometry.CreateTransformed(trans);
                      // SetInternalGeometry is used rather than SetFeatureGeometry, so no undo
                      // entries, row modifications or date stamps result from a reprojection.
                      feature.SetInternalGeometry(geom);
                    }
                  }
                }
              }
            }
          }
        }
        finally
        {
          // Raised in finally, so listeners that reacted to DestSpatRefChanging also get a
          // matching Changed call when reloading or transforming throws.
          DestSpatRefChanged?.Invoke(this, oldDestSpatRef, _destSpatRef);
        }

      }
    }

    // Disposes current transforms if they have been used:
    // 1) they have no been the same as the customSpatialReferences that have been setted by the user.
    // 2) they where not NullCoordTransform
    private void disposeTransforms()
    {
      if (TransToDest != null)
      {
        if (!IsCustomTransformation)
          TransToDest.Dispose();
        TransToDest = null;
      }
      if (TransToSrc != null)
      {
        if (!IsCustomTransformation)
          TransToSrc.Dispose();
        TransToSrc = null;
      }
    }

    /// <summary>
    /// True when geometries are held in DestSpatRef coordinates that differ from the source;
    /// UpdateGeometryColumns then transforms back with TransToSrc before computing derived values.
    /// </summary>
    public bool IsReprojected { get; private set; }
    public bool IsCustomTransformation { get; private set; }

    public ISpatRef SrcSpatRef { get; private set; }
    public ISpatRef DestSpatRef { get; private set; }

    /// <summary>
    /// Falls back to the default unknown precision when no destination reference is set.
    /// </summary>
    public CoordinatePrecision CoordinatePrecision
    {
      get
      {
        if (DestSpatRef != null)
          return DestSpatRef.CoordinatePrecision;
        else
          return CoordinatePrecision.DefaultUnknownPrecision;
      }
    }

    /// <summary>
    /// Both transforms are null when no transformation applies; the custom pair belongs to the
    /// caller, and computed ones belong to this table.
    /// </summary>
    public ICoordTransform TransToDest { get; private set; }
    public ICoordTransform TransToSrc { get; private set; }

    #endregion

    #region ColumnHelpers

    /// <summary>
    /// Leaves out helpers whose column is null or now belongs to another table, so callers see only
    /// helpers for columns that still exist here.
    /// </summary>
    public IEnumerable<ColumnHelper> ColumnHelpers => columnHelpers.Values.Where(c => c.Column?.Table == this);

    #endregion

    #region AutoValues

    /// <summary>
    /// Only used while editing; UpdateAutoValueHelpers passes null instead of this creator when not
    /// editing.
    /// </summary>
    public IExpressionCreator AutoValueExpressionCreator { get; private set; }

    /// <summary>
    /// Outside editing the creator is only stored; StartEditing calls UpdateAutoValueHelpers, which
    /// applies it then.
    /// </summary>
    public void SetAutoValueExpressionCreator(IExpressionCreator creator)
    {
      AutoValueExpressionCreator = creator;
      if (Editing)
      {
        if (UpdateAutoValuesIsSuspended)
          columnHelperChangedWhileSuspended = true;
        else
          UpdateAutoValueHelpers();
      }
    }

    public bool HasAutoValueColumns { get; private set; }

    private bool UpdateAutoValuesIsSuspended => suspendUpdateAutoValuesCount > 0;

    /// <summary>
    /// Pair each call with ResumeUpdateAutoValues; calls nest, and the helpers are rebuilt once the
    /// last matching resume runs.
    /// </summary>
    public void SuspendUpdateAutoValues()
    {
      suspendUpdateAutoValuesCount++;
    }

    public void ResumeUpdateAutoValues()
    {
      suspendUpdateAutoValuesCount--;
      // Rebuilds only when the count returns to zero and a change was recorded meanwhile. For
      // example, after two suspends and one helper change, the first resume leaves the count at 1
      // and does nothing, and the second rebuilds.
      if (suspendUpdateAutoValuesCount == 0 && columnHelperChangedWhileSuspended)
      {
        columnHelperChangedWhileSuspended = false;
        UpdateAutoValueHelpers();
      }
    }

    /// <summary>
    /// Recomputes each helper's auto-value expression and whether any auto-value column exists.
    /// HasAutoValueColumns gates all auto-value work in the edit paths.
    /// </summary>
    protected void UpdateAutoValueHelpers()
    {
      // Outside editing a null creator is passed, so the helpers drop their expressions and
      // HasAutoValueColumns ends up false.
      IExpressionCreator creator = Editing ? AutoValueExpressionCreator : null;
      bool hasAutoValueColumns = false;
      foreach (var helper in ColumnHelpers)
        hasAutoValueColumns |= helper.UpdateAutoValueExpression(creator) != null;
      this.HasAutoValueColumns = hasAutoValueColumns;
    }

    #endregion

    #region creation source name

    public IEnumerable<PredefinedFeatureAttributes> SourcePredefinedAttributes => sourcePredefinedAttributes.Values;

    #endregion

    #region special columns

    public SpecialColumnNames SpecialColumnNames
    {
      get { return specialColumnNames; }
    }

    public Setting<GeometryType> ShapeTypeSetting
    {
      get { return shapeTypeSetting; }
    }

    #endregion

    #region UndoRedo

    public UndoRedoManager UndoRedoManager
    {
      get
      {
        return undoRedoManager;
      }
      set { undoRedoManager = value; }
    }

    public BaseFeatureEditConstraint FeatureEditConstraint { get; set; }

    #endregion

    #region find columns for edit

    /// <summary>
    /// DataColumnCollection's string indexer returns null for unknown names, so each Find method
    /// here returns null for a null or unknown name.
    /// </summary>
    public DataColumn FindColumn(string columnName)
    {
      if (columnName == null)
        return null;
      return Columns[columnName];
    }
    public DataColumn FindTextColumn(string columnName)
    {
      if (columnName == null)
        return null;
      DataColumn col = Columns[columnName];
      if (col != null && col.DataType == typeof(string))
        return col;
      return null;
    }
    public DataColumn FindDateTimeColumn(string columnName)
    {
      if (columnName == null)
        return null;
      DataColumn col = Columns[columnName];
      if (col != null && col.DataType == typeof(DateTime))
        return col;
      return null;
    }
    public DataColumn FindBinaryColumn(string columnName)
    {
      if (columnName == null)
        return null;
      DataColumn col = Columns[columnName];
      if (col != null && col.DataType == typeof(byte[]))
        return col;
      return null;
    }
    public DataColumn FindNumericColumn(string columnName)
    {
      if (columnName == null)
        return null;
      DataColumn col = Columns[columnName];
      if (col != null && DataTableHelpers.IsNumericType(col.DataType))
        return col;
      return null;
    }

    /// <summary>
    /// Needs an exact DataType match; an Int32 column is not found when Int64 is requested.
    /// </summary>
    public DataColumn FindColumn(string columnName, Type columnDataType)
    {
      if (columnName == null)
        return null;
      DataColumn col = Columns[columnName];
      if (col != null && col.DataType == columnDataType)
        return col;
      return null;
    }

    #endregion

    #region CanDelete and Add columns


    public bool CanAddColumns
    {
      get { return featClassUpdater != null && featClassUpdater.CanAddColumns; }
    }

    public bool CanDeleteColumns
    {
      get { return featClassUpdater != null && featClassUpdater.CanDeleteColumns; }
    }

    /// <summary>
    /// There is no null check on the updater here; callers are expected to check CanAddColumns
    /// first.
    /// </summary>
    public void AddColumns(params DataColumn[] columns)
    {
      featClassUpdater.AddColumns(columns);
    }

    public void DeleteColumns(params DataColumn[] columns)
    {
      // Checks the DefaultView sort against the columns first, before the updater removes them.
      DataTableHelpers.CheckSortForColumnsToBeDeleted(DefaultView, columns);
      featClassUpdater.DeleteColumns(columns);
    }

    public List<DataColumn> GetMissingGeometryColumns()
    {
      // Returns null, not an empty list, when there are no special column names or their defaults
      // type is None; the last argument is true only for a known source reference that is not
      // under a custom transformation.
      if (specialColumnNames != null && specialColumnNames.DefaultsType != SpecialColumnNamesDefaultsType.None)
        return specialColumnNames.GetMissingGeometryColumns(Columns.Cast<DataColumn>().ToList(), shapeType, zAware, SrcSpatRef != null && !IsCustomTransformation);
      return null;
    }

    /// <summary>
    /// Reports whether another loader and destination would produce the same table as this one.
    /// This needs the same loader type, the same full key and no custom transformation here, and
    /// then a matching reprojection state.
    /// </summary>
    public bool IsSameLoader(FeatureTableLoader otherLoader, ISpatRef otherDestSpatRef)
    {
      if (this.CreationInfo.GetType() == otherLoader.GetType() &&
                !this.IsCustomTransformation &&
                this.CreationInfo.GetFullKey() == otherLoader.GetFullKey())
      {
        // Reprojection on this side is judged by strict equality, while the requested side also
        // treats an impossible transformation as "not reprojected".
        bool isReprojected = !SpatRefHelpers.IsEqual(SrcSpatRef, DestSpatRef);
        bool otherIsReprojected = !SpatRefHelpers.IsEqualOrCannotTransform(SrcSpatRef, otherDestSpatRef);

        if (isReprojected == otherIsReprojected)
        {
          // When neither side reprojects, equal keys are enough; when both do, the destinations
          // must also be equal.
          if (!otherIsReprojected || SpatRefHelpers.IsEqual(this.DestSpatRef, otherDestSpatRef))
          {
            return true;
          }
        }
      }
      return false;
    }

    #endregion

    #region Properties

    public FeatureTableLoader CreationInfo => creationInfo;
    public string ConnectionInfo { get; set; }
    public GeometryType ShapeType => shapeType;
    public bool ZAware => zAware;
    public bool Measured => measured;
    /// <summary>
    /// A table without an updater is read-only, and StartEditing refuses to run on it.
    /// </summary>
    public bool IsReadOnly => featClassUpdater == null || featClassUpdater.IsReadOnly;

    /// <summary>
    /// Gives a fixed explanation when no updater exists; otherwise the updater supplies the reason.
    /// </summary>
    public string IsReadOnlyReason => featClassUpdater == null ? "FeatureTableUpdater is not set." : featClassUpdater.IsReadOnlyReason;

    public bool GeometryWasConverted => featClassUpdater?.GeometryWasConverted ?? false;

    #endregion

    #region initialize FeatureTable

    /// <summary>
    /// Must run before the table is used: it stores the loader, updater and geometry settings, sets
    /// up the spatial references, relaxes column constraints, applies per-column overrides, finds
    /// the special columns and projects the filter geometry into the source reference.
    /// </summary>
    public void InitializeFeatureTable(FeatureTableLoader creationInfo,
        IFeatureTableUpdater updater,
        SpecialColumnNames specialColumnNames,
        Setting<GeometryType> shapeTypeSetting,
        DataColumn tempFidColumn,
        GeometryType shapeType,
        bool zAware,
        bool measured,
        ISpatRef srcSpatRef,
        ISpatRef destSpatRef,
        ICoordTransform customTransToDest,
        ICoordTransform customTransToSrc)
    {
      // Makes string comparisons in Select filters and in constraints case-sensitive.
      CaseSensitive = true;
      this.creationInfo = creationInfo;
      featClassUpdater = updater;
      this.specialColumnNames = specialColumnNames;
      this.shapeTypeSetting = shapeTypeSetting;
      this.tempFidColumn = tempFidColumn;
      this.shapeType = shapeType;
      this.zAware = zAware;
      this.measured = measured;
      // Runs before InitializeSpecialFields because addMetricMeasuresGeometryColumnSetter reads
      // IsCustomTransformation, and the geometry converters receive the spatial references.
      initializeSpatRefs(srcSpatRef, destSpatRef, customTransToDest, customTransToSrc);

      // if e.g. Excel does not give information if a column contains DBNull and no column, by default these columns are marked to not allow DBNulls
      // this would give an error if a shapeFile with these settings is tried to be converted into another format such as postgres - postgres will not allow inserting NULL Values
      // there for if the updater can handle it we will set default values rather then marking the Column with allow DBNull = False
      bool supportsSetDefault = false;
      // Constraints are relaxed only on writable tables; read-only tables keep their columns as
      // loaded.
      if (!IsReadOnly)
        foreach (DataColumn column in Columns)
        {
          // Only non-nullable, non-autoincrement columns without a usable default are affected.
          if (!column.AllowDBNull && !column.AutoIncrement &&
              (column.DefaultValue == null || column.DefaultValue == System.DBNull.Value))
          {
            if (supportsSetDefault)
            {
              try
              {
                if (column.DataType == typeof(string))
                {
                  if (column.MaxLength < 0 || column.MaxLength >= 3)
                    column.DefaultValue = "N/A";
                  else
                    column.DefaultValue = string.Empty;
                }
                else if (column.DataType == typeof(byte[]))
                  column.DefaultValue = Array.Empty<byte>();
                else
                {
                  if (column.DataType.IsNumber())
                  {
                    FieldInfo info = column.DataType.GetField("MinValue");

                    if (info != null)
                    {
                      try
                      {
                        column.DefaultValue = Convert.ChangeType(Math.Max(Convert.ToDouble(info.GetValue(null)), -32768), column.DataType);
                      }
                      catch
                      {
                        column.DefaultValue = Activator.CreateInstance(column.DataType);
                      }
                    }
                    else
                    {
                      column.DefaultValue = Activator.CreateInstance(column.DataType);
                    }
                  }
                  else
                  {
                    column.DefaultValue = Activator.CreateInstance(column.DataType);
                  }
                }
              }
              catch
              {
                column.AllowDBNull = true;
              }
            }
            else
            {
              column.AllowDBNull = true;
            }
          }
        }

      // With supportsSetDefault false as set above, every Unique column that is not part of the
      // primary key loses its Unique flag; primary key columns keep theirs.
      foreach (DataColumn column in Columns)
      {
        if (column.Unique && !PrimaryKey.Contains(column))
        {
          if (!supportsSetDefault || column.AllowDBNull)
          {
            column.Unique = false;
          }
        }
      }

      // Overrides run after the automatic relaxation, so an explicit SetAllowNull or SetReadonly
      // from the loader wins over it.
      if (creationInfo?.OverrideColumnProperties != null)
      {
        foreach (OverrideColumnProperty prop in creationInfo.OverrideColumnProperties)
        {
          DataColumn column = Columns[prop.ColumnName];
          if (column != null)
          {
            if (prop.SetReadonly.HasValue)
            {
              column.ReadOnly = prop.SetReadonly.Value;
            }
            if (prop.SetAllowNull.HasValue)
            {
              column.AllowDBNull = prop.SetAllowNull.Value;
            }
            if (prop.DefaultValue != null)
            {
              // The invariant culture makes text defaults parse the same on every machine; for
              // example "1.5" becomes the double 1.5 even under a locale that uses a decimal
              // comma.
              column.DefaultValue = Convert.ChangeType(prop.DefaultValue, column.DataType, CultureInfo.InvariantCulture);
            }
          }
        }
      }

      InitializeSpecialFields();
      // A filter geometry without a spatial reference is left untouched; otherwise it is brought
      // into SrcSpatRef, the coordinates the source data is queried in.
      if (creationInfo?.FilterGeometry?.SpatRef != null)
      {
        DGeometry geom;
        // An envelope is re-projected as an extent and rebuilt as an envelope, so it stays an
        // axis-aligned rectangle in the source reference.
        if (creationInfo.FilterGeometry is DEnvelope)
          geom = DEnvelope.Create(GeometryHelpers.ProjectExtent(creationInfo.FilterGeometry.Extent, creationInfo.FilterGeometry.SpatRef, SrcSpatRef), null);
        else
        {
          // The transform may be null when no conversion is needed or possible; the
          // null-conditional Dispose allows for that.
          ICoordTransform trans = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(creationInfo.FilterGeometry.SpatRef, SrcSpatRef);
          geom = creationInfo.FilterGeometry.CreateTransformed(trans);
          trans?.Dispose();
        }
        creationInfo.FilterGeometry = geom.CreateAdjusted(null, geom.IsZAware);
      }

    }

    #endregion

    #region Special Fields

    public DataColumn NameColumn { get; protected set; }

    public DataColumn CreateDateColumn { get; protected set; }
    public DataColumn UpdateDateColumn { get; protected set; }

    /// <summary>
    /// Rediscovers the special columns from the current column set; it can be run again after
    /// columns change. The name, date and geometry state is reset first, so nothing stale from an
    /// earlier run remains.
    /// </summary>
    public virtual void InitializeSpecialFields()
    {
      // --- reset special columns ---
      NameColumn = null;
      CreateDateColumn = null;
      UpdateDateColumn = null;
      columnToGeometryConverter = null;
      geometryColumnValueSetters = null;

      // With no special column names, the name, date and geometry columns all stay null, and only
      // helper pruning and the notification run.
      if (specialColumnNames != null) // Attention: can be null for features of a view 
      {
        List<IGeometryColumnValueSetter> newGeometryColumnValueSetters = new List<IGeometryColumnValueSetter>();
        // --- init special columns ---
        // Name Column
        NameColumn = Columns.FindSimilarColumn(specialColumnNames[SpecialColumn.Name], typeof(string));

        // geometry columns
        foreach (var converterEntry in GeometryConverterEntry.GetGeometryConverterEntries(shapeType))
          converterEntry.TryCreateGeometryConverter(this, newGeometryColumnValueSetters, ref columnToGeometryConverter);

        // Each shape type looks only for the derived columns that make sense for it; a setter is
        // added only when a numeric column with the configured name exists.
        switch (ShapeType)
        {
          // Rectangles and ellipses get area, length and vertex count; area-based metric columns
          // are included.
          case GeometryType.Rectangle:
          case GeometryType.Ellipse:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_Area]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonAreaColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polyline_Length]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new LineLengthColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, true);
              break;
            }
          case GeometryType.Polygon:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_Area]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonAreaColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_Perimeter]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonPerimeterColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_OuterRingCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new MultiPolygonOuterRingCountColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_InnerRingCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonInnerRingCountColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, true);
              break;
            }
          case GeometryType.SinglePolygon:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_Area]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonAreaColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_Perimeter]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonPerimeterColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polygon_InnerRingCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolygonInnerRingCountColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, true);
              break;
            }
          // Line shapes pass false, so only length columns receive metric values and area columns
          // are ignored.
          case GeometryType.Polyline:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polyline_Length]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new LineLengthColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Polyline_PartCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new PolylinePartCountColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, false);
              break;
            }
          case GeometryType.Path:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polyline_Length]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new LineLengthColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, false);
              break;
            }
          case GeometryType.Ring:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.Polyline_Length]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new LineLengthColumnSetter(col));

              col = FindNumericColumn(specialColumnNames[SpecialColumn.Geometry_VertexCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new VertexCountColumnSetter(col));

              addMetricMeasuresGeometryColumnSetter(newGeometryColumnValueSetters, false);
              break;
            }
          // Multipoints only get a point count and no metric measures.
          case GeometryType.MultiPoint:
            {
              DataColumn col = FindNumericColumn(specialColumnNames[SpecialColumn.MultiPoint_PointCount]);
              if (col != null)
                newGeometryColumnValueSetters.Add(new MulitPointCountColumnSetter(col));

              break;
            }
        }
        // When nothing was found, geometryColumnValueSetters stays null, which IsGeometryColumn
        // and UpdateGeometryColumns treat as having no derived geometry columns.
        if (newGeometryColumnValueSetters.Count > 0)
        {
          newGeometryColumnValueSetters.TrimExcess();
          geometryColumnValueSetters = newGeometryColumnValueSetters;
        }

        // date columns
        CreateDateColumn = DataTableHelpers.FindDateTimeOrTextColumn(Columns, specialColumnNames[SpecialColumn.DateTime_Create]);
        UpdateDateColumn = DataTableHelpers.FindDateTimeOrTextColumn(Columns, specialColumnNames[SpecialColumn.DateTime_Update]);
      }
      // --- cache folder path ---
      try
      {
        if (creationInfo?.FilePath != null)
          Directory.Exists(Path.GetDirectoryName(creationInfo.FilePath));
      }
      catch
      {
        // Ignore
      }

      // --- remove not needed column helpers---
      List<string> colHelpersToBeRemoved = new List<string>();
      // Helpers whose column has disappeared are collected first and removed afterwards, because
      // the dictionary cannot change while it is being enumerated.
      foreach (string colName in columnHelpers.Keys)
      {
        if (!Columns.Contains(colName))
          colHelpersToBeRemoved.Add(colName);
      }
      foreach (string colName in colHelpersToBeRemoved)
      {
        columnHelpers.Remove(colName);
      }

      // --- notify ---
      ColumnDefinitionsChanged?.Invoke(this);
    }

    /// <summary>
    /// After loading, creates a locking row for the configured working unit, but only when the
    /// filter is used as a locking table and locking is not per table. The row is saved immediately
    /// and remembered for deletion in Dispose.
    /// </summary>
    public virtual void FeatureTableLoaded(ProcessInfo processInfo)
    {
      if (creationInfo?.WorkingUnitFilter != null && creationInfo.WorkingUnitFilter.UseAsLockingTable && !creationInfo.WorkingUnitFilter.LockPerTable)
      {
        // --- add a WorkingUnit row ---
        if (!string.IsNullOrEmpty(creationInfo.WorkingUnitFilter.WorkingUnit))
          try
          {
            string workingUnit = creationInfo.WorkingUnitFilter.WorkingUnit;
            // Opens its own edit session and saves it at once, so the lock is visible to others as
            // soon as this method returns.
            StartEditing();
            FeatureRow newRow = CreateAndAttachNewFeature();

            DataColumn idColumn = Columns[creationInfo.WorkingUnitFilter.WorkingUnitColumnName];
            // The working unit is held as a string and converted to the id column's type with the
            // invariant culture, for example "42" into an Int32 column.
            newRow[idColumn] = Convert.ChangeType(workingUnit, idColumn.DataType, CultureInfo.InvariantCulture);
            DataColumn operatorColumn = Columns["Operator"];
            if (operatorColumn != null)
              newRow.SetField(operatorColumn, Environment.UserName);
            DataColumn lockTimeColumn = Columns["LockTime"];
            if (lockTimeColumn != null)
              newRow[lockTimeColumn] = Convert.ChangeType(DateTime.Now, lockTimeColumn.DataType, CultureInfo.InvariantCulture);

            StopEditing(ProcessInfo.NoDialog, true);
            // Stays null when the table has no primary key, in which case Dispose deletes nothing.
            deleteOnDispose = GetPrimaryKey(newRow);

            // Single quotes in the value are doubled so it stays one literal in the Select filter;
            // for example O'Brien becomes 'O''Brien'.
            FeatureRow[] rows = GetFeatures(creationInfo.WorkingUnitFilter.WorkingUnitColumnName + " = '" + workingUnit.Replace("'", "''") + "'");
            // More than one match means another row already locks this unit; each other row is
            // reported, with its operator and lock time when those columns exist.
            if (rows.Length > 1)
            {
              StringWriter sw = new StringWriter();
              foreach (FeatureRow row in rows)
              {
                if (row != newRow)
                {
                  sw.Write(ResLibGoDataStrings.WorkingUnit_already_locked, workingUnit);
                  if (operatorColumn != null)
                  {
                    sw.Write(" ");
                    sw.Write(ResLibGoDataStrings.WorkingUnit_locked_by, row[operatorColumn]);
                  }
                  if (lockTimeColumn != null)
                  {
                    sw.Write(" ");
                    sw.Write(ResLibGoDataStrings.WorkingUnit_locked_on, row[lockTimeColumn]);
                  }
                  sw.WriteLine(".");
                }
              }
              // The conflict is logged as an error but not thrown, so the table stays loaded and
              // the new lock row remains.
              processInfo.LogError(sw.ToString());
            }
          }
          catch(Exception ex)
          {
            // Any failure while creating the lock is wrapped, and the original error is kept as
            // the inner exception.
            throw new Exception("Could not create locking row.", ex);
          }
      }
    }

    #endregion

    #region Geometry Column Stuff

    /// <summary>
    /// Adds one MetricMeasureColumnsSetter for all metric area and length columns found. Each
    /// column has a factor from square metres or metres, for example 25000 m² × 0.0001 gives 2.5
    /// ha, and 1500 m × 0.001 gives 1.5 km.
    /// </summary>
    private void addMetricMeasuresGeometryColumnSetter(List<IGeometryColumnValueSetter> newGeometryColumnValueSetters, bool checkForAreaColumn)
    {
      if (!IsCustomTransformation) // do not add metric measure setter if a custom transformation is used (transformated metric measures do not exit)
      {
        var areaCols = new List<MetricColumnInfo>(0);
        var lengthCols = new List<MetricColumnInfo>(0);

        DataColumn col;
        if (checkForAreaColumn)
        {
          col = FindNumericColumn(specialColumnNames[SpecialColumn.Metric_AreaM2]);
          if (col != null)
            areaCols.Add(new MetricColumnInfo(col, 1));
          col = FindNumericColumn(specialColumnNames[SpecialColumn.Metric_AreaHa]);
          if (col != null)
            areaCols.Add(new MetricColumnInfo(col, 0.0001));
          col = FindNumericColumn(specialColumnNames[SpecialColumn.Metric_AreaKm2]);
          if (col != null)
            areaCols.Add(new MetricColumnInfo(col, 0.000001));
        }
        col = FindNumericColumn(specialColumnNames[SpecialColumn.Metric_LengthM]);
        if (col != null)
          lengthCols.Add(new MetricColumnInfo(col, 1));
        col = FindNumericColumn(specialColumnNames[SpecialColumn.Metric_LengthKm]);
        if (col != null)
          lengthCols.Add(new MetricColumnInfo(col, 0.001));

        // No setter is added when no metric column exists, which keeps geometryColumnValueSetters
        // free of setters that do no work.
        if (areaCols.Count > 0 || lengthCols.Count > 0)
          newGeometryColumnValueSetters.Add(new MetricMeasureColumnsSetter(areaCols.ToArray(), lengthCols.ToArray()));
      }
    }

    /// <summary>
    /// Lookup only; returns null when the column has no helper, matching names case-insensitively.
    /// </summary>
    public ColumnHelper GetColumnHelper(DataColumn column) { return GetColumnHelper(column.ColumnName); }
    public ColumnHelper GetColumnHelper(string column)
    {
      if (columnHelpers.TryGetValue(column, out ColumnHelper helper))
        return helper;
      else
        return null;
    }

    public ColumnHelper GetOrCreateColumnHelper(DataColumn column) { return GetOrCreateColumnHelper(column.ColumnName); }
    /// <summary>
    /// Creates and stores a helper on first request. An unknown name gives a helper with a null
    /// column, which ColumnHelpers then leaves out.
    /// </summary>
    public ColumnHelper GetOrCreateColumnHelper(string column)
    {
      if (columnHelpers.TryGetValue(column, out ColumnHelper helper))
        return helper;
      else
      {
        ColumnHelper newHelper = new ColumnHelper(Columns[column]);
        columnHelpers.Add(column, newHelper);
        return newHelper;
      }
    }

    /// <summary>
    /// Refuses to remove a locked helper and returns false; an unlocked one is disposed before
    /// removal, and the result is false when no helper was registered.
    /// </summary>
    public bool RemoveColumnHelper(string column)
    {
      if (this.columnHelpers.TryGetValue(column, out var helper))
      {
        if (helper.HasLocked)
          return false;
        else
          helper.Dispose();
      }
      return this.columnHelpers.Remove(column);
    }

    /// <summary>
    /// Listeners are notified first; auto-value expressions are then rebuilt only while editing
    /// with a creator set, or deferred until resume while rebuilding is suspended.
    /// </summary>
    public void ColumnHelperChanged(DataColumn column)
    {
      // --- notify---
      ColumnHelpersChanged?.Invoke(this, column);

      // --- update autovalues---
      if (this.Editing && this.AutoValueExpressionCreator != null)
      {
        if (UpdateAutoValuesIsSuspended)
          columnHelperChangedWhileSuspended = true;
        else
          UpdateAutoValueHelpers();
      }
    }

    /// <summary>
    /// Adds the entry or replaces an existing one with the same Name, so the last call for a name
    /// wins.
    /// </summary>
    public void SetSourcePredefinedAttribute(PredefinedFeatureAttributes predefinedFeatureAttributes)
    {
      if (!sourcePredefinedAttributes.TryAdd(predefinedFeatureAttributes.Name, predefinedFeatureAttributes))
        sourcePredefinedAttributes[predefinedFeatureAttributes.Name] = predefinedFeatureAttributes;
    }

    /// <summary>
    /// Builds every feature's geometry from its column values and returns true; returns false when
    /// the table has no converter, telling callers such as ChangeDestSpatRef to use another path.
    /// </summary>
    public bool SetInitialGeometriesFromColumnValues(ProcessInfo processInfo)
    {
      if (columnToGeometryConverter != null)
      {
        // Warnings are prefixed with the table name and ": ", for example "Roads: ...", or have no
        // prefix when the name is empty.
        string prefix = TableName;
        if (!string.IsNullOrEmpty(prefix))
          prefix += ": ";

        foreach (FeatureRow feature in Features)
        {
          DGeometry geom;
          try
          {
            geom = columnToGeometryConverter.GetGeometryFromColumn(feature, SrcSpatRef, DestSpatRef, TransToDest);
          }
          catch (CoordTransformException ex)
          {
            processInfo.LogWarning(ex, prefix + string.Format(ResLibGoDataStrings.Could_not_reproject_geometry_for_feature___0___, feature.GetFeatureKey()));
            geom = null;
          }
          catch (Exception ex)
          {
            processInfo.LogWarning(ex, prefix + string.Format(ResLibGoDataStrings.Could_not_get_geometry_for_feature___0___, feature.GetFeatureKey()));
            geom = null;
          }
          feature.SetInternalGeometry(geom);
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Rebuilds one feature's geometry from its columns after they were edited. It requires
    /// columnToGeometryConverter to be set. No undo entry is recorded, but the extent is
    /// invalidated and the geometry events and constraint are notified as for a normal geometry
    /// change.
    /// </summary>
    public void UpdateInternalGeometryFromColumn(FeatureRow feature, ILogger logWriter)
    {
      DGeometry geomOld = feature.Geometry;
      DGeometry geomNew;
      try
      {
        geomNew = columnToGeometryConverter.GetGeometryFromColumn(feature, SrcSpatRef, DestSpatRef, TransToDest);
      }
      catch(CoordTransformException ex)
      {
        logWriter.LogInformation(string.Format(ResLibGoDataStrings.Could_not_reproject_geometry_for_feature___0___ + " ({1})", feature.GetFeatureKey(), ex.Message));
        geomNew = null;
      }
      catch (Exception ex)
      {
        logWriter.LogInformation(string.Format(ResLibGoDataStrings.Could_not_get_geometry_for_feature___0___ + " ({1})", feature.GetFeatureKey(), ex.Message));
        geomNew = null;
      }
      feature.SetInternalGeometry(geomNew);
      InvalidateFullExtent();

      GeometryChanged?.Invoke(this, feature, geomOld, geomNew);

      FeatureEditConstraint?.GeometryChanged(feature, geomOld);
    }

    #endregion

    #region editing

    public event EditingStartingEventHandler EditingStarting;
    public event EditingStartedEventHandler EditingStarted;
    public event EditingStoppedEventHandler EditingStopped;

    /// <summary>
    /// Edit state lives in the updater; without one, the table is never in editing mode.
    /// </summary>
    public bool Editing => featClassUpdater != null && featClassUpdater.Editing;
    public bool OnlyEditableAfterCreate => featClassUpdater != null && featClassUpdater.OnlyEditableAfterCreate;

    /// <summary>
    /// Creates a row without attaching it. While editing with date updates active, the create date
    /// is stamped; informal Guid keys are filled, and then the updater may assign the primary key.
    /// </summary>
    public FeatureRow CreateNewFeature()
    {
      if (!AllowCreateAndDeleteFeatures)
        throw new Exception("Features can not be created.");
      FeatureRow newRow = (FeatureRow)NewRow();
      if (CreateDateColumn != null && suspendDateColumnUpdates == 0 && Editing)
        SetDateTimeColumn(newRow, CreateDateColumn, DateTime.Now);

      if (AdditionalInformalKey != null)
      {
        foreach (DataColumn col in AdditionalInformalKey.Where(p => p.DataType == typeof(Guid)))
          newRow.SetField(col, Guid.NewGuid());
      }

      featClassUpdater?.SetPrimaryKeyValue(newRow);

      return newRow;
    }
    /// <summary>
    /// Text date columns get a sortable format with a four-digit year and a 24-hour clock; DateTime
    /// columns get the value itself.
    /// </summary>
    protected static void SetDateTimeColumn(DataRow row, DataColumn column, DateTime dateTime)
    {
      if (column.DataType == typeof(string))
        row[column] = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
      else
        row[column] = dateTime;
    }

    /// <summary>
    /// Key values are matched to the PrimaryKey columns by position, so at least that many values
    /// must be passed.
    /// </summary>
    public FeatureRow CreateNewFeature(params object[] keyValues)
    {
      FeatureRow newRow = (FeatureRow)NewRow();
      int i = 0;
      foreach (DataColumn col in PrimaryKey)
        newRow[col] = keyValues[i++];
      return newRow;
    }

    /// <summary>
    /// The DeleteFeatureOperation undo entry is already recorded by OnTableNewRow when the row is
    /// created, not here.
    /// </summary>
    public void AttachNewFeature(FeatureRow feature)
    {
      Rows.Add(feature);
    }

    public FeatureRow CreateAndAttachNewFeature()
    {
      FeatureRow newRow = CreateNewFeature();
      AttachNewFeature(newRow);
      return newRow;
    }

    public FeatureRow CreateAndAttachNewFeature(params object[] keyValues)
    {
      FeatureRow newRow = CreateNewFeature(keyValues);
      AttachNewFeature(newRow);
      return newRow;
    }
    #endregion

    #region change geometry and attributes

    public event ColumnDefinitionsChangedEventHandler ColumnDefinitionsChanged;
    public event ColumnHelperChangedEventHandler ColumnHelpersChanged;
    public event DestSpatRefChangeEventHandler DestSpatRefChanging;
    public event DestSpatRefChangeEventHandler DestSpatRefChanged;

    public event GeometryChangeEventHandler GeometryChanged;

    /// <summary>
    /// Replaces a feature's geometry and runs every follow-up: undo recording, row state, derived
    /// geometry columns, extent reset, auto values, update-date stamp, events and constraint
    /// notification, in that order.
    /// </summary>
    public void SetFeatureGeometry(FeatureRow feature, DGeometry newGeometry)
    {
      DGeometry oldGeometry = feature.Geometry;

      // Opens an undo group before anything is recorded, so that the geometry change and the
      // auto-value column changes it triggers are undone together; while an undo is being
      // replayed, no group is opened.
      if (HasAutoValueColumns && Editing && suspendAutoValueColumns == 0 && undoRedoManager != null && !undoRedoManager.UndoingOperation)
        undoRedoManager.StartOperation(); // Ignores if already started
      // The previous update-date value is saved with the geometry, so that undo can restore the
      // timestamp as well.
      undoRedoManager?.AddUndo(new ChangeFeatureGeometryOperation(feature, oldGeometry, UpdateDateColumn != null ? feature[UpdateDateColumn] : null, this));
      feature.SetInternalGeometry(newGeometry);
      // The geometry is not a DataColumn, so the row would otherwise stay Unchanged and the edit
      // would not be seen as a pending change.
      if (feature.RowState == DataRowState.Unchanged)
        feature.SetModified();
      // The derived columns written here are geometry columns, so OnColumnChanging does not record
      // separate undo entries for them; undoing the geometry change recomputes them.
      UpdateGeometryColumns(feature);
      InvalidateFullExtent();
      if (HasAutoValueColumns && Editing && suspendAutoValueColumns == 0)
      {
        if (undoRedoManager == null || !undoRedoManager.UndoingOperation)
        {
          // Dates are suspended during auto values, so the update date is stamped only once,
          // below, rather than for each changed column.
          suspendDateColumnUpdates++;
          try
          {
            applyAutoValuesInternal(feature);
          }
          finally
          {
            suspendDateColumnUpdates--;
            // Closes the group opened above; it runs only on this path, where HasAutoValueColumns,
            // editing and no suspension all held.
            undoRedoManager?.StopOperation();
          }
        }
      }
      if (UpdateDateColumn != null && suspendDateColumnUpdates == 0 && Editing)
        SetDateTimeColumn(feature, UpdateDateColumn, DateTime.Now);

      GeometryChanged?.Invoke(this, feature, oldGeometry, newGeometry);

      FeatureEditConstraint?.GeometryChanged(feature, oldGeometry);
    }

    /// <summary>
    /// Deletes each still-valid row and records a CreateFeatureOperation, which PerformChange uses
    /// to bring the row back. Rows that are no longer valid are skipped, but the constraint still
    /// receives the whole array.
    /// </summary>
    public void DeleteFeatures(params FeatureRow[] deleteFeatures)
    {
      if (!AllowCreateAndDeleteFeatures)
        throw new Exception("Features can not be deleted.");
      if (deleteFeatures == null || deleteFeatures.Length == 0)
        return;

      foreach (FeatureRow row in deleteFeatures)
        if (row.IsValid())
        {
          undoRedoManager?.AddUndo(new CreateFeatureOperation(this, row));
          row.Delete();
        }

      FeatureEditConstraint?.FeaturesDeleted(deleteFeatures);
    }
    public event FeatureReCreatedEventHandler FeatureReCreated;

    /// <summary>
    /// Replays one undo or redo step and records its inverse, so it can be applied in the other
    /// direction. Date stamping and auto values are suspended and the edit constraint is detached
    /// during the replay, then all are restored in finally.
    /// </summary>
    public virtual bool PerformChange(QUARONEX.LibGo.UndoRedo.IUndoRedoOperation operation)
    {
      bool changePerformed = false;
      if (operation is FeatureUndoRedoOperation)
      {
        var oldConstraint = this.FeatureEditConstraint;
        suspendDateColumnUpdates++;
        suspendAutoValueColumns++;
        try
        {
          FeatureEditConstraint = null;
          // The check is inside the try, so the counters and the constraint are still restored
          // when it throws.
          if (!Editing)
            throw new Exception("Cannot perform UndoRedo Operation when not editing");
          if (operation is DeleteFeatureOperation deleteOp)
          {
            // DeleteFeatures records a CreateFeatureOperation itself, which becomes the inverse of
            // this step.
            DeleteFeatures(deleteOp.Feature);

            changePerformed = true;
          }

          else if (operation is CreateFeatureOperation createOp)
          {
            // The inverse is recorded first; the manager is then nulled so that the ItemArray
            // assignments and the re-attach below do not add attribute or row-creation entries.
            undoRedoManager?.AddUndo(new DeleteFeatureOperation(createOp.FeatureTable, createOp.Feature));
            DataRowState rowState = createOp.Feature.RowState;
            var oldUndoRedoManager = undoRedoManager;
            undoRedoManager = null;
            try
            {
              // A detached row was removed while still new, so it is filled again and re-added; a
              // row deleted from the table keeps its slot and is brought back with RejectChanges,
              // then overwritten with the saved values and geometry.
              if (rowState == DataRowState.Detached)
              {
                createOp.Feature.ItemArray = createOp.ItemArray;
                AttachNewFeature(createOp.Feature);
              }
              else
              {
                createOp.Feature.RejectChanges();
                createOp.Feature.ItemArray = createOp.ItemArray;
                createOp.Feature.SetInternalGeometry(createOp.Geometry);
              }
            }
            finally
            {
              undoRedoManager = oldUndoRedoManager;
            }
            InvalidateFullExtent();
            FeatureReCreated?.Invoke(this, createOp.Feature);

            changePerformed = true;
          }

          else if (operation is ChangeFeatureGeometryOperation geomChange)
          {
            // SetFeatureGeometry records the inverse geometry change; the saved update date is
            // then written back, because date stamping is suspended during the replay.
            SetFeatureGeometry(geomChange.Feature, geomChange.Geometry);
            if (UpdateDateColumn != null)
              geomChange.Feature[UpdateDateColumn] = geomChange.LastUpdateValue;
            changePerformed = true;
          }

          else if (operation is ChangeFeatureAttributeOperation attrChange)
          {
            // The assignment goes through OnColumnChanging, which records the current value as the
            // inverse step.
            attrChange.Feature[attrChange.Column] = attrChange.FieldValue;
            if (UpdateDateColumn != null)
              attrChange.Feature[UpdateDateColumn] = attrChange.LastUpdateValue;
            changePerformed = true;
          }

          else if (operation is CancelEditSessionOperation)
          {
            // Reaching the CancelEditSessionOperation that StartEditing recorded ends the session
            // without saving.
            StopEditing(ProcessInfo.NoDialog, false);
            changePerformed = true;
          }
        }
        finally
        {
          suspendDateColumnUpdates--;
          suspendAutoValueColumns--;
          FeatureEditConstraint = oldConstraint;
          FeatureEditConstraint?.ClearCache();
        }
      }
      return changePerformed;
    }

    private int suspendAutoValueColumns;
    /// <summary>
    /// Records the value before the change as an undo entry for attribute edits. Geometry-derived
    /// columns, the two date columns and detached rows are excluded; those are covered by the
    /// geometry and row-creation entries.
    /// </summary>
    protected override void OnColumnChanging(DataColumnChangeEventArgs e)
    {
      // Opens an undo group when auto values will follow, so that OnColumnChanged can close it
      // after the dependent columns have changed.
      if (HasAutoValueColumns && Editing && suspendAutoValueColumns == 0 && undoRedoManager != null && !undoRedoManager.UndoingOperation)
        undoRedoManager.StartOperation();

      if (undoRedoManager != null && !IsGeometryColumn(e.Column.Ordinal) && e.Column != CreateDateColumn && e.Column != UpdateDateColumn && e.Row.RowState != DataRowState.Detached)
        undoRedoManager.AddUndo(new ChangeFeatureAttributeOperation((FeatureRow)e.Row, e.Column, e.Row[e.Column], UpdateDateColumn != null ? e.Row[UpdateDateColumn] : null, this));

      base.OnColumnChanging(e);
    }

    /// <summary>
    /// Applies auto values after a user change and then stamps the update date. The auto-value
    /// assignments re-enter these overrides, but applyAutoValuesInternal raises
    /// suspendAutoValueColumns, so they do not recurse.
    /// </summary>
    protected override void OnColumnChanged(DataColumnChangeEventArgs e)
    {
      if (HasAutoValueColumns && Editing && suspendAutoValueColumns == 0)
      {
        if (undoRedoManager == null || !undoRedoManager.UndoingOperation)
        {
          suspendDateColumnUpdates++;
          try
          {
            applyAutoValuesInternal((FeatureRow)e.Row);
          }
          finally
          {
            suspendDateColumnUpdates--;
            undoRedoManager?.StopOperation();
          }
        }
      }
      // Skipped when the update-date column itself changed, otherwise stamping it would trigger
      // itself again.
      if (UpdateDateColumn != null && e.Column != UpdateDateColumn && suspendDateColumnUpdates == 0 && Editing)
        SetDateTimeColumn(e.Row, UpdateDateColumn, DateTime.Now);

      base.OnColumnChanged(e);
    }

    /// <summary>
    /// Pair with ResumeAutoValueColumns; while the count is above zero, column changes neither
    /// apply auto values nor open undo groups.
    /// </summary>
    public void SuspendAutoValueColumns()
    {
      suspendAutoValueColumns++;
    }

    public void ResumeAutoValueColumns()
    {
      suspendAutoValueColumns--;
    }

    /// <summary>
    /// Evaluates every auto-value expression for the feature and writes only the values that
    /// differ. Its own increment of suspendAutoValueColumns keeps these writes from triggering
    /// another auto-value pass.
    /// </summary>
    private void applyAutoValuesInternal(FeatureRow feature)
    {
      suspendAutoValueColumns++;
      try
      {
        foreach (DataColumn col in Columns)
        {
          ColumnHelper helper = GetColumnHelper(col);
          if (helper?.GetAutoValueExpression() is FeatureExpression<FeatureRow> expression)
          {
            // A null expression result is stored as DBNull, the DataRow form of an empty value.
            object value = expression.GetValue(feature) ?? DBNull.Value;
            if (!feature[helper.Column].Equals(value)) // do not use IsEqual here since value createn by expression maight not be disposed for some expressions
              feature[helper.Column] = value;
          }
        }
      }
      finally
      {
        suspendAutoValueColumns--;
      }
    }

    /// <summary>
    /// Ignores the suspension counter, so callers can force auto values even while column-change
    /// handling is suspended.
    /// </summary>
    public void ApplyAutoValues(FeatureRow feature)
    {
      if (HasAutoValueColumns && Editing)
        applyAutoValuesInternal(feature);
    }

    protected override void OnRowDeleted(DataRowChangeEventArgs e)
    {
      InvalidateFullExtent();

      base.OnRowDeleted(e);
    }

    protected override void OnTableNewRow(DataTableNewRowEventArgs e)
    {
      // Fires when NewRow creates a row, not when it is attached; undoing creation deletes the
      // row.
      undoRedoManager?.AddUndo(new DeleteFeatureOperation(this, (FeatureRow)e.Row));
      InvalidateFullExtent();
      base.OnTableNewRow(e);
    }
    #endregion
    #region Geometry and Attribute access and helpers

    /// <summary>
    /// Recomputes the derived geometry columns from the feature's geometry and returns false if any
    /// setter or the back-transform failed. A failing setter does not stop the others.
    /// </summary>
    public bool UpdateGeometryColumns(FeatureRow feature)
    {
      bool success = true;
      if (geometryColumnValueSetters != null)
      {
        try
        {
          DGeometry geometry = feature.Geometry;
          // Derived values such as area and length are computed in source coordinates, so a
          // reprojected geometry is first transformed back with TransToSrc.
          if (IsReprojected)
            geometry = geometry?.CreateTransformed(TransToSrc);
          foreach (IGeometryColumnValueSetter col in geometryColumnValueSetters)
          {
            try
            {
              col.SetGeometryColumnValue(feature, geometry);
            }
            catch
            {
              // ignore
              success = false;
            }
          }
        }
        catch
        {
          success = false;
        }
      }
      return success;
    }
    /// <summary>
    /// Reads the name column, using the Original version for deleted rows because their current
    /// values cannot be read; any error or a null name gives null.
    /// </summary>
    public virtual string GetFeatureName(FeatureRow feature)
    {
      try
      {
        DataRowVersion version = DataRowVersion.Default;
        if (feature.RowState == DataRowState.Deleted)
          version = DataRowVersion.Original;
        if (NameColumn != null && !feature.IsNull(NameColumn, version))
          return feature.Field<string>(NameColumn, version);
        return null;
      }
      catch
      {
        return null;
      }
    }

    public bool HasAtLeastInformalPrimaryKey
    {
      get
      {
        return PrimaryKey.Length > 0 || (AdditionalInformalKey != null && AdditionalInformalKey.Length > 0);
      }
    }

    public virtual string GetFeatureString(FeatureRow feature)
    {
      try
      {
        return ResLibGoStrings.Feature + "(" + GetFeatureKey(feature) + ")";
      }
      catch
      {
        return ResLibGoStrings.Feature;
      }
    }

    /// <summary>
    /// Builds a display key. If the only key is a single primary key column, its value is returned;
    /// a single informal key column wins over the primary key; otherwise all values are joined. For
    /// example, primary key {A, B} with values 1 and 2 gives "1, 2", and no keys at all gives an
    /// empty string.
    /// </summary>
    public virtual object GetFeatureKey(FeatureRow feature)
    {
      if (PrimaryKey.Length == 0 && (AdditionalInformalKey == null || AdditionalInformalKey.Length == 0))
        return string.Empty;

      DataRowVersion version = DataRowVersion.Default;
      if (feature.RowState == DataRowState.Deleted)
        version = DataRowVersion.Original;
      if (PrimaryKey.Length == 1 && (AdditionalInformalKey == null || AdditionalInformalKey.Length == 0))
        return feature[PrimaryKey[0], version] ?? string.Empty;
      if (AdditionalInformalKey != null && AdditionalInformalKey.Length == 1)
        return feature[AdditionalInformalKey[0], version] ?? string.Empty;

      List<object> keys = new List<object>();
      for (int i = 0; i < PrimaryKey.Length; i++)
        keys.Add(feature[PrimaryKey[i], version]);

      if (AdditionalInformalKey != null)
      {
        for (int i = 0; i < AdditionalInformalKey.Length; i++)
          keys.Add(feature[AdditionalInformalKey[i], version]);
      }

      return string.Join(", ", keys);
    }

    public object GetSinglePrimaryKey(FeatureRow feature)
    {
      // Returns null unless there is exactly one primary key column, so composite keys are never
      // partly returned.
      if (PrimaryKey.Length != 1)
        return null;
      DataRowVersion version = DataRowVersion.Default;
      if (feature.RowState == DataRowState.Deleted)
        version = DataRowVersion.Original;
      return feature[PrimaryKey[0], version];
    }

    /// <summary>
    /// Values are returned in PrimaryKey order, which Rows.Find expects; null when the table has no
    /// primary key.
    /// </summary>
    public object[] GetPrimaryKey(FeatureRow feature)
    {
      if (PrimaryKey.Length == 0)
        return null;
      DataRowVersion version = DataRowVersion.Default;
      if (feature.RowState == DataRowState.Deleted)
        version = DataRowVersion.Original;
      object[] key = new object[PrimaryKey.Length];
      for (int i = 0; i < key.Length; i++)
        key[i] = feature[PrimaryKey[i], version];
      return key;
    }

    /// <summary>
    /// Counts deleted rows as well; ValidFeatureCount leaves them out.
    /// </summary>
    public int FeatureCount => Rows.Count;

    public IEnumerable<FeatureRow> Features => Rows.Cast<FeatureRow>();

    public int ValidFeatureCount
    {
      get
      {
        int count = 0;
        foreach (DataRow row in Rows)
          if (row.RowState != DataRowState.Deleted)
            count++;
        return count;
      }
    }

    /// <summary>
    /// Lazily yields the rows that are not deleted.
    /// </summary>
    public IEnumerable<FeatureRow> ValidFeatures
    {
      get
      {
        foreach (FeatureRow row in Features)
          if (row.RowState != DataRowState.Deleted)
            yield return row;
      }
    }

    /// <summary>
    /// Rows.Find needs a primary key on the table; a table without one throws rather than returning
    /// null.
    /// </summary>
    public FeatureRow FindFeature(object keyValue)
    {
      return (FeatureRow)Rows.Find(keyValue);
    }
    public FeatureRow FindFeature(object[] keyValues)
    {
      return (FeatureRow)Rows.Find(keyValues);
    }
    public FeatureRow[] GetFeatures()
    {
      return (FeatureRow[])Select();
    }

    public FeatureRow[] GetFeatures(string whereClause)
    {
      return (FeatureRow[])Select(whereClause);
    }

    public FeatureRow[] GetFeatures(string filterExpression, string sort)
    {
      return (FeatureRow[])Select(filterExpression, sort);
    }

    public FeatureRow[] GetFeatures(string filterExpression, string sort, DataViewRowState recordStates)
    {
      return (FeatureRow[])Select(filterExpression, sort, recordStates);
    }

    /// <summary>
    /// With an empty clause all valid features are used; otherwise Select's default row-state
    /// filter, which also leaves out deleted rows, applies. Features are then kept lazily if they
    /// intersect the query geometry, or all are kept when it is null.
    /// </summary>
    public IEnumerable<FeatureRow> GetFeatures(string whereClause, DGeometry queryGeometry)
    {
      IEnumerable<FeatureRow> rows;
      if (string.IsNullOrEmpty(whereClause))
        rows = ValidFeatures;
      else
        rows = (FeatureRow[])Select(whereClause);

      foreach (var featureRow in rows)
        if (queryGeometry == null || GeometryOperator.Intersects(queryGeometry, featureRow.Geometry, GeoOpCheckMode.DefaultValidateOnly))
          yield return featureRow;
    }

    public List<FeatureRow> GetFeatures(Extent hitExtent)
    {
      var rows = new List<FeatureRow>();
      if (shapeType != GeometryType.None)
      {
        // Reading FullExtent computes and caches it if needed; when the hit extent misses it, no
        // feature can match and the loop is skipped.
        Extent extent = FullExtent; // to trigger calculation of Extent
        if (Extent.Intersects(in extent, in hitExtent))
          foreach (FeatureRow row in ValidFeatures)
            if (row.Geometry != null && row.Geometry.HitTest(hitExtent))
              rows.Add(row);
      }
      return rows;
    }

    public List<FeatureRow> GetFeatures(DVector2 point, double tolerance)
    {
      var rows = new List<FeatureRow>();
      if (shapeType != GeometryType.None)
      {
        // Same early exit as the extent overload: a point outside the full extent, plus tolerance,
        // cannot hit any feature.
        if (FullExtent.isPointInsideWithTolerance(in point, tolerance))
          foreach (FeatureRow row in ValidFeatures)
            if (row.Geometry != null && row.Geometry.HitTest(point, tolerance))
              rows.Add(row);
      }
      return rows;
    }

    #endregion

    #region Extents

    /// <summary>
    /// Computed lazily over the valid features and cached until InvalidateFullExtent; tables
    /// without geometry report an empty extent.
    /// </summary>
    public Extent FullExtent
    {
      get
      {
        if (!fullExtent.HasValue)
        {
          if (shapeType == GeometryType.None)
            fullExtent = Extent.Empty;
          else
            fullExtent = FeatureTableHelpers.ComputeExtent(ValidFeatures);
        }
        return fullExtent.Value;
      }
    }

    /// <summary>
    /// Computes both height bounds at once and caches them; minHeight being set means both are
    /// valid.
    /// </summary>
    private void checkMinMaxHeight()
    {
      if (minHeight.HasValue)
        return;
      if (shapeType == GeometryType.None)
      {
        // Without geometry the range is reversed, with min at the largest and max at the smallest
        // double, which marks it as empty.
        minHeight = double.MaxValue;
        maxHeight = double.MinValue;
      }
      else
      {
        FeatureTableHelpers.ComputeZMinMax(ValidFeatures, zAware, out double min, out double max);
        minHeight = min;
        maxHeight = max;
      }
    }

    public double MinHeight { get { checkMinMaxHeight(); return minHeight.Value; } }
    public double MaxHeight { get { checkMinMaxHeight(); return maxHeight.Value; } }

    private double? minHeight;
    private double? maxHeight;
    private Extent? fullExtent;

    /// <summary>
    /// Called after each change that can move geometries; it clears the extent and height caches
    /// together and also clears the edit constraint's cache.
    /// </summary>
    protected void InvalidateFullExtent()
    {
      fullExtent = null;
      minHeight = null;
      maxHeight = null;
      FeatureEditConstraint?.ClearCache();
    }

    #endregion


    #region IDisposable Members
    /// <summary>
    /// Checked by CreateNewFeature() and DeleteFeatures, which throw when it is false.
    /// </summary>
    public bool AllowCreateAndDeleteFeatures { get; set; } = true;

    // Misleading name. This DataTable is not a real view. It is just a DataTable.
    [Obsolete("For unshared FeatureTables use normal Dispose()")]
    public void DisposeIfNotUsed()
    {
      // Component.Dispose calls Dispose(true), so the override below still runs, including its
      // usage-wrapped check.
      base.Dispose();
    }

    /// <summary>
    /// When disposing, a usage-wrapped table only logs and returns. Otherwise the locking row is
    /// deleted in a short saved session, the helpers are disposed, and then the updater, the base
    /// table and the owned transforms are released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (((IDisposableEx)this).UsageWrapped)
        {
          GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
          return;
        }
        if (deleteOnDispose != null)
          try
          {
            StartEditing();
            FeatureRow row = (FeatureRow)Rows.Find(deleteOnDispose);
            row?.Delete();
            StopEditing(ProcessInfo.NoDialog, true);
          }
          catch (Exception ex)
          {
            // Cleared on failure so the locking row is not tried again; the failure is only logged
            // as a warning.
            this.deleteOnDispose = null;
            GlobalLog.LogWarning(ex, "Could not delete locking row.");
          }
        foreach (var helper in ColumnHelpers)
          helper.Dispose();
      }
      featClassUpdater?.Dispose();
      base.Dispose(disposing);

      disposeTransforms();
      columnHelpers.Values.ForEach(c => { c.Dispose(); return; });
    }
    public DateTime LastEditingStartTimestamp { get; private set; }
    /// <summary>
    /// Opens an edit session through the updater. The CancelEditSessionOperation recorded first
    /// lets undo reach the start of the session and then end it without saving.
    /// </summary>
    public void StartEditing()
    {
      if (IsReadOnly)
        throw new Exception($"FeatureTable ({TableName}) is readonly ({IsReadOnlyReason})");
      if (Editing)
        throw new Exception("FeatureTable (" + TableName + "): Editing already started before");
      EditingStarting?.Invoke(this);
      undoRedoManager?.AddUndo(new CancelEditSessionOperation(this));

      featClassUpdater.StartEditing();
      LastEditingStartTimestamp = DateTime.Now;
      // Runs after the updater has started, so Editing is already true and the auto-value creator
      // is applied.
      UpdateAutoValueHelpers();
      EditingStarted?.Invoke(this);
    }

    /// <summary>
    /// Ends the session through the updater and saves only when save is true. Undo recording and
    /// auto values are off during the save, and afterwards this table's undo and redo entries are
    /// removed.
    /// </summary>
    public void StopEditing(ProcessInfo processInfo, bool save = true)
    {
      if (IsReadOnly)
        throw new Exception($"FeatureTable ({TableName}) is readonly ({IsReadOnlyReason})");
      if (!Editing)
        throw new Exception("FeatureTable (" + TableName + "): Editing was not started");
      UpdateAutoValueHelpers();
      var oldUndoRedoManager = undoRedoManager;
      // The updater may change rows while saving; with the manager nulled, none of those changes
      // become undo entries.
      undoRedoManager = null; // while StopEditing Session is running no Undo-Operations get added or executed
      try
      {
        try
        {
          SuspendAutoValueColumns();
          featClassUpdater.StopEditing(processInfo, save);
        }
        finally
        {
          ResumeAutoValueColumns();
          if (oldUndoRedoManager != null)
          {
            oldUndoRedoManager.ClearRedos();
            // Entries for this table refer to the ended session's rows, so they are dropped.
            oldUndoRedoManager.RemoveUndoRedoFor(this);
          }
        }
      }
      finally
      {
        undoRedoManager = oldUndoRedoManager;
        InvalidateFullExtent();
        // Raised in finally, so listeners learn about the end of the session even when saving
        // throws.
        EditingStopped?.Invoke(this, save);
      }
    }

    /// <summary>
    /// Any row that is not Unchanged, whether added, modified or deleted, counts as an unsaved
    /// change.
    /// </summary>
    public bool HasUnsavedChanges()
    {
      foreach (DataRow row in Rows)
        if (row.RowState != DataRowState.Unchanged)
          return true;
      LastEditingStartTimestamp = DateTime.Now;
      return false;
    }

    public bool CanReloadData => featClassUpdater != null && featClassUpdater.CanReloadData;
    bool IDisposableEx.UsageWrapped { get; set; }

    public event ReloadingDataEventHandler ReloadingData;
    public event ReloadedDataEventHandler ReloadedData;

    /// <summary>
    /// Reloads the rows through the updater, with undo recording and auto values turned off,
    /// because reloaded rows are not edits. The caches are then cleared and ReloadedData is raised
    /// even if the reload fails.
    /// </summary>
    public void ReloadData(ProcessInfo processInfo)
    {
      if (featClassUpdater == null || !featClassUpdater.CanReloadData)
        throw new Exception("ReloadData is not possible.");
      UndoRedoManager oldUndoRedoManager = undoRedoManager;
      this.undoRedoManager = null;
      ReloadingData?.Invoke(this);
      try
      {
        SuspendAutoValueColumns();
        featClassUpdater.ReloadData(processInfo);
      }
      finally
      {
        ResumeAutoValueColumns();
        undoRedoManager = oldUndoRedoManager;
        InvalidateFullExtent();
        ReloadedData?.Invoke(this);
      }
    }

    #endregion

    /// <summary>
    /// Compares by ordinal, so the index must refer to this table's current column order.
    /// </summary>
    public bool IsTempFidColumn(int columnIdx) { return tempFidColumn != null && tempFidColumn.Ordinal == columnIdx; }
    public bool IsPrimaryKey(int columnIdx)
    {
      if (PrimaryKey != null)
        foreach (DataColumn col in PrimaryKey)
          if (col.Ordinal == columnIdx)
            return true;
      return false;
    }
    public bool IsGeometryColumn(int columnIdx)
    {
      if (geometryColumnValueSetters != null)
        foreach (IGeometryColumnValueSetter col in geometryColumnValueSetters)
          if (col.IsColumnUsed(columnIdx))
            return true;
      return false;
    }
    /// <summary>
    /// A column can be edited by hand only if the index is in range and the column is not
    /// read-only, the temporary id, a geometry-derived column, part of the primary key or one of
    /// the date columns.
    /// </summary>
    public bool AllowManualEditing(int columnIdx)
    {
      return columnIdx < Columns.Count && !Columns[columnIdx].ReadOnly && !IsTempFidColumn(columnIdx) && !IsGeometryColumn(columnIdx) && !IsPrimaryKey(columnIdx) && Columns[columnIdx] != CreateDateColumn && Columns[columnIdx] != UpdateDateColumn;
    }
    /// <summary>
    /// Primary key columns and columns the geometry converter reads cannot be deleted.
    /// </summary>
    public bool CanDeleteColumn(int columnIdx)
    {
      if (IsPrimaryKey(columnIdx))
        return false;
      if (columnToGeometryConverter != null && columnToGeometryConverter.ColumnUsed(columnIdx))
        return false;
      return true;
    }

    public IColumnToGeometryConverter ColumnToGeometryConverter => columnToGeometryConverter;

    /// <summary>
    /// Read by trackInstance; when true, each tracked instance records the stack trace of its
    /// creation.
    /// </summary>
    public static bool CollectStackTrace = true;

  }
}
