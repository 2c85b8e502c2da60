/*
 * Buffers the selected polygon features of the edited layer in place, by a distance the user
 * enters in metres. OnClick asks for the distance and scales it to the map's units. It then
 * replaces each selected geometry with its buffer between BeginUpdate and EndUpdate. Features
 * whose buffer comes back null are gathered and, after a yes/no prompt, deleted.
 */
using System.Collections.Generic;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class BufferSelectedFeaturesCommand : ButtonBaseCommand
   {
      public BufferSelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
         : base(_main, ResLibViewerStrings.buffer, ResLibViewerImages.buffer, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
      {
         Category = ResLibViewerStrings.Feature_Editing;
      }

      /// <summary>
      /// Static, so the last accepted distance is shared by all instances and offered as the
      /// default on the next click.
      /// </summary>
      private static double distance = 100.0;

      public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
      {
         base.GetStatus(out licensed, out available, out visible, out enabled);
         // The base result is narrowed further: an edited layer must exist, be in edit mode, hold
         // multipolygons and not be Z aware.
         enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon && !main.EditedFeatureLayer.ZAware;
      }

      public override void OnClick(object sender, EventArgs e)
      {
	      // Assumes an edited layer is set, as GetStatus requires before enabling.
	      if (main.EditedFeatureLayer.SelectedFeatures.Count==0)
	      {
		      MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_,Text,MessageBoxExButtons.Ok, MessageBoxExIcon.Info);
		      return;
	      }
         GetNumberForm f = new GetNumberForm(ResLibViewerStrings.buffer, ResLibViewerStrings.Distance + " [" + ResLibGoStrings.m + "]", distance, this.GetType().FullName);

         if (f.ShowDialogEx() != DialogResult.OK)
            return;
         // The entry is stored before validation, so even a rejected zero becomes the next
         // default; only zero is rejected, so a negative value reaches the buffer.
         var size = distance = f.number;

         if (size == 0.0)
         {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, ResLibViewerStrings.buffer, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
            return;
         }

         var sr = main.SpatialReference;
         if (sr != null)
         {
            if (sr.IsGeographic())
            {
               // With a geographic reference the metre value is divided by this fixed factor, e.g.
               // 1000 gives about 0.00898.
               size /= 111319.49079327358;

               // The box key joins the type name and the message text, and the saved response lets
               // the user skip this notice later.
               var msg = WinFormsMessageBoxManager.CreateMessageBox(GetType() + "_" + ResLibViewerStrings.The_Size_m__is_converted_to_degrees);
               msg.AllowSaveResponse = true;
               msg.UseSavedResponse = true;
               msg.Text = ResLibViewerStrings.The_Size_m__is_converted_to_degrees;
               msg.Icon = MessageBoxExIcon.Info;
               msg.Caption = this.Text;
               msg.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
               msg.ShowDialog();
            }
            else
            {
               // Otherwise the value is divided by the reference's linear units, e.g. 100 with
               // units of 0.3048 gives about 328.08.
               size /= sr.GetLinearUnits();
            }
         }

         main.BeginUpdate();
         try
         {
            // Finishes any sketch in progress before the selected geometries are replaced.
            main.FinishFeatureEditSketch();

            var pointsWithoutGeometry = new List<FeatureRow>();
            var selectedFeatures = main.EditedFeatureLayer.SelectedFeatures.ToArray();
            if (selectedFeatures.Length > 0)
            {
               foreach (FeatureRow fr in selectedFeatures)
               {
                  try
                  {
                     if (fr.RowState != System.Data.DataRowState.Deleted &&
                         fr.RowState != System.Data.DataRowState.Detached &&
                         fr.Geometry is DMultiPolygon)
                     {
                        fr.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(fr.Geometry, size, 8, GeoOpCheckMode.Default));
                        if (fr.Geometry == null)
                           pointsWithoutGeometry.Add(fr);
                     }
                  }
                  catch (Exception ex)
                  {
                     // A failing feature is logged and the loop moves on to the rest.
                     GlobalLog.LogError(ex, "Could not buffer geometry of feature: " + fr);
                  }
               }
            }
            if (pointsWithoutGeometry.Count > 0 &&
                MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_have_no_geometry__delete_those_features_, pointsWithoutGeometry.Count, string.Empty), Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question)
                == MessageBoxExResult.Yes)
            {
               main.EditedFeatureLayer.DeleteFeatures(pointsWithoutGeometry.ToArray());
            }
         }
         finally
         {
            main.EndUpdate();
         }
      }
   }
}
