/*
 * Adds a status feature, optionally carrying a user-chosen comment, to the first feature layer
 * flagged as a status layer. If that layer has no "Comment" column, the feature is added with a
 * null comment. Otherwise candidate comments come from the column's drop-down editor when it has
 * one, or else from the comment values already in the layer's rows. The chosen text is kept in
 * lastUsed and preselected on the next click.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands;

public class SetStatusWithCommentCommand : ButtonBaseCommand
{
   /// <summary>
   /// Starts as the localized "Comment" text and is replaced by each comment the user confirms.
   /// </summary>
   private string lastUsed = ResLibViewerStrings.Comment;

   public SetStatusWithCommentCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) 
      : base(_main, ResLibViewerStrings.Set_with_Comment, ResLibViewerImages.withComment, arrangeable, _button, _menuItem, false, requiredExtensions: "StatusLayer")
   {
      Category = ResLibViewerStrings.Feature_Editing;
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      FeatureLayer? layer = main.FeatureLayers.FirstOrDefault(l => l.IsStatusLayer);
      if (layer != null)
      {
         if (!layer.FeatureTable.Columns.Contains("Comment"))
         {
            SetApprovedStatusCommand.AddStatusFeature(layer, null);
         }
         else
         {
            bool exclusive = false;
            UniqueList<string> commands = [];
            // A drop-down editor supplies both the entry list and the exclusive flag; exclusive
            // stays false when the values are read from rows instead.
            if (layer.FeatureTable.GetColumnHelper(layer.FeatureTable.Columns["Comment"])?.EditHelper is DropDownHelper helper)
            {
               exclusive = helper.IsExclusive(null, null);
               commands.AddRange(helper.GetEntries(null, null, false).Keys.Select(v => v.ToString()!));
            }
            else
            {
               foreach (var row in layer)
               {
                  // Skips non-string values, blank text and "OK" in any letter case; for example,
                  // "ok" is left out.
                  if (row["Comment"] is string s 
                      && !string.IsNullOrWhiteSpace(s) 
                      && !string.Equals("OK", s, StringComparison.InvariantCultureIgnoreCase))
                     commands.Add(s);
               }
            }
            // A non-exclusive prompt with no candidates still offers lastUsed, so the list is
            // never empty in that case.
            if (!exclusive && commands.Count == 0)
               commands.Add(lastUsed);
            List<string> approvedCommands = [.. commands];
            // IndexOf gives -1 when lastUsed is not among the entries, and the exclusive flag is
            // passed on to the prompt.
            string? usedApprovedCommand = GuiHelpers.GetUserStringFromComboBox(ResLibViewerStrings.Comment,
               approvedCommands,
               approvedCommands.IndexOf(lastUsed),
               exclusive
               );
            // A null or empty result adds nothing and leaves lastUsed unchanged.
            if (!string.IsNullOrEmpty(usedApprovedCommand))
            {
               SetApprovedStatusCommand.AddStatusFeature(layer, usedApprovedCommand);
               lastUsed = usedApprovedCommand;
            }
         }
      }
      else
         MessageBoxEx.Show(ResLibViewerStrings.No_Status_Layer_found_, ResLibViewerStrings.Status_Layer, icon: QUARONEX.LibGo.Helpers.MessageBoxExIcon.Information);
   }
}
