/*
 * Shows the map of one viewer map control inside a rectangle on a print layout, so layout
 * coordinates and map coordinates meet in this class. The stored map extent is widened around its
 * centre to the frame's aspect ratio, and that fitted extent drives drawing, the layout-to-map
 * conversions and the derived scale. Setting MapScale rewrites the stored extent around the fitted
 * centre. Extent changes made through SetMapControlExtentWithUndo store the previous extent first
 * so undo and redo can swap it back. The stored extent round-trips through the layer XML, and KML
 * and GeoPackage/shape export are turned off.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
	/// <summary>
	/// A map frame on a print layout: draws the map of one map control of the parent viewer into its
	/// envelope. The envelope is in page units (page width = 1); MapControlExtent is the map extent
	/// shown, widened to the aspect ratio of the frame.
	/// </summary>
	public sealed class MapControlLayer : GraphicsElementLayer
	{
		#region Properties

		public override decimal SortIndex => 4.0m;

		/// <summary>
		/// The Geographic extents are scaled by the metres per degree of longitude at the equator.
		/// </summary>
		private const double MetersPerDegree = 111319.49079327358;

		[PropGrid]
		[Browsable(false)]
		public string MapViewerName { get; set; }

		[PropGrid]
		[Category("Map")]
		public int MapControlIndex { get; set; }

		private Extent mapControlExtent;

		/// <summary>
		/// The map extent shown in the frame, in the spatial reference of the parent viewer.
		/// </summary>
		public Extent MapControlExtent
		{
			get { return mapControlExtent; }
			set { mapControlExtent = value; }
		}

		/// <summary>
		/// The map control of the parent viewer with MapControlIndex, or null if it is gone.
		/// </summary>
		public MapControl? MapControl => Main.ParentManager?.MapControls.OfType<MapControl>().FirstOrDefault(m => m.MapControlIndex == MapControlIndex);

		private DEnvelope? Envelope => Geometry as DEnvelope;

		/// <summary>
		/// Map units per metre of paper: the scale denominator of the frame, 0 without a frame or page.
		/// </summary>
		[PropGrid]
		[Category("Map")]
		[NotImportable]
		[NotExportable]
		public int MapScale
		{
			get
			{
				double paperWidth = GetPaperWidthInMeters();
				if (paperWidth <= 0) return 0;
				// Example: a frame 0.5 page units wide on a 10-inch page gives 0.5 * 10 * 0.0254 =
				// 0.127 m of paper, so a fitted width of 1270 projected metres gives a scale of
				// 10000.
				return (int)Math.Round(GetFittedMapExtent().Width * GetMetersPerMapUnit() / paperWidth);
			}
			set
			{
				double paperWidth = GetPaperWidthInMeters();
				if (paperWidth <= 0 || value <= 0 || Envelope == null) return;
				Extent frame = Envelope.Extent;
				// This inverts the getter: a scale of 5000 on 0.127 m of paper gives 635 m. The
				// height takes the frame's ratio, so the new extent already fits the frame, and
				// the fitted centre stays in place.
				double width = value * paperWidth / GetMetersPerMapUnit();
				double height = width * frame.Height / frame.Width;
				DVector2 center = GetFittedMapExtent().Center;
				MapControlExtent = new Extent(center.X - width / 2, center.Y - height / 2, center.X + width / 2, center.Y + height / 2);
			}
		}

		#endregion

		#region Constructor

		public MapControlLayer(MapViewerManager main, string mapViewerName, DEnvelope envelope, int mapControlIndex)
			: base(main, mapViewerName, envelope, false)
		{
			MapViewerName = mapViewerName;
			MapControlIndex = mapControlIndex;
			// When no map control has this index, the extent starts out empty, and drawing skips
			// the map until an extent is set.
			mapControlExtent = MapControl?.MapInfo.Extent ?? Extent.Empty;
			// The hollow black style is used for the frame outline drawn after the map.
			symbology = new Symbology()
			{
				FillBrush = FillBrush.Hollow,
				LinePen = MultiPen.CreateSimplePen("Black", null, Color.Black)
			};
			UpdateLayerIcon();
		}

		public override void UpdateLayerIcon()
		{
			Bitmap icon = (Bitmap)ResLibViewerImages.MapAdd.Clone();
			AddOverlayIcon(icon);
			NodeIcon = new ImageIconDrawer(icon, Symbology.GetDefaultIconSize());
		}

		/// <summary>
		/// Puts a scale bar and a scale text under the frame into the group of the frame.
		/// </summary>
		public void AddScaleBarAndTextLayers(GraphicsGroupLayer group)
		{
			if (Envelope == null) return;
			Extent frame = Envelope.Extent;
			double height = 0.03;
			// Layout Y grows upward here, as the drawing code treats Max.Y as the top. The bar
			// therefore sits one height below the frame, is one height tall and spans the left
			// third of the frame. The text is anchored 1.5 heights below the frame, a quarter of
			// the width in from its right edge.
			var scalebar = new ScalebarLayer(Main, "Scalebar", new DEnvelope(new Extent(frame.Min.X, frame.Min.Y - 2 * height, frame.Min.X + frame.Width / 3, frame.Min.Y - height), null), this);
			var scaleText = new ScaleTextLayer(Main, ResLibViewerStrings.MapScale, new DPoint(new DVector2(frame.Max.X - frame.Width / 4, frame.Min.Y - 1.5 * height), null), new Symbology(), this);
			group.SubNodes.Add(scalebar);
			group.SubNodes.Add(scaleText);
		}

		#endregion

		#region Map extent

		/// <summary>
		/// MapControlExtent widened around its centre to the aspect ratio of the frame.
		/// </summary>
		private Extent GetFittedMapExtent()
		{
			Extent ext = mapControlExtent;
			if (Envelope == null || ext.isEmpty) return ext;
			Extent frame = Envelope.Extent;
			if (frame.Width <= 0 || frame.Height <= 0) return ext;
			double ratio = frame.Height / frame.Width;
			// The extent only ever grows, never shrinks. Example: a frame 0.4 by 0.2 gives a ratio
			// of 0.5, so a 100 by 100 extent becomes max(100, 100 / 0.5) = 200 wide and 100 tall.
			double width = Math.Max(ext.Width, ext.Height / ratio);
			double height = width * ratio;
			DVector2 center = ext.Center;
			return new Extent(center.X - width / 2, center.Y - height / 2, center.X + width / 2, center.Y + height / 2);
		}

		/// <summary>
		/// The map position under a layout position.
		/// </summary>
		public DVector2 GetMapControlMapPoint(DVector2 layoutPos)
		{
			Extent fitted = GetFittedMapExtent();
			Extent frame = Envelope!.Extent;
			// One factor works for both axes because the fitted extent has the frame's aspect
			// ratio. The envelope must be set before calling this.
			double factor = fitted.Width / frame.Width;
			return new DVector2(fitted.Min.X + (layoutPos.X - frame.Min.X) * factor, fitted.Min.Y + (layoutPos.Y - frame.Min.Y) * factor);
		}

		/// <summary>
		/// The map extent under a layout extent.
		/// </summary>
		public Extent GetMapControlMapExtent(Extent layoutExtent)
		{
			// Both corners go through the same linear mapping as single points, so the extent
			// keeps the layout extent's orientation.
			DVector2 min = GetMapControlMapPoint(layoutExtent.Min);
			DVector2 max = GetMapControlMapPoint(layoutExtent.Max);
			return new Extent(min.X, min.Y, max.X, max.Y);
		}

		public void SetMapControlExtentWithUndo(Extent extent)
		{
			// The old extent must be stored before it is overwritten, because this operation is
			// what undo restores.
			Main.UndoRedoManager.AddUndo(new MapControlExtentOperation(this, mapControlExtent));
			MapControlExtent = extent;
			Main.RefreshMaps(UsedDrawPhases);
		}

		private sealed class MapControlExtentOperation : SimpleUndoRedoOperation
		{
			public readonly Extent Extent;

			public MapControlExtentOperation(ICanUndoRedo relatedObj, Extent extent) : base(relatedObj)
			{
				Extent = extent;
			}
		}

		/// <summary>
		/// A stored extent is set back with undo, so that undoing it records the redo.
		/// </summary>
		public override bool PerformChange(IUndoRedoOperation operation)
		{
			if (operation is MapControlExtentOperation extentOperation)
			{
				SetMapControlExtentWithUndo(extentOperation.Extent);
				return true;
			}
			return base.PerformChange(operation);
		}

		private double GetPaperWidthInMeters()
		{
			// A result of 0 means no scale can be derived, and MapScale returns 0 or ignores a set
			// in that case.
			if (Envelope == null || Main.RootLayer is not LayoutLayer layout) return 0;
			// the page is one unit wide and PageWidth inches long
			return Envelope.Extent.Width * layout.PageWidth * 0.0254;
		}

		private double GetMetersPerMapUnit()
		{
			ISpatRef? spatRef = MapControl?.Main.SpatialReference;
			// For a geographic reference, one degree counts as that many metres whatever the
			// latitude. Otherwise, or when no map control is found, one map unit counts as one
			// metre.
			return spatRef != null && spatRef.IsGeographic() ? MetersPerDegree : 1;
		}

		#endregion

		#region Drawing

		public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Envelope == null || !nodeStates.IsChecked(this)) return;
				Extent frame = Envelope.Extent;
				// The frame's top-left is (Min.X, Max.Y) in map terms, because pixel Y runs
				// downward. Math.Min and Math.Abs make the rectangle valid whatever the
				// orientation.
				mapInfo.MapToPixel(frame.Min.X, frame.Max.Y, out int x0, out int y0);
				mapInfo.MapToPixel(frame.Max.X, frame.Min.Y, out int x1, out int y1);
				var rect = new Rectangle(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0));
				MapControl? mapControl = MapControl;
				Extent fitted = GetFittedMapExtent();
				if (mapControl != null && rect.Width > 0 && rect.Height > 0 && !fitted.isEmpty)
				{
					// The nested map is drawn for the fitted extent at the frame's pixel size,
					// keeping the output DPI so line widths and labels scale like the rest of the
					// page.
					var frameInfo = new DrawMapInfo(fitted, rect.Width, rect.Height, mapControl.Main.SpatialReference, fitted, mapInfo.DPI);
					var settings = DrawMapSettings.CreateDefault(mapControl, false, null);
					if (renderer.Flags.RasterizeMapControlLayer)
					{
						using RenderingTarget target = DrawMapHelpers.DrawMapToBitmap(settings, frameInfo, false, true);
						// In the rasterized path, the map is first drawn to its own bitmap at the
						// frame's pixel size, then drawn into the rectangle with bilinear
						// interpolation.
						target.Bitmap.DrawImage(renderer, rect, ImageInterpolationMode.Bilinear);
					}
					else
					{
						// Labels must be placed before the map is drawn, since they are drawn
						// together with the map. The renderer's clip and transform are then
						// narrowed to the frame and put back in the finally block, so the other
						// layers draw unaffected even if drawing the map throws.
						var labelManager = new LabelManager(settings.CacheInstance, frameInfo, renderer.Flags, settings.LabelManagerMode, settings.LabelShiftStepSize, settings.PossibleLabelShifts);
						settings.MapLayer.PlaceLabels(settings.NodeStates, labelManager);
						Region oldClip = renderer.Clip;
						var oldTransform = renderer.Transform;
						renderer.IntersectClip(rect);
						renderer.TranslateTransform(rect.X, rect.Y);
						try
						{
							DrawMapHelpers.DrawMapToRenderer(settings, frameInfo, renderer, labelManager);
						}
						finally
						{
							renderer.Transform = oldTransform;
							renderer.Clip = oldClip;
						}
					}
				}
				// The outline is drawn after the map so it lies on top, and it is drawn even when
				// the map control is missing or the extent is empty.
				renderer.DrawGeometry(Envelope, mapInfo, symbology);
			}
			catch (Exception ex)
			{
				// Drawing errors go to OnDrawException instead of leaving this method.
				OnDrawException(ex);
			}
		}

		public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Envelope != null && IsSelected && nodeStates.IsChecked(this))
					renderer.DrawGeometry(Envelope, mapInfo, Main.ViewingSettings.SelectedSymbology, 1);
			}
			catch (Exception ex)
			{
				OnDrawException(ex);
			}
		}

		public override Extent GetMapExtent(ILayerCheckStateProvider? nodeStates)
		{
			// A null state provider counts as checked. The extent returned is the frame's layout
			// rectangle, not the map extent it shows.
			if ((nodeStates is null || nodeStates.IsChecked(this)) && Envelope != null) return Envelope.Extent;
			return Extent.Empty;
		}

		#endregion

		public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Polygon;

		#region Xml

		public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
		{
			XmlNode xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
			// The extent is wrapped in an envelope so the shared envelope writer can store it.
			XmlHelper.exportDEnvelope(exportSettings, XmlDoc, xmlNode, "MapControlExtent", new DEnvelope(mapControlExtent, null));
			return xmlNode;
		}

		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string name = ResLibGoStrings.unnamed;
			XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
			DEnvelope envelope = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();
			// The constructor takes its starting extent from whichever map control has index 0 at
			// import time. That extent is kept only if the XML holds no MapControlExtent.
			var layer = new MapControlLayer(importSettings.Main, name, envelope, 0);
			layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
			DEnvelope? mapExtent = null;
			if (XmlHelper.importOptionalDEnvelope(importSettings, xmlNode, "MapControlExtent", ref mapExtent, errorLogger) && mapExtent != null)
				layer.MapControlExtent = mapExtent.Extent;
			return layer;
		}

		#endregion

		/// <summary>
		/// This layer cannot be exported to KML. Its KML style export throws and its graphics
		/// export returns null.
		/// </summary>
		public override bool AllowKmlExport => false;

		protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

		public override XmlNode? ExportGraphicsToKml(KmlExport kmlExport)
		{
			return null;
		}

		public override bool AllowGpkgShapeExport => false;
	}
}
