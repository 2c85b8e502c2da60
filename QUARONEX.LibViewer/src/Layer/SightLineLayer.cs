/*
 * Shows a line of sight between two map points as a layer: the geometry is cut down to one
 * two-point segment, and that segment is sampled against DEM heights to split it into a visible
 * part and a hidden part. GetLineParts computes the split on first use and caches it until the
 * geometry, either height or the height mode changes, or a reload is asked for. 2D drawing, info
 * geometry, the world bounding box, 3D rendering and 3D picking all read that cached pair. The 3D
 * path keeps one GPU line mesh per part and rebuilds it whenever the cached part object is
 * replaced or the buffers are released.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using BoundingBox = Vortice.Mathematics.BoundingBox;
using Color = System.Drawing.Color;
using DPolyline = QUARONEX.LibGo.Vector.DPolyline;
using DLine = QUARONEX.LibGo.Vector.DLine;

namespace QUARONEX.LibViewer.Layer
{
	public class SightLineLayer : GraphicsElementLayer
	{
		public override decimal SortIndex => 6.95m;

		/// <summary>
		/// Heights default to the viewer's eye and target heights, and both are treated as relative
		/// to the terrain.
		/// </summary>
		public SightLineLayer(MapViewerManager main, string name, DPolyline polyline) :
			this(main, name, polyline, main.ViewingSettings.EyeHeight, main.ViewingSettings.TargetHeight, true) {}

		/// <summary>
		/// The three pens differ only in colour and end cap: the arrow marks the end of the line at
		/// the target.
		/// </summary>
		private readonly Symbology greenLine;
		private readonly Symbology greenLineWithArrow;
		private readonly Symbology redLineWithArrow;
		/// <summary>
		/// visibleLine, notVisibleLine and bothLines form the cached result of GetLineParts;
		/// bothLines being null is the signal to recompute, so all three must be cleared together.
		/// </summary>
		private DLine visibleLine;
		private DLine notVisibleLine;
		private DPolyline bothLines;
		private double startHeight;
		private double endHeight;
		private bool relativeHeights;
		/// <summary>
		/// One material instance serves both 3D parts; drawLine overwrites its colour before each
		/// part is drawn.
		/// </summary>
		private MaterialShaderData material;

		public SightLineLayer(MapViewerManager main, string name, DPolyline polyline, double startHeight, double endHeight,
			bool relativeHeights) : base(main, name, polyline, false)
		{
			material = new MaterialShaderData(Color3Ex.White3);
			this.startHeight = startHeight;
			this.endHeight = endHeight;
			this.relativeHeights = relativeHeights;
			UpdateLayerIcon();

			greenLine = new Symbology()
			{
				LinePen = MultiPen.Create("completelyVisible", "General", SimpleSinglePen.Create(Color.Green, 6, DashStyle.Solid, null, 0, PenAlignment.Center, new float[] { 0.3f, 0.7f }, LineCap.NoAnchor, LineCap.NoAnchor, DashCap.Flat)),
				FillBrush = FillBrush.Hollow
			};
			greenLineWithArrow = new Symbology()
			{
				LinePen = MultiPen.Create("completelyVisible", "General", SimpleSinglePen.Create(Color.Green, 6, DashStyle.Solid, null, 0, PenAlignment.Center, new float[] { 0.3f, 0.7f }, LineCap.NoAnchor, LineCap.ArrowAnchor, DashCap.Flat)),
				FillBrush = FillBrush.Hollow
			};
			redLineWithArrow = new Symbology()
			{
				LinePen = MultiPen.Create("notVisible", "General", SimpleSinglePen.Create(Color.Red, 6, DashStyle.Solid, null, 0, PenAlignment.Center, new float[] { 0.3f, 0.7f }, LineCap.NoAnchor, LineCap.ArrowAnchor, DashCap.Flat)),
				FillBrush = FillBrush.Hollow
			};
			// The layer's general symbology is a copy of the red arrow style, and ExportKmlStyle
			// uses it.
			symbology = redLineWithArrow.CreateCopy();
		}

		public override void UpdateLayerIcon()
		{
			var icon = (Bitmap)ResLibViewerImages.SightLine.Clone();
			AddOverlayIcon(icon);
			NodeIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.ImageIconDrawer(icon);
		}

		/// <summary>
		/// Drops the cached split, then reduces the geometry to a single segment from the first
		/// point to the last point of the first path. For example, a path A–B–C becomes A–C, and
		/// any extra paths are discarded.
		/// </summary>
		protected override void OnGeometryChanged(DGeometry oldGeometry)
		{
			resetLineParts();
			var pl = this.Geometry as DPolyline;
			if (pl != null)
			{
				if (pl.Lines.Length > 1)
					pl = new DPolyline(((DPolyline)this.Geometry).Lines[0]);
				if (pl.Lines[0].PointCount > 2)
					pl = new DPolyline(new DLine(ImmutableArray.Create(pl.Lines[0].Points[0], pl.Lines[0].Points[pl.Lines[0].PointCount - 1]), pl.SpatRef));
			}
			// The comparison is by reference, so any trimming leads to a reassignment, while an
			// already valid segment goes on to the base handler. A geometry that is not a polyline
			// gives pl == null, so it is replaced by null.
			if (this.Geometry != pl)
				this.Geometry = pl;
			else
				base.OnGeometryChanged(oldGeometry);
		}

		private void resetLineParts()
		{
			// Clearing the cache here makes the next GetLineParts call sample the terrain again.
			visibleLine = notVisibleLine = null;
			bothLines = null;
		}

		/// <summary>
		/// Follows the sight ray from the observer at <paramref name="start" /> to the target at
		/// <paramref name="end" /> over the terrain of the map (heights relative to the terrain
		/// where asked) in at most <paramref name="maxSamples" /> steps of about one map unit. The
		/// visible part runs up to where the terrain first rises above the ray, the hidden part from
		/// there to the target (null when the target is seen).
		/// </summary>
		public static void GetSightLine(DVector2 start, DVector2 end, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef,
			double startHeight, double endHeight, bool startRelative, bool endRelative,
			MapViewerManager main, int maxSamples, out DLine visible, out DLine notVisible)
		{
			// When a relative height is asked for but no DEM gives a value at that end, the height
			// is used as an absolute height.
			double z0 = startHeight, z1 = endHeight;
			if (startRelative && main.TryGetPointHeight(start, out double startDem))
				z0 += startDem;
			if (endRelative && main.TryGetPointHeight(end, out double endDem))
				z1 += endDem;
			double dx = end.X - start.X, dy = end.Y - start.Y;
			// The step count is the segment length rounded up, clamped to at least 2 and at most
			// maxSamples. For example, dx=3 and dy=4 give a length of 5 and 5 steps, so i=1..4
			// tests t=0.2, 0.4, 0.6 and 0.8; a 0.5-unit line gives 2 steps and tests only t=0.5.
			// Both endpoints themselves are never tested.
			int steps = (int)Math.Max(2, Math.Min(maxSamples, Math.Ceiling(Math.Sqrt(dx * dx + dy * dy))));
			DVector3 from = new DVector3(start.X, start.Y, z0);
			DVector3 to = new DVector3(end.X, end.Y, z1);
			for (int i = 1; i < steps; i++)
			{
				double t = (double)i / steps;
				var p = new DVector2(start.X + dx * t, start.Y + dy * t);
				// The ray height is interpolated linearly between the two end heights at the same
				// fraction t as the ground position.
				double rayZ = z0 + (z1 - z0) * t;
				// A sample with no DEM value counts as not blocking. The first sample where the
				// terrain lies above the ray ends the search.
				if (main.TryGetPointHeight(p, out double terrain) && terrain > rayZ)
				{
					// The split point sits on the ray at the ray's height, not on the terrain
					// surface, so both parts stay on one straight 3D line.
					var blocked = new DVector3(p.X, p.Y, rayZ);
					visible = new DLine(new List<DVector3> { from, blocked }, spatRef, true);
					notVisible = new DLine(new List<DVector3> { blocked, to }, spatRef, true);
					return;
				}
			}
			// No sample was blocked, so the whole ray is visible and there is no hidden part.
			visible = new DLine(new List<DVector3> { from, to }, spatRef, true);
			notVisible = null;
		}

		public void GetLineParts(out DLine visible, out DLine notVisible, out DPolyline both)
		{
			// The cache is filled only once per reset; later calls return the same objects, and
			// drawLine relies on that reference identity to keep its GPU meshes.
			if (bothLines == null)
			{
				// This cast assumes the geometry is a polyline; OnGeometryChanged keeps it as one
				// segment, so its start and end are the observer and the target.
				var firstPath = ((DPolyline)this.Geometry).Lines[0];
				SightLineLayer.GetSightLine(firstPath.StartPoint, firstPath.EndPoint, firstPath.SpatRef,
					startHeight, endHeight, relativeHeights, relativeHeights,
					Main, 100000, out visibleLine, out notVisibleLine);
				// The null hidden part is filtered out, so a fully visible sight line gives a
				// polyline with one path and a blocked one gives two.
				bothLines = DPolyline.Create(new[] { visibleLine, notVisibleLine }.Where(l => l != null).ToImmutableArray());
			}
			visible = visibleLine;
			notVisible = notVisibleLine;
			both = bothLines;
		}

		public override DGeometry GetInfoGeometry()
		{
			GetLineParts(out var ignore1, out var ignore2, out var both);
			return both;
		}

		public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				// Nothing is drawn unless the geometry is a polyline, the layer is checked in the
				// tree and the map scale is within the layer's range.
				if (Geometry is DPolyline && nodeStates.IsChecked(this) &&
					IsInScaleRange(mapInfo.MapScale))
				{
					var scaling = 1f;
					// With reference-scale rendering the pens grow as the map zooms in. For
					// example, a reference scale of 10000 shown at 5000 gives a scaling of 2.
					if (referenceScaleRendering)
						scaling = (float)(referenceScale / mapInfo.MapScale);
					GetLineParts(out var visible, out var notVisible, out var both);
					if (visible != null)
					{
						// The green part carries the arrow only when it reaches the target;
						// otherwise the arrow goes on the red part, which ends at the target.
						if (notVisible == null)
							renderer.DrawGeometry(visible, mapInfo, greenLineWithArrow, scaling);
						else
							renderer.DrawGeometry(visible, mapInfo, greenLine, scaling);
					}
					if (notVisible != null)
						renderer.DrawGeometry(notVisible, mapInfo, redLineWithArrow, scaling);
				}
			}
			catch (Exception ex)
			{
				// Drawing errors are passed to OnDrawException rather than escaping from the draw
				// call.
				OnDrawException(ex);
			}
		}

		/// <summary>
		/// Tries each DEM layer in the order main.DemLayers lists them, and the first one with a
		/// valid bilinear sample wins. The point is transformed by the layer's BwTransform when it
		/// has one, and then converted to pixel coordinates of the full-resolution raster.
		/// </summary>
		private static bool TryGetPointHeight(DVector2 point, MapViewerManager main, out double height)
		{
			// The out value stays 0 when no DEM gives a value.
			height = 0;
			foreach (RasterLayer dem in main.DemLayers)
			{
				DVector2 pt = point;
				if (dem.BwTransform != null)
					pt = dem.BwTransform.Transform(pt);
				DataRaster rst = dem.RasterLevels.GetFullRaster();
				pt = rst.MapToDPixel(pt);
				using (var bp = rst[0].GetPixels())
				{
					double h = bp.GetBilinear(pt.X, pt.Y);
					// A sample equal to the band's no-data value counts as missing, so the loop
					// moves on to the next DEM.
					if (h != rst[0].Info.DoubleNoDataValue)
					{
						height = h;
						return true;
					}
				}
			}

			return false;
		}

		public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (Geometry != null && IsSelected && nodeStates.IsChecked(this) &&
				  IsInScaleRange(mapInfo.MapScale))
					renderer.DrawGeometry(Geometry, mapInfo, Main.ViewingSettings.SelectedSymbology, 1);
			}
			catch (Exception ex)
			{
				OnDrawException(ex);
			}
		}

		public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
		{
			// A null nodeStates is treated as checked, so the extent is then taken from the
			// geometry alone.
			if (nodeStates == null || nodeStates.IsChecked(this))
				if (this.Geometry != null)
					return this.Geometry.Extent;
			return Extent.Empty;
		}

		protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
		{
			// Without a geometry no extra menu items are added.
			if (this.Geometry != null)
			{
				contextmenustrip.Items.Add(new ToolStripSeparator());
				contextmenustrip.Items.Add(ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, OnShowCoordinates);
				if (IsLayerAdjustable)
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());
					contextmenustrip.Items.Add(ResLibViewerStrings.Flip_Direction, ResLibViewerImages.FlipLineDirection, OnFlipLineDirection);
				}
				// Reload is offered only when the AddData extension is enabled.
				if (Main.AppConfig.IsExtensionEnabled("AddData"))
				{
					contextmenustrip.Items.Add(new ToolStripSeparator());
					contextmenustrip.Items.Add(ResLibViewerStrings.Reload_Data, ResLibViewerImages.refresh, OnReload);
				}
			}
		}

		private void OnReload(object sender, EventArgs e)
		{
			// Re-sampling is forced by dropping the cached split before the maps are redrawn, so
			// the line picks up changed terrain.
			resetLineParts();
			Main.RefreshMaps(this.UsedDrawPhases);
		}

		void OnShowCoordinates(object sender, EventArgs args)
		{
			using (var cf = new CoordinatesForm(Main, Geometry, IsLayerAdjustable, null))
			{
				if (cf.ShowDialogEx() == DialogResult.OK)
				{
					// The undo entry is recorded before the new geometry is assigned, so it holds
					// the current geometry and OrigGeometry.
					Main.UndoRedoManager.AddUndo(new GeometryChangeOperation(this, Geometry, OrigGeometry));
					this.Geometry = cf.ResultGeometry;
					Main.RefreshMaps(this.UsedDrawPhasesEx);
				}
			}
		}

		void OnFlipLineDirection(object sender, EventArgs args)
		{
			flipLineDirection();
		}

		private void flipLineDirection()
		{
			// The reversed line is built first; the heights are then swapped through the property
			// setters, which also clear the cached split, so each height stays with its end point.
			var reversedGeom = ((DPolyline)Geometry).CreateReversedPolyline();
			var oldRelHeights = StartHeight;
			StartHeight = EndHeight;
			EndHeight = oldRelHeights;
			// The flip is its own inverse, so the undo entry stores no data and PerformChange
			// simply flips again.
			Main.UndoRedoManager.AddUndo(new FlipDirectionOperation(this));
			this.Geometry = reversedGeom;
			Main.RefreshMaps(this.UsedDrawPhasesEx);
		}

		private sealed class FlipDirectionOperation : SimpleUndoRedoOperation
		{
			public FlipDirectionOperation(ICanUndoRedo relatedObj) : base(relatedObj) { }
		}

		public override bool PerformChange(IUndoRedoOperation operation)
		{
			// The base class handles the operations it knows; only FlipDirectionOperation is
			// handled here, by repeating the flip for both undo and redo.
			var performed = base.PerformChange(operation);
			if (!performed)
			{
				if (operation is FlipDirectionOperation)
				{
					flipLineDirection();
					return true;
				}
			}
			return performed;
		}

		public override SymbologyPropertyType SymbPropType
		{
			get { return SymbologyPropertyType.NoUI; }
		}

		[PropGrid, Category("Geometry")]
		public string Length
		{
			get
			{
				if (Geometry is DPolyline == false)
					return "0";
				// Falls back to the plain polyline length in map units when no metric length
				// string can be produced.
				var lengthText = SpatRefHelpers.GetMetricLengthString(Geometry, Main.FeatureEditingSettings.LengthUnit, false);
				if (string.IsNullOrEmpty(lengthText))
					lengthText = ((DPolyline)Geometry).TotalLength.ToString();
				return lengthText;
			}
		}

		[PropGrid, Category("Geometry")]
		public double StartHeight
		{
			get { return this.startHeight; }
			// Each height setter and the mode setter clear the cached split so that the next draw
			// uses the new value.
			set
			{
				this.startHeight = value;
				resetLineParts();
			}
		}

		[PropGrid, Category("Geometry")]
		public double EndHeight
		{
			get { return this.endHeight; }
			set
			{
				this.endHeight = value;
				resetLineParts();
			}
		}

		[PropGrid, Category("Geometry")]
		public bool RelativeHeights
		{
			get { return this.relativeHeights; }
			set
			{
				this.relativeHeights = value;
				resetLineParts();
			}
		}

		protected override string ExportKmlStyle(KmlExport kmlExport)
		{
			return kmlExport.ExportPolylineStyle(symbology);
		}

		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			var name = ResLibGoStrings.unnamed;
			XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
			var polyline = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPolyline;
			var layer = new SightLineLayer(importSettings.Main, name, polyline);
			layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
			return layer;
		}

		public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
		{
			var name = kmlImport.GetNodeName(node, errorLogger);
			var polyline = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPolyline;
			var layer = new SightLineLayer(kmlImport.MapViewerManager, name, polyline);
			layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
			string description = null;
			if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
				layer.Description = description;
			return layer;
		}

		public override bool CanDraw3D => true;
		public override bool IsSendable => true;

		[PropGrid, NotExportable, Browsable(false), Category("Symbology3D")]
		public bool UseSimpleLines
		{
			get { return false; }
			// The getter always returns false; setting true selects pixel-width lines and setting
			// false selects scene-scaled lines.
			set { SizeUnit = value ? QUARONEX.LibGo.Drawing.Vector.SizeUnit.Pixel : QUARONEX.LibGo.Drawing.Vector.SizeUnit.Scene; }
		}

		[PropGrid, Category("Symbology3D")]
		public SizeUnit SizeUnit
		{
			get { return this.sizeUnit; }
			set
			{
				// The 3D resources are released only on a real change, since the line meshes are
				// built with a pixel-mode flag and must be created again for a new mode.
				if (this.sizeUnit != value)
				{
					this.sizeUnit = value;
					tryDisposeResources();
				}
			}
		}
		public SizeUnit sizeUnit = QUARONEX.LibGo.Drawing.Vector.SizeUnit.Pixel;

		[PropGrid, NumberEditorInfo(0, 1000, 2), Category("Symbology3D")]
		public float SizeMeter
		{
			get { return this.sizeMeter; }
			set { sizeMeter = value; }
		}
		protected float sizeMeter = 10;

		[PropGrid, NumberEditorInfo(0, 100, 2), Category("Symbology3D")]
		public float SizeScene
		{
			get { return this.sizeScene; }
			set { sizeScene = value; }
		}
		protected float sizeScene = 2;

		[PropGrid, Category("Symbology3D")]
		public bool Shading
		{
			get { return this.shading; }
			set { shading = value; }
		}
		protected bool shading = true;

		[PropGrid, NotExportable, Browsable(false), Category("Symbology3D")]
		public float LineWidth
		{
			// LineWidth is another name for SizeScene.
			get { return SizeScene; }
			set { SizeScene = value; }
		}

		protected override void UpdatePropertyVisibilityInternal()
		{
			base.UpdatePropertyVisibilityInternal();
			// The 3D size properties are shown only while the 3D viewer is open. SizeMeter and
			// SizeScene appear only for their own unit, and Shading only for tube modes, because
			// pixel lines are drawn without light.
			var viewOpen = Main.Is3dViewerOpen;
			propBag["SizeUnit"].Browsable = viewOpen;
			propBag["SizeMeter"].Browsable = viewOpen && SizeUnit == SizeUnit.Meter;
			propBag["SizeScene"].Browsable = viewOpen && SizeUnit == SizeUnit.Scene;
			propBag["Shading"].Browsable = viewOpen && SizeUnit != SizeUnit.Pixel;
		}

		/// <summary>
		/// The local box is padded by half the line width so thick tubes are neither culled nor
		/// missed by picking. For example, Meter mode with SizeMeter 10 gives an expansion vector
		/// of 5. Pixel mode leaves size at 0 and adds no padding.
		/// </summary>
		public BoundingBox GetLocalBBox(ViewSettings view)
		{
			var bbox = this.WorldBBox;
			if (!bbox.isEmpty)
			{
				var localBBox = view.Transform.getLocalFromWorld(view.vOrigin, WorldBBox);
				float size = 0;
				if (sizeUnit == SizeUnit.Meter)
					size = sizeMeter;
				else if (sizeUnit == SizeUnit.Scene)
					size = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;
				var expansion = new Vector3(0.5f * size);
				localBBox = localBBox.Expanded(expansion);
				return localBBox;
			}
			else
				return BoundingBoxEx.Empty;
		}

		public override DBoundingBox WorldBBox
		{
			get
			{
				// The world box is the union of the two parts' 3D boxes, so it includes the
				// computed end heights; it stays empty when neither part exists.
				var bbox = DBoundingBox.Empty;
				GetLineParts(out var visible, out var notVisible, out var both);
				if (visible != null || notVisible != null)
				{
					DBoundingBox tmp;
					if (visible != null)
					{
						tmp = visible.GetBoundingBox();
						bbox.Union(ref tmp);
					}
					if (notVisible != null)
					{
						tmp = notVisible.GetBoundingBox();
						bbox.Union(ref tmp);
					}
				}
				return bbox;
			}
		}

		private DLine visibleLineCached;
		private DLine notVisibleLineCached;
		/// <summary>
		/// One mesh per part, each paired with the DLine instance it was built from.
		/// </summary>
		private IDrawableMesh visibleLineVb;
		private IDrawableMesh notVisibleLineVb;

		protected override void disposeResources()
		{
			disposeLineBuffers();
		}

		void disposeLineBuffers()
		{
			MiscHelpers.Dispose(ref visibleLineVb);
			MiscHelpers.Dispose(ref notVisibleLineVb);
		}

		public override void LocalScalingChanged()
		{
			base.LocalScalingChanged();
			// A change of local scaling invalidates the meshes, which are built in local
			// coordinates, so they are released and rebuilt on the next render.
			disposeLineBuffers();
		}

		protected override void render(ViewSettings view, ID3D11DeviceContext context)
		{
			// The sight line casts no shadow, so the shadow-map pass is skipped.
			if (view.vpType == VPType.vpShadowMap)
				return;
			var localBBox = GetLocalBBox(view);
			// Culling uses the padded local box, so a tube that only pokes into the view is still
			// drawn.
			if (!Collision.FrustumIntersectsBox(view.Frustum, localBBox))
				return;
			GetLineParts(out var visible, out var notVisible, out var both);
			// The selection colour replaces the green and red colours on both parts while the
			// layer is selected.
			drawLine(view, context, visible, isSelected ? view.RenderOptions.SelectedColor : Color3Ex.Green3, ref visibleLineCached, ref visibleLineVb);
			drawLine(view, context, notVisible, isSelected ? view.RenderOptions.SelectedColor : Color3Ex.Red3, ref notVisibleLineCached, ref notVisibleLineVb);
		}

		private void drawLine(ViewSettings view, ID3D11DeviceContext context, DLine line, Color3 mainColor, ref DLine cachedLine, ref IDrawableMesh cachedVb)
		{
			// A new DLine object means GetLineParts recomputed the split, so the old mesh is
			// released and the world box is invalidated if needed. A null line also releases the
			// mesh, as happens when a sight line becomes fully visible.
			if (!ReferenceEquals(line, cachedLine))
			{
				MiscHelpers.Dispose(ref cachedVb);
				cachedLine = line;
				if (line != null)
					view.Transform.InvalidateWorldBBoxIfNeeded(line.GetBoundingBox());
			}

			if (line != null)
			{
				// The mesh is built relative to the line's start point, and the world matrix moves
				// that start point into local view space.
				var origin = line.StartPoint3D;
				view.Content.SharedShaderParameters.SetWorldMatrix(context, view.Transform.getLocalFromWorld(view.vOrigin, origin));
				material.AlbedoFactor = mainColor;
				view.Content.SharedShaderParameters.Material.SetValue(context, material);

				if (cachedVb == null)
					cachedVb = view.Content.CreateLineDrawableMesh(view.Transform, origin, line, sizeUnit == SizeUnit.Pixel, out var vertices);
				// Pixel lines use a fixed screen width and are drawn without light, shadow or
				// viewshed.
				if (sizeUnit == SizeUnit.Pixel)
				{
					cachedVb.SetShaders(context, view.EffectMode.NoLight().NoShadowOrViewshed());
					cachedVb.Draw(context);
				}
				else
				{
					// The shader radius is half the width in the chosen unit. For example, Scene
					// mode with SizeScene 2 and a LoadedLocalExtentMaxLenThousands of 5 gives a
					// width of 10 and a radius of 5.
					float radius = 0;
					if (sizeUnit == SizeUnit.Meter)
						radius = sizeMeter;
					else if (sizeUnit == SizeUnit.Scene)
						radius = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;
					view.Content.EffectPointNLines.Data.SetValue(context, new PointNLinesShaderData() { Radius = 0.5f * radius });
					// Tube lines may use light, depending on Shading, and are drawn double-sided.
					cachedVb.SetShaders(context, view.EffectMode.WithLight(shading).NoShadowOrViewshed().AsDoubleSidedInconsistent());
					cachedVb.Draw(context);
				}
			}
		}

		public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out QUARONEX.LibViewer.View3D.Helpers.IntersectInformation closestii)
		{
			var localBBox = GetLocalBBox(view);
			var localRay = view.Transform.getLocalFromWorld(view.vOrigin, ray);
			// A quick reject: rays that miss the padded box, or hit it more than one ray length
			// away, give no hit without testing the tubes.
			if (!Collision.RayIntersectsBox(localRay, localBBox, out var rayDist) || rayDist > 1)
				return BaseLayer.NoIntersection(out closestii);
			this.GetLineParts(out var visible, out var notVisible, out var both);
			closestii = IntersectInformation.NoIntersection;
			// In pixel mode the pick width is two pixels, converted into local units by
			// GetToPixelFactor.
			float lineWidth;
			if (sizeUnit == SizeUnit.Meter)
				lineWidth = sizeMeter;
			else if (sizeUnit == SizeUnit.Scene)
				lineWidth = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;
			else
				lineWidth = 2 * view.GetToPixelFactor(localBBox);
			// The visible part is tested first, and either part counts as a hit on the whole
			// layer; closestii is updated by the tube test.
			if ((visible != null) && IntersectionHelpers.IntersectPathTube(view,
				view.Transform, visible, localRay, 0.5f * lineWidth, sizeUnit == SizeUnit.Pixel, false, 0,
				ref closestii, null, out _))
				return this;
			if ((notVisible != null) && IntersectionHelpers.IntersectPathTube(view,
				view.Transform, notVisible, localRay, 0.5f * lineWidth, sizeUnit == SizeUnit.Pixel, false, 0,
				ref closestii, null, out _))
				return this;
			return BaseLayer.NoIntersection(out closestii);
		}
	}
}
