/*
 * Keeps any number of dockable feature list forms, keyed by persist string.
 * CreateFeatureSelectionForm returns the form already stored under a key or creates and stores a
 * new one, and only when the command is licensed. A click reuses the key of a form whose
 * UserControl is null, or else uses a new GUID, so each click without such a form opens another
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands;


public class ShowFeatureListFormCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
   : ButtonBaseCommand(_main, ResLibViewerStrings.Show_Feature_List, ResLibViewerImages.Show_FeatureList, arrangeable, _button, _menuItem, true, requiredExtensions: "BasicFeatureEditTools")
{
   /// <summary>
   /// Each entry is removed by its form's FormClosed handler, so the dictionary holds only forms
   /// that have not closed.
   /// </summary>
   private readonly Dictionary<string, DockableFeatureSelectionForm> forms = [ ];

   public DockableFeatureSelectionForm? CreateFeatureSelectionForm(string persistString)
   {
      if (!IsLicensed)
         return null;
      // A known persist string returns the stored form instead of creating a duplicate.
      if (!forms.TryGetValue(persistString, out DockableFeatureSelectionForm? form))
      {
         form = new DockableFeatureSelectionForm(main, persistString);
         forms.Add(persistString, form);
         form.FormClosed += (sender, args) =>
         {
            forms.Remove(persistString);
         };
      }
      return form;
   }


   public override void OnClick(object? sender, EventArgs e)
   {
      // The first form with no UserControl supplies its key, so that form is shown again instead
      // of a new one being made.
      DockableFeatureSelectionForm? form = forms.Values.FirstOrDefault(f => f.UserControl == null);
      string? persistString = form?.PersistString;
      persistString ??= Guid.NewGuid().ToString();
      // Relies on the command being licensed, because CreateFeatureSelectionForm returns null
      // otherwise.
      CreateFeatureSelectionForm(persistString)!.Show(main.DockPanel, main.Form);
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }
}
