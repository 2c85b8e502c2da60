/*
 * Shows an image, zoomed to fit, under the given title; the window matches the image size when it
 * is smaller than the virtual screen and is maximized otherwise.
 */
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
  public partial class PhotoForm : Form
  {
    public PhotoForm(Image image, string name)
    {
      this.InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.pictureBox1.Image = image;
      this.Text = name;
      var width = image.Size.Width;
      var height = image.Size.Height;
      if (width < SystemInformation.VirtualScreen.Width && height < SystemInformation.VirtualScreen.Height)
        this.ClientSize = new Size(width, height);
      else
        this.WindowState = FormWindowState.Maximized;
    }
  }
}
