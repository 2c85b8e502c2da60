/*
 * Lets the user choose an image path, then on OK copies the session's render target into a bitmap
 * and saves it. Saving needs the session's immediate context, and the dialog closes with OK only
 * after the file is written.
 */
using System.Drawing.Imaging;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.View3D.Forms;

/// <summary>
/// Saves a screenshot of the 3D view (the last drawn frame) to an image file.
/// </summary>
public partial class CreateScreenshotForm : Form {
	private readonly View3DSession session;

	public CreateScreenshotForm(View3DSession session) {
		this.session = session;
		InitializeComponent();
		this.FixDpiScalingIssues();
		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	private void btnBrowse_Click(object sender, EventArgs e) {
		string path = GuiHelpers.BrowseSaveFile("PNG file (*.png)|*.png|JPEG file (*.jpg)|*.jpg|Bitmap file (*.bmp)|*.bmp",
			"png", null, "View3D_Screenshot", "screenshot", true, true, null);
		if (path != null)
			txtBoxFile.Text = path;
	}

	private void btnOk_Click(object sender, EventArgs e) {
		// Nothing is saved unless the path is rooted.
		if (txtBoxFile.TextLength == 0 || !Path.IsPathRooted(txtBoxFile.Text))
			return;
		using (var contextLock = session.Content.TryGetImmediateContext()) {
			// If the context can't be taken, the click does nothing and the dialog stays open; the
			// lock is held until the file is written.
			if (contextLock == null)
				return;
			using Bitmap bitmap = session.RenderOutput.SaveRenderTargetToBitmap(contextLock.Context);
			bitmap.Save(txtBoxFile.Text, getImageFormat(txtBoxFile.Text));
		}
		DialogResult = DialogResult.OK;
		Close();
	}

	/// <summary>
	/// The extension match ignores case, so "shot.JPEG" gives Jpeg; any other or missing extension
	/// falls back to Png, even if the file name says otherwise.
	/// </summary>
	private static ImageFormat getImageFormat(string path) {
		string extension = Path.GetExtension(path);
		if (extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
			return ImageFormat.Jpeg;
		if (extension.Equals(".bmp", StringComparison.OrdinalIgnoreCase))
			return ImageFormat.Bmp;
		return ImageFormat.Png;
	}
}
