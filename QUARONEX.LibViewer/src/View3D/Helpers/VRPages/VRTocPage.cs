/*
 * A page that registers its table-of-contents control with the session and the page's
 * InvalidateTexture callback.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public class VRTocPage : VRPage<QUARONEX.LibViewer.View3D.Helpers.VRUserControls.VRTocUserControl>
    {
        public VRTocPage(View3DSession session)
        {
            userControl.Register(session, InvalidateTexture, true);
        }
    }
}
