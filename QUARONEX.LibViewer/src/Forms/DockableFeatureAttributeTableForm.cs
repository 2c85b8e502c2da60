using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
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
	public class DockableFeatureAttributeTableForm : DisposingDockableWindow
	{
		private readonly FeatureLayer layer;
		private bool selected;
		public FeatureAttributeTableForm? UserControl { get; private set; }

		public DockableFeatureAttributeTableForm(FeatureLayer layer, string persistString, bool selected)
			: base(persistString)
		{
			this.layer = layer;
			this.selected = selected;
            KeyPreview = true;
		}

		/// <summary>
		/// Losing focus or activation takes this table's shape highlight off the map.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			UserControl?.Form_FeatureAttributeTable_Deactivate(true);
            RemoveShapeElement();
		}
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			UserControl?.Form_FeatureAttributeTable_Deactivate(false);
            RemoveShapeElement();
		}
		/// <summary>
		/// Regaining focus or activation puts the highlight back, so only the active table shows
		/// its shapes.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			AddShapeElement();
		}
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			AddShapeElement();
		}
		private void AddShapeElement()
		{
			// The Contains check keeps the element from being added twice, since Enter and
			// Activated can both fire.
			if (UserControl != null && !layer.Main.GraphicElements.Contains(UserControl.ShapeElement))
			{
				layer.Main.GraphicElements.Add(UserControl.ShapeElement);
				UserControl.RefreshShapeElementGeometry();
			}
		}
		private void RemoveShapeElement()
		{
			if (UserControl != null)
			{
				// Geometry is cleared even when the element was already removed, and the map is
				// redrawn only when something changed.
				if(layer.Main.GraphicElements.Remove(UserControl.ShapeElement) || UserControl.ShapeElement.geometry != null)
				{
					UserControl.ShapeElement.geometry = null;
					layer.Main.RefreshMaps(MapRefresh.Graphics);
				}
			}
		}

		// createUserControl(true) is called from DisposingDockableWindow.SetFormType()
		protected override void createUserControl(bool setFormSize)
		{
			if (UserControl == null)
			{
				UserControl = new FeatureAttributeTableForm(layer);
				// The panel's KeyPreview routes keys to the table's handler; the handler is
				// detached again in disposeUserControl.
				this.KeyDown += UserControl.FeatureAttributeTableForm_KeyDown;
				// The selected-only view must be set before the first reload so the initial load
				// reflects it.
				if (selected)
					UserControl.ShowSelected();
				UserControl.RefreshAttributeWindow(AttributeWindowRefresh.ReloadFeatures);
				this.Text = UserControl.Text;
				if (setFormSize)
					this.ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);
				UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Controls.Add(UserControl);
				GuiHelpers.CheckTabOrder(this, TabOrderManager.TabScheme.AcrossLeftToRight);
			}
		}

		protected override void disposeUserControl()
		{
			if (UserControl != null)
			{
				// Run before disposal so the table can finish its deactivation while its controls
				// still exist.
				UserControl.Form_FeatureAttributeTable_Deactivate(false);
				RemoveShapeElement();
				saveState();
				this.KeyDown -= UserControl.FeatureAttributeTableForm_KeyDown;
				this.Controls.Remove(UserControl);
				UserControl.Dispose();
				UserControl = null;
			}
		}

		private void saveState()
		{
		}

		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
		{
			base.ExportToXml(exportSettings, xmlNode);
			if (UserControl != null)
				saveState();
			// The layer is stored by its GUID, which ImportFromXml uses to find the layer again.
			XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument!, xmlNode, "Layer", layer.GetOrCreateGuid());
		}

#pragma warning disable CA1859 // Use concrete types when possible for improved performance

		// Derived classes that have persist strings need to have their own import function
		public static DockableFeatureAttributeTableForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			if (importSettings is LayerExportImportSettings importSettings2)
			{
				string? persistString = null;
				XmlHelper.importAttribute(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
				Guid g = default(Guid);
				// With no stored layer GUID, or no layer matching it, no panel is restored.
				if (XmlHelper.importValue(importSettings, xmlNode, "Layer", ref g, errorLogger))
				{
					FeatureLayer? layer = importSettings2.Main.GetFirstLayer<FeatureLayer>(g);
					if (layer != null)
					{
						// Reuses the layer's existing table form when there is one and restores it
						// without the selected-only view.
						return layer.GetOrCreateFeatureAttributeTableForm(persistString, false);
					}
				}
			}
			return null;
		}
#pragma warning restore CA1859 // Use concrete types when possible for improved performance
	}
}
