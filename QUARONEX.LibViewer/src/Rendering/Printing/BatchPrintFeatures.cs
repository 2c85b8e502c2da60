/*
 * Drives a batch print with one page per feature of a layer: either all features, or a snapshot of
 * the selection. Initialize positions the enumerator. Each PrepareNextPage call then sets up the
 * map for the current row and advances. For each page it swaps in an optional quicklook raster
 * layer, fills the definition-query filters with the row's attribute values, selects the row and
 * hands it to the attribute-driven graphics. It then zooms or centers map controls on the row's
 * extent. ResetMap afterwards removes the quicklook and filters and restores the original
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Rendering.Printing
{
	public class BatchPrintFeatures : IBatchPrintObjects
	{
		private readonly IEnumerator<FeatureRow> printFeatures;
		public readonly FeatureLayer PrintFeatureLayer;

		/// <summary>
		/// These lists of map controls, zoomed to or only centered on each page's extent, are not
		/// filled here; they are passed straight to MapPrintHelpers.
		/// </summary>
		public readonly List<MapControlLayer> ZoomedMapControlLayer;
		public readonly List<MapControlLayer> CenteredMapControlLayer;

		public readonly int? MinScaleForZoom;

		public readonly List<BatchPrintLayerDefinitionQuery> DefinitionQueryLayers;
		private readonly IEnumerable<FeatureRow> selectedFeatures;
		private readonly MapViewerManager main;

		private DataColumn nameColumn;
		public readonly bool AddQuicklooks;
		private RasterLayer quickLookLayer;

		public BatchPrintFeatures(MapViewerManager main, FeatureLayer featureLayer, bool selectedFeaturesOnly, int? minScaleForZoom, bool addQuicklooks)
		{
			this.main = main;
			this.ZoomedMapControlLayer = new List<MapControlLayer>();
			this.CenteredMapControlLayer = new List<MapControlLayer>();
			this.MinScaleForZoom = minScaleForZoom;
			this.DefinitionQueryLayers = new List<BatchPrintLayerDefinitionQuery>();
			this.PrintFeatureLayer = featureLayer;
			this.AddQuicklooks = addQuicklooks;

			if (selectedFeaturesOnly)
			{
				// The selection is copied to an array, so the per-page selection changes neither
				// disturb the iteration nor lose what ResetMap restores.
				this.selectedFeatures = this.PrintFeatureLayer.SelectedFeatures.ToArray();
				this.PageCount = this.PrintFeatureLayer.SelectedFeatures.Count;
				this.printFeatures = this.selectedFeatures.GetEnumerator();
			}
			else
			{
				// When all features are printed, selectedFeatures stays null, and ResetMap passes
				// that null on.
				this.PageCount = this.PrintFeatureLayer.FeatureCount;
				this.printFeatures = this.PrintFeatureLayer.GetEnumerator();
			}
		}

		public int PageCount { get; }

		public bool PrepareNextPage(BaseLayer mapLayer, out string name)
		{
			// Current is a valid row only after Initialize has called MoveNext. The MoveNext at
			// the end of this method moves on to the next page's row.
			var currentRow = this.printFeatures.Current;

			// Drawing is suspended across the map changes below, and the finally block resumes it
			// even if one of them throws.
			this.PrintFeatureLayer.Main.SuspendDrawing();
			try
			{
				// The previous page's quicklook is removed first, so at most one is on the map at
				// a time.
				this.quickLookLayer?.Main.RemoveLayers(this.quickLookLayer);
				this.quickLookLayer = null;
				if (this.AddQuicklooks)
				{
					// Quicklooks go into the first group layer whose name starts with "Quicklook",
					// or into the manager's LayerGroup if there is none.
					var grp = mapLayer.Main.ParentManager.GetFirstLayer<GroupLayer>(g => g.Name.StartsWith("Quicklook", StringComparison.InvariantCulture))
						?? mapLayer.Main.ParentManager.LayerGroup;

					var ql = new QuicklookLayer(currentRow,
						System.IO.Path.GetDirectoryName(((FeatureTable)currentRow.Table).CreationInfo.FilePath), grp, 0);

					ql.Download(ProcessInfo.NoDialog);
					this.quickLookLayer = ql.AddLayer();
				}

				// nameColumn is set only when the PreparePrintToFile dialog is confirmed; without
				// it the page name is null.
				if (this.nameColumn != null)
					name = FileHelpers.CleanFileName(Convert.ToString(currentRow[this.nameColumn], CultureInfo.InvariantCulture), false);
				else
					name = null;

				foreach (var def in this.DefinitionQueryLayers)
				{
					var expr = def.FilterFuncExpression;
					// Each {ColumnName} placeholder is replaced case-insensitively with the row's
					// invariant-culture value. For example, "ID = {id}" becomes "ID = 42" for a
					// row whose ID column holds 42.
					foreach (DataColumn c in this.PrintFeatureLayer.Columns)
						expr = expr.ReplaceString("{" + c.ColumnName + "}", Convert.ToString(currentRow[c], CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase);

					var f = GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(expr, def.Layer, true);

					// The previous page's filter is removed before the new one is added, so each
					// layer carries only one batch filter at a time.
					if (def.FilterFunc != null) def.Layer.RemoveTemporaryFilterFunc(def.FilterFunc);
					// An expression result that is null or not a bool counts as false.
					def.FilterFunc = r => f.GetValue(r) as bool? ?? false;
					def.Layer.AddTemporaryFilterFunc(def.FilterFunc);
				}

				this.PrintFeatureLayer.SetFeatureSelection(false, false, currentRow);

				foreach (var dir in this.main.GraphicsGroup.NodeAndRealSubNodes.OfType<IFeatureAttributeLayer>())
					dir.ApplyValue((this.PrintFeatureLayer, currentRow));
			}
			finally
			{
				this.PrintFeatureLayer.Main.ResumeDrawing();
			}

			// Zoom and pan run after drawing resumes; a row without geometry passes Extent.Empty.
			MapPrintHelpers.ApplyMapControlZoomAndPan(mapLayer,
				this.ZoomedMapControlLayer, this.CenteredMapControlLayer,
				currentRow.Geometry?.Extent ?? Extent.Empty, this.MinScaleForZoom);

			// Returns false when the row just prepared was the last one.
			return this.printFeatures.MoveNext();
		}

		public PrintToFileSettings PreparePrintToFile()
		{
			var printForm = new BatchPrintToFileForm(this.main, this);
			if (printForm.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
			{
				this.nameColumn = printForm.NameColumn;
				return printForm.PrintToFileSettings;
			}

			return null;
		}

		/// <summary>
		/// Call this after the last page to undo the quicklook, every batch filter and the per-page
		/// selection.
		/// </summary>
		public void ResetMap()
		{
			this.PrintFeatureLayer.Main.SuspendDrawing();
			try
			{
				this.quickLookLayer?.Main.RemoveLayers(this.quickLookLayer);
				this.quickLookLayer = null;
				foreach (var def in this.DefinitionQueryLayers)
					if (def.FilterFunc != null)
						def.Layer.RemoveTemporaryFilterFunc(def.FilterFunc);

				this.PrintFeatureLayer.SetFeatureSelection(false, false, this.selectedFeatures);
			}
			finally
			{
				this.PrintFeatureLayer.Main.ResumeDrawing();
			}
		}

		public void Initialize()
		{
			// Must run before the first PrepareNextPage. Its result is ignored, so with zero
			// features Current is not a valid row.
			this.printFeatures.MoveNext();
		}

		public void Dispose()
		{
			this.printFeatures.Dispose();
		}
	}
}
