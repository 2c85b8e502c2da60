/*
 * VR tool that only hides the scale label.
 */
using System.Windows.Forms;

namespace QUARONEX.LibViewer.View3D.Helpers.VRTools
{
    public class VRNoTool : VRTool
    {
        public override bool ShowScaleLabel
        {
            get { return false; }
        }
    }
}
