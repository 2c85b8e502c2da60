/*
 * Wraps a shared feature table as a map layer and exposes its rows through a lazily built
 * DataView. FeatureView combines temporary filter functions, a definition-query envelope and a
 * where clause into one view, then caches it in _featureView. The cache lasts until it is cleared,
 * as disposeFeatureViewInternal does. Sort state in SortColumns is turned into a DataView sort
 * string, which is applied to the cached view or, when no view exists yet, signalled through
 * FeatureViewChanged. Editing and read-only properties forward to the table and fall back to fixed
 * defaults while no table is attached.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml;
using FeatureTable = QUARONEX.LibGo.Data.Feature.FeatureTable;
namespace QUARONEX.LibViewer.Layer;

public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, DataColumn>, IFeatureRowList, ICollection, IEnumerable, IReadOnlyList<FeatureRow>, IEnumerable<FeatureRow>, IReadOnlyCollection<FeatureRow>, IWorkingUnitLayer, IExpressionCreator
{
	protected FeatureTableLoader creationInfo;

	/// <summary>
	/// The table is reached only through this shared usage, so featureTable is null whenever this
	/// field is null.
	/// </summary>
	protected SharedUsage<FeatureTable> featureTableUsage;

	protected BaseDockableFeatureAttributesForm dockableAttributesForm;

	private DockableFeatureAttributeTableForm dockableAttributeTableForm;

	private DefinitionQueryForm definitionQueryForm;

	private VectorGeoReferencingForm form_GeoReferencing;

	public SelectByAttributeForm SelectByAttributeForm;

	public SelectByLocationForm SelectByLocationForm;

	public SelectByExpressionForm SelectByExpressionForm;

	public SelectDuplicateFeaturesForm SelectDuplicateFeaturesForm;

	public const string HelpTopicExportProperties = "HelpTopicFeatureLayerExportProperties";

	public const string HelpTopicApplyPropertiesTo = "HelpTopicFeatureLayerApplyPropertiesTo";

	private XmlNode columnHelperBackup;

	private BaseFeatureEditConstraint featureEditBackup;

	private bool useFeatureChangeUndoRedoBackup;

	private EventHandler allowEditSessionChangedEvent;

	public event EventHandler AllowEditSessionChangedEvent
	{
		// A handler already in the invocation list is not added again, so subscribing the same
		// delegate twice still gives one call per change.
		add
		{
			EventHandler eventHandler = allowEditSessionChangedEvent;
			if (eventHandler == null || !eventHandler.GetInvocationList().Contains(value))
			{
				allowEditSessionChangedEvent += value;
			}
		}
		remove
		{
			allowEditSessionChangedEvent -= value;
		}
	}

	public override string DataSource => creationInfo.Connection;

	public override bool RemoveLayerCanBeUndone => !IsTempFeatureTable;

	public bool IsTempFeatureTable => creationInfo.IsTempFeatureTable;

	/// <summary>
	/// Temporary feature tables are never saved to the project, even when the base layer allows
	/// saving.
	/// </summary>
	public override bool SaveToProject
	{
		get
		{
			if (base.SaveToProject)
			{
				return !IsTempFeatureTable;
			}
			return false;
		}
	}

	public override bool CanDraw3D
	{
		get
		{
			// Only Point, Polyline, Polygon and MultiPolygon layers can draw in 3D; any other
			// geometry type gives false.
			return ShapeType switch
			{
				GeometryType.Point or GeometryType.Polyline or GeometryType.Polygon or GeometryType.MultiPolygon => true, 
				_ => false, 
			};
		}
	}

	public override bool UseSymbology3D
	{
		get
		{
			// 3D symbology needs both a drawable shape type and an open 3D viewer.
			if (CanDraw3D)
			{
				return Main.Is3dViewerOpen;
			}
			return false;
		}
	}

	protected readonly FeatureLayerChangeHandler ChangeHandler;

	private bool wasCheckedBeforeTimetime;

	private Func<FeatureRow, bool> timeLineFilterFunc;

	private object[] lockTableEntry;

	private double? minHeight;

	private double? maxHeight;

	private Extent? fullExtent;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> heightOffsetExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> heightExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> topMaterialRotationExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> extrusionHeightExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> extrusionWidthExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> scaleLineExpression;

	protected AdditionalScalingMode scalingMode;

	protected SizeUnit scaleToSizeUnit;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> sizeXExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> sizeYExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> sizeZExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> scaleXExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> scaleYExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> scaleZExpression;

	protected AdditionalRotationMode rotationMode;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> rotateXExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> rotateYExpression;

	public readonly ManagedExpression<FeatureRow, FeatureRow, DataColumn> rotateZExpression;

	private BaseFeatClassDrawable drawable;

	private bool checkView3DExtent;

	private bool isIn3DExtent;

	private Cached<Extent> view3DExtent;

	public override IEnumerable<SymbologyPart> GetClassBreakSymbologyParts()
	{
		// Class-break and unique-value parts show 2D and 3D labels only when LabelPerClass is set,
		// unlike GetSymbologyParts, which follows the symbology flags alone.
		return Symbology.GetSymbologyParts(symbPropType, LabelPerClass && Symbology.ShowLabel, UseSymbology3D, LabelPerClass && Symbology.ShowLabel3D, DrawPointsMode > DrawSymbolMode.Off, DrawLinesMode > DrawSymbolMode.Off, ZValueModeExtrusion > ExtrusionHeightMode.Off, ExtrusionWidthMode != 0);
	}

	public override IEnumerable<SymbologyPart> GetUniqueValueSymbologyParts()
	{
		return Symbology.GetSymbologyParts(symbPropType, LabelPerClass && Symbology.ShowLabel, UseSymbology3D, LabelPerClass && Symbology.ShowLabel3D, DrawPointsMode > DrawSymbolMode.Off, DrawLinesMode > DrawSymbolMode.Off, ZValueModeExtrusion > ExtrusionHeightMode.Off, ExtrusionWidthMode != 0);
	}

	public override IEnumerable<SymbologyPart> GetSymbologyParts()
	{
		return Symbology.GetSymbologyParts(symbPropType, Symbology.ShowLabel, UseSymbology3D, Symbology.ShowLabel3D, DrawPointsMode > DrawSymbolMode.Off, DrawLinesMode > DrawSymbolMode.Off, ZValueModeExtrusion > ExtrusionHeightMode.Off, ExtrusionWidthMode != 0);
	}

	protected FeatureTable featureTable => featureTableUsage?.Resource;

	private DataView _featureView { get; set; }

	/// <summary>
	/// Runs under lock(this) and detaches the ListChanged handler before dropping the view. The
	/// table's DefaultView belongs to the table, so only views built separately by FeatureView are
	/// disposed.
	/// </summary>
	protected void disposeFeatureViewInternal()
	{
		lock (this)
		{
			if (_featureView != null)
			{
				_featureView.ListChanged -= featureView_ListChanged;
				if (_featureView != featureTable.DefaultView)
				{
					_featureView.Dispose();
				}
				_featureView = null;
			}
		}
	}

	/// <summary>
	/// Returns false and changes nothing when an equal delegate is already registered; otherwise it
	/// adds the filter and raises the change notifications.
	/// </summary>
	public bool AddTemporaryFilterFunc(Func<FeatureRow, bool> filterFunc)
	{
		if (temporaryFilterFuncs.Contains(filterFunc))
		{
			return false;
		}
		temporaryFilterFuncs.Add(filterFunc);
		TemporaryFilterFuncChanged();
		return true;
	}

	public bool RemoveTemporaryFilterFunc(Func<FeatureRow, bool> filterFunc)
	{
		if (!temporaryFilterFuncs.Contains(filterFunc))
		{
			return false;
		}
		temporaryFilterFuncs.Remove(filterFunc);
		TemporaryFilterFuncChanged();
		return true;
	}

	public void TemporaryFilterFuncChanged()
	{
		// Raises the property-bag change and FilterChanged inside one viewer suspension, so both
		// notifications are grouped.
		using (MapViewerManagerSuspension mapViewerManagerSuspension = Main.Suspension())
		{
            propbag?.OnPropBagChanged();
			FilterChanged?.Invoke(this);
		}
	}

	public DataView FeatureView
	{
		get
		{
			if (_featureView == null)
			{
				// A filtered view is built only when a definition query is in use, or when a
				// temporary filter other than UniqueValueIsEnabled and ClassBreakIsEnabled exists,
				// or when the active renderer has a disabled symbol. In every other case the
				// table's DefaultView is used unfiltered.
				if (UsesDefinitionQuery || (temporaryFilterFuncs.Count > 0 && (temporaryFilterFuncs.Any((Func<FeatureRow, bool> p) => p != UniqueValueIsEnabled && p != ClassBreakIsEnabled) || (rendererType == FeatureRendererType.UniqueValue && uniqueValues?.Symbols.Any((KeyValuePair<string, SymbologyWithName> p) => !p.Value.Enabled) == true) || (rendererType == FeatureRendererType.ClassBreaks && classBreaks?.symbols.Any((ClassBreakSymbol p) => !p.Enabled) == true))))
				{
					string rowFilter = null;
					Func<FeatureRow, bool> filterFunc = null;
					// Each step wraps the previous predicate captured in its own prevFunc local,
					// so the closures chain rather than all seeing the final filterFunc. For
					// filters A then B the result is row => A(row) && B(row).
					foreach (Func<FeatureRow, bool> tempFilterFunc in temporaryFilterFuncs)
					{
						Func<FeatureRow, bool> prevFunc = filterFunc;
						if (prevFunc != null)
						{
							filterFunc = (FeatureRow row) => prevFunc(row) && tempFilterFunc(row);
						}
						else
						{
							filterFunc = tempFilterFunc;
						}
					}
					if (useDefinitionQuery && definitionQuery?.Envelope != null)
					{
						try
						{
							// The envelope is transformed into the map's spatial reference before
							// hit-testing, and rows without geometry never pass.
							Extent tmpFilterExtent = definitionQuery.Envelope.GetTransformed(Main.SpatialReference).Extent;
							Func<FeatureRow, bool> prevFunc = filterFunc;
							if (prevFunc != null)
							{
								filterFunc = (FeatureRow row) => prevFunc(row) && row.Geometry != null && row.Geometry.HitTest(tmpFilterExtent);
							}
							else
							{
								filterFunc = (FeatureRow row) => row.Geometry != null && row.Geometry.HitTest(tmpFilterExtent);
							}
						}
						catch (Exception ex)
						{
							GlobalLog.LogError(ex, "DefinitionQuery error");
							Main.ShowMessage("DefinitionQuery error: " + ex.Message, 2000);
							// If the envelope filter cannot be built, every row is rejected, so
							// the layer shows nothing rather than unfiltered data.
							filterFunc = (FeatureRow row) => false;
						}
					}
					if (useDefinitionQuery && !string.IsNullOrWhiteSpace(definitionQuery?.WhereClause))
					{
						if (definitionQuery.IsExpression)
						{
							GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> expression = GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(definitionQuery.WhereClause, this, true);
							Func<FeatureRow, bool> prevFunc = filterFunc;
							if (prevFunc != null)
							{
								// Only a true bool result keeps a row; null or non-bool values
								// count as false through GetValueOrDefault.
								filterFunc = (FeatureRow row) => prevFunc(row) && (expression.GetValue(row) as bool?).GetValueOrDefault();
							}
							else
							{
								filterFunc = (FeatureRow row) => (expression.GetValue(row) as bool?).GetValueOrDefault();
							}
						}
						else
						{
							// A non-expression where clause is kept as a DataView RowFilter string
							// instead of a predicate.
							rowFilter = definitionQuery.WhereClause;
						}
					}
					if (rowFilter != null)
					{
						Func<FeatureRow, bool> prevFunc;
						DataView rowFilterDataView = new DataView(featureTable);
						rowFilterDataView.RowFilter = rowFilter;
						// When a predicate also exists, the RowFilter view is used as a lookup: a
						// row passes if its primary key is found among the rows that match the
						// where clause.
						if (filterFunc != null)
						{
							prevFunc = filterFunc;
							try
							{
								bool hasPrimaryKeys = featureTable.PrimaryKey.Length != 0;
								if (hasPrimaryKeys)
								{
									if (featureTable.PrimaryKey.Length == 1)
									{
										// A single-column key uses GetSinglePrimaryKey, and
										// composite keys use the full key array; both rely on the
										// Sort set below.
										filterFunc = (FeatureRow row) => prevFunc(row) && rowFilterDataView.Find(featureTable.GetSinglePrimaryKey(row)) >= 0;
									}
									else
									{
										filterFunc = (FeatureRow row) => prevFunc(row) && rowFilterDataView.Find(featureTable.GetPrimaryKey(row)) >= 0;
									}
									// DataView.Find searches on the Sort columns, so Sort must
									// list the key columns before the Where predicate runs when
									// the view is built. For a key Id this gives "[Id]", and for
									// keys A and B it gives "[A],[B]".
									rowFilterDataView.Sort = string.Join(',', featureTable.PrimaryKey.Select((DataColumn col) => "[" + col.ColumnName + "]"));
									_featureView = featureTable.AsEnumerable().Where((DataRow row) => filterFunc((FeatureRow)row)).AsDataView();
									IsCurrentlyFiltered = true;
								}
								else
								{
									// A table without a primary key cannot use Find, so this goes
									// to the fallback below.
									throw new Exception("Cannot create rowFilterDataView because table has no primary keys defined");
								}
							}
							catch (Exception ex)
							{
								GlobalLog.LogWarning(ex, "Failed to create rowFilterDataView, using cached list instead.");
								// Fallback: rows matching the where clause are collected once
								// through GetFeatures into a UniqueList, and membership in it
								// replaces the key lookup.
								UniqueList<FeatureRow> feats = new UniqueList<FeatureRow>();
								foreach (FeatureRow feature in featureTable.GetFeatures(definitionQuery.WhereClause, null, DataViewRowState.CurrentRows))
								{
									feats.Add(feature);
								}
								filterFunc = (FeatureRow row) => prevFunc(row) && feats.Contains(row);
								_featureView = featureTable.AsEnumerable().Where((DataRow row) => filterFunc((FeatureRow)row)).AsDataView();
								IsCurrentlyFiltered = true;
							}
						}
						else
						{
							// With no predicate, the RowFilter view itself becomes the feature
							// view.
							_featureView = rowFilterDataView;
							IsCurrentlyFiltered = true;
						}
					}
					else if (filterFunc != null)
					{
						_featureView = featureTable.AsEnumerable().Where((DataRow row) => filterFunc((FeatureRow)row)).AsDataView();
						IsCurrentlyFiltered = true;
					}
					else
					{
						// Reached when nothing produced a filter, so the layer is marked as
						// unfiltered.
						_featureView = featureTable.DefaultView;
						IsCurrentlyFiltered = false;
					}
				}
				else
				{
					_featureView = featureTable.DefaultView;
					IsCurrentlyFiltered = false;
				}
				// Every new view gets the layer icon refreshed, the current sort string, and one
				// ListChanged subscription, which disposeFeatureViewInternal later removes.
				setLayerIcon();
				_featureView.Sort = GetSortString();
				_featureView.ListChanged += featureView_ListChanged;
			}
			return _featureView;
		}
	}

	public bool IsCurrentlyFiltered { get; private set; }

	public bool HasFilteredOutFeatures
	{
		get
		{
			// Only a built, filtered view is compared, by row count, with the table's DefaultView;
			// before a view exists this reports false.
			if (IsCurrentlyFiltered && _featureView != null)
			{
				return _featureView.Count != featureTable.DefaultView.Count;
			}
			return false;
		}
	}

	private bool changingViewSort;

	/// <summary>
	/// Each call cycles a column: absent becomes ascending (false), ascending becomes descending
	/// (true), and descending is removed. Calling it three times for "Name" gives ascending,
	/// descending, then unsorted. With add false, every other column is dropped first, before the
	/// sort is applied.
	/// </summary>
	public void ChangeSort(string column, bool add)
	{
		if (SortColumns.ContainsKey(column))
		{
			if (SortColumns[column])
			{
				SortColumns.Remove(column);
			}
			else
			{
				SortColumns[column] = true;
			}
		}
		else
		{
			SortColumns.Add(column, value: false);
		}
		if (!add)
		{
			foreach (string item in SortColumns.Keys.Where((string t) => t != column).ToArray())
			{
				SortColumns.Remove(item);
			}
		}
		ApplySort();
	}

	/// <summary>
	/// Replaces the whole sort list. Each tuple is a column name and a descending flag, and null
	/// clears sorting.
	/// </summary>
	public void SetSorting(params (string, bool)[] sorting)
	{
		SortColumns.Clear();
		if (sorting != null)
		{
			for (int i = 0; i < sorting.Length; i++)
			{
				var (text, value) = sorting[i];
				SortColumns.Add(text, value);
			}
		}
		ApplySort();
	}

	public void ApplySort()
	{
		if (_featureView != null)
		{
			// The flag is true only while Sort is assigned, and the finally block resets it even
			// if the assignment throws.
			changingViewSort = true;
			try
			{
				_featureView.Sort = GetSortString();
			}
			finally
			{
				changingViewSort = false;
			}
		}
		else
		{
			// With no view built yet there is nothing to re-sort, so listeners get a Reset event
			// instead. The new order applies when FeatureView is next built.
			this.FeatureViewChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, 0));
		}
	}

	public string GetSortString()
	{
		string text = "";
		// Sort columns that no longer exist in the table are removed from SortColumns itself, not
		// just skipped.
		string[] missingColumns = SortColumns.Keys.Where((string t) => !featureTable.Columns.Contains(t)).ToArray();
		foreach (string key in missingColumns)
		{
			SortColumns.Remove(key);
		}
		foreach (string sortColumn in SortColumns.Keys)
		{
			bool descending = SortColumns[sortColumn];
			text = text + "[" + sortColumn + "] ";
			// For {A: false, B: true} the text grows to "[A] , [B]  DESC, ", and the trailing two
			// characters are trimmed to give "[A] , [B]  DESC". An empty SortColumns gives "".
			text = ((!descending) ? (text + ", ") : (text + " DESC, "));
		}
		if (text.Length > 2)
		{
			text = text.Substring(0, text.Length - 2);
		}
		return text;
	}

	public Selection<FeatureRow> SelectedFeatures => selection;

	protected CustomTransformation customTransformation;

	public SharedUsageOffer<FeatureTable> GetSharedUsageOffer()
	{
		return featureTableUsage.OfferShare();
	}

	private Cached<DataColumn[]> searchColumnsCache;

	private string searchFields;

	private DateTime abw;

	public FeatureTable FeatureTable => featureTable;

	/// <summary>
	/// Counts rows after filtering and builds FeatureView on first use.
	/// </summary>
	public int FeatureCount => FeatureView.Count;

	int IReadOnlyCollection<FeatureRow>.Count => FeatureView.Count;

	public virtual bool AllowAttributeTableEditing => true;

	protected IFeatureAttributesForm attributesForm => dockableAttributesForm?.FeatureAttributes;

	private FeatureAttributeTableForm attributeTableForm => dockableAttributeTableForm?.UserControl;

	public string SelectedPredefinedAttributes { get; private set; }

	public void SetPredefinedAttribute(PredefinedFeatureAttributes predefinedFeatureAttributes)
	{
		// Adds the entry or replaces the one with the same name, then marks the project as
		// changed.
		if (PredefinedAttributes.ContainsKey(predefinedFeatureAttributes.Name))
		{
			PredefinedAttributes[predefinedFeatureAttributes.Name] = predefinedFeatureAttributes;
		}
		else
		{
			PredefinedAttributes.Add(predefinedFeatureAttributes.Name, predefinedFeatureAttributes);
		}
		Main.ProjectWasChanged();
	}

	public bool Editing
	{
		get
		{
			// While no table is attached, the layer reports not editing, not create-only, the
			// default timestamp and read-only.
			if (featureTable != null)
			{
				return featureTable.Editing;
			}
			return false;
		}
	}

	public bool OnlyEditableAfterCreate
	{
		get
		{
			if (featureTable != null)
			{
				return featureTable.OnlyEditableAfterCreate;
			}
			return false;
		}
	}

	public DateTime LastEditingStartTimestamp
	{
		get
		{
			if (featureTable != null)
			{
				return featureTable.LastEditingStartTimestamp;
			}
			return default(DateTime);
		}
	}

	public bool IsReadOnly
	{
		get
		{
			if (featureTable != null)
			{
				return featureTable.IsReadOnly;
			}
			return true;
		}
	}

	public bool AllowManualEditing(int columnIdx)
	{
		// A column is manually editable only if the table allows it and its helper is not always
		// hidden, not always read-only, and has no auto-value expression.
		if (!featureTable.AllowManualEditing(columnIdx))
		{
			return false;
		}
		ColumnHelper columnHelper = featureTable.GetColumnHelper(featureTable.Columns[columnIdx]);
		if (columnHelper?.HiddenColumnHelper?.AlwaysHidden == true || columnHelper?.ReadonlyColumnHelper?.AlwaysReadonly == true || !string.IsNullOrEmpty(columnHelper?.AutoValueExpression))
		{
			return false;
		}
		return true;
	}

	public string IsReadOnlyReason
	{
		get
		{
			if (featureTable == null)
			{
				return "FeatureTable not set.";
			}
			return featureTable.IsReadOnlyReason;
		}
	}

	[PropGrid]
	[Category("Editing")]
	[Browsable(false)]
	public bool AllowEditSession
	{
		get
		{
			return allowEditSession;
		}
		set
		{
			// The event fires only on a real change, so setting the same value twice raises
			// nothing.
			if (value != allowEditSession)
			{
				allowEditSession = value;
				allowEditSessionChangedEvent?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	[PropGrid]
	[Category("Editing")]
	[Browsable(false)]
	public bool AllowCreateAndDeleteFeatures
	{
		get
		{
			return featureTable.AllowCreateAndDeleteFeatures;
		}
		set
		{
			featureTable.AllowCreateAndDeleteFeatures = value;
		}
	}

	public virtual bool IsEditSessionPossible
	{
		get
		{
			// An edit session needs both permission and a table that is not read-only; no table
			// counts as read-only.
			if (AllowEditSession)
			{
				return !IsReadOnly;
			}
			return false;
		}
	}

	public bool UseFeatureChangeUndoRedo
	{
		get
		{
			// Undo/redo is on exactly when the table has an UndoRedoManager. Setting true attaches
			// the application-wide manager, and setting false detaches it.
			if (featureTable != null)
			{
				return FeatureTable.UndoRedoManager != null;
			}
			return false;
		}
		set
		{
			FeatureTable.UndoRedoManager = (value ? Main.UndoRedoManager : null);
		}
	}

    /// <summary>
    /// Needs both the use flag and a query with content.
    /// </summary>
    public bool UsesDefinitionQuery => useDefinitionQuery && HasDefinitionQuery;

	public bool HasDefinitionQuery
	{
		get
		{
			// An envelope alone counts as a query; without one, the where clause must contain more
			// than whitespace.
			if (definitionQuery != null)
			{
				if (definitionQuery.Envelope == null)
				{
					return !string.IsNullOrWhiteSpace(definitionQuery.WhereClause);
				}
				return true;
			}
			return false;
		}
	}
}
