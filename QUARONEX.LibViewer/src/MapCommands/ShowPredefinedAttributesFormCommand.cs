/*
 * Shows the dockable predefined-attributes list form owned by PredefinedAttributesComboBoxCommand.
 * This command only looks up that command and shows its form, and does nothing when the command is
 * missing or it returns no form.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands;


public class ShowPredefinedAttributesFormCommand : ButtonBaseCommand
{
   public ShowPredefinedAttributesFormCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.Show_Predefined_Attributes_List, ResLibViewerImages.PredefinedAttributesList, arrangeable, _button, _menuItem, true, requiredExtensions: "PredefinedAttributes")
   {
      Category = ResLibViewerStrings.Feature_Editing;
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      // Form creation and licensing are left to the owning command.
      DockablePredefinedAttributesListForm? dockablePredefinedAttrListForm =
         main.GetMatchingCommand<PredefinedAttributesComboBoxCommand>()?.GetOrCreateForm();

      dockablePredefinedAttrListForm?.Show(main.DockPanel, main.Form);
   }
   
   protected override void AfterClicked(object? sender, EventArgs e)
   { }
}
