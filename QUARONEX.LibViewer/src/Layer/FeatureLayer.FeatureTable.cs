/*
 * Binds a map layer to a shared feature table and keeps layer state in step with changes to that
 * table. The constructor takes a usage of the table and derives default label, search, height and
 * shift expressions from its columns. ProcessChanges turns change flags into cache clears,
 * selection pruning and one map refresh, then passes the changes on to Changed subscribers.
 * Removing the layer unloads the table and stores edit settings and column helpers, and
 * reloadFeatureTable restores them when the layer is added to the tree again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.View3D.Enums;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Layer;

public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, System.Data.DataColumn>, IFeatureRowList, IWorkingUnitLayer, IExpressionCreator
{
	private readonly UniqueList<Func<FeatureRow, bool>> temporaryFilterFuncs = new UniqueList<Func<FeatureRow, bool>>();

	[PropGrid]
	[System.ComponentModel.Category("Search")]
	public bool UseAsSearchLayer { get; set; } = true;

	public readonly OrderedListDictionary<string, bool> SortColumns = new OrderedListDictionary<string, bool>();

	public UniqueList<string> SelectWhereClauses { get; } = new UniqueList<string>();

	protected bool useMapExtentCache = true;

	private Helpers.DefinitionQuery definitionQuery = new Helpers.DefinitionQuery();

	public readonly OrderedListDictionary<string, PredefinedFeatureAttributes> PredefinedAttributes = new OrderedListDictionary<string, PredefinedFeatureAttributes>();

	private bool allowEditSession = true;

	private (Extent?, bool, bool, long) cachedPackSize = (new Extent(0d, 0d, 0d, 0d), false, false, 0L);

	/// <summary>
	/// Extent that mapExtentCache belongs to; both are reset through clearMapExtentCache whenever a
	/// change touches features, on removal and on unload.
	/// </summary>
	private Extent cachedMapExtent = Extent.Empty;

	private List<FeatureRow> mapExtentCache = new List<FeatureRow>();

	private bool useDefinitionQuery = true;

	[PropGrid]
	[System.ComponentModel.Category("3D Height Mode")]
	[NumberEditorInfo(-500, 500)]
	public double DefaultExtrusionHeight { get; set; } = 10;

	[PropGrid]
	[System.ComponentModel.Category("3D Height Mode")]
	[NumberEditorInfo(0, 1000)]
	public double DefaultExtrusionWidth { get; set; } = 10;

	/// <summary>
	/// This and the other Obsolete 3D settings below keep their defaults but are hidden from the
	/// property grid by Browsable(false) and carry NotExportable.
	/// </summary>
	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("3D Height Mode")]
	public bool DrawExtruded { get; set; } = true;

	private float labelDistance3D = 500f;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public PointType PointType { get; set; } = PointType.Box;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public SizeUnit SizeUnit { get; set; } = SizeUnit.Meter;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public float SizeMeter { get; set; } = 10;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public float SizeScene { get; set; } = 2.5f;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public float SizePixel { get; set; } = 3f;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public bool Shading { get; set; } = true;

	[Obsolete]
	[PropGrid]
	[NotExportable]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("Symbology3D")]
	public float Roughness { get; set; } = 0.35f;

	protected bool castAndReceiveShadows = true;

	/// <summary>
	/// A null or empty name falls back to the table name, and the base layer gets the resource's
	/// shape type and source spatial reference with a new, empty selection.
	/// </summary>
	protected FeatureLayer(SharedUsageOffer<FeatureTable> usageOffer, MapViewerManager main, string name)
		: base(main, string.IsNullOrEmpty(name) ? usageOffer.Resource.TableName : name, usageOffer.Resource.ShapeType, usageOffer.Resource.SrcSpatRef, new Selection<FeatureRow>())
	{
		// If any step fails, the catch disposes the usage already taken and clears the column
		// caches before rethrowing, so a half-built layer does not keep the shared table in use.
		try
		{
			// Each of the fifteen per-feature expressions gets its own instance from
			// ExpressionManager, created with the same two flags.
			heightOffsetExpression = ExpressionManager.CreateExpression(true, true);
			heightExpression = ExpressionManager.CreateExpression(true, true);
			sizeXExpression = ExpressionManager.CreateExpression(true, true);
			sizeYExpression = ExpressionManager.CreateExpression(true, true);
			sizeZExpression = ExpressionManager.CreateExpression(true, true);
			scaleXExpression = ExpressionManager.CreateExpression(true, true);
			scaleYExpression = ExpressionManager.CreateExpression(true, true);
			scaleZExpression = ExpressionManager.CreateExpression(true, true);
			rotateXExpression = ExpressionManager.CreateExpression(true, true);
			rotateYExpression = ExpressionManager.CreateExpression(true, true);
			rotateZExpression = ExpressionManager.CreateExpression(true, true);
			scaleLineExpression = ExpressionManager.CreateExpression(true, true);
			extrusionHeightExpression = ExpressionManager.CreateExpression(true, true);
			extrusionWidthExpression = ExpressionManager.CreateExpression(true, true);
			topMaterialRotationExpression = ExpressionManager.CreateExpression(true, true);
			UseForTimeLine = false;
			TimeStampType = TimeStampType.Layer;
			TimeStamp = new DateTime(2000, 01, 01, 0, 0, 0, DateTimeKind.Utc);
			// From here on, a failure must release this usage, which the catch block does.
			featureTableUsage = usageOffer.Take();
			creationInfo = featureTable.CreationInfo;
			loadSourcePredefinedAttributes();
			UseFeatureChangeUndoRedo = true;
			ChangeHandler = new FeatureLayerChangeHandler(this);
			ChangeHandler.WireFeatureTableEvents();
			FeatureTable.SetAutoValueExpressionCreator(this);
			// The label defaults to the name column, else to the first column; a first column "ID"
			// gives the label "[ID]". A table without columns leaves LabelExpression unchanged.
			var column = featureTable.NameColumn;
			if (column == null && featureTable.Columns.Count > 0)
				column = featureTable.Columns[0];
			if (column != null)
				LabelExpression = "[" + column.ColumnName + "]";
			// Only string, DateTime and numeric columns are searchable. With columns Name
			// (string), Shape and Area (double), searchFields becomes "Name; Area". If none
			// qualify, both the cache and searchFields keep their previous values.
			var searchColumns = new List<System.Data.DataColumn>();
			foreach (System.Data.DataColumn col in featureTable.Columns)
			{
				if ((col.DataType == typeof(string)) || (col.DataType == typeof(DateTime)) || col.DataType.IsNumber())
					searchColumns.Add(col);
			}
			if (searchColumns.Count > 0)
			{
				searchColumnsCache = searchColumns.ToArray();
				searchFields = string.Join("; ", searchColumns.Select(c => c.ColumnName));
			}
			// Multipatch layers take their base height from a numeric B_MIN column and their
			// extrusion height from a numeric H_MAX column. Other shape types look only for a
			// numeric Height column. A missing or non-numeric column leaves that expression unset.
			if (ShapeType == GeometryType.MultiPatch)
			{
				if (DataTableHelpers.TryFindColumn(featureTable.Columns, "B_MIN", out var heightColumn) && DataTableHelpers.IsNumericType(heightColumn.DataType))
					HeightExpression = $"[{heightColumn.ColumnName}]";
				if (DataTableHelpers.TryFindColumn(featureTable.Columns, "H_MAX", out var extColumn) && DataTableHelpers.IsNumericType(extColumn.DataType))
					ExtrusionHeightExpression = $"[{extColumn.ColumnName}]";
			}
			else if (DataTableHelpers.TryFindColumn(featureTable.Columns, "Height", out var heightColumn) && DataTableHelpers.IsNumericType(heightColumn.DataType))
			{
				HeightExpression = "[" + heightColumn.ColumnName + "]";
			}
			// wenn Spaltenname "xshift" und "yshift" gefunden wird, wird diese als Shift-Vektor benutzt.
			if (ShapeType == GeometryType.Point && DataTableHelpers.TryFindColumn(featureTable.Columns, "xshift", out var xcolumn) && DataTableHelpers.IsNumericType(xcolumn.DataType)
				&& DataTableHelpers.TryFindColumn(featureTable.Columns, "yshift", out var ycolumn) && DataTableHelpers.IsNumericType(ycolumn.DataType))
			{
				// Both columns must exist and be numeric, and the layer must be of point type; a
				// table with only xshift leaves both shift fields unset.
				ShiftVectorXField = "[" + xcolumn.ColumnName + "]";
				ShiftVectorYField = "[" + ycolumn.ColumnName + "]";
			}
			// Z-aware tables get Z values from the geometry; all others fall back to the defaults
			// mode.
			ZValueMode = ZAware ? ZValueModeEnum.ZAware : ZValueModeEnum.Defaults;
			InitPropBag();
			FinishInit();
		}
		catch
		{
			featureTableUsage?.Dispose();
			featureTableUsage = null;
			clearUsedColumnsCache();
			throw;
		}
	}

	/// <summary>
	/// Raised last in ProcessChanges, with flags that may have been widened there, for example by
	/// an added SelectionChanged.
	/// </summary>
	public event Action<FeatureLayerChanges> Changed;

	/// <summary>
	/// First collects decisions in the local flags, then acts in a fixed order: notify the
	/// drawable, dispose the shared feature view, clear the extent cache, rebuild sub-layers. It
	/// ends with at most one refresh, where a full redraw beats a selection redraw, which beats a
	/// 3D label render request.
	/// </summary>
	public void ProcessChanges(FeatureLayerChanges changes)
	{
		var isAllFeatures = false;
		var isWithLabel = false;
		var isWithFeature = false;
		var saveCache = false;
		var clearIfOnlyShared = false;
		var clearWorking = false;
		var clearIDCache = false;

		if (changes.HasFlag(FeatureLayerChangeFlags.FilterChanged))
		{
			isWithFeature = true;
			clearWorking = true;
			clearIfOnlyShared = true;
			isAllFeatures = true;
		}
		if (changes.HasFlag(FeatureLayerChangeFlags.FeatureRowDeleted))
		{
			// An active edit tool editing a feature of this table must redraw its sketch when that
			// feature is in the deleted list, or when the deleted rows are not known (null).
			if (Main.ActiveTool is BaseFeatureEditTool barTool)
			{
				var feature = barTool.EditFeature;
				if (feature != null && ReferenceEquals(feature.FeatureTable, FeatureTable))
				{
					if (changes.DeletedFeatures is null || changes.DeletedFeatures.Contains(feature))
						barTool.RefreshSketch();
				}
			}
			isWithFeature = true;
			// Deleted rows are taken out of the selection under the layer lock. If any row was
			// selected, SelectionChanged is added. If any row had geometry, a full redraw follows.
			// Deleting two attribute-only rows, one of them selected, gives a selection refresh
			// only, though the extent cache is still cleared.
			if (changes.DeletedFeatures is not null)
			{
				var delCount = false;
				var delGeom = false;
				lock (this)
				{
					foreach (var dr in changes.DeletedFeatures)
					{
						delCount |= selection.InternalList.Remove(dr);
						delGeom |= dr.Geometry is not null;
					}
				}
				if (delGeom)
					isAllFeatures = true;
				if (delCount)
					changes.ChangeFlags |= FeatureLayerChangeFlags.SelectionChanged;
			}
		}
		// A changed column set invalidates compiled expressions, the max-scale value when
		// additional scaling is on, and the used and search column caches. The search columns are
		// then rebuilt and the property bag is updated. A column helper change is only handled
		// when the column set itself did not change.
		if (changes.HasFlag(FeatureLayerChangeFlags.ColumnDefinitionChanged))
		{
			ExpressionManager.ClearCompiledExpressions();
			clearWorking = true;
			if (scalingMode != AdditionalScalingMode.Off)
				invalidateMaxScale();
			clearUsedColumnsCache();
			GetSearchColumns();
			updatePropertyBagAttributes();
			isAllFeatures = true;
		}
		else if (changes.HasFlag(FeatureLayerChangeFlags.ColumnHelperChanged) && changes.ChangedColumnHelper is not null)
		{
			// While labeling is in use, only the expressions that reference the changed helper are
			// reset; otherwise both label expressions are reset unconditionally.
			if (isLabelingUsed)
			{
				if (ContainsLabelingField(changes.ChangedColumnHelper))
				{
					labelExpression.ClearExpression();
					isAllFeatures = true;
				}
				if (ContainsLabel3DPriorityField(changes.ChangedColumnHelper))
				{
					label3DPriorityExpression.ClearExpression();
					isWithLabel = true;
				}
			}
			else
			{
				labelExpression.ClearExpression();
				label3DPriorityExpression.ClearExpression();
			}
			Main.ProjectWasChanged();
		}
		// Editing state affects which properties are shown and the editing overlay drawn in
		// AdjustLayerIcon.
		if (changes.HasAnyOf(FeatureLayerChangeFlags.EditingStarted | FeatureLayerChangeFlags.EditingStopped))
		{
			updatePropertyBagAttributes();
			UpdatePropertyVisibility();
			UpdateIcon();
		}
		// Only a definition query with an envelope depends on the destination reference, so only
		// then is the open query form reloaded and the shared feature view disposed.
		if (changes.HasFlag(FeatureLayerChangeFlags.DestSpatRefChanged))
		{
			isWithFeature = true;
			if (definitionQuery.Envelope is not null)
			{
				// Clipping-Polygon im Definition-Query muss neu erzeuget werden.
				refreshDefinitionQueryForm();
				clearIfOnlyShared = true;
			}
		}
		// A complete reload can leave selected rows that no longer exist; rows whose IsValid is
		// false are removed, class break limits are recomputed and everything is redrawn.
		if (changes.IsCompleteReload)
		{
			isWithFeature = true;
			if (selection.Count > 0)
			{
				var deleteSelected = selection.InternalList.Where(f => !f.IsValid()).ToList();
				if (deleteSelected.Count > 0)
				{
					foreach (var f in deleteSelected)
						selection.InternalList.Remove(f);
					changes.ChangeFlags |= FeatureLayerChangeFlags.SelectionChanged;
				}
			}
			classBreaks?.InvalidateMinMax();
			isAllFeatures = true;
		}
		else
		{
			// Structural changes redraw all features; a re-created row also clears the working
			// data passed to the drawable.
			if (changes.HasAnyOf(FeatureLayerChangeFlags.GeometryChanged | FeatureLayerChangeFlags.FeatureRowCreated
				| FeatureLayerChangeFlags.FeatureRowReCreated | FeatureLayerChangeFlags.FilteredEntriesChanged))
			{
				if (changes.HasFlag(FeatureLayerChangeFlags.FeatureRowReCreated))
					clearWorking = true;
				isWithFeature = true;
				isAllFeatures = true;
			}
			// Statistics are reset per changed column. The checks below go in priority order:
			// rendering fields, then 2D label fields, then 3D labels.
			if (changes.HasFlag(FeatureLayerChangeFlags.AttributeChanged) && (changes.ChangedAttributes is not null)
				&& (!changes.HasFlag(FeatureLayerChangeFlags.ColumnDefinitionChanged)))
			{
				foreach (var column in changes.ChangedAttributes)
					ExpressionManager.ClearStatisticsCache(column);
				// A rendering field drops the layer cache and ID cache. If auto update is on, the
				// renderer is not Normal and a rendered value was edited, it also clears working
				// data and rebuilds sub-layers through saveCache. A 2D label field clears the same
				// caches.
				if (ContainsRenderingField(changes.ChangedAttributes))
				{
					RemoveLayerCache();
					clearIDCache = true;
					if (Main.FeatureEditingSettings.AutoUpdateRenderer && RendererType != FeatureRendererType.Normal
						&& RenderedValueEdited(changes.ChangedFeatures))
					{
						clearWorking = true;
						saveCache = true;
					}
					isAllFeatures = true;
				}
				else if (Symbology.ShowLabel && ContainsLabelingField(changes.ChangedAttributes))
				{
					RemoveLayerCache();
					clearIDCache = true;
					isAllFeatures = true;
				}
				else if (drawable is not null && Symbology.ShowLabel3D)
				{
					// With only 3D labels shown, a label or priority field change needs no map
					// redraw, just a label update.
					if (ContainsLabelingField(changes.ChangedAttributes) || ContainsLabel3DPriorityField(changes.ChangedAttributes))
					{
						clearIDCache = true;
						isWithLabel = true;
					}
				}
			}
			// Rows made invalid while editing are dropped from the selection. They are collected
			// into an array before any removal, under the same lock used for deletions.
			if (changes.HasFlag(FeatureLayerChangeFlags.EditingStopped))
			{
				lock (this)
				{
					var deleteSelected = SelectedFeatures.Where(f => !f.IsValid()).ToArray();
					if (deleteSelected.Length > 0)
					{
						changes.ChangeFlags |= FeatureLayerChangeFlags.SelectionChanged;
						foreach (var f in deleteSelected)
							selection.InternalList.Remove(f);
					}
				}
				isWithFeature = true;
				classBreaks?.InvalidateMinMax();
				ExpressionManager.ClearStatisticsCache(null);
				isAllFeatures = true;
			}
		}
		if (drawable is not null)
		{
			// The drawable may report label work of its own, which is combined into the
			// render-request decision.
			isWithLabel |= drawable.FeatureLayer_Changed(changes, clearWorking, clearIDCache);
		}
		if (clearIfOnlyShared)
		{
			disposeFeatureViewInternal();
		}
		if (isWithFeature)
		{
			clearMapExtentCache();
		}
		if (saveCache) //--> Update nested classes if class structure has changed
		{
			ReCreateSubLayers();
		}
		// UsedDrawPhasesEx redraws every phase the layer draws in, while MapRefresh.Selection
		// redraws just the selection.
		if (isAllFeatures)
			RefreshMapsIfNeeded(UsedDrawPhasesEx);
		else if (changes.HasFlag(FeatureLayerChangeFlags.SelectionChanged))
			RefreshMapsIfNeeded(MapRefresh.Selection);
		else if (isWithLabel)
		{
			Main.View3dExtension?.Session?.Viewer?.RequestRender();
		}
		Changed?.Invoke(changes);
	}

	public event Action<FeatureLayer, System.ComponentModel.ListChangedEventArgs> FeatureViewChanged;

	/// <summary>
	/// Forwards only add, move, delete and reset events, and only while the view is filtered or its
	/// sort is being changed; item value changes are never forwarded.
	/// </summary>
	protected void featureView_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs args)
	{
		if ((IsCurrentlyFiltered || changingViewSort) && (args.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded ||
			args.ListChangedType == System.ComponentModel.ListChangedType.ItemMoved || args.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted
			|| args.ListChangedType == System.ComponentModel.ListChangedType.Reset))
		{
			FeatureViewChanged?.Invoke(this, args);
		}
	}

	/// <summary>
	/// The search columns are derived from the column set, so they are dropped with the other
	/// column caches and rebuilt by GetSearchColumns.
	/// </summary>
	protected override void clearUsedColumnsCache()
	{
		base.clearUsedColumnsCache();
		searchColumnsCache = null;
	}

	public void SetSelectedPredefinedAttributes(string predefinedAttributeKey)
	{
		// A null, empty or unknown key clears the selection to null instead of keeping a stale
		// key; either way the project is marked as changed.
		if (!string.IsNullOrEmpty(predefinedAttributeKey) && PredefinedAttributes.ContainsKey(predefinedAttributeKey))
			SelectedPredefinedAttributes = predefinedAttributeKey;
		else
			SelectedPredefinedAttributes = null;
		Main.ProjectWasChanged();
	}

	public void OnCreateJoinedFeatureLayer(object sender, EventArgs e)
	{
		var publisher = new LibViewer.Forms.JoinFeatureLayersForm(Main, this);
		QUARONEX.LibGo.WinForms.GuiHelpers.ShowOnTopOf(publisher, Main.Form);
	}

	protected override void OnAddingToTree()
	{
		// Reopens the table only if it was unloaded on an earlier removal, so the base sees a
		// loaded table.
		reloadFeatureTable();
		base.OnAddingToTree();
	}

	private void refreshDefinitionQueryForm()
	{
		// A form the user already closed is disposed, so its reference is dropped instead of being
		// reloaded.
		if (definitionQueryForm is not null && !definitionQueryForm.IsDisposed)
		{
			definitionQueryForm.LoadDefinitionQuery(definitionQuery);
		}
		else
		{
			definitionQueryForm = null;
		}
	}

	/// <summary>
	/// Stops GPS logging into this layer, clears the selection and caches, closes every attached
	/// form and drops the references. It then unloads the table, releases the edited-layer role and
	/// leaves the layer cache.
	/// </summary>
	public override void RemoveLayerInternal()
	{
		base.RemoveLayerInternal();
		if (Main.GpsDevice is not null && ReferenceEquals(Main.GpsDevice.GpsLogLayer, this))
			Main.GpsDevice.StopGpsLogging();
		ClearFeatureSelection();
		clearMapExtentCache();

		if (form_GeoReferencing is not null && !form_GeoReferencing.IsDisposed)
		{
			form_GeoReferencing.Close();
		}
		form_GeoReferencing = null;

		dockableAttributeTableForm?.Close();
		dockableAttributesForm?.Close();

		if (definitionQueryForm is not null && !definitionQueryForm.IsDisposed)
		{
			definitionQueryForm.Close();
		}
		definitionQueryForm = null;

		if (SelectByAttributeForm is not null && !SelectByAttributeForm.IsDisposed)
		{
			SelectByAttributeForm.Close();
		}
		SelectByAttributeForm = null;

		if (SelectByLocationForm is not null && !SelectByLocationForm.IsDisposed)
		{
			SelectByLocationForm.Close();
		}
		SelectByLocationForm = null;

		if (SelectByExpressionForm is not null && !SelectByExpressionForm.IsDisposed)
		{
			SelectByExpressionForm.Close();
		}
		SelectByExpressionForm = null;

		if (SelectDuplicateFeaturesForm is not null && !SelectDuplicateFeaturesForm.IsDisposed)
		{
			SelectDuplicateFeaturesForm.Close();
		}
		SelectDuplicateFeaturesForm = null;

		if (featureTable is not null)
		{
			unloadFeatureTable();
		}
		if (ReferenceEquals(Main.EditedFeatureLayer, this))
			Main.SetEditedFeatureLayer(null);
		Main.LayerCacheManager.RemoveUser(keyObject);
	}

	/// <summary>
	/// Detaches the expression creator and the event handlers first, so the table stops calling
	/// back into the layer. It then keeps the edit constraint, the undo setting and the column
	/// helpers as backups for reloadFeatureTable before the usage is disposed.
	/// </summary>
	private void unloadFeatureTable()
	{
		if (featureTable is not null)
		{
			featureTable.SetAutoValueExpressionCreator(null);
			ChangeHandler!.UnwireFeatureTableEvents();
			ExpressionManager.ClearCache(null);
			clearMapExtentCache();
			disposeFeatureViewInternal();
			selection.InternalList.Clear();
			if (FeatureEditConstraint is not null)
			{
				FeatureEditConstraint.ClearCache();
				featureEditBackup = FeatureEditConstraint;
			}
			useFeatureChangeUndoRedoBackup = UseFeatureChangeUndoRedo;
			// Helpers are written to a detached XML node, one ColumnHelper child per helper;
			// without helpers no backup node is written.
			if (FeatureTable.ColumnHelpers.Any())
			{
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				QUARONEX.LibGo.Xml.ExportImportSettings exportImportSettings = new QUARONEX.LibGo.Xml.ExportImportSettings(null);
				columnHelperBackup = QUARONEX.LibGo.Xml.XmlHelper.createNode(document, document, "ColumnHelpers");
				foreach (QUARONEX.LibGo.Data.Feature.ColumnHelpers.ColumnHelper helper in FeatureTable.ColumnHelpers)
				{
					var node = QUARONEX.LibGo.Xml.XmlHelper.createNode(document, columnHelperBackup, "ColumnHelper");
					helper.ExportToXml(exportImportSettings, node, false, false);
				}
			}
			featureTableUsage!.Dispose();
			featureTableUsage = null;
			clearUsedColumnsCache();
		}
	}

	/// <summary>
	/// Does nothing while a table is loaded. Map updates are suspended during the reopen, and a
	/// custom transformation supplies both transform directions; without one, both stay null.
	/// </summary>
	private void reloadFeatureTable()
	{
		if (featureTable is null)
		{
			using (Main.Suspension())
			{
				QUARONEX.LibGo.CoordinateSystems.ICoordTransform forwardTransform = null;
				QUARONEX.LibGo.CoordinateSystems.ICoordTransform backwardTransform = null;
				if (customTransformation is not null)
				{
					forwardTransform = customTransformation.CreateForwardTransform();
					backwardTransform = customTransformation.CreateBackwardTransform();
				}
				using (ProcessInfo.Create(out var procInfo, QUARONEX.LibGo.Data.ResLibGoDataStrings.Loading_Data___))
				{
					featureTableUsage = creationInfo.OpenExistingShared(
							processInfo: procInfo,
							featureTableCache: Main.OpenedFeatureTablesCache,
							defaultSrcSpatRef: Main.SpatialReference,
							forwardTransform: forwardTransform,
							backwardTransform: backwardTransform);
				}
				// Undo and redo is attached only if it was enabled when the table was unloaded.
				featureTable.UndoRedoManager = useFeatureChangeUndoRedoBackup ? Main.UndoRedoManager : null;
				loadSourcePredefinedAttributes();
				clearUsedColumnsCache();
				FeatureTable.SetAutoValueExpressionCreator(this);
				ChangeHandler!.WireFeatureTableEvents();
				ChangeHandler.RaiseCompleteReload();
				ReCreateSubLayers();
				FeatureEditConstraint = featureEditBackup;
				featureEditBackup = null;
				if (columnHelperBackup is not null)
				{
					var settings = new QUARONEX.LibGo.Xml.ExportImportSettings(null);
					var logger = new QUARONEX.LibGo.Xml.ImportErrorLogger();
					// Helpers are matched to columns by the stored ColumnName; columns that no
					// longer exist are skipped. An exception from one node is swallowed so the
					// remaining helpers still load.
					foreach (System.Xml.XmlNode node in columnHelperBackup.SelectNodes("ColumnHelper"))
					{
						try
						{
							string columnName = null;
							if (QUARONEX.LibGo.Xml.XmlHelper.importAttribute(settings, node, "ColumnName", ref columnName, logger))
							{
								if (FeatureTable.Columns[columnName] is System.Data.DataColumn column)
								{
									var helper = FeatureTable.GetOrCreateColumnHelper(column);
									helper.ImportFromXml(settings, node, logger);
								}
							}
						}
						catch { }
					}
				}
				columnHelperBackup = null;
				updatePropertyBagAttributes();
			}
		}
	}

	/// <summary>
	/// Merges by name: existing entries are replaced, new ones are appended and entries missing
	/// from the source are kept.
	/// </summary>
	private void loadSourcePredefinedAttributes()
	{
		foreach (var item in featureTable.SourcePredefinedAttributes)
		{
			if (PredefinedAttributes.ContainsKey(item.Name))
				PredefinedAttributes[item.Name] = item;
			else
				PredefinedAttributes.Add(item.Name, item);
		}
	}

	/// <summary>
	/// The converted-geometry overlay takes the top right slot before the Z-aware one; editing goes
	/// bottom right and filtering top left.
	/// </summary>
	protected override void AdjustLayerIcon(System.Drawing.Bitmap icon)
	{
		if (featureTable.GeometryWasConverted)
			icon.DrawOverlayIcon(ResLibViewerImages.overlay3D, OverlayIconPosition.TopRight, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);
		else if (ZAware)
			icon.DrawOverlayIcon(ResLibViewerImages.overlayZAware, OverlayIconPosition.TopRight, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);

		if (Editing)
			icon.DrawOverlayIcon(ResLibViewerImages.EditingStarted, OverlayIconPosition.BottomRight, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);
		if (IsCurrentlyFiltered)
			icon.DrawOverlayIcon(ResLibViewerImages.Filter_11x, OverlayIconPosition.TopLeft, QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling);
	}

	public override void OnNodeLabelDoubleClick(IMapControl mapControl)
	{
		// open AttributeTable by double click with Control pressed
		if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.IsControlPressed())
		{
			ShowAttributeTable();
		}
		else
			base.OnNodeLabelDoubleClick(mapControl);
	}

	public override bool CanDuplicateLayer => true;

	protected override void CreateExportContextMenuItems(Helpers.LargeIconContextMenuStrip menu, IMapControl mapControl)
	{
		// Export items appear only when the DataExport extension is enabled. Feature class export
		// also needs a geometry type other than None, while table export is always offered there.
		if (Main.AppConfig.IsExtensionEnabled("DataExport"))
		{
			menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
			if (ShapeType != GeometryType.None)
				menu.Items.Add(ResLibViewerStrings.Export_FeatureClass, ResLibViewerImages.layer_export, OnExportFeatureTable);
			menu.Items.Add(ResLibViewerStrings.Export_Table, ResLibViewerImages.table_export, OnExportTable);
		}
	}
}
