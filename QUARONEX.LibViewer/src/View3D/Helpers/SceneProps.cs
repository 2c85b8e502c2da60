/*
 * Holds the 3D viewer's scene settings that a property grid edits. It passes each change on to a
 * shared GlobalRenderOptions, to the root layer's lighting values or to the active View3DSession.
 * Setters clamp or check their input and store it. Once SetSession has supplied a session, they
 * also start follow-up work such as streaming requests, swap-chain rebuilds, HUD rescaling or
 * viewshed invalidation. InitPropBag and UpdatePropertyVisibility fill the grid's choice lists and
 * show or hide properties based on the viewer state and the active options. The class also owns a
 * horizontal plane at a chosen height across the full world extent, which it keeps in view-local
 * corners, builds lazily as a model, draws and ray-tests.
 */
using System.Numerics;
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.View3D.Enums;
using System.Drawing;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct2D1;
using Vortice.Direct3D11;
using QUARONEX.LibGo.WinForms;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Vector.Helpers;
using static QUARONEX.LibGo.Helpers.VectorConversion;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Localization;
using System.Drawing.Design;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.Layer;
using Color = System.Drawing.Color;
using Material3D = QUARONEX.LibGo.Drawing.Vector.Material3D;
using ModelData = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelData;
using Model = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.Model;
using ModelNode = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelNode;
using ModelMesh = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelMesh;
using MaterialResource = QUARONEX.LibViewer.View3D.Helpers.Symbols.MaterialResource;
using ModelPrimitives = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelPrimitives;
using PrimitiveType = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.PrimitiveType;
using ModelMaterial = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelMaterial;
using ModelPrimitivesAttribute = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelPrimitivesAttribute;
using ModelSemantic = QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.ModelSemantic;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public class SceneProps
    {
        /// <summary>
        /// Category names group the grid properties; the public ones are readable from outside the
        /// class, the rest are used only here.
        /// </summary>
        public const string CategoryKey3DViewer = "3D Viewer";
        public const string CategoryKey3DLighting = "3D Lighting";
        public const string CategoryKey3DLabeling = "3D Labeling";
        const string CategoryKeyStereoscopicView = "Stereoscopic View";
        const string CategoryKeyHUDVisualHints = "HUD Visual Hints";
        const string CategoryKeyHorizontalPlane = "Horizontal Plane";
        const string CategoryKeyStreaming = "Streaming";
        public const string CategoryKeyViewshed = "Viewshed";
        
        /// <summary>
        /// Owner of the root layer, app config, symbol lists and graphics symbology that several
        /// properties read from or write to.
        /// </summary>
        public readonly MapViewerManager Main;
        public readonly View3DSessionConfig Config;

        /// <summary>
        /// Null until SetSession runs and again after DisposeResources; setters skip their session
        /// work while it is null.
        /// </summary>
        View3DSession session;
        /// <summary>
        /// Many properties are thin wrappers over this object, so its values are the live ones the
        /// renderer sees.
        /// </summary>
        public readonly GlobalRenderOptions RenderOptions = new GlobalRenderOptions();

		public bool Wireframe;

		/// <summary>
		/// Created lazily by getHudBrush and released whenever HudColor changes, so it always
		/// matches hudColor.
		/// </summary>
		ID2D1Brush hudBrush;

		/// <summary>
		/// Getter-only and fixed at Direct; nothing in this class changes it.
		/// </summary>
		public StreamingMode StreamingMode { get; } = StreamingMode.Direct;
        bool shadows = false;
        bool viewDependentStreaming = true;
        bool viewshed = false;
        bool alwaysRecreateViewsheds = false;
        Color hudColor = Color.Tan;
        float hudScaling = 1;

        [Category(CategoryKeyHUDVisualHints), PropGrid, DefaultValue(true)]
        public bool ShowCompassNeedle { get; set; } = true;
        [Category(CategoryKeyHUDVisualHints), PropGrid, DefaultValue(true)]
        public bool ShowCompassBand { get; set; } = true;
        [Category(CategoryKeyHUDVisualHints), PropGrid, DefaultValue(CrosshairStyle.HorizontalLine)]
        public CrosshairStyle ShowCrosshair { get; set; } = CrosshairStyle.HorizontalLine;

        [Category(CategoryKey3DLabeling), PropGrid, DefaultValue(true)]
        public bool OptimizeLabels { get; set; } = true;
        /// <summary>
        /// Backing value for OptimizeLabelDelay, kept within 0 to 10000 by its setter.
        /// </summary>
        int optimizeLabelDelay = 2000;

		public readonly bool ShowViewFrustum = true;


		public bool ViewshedTriOriCheck { get; set; } = true;

		
		/// <summary>
		/// Material of the horizontal plane; replacing it through HorizontalPlaneMaterial3D sets
		/// recreateHorizontalPlaneMaterialModel.
		/// </summary>
		Material3D horizontalPlaneMaterial3D = Material3D.Create(Color.FromArgb(155, 7, 73, 255), "Color", "Simple");
		/// <summary>
		/// Starts true so the first DrawHorizontalPlane builds the plane model; updateHoriPlaneVecs
		/// and the material setter set it again when a rebuild is needed.
		/// </summary>
		bool recreateHorizontalPlaneMaterialModel = true;

		[Category(CategoryKeyHorizontalPlane), PropGrid, Editor(typeof(ColorPickerEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorPickerConverter)), Browsable(false), Obsolete, NotExportable]
		public Color HorizontalPlaneColor { get; set; } = Color.FromArgb(155, 7, 73, 255);
		[Category(CategoryKeyHorizontalPlane), PropGrid, Editor(typeof(ColorPickerEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorPickerConverter)), Browsable(false), Obsolete, NotExportable]
		public Color HorizontalPlaneColorPbr { get; set; } = Color.White;
		[Category(CategoryKeyHorizontalPlane), PropGrid, DefaultValue(1f), NumberEditorInfo(0, 2), Browsable(false), Obsolete, NotExportable]
		public float HorizontalPlaneRepeats { get; set; } = 1;
		[Category(CategoryKeyStereoscopicView), PropGrid, Browsable(false)]
		public StereoColorMode StereoColorMode { get; set; } = StereoColorMode.AdjustedColors;
		[Category(CategoryKeyStereoscopicView), PropGrid, Browsable(false), DefaultValue(true)]
		public bool UseWorldScaleForStereo { get; set; } = true;
		/// <summary>
		/// Backing values for the stereo properties below; each setter enforces its own lower or
		/// upper bound.
		/// </summary>
		float focusDistance = 2.0f;
		float stereoDepth = 0.3f;
		float oculusWorldScale = 200;
		float screenOffsetFactor = 0.5f;
		[Category(CategoryKeyStereoscopicView), PropGrid, Browsable(false), DefaultValue(true)]
		public bool OculusPositionalTrackingStreaming { get; set; } = true;

		public bool ViewshedSoft { get; set; }

		/// <summary>
		/// One background colour per viewport number used by getBgColor4; only index 3 can be
		/// edited, through BgColor3DVp.
		/// </summary>
		Color4[] bgColors = new Color4[] {
			Color.FromArgb(60, 20, 20).ToColor4(),
			Color.FromArgb(20, 60, 20).ToColor4(),
			Color.FromArgb(20, 20, 60).ToColor4(),
			Color.FromArgb(33, 56, 84).ToColor4()
		};
		
		/// <summary>
		/// Plane corners in view-local coordinates, rewritten by updateHoriPlaneVecs on each draw
		/// or hit test: 0 is the min corner, 1 is (min X, max Y), 2 is (max X, min Y) and 3 is the
		/// max corner.
		/// </summary>
		VertexPosition[] horiPlaneVecs = new VertexPosition[4];
		/// <summary>
		/// Plane size from the last corner update; a change in it triggers a model rebuild.
		/// </summary>
		Vector2 horiPlaneSize = Vector2.Zero;
		/// <summary>
		/// Vertex positions relative to the min corner, filled in triangle-strip order while the
		/// plane model is built.
		/// </summary>
		Vector3[] horiPlanePos = new Vector3[4];
		/// <summary>
		/// All four normals point up along +Z because the plane lies flat at a single height.
		/// </summary>
		Vector3[] horiPlaneNormal = new Vector3[] { Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitZ };
		/// <summary>
		/// Default tangents along +X with w = 1; ComputeTangents overwrites them only when the
		/// material has a normal texture.
		/// </summary>
		Vector4[] horiPlaneTangents = new Vector4[] { new(1f, 0f, 0f, 1), new(1f, 0f, 0f, 1), new(1f, 0f, 0f, 1), new(1f, 0f, 0f, 1) };
		/// <summary>
		/// Filled by ComputeTexCoords only when the material's texture has a nonzero width.
		/// </summary>
		Vector2[] horiPlaneTexCoords = new Vector2[4];

		/// <summary>
		/// The config may be null here; in that case the exaggeration keeps the RenderOptions value
		/// instead of the config default.
		/// </summary>
		public SceneProps(MapViewerManager main, View3DSessionConfig config)
		{
			Main = main;
            Config = config;
            if (config != null)
            {
                // Goes through the Exaggeration setter, but since no session is set yet, only the
                // clamp, RenderOptions and SetLightDir take effect.
                Exaggeration = config.DefaultExaggeration;
            }
        }
        /// <summary>
        /// Must run before anything that reads session, such as getHudBrush, DrawHorizontalPlane or
        /// the Fullscreen and StereoTechnique setters when their value changes.
        /// </summary>
        public void SetSession(View3DSession session)
        {
			this.session = session;
			RenderOptions.SetContent(session.Content);
        }

		public Color3 SelectedColor
		{
			get { return RenderOptions.SelectedColor; }
			set { RenderOptions.SelectedColor = value; }
        }
        /// <summary>
        /// Builds the brush on first use from the session's Direct2D context, so a session must be
        /// set; later calls return the cached brush until HudColor or DisposeResources releases it.
        /// </summary>
        internal ID2D1Brush getHudBrush()
        {
			if (hudBrush == null)
            {
				hudBrush = session.Content.D2dContext.CreateSolidColorBrush(hudColor.ToColor4());
            }
            return hudBrush;
        }

        /// <summary>
        /// viewportNum indexes bgColors, so only 0 to 3 are valid.
        /// </summary>
        public Color4 getBgColor4(int viewportNum)
        {
            return bgColors[viewportNum];
        }

        /// <summary>
        /// True for any VR technique, and for any other enabled stereo technique when
        /// UseWorldScaleForStereo is set; for example, Anaglyph with world scale off gives false.
        /// </summary>
        public bool IsUsingVirtualWorldScale()
        {
            return VRSystemHelpers.IsVR(stereoTechnique) || ((StereoTechnique != StereoTechnique.Disabled) && UseWorldScaleForStereo);
        }

        /// <summary>
        /// Copies the root layer's light settings into RenderOptions and then lets RenderOptions
        /// recompute its light direction. Without a session only the recompute runs, using the
        /// azimuth and altitude it already has.
        /// </summary>
        public void SetLightDir()
        {
			if (session != null)
			{
				LightSettings settings = Main.RootLayer.GetLightSettings();
				// In date mode the sun angles are computed for the centre of the session's loaded
				// world extent, in the map's spatial reference.
				if (settings.fromDate)
					settings.SetAnglesForDate(new LibGo.Vector.DPoint(session.Transform.LoadedWorldExtent.Center, Main.SpatialReference));
				RenderOptions.Azimuth = settings.azimuth;
				RenderOptions.Altitude = settings.elevation;
			}
			RenderOptions.SetLightDir();
        }

        [PropGrid, DefaultValue(1.0f), NumberEditorInfo(0, 20), Category(CategoryKey3DViewer)]
        public float Exaggeration
        {
            get { return RenderOptions.Exaggeration; }
            set
            {
                // Exaggeration must stay positive; for example, 0 or -2 becomes 0.001.
                if (value < 0.001f) value = 0.001f;
                RenderOptions.Exaggeration = value;
				// Exaggeration changes the lighting, so the light direction is recomputed right
				// after the new value is stored.
				SetLightDir();

				if (session != null)
					session.HandleGlobalTransformChanges(session.Transform.SetExaggeration(value));
            }
        }

        [PropGrid, Category(CategoryKeyStreaming), DefaultValue(true)]
        public bool ViewDependentStreaming { 
            
            get { return viewDependentStreaming; }
            // Requests resources on every assignment, even when the value is unchanged.
            set 
            { 
                viewDependentStreaming = value; 
                session?.Streaming.RequestResources();
            }
        }


        [Category(CategoryKeyHUDVisualHints), PropGrid, Editor(typeof(ColorPickerEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorPickerConverter))]
        public Color HudColor
        {
            get { return hudColor; }
            set 
            { 
				hudColor = value;
				// Releasing the brush makes the next getHudBrush call rebuild it in the new
				// colour.
				MiscHelpers.Dispose(ref hudBrush);
			}
        }
        [Category(CategoryKeyHUDVisualHints), PropGrid, NumberEditorInfo(0.5, 3, decimals: 1), DefaultValue(1f)]
        public float HudScaling
        {
            get { return hudScaling; }
            set 
            { 
                // For example, 5 becomes 3 and 0.2 becomes 0.5; the HUD receives this value
                // multiplied by the GUI DPI scaling, so 2 at 1.5 DPI scaling gives 3.
                hudScaling = MiscHelpers.Clamp(value, 0.5f, 3f);
                session?.HUD?.SetScaling(hudScaling * GuiHelpers.DpiScaling);
            }
        }
        
        [Category(CategoryKeyHUDVisualHints), PropGrid, DefaultValue(false)]
        public bool ShowCoordSys { get; set; }

		[Category(CategoryKey3DLabeling), PropGrid, DefaultValue(2000)]
		public int OptimizeLabelDelay
        {
            get { return optimizeLabelDelay; }
            set
            {
                // For example, -10 becomes 0 and 20000 becomes 10000.
                value = MiscHelpers.Clamp(value, 0, 10000);
				optimizeLabelDelay = value;
            }
        }

        /// <summary>
        /// This and the next three light properties are stored on Main.RootLayer rather than here,
        /// and their setters do not call SetLightDir.
        /// </summary>
        [PropGrid, Browsable(false), NotExportable]
        public bool LightDirectionFromTime
        {
            get { return Main.RootLayer.LightDirectionFromDateTime; }
            set { Main.RootLayer.LightDirectionFromDateTime = value; }
        }
        [PropGrid, Browsable(false), NotExportable]
        public DateTime Date
        {
            get { return Main.RootLayer.LightDirectionDate; }
            set { Main.RootLayer.LightDirectionDate = value; }
        }

        [PropGrid, Browsable(false), NotExportable]
        public double Azimuth
        {
            get { return Main.RootLayer.LightDirectionAzimuth; }
            set { 
                // An incoming value of exactly 225 is stored as 315; any other value is stored
                // unchanged.
                double a = 315;
                if (value != 225) a = value;
                Main.RootLayer.LightDirectionAzimuth = a;
            }
        }

        [PropGrid, Browsable(false), NotExportable]
        public double Altitude
        {
            get { return Main.RootLayer.LightDirectionElevation; }
            set { Main.RootLayer.LightDirectionElevation = value; }
        }

        [Category(CategoryKey3DLighting), PropGrid, NumberEditorInfo(0, 1, decimals: 2), DefaultValue(0.2f)]
        public float Ambient
        {
            get { return RenderOptions.LightAmbient; }
            set { RenderOptions.LightAmbient = value; }
        }
		[Category(CategoryKey3DLighting), PropGrid, NumberEditorInfo(0, 1, decimals: 2), DefaultValue(0.05f)]
		public float AmbientSpecularMetallicScale
		{
			get { return RenderOptions.LightAmbientSpecularMetallicScale; }
			set { RenderOptions.LightAmbientSpecularMetallicScale = value; }
		}

        [Category("Lighting"), PropGrid, Browsable(false)]
        public bool Shadows
        {
            get { return shadows; }
            set
            {
                // Setting the same value returns early so that no streaming work is started for
                // nothing.
                if (shadows == value)
                    return;
                shadows = value;
				if (session != null)
				{
					// Shadows affect whether view-dependent streaming is used
					// (UpdatePropertyVisibility hides that option while shadows or viewshed are
					// on), so the session re-evaluates it and then requests resources again.
					session.UpdateUseViewDependentStreaming();
					session.Streaming.RequestResources();
				}
			}
        }

        [Category(CategoryKeyViewshed), PropGrid, Browsable(false)]
        public bool Viewshed
        {
            get { return viewshed; }
            set
            {
                // Same pattern as Shadows: no-op on an unchanged value, otherwise re-evaluate
                // view-dependent streaming and request resources.
                if (viewshed == value)
                    return;
                viewshed = value;
				if (session != null)
				{
					session.UpdateUseViewDependentStreaming();
					session.Streaming.RequestResources();
				}
			}
        }
        [Category(CategoryKeyViewshed), NotExportable, NotImportable, PropGrid]
        public float ViewshedPosOffset { get; set; }
        public bool AlwaysRecreateViewsheds
        {
            get { return alwaysRecreateViewsheds; }
            set
            {
                // Only a real change invalidates the session's viewsheds.
                if (alwaysRecreateViewsheds == value)
                    return;
                alwaysRecreateViewsheds = value;
                session?.Viewsheds.InvalidateViewsheds();
            }
        }

        //horizontal plane

        bool showHorizontalPlane = false;

        /// <summary>
        /// Releases the model's resources before disposing it and clears the field, so calling it
        /// twice is harmless.
        /// </summary>
        void DisposeHorizontalPlaneModel()
        {
            if (horizontalPlaneModel != null)
            {
                horizontalPlaneModel.DisposeResources();
                horizontalPlaneModel.Dispose();
                horizontalPlaneModel = null;
            }
        }
        /// <summary>
        /// Also sets recreateHorizontalPlaneMaterialModel, but only when a model existed; with no
        /// model the flag is left as it was.
        /// </summary>
        void DisposeHorizontalPlaneMaterialModel()
        {
            if (horizontalPlaneMaterialModel != null)
            {
                horizontalPlaneMaterialModel.DisposeResources();
                horizontalPlaneMaterialModel.Dispose();
                horizontalPlaneMaterialModel = null;
                recreateHorizontalPlaneMaterialModel = true;
            }
        }
        /// <summary>
        /// Must be called with a session set, because the material resource comes from
        /// session.Content. It first refreshes the corners so a size change can mark the model for
        /// rebuild, then rebuilds if marked and finally draws.
        /// </summary>
        public void DrawHorizontalPlane(ViewSettings view, ID3D11DeviceContext context)
        {
            updateHoriPlaneVecs(view);

            if (recreateHorizontalPlaneMaterialModel)
            {
                ImportErrorLogger importErrorLogger = new ImportErrorLogger();
                try
                {
                    ModelData modelData = new ModelData();
					// Registering the material resource with modelData ties its release to the
					// model data that uses it.
					SharedUsage<MaterialResource> materialResource = modelData.RegisterDisposable(session.Content.GetMaterialResource(horizontalPlaneMaterial3D));
					ModelMaterial material = materialResource.Resource.ModelMaterial;
					int texWidth = materialResource.Resource.Width;
					int texHeight = materialResource.Resource.Height;


					List<ModelPrimitives> primitives = new List<ModelPrimitives>();


					// Positions are relative to the min corner in triangle-strip order, so the
					// strip's two triangles (0,1,2) and (1,2,3) cover the whole rectangle without
					// an index buffer.
					horiPlanePos[0] = Vector3.Zero;
					horiPlanePos[1] = new Vector3(horiPlaneSize.X, 0, 0);
					horiPlanePos[2] = new Vector3(0, horiPlaneSize.Y, 0);
					horiPlanePos[3] = new Vector3(horiPlaneSize.X, horiPlaneSize.Y, 0);

					Vector3 tangentTex = Vector3.UnitY;

					float angleRad = horizontalPlaneMaterial3D.Rotation.DegreeToRadian();

					var modelPrimitivesAttributePos = new ModelPrimitivesAttribute(modelData.CreateFromManaged(horiPlanePos, Vortice.DXGI.Format.R32G32B32_Float), ModelSemantic.Position, null);
					var modelPrimitivesAttributeNormal = new ModelPrimitivesAttribute(modelData.CreateFromManaged(horiPlaneNormal, Vortice.DXGI.Format.R32G32B32_Float), ModelSemantic.Normal, null);
					ModelPrimitivesAttribute modelPrimitivesAttributeTexCoord = null;
					ModelPrimitivesAttribute modelPrimitivesAttributeTangent = null;

					// A zero width means no texture, so texture coordinates and tangents are
					// skipped.
					if (texWidth > 0)
					{
						// For example, a 512 by 256 texture gives a ratio of 2, which
						// ComputeTexCoords uses together with the material's rotation in radians.
						float texRatio = texWidth / (float)texHeight;
						horizontalPlaneMaterial3D.ComputeTexCoords(horiPlanePos, (v) => v.ToVector2(), angleRad, texRatio, horiPlaneTexCoords);
						modelPrimitivesAttributeTexCoord = new ModelPrimitivesAttribute(modelData.CreateFromManaged(horiPlaneTexCoords, Vortice.DXGI.Format.R32G32_Float), ModelSemantic.TexCoord, null);
						// Tangents are only needed for normal mapping, so they are computed only
						// when a normal texture exists.
						if (material.NormalTexture != null)
						{
							horizontalPlaneMaterial3D.ComputeTangents(horiPlaneNormal, tangentTex, angleRad, horiPlaneTangents);
							modelPrimitivesAttributeTangent = new ModelPrimitivesAttribute(modelData.CreateFromManaged(horiPlaneTangents, Vortice.DXGI.Format.R32G32B32A32_Float), ModelSemantic.Tangent, null);
						}
					}

					//no indices
					var modelMeshPrimitives = new ModelPrimitives(PrimitiveType.TriangleStrip, null, modelPrimitivesAttributePos, material.AlbedoTexture != null ? modelPrimitivesAttributeTexCoord : null, material.OcRoMeTexture != null ? modelPrimitivesAttributeTexCoord : null, material.NormalTexture != null ? modelPrimitivesAttributeTexCoord : null, null, modelPrimitivesAttributeNormal, modelPrimitivesAttributeTangent, true, material);
					primitives.Add(modelMeshPrimitives);
					Model horizontalPlaneMaterialModel = new Model(modelData, new ModelNode(new ModelMesh(primitives)), ModelUpAxis.Z, 1, "water", null);

                    // Resources are created before the old model is disposed, so if this throws,
                    // the previous model stays in use and the flag stays set, which makes the next
                    // draw try again.
                    horizontalPlaneMaterialModel.CreateResources(view.Content.NormalResourceCache, importErrorLogger);

                    // The order matters: disposing sets the rebuild flag to true, and the
                    // assignment two lines below clears it for the new model.
                    DisposeHorizontalPlaneMaterialModel();
					this.horizontalPlaneMaterialModel = horizontalPlaneMaterialModel;
                    recreateHorizontalPlaneMaterialModel = false;
                }
                catch (Exception e)
                {
                    // A failed build is logged instead of thrown, so drawing continues with
                    // whatever model was there before.
                    importErrorLogger.LogException(e, "Could not create Model Resources.");
                }
                importErrorLogger.GlobalLogErrorIfAny();
            }


            // The shadow-map pass draws the plane only when its material casts and receives
            // shadows; every other pass draws it whenever a model has been built.
            if (horizontalPlaneMaterialModel != null && (view.vpType != VPType.vpShadowMap || horizontalPlaneMaterial3D.CastAndReceiveShadows))
            {
				// The model was built relative to the origin, so it is moved to the current min
				// corner; a plane that only shifts without changing size reuses the same model.
				var inst = InstanceMatrix.Translation(horiPlaneVecs[0].Position);
				horizontalPlaneMaterialModel.Draw(view, context, view.EffectMode.WithLight(horizontalPlaneMaterial3D.Shading).WithShadowOrViewshed(horizontalPlaneMaterial3D.CastAndReceiveShadows), in inst);
            }
        }

        /// <summary>
        /// Without a visible plane it reports no hit and a distance of float.MaxValue. Otherwise it
        /// tests the ray, converted to view-local space, against the two triangles that make up the
        /// rectangle.
        /// </summary>
        public bool IntersectHorizontalPlane(ViewSettings view, in DRay ray, out float dist)
        {
            if (showHorizontalPlane)
            {
                updateHoriPlaneVecs(view);
                Ray rayLocal = view.Transform.getLocalFromWorld(view.vOrigin, ray);
				// A hit counts only when the reported distance is at most 1, in the units of the
				// converted ray.
				bool hit = Collision.RayIntersectsTriangle(rayLocal, horiPlaneVecs[0].Position, horiPlaneVecs[1].Position, horiPlaneVecs[2].Position, out dist) && dist <= 1;
                if (!hit)
                {
                    // The second triangle (2,1,3) covers the other half of the rectangle; when it
                    // is tested, its result and distance replace those of the first test.
                    hit = Collision.RayIntersectsTriangle(rayLocal, horiPlaneVecs[2].Position, horiPlaneVecs[1].Position, horiPlaneVecs[3].Position, out dist) && dist <= 1;
                }
                return hit;
            }
            dist = float.MaxValue;
            return false;
        }

        /// <summary>
        /// Lays a flat box over the full world extent with both its bottom and top at
        /// HorizontalPlaneHeight, converts it to coordinates relative to the view origin and takes
        /// its corners as the plane.
        /// </summary>
        void updateHoriPlaneVecs(ViewSettings view)
        {
            DBoundingBox worldBox = view.Transform.FullWorldBBox;
			Extent ext = worldBox.getExtent();

			DBoundingBox bbox = new DBoundingBox(ext, HorizontalPlaneHeight, HorizontalPlaneHeight);
            Vortice.Mathematics.BoundingBox locBox = view.Transform.getLocalFromWorld(view.vOrigin, bbox);

            Vector3 min = locBox.Min;
            Vector3 max = locBox.Max;

            horiPlaneVecs[0].Position = min;
            horiPlaneVecs[1].Position = new Vector3(min.X, max.Y, min.Z);
            horiPlaneVecs[2].Position = new Vector3(max.X, min.Y, min.Z);
            horiPlaneVecs[3].Position = max;

            // Size is the XY difference between the max and min corners; for example, a change
            // from (10, 20) to (10, 25) disposes horizontalPlaneModel and marks the material model
            // for rebuild.
            Vector2 siz = horiPlaneVecs[3].Position.ToVector2() - horiPlaneVecs[0].Position.ToVector2();
            if (horiPlaneSize!=siz)
            {
                DisposeHorizontalPlaneModel();
                horiPlaneSize = siz;
                recreateHorizontalPlaneMaterialModel = true;
            }
        }

        /// <summary>
        /// Needs Config to be set. Applies the config's default exaggeration, limits the stereo
        /// colour choices, lists skyboxes, fills the stereo techniques and gives the plane material
        /// editor the symbol lists.
        /// </summary>
        public void InitPropBag(PropBag propBag)
        {
			propBag["Exaggeration"].DefaultValue = Config.DefaultExaggeration;

			propBag["StereoColorMode"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<StereoColorMode>().GetRestrictedList(StereoColorMode.GrayScale, StereoColorMode.AdjustedColors, StereoColorMode.UnchangedColors));

			if (Directory.Exists(Config.SkyBoxesRootFolder))
			{
                List<string> skyboxes = new List<string>();
				// Each subfolder of the skybox root is one choice, named by its folder name.
				foreach (string dir in Directory.GetDirectories(Config.SkyBoxesRootFolder))
				{
					skyboxes.Add(Path.GetFileName(dir));
				}
				PropBag.APropSpec skyBoxProp = propBag["SkyBox"];
				skyBoxProp.setListConverter(skyboxes);
                // If the current skybox is not among the folders, the first folder that
                // Directory.GetDirectories returned becomes both the value and the default; an
                // empty root folder leaves SkyBox unchanged.
                if (skyboxes.Count>0 && !skyboxes.Contains(this.SkyBox))
                {
                    skyBoxProp.DefaultValue = (this.SkyBox = skyboxes[0]);
                }
			}
			UpdateSupportedStereoTechniques(propBag);

			propBag["HorizontalPlaneMaterial3D"].setAttribute(new SymbologyListsAttribute(Main.SymbolLists));
		}

		/// <summary>
		/// Disabled, Anaglyph and SideBySide are always offered; the others only when the config
		/// reports support for them. NVIDIA3dVision is never offered.
		/// </summary>
		public void UpdateSupportedStereoTechniques(PropBag propBag)
		{
			if (propBag != null)
			{
				var localization = LocalizedEnums.Default.GetEnumLocalization<StereoTechnique>();
				List<StereoTechnique> supported = new List<StereoTechnique>();
                supported.Add(StereoTechnique.Disabled);
                    supported.Add(StereoTechnique.Anaglyph);
					supported.Add(StereoTechnique.SideBySide);
					if (Config.SupportsDirectXStereo)
						supported.Add(StereoTechnique.DirectXStereo);
					if (Config.SupportsOculusRift)
						supported.Add(StereoTechnique.OculusRift);
					if (Config.SupportsSteamVR)
						supported.Add(StereoTechnique.SteamVR);
                    if (Config.SupportsOpenXR)
                        supported.Add(StereoTechnique.OpenXR);

                propBag["StereoTechnique"].setListConverter(localization.GetRestrictedList(supported));
			}
		}

		/// <summary>
		/// Every property listed here is hidden while the 3D viewer is closed; the other conditions
		/// show a property only when the option it depends on is active.
		/// </summary>
		public void UpdatePropertyVisibility(PropBag propBag)
		{
			bool viewerOpen = Main.Is3dViewerOpen;
			bool isVR = VRSystemHelpers.IsVR(stereoTechnique);
			bool stereo = stereoTechnique != StereoTechnique.Disabled;
			bool constantColor = BackgroundMode == BackgroundMode.ConstantColor;

			propBag["Exaggeration"].Browsable = viewerOpen;
			// Hidden for VR, shadows or viewshed, which are the cases where the session decides
			// view-dependent streaming itself.
			propBag["ViewDependentStreaming"].Browsable = viewerOpen && !isVR && !shadows && !viewshed;
			propBag["HudColor"].Browsable = viewerOpen;
			propBag["HudScaling"].Browsable = viewerOpen;
			propBag["ShowCompassNeedle"].Browsable = viewerOpen;
			propBag["ShowCompassBand"].Browsable = viewerOpen;
			propBag["ShowCrosshair"].Browsable = viewerOpen;
			propBag["ShowCoordSys"].Browsable = viewerOpen;
			propBag["Ambient"].Browsable = viewerOpen;
			propBag["AmbientSpecularMetallicScale"].Browsable = viewerOpen;
			propBag["ViewshedPosOffset"].Browsable = viewerOpen && Main.AppConfig.IsExtensionEnabled("ViewshedVisualization");
			propBag["ShowHorizontalPlane"].Browsable = viewerOpen;
			propBag["HorizontalPlaneHeight"].Browsable = viewerOpen && showHorizontalPlane;
			propBag["HorizontalPlaneMaterial3D"].Browsable = viewerOpen && showHorizontalPlane;
			propBag["StereoTechnique"].Browsable = viewerOpen;
			propBag["StereoColorMode"].Browsable = viewerOpen && stereoTechnique == StereoTechnique.Anaglyph;
			propBag["UseWorldScaleForStereo"].Browsable = viewerOpen && stereo && !isVR;
			// Focus distance and stereo depth apply only to non-VR stereo without world scale,
			// while ScreenOffsetFactor below applies only with world scale.
			propBag["FocusDistance"].Browsable = viewerOpen && stereo && !isVR && !UseWorldScaleForStereo;
			propBag["StereoDepth"].Browsable = viewerOpen && stereo && !isVR && !UseWorldScaleForStereo;
			propBag["OculusResolution"].Browsable = viewerOpen && isVR;
			propBag["OculusWorldScale"].Browsable = viewerOpen && IsUsingVirtualWorldScale();
			propBag["ScreenOffsetFactor"].Browsable = viewerOpen && stereo && !isVR && UseWorldScaleForStereo;
			propBag["OculusPositionalTrackingStreaming"].Browsable = viewerOpen && isVR;
			propBag["BackgroundMode"].Browsable = viewerOpen;
			propBag["BgColor3DVp"].Browsable = viewerOpen && constantColor;
			propBag["SkyBox"].Browsable = viewerOpen && BackgroundMode == BackgroundMode.SkyBoxTextures;
			propBag["UseFog"].Browsable = viewerOpen && constantColor;
			// Fog distance is shown only when fog is on and the background is a constant colour.
			propBag["MaxVisibility"].Browsable = viewerOpen && UseFog && constantColor;
			propBag["OptimizeLabels"].Browsable = viewerOpen;
			propBag["OptimizeLabelDelay"].Browsable = viewerOpen && OptimizeLabels;
		}


		StereoTechnique stereoTechnique;

		/// <summary>
		/// Changing the value through this property recreates the session's swap chain, so a
		/// session must be set. SetFullscreen alone only updates the flag and reports whether it
		/// changed.
		/// </summary>
		public bool Fullscreen
		{
			get { return m_fullscreen; }
			set
			{
				if (SetFullscreen(value))
				{
					session.RecreateSwapChain();
				}
			}
		}

		bool m_fullscreen;

		/// <summary>
		/// Returns true only when the flag actually changed.
		/// </summary>
		public bool SetFullscreen(bool value)
		{
            if (m_fullscreen != value)
            {
                m_fullscreen = value; 
				return true;
            }
            return false;
		}

		[PropGrid, Category(CategoryKeyStereoscopicView)]
		public StereoTechnique StereoTechnique
		{
			get { return stereoTechnique; }
			set
			{
				if (SetStereoTechnique(value))
				{ 
					session.RecreateSwapChain(); 
				}
			}
		}
		/// <summary>
		/// Unsupported choices, and NVIDIA3dVision in every case, become Disabled. It returns true
		/// only when the value changed while a session exists; the StereoTechnique setter then
		/// recreates the swap chain. Without a session the field still changes, but false is
		/// returned.
		/// </summary>
		public bool SetStereoTechnique(StereoTechnique value)
		{
			if (value == StereoTechnique.OculusRift && !Config.SupportsOculusRift || value == StereoTechnique.SteamVR && !Config.SupportsSteamVR || value == StereoTechnique.OpenXR && !Config.SupportsOpenXR || value == StereoTechnique.NVIDIA3dVision || (value == StereoTechnique.DirectXStereo && !Config.SupportsDirectXStereo))
			{
				value = StereoTechnique.Disabled;
			}
			if (stereoTechnique != value)
			{
				stereoTechnique = value;

				if (session != null)
				{
                    // A change is reported to the session's extension, the stereo buttons of the
                    // 3D form and the performance rating, which is reset.
                    session.Extension.OnScenePropsChanged();
					session.View3DForm.SetStereoButtons();
					session.ResetUsedPerformanceRating();
					return true;
				}
			}
			return false;
		}
		[PropGrid, Category(CategoryKeyStereoscopicView), NumberEditorInfo(0.1, 10.1), Browsable(false), DefaultValue(2f)]
		public float FocusDistance
		{
			get { return focusDistance; }
            set 
            { 
                // For example, 0 becomes 0.1; there is no upper bound here.
                if (value<0.1f) value = 0.1f;
                focusDistance = value;
            }
		}
		[PropGrid, Category(CategoryKeyStereoscopicView), NumberEditorInfo(0, 2), Browsable(false), DefaultValue(0.3f)]
		public float StereoDepth
		{
			get { return stereoDepth; }
            set 
            { 
                // Stored, then clamped to 0 to 1; for example, 1.5 becomes 1 and -0.2 becomes 0.
                stereoDepth = value;
                if (stereoDepth > 1)
                    stereoDepth = 1;
                else if (stereoDepth < 0) 
                    stereoDepth = 0;
            }
		}

		/// <summary>
		/// Read-only in the grid; only SetOculusResolution changes it.
		/// </summary>
		[PropGrid, Category(CategoryKeyStereoscopicView), Browsable(false)]
        public string OculusResolution { get; private set; }
        public void SetOculusResolution(string oculusResolution)
        {
            OculusResolution = oculusResolution;
        }

        [PropGrid, Category(CategoryKeyStereoscopicView), NumberEditorInfo(1, 1001), Browsable(false), DefaultValue(200f)]
        public float OculusWorldScale
        {
            get { return oculusWorldScale; }
            // Values below 1 become 1.
            set { oculusWorldScale = value;
                if (oculusWorldScale < 1) oculusWorldScale = 1;
            }
        }
        [PropGrid, Category(CategoryKeyStereoscopicView), NumberEditorInfo(0, 1), Browsable(false), DefaultValue(0.5f)]
        public float ScreenOffsetFactor
        {
            get { return screenOffsetFactor; }
            set { 
                // Values below 0 become 0; there is no upper bound here.
                if (value < 0) value = 0;
                screenOffsetFactor = value;
            }
        }
        [Category(CategoryKeyHorizontalPlane), PropGrid]
        public bool ShowHorizontalPlane
        {
            get { return showHorizontalPlane; }
            set
            {
                showHorizontalPlane = value;
            }
        }

        /// <summary>
        /// Height in world units used by updateHoriPlaneVecs for the plane, so a new value moves
        /// the plane on the next draw or hit test.
        /// </summary>
        [PropGrid, Category(CategoryKeyHorizontalPlane), NumberEditorInfo(-1000, 9000), Browsable(false)]
        public double HorizontalPlaneHeight { get; set; }

        [PropGrid, Category(CategoryKeyHorizontalPlane), Browsable(false), Obsolete, NotExportable]
        public HorizontalPlaneStyle HorizontalPlaneStyle { get; set; }

        /// <summary>
        /// Disposed when the plane size changes and in DisposeResources; nothing in this class
        /// assigns it.
        /// </summary>
        Model horizontalPlaneModel;
        /// <summary>
        /// The plane model that is drawn; it is built lazily by DrawHorizontalPlane and replaced
        /// only after a successful rebuild.
        /// </summary>
        Model horizontalPlaneMaterialModel;

        [PropGrid, Category(CategoryKeyHorizontalPlane), Browsable(false), Editor(typeof(Material3DEditor), typeof(UITypeEditor))]
        public Material3D HorizontalPlaneMaterial3D
        {
            get { return horizontalPlaneMaterial3D; }
            set { 
                // A rebuild is marked only when the new material differs by !=, so assigning the
                // same instance again does nothing.
                if (horizontalPlaneMaterial3D != value)
                {
                    horizontalPlaneMaterial3D = value;
                    recreateHorizontalPlaneMaterialModel = true;
                }
            }
        }

        [Category("3D Viewer"), PropGrid, DefaultValue(BackgroundMode.SkyBoxTextures)]
        public BackgroundMode BackgroundMode
        {
            get { return RenderOptions.BackgroundMode; }
            set { RenderOptions.BackgroundMode = value; }
        }

        [Category("3D Viewer"), PropGrid, Editor(typeof(ColorPickerEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColorPickerConverter))]
        public Color BgColor3DVp
        {
            // Edits bgColors[3], the same entry that getBgColor4(3) returns, and passes it to
            // RenderOptions as a Color3.
            get { return bgColors[3].ToColor(); }
            set { 
                bgColors[3] = value.ToColor4();
                RenderOptions.BgColor = bgColors[3].ToColor3();
            }
        }

        [Category("3D Viewer"), PropGrid]
        public string SkyBox
        {
            get { return RenderOptions.SkyBox; }
            set { RenderOptions.SkyBox = value; }
        }

        [Category("3D Viewer"), PropGrid, DefaultValue(false)]
        public bool UseFog
        {
            get { return RenderOptions.FogEnabled; }
            set { RenderOptions.FogEnabled = value; }
        }

        [Category("3D Viewer"), PropGrid, NumberEditorInfo(0, 1E+05), DefaultValue(20000f)]
        public float MaxVisibility
        {
            get { return RenderOptions.FogMaxVisibility; }
            set { RenderOptions.FogMaxVisibility = value; }
        }

        /// <summary>
        /// Always reads as null. Written values are converted into the point symbology unless they
        /// are null or use the Multipatch symbol type.
        /// </summary>
        [PropGrid, Browsable(false), NotExportable, Obsolete("Old Property")]
        public OldCreateGraphicsSettings CreateGraphicsSettings
        {
            get { return null; }
            set
            {
                if (value != null && value.SymbolType != PointType.Multipatch) //not the default for points
                {
                    OldCreateGraphicsSettings.ConvertToNew(value, Main.GraphicsSymbology.PointSymbology);
                }
            }
        }
        /// <summary>
        /// Clears the session first so that later setters skip their session work, then releases
        /// both plane models, the render option resources and the HUD brush.
        /// </summary>
        public void DisposeResources()
        {
            session = null;

            DisposeHorizontalPlaneModel();
            DisposeHorizontalPlaneMaterialModel();

            RenderOptions.DisposeResources();
			MiscHelpers.Dispose(ref hudBrush);
        }
    }
}
