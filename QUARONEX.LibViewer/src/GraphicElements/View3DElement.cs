/*
 * Holds center, left and right eye positions, a vector list with room for three entries, and a
 * symbology. Its spatial-reference hook does nothing.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.GraphicElements
{
    public partial class View3DElement : BaseElement
    {
        public DVector3 vEye, vEyeLeft, vEyeRight;
        readonly List<DVector3> vecs;
        Symbology Symbology;

        public View3DElement(Symbology symb)
            : base("3D View Object")
        {
            vecs = new List<DVector3>(3);
            Symbology = symb;
        }

        /// <summary>
        /// Left empty, so the eye vectors are not reprojected when the reference changes.
        /// </summary>
        public override void OnSpatRefChanged(ISpatRef oldSpatRef, ISpatRef newSpatRef)
        {
        }
    }
}
