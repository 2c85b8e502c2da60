/*
 * Layout-viewer command whose click opens a new BatchPrintLayersForm over the main form, given the
 * manager, its parent manager and the viewer; it is not marked as working in 3D.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.ViewerForms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class BatchPrintLayersCommand : ButtonBaseCommand
   {
      public BatchPrintLayersCommand(LayoutViewerForm _layoutViewerForm, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
         : base(_layoutViewerForm.MapControl.Main, ResLibViewerStrings.Batch_Print_Layers, ResLibViewerImages.BatchPrintLayers, arrangeable, _button, _menuItem, false, requiredExtensions)
      {
         layoutViewerForm = _layoutViewerForm;
      }

      public override void OnClick(object sender, EventArgs e)
      {
         new Forms.BatchPrintLayersForm(main, main.ParentManager, true, layoutViewerForm).ShowOnTopOf(main.Form);
      }

      /// <summary>
      /// Viewer given to the constructor, passed to every form this command opens.
      /// </summary>
      private readonly LayoutViewerForm layoutViewerForm;
   }
}
