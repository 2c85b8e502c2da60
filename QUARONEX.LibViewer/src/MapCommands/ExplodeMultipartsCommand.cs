/*
 * Splits the selected multipart features of the edited layer into separate features and selects
 * the new rows. OnClick suspends drawing, finishes any sketch and hands the selection to
 * BaseFeatureEditTool.ExplodeMultipartFeatures. It then selects the returned rows and reports the
 * input count. ResumeDrawing is called in finally.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.MapTools;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class ExplodeMultipartsCommand : ButtonBaseCommand
	{
		public ExplodeMultipartsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.Explode_Multipart, ResLibViewerImages.split, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);

			// Besides edit mode and a polygon, single polygon or polyline shape, the layer must
			// also allow new features to be created.
			enabled &= (main.EditedFeatureLayer != null && 
						main.EditedFeatureLayer.Editing &&
						main.EditedFeatureLayer.AllowCreateFeatures &&
						(main.EditedFeatureLayer.ShapeType == GeometryType.Polygon ||
						 main.EditedFeatureLayer.ShapeType == GeometryType.SinglePolygon ||
						 main.EditedFeatureLayer.ShapeType == GeometryType.Polyline));
		}

		public override void OnClick(object sender, EventArgs e)
		{
			// A missing layer or empty selection returns silently, before drawing is suspended.
			if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
				return;

			main.SuspendDrawing();

			try
			{
				main.FinishFeatureEditSketch();

				// numInputFeatures comes back through the out parameter and is used only in the
				// message below.
				FeatureRow[] newFeatures = BaseFeatureEditTool.ExplodeMultipartFeatures(main.EditedFeatureLayer, main.EditedFeatureLayer.SelectedFeatures, out int numInputFeatures);

				// The first argument is true only when the setting is KeepAll; the exploded rows
				// are passed for selection.
				main.EditedFeatureLayer.SetFeatureSelection(main.FeatureEditingSettings.SelectionAfterExplodeDissolveRemoveInnerRings == Settings.SelectionAfterExplodeDissolveRemoveInnerRings.KeepAll,
															false,
															newFeatures);

				main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__exploded_, numInputFeatures), 2000);
			}
			catch (Exception ex)
			{
				// Errors are logged, and the finally block still resumes drawing.
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}
	}
}
