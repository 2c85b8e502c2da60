/*
 * Hosts a satellite-orbit target layer's attribute table in a dockable window, choosing between
 * the point table and the swath table by a flag fixed at construction. The table control is built
 * lazily in createUserControl and torn down in disposeUserControl, the window's create and dispose
 * hooks. ExportToXml writes the flag and the layer's GUID after the base data. ImportFromXml reads
 * them back, looks up the layer by GUID and asks that layer for the matching form. It returns null
 * when the settings are not layer settings, the GUID cannot be read or no layer matches.
 */
#region Using directives
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;
#endregion

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Forms {
	public class DockableSopLayerAttributeTableForm: DisposingDockableWindow {
		private readonly SopTargetLayer layer;
		private readonly bool isPoints;
		#region public member
		public SopLayerAttributeTableForm UserControl { get; private set; }
		#endregion
		#region public constructor
		public DockableSopLayerAttributeTableForm(SopTargetLayer layer, bool isPoints, string persistString)
			: base(persistString) {
			this.layer = layer;
			this.isPoints = isPoints;
		}
		#endregion
		#region protected override method
		protected override void createUserControl(bool setFormSize){
			if(UserControl == null){
				UserControl = new SopLayerAttributeTableForm(this.layer, this.isPoints);
				this.Text = UserControl.Text;

				// Adds two pixels in each direction, so a 300x200 control gives a 302x202 client
				// area.
				if(setFormSize){ this.ClientSize = UserControl.Size + new Size(2, 2); }
				// dock the control to fill the complete client area...
				UserControl.Dock = DockStyle.Fill;
				// ...add it to the form...
				this.Controls.Add(UserControl);

				this.CheckTabOrder();
				// The reload is requested only after the control exists and has been added, so the
				// table is in place when it happens.
				layer.RequestAttributeTablesReload();
			}
		}

		protected override void disposeUserControl() {
			if(this.UserControl != null) {
				UserControl.Close();
				// Selection changes stay suspended while the control is removed and disposed, and
				// the finally block restores the flag even if either step throws.
				UserControl.SuspendSelectionChanges = true;
				try {
					this.Controls.Remove(UserControl);
					this.UserControl.Dispose();
				} finally { UserControl.SuspendSelectionChanges = false; }
				// createUserControl builds a control only while this is null, so clearing it lets
				// a later call create a fresh one.
				this.UserControl = null;
			}
		}
		#endregion

		#region public override method
		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
			base.ExportToXml(exportSettings, xmlNode);
			XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "IsPoints", isPoints);
			XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Layer", layer.GetOrCreateGuid());
		}
		public static DockableSopLayerAttributeTableForm ImportFromXml(ExportImportSettings importSettings,
			XmlNode xmlNode, ImportErrorLogger errorLogger) {
			
 			// Only layer import settings carry the Main reference needed for the layer lookup, so
 			// any other settings yield null.
 			if(!(importSettings is LayerExportImportSettings layerImportSettings)) { return null; }
			
			string persistString = null;
			XmlHelper.importAttribute(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
			
			// Starts as true, so the point table is chosen whenever the import leaves this ref
			// unchanged.
			bool isPoints = true;
			XmlHelper.importValue(importSettings, xmlNode, "IsPoints", ref isPoints, errorLogger);

			Guid layerGuid = default;
			// Without a readable layer GUID there is no layer to attach the table to, so import
			// stops here.
			if(!XmlHelper.importValue(importSettings, xmlNode, "Layer", ref layerGuid, errorLogger)) {
				return null;
			}
			
			if(!(layerImportSettings.Main.GetFirstLayer<SopTargetLayer>(layerGuid) is {} targetLayer)) {
				return null;
			}
			
			// The persist string read from XML is passed on, so the returned form carries the same
			// string that was exported.
			return isPoints ? 
				targetLayer.GetOrCreatePointAttributeTableForm(persistString) : 
				targetLayer.GetOrCreateSwathAttributeTableForm(persistString);
		}
		#endregion
	}
}
