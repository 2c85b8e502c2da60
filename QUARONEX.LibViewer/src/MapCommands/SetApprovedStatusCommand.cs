/*
 * Records an approval by adding a feature to the status layer whose shape covers the current map
 * extent. A click looks for the first feature layer flagged as a status layer and shows a warning
 * if there is none. The static AddStatusFeature does the work and accepts a comment other than the
 * default. Comment, User and Time columns are filled only when the layer's table has them.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SetApprovedStatusCommand : ButtonBaseCommand
    {
        #region Public Constructors

        public SetApprovedStatusCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
            ToolStripMenuItem _menuItem) : 
            base(_main, ResLibViewerStrings.Set_Approved, 
                ResLibViewerImages.approved, arrangeable, _button, _menuItem, false, "StatusLayer")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #endregion Public Constructors

        #region ICommand

        public override void OnClick(object sender, EventArgs e)
        {
            // If several layers are flagged as status layers, only the first one found is used.
            FeatureLayer statusLayer = main.FeatureLayers.FirstOrDefault(l => l.IsStatusLayer);
            if (statusLayer != null)
                AddStatusFeature(statusLayer);
            else
                MessageBoxEx.Show(ResLibViewerStrings.No_Status_Layer_found_, 
                    ResLibViewerStrings.Status_Layer, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        }

        public static void AddStatusFeature(FeatureLayer statusLayer, string comment = "OK")
        {
            var panel = statusLayer.Main.GetActiveOrFirstLinkedMapControl();
            // Without an active or linked map control there is no extent to use. Nothing is added,
            // and the layer is not put into edit mode.
            if (panel == null)
                return;
            // A layer that is not yet editing is put into edit mode here, and one already editing
            // is left as it is.
            if (!statusLayer.Editing)
                statusLayer.StartEditing(true);
            statusLayer.Main.BeginUpdate();
            try
            {
                FeatureRow row = statusLayer.CreateAndAttachNewFeature(false);
                // The new feature's geometry is the visible map extent as a multipolygon in the
                // manager's spatial reference.
                row.Geometry = new QUARONEX.LibGo.Vector.DMultiPolygon(panel.MapInfo.Extent, statusLayer.Main.SpatialReference);
                if (!string.IsNullOrEmpty(comment) && statusLayer.FeatureTable.Columns.Contains("Comment"))
                {
                    // A MaxLength of zero or less counts as no limit. With MaxLength 2 the default
                    // comment "OK" fits. A ten-character comment would be cut to its first two
                    // characters after a message is shown.
                    if (statusLayer.FeatureTable.Columns["Comment"].MaxLength > 0 &&
                        comment.Length > statusLayer.FeatureTable.Columns["Comment"].MaxLength)
                    {
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Value_in_field__0__too_long__truncating_, "Comment"));
                        comment = comment.Substring(0, statusLayer.FeatureTable.Columns["Comment"].MaxLength);
                    }
                    row["Comment"] = comment;
                }
                if (statusLayer.FeatureTable.Columns.Contains("User"))
                    row["User"] = Environment.UserName;
                // Time is stored as text in local time, as year-month-day with a 24-hour clock.
                if (statusLayer.FeatureTable.Columns.Contains("Time"))
                    row["Time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                // Errors while creating or filling the row are logged and swallowed, so EndUpdate
                // below still runs.
                GlobalLog.LogError(ex);
            }
            statusLayer.Main.EndUpdate();
        }
        #endregion ICommand
    }
}
