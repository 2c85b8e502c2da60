/*
 * Builds a map legend inside a rectangular envelope: each source layer gets a name row, followed
 * by one row per enabled class, unique value or colour-ramp step, and rows fill columns top to
 * bottom. The legend can be drawn directly in pixels on every foreground pass, or turned once into
 * a group of editable graphics elements in map units. getRowCount fixes rows per column, and
 * DrawFgGraphics and OnConvertToGraphics then walk the same list in the same order with the same
 * row and column advance, so the three must count entries alike. The list is set by the
 * constructor, the context-menu handlers or XML import by layer name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer;

public sealed class LegendLayer : GraphicsElementLayer
{
	/// <summary>
	/// Graphics layer types the legend accepts. IsSupported compares with GetType, so only these
	/// exact types match and subclasses of them are not accepted.
	/// </summary>
	private static Type[] supportedGraphicsLayerTypes = new Type[12]
	{
		typeof(AoiLayer),
		typeof(EllipseLayer),
		typeof(FlightLineLayer),
		typeof(MultimediaLayer),
		typeof(PointLayer),
		typeof(PolygonLayer),
		typeof(PolylineLayer),
		typeof(RectangleLayer),
		typeof(ReferencePointLayer),
		typeof(RouteLayer),
		typeof(SightLineLayer),
		typeof(ViewPointLayer)
	};

	/// <summary>
	/// Source layers in legend order. The context-menu handlers replace the whole list.
	/// ExportLayerToXml checks it for null, but getRowCount and both layout loops enumerate it
	/// directly.
	/// </summary>
	private List<BaseLayer> layers;

	public override decimal SortIndex => 4.5m;

	/// <summary>
	/// Null when Geometry is not a DEnvelope. Every accessor below then falls back to returning 0
	/// or ignoring the value.
	/// </summary>
	private DEnvelope Envelope => base.Geometry as DEnvelope;

	[PropGrid]
	[System.ComponentModel.Category("Geometry")]
	[NotImportable]
	[NotExportable]
	public double XMin
	{
		// Returns 0.0 when there is no envelope, so the property grid still shows a value.
		get
		{
			if (Envelope != null)
			{
				return Envelope.XMin;
			}
			return 0.0;
		}
		// Has no effect without an envelope. A value at or above XMax throws. Otherwise a new
		// envelope is built and assigned to Geometry: with 0..10, setting 3 gives 3..10 and
		// setting 10 throws.
		set
		{
			if (Envelope != null)
			{
				if (value >= Envelope.XMax)
				{
					throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
				}
				DEnvelopeBuilder dEnvelopeBuilder = Envelope.CreateEnvelopeBuilder();
				dEnvelopeBuilder.Extent.Min.X = value;
				base.Geometry = dEnvelopeBuilder.BuildEnvelope();
			}
		}
	}

	[PropGrid]
	[System.ComponentModel.Category("Geometry")]
	[NotImportable]
	[NotExportable]
	public double YMin
	{
		// Returns 0.0 when Geometry is not an envelope.
		get
		{
			if (Envelope != null)
			{
				return Envelope.YMin;
			}
			return 0.0;
		}
		// Rejects any value at or above YMax. Otherwise it rebuilds the envelope through a builder
		// and assigns it to Geometry instead of changing the current one.
		set
		{
			if (Envelope != null)
			{
				if (value >= Envelope.YMax)
				{
					throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
				}
				DEnvelopeBuilder dEnvelopeBuilder = Envelope.CreateEnvelopeBuilder();
				dEnvelopeBuilder.Extent.Min.Y = value;
				base.Geometry = dEnvelopeBuilder.BuildEnvelope();
			}
		}
	}

	[PropGrid]
	[System.ComponentModel.Category("Geometry")]
	[NotImportable]
	[NotExportable]
	public double XMax
	{
		// Returns 0.0 when Geometry is not an envelope.
		get
		{
			if (Envelope != null)
			{
				return Envelope.XMax;
			}
			return 0.0;
		}
		// The mirror of the XMin check: a value at or below XMin throws, using the same message as
		// the min setters.
		set
		{
			if (Envelope != null)
			{
				if (value <= Envelope.XMin)
				{
					throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
				}
				DEnvelopeBuilder dEnvelopeBuilder = Envelope.CreateEnvelopeBuilder();
				dEnvelopeBuilder.Extent.Max.X = value;
				base.Geometry = dEnvelopeBuilder.BuildEnvelope();
			}
		}
	}

	[PropGrid]
	[System.ComponentModel.Category("Geometry")]
	[NotImportable]
	[NotExportable]
	public double YMax
	{
		get
		{
			if (Envelope != null)
			{
				return Envelope.YMax;
			}
			return 0.0;
		}
		// Rejects any value at or below YMin, then replaces Geometry with a rebuilt envelope.
		// Nothing happens when there is no envelope.
		set
		{
			if (Envelope != null)
			{
				if (value <= Envelope.YMin)
				{
					throw new Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
				}
				DEnvelopeBuilder dEnvelopeBuilder = Envelope.CreateEnvelopeBuilder();
				dEnvelopeBuilder.Extent.Max.Y = value;
				base.Geometry = dEnvelopeBuilder.BuildEnvelope();
			}
		}
	}

	/// <summary>
	/// When true, both layout loops skip a layer unless it is fully checked in at least one
	/// non-overview map control. getRowCount still counts skipped layers.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public bool OnlyVisibleLayers { get; set; }

	/// <summary>
	/// Makes polygon symbologies appear as rectangles in the preview and in converted graphics,
	/// instead of the irregular polygon shape.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public bool DrawPolygonsAsRectangles { get; set; }

	/// <summary>
	/// Side of each square symbol swatch. Both paths scale it by page width (and by cell size when
	/// drawing) before use.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public int SymbolSize { get; set; } = 12;


	/// <summary>
	/// Vertical spacing between rows. It is also the horizontal gap from a column's left edge to
	/// its labels, and the pixel size of the sight-line icon in converted graphics.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public int RowHeight { get; set; } = 16;


	/// <summary>
	/// Divisor for both rows per column and column width. When it is zero, the integer column width
	/// in DrawFgGraphics throws, and the catch there reports the error as a message.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public int ColumnCount { get; set; } = 1;


	/// <summary>
	/// Number of colour swatches shown for a Direct raster with Dataset stretch statistics.
	/// getRowCount adds the same number so the row count matches.
	/// </summary>
	[PropGrid]
	[System.ComponentModel.Category("LegendLayout")]
	public int ColorRampStepCount { get; set; } = 5;


	/// <summary>
	/// Keeps the caller's list reference as it is, with no copy. The new Symbology created here is
	/// the text style that every legend label is derived from.
	/// </summary>
	public LegendLayer(MapViewerManager main, string name, DEnvelope envelope, List<BaseLayer> layers)
		: base(main, name, envelope, false)
	{
		this.layers = layers;
		symbology = new Symbology();
		UpdateLayerIcon();
	}

	/// <summary>
	/// A null state provider counts as checked. An unchecked legend, or one without an envelope,
	/// contributes an empty extent.
	/// </summary>
	public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
	{
		if (nodeStates == null || nodeStates.IsChecked(this))
		{
			if (Envelope != null)
			{
				return Envelope.Extent;
			}
			return Extent.Empty;
		}
		return Extent.Empty;
	}

	public override void OnSpatRefChanged()
	{
	}

	/// <summary>
	/// Adds two groups to the layer's context menu: three ways to replace the layer list, then
	/// conversion to plain graphics.
	/// </summary>
	protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
	{
		contextmenustrip.Items.Add(new ToolStripSeparator());
		contextmenustrip.Items.Add(ResLibViewerStrings.Reselect_Layers, null, ReSelectLayers);
		contextmenustrip.Items.Add(ResLibViewerStrings.Reload_All_Layers, null, ReloadAllLayers);
		contextmenustrip.Items.Add(ResLibViewerStrings.Reload_From_Group, null, ReloadFromGroup);
		contextmenustrip.Items.Add(new ToolStripSeparator());
		contextmenustrip.Items.Add(ResLibViewerStrings.Convert_to_Graphics, null, OnConvertToGraphics);
	}

	/// <summary>
	/// The dialog offers only group layers. The chosen group's node and all its sub-nodes, filtered
	/// by IsSupported, replace the list in tree order, so the group node itself stays only if
	/// IsSupported accepts it. A cancelled dialog leaves the list unchanged.
	/// </summary>
	private void ReloadFromGroup(object sender, EventArgs e)
	{
		RootWrappedObjectNode wrappedLayersRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(base.Main.ParentManager.RootLayer, new PredicateLayerClassifier((INode l) => l is GroupLayer || l is GraphicsGroupLayer));
		SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedLayersRoot, null);
		if (selectFromTreeForm.ShowDialogEx() == DialogResult.OK)
		{
			layers = (from l in (selectFromTreeForm.SelectedObject as BaseLayer).NodeAndSubNodesRecursive
				where IsSupported(l)
				select l).ToList();
			base.Main.RefreshMaps(base.UsedDrawPhases);
		}
	}

	/// <summary>
	/// Raster and feature layers are accepted by "is", so their subclasses count too. Any other
	/// layer needs its exact type in supportedGraphicsLayerTypes.
	/// </summary>
	private static bool IsSupported(BaseLayer layer)
	{
		if (!(layer is RasterLayer) && !(layer is FeatureLayer))
		{
			return supportedGraphicsLayerTypes.Contains(layer.GetType());
		}
		return true;
	}

	/// <summary>
	/// Multi-selection dialog that needs at least one layer. If a chosen raster uses Direct
	/// rendering with AreaOfView stretch, a warning is shown but the list is still returned with
	/// it. Such a raster gets only a name row, because the ramp is built only for Dataset stretch.
	/// Returns null when the dialog is cancelled.
	/// </summary>
	public static List<BaseLayer> SelectLayers(MapViewerManager parentManager)
	{
		RootWrappedObjectNode wrappedLayersRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(parentManager.RootLayer, new PredicateLayerClassifier((INode l) => IsSupported((BaseLayer)l)));
		SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedLayersRoot, SelectFromTreeMode.MultipleInclLayers, 1, int.MaxValue);
		if (selectFromTreeForm.ShowDialogEx() == DialogResult.OK)
		{
			List<BaseLayer> list = selectFromTreeForm.SelectedObjects.Cast<BaseLayer>().ToList();
			if (list.Any((BaseLayer l) => l is RasterLayer rasterLayer && rasterLayer.RendererType == RendererType.Direct && rasterLayer.StretchStatsType == StretchStatsType.AreaOfView))
			{
				MessageBoxEx.Show(ResLayerProperties.StretchType_DisplayName + " = " + LocalizedEnums.Default.GetText(StretchStatsType.AreaOfView) + ": " + ResLibViewerStrings.Not_supported_, ResLibViewerStrings.Not_supported_, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
			}
			return list;
		}
		return null;
	}

	/// <summary>
	/// Replaces the list with every supported layer of the parent manager, in that manager's order,
	/// and redraws without asking.
	/// </summary>
	private void ReloadAllLayers(object sender, EventArgs e)
	{
		layers = (from l in base.Main.ParentManager.AllLayers
			where IsSupported(l)
			select l).ToList();
		base.Main.RefreshMaps(base.UsedDrawPhases);
	}

	/// <summary>
	/// A null result means the dialog was cancelled, so the current list and the maps are left
	/// untouched.
	/// </summary>
	private void ReSelectLayers(object sender, EventArgs e)
	{
		List<BaseLayer> list = SelectLayers(base.Main.ParentManager);
		if (list != null)
		{
			layers = list;
			base.Main.RefreshMaps(base.UsedDrawPhases);
		}
	}

	/// <summary>
	/// Counts legend entries as a double so the division by ColumnCount can round up. Each layer
	/// adds 1 for its name row, plus its enabled unique-value or class-break symbols, class or
	/// unique colours, or ramp steps. Example: layers A (4 enabled unique values), B and C give 5 +
	/// 1 + 1 = 7; with 2 columns, ceil(3.5) = 4 rows per column.
	/// </summary>
	private int getRowCount()
	{
		double entryCount = 0.0;
		foreach (BaseLayer layer in layers)
		{
			entryCount += 1.0;
			// A feature layer with a simple renderer adds nothing beyond its name row, which
			// matches the single combined symbol-and-name row drawn for it.
			if (layer is FeatureLayer featureLayer)
			{
				if (featureLayer.RendererType == FeatureRendererType.UniqueValue)
				{
					entryCount += featureLayer.UniqueValueSymbols.Symbols.Count((KeyValuePair<string, SymbologyWithName> p) => p.Value.Enabled);
				}
				else if (featureLayer.RendererType == FeatureRendererType.ClassBreaks)
				{
					entryCount += featureLayer.ClassBreakSymbols.symbols.Count((ClassBreakSymbol p) => p.Enabled);
				}
			}
			else
			{
				// Layers that are neither feature nor raster still count one row each, whether or
				// not a layout loop draws them.
				if (!(layer is RasterLayer rasterLayer))
				{
					continue;
				}
				if (rasterLayer.RendererType == RendererType.Classified || rasterLayer.RendererType == RendererType.ContourLevels || rasterLayer.RendererType == RendererType.SlopeLevels)
				{
					// ContourLevels and SlopeLevels take their class breaks from the shared Main
					// settings, and Classified uses the raster's own. The same choice appears in
					// both layout loops, so the counts agree.
					ClassBreakColors classBreakColors = ((rasterLayer.RendererType == RendererType.ContourLevels) ? layer.Main.ContourClassBreakColors : ((rasterLayer.RendererType != RendererType.SlopeLevels) ? rasterLayer.ClassBreakColors : layer.Main.SlopeClassBreakColors));
					entryCount += classBreakColors.ClassCount;
				}
				else if (rasterLayer.RendererType == RendererType.UniqueValue)
				{
					UniqueValueColors uniqueValueColors = rasterLayer.UniqueValueColors;
					entryCount += uniqueValueColors.ColorCount;
				}
				else if (rasterLayer.RendererType == RendererType.Direct && rasterLayer.StretchStatsType == StretchStatsType.Dataset)
				{
					// Only Direct rendering with Dataset statistics gets a ramp. Other Direct
					// stretch types add no rows here, matching the layout loops.
					entryCount += ColorRampStepCount;
				}
			}
		}
		return (int)Math.Ceiling(entryCount / ColumnCount);
	}

	/// <summary>
	/// Replaces the legend with a GraphicsGroupLayer that holds one symbol element and one
	/// TextLayer per row, laid out like DrawFgGraphics but in map units with Y decreasing downward.
	/// The whole change is one undo operation. The finally block closes it even if building the
	/// group throws.
	/// </summary>
	private void OnConvertToGraphics(object sender, EventArgs args)
	{
		if (Envelope == null)
		{
			return;
		}
		base.Main.UndoRedoManager.StartOperation();
		try
		{
			// Map-unit sizes are the point values divided by page width and then by 72. Example:
			// RowHeight 16 on a page width of 0.5 gives 16 / 0.5 / 72 ≈ 0.444. DrawFgGraphics also
			// divides by cell size to get pixels.
			double rowHeight = RowHeight / (double)((LayoutLayer)base.Main.RootLayer).PageWidth / 72.0;
			double symbolSize = SymbolSize / (double)((LayoutLayer)base.Main.RootLayer).PageWidth / 72.0;
			// Layout origin. Column x starts at upperLeft.X + column * columnWidth, and row tops
			// step down from upperLeft.Y by rowHeight.
			DVector2 upperLeft = base.Geometry.Extent.UpperLeft;
			// The legend width is split evenly into ColumnCount columns, and columnWidth is the width of
			// one column.
			double columnWidth = (base.Geometry.Extent.Max.X - upperLeft.X) / ColumnCount;
			GraphicsGroupLayer graphicsGroupLayer = new GraphicsGroupLayer(base.Main, Name);
			int column = 0;
			int row = 0;
			int rowCount = getRowCount();
			// Null means no visibility filter. Otherwise it holds the node states of every
			// non-overview map control.
			List<LayerNodeStates> fullyCheckedStates = null;
			if (OnlyVisibleLayers)
			{
				fullyCheckedStates = (from l in base.Main.AllLayers.OfType<MapControlLayer>()
					where l.MapControl?.IsOverview == false
					select l.MapControl.LayerNodeStates).ToList();
			}
			foreach (BaseLayer layer in layers)
			{
				// If there are no non-overview map controls, Any over the empty list is false and
				// every layer is skipped.
				if (fullyCheckedStates != null && !fullyCheckedStates.Any((LayerNodeStates c) => c.IsFullyChecked(layer)))
				{
					continue;
				}
				if (layer is FeatureLayer featureLayer)
				{
					if (featureLayer.RendererType == FeatureRendererType.UniqueValue)
					{
						// Each label gets its own copy of the legend's text symbology,
						// right-aligned, so the created TextLayers do not share one Symbology
						// object with the legend or with each other.
						Symbology symbology = this.symbology.CreateCopy();
						LabelingSettings labelingSettings = LabelingSettings.Create(symbology.Labeling);
						labelingSettings.Alignment = ContentAlignment.MiddleRight;
						symbology.Labeling = labelingSettings.GetLabeling();
						// Insert at index 0 prepends, so later rows come first in SubNodes. The
						// label anchor sits rowHeight to the right of the column start and half a
						// symbol below the row top.
						graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name + "_Label", new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology));
						row++;
						// When a column fills up, the layout moves to the top of the next column.
						// rowCount comes from getRowCount, so the last column may be shorter.
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
						UniqueValueSymbols uniqueValueSymbols = featureLayer.UniqueValueSymbols;
						foreach (string item in uniqueValueSymbols.EnumerateSortedKeys())
						{
							SymbologyWithName symbologyWithName = uniqueValueSymbols[item];
							if (symbologyWithName.Enabled)
							{
								// The swatch square spans symbolSize from the row top downward,
								// starting at the column's left edge.
								Extent rect = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
								graphicsGroupLayer.SubNodes.Insert(0, GetGraphicsLayer(symbologyWithName.Symbology, uniqueValueSymbols.SymbologyType, rect, item + "_Symbol", DrawPolygonsAsRectangles));
								symbology = this.symbology.CreateCopy();
								labelingSettings = LabelingSettings.Create(symbology.Labeling);
								labelingSettings.Alignment = ContentAlignment.MiddleRight;
								symbology.Labeling = labelingSettings.GetLabeling();
								// A unique value without a display name is labelled with its key.
								graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, string.IsNullOrEmpty(symbologyWithName.Name) ? item : symbologyWithName.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology));
								row++;
								if (row == rowCount)
								{
									column++;
									row = 0;
								}
							}
						}
						continue;
					}
					if (featureLayer.RendererType == FeatureRendererType.ClassBreaks)
					{
						Symbology symbology2 = this.symbology.CreateCopy();
						LabelingSettings labelingSettings2 = LabelingSettings.Create(symbology2.Labeling);
						labelingSettings2.Alignment = ContentAlignment.MiddleRight;
						symbology2.Labeling = labelingSettings2.GetLabeling();
						graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name + "_Label", new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology2));
						row++;
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
						ClassBreakSymbols classBreakSymbols = featureLayer.ClassBreakSymbols;
						for (int i = 0; i < classBreakSymbols.symbols.Length; i++)
						{
							ClassBreakSymbol classBreakSymbol = classBreakSymbols.symbols[i];
							if (classBreakSymbol.Enabled)
							{
								Extent rect2 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
								// Class-break symbols are named after their ClassBreak value, and
								// their labels come from GetClassLabel with the same index.
								graphicsGroupLayer.SubNodes.Insert(0, GetGraphicsLayer(classBreakSymbol.Symbology, classBreakSymbols.SymbologyType, rect2, classBreakSymbol.ClassBreak.ToString() + "_Symbol", DrawPolygonsAsRectangles));
								symbology2 = this.symbology.CreateCopy();
								labelingSettings2 = LabelingSettings.Create(symbology2.Labeling);
								labelingSettings2.Alignment = ContentAlignment.MiddleRight;
								symbology2.Labeling = labelingSettings2.GetLabeling();
								graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, classBreakSymbols.GetClassLabel(i), new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology2));
								row++;
								if (row == rowCount)
								{
									column++;
									row = 0;
								}
							}
						}
						continue;
					}
					// Simple renderer: a single row that pairs the layer's own symbology with its
					// name. No separate title row is added.
					Extent rect3 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
					graphicsGroupLayer.SubNodes.Insert(0, GetGraphicsLayer(featureLayer.Symbology, featureLayer.symbPropType, rect3, layer.Name + "_Symbol", DrawPolygonsAsRectangles));
					Symbology symbology3 = this.symbology.CreateCopy();
					LabelingSettings labelingSettings3 = LabelingSettings.Create(symbology3.Labeling);
					labelingSettings3.Alignment = ContentAlignment.MiddleRight;
					symbology3.Labeling = labelingSettings3.GetLabeling();
					graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology3));
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
				else if (layer is RasterLayer rasterLayer)
				{
					// Every raster first gets a title row, then zero or more colour rows depending
					// on its renderer.
					Symbology symbology4 = this.symbology.CreateCopy();
					LabelingSettings labelingSettings4 = LabelingSettings.Create(symbology4.Labeling);
					labelingSettings4.Alignment = ContentAlignment.MiddleRight;
					symbology4.Labeling = labelingSettings4.GetLabeling();
					graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name + "_Label", new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology4));
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
					if (rasterLayer.RendererType == RendererType.Classified || rasterLayer.RendererType == RendererType.ContourLevels || rasterLayer.RendererType == RendererType.SlopeLevels)
					{
						ClassBreakColors classBreakColors = ((rasterLayer.RendererType == RendererType.ContourLevels) ? layer.Main.ContourClassBreakColors : ((rasterLayer.RendererType != RendererType.SlopeLevels) ? rasterLayer.ClassBreakColors : layer.Main.SlopeClassBreakColors));
						List<ClassBreakColor> classBreaks = classBreakColors.GetClassBreaks();
						for (int j = 0; j < classBreaks.Count; j++)
						{
							ClassBreakColor classBreakColor = classBreaks[j];
							Extent rectangle = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
							// Class swatches are rectangles with the default polygon symbology in
							// the class colour, and their labels are hidden so only the TextLayer
							// shows the text.
							RectangleLayer rectangleLayer = new RectangleLayer(base.Main, classBreakColor.ClassBreak.ToString() + "_Symbol", new DEnvelope(rectangle, null), Symbology.GetDefaultPolygonSymbology(null, classBreakColor.Color.ToColor()));
							rectangleLayer.Symbology.ShowLabel = false;
							graphicsGroupLayer.SubNodes.Insert(0, rectangleLayer);
							symbology4 = this.symbology.CreateCopy();
							labelingSettings4 = LabelingSettings.Create(symbology4.Labeling);
							labelingSettings4.Alignment = ContentAlignment.MiddleRight;
							symbology4.Labeling = labelingSettings4.GetLabeling();
							graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, classBreakColors.GetClassLabel(j), new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology4));
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
						continue;
					}
					if (rasterLayer.RendererType == RendererType.UniqueValue)
					{
						foreach (KeyValuePair<double, ColorWithName> item2 in rasterLayer.UniqueValueColors.EnumerateSorted())
						{
							Extent rectangle2 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
							graphicsGroupLayer.SubNodes.Insert(0, new RectangleLayer(base.Main, item2.Key.ToString() + "_Symbol", new DEnvelope(rectangle2, null), Symbology.GetDefaultPolygonSymbology(null, item2.Value.Color.ToColor())));
							symbology4 = this.symbology.CreateCopy();
							labelingSettings4 = LabelingSettings.Create(symbology4.Labeling);
							labelingSettings4.Alignment = ContentAlignment.MiddleRight;
							symbology4.Labeling = labelingSettings4.GetLabeling();
							graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, string.IsNullOrEmpty(item2.Value.Name) ? item2.Key.ToString() : item2.Value.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology4));
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
						continue;
					}
					// Rasters with any other renderer or stretch type end after their title row.
					if (rasterLayer.RendererType != RendererType.Direct || rasterLayer.StretchStatsType != StretchStatsType.Dataset)
					{
						continue;
					}
					using BaseRasterRender baseRasterRender = rasterLayer.CreateRasterRenderer(rasterLayer.ProjectedLevels.GetFullRaster(), rasterLayer.ProjectedLevels, rasterLayer.NoDataColorValue, false);
					MinMax? usedMinMax = baseRasterRender.GetUsedMinMax();
					if (usedMinMax.HasValue)
					{
						// The rounding digits grow as the data range shrinks. Range 0.45: Log10 ≈
						// -0.35, truncated to 0, so digits = 1 and Min 0.12 rounds to 0.1. Range
						// 0.005: Log10 ≈ -2.3, truncated to -2, so digits = 3. Ranges of 1 or more
						// give 1.
						int digits = 1 + Math.Max(0, (int)Math.Log10(usedMinMax.Value.Max - usedMinMax.Value.Min) * -1);
						double rampStart = Math.Round(usedMinMax.Value.Min, digits);
						// The step spreads (Max - start) over ColorRampStepCount - 1 intervals, so
						// the first swatch sits at rampStart. GetNiceNumber adjusts the raw step.
						double rampStep = MiscHelpers.GetNiceNumber((usedMinMax.Value.Max - rampStart) / (ColorRampStepCount - 1));
						for (int k = 0; k < ColorRampStepCount; k++)
						{
							// Each ramp value is clamped to Max, so later swatches never pass the
							// data maximum. If the step overshoots, the last steps repeat the
							// maximum.
							double rampValue = Math.Min(rampStart + k * rampStep, usedMinMax.Value.Max);
							ColorValue color = baseRasterRender.GetColor(rampValue);
							Extent rectangle3 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
							RectangleLayer layer2 = new RectangleLayer(base.Main, rampValue.ToString(), new DEnvelope(rectangle3, null), Symbology.GetDefaultPolygonSymbology(null, color.ToColor()));
							graphicsGroupLayer.SubNodes.Insert(0, layer2);
							symbology4 = this.symbology.CreateCopy();
							labelingSettings4 = LabelingSettings.Create(symbology4.Labeling);
							labelingSettings4.Alignment = ContentAlignment.MiddleRight;
							symbology4.Labeling = labelingSettings4.GetLabeling();
							graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, rampValue.ToString(), new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology4));
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
					}
				}
				else if (layer is SightLineLayer)
				{
					// A sight line is shown as a point layer carrying an image symbol loaded from
					// the program's Icons folder, centred in the swatch square.
					Extent rect4 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
					Symbology symbology5 = Symbology.GetDefaultPointSymbology(layer.Name + "_Symbol", Color.Black, 5f);
					symbology5.PointSymbol = MultiPointSymbol.Create(layer.Name + "_Symbol", "General", ImagePointSymbol.Create(ImageResource.Create(MiscHelpers.ProgramFolder + "\\Icons\\SightLine.png"), RowHeight, RowHeight, 0.5f, 0.5f));
					graphicsGroupLayer.SubNodes.Insert(0, new PointLayer(base.Main, layer.Name + "_Symbol", new DPoint(rect4.Center, null), symbology5));
					Symbology symbology6 = this.symbology.CreateCopy();
					LabelingSettings labelingSettings5 = LabelingSettings.Create(symbology6.Labeling);
					labelingSettings5.Alignment = ContentAlignment.MiddleRight;
					symbology6.Labeling = labelingSettings5.GetLabeling();
					graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology6));
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
				else if (layer is EllipseLayer ellipseLayer)
				{
					Extent rect5 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
					// The ellipse copies the source layer's symbology, with its envelope passed
					// through GetExpanded(0.75, 0.75, asRatio: true), and hides its label.
					EllipseLayer ellipseLayer2 = new EllipseLayer(base.Main, layer.Name + "_Symbol", new DEnvelope(rect5.GetExpanded(0.75, 0.75, asRatio: true), null), ellipseLayer.Symbology.CreateCopy());
					ellipseLayer2.Symbology.ShowLabel = false;
					graphicsGroupLayer.SubNodes.Insert(0, ellipseLayer2);
					Symbology symbology7 = this.symbology.CreateCopy();
					LabelingSettings labelingSettings6 = LabelingSettings.Create(symbology7.Labeling);
					labelingSettings6.Alignment = ContentAlignment.MiddleRight;
					symbology7.Labeling = labelingSettings6.GetLabeling();
					graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology7));
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
				else
				{
					// Anything that is not a GraphicsElementLayer produces no elements. A
					// RectangleLayer is always shown as a rectangle, whatever
					// DrawPolygonsAsRectangles says.
					if (!(layer is GraphicsElementLayer graphicsElementLayer))
					{
						continue;
					}
					Extent rect6 = new Extent(upperLeft.X + column * columnWidth, upperLeft.Y - row * rowHeight - symbolSize, upperLeft.X + column * columnWidth + symbolSize, upperLeft.Y - row * rowHeight);
					graphicsGroupLayer.SubNodes.Insert(0, GetGraphicsLayer(graphicsElementLayer.Symbology, graphicsElementLayer.SymbPropType, rect6, layer.Name + "_Symbol", DrawPolygonsAsRectangles || graphicsElementLayer is RectangleLayer));
					Symbology symbology8 = this.symbology.CreateCopy();
					LabelingSettings labelingSettings7 = LabelingSettings.Create(symbology8.Labeling);
					labelingSettings7.Alignment = ContentAlignment.MiddleRight;
					symbology8.Labeling = labelingSettings7.GetLabeling();
					graphicsGroupLayer.SubNodes.Insert(0, new TextLayer(base.Main, layer.Name, new DPoint(new DVector2(column * columnWidth + upperLeft.X + rowHeight, upperLeft.Y - row * rowHeight - 0.5 * symbolSize), null), symbology8));
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
			}
			// The group is placed at the legend's own parent and index before the legend is
			// removed, so it takes the legend's position in the tree.
			base.Main.AddLayersToParent(base.ParentNode, base.NodeIndex, true, graphicsGroupLayer);
			base.Main.RemoveLayers(this);
		}
		finally
		{
			base.Main.UndoRedoManager.StopOperation();
		}
	}

	/// <summary>
	/// Turns a symbology into a stand-alone graphics element inside rect. Polygon symbology gives
	/// either a rectangle (rect through GetExpanded with 0.6 as ratio) or a fixed four-corner
	/// outline. Polyline symbology gives a horizontal line across rect's full width at its centre
	/// height. Anything else gives a point at the centre. Each element gets its own copy of the
	/// symbology with labels hidden.
	/// </summary>
	private GraphicsElementLayer GetGraphicsLayer(Symbology symbology, SymbologyPropertyType symbPropType, Extent rect, string name, bool polyAsRect)
	{
		if (symbPropType == SymbologyPropertyType.PolygonSymbol)
		{
			if (polyAsRect)
			{
				RectangleLayer rectangleLayer = new RectangleLayer(base.Main, name, new DEnvelope(rect.GetExpanded(0.6, 0.6, asRatio: true), null), symbology.CreateCopy());
				rectangleLayer.Symbology.ShowLabel = false;
				return rectangleLayer;
			}
			// Five vertices for four corners: the last repeats the first to close the ring. The
			// positions are fractions of rect's width and height measured from its left and top
			// edges.
			Span<DVector2> span = stackalloc DVector2[5];
			span[0] = new DVector2(rect.Min.X + 0.25 * rect.Width, rect.Max.Y - 0.20000000298023224 * rect.Height);
			span[1] = new DVector2(rect.Min.X + 0.8500000238418579 * rect.Width, rect.Max.Y - 0.30000001192092896 * rect.Height);
			span[2] = new DVector2(rect.Min.X + 0.5799999833106995 * rect.Width, rect.Max.Y - 0.800000011920929 * rect.Height);
			span[3] = new DVector2(rect.Min.X + 0.125 * rect.Width, rect.Max.Y - 0.5 * rect.Height);
			span[4] = new DVector2(rect.Min.X + 0.25 * rect.Width, rect.Max.Y - 0.20000000298023224 * rect.Height);
			System.Collections.Immutable.ImmutableArray<DVector2> vertices = System.Collections.Immutable.ImmutableArray.Create(span);
			PolygonLayer polygonLayer = new PolygonLayer(base.Main, name, new DMultiPolygon(vertices, null), symbology.CreateCopy());
			polygonLayer.Symbology.ShowLabel = false;
			return polygonLayer;
		}
		if (symbPropType == SymbologyPropertyType.PolylineSymbol)
		{
			System.Collections.Immutable.ImmutableArray<DVector2> value = System.Collections.Immutable.ImmutableArray.Create(new DVector2(rect.Min.X, rect.Center.Y), new DVector2(rect.Max.X, rect.Center.Y));
			PolylineLayer polylineLayer = new PolylineLayer(base.Main, name, new DPolyline(new DLine(value, null)), symbology.CreateCopy());
			polylineLayer.Symbology.ShowLabel = false;
			return polylineLayer;
		}
		PointLayer pointLayer = new PointLayer(base.Main, name, new DPoint(rect.Center, null), symbology.CreateCopy());
		pointLayer.Symbology.ShowLabel = false;
		return pointLayer;
	}

	/// <summary>
	/// Pixel-space version of the layout, drawn on every foreground pass when the legend is checked
	/// and has an envelope. Pixel Y grows downward, so rows add to index.Y. Any exception is
	/// reported as a message prefixed with the layer name instead of propagating.
	/// </summary>
	public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
	{
		try
		{
			if (!nodeStates.IsChecked(this) || Envelope == null)
			{
				return;
			}
			// Point values divided by cell size, page width and 72 give pixels. Example: RowHeight
			// 16, cell size 0.01 and page width 0.5 give 16 / 0.01 / 0.5 / 72 ≈ 44.4 px. The
			// fractional value is truncated only where a coordinate is cast to int.
			double rowHeight = RowHeight / mapInfo.CellSize.X / (double)((LayoutLayer)base.Main.RootLayer).PageWidth / 72.0;
			double symbolSize = SymbolSize / mapInfo.CellSize.X / (double)((LayoutLayer)base.Main.RootLayer).PageWidth / 72.0;
			// Swatches, icons and previews use this GDI Graphics directly. Labels go through
			// renderer.DrawLabel with the legend's own symbology.
			Graphics graphics = renderer.UseGDI();
			Index2 index = mapInfo.MapToPixel(base.Geometry.Extent.UpperLeft);
			// Integer pixel division, so any remainder of the legend width is dropped.
			int columnWidth = (mapInfo.MapToPixel(base.Geometry.Extent.Max).X - index.X) / ColumnCount;
			int column = 0;
			int row = 0;
			int rowCount = getRowCount();
			List<LayerNodeStates> fullyCheckedStates = null;
			if (OnlyVisibleLayers)
			{
				fullyCheckedStates = (from l in base.Main.AllLayers.OfType<MapControlLayer>()
					where l.MapControl?.IsOverview == false
					select l.MapControl.LayerNodeStates).ToList();
			}
			foreach (BaseLayer layer in layers)
			{
				if (fullyCheckedStates != null && !fullyCheckedStates.Any((LayerNodeStates c) => c.IsFullyChecked(layer)))
				{
					continue;
				}
				if (layer is FeatureLayer featureLayer)
				{
					if (featureLayer.RendererType == FeatureRendererType.UniqueValue)
					{
						// The label anchor is rowHeight to the right of the column start and half
						// a symbol below the row top. It is right-aligned, the same as in
						// converted graphics.
						renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
						row++;
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
						UniqueValueSymbols uniqueValueSymbols = featureLayer.UniqueValueSymbols;
						foreach (string item in uniqueValueSymbols.EnumerateSortedKeys())
						{
							SymbologyWithName symbologyWithName = uniqueValueSymbols[item];
							if (!symbologyWithName.Enabled)
							{
								continue;
							}
							// Symbol previews fill a symbolSize square at the row top. Both the
							// size and the y position are truncated to whole pixels.
							DrawFeatureLayerSymbol(renderer.CacheInstance, symbologyWithName.Symbology, uniqueValueSymbols.SymbologyType, graphics, new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize), mapInfo.DPI, DrawPolygonsAsRectangles);
							renderer.DrawLabel(string.IsNullOrEmpty(symbologyWithName.Name) ? item : symbologyWithName.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
					}
					else if (featureLayer.RendererType == FeatureRendererType.ClassBreaks)
					{
						renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
						row++;
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
						ClassBreakSymbols classBreakSymbols = featureLayer.ClassBreakSymbols;
						for (int i = 0; i < classBreakSymbols.symbols.Length; i++)
						{
							ClassBreakSymbol classBreakSymbol = classBreakSymbols.symbols[i];
							if (classBreakSymbol.Enabled)
							{
								DrawFeatureLayerSymbol(renderer.CacheInstance, classBreakSymbol.Symbology, classBreakSymbols.SymbologyType, graphics, new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize), mapInfo.DPI, DrawPolygonsAsRectangles);
								renderer.DrawLabel(classBreakSymbols.GetClassLabel(i), (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
								row++;
								if (row == rowCount)
								{
									column++;
									row = 0;
								}
							}
						}
					}
					else
					{
						// Simple renderer: the layer's single symbology is drawn beside its name
						// in one row.
						DrawFeatureLayerSymbol(renderer.CacheInstance, featureLayer.Symbology, featureLayer.symbPropType, graphics, new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize), mapInfo.DPI, DrawPolygonsAsRectangles);
						renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
						row++;
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
					}
				}
				else if (layer is RasterLayer rasterLayer)
				{
					// Rasters draw a title row first. The renderer-specific colour rows below
					// follow the same order as in OnConvertToGraphics.
					renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
					if (rasterLayer.RendererType == RendererType.Classified || rasterLayer.RendererType == RendererType.ContourLevels || rasterLayer.RendererType == RendererType.SlopeLevels)
					{
						ClassBreakColors classBreakColors = ((rasterLayer.RendererType == RendererType.ContourLevels) ? layer.Main.ContourClassBreakColors : ((rasterLayer.RendererType != RendererType.SlopeLevels) ? rasterLayer.ClassBreakColors : layer.Main.SlopeClassBreakColors));
						List<ClassBreakColor> classBreaks = classBreakColors.GetClassBreaks();
						for (int j = 0; j < classBreaks.Count; j++)
						{
						ClassBreakColor classBreakColor = classBreaks[j];
						Rectangle rect = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
						// Each class swatch is filled with its class colour and outlined in black.
						// A new SolidBrush is created for each swatch.
						graphics.FillRectangle(new SolidBrush(classBreakColor.Color.ToColor()), rect);
						graphics.DrawRectangle(Pens.Black, rect);
						renderer.DrawLabel(classBreakColors.GetClassLabel(j), (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
						row++;
						if (row == rowCount)
						{
							column++;
							row = 0;
						}
					}
					}
					else if (rasterLayer.RendererType == RendererType.UniqueValue)
					{
						foreach (KeyValuePair<double, ColorWithName> item2 in rasterLayer.UniqueValueColors.EnumerateSorted())
						{
							Rectangle rect2 = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
							graphics.FillRectangle(new SolidBrush(item2.Value.Color.ToColor()), rect2);
							graphics.DrawRectangle(Pens.Black, rect2);
							renderer.DrawLabel(string.IsNullOrEmpty(item2.Value.Name) ? item2.Key.ToString() : item2.Value.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
					}
					else if (rasterLayer.RendererType == RendererType.Direct && rasterLayer.StretchStatsType == StretchStatsType.Dataset)
					{
						using BaseRasterRender baseRasterRender = rasterLayer.CreateRasterRenderer(rasterLayer.ProjectedLevels.GetFullRaster(), rasterLayer.ProjectedLevels, rasterLayer.NoDataColorValue, false);
						MinMax? usedMinMax = baseRasterRender.GetUsedMinMax();
						if (usedMinMax.HasValue)
						{
							// Same rounding and step rule as in OnConvertToGraphics, so drawn and
							// converted ramps show the same values.
							int digits = 1 + Math.Max(0, (int)Math.Log10(usedMinMax.Value.Max - usedMinMax.Value.Min) * -1);
							double rampStart = Math.Round(usedMinMax.Value.Min, digits);
							double rampStep = MiscHelpers.GetNiceNumber((usedMinMax.Value.Max - rampStart) / (ColorRampStepCount - 1));
							for (int k = 0; k < ColorRampStepCount; k++)
							{
								double rampValue = Math.Min(rampStart + k * rampStep, usedMinMax.Value.Max);
								ColorValue color = baseRasterRender.GetColor(rampValue);
							Rectangle rect3 = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
							graphics.FillRectangle(new SolidBrush(color.ToColor()), rect3);
							graphics.DrawRectangle(Pens.Black, rect3);
							renderer.DrawLabel(rampValue.ToString(), (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
							row++;
							if (row == rowCount)
							{
								column++;
								row = 0;
							}
						}
					}
					continue;
					}
				}
				else if (layer is SightLineLayer)
				{
					Rectangle rect4 = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
					// The sight-line image is loaded from the program folder each time the row is
					// drawn and scaled into the swatch square.
					ImageResource imageResource = ImageResource.Create(MiscHelpers.ProgramFolder + "\\Icons\\SightLine.png");
					graphics.DrawImage(imageResource.Image, rect4);
					renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
				else if (layer is EllipseLayer ellipseLayer)
				{
					Rectangle rect5 = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
					// Ellipses use the circle preview with the layer's transparency and its
					// centre-cross setting, not the generic symbology preview.
					ellipseLayer.Symbology.DrawCireclePreview(renderer.CacheInstance, graphics, rect5, mapInfo.DPI, ellipseLayer.Symbology.Transparency, ellipseLayer.DrawCenterCross);
					renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
				else
				{
					if (!(layer is GraphicsElementLayer graphicsElementLayer))
					{
						continue;
					}
					Rectangle rectangle = new Rectangle(index.X + column * columnWidth, (int)(index.Y + row * rowHeight), (int)symbolSize, (int)symbolSize);
					// RectangleLayer sources force the rectangle preview, matching
					// GetGraphicsLayer in the conversion path.
					DrawFeatureLayerSymbol(renderer.CacheInstance, graphicsElementLayer.Symbology, graphicsElementLayer.SymbPropType, graphics, rectangle, mapInfo.DPI, DrawPolygonsAsRectangles || graphicsElementLayer is RectangleLayer);
					renderer.DrawLabel(layer.Name, (int)(index.X + column * columnWidth + rowHeight), (int)(index.Y + row * rowHeight + 0.5 * symbolSize), mapInfo, symbology, ContentAlignment.MiddleRight);
					row++;
					if (row == rowCount)
					{
						column++;
						row = 0;
					}
				}
			}
		}
		catch (Exception e)
		{
			base.Main.ShowMessage(Name + ": " + e.Message, 1000);
		}
	}

	/// <summary>
	/// The rectangle preview is used only for polygon symbology when polyAsRect is set. Every other
	/// case goes through the generic DrawPreview with the symbology's own transparency.
	/// </summary>
	private void DrawFeatureLayerSymbol(SymbolCacheInstance cacheInstance, Symbology symbology, SymbologyPropertyType symbologyType, Graphics graphics, Rectangle rectangle, float dpi, bool polyAsRect)
	{
		if (symbologyType == SymbologyPropertyType.PolygonSymbol && polyAsRect)
		{
			symbology.DrawRectanglePreview(cacheInstance, graphics, rectangle, dpi, symbology.Transparency);
		}
		else
		{
			symbology.DrawPreview(cacheInstance, symbologyType, graphics, rectangle, dpi, symbology.Transparency, false, true);
		}
	}

	/// <summary>
	/// Outlines the envelope with the viewer's selection symbology only when the legend is selected
	/// and checked. Errors go to OnDrawException.
	/// </summary>
	public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
	{
		try
		{
			if (Envelope != null && base.IsSelected && nodeStates.IsChecked(this))
			{
				renderer.DrawGeometry(Envelope, mapInfo, base.Main.ViewingSettings.SelectedSymbology);
			}
		}
		catch (Exception e)
		{
			OnDrawException(e);
		}
	}

	public override void UpdateLayerIcon()
	{
		base.NodeIcon = new ImageIconDrawer(ResLibViewerImages.legend_layer, Symbology.GetDefaultIconSize());
	}

	/// <summary>
	/// Double-clicking the node icon opens the property grid, but only if the layer supports a
	/// property bag.
	/// </summary>
	public override void OnNodeIconDoubleClick(IMapControl mapControl)
	{
		if (base.SupportsPropBag)
		{
			base.Main.ShowLayerProperties(this);
		}
	}

	public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.None;

	/// <summary>
	/// Only layer names are written, one UsedLayer value each under a UsedLayers element, so import
	/// has to look the layers up again by name.
	/// </summary>
	public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
	{
		XmlNode xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
		XmlNode xmlNode2 = XmlDoc.CreateElement("UsedLayers");
		xmlNode.AppendChild(xmlNode2);
		if (layers != null)
		{
			foreach (BaseLayer layer in layers)
			{
				XmlHelper.exportValue(exportSettings, XmlDoc, xmlNode2, "UsedLayer", layer.Name);
			}
		}
		return xmlNode;
	}

	/// <summary>
	/// The name defaults to the localised "unnamed", and the envelope comes from the imported
	/// geometry. Each UsedLayer name resolves to the first parent-manager layer with that name.
	/// Names that are duplicated therefore all map to that one layer, and names with no match are
	/// dropped. Properties are imported after construction, so saved values replace the defaults
	/// set by the initialisers.
	/// </summary>
	public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		string text = ResLibGoStrings.unnamed;
		XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref text, errorLogger);
		DEnvelope envelope = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();
		List<BaseLayer> list = new List<BaseLayer>();
		MapViewerManager parentManager = importSettings.Main.ParentManager;
		XmlNode xmlNode2 = xmlNode.SelectSingleNode("UsedLayers");
		if (xmlNode2 != null)
		{
			foreach (XmlNode childNode in xmlNode2.ChildNodes)
			{
				string layername = null;
				if (!XmlHelper.TryGetValueFromXml<string>(importSettings, childNode, ref layername, errorLogger))
				{
					continue;
				}
				BaseLayer firstLayer = parentManager.GetFirstLayer<BaseLayer>((BaseLayer sl) => sl.Name == layername);
				if (firstLayer != null)
				{
					list.Add(firstLayer);
				}
			}
		}
		LegendLayer legendLayer = new LegendLayer(importSettings.Main, text, envelope, list);
		legendLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
		return legendLayer;
	}

	/// <summary>
	/// Text and Transparency from the base graphics layer are hidden because the legend draws only
	/// its labels and swatches.
	/// </summary>
	protected override void UpdatePropertyVisibilityInternal()
	{
		base.UpdatePropertyVisibilityInternal();
		base.propBag["Text"].Browsable = false;
		base.propBag["Transparency"].Browsable = false;
	}

	/// <summary>
	/// The legend takes part in neither KML nor GeoPackage/shape export. Its KML hooks throw or
	/// return null.
	/// </summary>
	public override bool AllowKmlExport => false;

	public override bool AllowGpkgShapeExport => false;

	protected override string ExportKmlStyle(KmlExport kmlExport)
	{
		throw new NotSupportedException();
	}

	public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
	{
		return null;
	}
}
