/*
 * Stores everything Label3D.Add computed for one deferred label draw and replays it later through
 * Label3D.RenderInternalImmediate. ComparePriorityAndDist gives the sort order for a batch of
 * these items.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using System.Numerics;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    public class Label3DRenderItem : IRenderItem
    {
        public readonly SymbolCacheInstance cacheInstance;
        public readonly Label3D label;
        public readonly Vector3 localPos;
        public readonly Vector3 lPos;
        public readonly Vector3 vRight;
        public readonly Vector3 vUp;
        public readonly float labelSizeScale;
        public readonly float labelOffset;
        public readonly float dist;
        public readonly int stateIndex;

        public Label3DRenderItem(SymbolCacheInstance cacheInstance, Label3D label, Vector3 localPos, Vector3 lPos, Vector3 vRight, Vector3 vUp, float labelSizeScale, float labelOffset, float dist, int stateIndex)
        {
            this.cacheInstance = cacheInstance;
            this.label = label;
            this.localPos = localPos;
            this.lPos = lPos;
            this.vRight = vRight;
            this.vUp = vUp;
            this.labelSizeScale = labelSizeScale;
            this.labelOffset = labelOffset;
            this.dist = dist;
            this.stateIndex = stateIndex;
        }

        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            // Alpha blending is added to the effect mode per item, depending on whether this
            // label's texture key has transparencies.
            label.RenderInternalImmediate(cacheInstance, view,
                EffectModeHelpers.AddAlphaBlending(effectMode, label.HasTransparencies), context,
                localPos, lPos, vRight, vUp, labelSizeScale, labelOffset);
        }

        /// <summary>
        /// Items are ordered by DepthTest, then by higher Priority first, then by ascending dist.
        /// Example: with equal DepthTest, priorities 5 and 2 put the 5 first; with equal priority,
        /// dist 3 sorts before dist 8.
        /// </summary>
        public static int ComparePriorityAndDist(Label3DRenderItem a, Label3DRenderItem b)
        {
            var ret = a.label.Placement.DepthTest.CompareTo(b.label.Placement.DepthTest);
            if (ret == 0)
            {
                ret = b.label.Priority.CompareTo(a.label.Priority);
            }
            if (ret == 0)
            {
                ret = a.dist.CompareTo(b.dist);
            }
            return ret;
        }
    }
}
