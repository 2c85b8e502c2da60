/*
 * Reverses the direction of each selected polyline in the edited layer. OnClick warns when nothing
 * is selected. Otherwise, between BeginUpdate and EndUpdate, it finishes any sketch and replaces
 * each selected polyline's geometry with its reversed copy.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using System;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{

	public class FlipLineDirectionCommand : ButtonBaseCommand
	{
		public FlipLineDirectionCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.Flip_Direction, ResLibViewerImages.FlipLineDirection, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);

			// Enabled only for a polyline layer that is in edit mode.
			enabled &= (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.ShapeType == GeometryType.Polyline);
		}

		public override void OnClick(object sender, EventArgs e)
		{
			if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
			{
				MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			main.BeginUpdate();

			try
			{
				main.FinishFeatureEditSketch();

				// The loop works on an array copy of the selection, so assigning geometries does
				// not change the collection being enumerated.
				foreach (FeatureRow feature in main.EditedFeatureLayer.SelectedFeatures.ToArray())
				{
					// Deleted and detached rows are skipped, and geometries that are not DPolyline
					// are left unchanged.
					if (feature.RowState != DataRowState.Deleted && feature.RowState != DataRowState.Detached)
					{
						DPolyline polyline = feature.Geometry as DPolyline;

						if (polyline != null)
						{
							// A failure on one feature is logged and the loop moves on to the
							// next.
							try
							{
								feature.Geometry = polyline.CreateReversedPolyline();
							}
							catch (Exception ex)
							{
								GlobalLog.LogError(ex);
							}
						}
					}
				}
			}
			finally
			{
				main.EndUpdate();
			}
		}
	}
}
