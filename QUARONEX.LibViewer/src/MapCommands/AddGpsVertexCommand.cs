/*
 * Appends a GPS-measured vertex to the feature that a StartEndGpsFeatureCommand is recording. The
 * command is enabled only while that companion reports Started and the GPS device is active. A
 * click collects a position through PositionAggregationForm and hands it on with the maximum PDOP
 * and HDOP, logging any exception.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibViewer.MapCommands
{
    public class AddGpsVertexCommand : ButtonBaseCommand
    {
        /// <summary>
        /// The companion holds the feature being built; this command never starts or ends it and
        /// only feeds it points.
        /// </summary>
        private readonly StartEndGpsFeatureCommand startEndGpsFeatureCommand;

        public AddGpsVertexCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem, StartEndGpsFeatureCommand startEndGpsFeatureCommand, params string[] requiredExtensions)
          : base(_main, ResLibViewerStrings.AddGPSVertex, ResLibViewerImages.GPS_Vertex, arrangeable, _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Feature_Editing;
            this.startEndGpsFeatureCommand = startEndGpsFeatureCommand;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // A null companion keeps the button disabled.
            enabled = enabled && startEndGpsFeatureCommand!=null && startEndGpsFeatureCommand.Started;
            enabled = enabled && main.GpsDevice.IsActive;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (main.EditedFeatureLayer == null)
            {
                return;
            }

            try
            {
                if (main.GpsDevice.IsActive)
                {
                    GPS.PositionAggregationForm form = new GPS.PositionAggregationForm(main);

                    if (form.ShowDialogEx(main.Form) == System.Windows.Forms.DialogResult.OK)
                    {
                        if (form.Position.HasValue)
                        {
                            // The dialog position is passed on as returned, with no
                            // ToWgs84Transform step applied.
                            startEndGpsFeatureCommand.AddPoint(form.Position.Value, form.MaxPdop, form.MaxHdop);
                        }
                    }
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.GPS_offline_, Button.Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                }
            }
            catch (System.Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }
}
