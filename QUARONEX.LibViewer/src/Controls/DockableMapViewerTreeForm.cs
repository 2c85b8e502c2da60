/*
 * Hosts a map viewer's table-of-contents tree in its own dockable window, borrowing the tree
 * control from the owning viewer form instead of creating one. Two fields cache the tree's column
 * widths. They are read from the control when it is removed or exported, and written back when it
 * is attached or imported, so widths survive detaching and layout XML round-trips. Static import
 * finds the window through its owning viewer form, using the number left after stripping the
 * "Tree_" prefix.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.ViewerForms;

namespace QUARONEX.LibViewer.Controls
{
	public class DockableMapViewerTreeForm : DisposingDockableWindow
	{
		/// <summary>
		/// Zero means the width is not yet known.
		/// </summary>
		private		int		layerColumnSize;
		private		int		selectionCountColumnSize;

		#region Construction

		public DockableMapViewerTreeForm(DockableMapViewerForm dockableMapViewerForm)
		:	base("Tree_" + dockableMapViewerForm.PersistString)
		{
			DockableMapViewerForm = dockableMapViewerForm;
			Text = ResLibViewerStrings.MapViewer + dockableMapViewerForm.MapControlIndex + "    TOC";
		}

		#endregion Construction

		#region Properties

		public DockableMapViewerForm DockableMapViewerForm { get; }

		public MapViewerTreeControl UserControl { get; private set; }

		#endregion Properties

		#region DockableWindow overrides

		protected override void createUserControl(bool setFormSize)
		{
			if (UserControl == null)
			{
				// Flags the viewer's table of contents as separate before moving its tree control
				// into this window.
				DockableMapViewerForm.UserControl.TOCIsSeparate = true;
				UserControl = DockableMapViewerForm.UserControl.MapViewerTreeControl;
				if (setFormSize)
					ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);
				UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
				Controls.Add(UserControl);

				// Cached widths are applied only after the control is docked and added.
				loadLayoutState(); 
			}
		}

		protected override void disposeUserControl()
		{
			if (UserControl != null)
			{
				// Captures widths before removal so the next createUserControl can restore them.
				saveLayoutState();

				Controls.Remove(UserControl);
				UserControl = null;
			}
		}

		#endregion DockableWindow overrides

		#region Private methods

		private void loadLayoutState()
		{
			// Only positive values are applied, so unset fields leave the control's own widths in
			// place.
			if (layerColumnSize > 0)
				UserControl.LayerColumnSize = layerColumnSize;
			if (selectionCountColumnSize > 0)
				UserControl.SelectionCountColumnSize = selectionCountColumnSize;

			UserControl.CheckTreeWidth();
		}

		private void saveLayoutState()
		{
			layerColumnSize = UserControl.LayerColumnSize;
			selectionCountColumnSize = UserControl.SelectionCountColumnSize;
		}

		#endregion Private methods

		#region Im/Export

		public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			base.ImportLayoutStateFromXml(importSettings, xmlNode, errorLogger);

			XmlHelper.importOptionalValue(importSettings, xmlNode, "LayerColumnSize", ref this.layerColumnSize, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "SelectionCountColumnSize", ref this.selectionCountColumnSize, errorLogger);

			// With no control attached, the imported widths wait in the fields until
			// createUserControl applies them.
			if (UserControl != null)
				loadLayoutState();
		}

		public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
		{
			// Refreshes the cache from the live control so the export reflects the current widths.
			if (UserControl != null)
				saveLayoutState();

			XmlElement xmlElement = xmlDocument.CreateElement("LayoutState");
				XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "LayerColumnSize", this.layerColumnSize);
				XmlHelper.exportValue(exportSettings, xmlDocument, xmlElement, "SelectionCountColumnSize", this.selectionCountColumnSize);

			return xmlElement;
		}

		public static DockableMapViewerTreeForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			LayerExportImportSettings layerExportImportSettings = importSettings as LayerExportImportSettings;
			if (layerExportImportSettings != null)
			{
				string persistString = null;
				XmlHelper.importAttribute<string>(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
				// For example, "Tree_3" becomes "3" and yields index 3; int.Parse throws on
				// non-numeric text.
				persistString = persistString.Replace("Tree_", "");
				int index = int.Parse(persistString);

				return layerExportImportSettings.Main.GetOrCreateDockableMapViewerForm(index).DockableMapViewerTreeForm;
			}
			// Any settings object that is not LayerExportImportSettings yields null.
			return null;
		} 

		#endregion Im/Export
	}
}
