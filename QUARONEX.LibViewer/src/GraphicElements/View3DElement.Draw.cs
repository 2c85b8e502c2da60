using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.GraphicElements
{
    public partial class View3DElement
    {
        /// <summary>
        /// Draws the 3D viewer's view on the map: the triangle from the eye to the left and right
        /// ends of the view, with the element's symbology. Nothing is drawn while the three points
        /// coincide (no view set yet).
        /// </summary>
        public override void DrawGraphics(ILayerCheckStateProvider layerNodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            vecs.Clear();
            vecs.Add(vEye);
            vecs.Add(vEyeLeft);
            vecs.Add(vEyeRight);
            var points = vecs.Select(v => v.getVec2()).ToImmutableArray();
            if (points[0] == points[1] && points[0] == points[2])
                return;
            renderer.DrawGeometry(new DSinglePolygon(points, mapInfo.SpatRef), mapInfo, Symbology);
        }
    }
}
