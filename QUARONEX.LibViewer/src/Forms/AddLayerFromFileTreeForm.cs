/*
 * Lets the user pick a directory (typed, browsed, or chosen from the saved list in
 * main.LayerDirectories) and a file filter, then shows that directory as a tree whose files and
 * .gdb folders can be dragged, added as map layers or inspected. The directory text box and filter
 * combo hold the state; RefreshTree copies them into the tree control, so callers that change them
 * must call it afterwards. A right-click on the selection builds a context menu whose items depend
 * on AllowAddAsLayer. The menu handlers either pass paths to main.AddLayersFromFile or write a
 * text report of vector tables and raster subdatasets.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibViewer.MapCommands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace QUARONEX.LibViewer.Forms {
	/// <summary>
	/// Control for browsing a directory tree and adding its files as layers.
	/// </summary>
	public partial class AddLayerFromFileTreeForm : UserControl {
		private readonly MapViewerManager main;
		/// <summary>
		/// These settings override the designer values for multi-selection and directory selection.
		/// AddLayersCommand.GetFilters must yield at least one entry, or SelectedIndex = 0 throws.
		/// Setting the index raises SelectedIndexChanged, which already runs RefreshTree once with
		/// the current directory text.
		/// </summary>
		public AddLayerFromFileTreeForm(MapViewerManager main, string initialDirectory = null) {
			InitializeComponent();
			this.main = main;
			fileTreeUserControl1.AllowMultiSelection = true;
			fileTreeUserControl1.AllowDirectorySelection = true;
			fileTreeUserControl1.GetPathIconFunc = GetIconDrawer;
			// A drag is allowed only when every dragged node is a file or a .gdb directory.
			fileTreeUserControl1.AllowDragFunc = nodes => nodes.All(AllowAddAsLayer);

			comboBoxFilter.Items.AddRange(AddLayersCommand.GetFilters(this.main.AppConfig).Select(p => p.Item2).ToArray());
			comboBoxFilter.SelectedIndex = 0;
			comboBoxFilter.Resize += comboBoxFilter_Resize;

			if (!string.IsNullOrEmpty(initialDirectory)) {
				textBoxDirectory.Text = initialDirectory;
				RefreshTree();
			}
		}
		/// <summary>
		/// When the combo is resized while it is not focused, the text selection collapses to the
		/// start so the filter text is not left highlighted.
		/// </summary>
		private void comboBoxFilter_Resize(object sender, System.EventArgs e) {
			if (!comboBoxFilter.Focused) {
				comboBoxFilter.Select(0, 0);
			}
		}

		/// <summary>
		/// Setting this only changes the text box; the tree is not reloaded until RefreshTree runs.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Directory {
			get => textBoxDirectory.Text;
			set => textBoxDirectory.Text = value;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Filter {
			get => comboBoxFilter.Text;
			set => comboBoxFilter.Text = value;
		}

		/// <summary>
		/// Files and .gdb directories get the layer icon; any other directory gets the folder icon.
		/// </summary>
		private IIconDrawer GetIconDrawer(string path, bool isDir) {
			if (AllowAddAsLayer((path, isDir)))
				return new ImageIconDrawer(ResLibViewerImages.layer);
			return new ImageIconDrawer(ResLibViewerImages.Folder);
		}
		/// <summary>
		/// A blank or whitespace filter falls back to "*.*", so the tree never receives an empty
		/// pattern.
		/// </summary>
		public void RefreshTree() {
			fileTreeUserControl1.Directory = textBoxDirectory.Text;
			if (!string.IsNullOrWhiteSpace(comboBoxFilter.Text))
				fileTreeUserControl1.Filter = comboBoxFilter.Text;
			else
				fileTreeUserControl1.Filter = "*.*";
			fileTreeUserControl1.RefreshTree();
		}

		private void buttonRefresh_Click(object sender, EventArgs e) {
			RefreshTree();
		}

		/// <summary>
		/// Adds the current directory to the saved list. Errors are logged, not shown to the user.
		/// </summary>
		private void button_Save_Click(object sender, EventArgs e) {
			try {
				if (!string.IsNullOrWhiteSpace(textBoxDirectory.Text)) {
					main.LayerDirectories.Add(textBoxDirectory.Text);
				}
			} catch (Exception ex) {
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// Picks a directory from the saved list; an empty choice leaves the current directory and
		/// tree unchanged.
		/// </summary>
		private void button_Open_Click(object sender, EventArgs e) {
			var dlg = new SelectStringFromListForm(ResLibViewerStrings.URL, main.LayerDirectories);
			if (dlg.ShowDialogEx() == DialogResult.OK) {
				if (!string.IsNullOrEmpty(dlg.SelectedObject)) {
					textBoxDirectory.Text = dlg.SelectedObject;
					RefreshTree();
				}
			}
		}

		private void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e) {
			RefreshTree();
		}

		private void comboBoxFilter_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Enter)
				RefreshTree();
		}

		private void textBoxDirectory_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Enter)
				RefreshTree();
		}
		/// <summary>
		/// Every file counts as a layer candidate; a directory counts only when its name ends in
		/// .gdb, ignoring case. For example, "Roads.GDB" gives true and "Roads" gives false.
		/// </summary>
		private static bool AllowAddAsLayer((string path, bool isDir) path) {
			if (!path.isDir)
				return true;
			else if (path.path.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase))
				return true;
			return false;
		}
		/// <summary>
		/// With two selected files, add and info are shown; with one plain folder, only add-all is
		/// shown. With a folder and a file together, no item is available, so the menu is not
		/// shown.
		/// </summary>
		private void fileTreeUserControl1_SelectedPathClick(object sender, MouseEventArgs e) {
			if (e.Button == System.Windows.Forms.MouseButtons.Right) {
				var selected = fileTreeUserControl1.GetSelected();
				addAsLayerToolStripMenuItem.Available = selected.All(AllowAddAsLayer);
				addAllLayersFromFolderToolStripMenuItem.Available = selected.Count == 1 && !AllowAddAsLayer(selected[0]);
				showLayerInfoToolStripMenuItem.Available = selected.All(AllowAddAsLayer);
				// The cast requires every menu entry to be a ToolStripMenuItem.
				if (contextMenuStrip1.Items.Cast<ToolStripMenuItem>().Any(p => p.Available))
					contextMenuStrip1.Show(fileTreeUserControl1, e.Location);
			}
		}

		private void addAsLayerToolStripMenuItem_Click(object sender, EventArgs e) {
			main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, fileTreeUserControl1.GetSelected().Where(AllowAddAsLayer).Select(p => p.path).ToArray());
		}

		/// <summary>
		/// Enumerates entries under the one selected folder using the tree's current filter and
		/// keeps files and .gdb directories. With 9 paths it loads them at once; with 10 or more it
		/// asks for confirmation first.
		/// </summary>
		private void addAllLayersFromFolderToolStripMenuItem_Click(object sender, EventArgs e) {
			var selected = fileTreeUserControl1.GetSelected();
			if (selected.Count == 1 && selected[0].isDirectory) {
				var paths = FS.GetEntriesEx(selected[0].path, fileTreeUserControl1.Filter, true, true).Where(AllowAddAsLayer).Select(p => p.path).ToArray();
				if (paths.Length < 10 || MessageBoxEx.Show(string.Format(ResLibViewerStrings.Open__0__layers_, paths.Length), this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes) {
					main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, paths);
				}
			}
		}

		/// <summary>
		/// Each selected path is probed separately as vector and as raster, so one path can appear
		/// in both sections. Any exception is swallowed, so one unreadable path does not stop the
		/// report. Holding Ctrl also opens each table to read its feature count.
		/// </summary>
		private void showLayerInfoToolStripMenuItem_Click(object sender, EventArgs e) {
			var showEntireInfo = CurrentKeyState.IsControlPressed();
			var selected = fileTreeUserControl1.GetSelected();
			StringWriter result = new StringWriter();
			foreach (var layerInfo in selected) {
				try {
					IFeatureTableInfoSource source = FeatureTableLoader.GetFeatureTableInfoSource(layerInfo.path);
					if (source != null && source.TableCount > 0) {
						result.WriteLine("Vector: " + PathEx.GetFileName(layerInfo.path));
						foreach (var name in source.GetTableNames()) {
							result.WriteLine("  " + name);
							var tableInfo = source.GetTableInfoByName(name);
							result.WriteLine($"    Geometry={tableInfo.GeometryType}");
							result.WriteLine($"    Z-Aware={tableInfo.ZAware}");
							result.WriteLine($"    SpatRef=" + (tableInfo.SpatialReference?.Name ?? "None") + " ");
							if (showEntireInfo) {
								// The reader is opened for each table and disposed right after its
								// count is read.
								using (var reader = FeatureTableLoader.CreateLoader(layerInfo.path, name).OpenExisting(ProcessInfo.NoDialog, null, null, null)) {
									result.WriteLine($"    FeatureCount={reader.FeatureCount}");
								}
							}
							result.WriteLine("    Columns=" + string.Join("; ", tableInfo.GetColumns().Select(DataTableHelpers.GetColumnNameAndType)));
							result.WriteLine();
						}
					}
				} catch {
				}
				try {
					var subDatasets = RasterCreator.GetSubDatasets(layerInfo.path);
					if (subDatasets != null && subDatasets.Length > 0) {
						result.WriteLine("Raster: " + PathEx.GetFileName(layerInfo.path));
						foreach (var subDataset in subDatasets) {
							var rasterInfo = RasterCreator.OpenRasterInfo(subDataset.Connection);
							if (rasterInfo != null) {
								result.WriteLine("  " + subDataset.Name);
								result.WriteLine("    Height=" + rasterInfo.Height.ToString());
								result.WriteLine("    Width=" + rasterInfo.Width.ToString());
								result.WriteLine("    CellSize=" + rasterInfo.CellSize.X.ToString(CultureInfo.InvariantCulture) + "; " + rasterInfo.CellSize.Y.ToString(CultureInfo.InvariantCulture));
								// Invariant culture keeps dots as decimal separators, and spaces
								// in the extent text become "; " separators.
								result.WriteLine("    Extent=" + rasterInfo.Extent.ToString(CultureInfo.InvariantCulture).Replace(" ", "; "));
								result.WriteLine("    SpatRef=" + (rasterInfo.SpatRef?.Name ?? "None"));
								result.WriteLine("    BandCount=" + rasterInfo.BandCount.ToString());
								result.WriteLine("    PixelType=" + rasterInfo.PixelType.ToString());
								result.WriteLine();
							}
						}
					}
				} catch {
				}
			}
			// The report stays empty when no selected path yielded a vector table or a raster
			// subdataset.
			if (!string.IsNullOrEmpty(result.ToString())) {
				MessageBoxEx.Show(result.ToString(), "Layer Info");
			} else {
				MessageBoxEx.Show("Selection does not contain any supported layers.", "Layer Info");
			}
		}

		/// <summary>
		/// Browsing starts from the current text; only a non-empty result replaces the directory
		/// and reloads the tree.
		/// </summary>
		private void button_browse_Click(object sender, EventArgs e) {
			try {
				var url = GuiHelpers.BrowseDirectory(textBoxDirectory.Text, "AddLayerFromFileTree");
				if (!string.IsNullOrEmpty(url)) {
					textBoxDirectory.Text = url;
					RefreshTree();
				}
			} catch (Exception ex) {
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// The tooltips show the full path and filter text, which may be too long to read in the
		/// boxes.
		/// </summary>
		private void textBoxDirectory_TextChanged(object sender, EventArgs e) {
			toolTip1.SetToolTip(buttonRefresh, string.Format(ResLibViewerStrings.Refresh__0_, textBoxDirectory.Text));
			toolTip1.SetToolTip(textBoxDirectory, textBoxDirectory.Text);
		}

		private void comboBoxFilter_TextChanged(object sender, EventArgs e) {
			toolTip1.SetToolTip(comboBoxFilter, comboBoxFilter.Text);
		}
	}
}
