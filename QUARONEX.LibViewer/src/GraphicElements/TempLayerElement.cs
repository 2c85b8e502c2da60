/*
 * Wraps a layer as a graphic element. 3D rendering, 2D drawing and spatial-reference changes are
 * all passed straight to that layer.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.GraphicElements
{
    public class TempLayerElement : BaseElement
    {
        readonly BaseLayer layer;

        /// <summary>
        /// The element takes the layer's name.
        /// </summary>
        public TempLayerElement(BaseLayer layer)
            : base(layer.Name)
        {
            this.layer = layer;
        }

        public override void DrawGraphics3D(ViewSettings view,
            ID3D11DeviceContext context)
        {
            layer.tryRenderLayer(view, context);
        }

        public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            // Background is drawn before foreground, so foreground graphics end up on top.
            layer.DrawBgGraphicsWrapped(layerNodeStates, mapInfo, renderer);
            layer.DrawFgGraphicsWrapped(layerNodeStates, mapInfo, renderer);
        }

        public override void OnSpatRefChanged(QUARONEX.LibGo.CoordinateSystems.ISpatRef oldSpatRef, QUARONEX.LibGo.CoordinateSystems.ISpatRef newSpatRef)
        {
            // The old and new references are not passed on; the layer handles the change itself.
            layer.OnSpatRefChanged();
        }
    }
}
