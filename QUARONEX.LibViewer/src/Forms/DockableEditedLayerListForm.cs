/*
 * A dockable window that shows the command's layer tree so the user can choose which feature layer
 * is being edited. Picking a node hands the layer to the manager, and a right-click on a feature
 * layer offers start, save or stop editing. Manager events keep the tree, its repaint and its
 * selection in step with the manager. The handlers are attached when the tree control is built and
 * detached when it is disposed. ImportFromXml restores the window from saved settings through the
 * command that owns it.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// LibAtomDockableForms support persist strings so that last used layout can be restored when the app is restarted.
	/// When the app is restarted it loads these classes and uses their persist strings to restore the GUI to last used config.
	/// We have to define an import function for our derived classes or they won't be loaded and the last used GUI layout will
	/// be lost.
	/// </summary>
	public class DockableEditedLayerListForm : DisposingDockableWindow
	{
		private readonly EditedLayerCommand command;
		public SelectFromTreeControl UserControl { get; private set; }

		public DockableEditedLayerListForm(EditedLayerCommand command)
			: base("EditedLayerList")
		{
			this.command = command;
		}

		// createUserControl(true) is called from DisposingDockableWindow.SetFormType()
		protected override void createUserControl(bool setFormSize)
		{
			// The guard stops a second call from adding another control or subscribing the
			// handlers twice.
			if (UserControl == null)
			{
				this.Text			= ResLibViewerStrings.Select_Edit_Target_Layer;
				UserControl			= new SelectFromTreeControl();
				UserControl.AllowDrop= false;
				UserControl.BackColor= System.Drawing.SystemColors.Window;
				UserControl.LineColor= System.Drawing.SystemColors.ControlDark;
				// The 24-pixel row height is scaled for the screen, so a DpiScaling of 1.5 gives
				// 36-pixel rows.
				UserControl.RowHeight= (int)(GuiHelpers.DpiScaling * 24);
				UserControl.BorderStyle= System.Windows.Forms.BorderStyle.None;
				UserControl.NodeMouseClick += UserControl_OnNodeMouseClick;
				// The tree must be filled here, after UserControl is assigned, because the handler
				// skips a null control and the size read below depends on the content.
				Main_OnTreeChangedEvent(command.Main);
				if (setFormSize)
					this.ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);
				UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Controls.Add(UserControl);
				GuiHelpers.CheckTabOrder(this, TabOrderManager.TabScheme.AcrossLeftToRight);
				command.Main.EditedFeatureLayerChangedEvent += Main_OnEditedFeatureLayerChangedEvent;
				command.Main.TreeChangedEvent += Main_OnTreeChangedEvent;
				command.Main.NodesChangedEvent += Main_OnNodesChangedEvent;
				command.Main.FeatureLayerEditingChangedEvent += Main_OnFeatureLayerEditingStartedOrStoppedEvent;
				UserControl.SelectionChanged += UserControl_SelectionChanged;
			}
		}

		private void Main_OnNodesChangedEvent(MapViewerManager manager)
		{
			UserControl.Refresh();
		}

		private void UserControl_OnNodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
		{
			// The menu only appears for a right-click while a node is selected.
			if (e.Button == System.Windows.Forms.MouseButtons.Right && UserControl.SelectedNode != null)
			{
				object value = UserControl.SelectedObject;
				if (value is FeatureLayer layer)
				{
					System.Windows.Forms.ContextMenuStrip strip = new LargeIconContextMenuStrip();
					// A layer that is not being edited gets a single Start item, and a layer that
					// is being edited gets Save and Stop items.
					if (!layer.Editing)
						strip.Items.Add(ResLibViewerStrings.StartEditing, ResLibViewerImages.StartEditing,
										(o, args) => StartFeatureEditingCommand.StartEditing(layer));
					else
					{
						strip.Items.Add(ResLibViewerStrings.SaveEdits, ResLibViewerImages.SaveEditing,
										(o, args) => SaveFeatureEditingCommand.SaveEditing(layer));
						strip.Items.Add(ResLibViewerStrings.StopEditing, ResLibViewerImages.StopEditing,
										(o, args) => StopFeatureEditingCommand.StopEditing(false, layer));
					}
					strip.Show(UserControl, e.Location);
				}
			}
		}

		private void Main_OnFeatureLayerEditingStartedOrStoppedEvent(MapViewerManager manager, FeatureLayer[] layers)
		{
			UserControl.Refresh();
		}

		private void Main_OnTreeChangedEvent(MapViewerManager manager)
		{
			if (UserControl != null)
			{
				// The tree is rebuilt from the command's root layer each time the manager reports
				// a tree change.
				RootWrappedObjectNode? root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(command.RootLayer, command.LayerClassifier, command.GetIconDrawer);
				UserControl.Initialize(this.Text, root, command.SelectFromTreeMode, 1, int.MaxValue, command.SelectedLayers);
			}
		}

		private void UserControl_SelectionChanged(object? sender, EventArgs e)
		{
			UserControl.DetermineSelection(false);
			// If the selected object is not a FeatureLayer, this gives null, and a non-null edited
			// layer is then cleared.
			FeatureLayer? layer = UserControl.SelectedObject as FeatureLayer;
			// The check skips the manager call when the selection already matches the edited
			// layer.
			if (layer != command.Main.EditedFeatureLayer)
			{
				command.Main.SetEditedFeatureLayerKeepTool(layer);
			}
		}

		protected override void disposeUserControl()
		{
			if (UserControl != null)
			{
				// These removals match the four manager subscriptions made in createUserControl,
				// so the manager stops calling into the disposed control.
				command.Main.EditedFeatureLayerChangedEvent -= Main_OnEditedFeatureLayerChangedEvent;
				command.Main.TreeChangedEvent -= Main_OnTreeChangedEvent;
				command.Main.NodesChangedEvent -= Main_OnNodesChangedEvent;
				command.Main.FeatureLayerEditingChangedEvent -= Main_OnFeatureLayerEditingStartedOrStoppedEvent;
				this.Controls.Remove(UserControl);
				UserControl.Dispose();
				// Setting this back to null lets createUserControl build a new control later.
				UserControl = null!;
			}
		}

		private void Main_OnEditedFeatureLayerChangedEvent(MapViewerManager manager)
		{
			// The tree selection follows the manager's edited layer, even when that layer is
			// changed somewhere else.
			UserControl.setSelectedObjects(new object[] { command.Main.EditedFeatureLayer });
		}

		// Derived classes that have persist strings need to have their own import function
		public static DockableEditedLayerListForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			// Only layer settings give access to the manager, so other settings return null.
			if (importSettings is LayerExportImportSettings importSettings2)
			{
				EditedLayerCommand? command = importSettings2.Main.GetMatchingCommand<EditedLayerCommand>();
				// The result is null when the manager has no EditedLayerCommand.
				return command?.GetOrCreateForm();
			}
			return null;
		}
	}
}
