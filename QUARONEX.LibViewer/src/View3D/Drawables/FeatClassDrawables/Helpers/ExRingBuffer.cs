/*
 * Holds a PathBuffer for a polygon's outer ring plus one for each inner ring. Every buffer is
 * built with the same line style and base-height settings.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public class ExRingBuffer:PathBuffer
    {
        public readonly PathBuffer[] InRingBuffers;

        public ExRingBuffer(View3DSession session, DSinglePolygon exRing, bool useSimpleLine, bool useBaseHeight, double baseHeight)
            :base(session,exRing.ExRing,useSimpleLine,useBaseHeight,baseHeight)
        {
            // InRingBuffers stays null when the polygon has no inner rings, so readers must check
            // for null.
            int cntIn = exRing.InRings.Length;
            if (cntIn > 0)
            {
                InRingBuffers = new PathBuffer[cntIn];
                for (int i = 0; i < cntIn; i++)
                {
                    InRingBuffers[i] = new PathBuffer(session, exRing.InRings[i], useSimpleLine, useBaseHeight, baseHeight);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Inner buffers are released only on explicit disposal. Each slot is set to null, so a
            // second Dispose skips it.
            if (disposing&&InRingBuffers!=null)
            {
                for (int i = 0; i < InRingBuffers.Length; i++)
                {
                    if (InRingBuffers[i] != null)
                    {
                        InRingBuffers[i].Dispose();
                        InRingBuffers[i] = null;
                    }
                }
            }
        }
    }
}
