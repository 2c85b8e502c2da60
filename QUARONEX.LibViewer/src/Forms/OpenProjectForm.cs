/*
 * A modal dialog for choosing one project file from four tabs (recent projects, a local folder
 * tree, a central folder tree and template files) or from a browse dialog. The constructor loads
 * the lists and removes the tabs that do not apply. The folder trees are filled lazily by InitTab,
 * which runs when the form is first shown and on each tab change. The OK button, double-click and
 * the preview all read the choice through GetSelectedPath. A non-null choice closes the dialog
 * with OK and is exposed as SelectedObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibViewer.Controls;

namespace QUARONEX.LibViewer.Forms
{
	public class OpenProjectForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Supplies the recent list, the project extensions, the file filter and the app
		/// configuration.
		/// </summary>
		private readonly MapViewerManager main;
		/// <summary>
		/// Optional image path, used as the preview when a project has no PNG of its own.
		/// </summary>
		private readonly string logo;
		private readonly string localDirectory;
		private readonly string centralDirectory;
		/// <summary>
		/// Set once the local tree has been filled, so later visits to that tab do not reload it.
		/// </summary>
		private bool localInited;
		private bool centralInited;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage_recent;
		private System.Windows.Forms.TabPage tabPage_templates;
		private System.Windows.Forms.ListBox listBox_recent;
		private System.Windows.Forms.ListBox listBoxTemplates;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TabPage tabPage_local;
		private System.Windows.Forms.TabPage tabPage_central;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button button_browse;
		private FileTreeUserControl fileTreeUserControlCentral;
		private FileTreeUserControl fileTreeUserControlLocal;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.CheckBox checkBox_notShowAgain;
		private System.Windows.Forms.Button btnShowHelp;

		/// <summary>
		/// Null until OK, a double-click or Browse yields a path. It is also overwritten with null
		/// when OK is pressed with nothing selected.
		/// </summary>
		public string SelectedObject { get; private set; }

		/// <summary>
		/// Copied from the checkbox when the form closes, so it is valid only after the dialog has
		/// closed.
		/// </summary>
		public bool DoNotShowAgain { get; private set; }

		public OpenProjectForm(string title, MapViewerManager main, string localDirectory, string centralDirectory, List<string> templatesDirectories, bool showNotAgain = false, string logo = null,
			int selectedTab = -1, bool showRecent = true, string helpTopic = null)
		{
			InitializeComponent();

			GuiHelpers.FixDpiScalingIssues(this);

			// The initial preview depends on whether the AddData extension is enabled. A later
			// selection replaces it.
			pictureBox1.Image = main.AppConfig.IsExtensionEnabled("AddData") ? ResLibViewerImages.Project : ResLibViewerImages.Project_CMP;

			Text = title;
			this.localDirectory = localDirectory;
			this.centralDirectory = centralDirectory;
			this.main = main;
			this.logo = logo;

			// The list box shows and returns the strings from this list directly, and
			// GetSelectedPath reads them back unchanged as paths.
			listBox_recent.DataSource = main.GetRecentProjects(false);
			checkBox_notShowAgain.Visible = showNotAgain;

			// The index counts tabs in designer order (0 recent, 1 local, 2 central, 3 templates),
			// because it is applied before any tab is removed below.
			if (selectedTab > -1 && tabControl1.TabPages.Count > selectedTab)
			{
				tabControl1.SelectedIndex = selectedTab;
			}

			// Without a central directory the central tab is dropped, so InitTab can never call
			// fillTree with a null central path.
			if (centralDirectory == null)
			{
				tabControl1.TabPages.Remove(tabPage_central);
			}

			// Collects matches from every existing folder in order. A file reachable from two
			// listed folders appears twice.
			List<string> templatesPaths = new();
			if (templatesDirectories != null)
			{
				foreach (string templatesDirectory in templatesDirectories)
				{
					if (Directory.Exists(templatesDirectory))
					{
						// Searches subfolders too. Folders that do not exist are skipped.
						templatesPaths.AddRange(Directory.GetFiles(templatesDirectory, "*" + this.main.ProjectExtension, SearchOption.AllDirectories));
					}
				}
			}

			// Hides the templates tab when no template files were found.
			if (!templatesPaths.Any())
			{
				tabControl1.TabPages.Remove(tabPage_templates);
			}
			else
			{
				listBoxTemplates.DataSource = templatesPaths;
			}

			// Removing the recent tab happens last, after the index chosen above has already been
			// applied.
			if (!showRecent)
				tabControl1.TabPages.Remove(tabPage_recent);

			// With no explicit topic, the help button is bound to this form's type.
			if (helpTopic == null)
				HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
			else
				HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic);
		}

		/// <summary>
		/// Fills the tree of the tab that is selected at first display and shows its preview.
		/// Because of the flags, this does not refill a tree that was already loaded.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			InitTab();
		}

		/// <summary>
		/// The filter allows every readable project extension, while GetIconDrawer tells only .cmp
		/// and .cmpaux apart. Other extensions get the full icon.
		/// </summary>
		private void fillTree(string directory, FileTreeUserControl fileTreeUserControl)
		{
			// localDirectory may be null, because nothing in this form checks it.
			fileTreeUserControl.Directory = directory;
			// Builds one pattern per readable extension; for example, ".x" and ".y" give
			// "*.x;*.y".
			fileTreeUserControl.Filter = string.Join(';', main.ReadableProjectExtensions.Select(p => "*" + p.Item1));
			// The tree asks this method for the icon of each path it shows.
			fileTreeUserControl.GetPathIconFunc = GetIconDrawer;
			try
			{
				fileTreeUserControl.RefreshTree();
			}
			catch (Exception)
			{
				// After any failure, the tree is reset to no directory and refreshed again, so the
				// tab shows an empty tree. This second refresh is not guarded.
				fileTreeUserControl.Directory = null;
				fileTreeUserControl.RefreshTree();
			}
		}

		/// <summary>
		/// A folder always gets the folder icon. Only files ending in .cmp or .cmpaux get the other
		/// map icon.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
		private QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.IIconDrawer GetIconDrawer(string path, bool isDir)
		{
			if (!isDir)
			{
				if (path.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) || path.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
				{
					return new ImageIconDrawer(QUARONEX.LibViewer.ResLibViewerImages.CyraVel_express);
				}
				return new ImageIconDrawer(QUARONEX.LibViewer.ResLibViewerImages.CyraVel_full);
			}
			return new ImageIconDrawer(QUARONEX.LibViewer.ResLibViewerImages.Folder);
		}

		/// <summary>
		/// Both list boxes hold plain path strings. Any non-string item yields null through the
		/// 'as' cast.
		/// </summary>
		private string getFullPathForSelectedItem(ListBox listBox)
		{
			string projectFilePath = listBox.SelectedItem as string;
			// An empty entry counts as no selection. Other items are returned exactly as listed.
			if (string.IsNullOrEmpty(projectFilePath))
			{
				return null;
			}

			return projectFilePath;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Runs on every close, including Cancel and the window's close box, so the choice is
			// kept whatever the dialog result.
			DoNotShowAgain = checkBox_notShowAgain.Checked;
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Shares its logic with SelectedPathDoubleClick: store the path, and close with OK only if
		/// it is non-null.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			SelectedObject = GetSelectedPath();
			// With nothing selected, the dialog stays open.
			if (SelectedObject != null)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Returns null when nothing is selected or when the current tab is none of the four, for
		/// example after every tab was removed.
		/// </summary>
		private string GetSelectedPath()
		{
			string result = null;
			if (tabControl1.SelectedTab == tabPage_recent)
			{
				result = getFullPathForSelectedItem(listBox_recent);
			}
			else if (tabControl1.SelectedTab == tabPage_local)
			{
				result = fileTreeUserControlLocal.GetSelectedPath();
			}
			else if (tabControl1.SelectedTab == tabPage_central)
			{
				result = fileTreeUserControlCentral.GetSelectedPath();
			}
			else if (tabControl1.SelectedTab == tabPage_templates)
			{
				result = getFullPathForSelectedItem(listBoxTemplates);
			}

			return result;
		}

		/// <summary>
		/// A double-click anywhere in the list or tree closes the dialog only if an item is
		/// currently selected.
		/// </summary>
		private void SelectedPathDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			SelectedObject = GetSelectedPath();
			if (SelectedObject != null)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Shared by both list boxes and both trees. The path is re-read from the current tab
		/// rather than from the sender.
		/// </summary>
		private void SelectedProjectChanged(object sender, EventArgs e)
		{
			SelectedProjectChanged(GetSelectedPath());
		}

		/// <summary>
		/// Picks the preview: a PNG with the project's name next to it, then the configured logo,
		/// then a built-in image chosen by extension. A null selection leaves the current preview
		/// unchanged.
		/// </summary>
		private void SelectedProjectChanged(string selectedProject)
		{
			if (selectedProject != null)
			{
				// Cleared first, so the box shows nothing while the new image loads.
				pictureBox1.Image = null;
				System.Drawing.Image image = null;
				try
				{
					// For example, "maps/a.cmp" gives "maps/a.png".
					string logoPath = Path.ChangeExtension(selectedProject, ".png");
					if (QUARONEX.LibGo.Helpers.FileHelpers.CheckFileExists(logoPath, 500))
					{
						// Any exception from the checks or loads is swallowed, leaving image null
						// so the built-in fallback below is used.
						image = ImageLoader.LoadImageToMemory(logoPath);
					}
					else if (!string.IsNullOrEmpty(logo) && QUARONEX.LibGo.Helpers.FileHelpers.CheckFileExists(logo, 500))
					{
						image = new System.Drawing.Bitmap(logo);
					}
				}
				catch
				{
				}

				if (image == null)
				{
					if (selectedProject.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) || selectedProject.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
						image = ResLibViewerImages.Project_CMP;
					else
						image = ResLibViewerImages.Project;
				}

				// Only an image smaller than the box in both directions is shown at its own size.
				// For example, 64x64 in a 200x150 box is centred, but 300x100 is zoomed to fit.
				if (image.Width < pictureBox1.Width && image.Height < pictureBox1.Height)
				{
					pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				}
				else
				{
					pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
				}

				pictureBox1.Image = image;
			}
		}

		/// <summary>
		/// Closing runs OnFormClosing, so DoNotShowAgain is still recorded on cancel.
		/// </summary>
		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// The browsed path is accepted without regard to the current tab or its selection.
			string path = GuiHelpers.BrowseFile(main.ReadableProjectsFileFilter, 1, null, main.ProjectExtension + "Projects", null);
			// A cancelled browse leaves the dialog open.
			if (!string.IsNullOrEmpty(path))
			{
				SelectedObject = path;
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Fills each folder tree only the first time its tab is shown. The flag is set even when
		/// filling fell back to an empty tree, so that tab is never retried.
		/// </summary>
		private void InitTab()
		{
			// Only the current tab is considered. A tab that was never opened keeps an unfilled
			// tree.
			if (tabControl1.SelectedTab == tabPage_local && !this.localInited)
			{
				fillTree(localDirectory, fileTreeUserControlLocal);
				localInited = true;
			}
			else if (tabControl1.SelectedTab == tabPage_central && !this.centralInited)
			{
				fillTree(centralDirectory, fileTreeUserControlCentral);
				centralInited = true;
			}
			// Refreshes the preview for whatever is selected on the newly shown tab.
			SelectedProjectChanged(GetSelectedPath());
		}

		/// <summary>
		/// Fires on every tab switch. The flags in InitTab keep repeat visits cheap, and the
		/// preview is refreshed each time.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			InitTab();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns imageList1, which was created with it as its container, so disposing
			// it releases the image list.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenProjectForm));
			this.button_OK = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_recent = new System.Windows.Forms.TabPage();
			this.listBox_recent = new System.Windows.Forms.ListBox();
			this.tabPage_local = new System.Windows.Forms.TabPage();
			this.fileTreeUserControlLocal = new QUARONEX.LibViewer.Controls.FileTreeUserControl();
			this.tabPage_central = new System.Windows.Forms.TabPage();
			this.fileTreeUserControlCentral = new QUARONEX.LibViewer.Controls.FileTreeUserControl();
			this.tabPage_templates = new System.Windows.Forms.TabPage();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.button_cancel = new System.Windows.Forms.Button();
			this.button_browse = new System.Windows.Forms.Button();
			this.checkBox_notShowAgain = new System.Windows.Forms.CheckBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.listBoxTemplates = new System.Windows.Forms.ListBox();
			this.tabControl1.SuspendLayout();
			this.tabPage_recent.SuspendLayout();
			this.tabPage_local.SuspendLayout();
			this.tabPage_central.SuspendLayout();
			this.tabPage_templates.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			// 
			// button_OK
			// 
			resources.ApplyResources(this.button_OK, "button_OK");
			this.button_OK.Name = "button_OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage_recent);
			this.tabControl1.Controls.Add(this.tabPage_local);
			this.tabControl1.Controls.Add(this.tabPage_central);
			this.tabControl1.Controls.Add(this.tabPage_templates);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage_recent
			// 
			this.tabPage_recent.Controls.Add(this.listBox_recent);
			resources.ApplyResources(this.tabPage_recent, "tabPage_recent");
			this.tabPage_recent.Name = "tabPage_recent";
			this.tabPage_recent.UseVisualStyleBackColor = true;
			// 
			// listBox_recent
			// 
			resources.ApplyResources(this.listBox_recent, "listBox_recent");
			this.listBox_recent.FormattingEnabled = true;
			this.listBox_recent.Name = "listBox_recent";
			this.listBox_recent.SelectedIndexChanged += new System.EventHandler(this.SelectedProjectChanged);
			this.listBox_recent.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SelectedPathDoubleClick);
			// 
			// tabPage_local
			// 
			this.tabPage_local.Controls.Add(this.fileTreeUserControlLocal);
			resources.ApplyResources(this.tabPage_local, "tabPage_local");
			this.tabPage_local.Name = "tabPage_local";
			this.tabPage_local.UseVisualStyleBackColor = true;
			// 
			// fileTreeUserControlLocal
			// 
			this.fileTreeUserControlLocal.AllowDirectorySelection = false;
			this.fileTreeUserControlLocal.AllowMultiSelection = false;
			this.fileTreeUserControlLocal.DirectoriesOnly = false;
			this.fileTreeUserControlLocal.Directory = null;
			resources.ApplyResources(this.fileTreeUserControlLocal, "fileTreeUserControlLocal");
			this.fileTreeUserControlLocal.Filter = null;
			this.fileTreeUserControlLocal.GetPathIconFunc = null;
			this.fileTreeUserControlLocal.Name = "fileTreeUserControlLocal";
			this.fileTreeUserControlLocal.SelectedPathChanged += new System.EventHandler(this.SelectedProjectChanged);
			this.fileTreeUserControlLocal.SelectedPathDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SelectedPathDoubleClick);
			// 
			// tabPage_central
			// 
			this.tabPage_central.Controls.Add(this.fileTreeUserControlCentral);
			resources.ApplyResources(this.tabPage_central, "tabPage_central");
			this.tabPage_central.Name = "tabPage_central";
			this.tabPage_central.UseVisualStyleBackColor = true;
			// 
			// fileTreeUserControlCentral
			// 
			this.fileTreeUserControlCentral.AllowDirectorySelection = false;
			this.fileTreeUserControlCentral.AllowMultiSelection = false;
			this.fileTreeUserControlCentral.DirectoriesOnly = false;
			this.fileTreeUserControlCentral.Directory = null;
			resources.ApplyResources(this.fileTreeUserControlCentral, "fileTreeUserControlCentral");
			this.fileTreeUserControlCentral.Filter = null;
			this.fileTreeUserControlCentral.GetPathIconFunc = null;
			this.fileTreeUserControlCentral.Name = "fileTreeUserControlCentral";
			this.fileTreeUserControlCentral.SelectedPathChanged += new System.EventHandler(this.SelectedProjectChanged);
			this.fileTreeUserControlCentral.SelectedPathDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SelectedPathDoubleClick);
			// 
			// tabPage_templates
			// 
			this.tabPage_templates.Controls.Add(this.listBoxTemplates);
			resources.ApplyResources(this.tabPage_templates, "tabPage_templates");
			this.tabPage_templates.Name = "tabPage_templates";
			this.tabPage_templates.UseVisualStyleBackColor = true;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "Folder.png");
			this.imageList1.Images.SetKeyName(1, "keyboard_command.png");
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// button_browse
			// 
			resources.ApplyResources(this.button_browse, "button_browse");
			this.button_browse.Name = "button_browse";
			this.button_browse.UseVisualStyleBackColor = true;
			this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
			// 
			// checkBox_notShowAgain
			// 
			resources.ApplyResources(this.checkBox_notShowAgain, "checkBox_notShowAgain");
			this.checkBox_notShowAgain.Name = "checkBox_notShowAgain";
			this.checkBox_notShowAgain.UseVisualStyleBackColor = true;
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// listBoxTemplates
			// 
			resources.ApplyResources(this.listBoxTemplates, "listBoxTemplates");
			this.listBoxTemplates.FormattingEnabled = true;
			this.listBoxTemplates.Name = "listBoxTemplates";
			this.listBoxTemplates.SelectedIndexChanged += new System.EventHandler(this.SelectedProjectChanged);
			this.listBoxTemplates.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.SelectedPathDoubleClick);
			// 
			// OpenProjectForm
			// 
			this.AcceptButton = this.button_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.button_cancel;
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.checkBox_notShowAgain);
			this.Controls.Add(this.button_browse);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button_OK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenProjectForm";
			this.ShowIcon = false;
			this.tabControl1.ResumeLayout(false);
			this.tabPage_recent.ResumeLayout(false);
			this.tabPage_local.ResumeLayout(false);
			this.tabPage_central.ResumeLayout(false);
			this.tabPage_templates.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
