/*
 * Imports predefined attribute sets from a chosen .prop or .xml file into the edited layer.
 * OnClick loads the file with XmlHelper and finds the first PredefinedAttributesList node. It
 * imports that node into the layer's PredefinedAttributes with the settings read alongside the
 * document. It then marks the project as changed and passes the same layer back to
 * SetEditedFeatureLayer.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using System.Xml;


namespace QUARONEX.LibViewer.MapCommands
{
	public class ImportPredefinedAttributesCommand : ButtonBaseCommand
	{
		public ImportPredefinedAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.ImportPredefinedAttributes, ResLibViewerImages.ImportPredefinedAttributes, arrangeable, _button, _menuItem, true, "PredefinedAttributes")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			// Enabled whenever there is an edited layer, with no check on its shape or edit mode.
			enabled &= (main.EditedFeatureLayer != null);
		}

		public override void OnClick(object sender, EventArgs e)
		{
			string path = GuiHelpers.BrowseFile(ResLibViewerStrings.Predefined_Feature_Attributes + "|*.prop;*.xml", 1, null, "PredefinedAttributes", null);

			// A cancelled browse, which yields a null or empty path, returns without reading
			// anything.
			if (!string.IsNullOrEmpty(path))
			{
				ImportErrorLogger importErrorLogger = new ImportErrorLogger();

				ExportImportSettings ee;
				// ee receives the settings stored with the file and is passed on to the import.
				XmlDocument document = XmlHelper.LoadFromFile(path, out ee);

				XmlNode node = XmlHelper.GetFirstNode(document, "PredefinedAttributesList");

				// A file without a PredefinedAttributesList node changes nothing and shows no
				// message.
				if (node != null)
				{
					PredefinedFeatureAttributes.ImportListFromXmlNode(main.EditedFeatureLayer.PredefinedAttributes, node, ee, importErrorLogger);

					main.ProjectWasChanged();

					main.SetEditedFeatureLayer(main.EditedFeatureLayer);
				}
			}
		}
	}
}
