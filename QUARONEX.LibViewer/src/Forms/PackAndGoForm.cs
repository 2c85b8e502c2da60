/*
 * Shows the viewer's layer tree with per-layer pack settings, an extent picker and storage
 * options, then writes the chosen layers to a folder or a .cmp container. One PackOptions instance
 * is shared by every layer setting in the tree, and PackOptionsChanged copies the extent and
 * storage mode into it before each layer recomputes. Map tree changes, feature selection changes,
 * extent edits and the container checkbox all lead back to updateCombinedSize, which keeps the
 * size label and the byte total current. On OK, the input is validated and the exported layers are
 * worked out again. The pack is then saved, optionally followed by the open layout, and partial
 * output is deleted if saving fails.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Dialog that picks layers, extent and options and writes them as a folder or a .cmp
	/// container.
	/// </summary>
	public class PackAndGoForm : Form
	{
		/// <summary>
		/// Supplies the root layer, settings, layout access and the tree and selection events the
		/// dialog listens to.
		/// </summary>
		private readonly MapViewerManager main;

		/// <summary>
		/// Created once and handed to every wrapped layer setting, so writing Extent or Container
		/// here affects all layers at once.
		/// </summary>
		private readonly PackOptions packOptions;

		/// <summary>
		/// Null until the constructor's UpdateRootNode runs, and replaced each time the map tree
		/// changes.
		/// </summary>
		private PackAndGoLayerSettingsNode root;

		/// <summary>
		/// Byte total from the last updateCombinedSize pass, passed to SaveProject. It is reset to
		/// 0 at the start of each pass.
		/// </summary>
		private long approxUncompressedSize;

		/// <summary>
		/// Assigned only after the summing loop completes, so a failed pass leaves the previous
		/// value in place. The OK handler compares it against the 20000 MB threshold.
		/// </summary>
		private double combinedSizeMB;

		private IContainer components;

		private ExtentControl extentControl1;

		private Button buttonBrowseOutput;

		private TextBox textBoxOutput;

		private Label label2;

		private Button buttonCancel;

		private Button buttonOK;

		private TextBox textBoxName;

		private Label label1;

		private CheckBox checkBoxContainerStorage;

		private PackAndGoTreeControl packAndGoTreeControl1;

		private Button buttonPackSettings;

		private Label labelPackSize;

		private Label label4;

		private Button btnShowHelp;

		private CheckBox checkBoxIncludeLayout;

		private ToolTip toolTip1;

		private CheckBox checkBoxSplit;

		private TextBox textBoxSplitSize;

		private Label labelSplitSize;

		private Button button_RemoveUnsedLayers;

		private CheckBox checkBoxIncludeSavedWindowLayouts;

		private CheckBox checkBoxProtected;

		public PackAndGoForm(MapViewerManager main)
		{
			InitializeComponent();
			this.main = main;
			// The designer leaves the container box checked, so packing starts in container mode
			// with no extent set yet.
			packOptions = new PackOptions(null, checkBoxContainerStorage.Checked);
			packAndGoTreeControl1.Initialize(Text);
			// Must come after packOptions exists, since every wrapped layer setting is built with
			// it.
			UpdateRootNode();
			// Initialized before PackOptionsChanged, which reads GetExtent.
			extentControl1.Initialize(this.main);
			textBoxOutput.Text = GuiHelpers.GetInitialDirectory("PackAndGoProjects", this.main.OtherSettings.DefaultDataDirectory);
			extentControl1.ExtentChanged += ExtentControl1_ExtentChanged;
			packOptions.LayerSettingsChanged += PackOptions_OnLayerSettingsChanged;
			// Computes the first size estimate, because no event has fired yet at this point.
			PackOptionsChanged();
			this.main.TreeChangedEvent += Main_OnTreeChangedEvent;
			this.main.FeatureSelectionChangedEvent += Main_FeatureSelectionChangedEvent;
			// The event subscriptions to main are removed again on dispose.
			Disposed += OnDisposed;
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void Main_FeatureSelectionChangedEvent(MapViewerManager manager, BaseLayer[] featureLayers)
		{
			// The estimate is only redone when a changed layer is packed with
			// OnlySelectedFeatures.
			if (root != null && root.NodeAndSubNodes.Any((PackAndGoLayerSettingsNode p) => p.PackAndGoLayerSettings.OnlySelectedFeatures && featureLayers.Contains(p.PackAndGoLayerSettings.Layer)))
			{
				// Calls Update on every layer, not just the ones whose selection changed.
				PackOptionsChanged();
			}
		}

		protected void OnDisposed(object sender, EventArgs e)
		{
			// Mirrors the constructor's subscriptions, so main stops calling into a disposed form.
			extentControl1.ExtentChanged -= ExtentControl1_ExtentChanged;
			packOptions.LayerSettingsChanged -= PackOptions_OnLayerSettingsChanged;
			main.TreeChangedEvent -= Main_OnTreeChangedEvent;
			main.FeatureSelectionChangedEvent -= Main_FeatureSelectionChangedEvent;
		}

		private void Main_OnTreeChangedEvent(MapViewerManager manager)
		{
			// The tree is rebuilt before the estimate so that the size counts the new nodes.
			UpdateRootNode();
			PackOptionsChanged();
		}

		private void UpdateRootNode()
		{
			// Stays empty on the first call, so every layer gets fresh settings.
			Dictionary<BaseLayer, PackAndGoLayerSettings> lastSettings = new Dictionary<BaseLayer, PackAndGoLayerSettings>();
			if (root != null)
			{
				// Settings are carried over by layer, so rebuilding the tree keeps the user's
				// per-layer choices. ToDictionary throws if a layer appears under two nodes.
				lastSettings = root.NodeAndSubNodes.ToDictionary((PackAndGoLayerSettingsNode l) => l.PackAndGoLayerSettings.Layer, (PackAndGoLayerSettingsNode p) => p.PackAndGoLayerSettings);
			}
			// Layers found in lastSettings reuse their old settings object, and new layers are
			// wrapped with packOptions.
			root = PackAndGoLayerWrapper.getWrappedLayersRoot(main.RootLayer, packOptions, lastSettings);
			packAndGoTreeControl1.UpdateRootNode(root);
		}

		private void PackOptions_OnLayerSettingsChanged(object sender, EventArgs e)
		{
			// One layer's settings changed, so only the size is recomputed and no other layer's
			// Update runs.
			updateCombinedSize();
			packAndGoTreeControl1.Refresh();
		}

		private void ExtentControl1_ExtentChanged(object sender, Extent? extent)
		{
			PackOptionsChanged();
		}

		/// <summary>
		/// Extent and storage mode must be stored in packOptions before each layer's settings are
		/// updated. The size is then recomputed from those updated settings.
		/// </summary>
		private void PackOptionsChanged()
		{
			packOptions.Extent = extentControl1.GetExtent();
			packOptions.Container = checkBoxContainerStorage.Checked;
			// Suppresses repainting while every node updates. The finally block ends the update
			// even when an Update throws, and the exception then reaches the caller.
			packAndGoTreeControl1.BeginUpdate();
			try
			{
				// Each tree node's Tag has to be a PackAndGoLayerSettingsNode, otherwise Cast
				// throws.
				packAndGoTreeControl1.AllNodes.Select((TreeNodeAdv p) => p.Tag).Cast<PackAndGoLayerSettingsNode>().ForEach(delegate(PackAndGoLayerSettingsNode s)
				{
					s.PackAndGoLayerSettings.Update();
				});
			}
			finally
			{
				packAndGoTreeControl1.EndUpdate();
			}
			updateCombinedSize();
		}

		/// <summary>
		/// A node counts only if it is checked and still in the TOC, and an excluded node drops its
		/// whole subtree. A group is exported if it lies in the pack extent itself or if any child
		/// is exported. All children are visited even once the group qualifies, so every exported
		/// child gets added. Add throws if the same layer shows up twice.
		/// </summary>
		private static bool DetermineLayersToBeExported(PackAndGoLayerSettingsNode settingsNode, Dictionary<BaseLayer, PackAndGoLayerSettings> layersToBeExported)
		{
			// An unchecked group returns false without visiting its children, so checked children
			// under it are not exported either.
			if (settingsNode.Checked && settingsNode.PackAndGoLayerSettings.Layer.IsCurrentlyInToc)
			{
				bool export = settingsNode.PackAndGoLayerSettings.Layer.IsInPackExtent(settingsNode.PackAndGoLayerSettings);
				if (!settingsNode.IsLeaf)
				{
					foreach (PackAndGoLayerSettingsNode subNode in settingsNode.SubNodes)
					{
						if (DetermineLayersToBeExported(subNode, layersToBeExported))
						{
							export = true;
						}
					}
				}
				if (export)
				{
					// Children are added before their parent, so the dictionary lists the deepest
					// layers first.
					layersToBeExported.Add(settingsNode.PackAndGoLayerSettings.Layer, settingsNode.PackAndGoLayerSettings);
				}
				return export;
			}
			return false;
		}

		private void updateCombinedSize()
		{
			try
			{
				// Every GetPackSize call in this pass shares this list, and it compares strings
				// ignoring case.
				UniqueList<string> uniqueList = new UniqueList<string>(StringComparer.InvariantCultureIgnoreCase);
				approxUncompressedSize = 0L;
				Dictionary<BaseLayer, PackAndGoLayerSettings> layersToBeExported = new Dictionary<BaseLayer, PackAndGoLayerSettings>();
				// Rebuilt from the current check states on each pass, so unchecking a node lowers
				// the total right away.
				DetermineLayersToBeExported(root, layersToBeExported);
				foreach (PackAndGoLayerSettings value in layersToBeExported.Values)
				{
					approxUncompressedSize += value.Layer.GetPackSize(value, uniqueList);
				}
				// Bytes become MB, then the label rounds up. For example, 1572864 bytes is 1.5 MB
				// and shows as "2 MB".
				combinedSizeMB = approxUncompressedSize / 1024.0 / 1024.0;
				// Fewer than 1048576 bytes, including a pack with no layers at 0 bytes, shows "< 1
				// MB".
				if (combinedSizeMB < 1.0)
				{
					labelPackSize.Text = "< 1 MB";
				}
				else
				{
					labelPackSize.Text = Math.Ceiling(combinedSizeMB) + " MB";
				}
			}
			catch (Exception exception)
			{
				// Only the label shows the failure. combinedSizeMB keeps its old value, while
				// approxUncompressedSize may hold a partial sum.
				GlobalLog.LogWarning(exception);
				labelPackSize.Text = ResLibViewerStrings.Error;
			}
		}

		private void buttonBrowseOutput_Click(object sender, EventArgs e)
		{
			string dir = GuiHelpers.BrowseDirectory(textBoxOutput.Text, "PackAndGoProjects");
			// A null result leaves the current output folder unchanged.
			if (dir != null)
			{
				textBoxOutput.Text = dir;
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Both a folder and a name are required before any other check runs.
				if (string.IsNullOrWhiteSpace(textBoxOutput.Text) || string.IsNullOrWhiteSpace(textBoxName.Text))
				{
					MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				int result = 0;
				// The split size is parsed only when it applies, and result stays 0 otherwise.
				if (checkBoxContainerStorage.Checked && checkBoxSplit.Checked && !int.TryParse(textBoxSplitSize.Text, out result))
				{
					MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				// The layout is only fetched in container mode, and its include checkbox is
				// enabled only then.
				MapViewerManager mapViewerManager = (checkBoxContainerStorage.Checked && checkBoxIncludeLayout.Checked) ? main.GetLayoutManager() : null;
				// The layout can still be missing here if it was closed after the checkbox was
				// ticked.
				if (checkBoxContainerStorage.Checked && checkBoxIncludeLayout.Checked && mapViewerManager == null)
				{
					MessageBoxEx.Show(ResLibViewerStrings.No_Layout_open_, checkBoxIncludeLayout.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				Dictionary<BaseLayer, PackAndGoLayerSettings> dictionary = new Dictionary<BaseLayer, PackAndGoLayerSettings>();
				// Computed fresh rather than reused from the estimate, so it reflects the checks
				// as they are at click time.
				DetermineLayersToBeExported(root, dictionary);
				// A layer packing only selected features with nothing selected would be packed
				// empty, so packing stops and lists those layers.
				List<PackAndGoLayerSettings> list = dictionary.Values.Where((PackAndGoLayerSettings p) => p.OnlySelectedFeatures && p.Layer is FeatureLayer && ((FeatureLayer)p.Layer).SelectedFeaturesCount == 0).ToList();
				if (list.Count > 0)
				{
					MessageBoxEx.Show(string.Join(", ", list.Select((PackAndGoLayerSettings p) => p.Layer.Name)) + Environment.NewLine + ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				// Packs above 20000 MB need explicit confirmation.
				if (combinedSizeMB > 20000.0 && MessageBoxEx.Show(string.Format(ResLibViewerStrings.Click_Really_pack__0__, labelPackSize.Text), Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.No)
				{
					return;
				}
				// For example, folder "D:\Packs" and name "City" give "D:\Packs\City" or, in
				// container mode, "D:\Packs\City.cmp".
				string text = Path.Combine(textBoxOutput.Text, textBoxName.Text);
				if (checkBoxContainerStorage.Checked)
				{
					// Container output gets the .cmp extension, so the existence check and the
					// cleanup use the same path.
					text += ".cmp";
				}
				// Both checks are needed because the target can be a folder or a file depending on
				// the mode.
				if (Directory.Exists(text) || File.Exists(text))
				{
					MessageBoxEx.Show(ResLibViewerStrings.File_already_exists_please_choose_another_filename, textBoxName.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
				string text2 = null;
				if (checkBoxProtected.Checked)
				{
					GetPasswordForm getPasswordForm = new GetPasswordForm(string.Empty, showTwice: true, ResLibViewerStrings.PackAndGoForm_Protected_Container);
					// Cancelling or entering an empty password aborts the whole pack.
					if (getPasswordForm.ShowDialogEx() != DialogResult.OK || string.IsNullOrEmpty(getPasswordForm.EnteredPassword))
					{
						return;
					}
					text2 = getPasswordForm.EnteredPassword;
				}
				// Progress and logging for both saves go through info, which is disposed when this
				// block ends.
				using (QUARONEX.LibGo.Helpers.ProcessInfo.Create(out var info, Text))
				{
					try
					{
						// The split size is entered in MB and converted to bytes here, so 100
						// becomes 104857600. It stays 0 when the output is not a container or
						// splitting is off.
						PackAndGoSettings packAndGoSettings = new PackAndGoSettings(info, main, text, 1024 * result * 1024, dictionary);
						byte[] projectProtectionBytes = null;
						if (!string.IsNullOrEmpty(text2))
						{
							// Without protection, no bytes are derived and null is passed to
							// SaveProject.
							projectProtectionBytes = PackAndGoSettings.GetProjectProtectionBytes(text2);
						}
						// The returned path is what gets added to the recent list.
						string path = packAndGoSettings.SaveProject(approxUncompressedSize, print: false, checkBoxIncludeSavedWindowLayouts.Checked, projectProtectionBytes);
						if (mapViewerManager != null)
						{
							// Built with no extent, unlike the dialog's own options.
							PackOptions printPackOptions = new PackOptions(null, container: true);
							// Every layer of the layout is packed with container options, without
							// progress bars and through a filtered log.
							PackAndGoSettings layoutPackAndGoSettings = new PackAndGoSettings(info.NoProgressBars().FilteredLog(Microsoft.Extensions.Logging.LogLevel.Error, Microsoft.Extensions.Logging.LogLevel.Trace, Microsoft.Extensions.Logging.LogLevel.Trace), mapViewerManager, text, 1024 * result * 1024, mapViewerManager.AllLayers.ToDictionary((BaseLayer l) => l, (BaseLayer l) => new PackAndGoLayerSettings(l, printPackOptions)));
							// This runs after the main SaveProject, so the layout pack receives
							// that save's settings once it has finished.
							layoutPackAndGoSettings.InheritPackedFiles(packAndGoSettings);
							layoutPackAndGoSettings.SaveProject(approxUncompressedSize, print: true, savedWindowLayouts: false, protectionBytes: null);
						}
						// Reached only after the main save and any layout save have both returned.
						main.AddToRecent(path);
						if (main.OtherSettings.CloseToolWindowsOnSuccess)
						{
							Close();
						}
					}
					catch (Exception ex)
					{
						// On failure or cancel, the half-written output is removed. For a
						// container that is the .cmp file, otherwise the folder. Cancellation is
						// not logged as an error.
						if (checkBoxContainerStorage.Checked)
						{
							// Uses the same path that the existence check tested, including the
							// .cmp extension.
							FileHelpers.DeleteFile(text);
						}
						else
						{
							FileHelpers.DeleteDirectory(text);
						}
						if (!(ex is OperationCanceledException))
						{
							info.LogError(ex);
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Catches failures raised before the pack starts, such as errors while showing
				// dialogs or building the layer list.
				GlobalLog.LogError(exception);
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buttonPackSettings_Click(object sender, EventArgs e)
		{
			// Gathers the settings of every selected row that has properties, so several layers
			// can be edited in one grid.
			PropBag[] propBags = (from s in packAndGoTreeControl1.SelectedNodes.Select((TreeNodeAdv p) => ((PackAndGoLayerSettingsNode)p.Tag).PackAndGoLayerSettings)
				where s.HasProperties
				select s.PropBag).ToArray();
			if (propBags.Length != 0)
			{
				new PropertyGridForm(ResLibViewerStrings.Settings, applyInstanceSettings: true, applyToDefaultInstanceSettings: true, propBags).ShowDialogEx(this);
			}
			else
			{
				MessageBoxEx.Show(ResLibViewerStrings.Select_one_or_more_layers_that_has_some_settings_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
			}
		}

		private void checkBoxIncludeLayout_CheckedChanged(object sender, EventArgs e)
		{
			// Turning on layouts creates a layout viewer if none exists.
			if (checkBoxIncludeLayout.Checked && main.GetLayoutManager() == null)
			{
				// Creating the layout viewer here lets the OK handler find a layout manager later.
				main.SetupLayoutViewer();
			}
		}

		private void checkBoxContainerStorage_CheckedChanged(object sender, EventArgs e)
		{
			// The sizes are recomputed first, since Container feeds each layer's Update.
			PackOptionsChanged();
			checkBoxIncludeLayout.Enabled = checkBoxContainerStorage.Checked;
			checkBoxSplit.Enabled = checkBoxContainerStorage.Checked;
			checkBoxProtected.Enabled = checkBoxContainerStorage.Checked;
			// This keeps the split size controls in step with the newly enabled state.
			checkBoxSplit_CheckedChanged(sender, e);
		}

		private void checkBoxSplit_CheckedChanged(object sender, EventArgs e)
		{
			// The size input is usable only when splitting is both available and chosen.
			labelSplitSize.Enabled = (textBoxSplitSize.Enabled = (checkBoxSplit.Enabled && checkBoxSplit.Checked));
		}

		private void button_RemoveUnsedLayers_Click(object sender, EventArgs e)
		{
			// Only nodes that are checked now are tested, so nodes the user already unchecked stay
			// as they are.
			foreach (PackAndGoLayerSettingsNode item in root.NodeAndSubNodes.Where((PackAndGoLayerSettingsNode n) => n.Checked))
			{
				// Layers that are not fully checked in the map get unchecked, and in 3D also those
				// not used as a texture. View points, flight lines and DEM rasters always stay
				// checked.
				if (!(item.PackAndGoLayerSettings.Layer is ViewPointLayer) && !(item.PackAndGoLayerSettings.Layer is FlightLineLayer) && !(item.PackAndGoLayerSettings.Layer is RasterLayer rasterLayer && rasterLayer.UseAsDem) && !main.CombinedLayerCheckStates.IsFullyChecked(item.PackAndGoLayerSettings.Layer) && (!main.Is3dViewerOpen || !main.View3dExtension.LayerTextureStates.IsFullyChecked(item.PackAndGoLayerSettings.Layer)))
				{
					item.Checked = false;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The components container holds the tooltip, so it is freed here together with the
			// form.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Checked is set before each CheckedChanged handler is attached, so no handler runs during
		/// construction, and the split controls start out in whatever enabled state the resources
		/// give them.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QUARONEX.LibViewer.Forms.PackAndGoForm));
            this.buttonBrowseOutput = new System.Windows.Forms.Button();
            this.textBoxOutput = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxContainerStorage = new System.Windows.Forms.CheckBox();
            this.buttonPackSettings = new System.Windows.Forms.Button();
            this.labelPackSize = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBoxIncludeLayout = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_RemoveUnsedLayers = new System.Windows.Forms.Button();
            this.checkBoxSplit = new System.Windows.Forms.CheckBox();
            this.textBoxSplitSize = new System.Windows.Forms.TextBox();
            this.labelSplitSize = new System.Windows.Forms.Label();
            this.packAndGoTreeControl1 = new QUARONEX.LibViewer.Controls.PackAndGoTreeControl();
            this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
            this.checkBoxIncludeSavedWindowLayouts = new System.Windows.Forms.CheckBox();
            this.checkBoxProtected = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonBrowseOutput
            // 
            resources.ApplyResources(this.buttonBrowseOutput, "buttonBrowseOutput");
            this.buttonBrowseOutput.Name = "buttonBrowseOutput";
            this.buttonBrowseOutput.UseVisualStyleBackColor = true;
            this.buttonBrowseOutput.Click += new System.EventHandler(this.buttonBrowseOutput_Click);
            // 
            // textBoxOutput
            // 
            resources.ApplyResources(this.textBoxOutput, "textBoxOutput");
            this.textBoxOutput.Name = "textBoxOutput";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxContainerStorage
            // 
            resources.ApplyResources(this.checkBoxContainerStorage, "checkBoxContainerStorage");
            this.checkBoxContainerStorage.Checked = true;
            this.checkBoxContainerStorage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxContainerStorage.Name = "checkBoxContainerStorage";
            this.checkBoxContainerStorage.UseVisualStyleBackColor = true;
            this.checkBoxContainerStorage.CheckedChanged += new System.EventHandler(this.checkBoxContainerStorage_CheckedChanged);
            // 
            // buttonPackSettings
            // 
            resources.ApplyResources(this.buttonPackSettings, "buttonPackSettings");
            this.buttonPackSettings.Image = global::QUARONEX.LibViewer.ResLibViewerImages.settings;
            this.buttonPackSettings.Name = "buttonPackSettings";
            this.toolTip1.SetToolTip(this.buttonPackSettings, resources.GetString("buttonPackSettings.ToolTip"));
            this.buttonPackSettings.UseVisualStyleBackColor = true;
            this.buttonPackSettings.Click += new System.EventHandler(this.buttonPackSettings_Click);
            // 
            // labelPackSize
            // 
            resources.ApplyResources(this.labelPackSize, "labelPackSize");
            this.labelPackSize.Name = "labelPackSize";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // checkBoxIncludeLayout
            // 
            resources.ApplyResources(this.checkBoxIncludeLayout, "checkBoxIncludeLayout");
            this.checkBoxIncludeLayout.Name = "checkBoxIncludeLayout";
            this.checkBoxIncludeLayout.UseVisualStyleBackColor = true;
            this.checkBoxIncludeLayout.CheckedChanged += new System.EventHandler(this.checkBoxIncludeLayout_CheckedChanged);
            // 
            // button_RemoveUnsedLayers
            // 
            resources.ApplyResources(this.button_RemoveUnsedLayers, "button_RemoveUnsedLayers");
            this.button_RemoveUnsedLayers.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Toggle_Checked;
            this.button_RemoveUnsedLayers.Name = "button_RemoveUnsedLayers";
            this.toolTip1.SetToolTip(this.button_RemoveUnsedLayers, resources.GetString("button_RemoveUnsedLayers.ToolTip"));
            this.button_RemoveUnsedLayers.UseVisualStyleBackColor = true;
            this.button_RemoveUnsedLayers.Click += new System.EventHandler(this.button_RemoveUnsedLayers_Click);
            // 
            // checkBoxSplit
            // 
            resources.ApplyResources(this.checkBoxSplit, "checkBoxSplit");
            this.checkBoxSplit.Name = "checkBoxSplit";
            this.checkBoxSplit.UseVisualStyleBackColor = true;
            this.checkBoxSplit.CheckedChanged += new System.EventHandler(this.checkBoxSplit_CheckedChanged);
            // 
            // textBoxSplitSize
            // 
            resources.ApplyResources(this.textBoxSplitSize, "textBoxSplitSize");
            this.textBoxSplitSize.Name = "textBoxSplitSize";
            // 
            // labelSplitSize
            // 
            resources.ApplyResources(this.labelSplitSize, "labelSplitSize");
            this.labelSplitSize.Name = "labelSplitSize";
            // 
            // packAndGoTreeControl1
            // 
            this.packAndGoTreeControl1.AllowDrop = true;
            resources.ApplyResources(this.packAndGoTreeControl1, "packAndGoTreeControl1");
            this.packAndGoTreeControl1.BackColor = System.Drawing.SystemColors.Window;
            this.packAndGoTreeControl1.CurrentNode = null;
            this.packAndGoTreeControl1.DefaultToolTipProvider = null;
            this.packAndGoTreeControl1.DisplayDraggingNodes = true;
            this.packAndGoTreeControl1.DragDropMarkColor = System.Drawing.Color.Black;
            this.packAndGoTreeControl1.FullRowSelect = true;
            this.packAndGoTreeControl1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.packAndGoTreeControl1.Name = "packAndGoTreeControl1";
            this.packAndGoTreeControl1.RowHeight = 24;
            this.packAndGoTreeControl1.SelectedNode = null;
            this.packAndGoTreeControl1.UseColumns = true;
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            // 
            // checkBoxIncludeSavedWindowLayouts
            // 
            resources.ApplyResources(this.checkBoxIncludeSavedWindowLayouts, "checkBoxIncludeSavedWindowLayouts");
            this.checkBoxIncludeSavedWindowLayouts.Name = "checkBoxIncludeSavedWindowLayouts";
            this.checkBoxIncludeSavedWindowLayouts.UseVisualStyleBackColor = true;
            // 
            // checkBoxProtected
            // 
            resources.ApplyResources(this.checkBoxProtected, "checkBoxProtected");
            this.checkBoxProtected.Name = "checkBoxProtected";
            this.checkBoxProtected.UseVisualStyleBackColor = true;
            // 
            // PackAndGoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxProtected);
            this.Controls.Add(this.checkBoxIncludeSavedWindowLayouts);
            this.Controls.Add(this.button_RemoveUnsedLayers);
            this.Controls.Add(this.labelSplitSize);
            this.Controls.Add(this.textBoxSplitSize);
            this.Controls.Add(this.checkBoxSplit);
            this.Controls.Add(this.checkBoxIncludeLayout);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelPackSize);
            this.Controls.Add(this.buttonPackSettings);
            this.Controls.Add(this.packAndGoTreeControl1);
            this.Controls.Add(this.checkBoxContainerStorage);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonBrowseOutput);
            this.Controls.Add(this.textBoxOutput);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.extentControl1);
            this.MaximizeBox = false;
            this.Name = "PackAndGoForm";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
