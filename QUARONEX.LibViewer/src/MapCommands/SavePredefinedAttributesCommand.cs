/*
 * Exports the predefined attribute sets of the layer being edited to a .prop XML file chosen by
 * the user. The command is enabled only when that layer has at least one set. A file name is
 * proposed from the layer name, and a document with a LayerProperties root and a
 * PredefinedAttributesList child is built. The list is written into that child, and the document
 * is saved.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using System;
using System.IO;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SavePredefinedAttributesCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SavePredefinedAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.SavePredefinedAttributes, 
                ResLibViewerImages.SavePredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #endregion Public Constructors

        #region ICommand

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.PredefinedAttributes.Count > 0;
        }
        public override void OnClick(object sender, EventArgs e)
        {
            // An edited layer is guaranteed by GetStatus only while the button state is
            // current, so it is checked here as well.
            if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.PredefinedAttributes.Count > 0)
            {
                // The suggested name is the layer name passed through CleanFileName plus the
                // _PredefinedAttributes.prop suffix. For example, a layer named Roads gives
                // Roads_PredefinedAttributes.prop if CleanFileName leaves the name unchanged.
                string fileName = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.Predefined_Feature_Attributes +
                    "|*.prop", "prop", null, "PredefinedAttributes",
                        $"{QUARONEX.LibGo.Helpers.FileHelpers.CleanFileName(main.EditedFeatureLayer.Name, false)}" +
                               $"_PredefinedAttributes.prop");
                // A null or empty result from the save dialog leaves the file system untouched.
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The export settings are given the folder of the chosen file, not the file
                    // itself.
                    ExportImportSettings settings = new ExportImportSettings(Path.GetDirectoryName(fileName));
                    System.Xml.XmlDocument document = XmlHelper.CreateEmptyDoc();
                    System.Xml.XmlNode rootNode = XmlHelper.createNode(document, document, "LayerProperties");
                    System.Xml.XmlNode predefinedAttributesNode = XmlHelper.createNode(document, rootNode, "PredefinedAttributesList");
                    PredefinedFeatureAttributes.ExportListToXmlNode(main.EditedFeatureLayer.PredefinedAttributes, predefinedAttributesNode,
                        settings);
                    // XmlDocument.Save replaces an existing file of the same name. Write errors
                    // are not caught in this method.
                    document.Save(fileName);
                }
            }
        }
        #endregion ICommand
    }
}
