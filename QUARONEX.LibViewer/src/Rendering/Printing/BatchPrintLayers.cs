/*
 * Drives a batch print with one page per layer of the given array. Each PrepareNextPage call takes
 * the current layer and writes its cleaned name into any label layers. It then leaves only that
 * layer checked among the batch layers in every map control, zooms or centers map controls on its
 * extent, and advances. Initialize must run first to position the enumerator, and ResetMap has
 * nothing to undo.
 */
using System.Collections.Generic;
using System.Linq;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Rendering.Printing
{
	public class BatchPrintLayers : IBatchPrintObjects
	{
		private IEnumerator<BaseLayer> printLayers;
		private readonly BaseLayer[] layers;
		private readonly TextLayer[] labelLayers;

		public readonly List<MapControlLayer> ZoomedMapControlLayer;
		public readonly List<MapControlLayer> CenteredMapControlLayer;

		public readonly int? MinScaleForZoom;
		private readonly MapViewerManager main;

		public BatchPrintLayers(MapViewerManager main, BaseLayer[] layers, TextLayer[] labelLayers, int? minScaleForZoom)
		{
			this.main = main;
			this.ZoomedMapControlLayer = new List<MapControlLayer>();
			this.CenteredMapControlLayer = new List<MapControlLayer>();
			this.MinScaleForZoom = minScaleForZoom;

			this.layers = layers;
			this.labelLayers = labelLayers;
			this.printLayers = ((IEnumerable<BaseLayer>)this.layers).GetEnumerator();
		}

		public int PageCount => this.layers.Length;

		public bool PrepareNextPage(BaseLayer mapLayer, out string name)
		{
			// Both the parent manager and the map layer's manager are suspended, and the finally
			// block resumes both after the return value is computed or when a step throws.
			mapLayer.Main.ParentManager.SuspendDrawing();
			mapLayer.Main.SuspendDrawing();
			try
			{
				var layer = this.printLayers.Current;
				// The same cleaned name is used as the page name and as the label text.
				name = FileHelpers.CleanFileName(layer.Name, false);

				if (this.labelLayers != null)
					foreach (var l in this.labelLayers) l.Text = name;

				// Every batch layer is set in each map control, checked only if it is the current
				// one.
				foreach (var mc in layer.Main.MapControls.OfType<MapControl>())
					foreach (var l in this.layers) mc.SetChecked(l, l == layer);

				MapPrintHelpers.ApplyMapControlZoomAndPan(mapLayer, this.ZoomedMapControlLayer, this.CenteredMapControlLayer,
					layer.GetMapExtent(), this.MinScaleForZoom);

				// Returns false after the last layer.
				return this.printLayers.MoveNext();
			}
			finally
			{
				mapLayer.Main.ParentManager.ResumeDrawing();
				mapLayer.Main.ResumeDrawing();
			}
		}

		public PrintToFileSettings PreparePrintToFile()
		{
			// Passes null where BatchPrintFeatures passes itself, so this dialog has no feature
			// layer to draw a name column from.
			var printForm = new BatchPrintToFileForm(this.main, null);
			if (printForm.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
					return printForm.PrintToFileSettings;

			return null;
		}

		public void ResetMap()
		{
		}

		public void Initialize()
		{
			this.printLayers.MoveNext();
		}

		public void Dispose()
		{
			this.printLayers.Dispose();
		}
	}
}
