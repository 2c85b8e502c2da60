/*
 * Shows one dockable feature selection form under the fixed persist string "FeatureSelectionForm".
 * The form is created lazily and only when the command is licensed. Its field is cleared when it
 * closes, and disposing the command closes it. Each click shows the form and then refills its
 * control.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands;


public class ShowFeatureSelectionFormCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
   : ButtonBaseCommand(_main, ResLibViewerStrings.Show_Feature_Selection, ResLibViewerImages.Show_FeatureSelection, arrangeable, _button, _menuItem, true, requiredExtensions: "BasicFeatureEditTools")
{
   private DockableFeatureSelectionForm? dockableFeatureSelectionForm;

   public DockableFeatureSelectionForm? GetOrCreateFeatureSelectionForm()
   {
      if (dockableFeatureSelectionForm == null && IsLicensed)
      {
         dockableFeatureSelectionForm = new DockableFeatureSelectionForm(main, "FeatureSelectionForm");
         // Clearing the field on close makes the next call create a new form instead of reusing a
         // closed one.
         dockableFeatureSelectionForm.FormClosed += (_, _) => dockableFeatureSelectionForm = null;
      }
      return dockableFeatureSelectionForm;
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      DockableFeatureSelectionForm? form = GetOrCreateFeatureSelectionForm();
      form!.Show(main.DockPanel, main.Form);
      // Fill runs after Show and expects the form's UserControl to be set by then.
      form.UserControl!.Fill();
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }

   protected override void Dispose(bool disposing)
   {
      if (disposing)
         dockableFeatureSelectionForm?.Close();
      base.Dispose(disposing);
   }
}
