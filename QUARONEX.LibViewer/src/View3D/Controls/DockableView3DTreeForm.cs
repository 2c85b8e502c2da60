/*
 * Shows the 3D viewer's tree control in a separate dockable window by taking it from the linked 3D
 * view form and marking that form's table of contents as separate. Two column widths are kept in
 * fields so they outlive the control. They are copied into the control when it is created or after
 * an import, and read back from it before it is removed or exported. The static import does not
 * build a new window; it returns the tree window that belongs to the view form found through the
 * 3D extension.
 */
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.View3D.Controls
{
    public class DockableView3DTreeForm : DisposingDockableWindow
    {
        public DockableView3DForm DockableView3DForm { get; }
        public View3DTreeControl UserControl { get; private set; } = null;

        /// <summary>
        /// These widths hold the defaults until an import or a save replaces them, and they are
        /// reapplied whenever the control is created again.
        /// </summary>
        int layerColumnSize = 70;
        int selectionCountColumnSize = 50;

        /// <summary>
        /// The persist string is the view form's string with a "Tree_" prefix, so this window's
        /// docking identity is tied to its view form.
        /// </summary>
        public DockableView3DTreeForm(DockableView3DForm dockableView3DForm) : base("Tree_" + dockableView3DForm.PersistString)
        {
            DockableView3DForm = dockableView3DForm;
            Text = ResView3DStrings._3D_Viewer + " TOC";
        }

        protected override void createUserControl(bool setFormSize)
        {
            if (UserControl == null)
            {
                // The control stays owned by the view form; this flag is set before the control is
                // taken over.
                DockableView3DForm.UserControl.TOCIsSeparate = true;
                UserControl = DockableView3DForm.UserControl.View3DTreeControl;
                if (setFormSize)
                {
                    // The window gets a 2 px margin on each axis beyond the control's size.
                    ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);
                }
                UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
                Controls.Add(UserControl);
                loadLayoutState();
            }
        }

        protected override void disposeUserControl()
        {
            if (UserControl != null)
            {
                // The widths are saved before removal so that a later createUserControl restores
                // them.
                saveLayoutState();
                Controls.Remove(UserControl);
                UserControl = null;
            }
        }

        void loadLayoutState()
        {
            UserControl.LayerColumnSize = layerColumnSize;
            UserControl.SelectionCountColumnSize = selectionCountColumnSize;
            // CheckTreeWidth runs only after both widths are assigned.
            UserControl.CheckTreeWidth();
        }

        void saveLayoutState()
        {
            layerColumnSize = UserControl.LayerColumnSize;
            selectionCountColumnSize = UserControl.SelectionCountColumnSize;
        }

        public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            base.ImportLayoutStateFromXml(importSettings, xmlNode, errorLogger);
            // set the properties from the the import xml or otherwise use the defaults/current values
            XmlHelper.importOptionalValue<int>(importSettings, xmlNode, "LayerColumnSize", ref layerColumnSize, errorLogger);
            XmlHelper.importOptionalValue<int>(importSettings, xmlNode, "SelectionCountColumnSize", ref selectionCountColumnSize, errorLogger);

            // If the control does not exist yet, the imported widths are applied by
            // loadLayoutState when it is created.
            if (UserControl != null)
            {
                loadLayoutState();
            }
        }

        public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
        {
            // Live widths are saved first so the export reflects any column resizing done by the
            // user.
            if (UserControl != null)
            {
                saveLayoutState();
            }

            XmlElement xmlNode = xmlDocument.CreateElement("LayoutState");
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlNode, "LayerColumnSize", layerColumnSize);
            XmlHelper.exportValue(exportSettings, xmlDocument, xmlNode, "SelectionCountColumnSize", selectionCountColumnSize);

            return xmlNode;
        }

        public static DockableView3DTreeForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            LayerExportImportSettings settings = importSettings as LayerExportImportSettings;
            // Returns null when the settings are not layer settings, the 3D extension is disabled,
            // or no view form is obtained.
            if (settings != null && settings.Main.View3dExtensionEnabled)
            {
                DockableView3DForm dockableView3DForm = settings.Main.View3dExtension.GetOrCreateDockableView3DForm();
                if (dockableView3DForm != null)
                {
                    return dockableView3DForm.DockableView3DTreeForm;
                }
            }
            return null;
        }
    }
}
