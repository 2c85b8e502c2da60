/*
 * A generic base page that creates one T per page, exposes it as UserControl and disposes it with
 * the page.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public class VRPage<T> : VRPage where T : System.Windows.Forms.UserControl, new()
    {
        protected readonly T userControl = new T();

        public override System.Windows.Forms.UserControl UserControl
        {
            get
            {
                return userControl;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                userControl.Dispose();
            }
        }
    }
}
