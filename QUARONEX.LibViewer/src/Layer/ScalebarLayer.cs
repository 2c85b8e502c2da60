/*
 * Two map decoration layers are tied to a map control layer: a scalebar drawn inside a rectangular
 * envelope, and a text label that shows the map control's current scale. Both find that map
 * control layer lazily. They use the cached field first, then a lookup by the stored LayerGuid,
 * and finally the manager's first MapControlLayer, whose GUID is then saved. The scalebar's width
 * comes from the envelope's extent mapped into the map control. When a spatial reference is set,
 * the width is a great-circle distance instead. On XML import, each layer is constructed and its
 * properties are read. The link GUID is then taken from a cached GUID or from an optional UID
 * value.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
	/// <summary>
	/// Draws a scalebar whose geometry is a DEnvelope; any other geometry type leaves it undrawn,
	/// and it then reports an empty extent.
	/// </summary>
	public sealed class ScalebarLayer : GraphicsElementLayer
	{
		#region Properties

		/// <summary>
		/// A sort index of 4.1 puts this layer directly before ScaleTextLayer's 4.2.
		/// </summary>
		public override decimal SortIndex => (decimal)4.1;

		#region MapControlLayer
		private MapControlLayer? mapControlLayer;

		public MapControlLayer? MapControlLayer
		{
			get
			{
				// The layer is resolved from the stored GUID first; if that finds nothing or no
				// GUID is set, it falls back to the first MapControlLayer known to Main.
				if (mapControlLayer is null)
				{
					if (MapControlLayerGuid != null) mapControlLayer = MapControlLayerGuid.GetLayer<MapControlLayer>(Main);
					if (mapControlLayer is null)
					{
						mapControlLayer = Main.GetFirstLayer<MapControlLayer>();
						if (mapControlLayer != null)
						{
							// The fallback's GUID is recorded so the link is kept in the PropGrid
							// property.
							MapControlLayerGuid = new LayerGuid(mapControlLayer);
						}
					}
				}
				return mapControlLayer;
			}
		}

		[PropGrid]
		[Browsable(false)]
		public LayerGuid? MapControlLayerGuid { get; set; }

		#endregion

		/// <summary>
		/// Defaults to automatic step sizing, in which DrawScalebar receives a null step size.
		/// </summary>
		private bool automatic = true;

		[PropGrid]
		[Category("Steps")]
		public bool Automatic
		{
			get { return automatic; }
			set
			{
				automatic = value;
				// This reads the cached field rather than the resolving property, so if no map
				// control layer has been resolved yet, switching to manual leaves StepSize
				// unchanged.
				if (!automatic && mapControlLayer != null)
				{
					double width = mapControlLayer.GetMapControlMapExtent(Envelope.Extent).Width;
					if (mapControlLayer.MapControl.MapInfo.SpatRef != null && mapControlLayer.MapControl.MapInfo.SpatRef.IsGeographic())
					{
						// For geographic reference systems, the width is multiplied by a fixed
						// factor before the step size is derived from it.
						width *= 111319.49079327358;
					}
					// Example: a width of 5000 gives log10 of about 3.7, which rounds to 4, so
					// StepSize becomes 10^3 = 1000, one tenth of the rounded power of ten.
					int factor = (int)System.Math.Round(System.Math.Log10(width));

					StepSize = (int)System.Math.Pow(10, factor - 1);
				}
			}
		}

		/// <summary>
		/// This is null when Geometry is not a DEnvelope; the four bound properties then read 0 and
		/// ignore writes.
		/// </summary>
		private DEnvelope? Envelope
		{
			get { return Geometry as DEnvelope; }
		}

		[PropGrid]
		[Category("Steps")]
		public int StepSize { get; set; }

		[PropGrid]
		[Category("Geometry")]
		[NotImportable]
		[NotExportable]
		public double XMin
		{
			get
			{
				if (Envelope == null) return 0;
				return Envelope.XMin;
			}
			set
			{
				if (Envelope != null)
				{
					// The check is strict, so a minimum equal to the current maximum is rejected
					// too; on success, a builder copy with the new minimum replaces Geometry.
					if (value >= Envelope.XMax) throw new System.Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
					DEnvelopeBuilder builder = Envelope.CreateEnvelopeBuilder();
					builder.Extent.Min.X = value;
					Geometry = builder.BuildEnvelope();
				}
			}
		}

		[PropGrid]
		[Category("Geometry")]
		[NotImportable]
		[NotExportable]
		public double YMin
		{
			get
			{
				if (Envelope == null) return 0;
				return Envelope.YMin;
			}
			set
			{
				if (Envelope != null)
				{
					if (value >= Envelope.YMax) throw new System.Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
					DEnvelopeBuilder builder = Envelope.CreateEnvelopeBuilder();
					builder.Extent.Min.Y = value;
					Geometry = builder.BuildEnvelope();
				}
			}
		}

		[PropGrid]
		[Category("Geometry")]
		[NotImportable]
		[NotExportable]
		public double XMax
		{
			get
			{
				if (Envelope == null) return 0;
				return Envelope.XMax;
			}
			set
			{
				if (Envelope != null)
				{
					// The same rule applies from the other side: a maximum equal to or below the
					// current minimum throws with the same message.
					if (value <= Envelope.XMin) throw new System.Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
					DEnvelopeBuilder builder = Envelope.CreateEnvelopeBuilder();
					builder.Extent.Max.X = value;
					Geometry = builder.BuildEnvelope();
				}
			}
		}

		[PropGrid]
		[Category("Geometry")]
		[NotImportable]
		[NotExportable]
		public double YMax
		{
			get
			{
				if (Envelope == null) return 0;
				return Envelope.YMax;
			}
			set
			{
				if (Envelope != null)
				{
					if (value <= Envelope.YMin) throw new System.Exception(ResLibViewerStrings.MinHasToBeSmallerThanMax);
					DEnvelopeBuilder builder = Envelope.CreateEnvelopeBuilder();
					builder.Extent.Max.Y = value;
					Geometry = builder.BuildEnvelope();
				}
			}
		}

		[PropGrid]
		[Category("Symbology")]
		public bool LineStyle { get; set; }
		#endregion


		#region Constructor

		/// <summary>
		/// Passes false to the base and sets a default black fill and line symbology with labels
		/// enabled.
		/// </summary>
		public ScalebarLayer(MapViewerManager main, string name, DEnvelope envelope, MapControlLayer? mapControlLayer) : base(main, name, envelope, false)
		{
			this.mapControlLayer = mapControlLayer;
			// Caches the map control layer's GUID, creating one if needed.
			if (mapControlLayer != null) SetCachedGuid(mapControlLayer.GetOrCreateGuid());
			symbology = new Symbology()
			{
				FillBrush          = FillBrush.CreateSolid("Black", null, System.Drawing.Color.Black),
				LinePen            = MultiPen.CreateSimplePen("Black", null, System.Drawing.Color.Black),
				ShowLabel          = true
			};
			UpdateLayerIcon();
		}

		public override void UpdateLayerIcon()
		{
            // The resource image is cloned so that adding the overlay does not draw onto the
            // shared bitmap.
            Bitmap icon = (Bitmap)ResLibViewerImages.Scalebar.Clone();
            AddOverlayIcon(icon);
            NodeIcon = new ImageIconDrawer(icon, Symbology.GetDefaultIconSize());
		}
		#endregion

		protected override void UpdatePropertyVisibilityInternal()
		{
			base.UpdatePropertyVisibilityInternal();
			// StepSize is editable only in manual mode; ShowLabel and Text are always hidden for
			// this layer.
			propBag["StepSize"].Browsable = !automatic;
			propBag["ShowLabel"].Browsable = false;
			propBag["Text"     ].Browsable = false;
		}

		#region Drawing

		public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Envelope != null && nodeStates.IsChecked(this))
				{
					// Without a resolvable map control layer, there is no width to measure, so
					// nothing is drawn.
					if (MapControlLayer == null) return;
					Extent mapControlEnvelope = MapControlLayer.GetMapControlMapExtent(Envelope.Extent);
					double width  = mapControlEnvelope.Width;
					if (MapControlLayer.MapControl.MapInfo.SpatRef != null)
					{
						// With a spatial reference, the width is replaced by the great-circle
						// distance of a horizontal line at the map control's center Y, spanning
						// the envelope's mapped min and max X.
						width = SpatRefHelpers.GetGreatCircleDistance(new DLine([new DVector2(mapControlEnvelope.Min.X, MapControlLayer.MapControlExtent.Center.Y), new DVector2(mapControlEnvelope.Max.X, MapControlLayer.MapControlExtent.Center.Y)], MapControlLayer.MapControl.MapInfo.SpatRef));
					}
					// A zero or negative width skips drawing entirely.
					if (width > 0)
					{
						if (automatic)
						{
							renderer.DrawScalebar(mapInfo, width, null, Envelope.Extent, symbology, LineStyle, Color.Transparent);
                        }
                        else
						{
							renderer.DrawScalebar(mapInfo, width, StepSize, Envelope.Extent, symbology, LineStyle, Color.Transparent);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Drawing errors go to OnDrawException instead of propagating to the renderer.
				OnDrawException(ex);
			}
		}

		/// <summary>
		/// Draws the selectable vector objects of this layer to a Selections Image.
		/// </summary>
		public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Envelope != null && IsSelected && nodeStates.IsChecked(this))
				{
					// The envelope is outlined with the viewer's selection symbology only while
					// the layer is both selected and checked.
					renderer.DrawGeometry(Envelope, mapInfo, Main.ViewingSettings.SelectedSymbology, 1);
				}
			}
			catch (System.Exception ex)
			{
				OnDrawException(ex);
			}
		}

		public override Extent GetMapExtent(ILayerCheckStateProvider? nodeStates)
		{
			// A null nodeStates counts as checked, so the extent is returned regardless of check
			// state.
			if (nodeStates is null || nodeStates.IsChecked(this))
			{
				if (Envelope != null) return Envelope.Extent;
			}
			return Extent.Empty;
		}

		#endregion

		public override void OnNodeIconDoubleClick(IMapControl mapControl)
		{
			if (SupportsPropBag) Main.ShowLayerProperties(this);
		}

		public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.FillAndLine;

		#region Load from xml

		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			// The name defaults to "Scalebar" and can be replaced by the Name attribute.
			string name = "Scalebar";
			XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
			DEnvelope? envelope = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();
			// No map control layer is passed, so the link is resolved later from
			// MapControlLayerGuid or the first available map control layer.
			var root = new ScalebarLayer(importSettings.Main, name, envelope, null);
			root.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
			// A cached GUID left after the property import is moved into MapControlLayerGuid and
			// then cleared.
			if (root.MapControlLayerGuid is null && root.GetCachedGuid() is not null)
			{
				root.MapControlLayerGuid = new LayerGuid(root.GetCachedGuid().Value);
				root.SetCachedGuid(null);
			}
			if (root.MapControlLayerGuid is null)
			{
				string uidStr = null;
				// As a last source, an optional UID value is used; a missing or unparsable value
				// leaves the GUID null.
				if (XmlHelper.importOptionalValue(importSettings, xmlNode, "UID", ref uidStr, errorLogger))
				{
					if (Guid.TryParse(uidStr, out Guid uid))
					{
						root.MapControlLayerGuid = new LayerGuid(uid);
					}
				}
			}
			return root;
		}
		#endregion


		/// <summary>
		/// KML and GeoPackage/shape export are disabled, and requesting a KML style throws
		/// NotSupportedException.
		/// </summary>
		public override bool AllowKmlExport => false;

		protected override string ExportKmlStyle(KmlExport kmlExport) => throw new NotSupportedException();

		public override XmlNode? ExportGraphicsToKml(KmlExport kmlExport)
		{
			return null;
		}

		public override bool AllowGpkgShapeExport => false;
	}

	/// <summary>
	/// A text label whose displayed string is always the linked map control's formatted scale, not
	/// the stored Text.
	/// </summary>
	public sealed class ScaleTextLayer : TextLayer
	{
		#region Properties

		public override decimal SortIndex => (decimal)4.2;

		/// <summary>
		/// This layer is marked as not sendable.
		/// </summary>
		public override bool IsSendable => false;


		#region MapControlLayer
		private MapControlLayer? mapControlLayer;

		public MapControlLayer MapControlLayer
		{
			get
			{
				if (mapControlLayer is null)
				{
					if (MapControlLayerGuid != null) mapControlLayer = MapControlLayerGuid.GetLayer<MapControlLayer>(Main);
					if (mapControlLayer is null)
					{
						mapControlLayer = Main.GetFirstLayer<MapControlLayer>();
						if (mapControlLayer != null)
						{
							MapControlLayerGuid = new LayerGuid(mapControlLayer);
						}
					}
				}
				return mapControlLayer;
			}
		}

		[PropGrid]
		[Browsable(false)]
		public LayerGuid? MapControlLayerGuid { get; set; }

		#endregion

		public override bool CanRotate => false;

		#endregion

		[PropGrid]
		[Category("MapScale")]
		public int MapScale
		{
			// Reads 0 when no map control layer can be resolved.
			get
			{
				if (MapControlLayer == null) return 0;
				return MapControlLayer.MapScale;
			}
			set
			{
				if (MapControlLayer != null)
				{
					// Setting the scale changes the map control itself and refreshes the maps for
					// that layer's draw phases; with no layer resolved, the write is ignored.
					MapControlLayer.MapScale = value;
					Main.RefreshMaps(MapControlLayer.UsedDrawPhases);
				}
			}
		}

		#region Constructor

		public ScaleTextLayer(MapViewerManager main, string name, DPoint point, Symbology symbology, MapControlLayer mapControlLayer) : base(main, name, point, symbology)
		{
			this.mapControlLayer = mapControlLayer;
			if (mapControlLayer != null) SetCachedGuid(mapControlLayer.GetOrCreateGuid());
		}
		#endregion

		#region Dragging

		/// <summary>
		/// Drag and drop in the layer tree is allowed exactly when the layer is adjustable.
		/// </summary>
		public override bool IsNodeDragDropAllowed
		{
			get { return IsLayerAdjustable; }
		}
		#endregion

		public override DEnvelope? GetTextEnvelope(SymbolCacheInstance cacheInstance, DrawMapInfo? mapInfo)
		{
			// The envelope is measured for the scale string, so it changes size whenever the map
			// scale changes.
			return GetTextEnvelope(cacheInstance, mapInfo, GetScale());
		}

		public override DGeometry GetHitTestGeometry(DrawMapInfo mapInfo)
		{
			// Without draw info, the raw point geometry is used for hit tests.
			if (mapInfo is null) return Geometry;
			return GetDrawnTextHitTestGeometry(mapInfo, GetScale());
		}

		protected override PropBag createPropBag()
		{
			return base.createPropBag();
		}

		protected override void UpdatePropertyVisibilityInternal()
		{
			base.UpdatePropertyVisibilityInternal();
			propBag["Text"].Browsable = false;
			propBag["Text"].Browsable = false;
		}

		public override void UpdateLayerIcon()
		{
            Bitmap icon = (Bitmap)ResLibViewerImages.ScaleText.Clone();
            AddOverlayIcon(icon);
            NodeIcon = new ImageIconDrawer(icon, Symbology.GetDefaultIconSize());
		}

		private string GetScale()
		{
			// Returns "Undefined" when there is no map control layer to take the scale from.
			if (MapControlLayer == null) return "Undefined";
			return Rendering.MapScale.ScaleToString(MapControlLayer.MapScale);
		}

		#region Drawing

		public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Point != null && nodeStates.IsChecked(this))
				{
					// The anchor point is converted to pixel coordinates, and the label is drawn
					// there with the current scale text.
					mapInfo.MapToPixel(Point.X, Point.Y, out int x, out int y);
					renderer.DrawLabel(GetScale(), x, y, mapInfo, symbology);
				}
			}
			catch (System.Exception ex)
			{
				OnDrawException(ex);
			}
		}

		/// <summary>
		/// Disentangling is turned off for this label.
		/// </summary>
		public override bool AllowDisentangle => false;
		#endregion

		#region Load from xml

		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string name = "ScaleText";
			XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
			// The geometry is cast with as, so a non-point geometry produces a null point.
			DPoint? point = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPoint;
			// Symbology and map control layer are both passed as null; the link is then restored
			// from the imported GUID data below.
			var root = new ScaleTextLayer(importSettings.Main, name, point, null, null);
			root.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
			if (root.MapControlLayerGuid is null && root.GetCachedGuid() is not null)
			{
				root.MapControlLayerGuid = new LayerGuid(root.GetCachedGuid().Value);
				root.SetCachedGuid(null);
			}
			if (root.MapControlLayerGuid is null)
			{
				string uidStr = null;
				if (XmlHelper.importOptionalValue(importSettings, xmlNode, "UID", ref uidStr, errorLogger))
				{
					if (Guid.TryParse(uidStr, out Guid uid))
					{
						root.MapControlLayerGuid = new LayerGuid(uid);
					}
				}
			}
			return root;
		}
		#endregion

		#region KML export

		/// <summary>
		/// KML export produces no node for this layer.
		/// </summary>
		public override XmlNode? ExportGraphicsToKml(KmlExport kmlExport)
		{
			return null;
		}

		#endregion
	}
}
