/*
 * Shows the dockable edited-layer list form owned by EditedLayerCommand. This command only looks
 * up that command and shows its form, and does nothing when the command is not found or it returns
 * no form.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands;


public class ShowEditedLayerFormCommand : ButtonBaseCommand
{
   public ShowEditedLayerFormCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.Select_Edit_Target_Layer, ResLibViewerImages.EditTargetLayer, arrangeable, _button, _menuItem, true, requiredExtensions: "BasicFeatureEditTools")
   {
      Category = ResLibViewerStrings.Feature_Editing;
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      // The form's lifetime stays with EditedLayerCommand, so it is not created or disposed here.
      DockableEditedLayerListForm? dockableEditedLayerListForm =
         main.GetMatchingCommand<EditedLayerCommand>()?.GetOrCreateForm();

      dockableEditedLayerListForm?.Show(main.DockPanel, main.Form);
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }
}
