/*
 * Toolbar or menu command that opens a new batch print form over the main form. It passes along
 * the layout viewer whose map control supplied the command's manager, plus that manager's parent.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.ViewerForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class BatchPrintCommand : ButtonBaseCommand
   {
      public BatchPrintCommand(LayoutViewerForm _layoutViewerForm, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
         : base(_layoutViewerForm.MapControl.Main, ResLibViewerStrings.Batch_Print_Vector_Layer, ResLibViewerImages.FeatureClassBatchPrint, arrangeable, _button, _menuItem, false, requiredExtensions)
      {
         layoutViewerForm = _layoutViewerForm;
      }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.BatchPrintForm(main, main.ParentManager, true, layoutViewerForm).ShowOnTopOf(main.Form);
      }

      /// <summary>
      /// Kept from the constructor so each click hands the same viewer to a new form.
      /// </summary>
      private readonly LayoutViewerForm layoutViewerForm;
   }
}
