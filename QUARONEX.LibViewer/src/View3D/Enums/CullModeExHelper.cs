/*
 * Maps between Direct3D CullMode and the extended CullModeEx, and folds a CullModeEx into an
 * EffectMode. Back culling corresponds to OneSided and Front to OneSidedInversed, in both
 * directions; any other value becomes None.
 */
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Enums
{
    /// <summary>
    /// helpers for <see cref="CullModeEx"/>, an extension to CullMode for culling double sided polygons and to cull polygons smaller than a given size
    /// </summary>
    // ReSharper disable once CommentTypo
    // ReSharper disable once CommentTypo
    public static class CullModeExHelper
    {
        public static CullModeEx Convert(this CullMode mode, CullModeEx defaultCull = CullModeEx.None)
        {
            switch (mode)
            {
                case CullMode.Front: return CullModeEx.OneSidedInversed;
                case CullMode.Back: return CullModeEx.OneSided;
                default: return CullModeEx.None;
            }

        }


        public static CullMode Convert(this CullModeEx mode)
        {
            switch (mode)
            {
                case CullModeEx.OneSided: return CullMode.Back;
                case CullModeEx.OneSidedInversed: return CullMode.Front;
                default: return CullMode.None;
            }
        }

        public static void Apply(this CullModeEx cullMode, ref EffectMode effectMode)
        {
            // DoubleSidedInconsistent is tested first and needs all of its bits, while the other
            // sidedness flags need any one bit. At most one sidedness change is made, and with no
            // sidedness flag effectMode keeps its current sidedness.
            if ((cullMode & CullModeEx.DoubleSidedInconsistent) == CullModeEx.DoubleSidedInconsistent)
                effectMode = effectMode.AsDoubleSidedInconsistent();
            else if ((cullMode & CullModeEx.DoubleSided) != CullModeEx.None)
                effectMode = effectMode.AsDoubleSided();
            else if ((cullMode & CullModeEx.OneSided) != CullModeEx.None)
                effectMode = effectMode.AsOneSided();
            // Inversed is checked separately, so it applies on top of whichever sidedness branch
            // ran, or on its own.
            if ((cullMode & CullModeEx.Inversed) != CullModeEx.None)
                effectMode = effectMode.Inverse(EffectMode.InversedFacing);
                
        }
    }
}
