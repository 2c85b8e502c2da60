/*
 * Loads a project without user interaction for printing or exporting, optionally with a print
 * layout template, and lets callers edit it before output. The constructor builds a private
 * manager subclass whose overrides rewrite feature and raster layer connections while layers are
 * confirmed during import, so adjustments must be given at construction. ReplaceText,
 * ReplaceGeometry and SetMapExtent edit layers by name or map control index, and ExportMap and
 * PrintLayout draw while holding the manager's lock. Dispose closes and disposes the layout
 * manager before the map manager.
 */
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Rendering
{
	public sealed class MapPrinter : IDisposable
	{
		public readonly MapViewerManager MapViewerManager;
		public readonly MapViewerManager? LayoutManager;

		public ISpatRef SpatialReference
		{
			get => this.MapViewerManager.SpatialReference;
			set => this.MapViewerManager.SetSpatialReference(value);
		}

		/// <summary>
		/// The adjustment lists become dictionaries keyed by layer name ignoring case, so two
		/// entries with the same name in one list make ToDictionary throw in the constructor.
		/// </summary>
		private class MapPrinterMapViewerManager : DummyMapViewerManager
		{
			private readonly string? setAllDbConnectionsTo;
			private readonly Dictionary<string, FeatureTableLoaderAdjustment>? featureTableLoaderAdjustments;
			private readonly Dictionary<string, RasterConnectionAdjustment>? rasterLayerConnectionAdjustments;

			public MapPrinterMapViewerManager(MapViewerManagerSettings mapViewerManagerSettings, string? setAllDbConnectionsTo, 
				List<FeatureTableLoaderAdjustment>? featureTableLoaderAdjustments, List<RasterConnectionAdjustment>? rasterLayerConnectionAdjustments) 
				: base(mapViewerManagerSettings)
			{
				this.setAllDbConnectionsTo = setAllDbConnectionsTo;
				this.featureTableLoaderAdjustments = featureTableLoaderAdjustments?.ToDictionary(a => a.LayerName, a => a, StringComparer.InvariantCultureIgnoreCase);
				this.rasterLayerConnectionAdjustments = rasterLayerConnectionAdjustments?.ToDictionary(a => a.LayerName, a => a, StringComparer.InvariantCultureIgnoreCase);
			}

			public override void ConfirmImportedFeatureLayerLoader(LayerExportImportSettings importSettings, string layerName,
				ref FeatureTableLoader loader, bool alreadyTried)
			{
				// Adjustments apply only on the first attempt; on a retry the loader is left as
				// passed in.
				if (!alreadyTried)
				{
					// The global connection replaces only loaders without a FilePath. A per-layer
					// NewConnection is then applied regardless of FilePath, unless it equals the
					// global string. Example: global "A" and per-layer "B" leave the loader on
					// "B".
					if (!string.IsNullOrEmpty(this.setAllDbConnectionsTo) && string.IsNullOrEmpty(loader.FilePath))
						loader = loader.GetWithAdjustedConnection(this.setAllDbConnectionsTo);

					if (this.featureTableLoaderAdjustments != null && this.featureTableLoaderAdjustments.TryGetValue(layerName, out var featureTableLoaderAdjustment))
					{
						if (featureTableLoaderAdjustment.NewConnection.IsSet && featureTableLoaderAdjustment.NewConnection.Value != this.setAllDbConnectionsTo)
							loader = loader.GetWithAdjustedConnection(featureTableLoaderAdjustment.NewConnection.Value!);

						if (featureTableLoaderAdjustment.NewFilterGeometry.IsSet)
							loader = loader.GetWithAdjustedFilterGeometry(featureTableLoaderAdjustment.NewFilterGeometry.Value);

						if (featureTableLoaderAdjustment.NewFilterGeometry.IsSet)
							loader = loader.GetWithAdjustedFilterGeometry(featureTableLoaderAdjustment.NewFilterGeometry.Value);

						// The where clause is applied last, on top of any connection and filter
						// geometry changes above.
						if (featureTableLoaderAdjustment.NewWhereClause.IsSet)
							loader = loader.GetWithAdjustedWhereClause(featureTableLoaderAdjustment.NewWhereClause.Value);
					}
				}
			}

			public override void ConfirmImportedLayerConnection(LayerExportImportSettings importSettings, string layerName,
				ref string? connection, bool alreadyTried)
			{
				if (!alreadyTried)
				{
					// A matching raster entry replaces the connection even when its NewConnection
					// is null.
					if (this.rasterLayerConnectionAdjustments != null && this.rasterLayerConnectionAdjustments.TryGetValue(layerName, out var rasterConnectionAdjustment))
						connection = rasterConnectionAdjustment.NewConnection;
				}
			}
		}

		public MapPrinter(string projectFilePath, string? printTemplateFilePath, string? setAllDbConnectionsTo, List<FeatureTableLoaderAdjustment>? featureTableLoaderAdjustments,
			List<RasterConnectionAdjustment>? rasterLayerConnectionAdjustments)
		{
			MapViewerManagerSettings setting = new MapViewerManagerSettings(new AppConfig("MapPrinter", true, false));
			this.MapViewerManager = new MapPrinterMapViewerManager(setting, setAllDbConnectionsTo,
				featureTableLoaderAdjustments, rasterLayerConnectionAdjustments);
			// The project is loaded only after the manager holds the adjustments, so the overrides
			// can use them while loading.
			this.MapViewerManager.LoadProject(projectFilePath);
			
			// Without a template path LayoutManager stays null. ReplaceText, PrintLayout and
			// SaveTemplate dereference it, so they need a template.
			if (!string.IsNullOrEmpty(printTemplateFilePath))
				this.LayoutManager = this.MapViewerManager.CreateLayoutViewer(printTemplateFilePath!, true);
		}

		public bool ReplaceText(string layerName, string newText, string? placeHolder = null)
		{
			// A null placeholder defaults to the layer name, so the name itself is searched for in
			// the text. An empty placeholder replaces the whole text. Example: layer "Title"
			// holding "Title: X" with no placeholder becomes newText + ": X".
			if (placeHolder == null)
				placeHolder = layerName;
			// Searches the layout, not the map, by case-insensitive name. Every match is visited,
			// but only TextLayer and TextBlockLayer are changed, and the result is true if any
			// text was set or replaced.
			var list = this.LayoutManager!.EnumerateLayers(
				(GraphicsElementLayer l) => layerName.Equals(l.Name, StringComparison.InvariantCultureIgnoreCase));
			bool found = false;

			foreach (var layer in list)
			{
				if (layer is TextLayer textLayer)
				{
					if (string.IsNullOrEmpty(placeHolder))
					{
						textLayer.Text = newText;
						found = true;
					}
					else
					{
						textLayer.Text = MiscHelpers.ReplaceString(textLayer.Text, placeHolder, newText, StringComparison.InvariantCultureIgnoreCase, out int nReplaced);
						found |= nReplaced > 0;
					}
				}
				else if (layer is TextBlockLayer textBlockLayer)
				{
					if (string.IsNullOrEmpty(placeHolder))
					{
						textBlockLayer.Text = newText;
						found = true;
					}
					else
					{
						textBlockLayer.Text = MiscHelpers.ReplaceString(textBlockLayer.Text, placeHolder, newText, StringComparison.InvariantCultureIgnoreCase, out int nReplaced);
						found |= nReplaced > 0;
					}
				}
			}
			return found;
		}

		public bool ReplaceGeometry(string layerName, DGeometry? newGeometry)
		{
			// Unlike ReplaceText, this searches the map manager and changes only the first
			// matching layer.
			var layer = this.MapViewerManager.GetFirstLayer(
				(GraphicsElementLayer l) => layerName.Equals(l.Name, StringComparison.InvariantCultureIgnoreCase));

			if (layer != null)
			{
				// The geometry is converted to the map's spatial reference before assignment; null
				// clears the layer's geometry.
				newGeometry = newGeometry != null ? newGeometry.To<DGeometry>(this.MapViewerManager.SpatialReference) : null;
				layer.Geometry = newGeometry;
				return true;
			}
			return false;
		}

		public bool SetMapExtent(int mapControlIndex, Extent mapExtent)
		{
			// Returns true when the control exists and either there is no layout or the layout's
			// MapControlLayer with the same index was updated. If the layout has no such layer,
			// the map extent is still set but the result is false.
			var mapControl = this.MapViewerManager.MapControls.OfType<MapControl>().FirstOrDefault(m => m.MapControlIndex == mapControlIndex);

			if (mapControl != null)
			{
				mapControl.SetMapExtent(mapExtent);
				if (this.LayoutManager == null) return true;
				var layoutMapControl = this.LayoutManager.GetFirstLayer<MapControlLayer>(l => l.MapControlIndex == mapControlIndex);

				if (layoutMapControl != null)
				{
					layoutMapControl.MapControlExtent = mapExtent;
					return true;
				}
			}
			return false;
		}

		public void ExportMap(string outputFilePath, DrawMapInfo drawMapInfo, int mapControlIndex = -1)
		{
			// The lock is held for the whole draw. A negative index picks the first map control,
			// and First throws when no control matches.
			using var _ = this.MapViewerManager.CreateLock();
			MapControl? mapControl;
			if (mapControlIndex >= 0)
				mapControl = this.MapViewerManager.MapControls.OfType<MapControl>().First(m => m.MapControlIndex == mapControlIndex);
			else
				mapControl = this.MapViewerManager.MapControls.OfType<MapControl>().First();
			var drawSettings = DrawMapSettings.CreateDefault(mapControl, true);
			DrawMapHelpers.DrawMapToFile(ProcessInfo.NoDialog, drawSettings, drawMapInfo, outputFilePath,
				RasterCreationOptions.Default, mapControl.Main.HasProperMapScale);
		}

		public void PrintLayout(ProcessInfo processInfo, string outputFilePath, float dpi)
		{
			using var _ = this.MapViewerManager.CreateLock();
			// The root must be a LayoutLayer. Its page extent, paper size, orientation and
			// rasterize flags configure the file printer, and the output format comes from the
			// file extension.
			LayoutLayer layoutLayer = (LayoutLayer)this.LayoutManager!.RootLayer!;
			var drawSettings = DrawMapSettings.CreateDefault(this.LayoutManager.GetActiveOrFirstMapControl(), false);
			var printobj = MapPrintHelpers.CreateFilePrinter(drawSettings, null, true, layoutLayer.PageExtent, dpi, 
				layoutLayer.RasterizeAll, layoutLayer.RasterizeMapControlLayer, layoutLayer.GetPaperSize(), 
				layoutLayer.Landscape, outputFilePath, Path.GetExtension(outputFilePath),
				RasterCreationOptions.Default, null);
			printobj.Print(processInfo);
		}

		public void SaveTemplate(string filePath)
		{
			this.LayoutManager!.SaveProjectAs(filePath);
		}

		public void SaveProject(string filePath)
		{
			this.MapViewerManager.SaveProjectAs(filePath);
		}

		private bool disposed = false;

		public void Dispose()
		{
			// The flag makes later Dispose calls do nothing.
			if (!this.disposed)
			{
				this.disposed = true;

				if (this.LayoutManager != null)
				{
					this.LayoutManager.CloseMainForm();
					this.LayoutManager.Dispose();
				}

				this.MapViewerManager.CloseMainForm();
				this.MapViewerManager.Dispose();
			}
		}
	}
}
