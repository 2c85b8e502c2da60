/*
 * Builds and draws a seismic profile layer in the 3D view as a grid of overlapping tiles. The
 * constructor cuts the raster into columns of up to 244 samples along its width. Each column gets
 * one top tile and a run of main tiles along the raster height, and the constructor then merges
 * these tiles level by level into a single root tile. Rendering, picking and bounding-box updates
 * go through that root, while streaming priorities and streamed-resource disposal walk the flat
 * tile array. The columns' vertex buffers are created on the first RenderItem call and released by
 * disposeResources, with resCreated recording which state holds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using System.Numerics;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables
{
    /// <summary>
    /// Implements IRenderItem so a transparent layer can be queued in Render and drawn later
    /// through RenderItem, while an opaque layer is drawn straight away.
    /// </summary>
    public class SeismicDrawable : IDisposable, IRenderItem
    {
        public readonly ProfileLayer layer;
        public readonly DataRasterSeismic sgyData;
        public readonly View3DSession session;
        /// <summary>
        /// One entry per tile column; each column is handed to the tiles built on it and holds the
        /// vertex buffer that this class creates and releases.
        /// </summary>
        private SeismicColumn[] columns;
        /// <summary>
        /// Flat list in column order: for each column its top tile, then its main tiles along the
        /// raster height, ntx * (nty + 1) entries in all.
        /// </summary>
        private SeismicTile[] fullTiles;
        /// <summary>
        /// Root of the merged tile hierarchy, used for drawing, picking and bounding-box
        /// recomputation.
        /// </summary>
        private SeismicTileBase mainTile;
        /// <summary>
        /// Set before the column vertex buffers are created in RenderItem and cleared in
        /// disposeResources, so the next render builds them again.
        /// </summary>
        private bool resCreated;
        public double TopWorldMaxZ { get; private set; }
        public double TopWorldMinZ { get; private set; }
        /// <summary>
        /// Check state the current bounding box was computed for; checkBoundingBox compares against
        /// it to avoid recomputing.
        /// </summary>
        private bool wasChecked;
        public DBoundingBox wbbox;
        public readonly ClipPlane clipPlane = new ClipPlane();
        /// <summary>
        /// Check state read by the latest Render, which RenderItem uses to choose simplified
        /// drawing.
        /// </summary>
        private bool isChecked;
        private MaterialShaderData materialShaderData = new MaterialShaderData(Helpers.Color3Ex.White3);

        public SeismicDrawable(ProfileLayer layer, View3DSession session)
        {
            this.layer = layer;
            this.sgyData = layer.ProfileData;
            this.session = session;
            // Tiles step by 243 samples but span 244, so neighbouring tiles share one edge sample
            // and leave no gap.
            const int subDiv = 243;
            int nx = sgyData.Raster.Width;
            int ny = sgyData.Raster.Height;
            // Tile counts round (n - 1) / 243 up. For nx = 500, 499 / 243 = 2, and 2 * 243 + 1 =
            // 487 < 500, so ntx becomes 3 with starts 0, 243 and 486.
            int ntx = (nx - 1) / subDiv;
            int nty = (ny - 1) / subDiv;
            if (subDiv * ntx + 1 < nx) ntx++;
            if (subDiv * nty + 1 < ny) nty++;
            int isd = 0;
            int isd2 = 0;
            int nrows;
            int ncols = 0;
            // Each column needs one extra slot for its top tile, hence nty + 1 tiles per column.
            nrows = ntx * (nty + 1);
            fullTiles = new SeismicTile[nrows];
            columns = new SeismicColumn[ntx];
            int iy, firstx, nrowss;
            int z;
            SeicmicBBoxLevel seismicBBoxList;
            SeismicColumn column;
            for (iy = 0; iy < ntx; iy++)
            {
                // The last column is cut to what remains: with nx = 500 and isd = 486 it gets 14
                // samples.
                nrowss = Math.Min(244, nx - isd);
                column = new SeismicColumn(this, sgyData, isd, nrowss);
                columns[iy] = column;
                fullTiles[isd2++] = new SeismicTileTop(session, column, isd, nrowss);
                firstx = 0;
                for (z = 0; z < nty; z++)
                {
                    // Same clipping along the height, with firstx stepping by 243 for each main
                    // tile.
                    ncols = Math.Min(244, ny - firstx);
                    fullTiles[isd2] = new SeismicTileMain(session, column, isd, firstx, nrowss, ncols);
                    firstx += subDiv;
                    isd2++;
                }
                isd += subDiv;
            }

            // Array covariance lets the tile array be viewed as its base type without copying.
            var bboxs = fullTiles as SeismicTileBase[];
            seismicBBoxList = new SeicmicBBoxLevel(bboxs, ntx, nty + 1);
            // Each pass builds a coarser level from the previous one until at most one entry is
            // left in each direction.
            while (seismicBBoxList.cntX > 1 || seismicBBoxList.cntY > 1)
                seismicBBoxList = SeicmicBBoxLevel.Create(session, seismicBBoxList);
            mainTile = seismicBBoxList.bboxs[0];
        }

        /// <summary>
        /// Sets the clip plane to the vertical plane through the first and last shot point; the
        /// kept side is left of the line, or right of it with InvertClip.
        /// </summary>
        public void computeClipPlane()
        {
            var points = layer.TransformedShotPoints.Path.Points;
            DVector2 start = points[0];
            DVector2 end = points[points.Length - 1];
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            // Keeps the division defined when the first and last shot point coincide.
            if (len <= 0)
                len = 1;
            var normal = new DVector3(-dy / len, dx / len, 0);
            if (layer.InvertClip)
                normal = new DVector3(dy / len, -dx / len, 0);
            clipPlane.Plane = new DPlane(new DVector3(start.X, start.Y, 0), normal);
            clipPlane.Enabled = true;
        }

        public void computeBoundingBox()
        {
            bool isChecked = session.LayerNodeStates.IsChecked(layer);
            computeBoundingBox(isChecked);
        }

        /// <summary>
        /// Recomputes the box only when the layer's check state differs from the one last used, and
        /// returns the current state.
        /// </summary>
        bool checkBoundingBox()
        {
            bool isChecked = session.LayerNodeStates.IsChecked(layer);
            if (wasChecked != isChecked)
                computeBoundingBox(isChecked);
            return isChecked;
        }

        /// <summary>
        /// With BaseHeight 100, TopHeight 20 and Depth 500, a checked layer gets a top range of
        /// 100..120 and an unchecked one 80..120. Both get a world box from -400 to 120.
        /// </summary>
        void computeBoundingBox(bool isChecked)
        {
            wasChecked = isChecked;
            if (wasChecked)
            {
                TopWorldMaxZ = layer.BaseHeight + layer.TopHeight;
                TopWorldMinZ = layer.BaseHeight;
            }
            else
            {
                TopWorldMaxZ = layer.BaseHeight + layer.TopHeight;
                TopWorldMinZ = layer.BaseHeight - layer.TopHeight;
            }
            // The bottom reaches down by whichever is larger, Depth or TopHeight.
            double bottomHeight = layer.BaseHeight - double.Max(layer.Depth, layer.TopHeight);
            Extent extent = layer.TransformedShotPoints.Extent;
            wbbox = new DBoundingBox(ref extent, bottomHeight, TopWorldMaxZ);

            // Lets the root tile recompute its box after the layer heights were taken up.
            if (columns != null)
                mainTile.computeBBox();
        }

        public void Dispose()
        {
            // Streamed tile data is released first with loading paused, then the column vertex
            // buffers.
            DisposeStreamedResourcesWrapped();
            disposeResources();
        }

        public void DisposeStreamedResources()
        {
            // Each tile is cast to IDXResource to release what streaming loaded for it.
            foreach (SeismicTile item in fullTiles)
                ((IDXResource)item).DisposeStreamedResources();
        }

        public void disposeResources()
        {
            if (resCreated)
            {
                foreach (SeismicColumn c in columns)
                {
                    c.disposeVertexBuffer();
                }
                resCreated = false;
            }
        }

        public void DisposeStreamedResourcesWrapped()
        {
            // Loading is stopped for the duration and resumed in the finally block, so an
            // exception while disposing does not leave streaming paused.
            session.Streaming.TerminateLoading();
            try
            {
                DisposeStreamedResources();
            }
            finally
            {
                session.Streaming.ResumeLoading();
            }
        }

        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 eyePos, in BoundingFrustumEx frustum, bool isDrawn)
        {
            // Adds one priority per tile, in fullTiles order, to the caller's list; the merged
            // hierarchy is not used here.
            foreach (IDXResource item in fullTiles)
                resourcePriorities.Add(item.ComputePriority(eyePos, frustum, isDrawn, true));
        }

        public bool Intersect(ViewSettings view, in DRay ray, IntersectMode isecMode, out IntersectInformation ii)
        {
            // Brings the tile boxes up to date with the check state before picking.
            bool isChecked = checkBoundingBox();

            GlobalCoordTransform transform = view.Transform;
            ref DVector3 origin = ref view.vOrigin;
            float d;

            // The layer box and the ray are both moved into coordinates relative to view.vOrigin
            // before testing.
            var bbox = transform.getLocalFromWorld(in origin, layer.WorldBBox);
            var ray1 = view.Transform.getLocalFromWorld(in view.vOrigin, ray);

            // Coarse test against the whole layer box; only hits at distance 1.0 or less go on to
            // the tile test.
            if (Collision.RayIntersectsBox(in ray1, in bbox, out d) && d <= 1.0f)
            {
                SeismicTileBase hitTile;
                // Unchecked layers are tested in their simplified form, just as RenderItem draws
                // them.
                float? res = mainTile.Intersect(view, in ray1, !isChecked, out hitTile);

                if (res.HasValue)
                {
                    d = res.Value;
                    // The distance found on the local ray is stored with the caller's world ray.
                    ii = new IntersectInformation(in ray, d);
                    return true;
                }
            }
            ii = IntersectInformation.NoIntersection;
            return false;
        }

        public void Render(QUARONEX.LibViewer.View3D.Helpers.Rendering.ViewSettings view, ID3D11DeviceContext context)
        {
            // The profile is not drawn into shadow maps.
            if (view.vpType == VPType.vpShadowMap)
                return;

            isChecked = checkBoundingBox();

            var wBBox = layer.WorldBBox;
            Vortice.Mathematics.BoundingBox bb = view.Transform.getLocalFromWorld(in view.vOrigin, in wBBox);
            // Culls the whole layer when its box lies outside the view frustum.
            if (!Collision.FrustumIntersectsBox(in view.Frustum, in bb))
                return;

            if (layer.IsTransparent)
            {
                // Queued with its center in local coordinates, so the view draws it later through
                // RenderItem together with other transparent objects.
                view.AddTransparentObject(this, session.Transform.getLocalFromWorld(in view.vOrigin, wBBox.getCenter()), view.EffectMode);
                return;
            }
            else
            {
                RenderItem(view, context, view.EffectMode);
            }
        }

        public void RenderItem(QUARONEX.LibViewer.View3D.Helpers.Rendering.ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            // Vertex buffers are built on first use and again after disposeResources.
            if (!resCreated)
            {
                resCreated = true;
                foreach (SeismicColumn c in columns)
                    c.createVertexBuffer();
            }

            // texSeampsShort stays null here, so texData gets no resource and drawTop below is set
            // to true.
            ShaderResourceView<ID3D11Texture2D> texSeampsShort = null;
            SharedShaderParameters sharedEffectParameters = view.Content.SharedShaderParameters;
            sharedEffectParameters.SetWorldMatrixToIdentity(context);

            // For example, transparency3D 0.25 gives an opacity factor of 0.75.
            materialShaderData.OpacityFactor = 1.0f - layer.transparency3D;

            sharedEffectParameters.Material.SetValue(context, materialShaderData);

            SeismicEffect SeismicEffect = view.Content.EffectSeismic;
            SeismicShaderData seismicConsts = new SeismicShaderData();

            SeismicEffect.texData.SetResource(context, texSeampsShort);
            SeismicEffect.texColTrans.SetResource(context, view.Content.GetColorRampTexture(layer.ColorRamp));
            seismicConsts.colTransPow = layer.ColTransPow;
            seismicConsts.flipCM = false;
            seismicConsts.useTransfer = layer.UseColorTransfer;
            seismicConsts.stretchCM = layer.StretchCM;
            // A selected layer draws its top in the view's selection color instead of its own
            // topColor.
            seismicConsts.topColor = layer.IsSelected ? ColorConversions.ToColor4(view.RenderOptions.SelectedColor) : layer.topColor;
            seismicConsts.drawTop = texSeampsShort == null;

            // The layer's own clip plane is switched off while it draws, so the profile is not cut
            // by the plane that runs along it.
            if (layer.UseAsClipPlane)
            {
                clipPlane.Enabled = false;
                view.Content.SharedShaderParameters.SetClipPlanesParameters(context, view);
            }

            SeismicEffect.SeismicData.SetValue(context, seismicConsts);

            // Lighting is used only when shading is enabled; faces are double-sided, shadows and
            // viewshed are off, and blending is added for transparent layers.
            effectMode = effectMode
                .WithLight(layer.Shading != SeismicShading.Disabled)
                .AsDoubleSided()
                .NoShadowOrViewshed()
                .AddAlphaBlending(layer.IsTransparent);

            // Unchecked layers, and every layer in the Z viewport (drawn as wireframe), use the
            // simplified tile form.
            bool preferSimple = !isChecked;

            if (view.vpType == VPType.vpZ)
            {
                effectMode = effectMode.AsWireframe();
                preferSimple = true;
            }

            try
            {
                // seismicConsts is passed by reference down the tile hierarchy from the root.
                mainTile.renderTile(view, context, SeismicEffect, effectMode, preferSimple, ref seismicConsts);
            }
            finally
            {
                // Switched back on in finally so a failed draw does not leave the clip plane
                // disabled for other objects.
                if (layer.UseAsClipPlane)
                {
                    clipPlane.Enabled = true;
                    view.Content.SharedShaderParameters.SetClipPlanesParameters(context, view);
                }
            }
        }
    }
}
