/*
 * A map point layer that stands for a 3D camera viewpoint, with pitch, yaw and field of view. On
 * the 2D map it draws a point symbol rotated by Yaw. In the 3D viewer it draws a frustum sized in
 * meters or scene units, and it also hit-tests that frustum. The frustum object is created lazily
 * by updateDrawableFrustum, refreshed before each render and intersect, and dropped in
 * disposeResources, which a SizeUnit change sets off. Alt-clicking the layer node or choosing the
 * context menu entry starts a flight from the current cockpit to this point's position and angles.
 * Alt-clicking again while the active animator is related to this layer stops it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.Layer
{
	public class ViewPointLayer : PointLayer
	{
		/// <summary>
		/// Builds one 36x36 image symbol from the Icons folder under the program folder, anchored
		/// at its center (0.5, 0.5).
		/// </summary>
		private static Symbology getDefaultSymbology()
		{
			var symbology = new Symbology();
			var img = ImageResource.Create(MiscHelpers.ProgramFolder + "\\Icons\\ViewPoint.png");
			symbology.PointSymbol = MultiPointSymbol.Create("View Point", "General", new PointSymbol[]
			{
				ImagePointSymbol.Create(img, 36, 36, 0.5f, 0.5f),
			});
			return symbology;
		}

		public const string CategoryKeyViewAngles = "ViewAngles";

		#region Constructors and Destructor

		/// <summary>
		/// A null sym falls back to the default icon symbology. The layer is marked Z-aware, so
		/// Point3D.Z serves as the flight target height in GetAnimator.
		/// </summary>
		public ViewPointLayer(MapViewerManager main, string name, DPoint point, Symbology sym = null)
			: base(main, name, point, sym ?? getDefaultSymbology())
		{
			IsZAware = true;
		}

		#endregion Constructors and Destructor

		public override bool UseSymbology3D => false;

		protected override PropBag createPropBag()
		{
			var pb = base.createPropBag();
			if (pb != null)
			{
				// Limits the size unit list to Meter and Scene, the only two units
				// updateDrawableFrustum turns into a frustum size; any other unit would give size
				// 0.
				pb["SizeUnit"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<SizeUnit>().GetRestrictedList(
				SizeUnit.Meter,
				SizeUnit.Scene
			));
			}
			return pb;
		}

		/// <summary>
		/// Any exception raised while drawing goes to OnDrawException and is not thrown to the
		/// caller.
		/// </summary>
		public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
		{
			try
			{
				if (DrawPoint != null && nodeStates.IsChecked(this) && IsInScaleRange(mapInfo.MapScale))
				{
					float viewSymbolRatio = 1;
					// With reference-scale rendering the symbol follows the zoom: a reference
					// scale of 10000 at map scale 20000 gives a ratio of 0.5, which halves the
					// symbol.
					if (referenceScaleRendering)
					{
						viewSymbolRatio = (float)(referenceScale / mapInfo.MapScale);
					}

					if (disentangle)
					{
						renderer.DrawGeometry(Geometry, mapInfo, symbology, viewSymbolRatio);
					}

					// The symbol is rotated by Yaw in degrees, so its heading on the map matches
					// the stored view angle.
					renderer.DrawPointSymbol(DrawPoint.Vec2, mapInfo, symbology, viewSymbolRatio, (float)Yaw);

					if (symbology.ShowLabel)
					{
						// The label is anchored at the pixel position of the point, scaled by the
						// same ratio as the symbol.
						mapInfo.MapToPixel(DrawPoint.X, DrawPoint.Y, out int x, out int y);
						renderer.DrawLabel(
							GetReplacedText(), x, y, mapInfo, symbology, viewSymbolRatio);
					}
				}
			}
			catch (Exception exc)
			{
				OnDrawException(exc);
			}
		}

		public override bool AllowDisentangle => false;

		/// <summary>
		/// Backing field for Yaw, which starts at 0.
		/// </summary>
		private double yaw;
		[PropGrid]
		[Category(CategoryKeyViewAngles)]
		[NumberEditorInfo(-90, +90)]
		public double Pitch
		{
			get => pitch;
			// Values outside the range are clamped, not rejected: 120 becomes 90 and -100 becomes
			// -90.
			set => pitch = value.Clamp(-90, +90);
		}
		private double pitch = -15;


		[PropGrid]
		[Category(CategoryKeyViewAngles)]
		[NumberEditorInfo(0, 359)]
		public double Yaw
		{
			get => yaw;
			// Wrapped with NormalizeAngle instead of being clamped, so a turn past a full circle
			// keeps its direction.
			set => yaw = value.NormalizeAngle();
		}

		private bool usePixelFieldOfView;
		[PropGrid]
		[Category(CategoryKeyViewAngles)]
		public bool UsePixelFieldOfView
		{
			get => usePixelFieldOfView;
			set => usePixelFieldOfView = value;
		}

		private double fieldOfView = 45;
		[PropGrid]
		[Category(CategoryKeyViewAngles)]
		[NumberEditorInfo(1, 120)]
		public double FieldOfView
		{
			get => fieldOfView;
			// The lower bound of 0.001 is below the editor's minimum of 1, so values between 0.001
			// and 1 set in code are kept, while 0 or negative values never reach the frustum.
			set => fieldOfView = value.Clamp(0.001, 120);
		}

		private double pixelFieldOfView = ViewSettings.DefaultPixelFieldOfView;
		[PropGrid]
		[Category(CategoryKeyViewAngles)]
		public double PixelFieldOfView
		{
			get => pixelFieldOfView;
			// Per-pixel angle kept within 0.00001 to 1.0; it only matters when UsePixelFieldOfView
			// is true.
			set => pixelFieldOfView = value.Clamp(0.00001, 1.0);
		}

		/// <summary>
		/// Returns FieldOfView (45 by default) whatever the height. When UsePixelFieldOfView is
		/// set, it instead converts PixelFieldOfView with the target height through
		/// ViewSettings.GetFieldOfView.
		/// </summary>
		public float GetFieldOfView(int viewTargetHeight)
		{
			if (UsePixelFieldOfView)
			{
				return (float)ViewSettings.GetFieldOfView(PixelFieldOfView, viewTargetHeight);
			}
			else
			{
				return (float)FieldOfView;
			}
		}

		#region Import and export
		/// <summary>
		/// Name keeps the localized unnamed text when the attribute is missing. Geometry that is
		/// not a DPoint becomes null after the cast and is passed on to the constructor as is.
		/// </summary>
		public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string name = ResLibGoStrings.unnamed;
			XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref name, errorLogger);

			var point = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPoint;

			var layer = new ViewPointLayer(importSettings.Main, name, point);
			layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

			return layer;
		}

		/// <summary>
		/// When the node has no symbology, an empty Symbology is used. Being non-null, it also
		/// bypasses the default icon symbology of the constructor. The description is set only when
		/// the optional value is present.
		/// </summary>
		public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
		{
			string name = kmlImport.GetNodeName(node, errorLogger);
			var point = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger) as DPoint;

			if (!kmlImport.TryGetSymbology(node, out Symbology symbology, errorLogger))
			{
				symbology = new Symbology();
			}

			var layer = new ViewPointLayer(kmlImport.MapViewerManager, name, point, symbology);
			layer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);

			string description = null;
			if (XmlHelper.importOptionalValue<string>(kmlImport.ImportSettings, node, "description", ref description, errorLogger))
			{
				layer.Description = description;
			}

			return layer;
		}

		public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

			// Files without a stored IsZAware entry get RelativeHeights switched off after the
			// base import.
			if (xmlNode.SelectSingleNode("Properties/IsZAware") == null)
			{
				RelativeHeights = false;
			}
		}
		#endregion

		#region Layer management

		/// <summary>
		/// Toggles the flight: it stops the viewer's animator when that animator belongs to this
		/// layer, and otherwise starts a new one. Other map controls get the base behaviour.
		/// </summary>
		public override void OnNodeLabelAltClick(IMapControl mapControl)
		{
			if (mapControl is ViewerControl viewer)
			{
				if (viewer.ActiveAnimator?.RelatedLayer == this)
				{
					viewer.ActiveAnimator.StopAnimation();
					viewer.RequestRender();
				}
				else
				{
					// Passing false asks for an interactive animator, not one for video creation.
					var animator = GetAnimator(false);

					if (animator != null)
					{
						animator.StartAnimation();

						if (viewer.Session.Prop.StereoTechnique.IsVR())
						{
							// Ensure that the first frame is up to date.
							animator.UpdateWorld(animator.GetTotalAnimationTime());
						}

						viewer.RequestRender();
					}
				}
			}
			else
			{
				base.OnNodeLabelAltClick(mapControl);
			}
		}

		protected override void createZoomToContextMenuItems(LargeIconContextMenuStrip contextMenuStrip, IMapControl mapControl)
		{
			base.createZoomToContextMenuItems(contextMenuStrip, mapControl);

			// The View from Point entry is added only while the 3D viewer is open.
			if (Main.Is3dViewerOpen)
			{
				contextMenuStrip.Items.Add(
					ResLibViewerStrings.View_from_Point,
					ResLibViewerImages.ViewPoint,
					OnStart3DViewerAnimation);
			}
		}

		public void OnStart3DViewerAnimation(object sender, EventArgs args)
		{
			// The open state is checked again at click time, since the menu may have been built
			// earlier.
			if (Main.Is3dViewerOpen)
			{
				Main.View3dExtension.StartAnimation(this);
				Main.View3dExtension?.Session?.Viewer?.Focus();
			}
		}
		#endregion Layer management

		protected override void UpdatePropertyVisibilityInternal()
		{
			base.UpdatePropertyVisibilityInternal();

			// Viewshed, shadow and the unused size and field-of-view variants are hidden from the
			// property grid.
			propBag[nameof(UseForViewShed)].Browsable = false;

			propBag[nameof(SizeMeter)].Browsable = SizeUnit == SizeUnit.Meter;
			propBag[nameof(SizeScene)].Browsable = SizeUnit == SizeUnit.Scene;
			propBag[nameof(CastAndReceiveShadows)].Browsable = false;
			propBag[nameof(FieldOfView)].Browsable = !UsePixelFieldOfView;
			propBag[nameof(PixelFieldOfView)].Browsable = UsePixelFieldOfView;
		}

		public override bool IsSendable => true;

		/// <summary>
		/// Defaults to Scene, so new layers size their frustum relative to the loaded extent.
		/// </summary>
		public SizeUnit sizeUnit = SizeUnit.Scene;
		[PropGrid]
		[Category("Symbology3D")]
		public SizeUnit SizeUnit
		{
			get => sizeUnit;
			set
			{
				if (sizeUnit != value)
				{
					sizeUnit = value;
					// Releasing resources drops drawableFrustum, and updateDrawableFrustum
					// rebuilds it on the next render or intersect.
					tryDisposeResources();
				}
			}
		}

		protected float sizeMeter = 100.0f;
		[PropGrid]
		[Category("Symbology3D")]
		[NumberEditorInfo(0, 1000, 2)]
		public float SizeMeter
		{
			get => sizeMeter;
			set => sizeMeter = value;
		}

		protected float sizeScene = 20.0f;
		[PropGrid]
		[Category("Symbology3D")]
		[NumberEditorInfo(0, 100, 2)]
		public float SizeScene
		{
			get => sizeScene;
			set => sizeScene = value;
		}

		protected bool shading = true;
		[PropGrid]
		[Category("Symbology3D")]
		public bool Shading
		{
			get => shading;
			set => shading = value;
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		public float Scale
		{
			// Hidden, non-exported alias of SizeScene scaled by ten: setting Scale to 2 sets
			// SizeScene to 20.
			get => SizeScene / 10.0f;
			set => SizeScene = value * 10.0f;
		}

		protected override void disposeResources()
		{
			base.disposeResources();
			drawableFrustum?.DisposeResources();
			drawableFrustum = null;
		}

		#region Animate

		public override bool HasAnimator => true;

		public override IAnimator GetAnimator(bool forVideoCreation)
		{
			var session = Main.View3dExtension.Session;

			var cockpit3 = session.Views[3];

			var pos = Point3D;

			var animTime = Main.OtherSettings.ZoomToFlightTime;
			// A zero or negative flight time becomes 0.1, so the animation has a positive
			// duration.
			if (animTime <= 0f)
			{
				animTime = 0.1f;
			}

			// Two keyframes: the current cockpit at time 0 and this point's position, angles and
			// field-of-view settings at animTime. Height is pos.Z with AboveGround false.
			var interpol = new FlightLineInterpolation(new FlightPoint[]
			{
				session.Viewer.GetCurrentCockpit(0.0),
				new FlightPoint
				{
					PositionX = pos.X,
					PositionY = pos.Y,
					Height = pos.Z,
					AboveGround = false,
					Pitch = Pitch,
					Yaw = Yaw,
					Time = animTime,
					UsePixelFieldOfView = UsePixelFieldOfView,
					FieldOfView = FieldOfView,
					PixelFieldOfView = PixelFieldOfView
				},
			}, true);

			// The animator is tied to this layer, which is how OnNodeLabelAltClick recognises it,
			// and the layer is unchecked while the flight runs.
			return new FlightAnimator(
				session,
				new FlightAnimationSettings()
				{
					UncheckWhileAnimating = true
				},
				this,
				interpol, true, true, forVideoCreation, forVideoCreation);
		}

		#endregion

		#region View3D

		public override void View3DStarted(View3DSession session)
		{
			isIn3DExtent = true;
		}

		protected override void render(ViewSettings view, ID3D11DeviceContext context)
		{
			// The shadow map pass is skipped, so the frustum casts no shadow.
			if (view.vpType == VPType.vpShadowMap)
			{
				return;
			}
			updateDrawableFrustum(view);
			// Lighting follows the Shading property, and the frustum is drawn without shadow or
			// viewshed effects.
			drawableFrustum.Draw(view, context, view.EffectMode.WithLight(shading).NoShadowOrViewshed());
		}

		public override BaseLayer Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation closestii)
		{
			updateDrawableFrustum(view);

			// Only hits at a distance of up to 1 along the ray count; a hit at 1.5 reports no
			// intersection.
			if (drawableFrustum.Intersects(in ray, out var dist) && dist <= 1)
			{
				closestii = new IntersectInformation(in ray, dist, null);
				return this;
			}

			return NoIntersection(out closestii);
		}

		private void updateDrawableFrustum(ViewSettings view)
		{
			var origin = Point3D;

			// Selected layers use the render options' selection colour, and all others are drawn
			// red.
			var color4 = isSelected
				? ColorConversions.ToColor4(view.RenderOptions.SelectedColor)
				: Color4Ex.Red4;

			// Meter uses SizeMeter directly. Scene multiplies SizeScene by
			// LoadedLocalExtentMaxLenThousands, so 20 with a factor of 0.5 gives 10. Any other
			// unit leaves 0.
			float size = 0;
			if (sizeUnit == SizeUnit.Meter) size = sizeMeter;
			else if (sizeUnit == SizeUnit.Scene) size = sizeScene * view.Transform.LoadedLocalExtentMaxLenThousands;

			if (this.drawableFrustum == null)
			{
				this.drawableFrustum = new DrawableFrustumEx(view.Content, view.Transform, view.RenderOptions);
			}
			this.drawableFrustum.UpdateDrawableFrustum(view, origin, Yaw, Pitch, GetFieldOfView(view.TargetHeight), size, color4);
		}

		/// <summary>
		/// Lazily created in updateDrawableFrustum and released in disposeResources.
		/// </summary>
		private DrawableFrustumEx drawableFrustum;

		#endregion View3D

		#region Import OLD 3D Viewer
		/// <summary>
		/// When the old 3D settings hold neither a Scale nor a SizeUnit entry, the layer is
		/// unchecked in the 3D node states, but only if the 3D extension exists.
		/// </summary>
		protected override void ImportOld3DViewerProperties(ExportImportSettings importSettings, XmlNode settings3dNode, ImportErrorLogger errorLogger)
		{
			base.ImportOld3DViewerProperties(importSettings, settings3dNode, errorLogger);

			if (Main.View3dExtension != null)
			{
				XmlNode scaleNode = settings3dNode.SelectSingleNode("Properties/Scale");
				XmlNode sizeUnitNode = settings3dNode.SelectSingleNode("Properties/SizeUnit");

				if (scaleNode == null && sizeUnitNode == null)
				{
					Main.View3dExtension.Layer3DNodeStates.SetChecked(this, false);
				}
			}
		}
		#endregion
	}
}
