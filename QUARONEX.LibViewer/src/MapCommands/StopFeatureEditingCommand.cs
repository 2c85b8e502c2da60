/*
 * Ends edit sessions on one or more feature layers and asks once whether to save. It finishes any
 * open edit sketch first, then asks a single question naming all layers if any has unsaved
 * changes. Cancel aborts with false. Otherwise each layer still editing is stopped, with or
 * without saving, inside a progress process while map drawing is suspended. With onlyIfSaving the
 * question is OK/Cancel, so going on always saves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
	public class StopFeatureEditingCommand : ButtonBaseCommand
	{
		public StopFeatureEditingCommand (MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base (_main, ResLibViewerStrings.StopEditing, ResLibViewerImages.StopEditing, arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}
		
		public override void OnClick(object sender, EventArgs e)
		{
			if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing)
				StopEditing(false, main.EditedFeatureLayer);
		}
		
		public static bool StopEditing (bool onlyIfSaving, params FeatureLayer[] layers)
		{
			if (layers.Length > 0)
			{
				MapViewerManager main = layers[0].Main;
				main.FinishFeatureEditSketch();
				bool save = true;
				
				// Without unsaved changes no question is asked, and save stays true.
				if (layers.Any(l => l.HasUnsavedChanges()))
				{
					string names = string.Join(", ", layers.Select(l => "'" + l.Name + "'"));
					var resp = MessageBoxEx.Show(string.Format(ResLibViewerStrings.Save_Edits_for_FeatureLayer___0___, names), onlyIfSaving ? ResLibViewerStrings.SaveEdits : ResLibViewerStrings.StopEditing, onlyIfSaving ? MessageBoxExButtons.OKCancel : MessageBoxExButtons.YesNoCancel, MessageBoxExIcon.Question);
					if (resp == MessageBoxExResult.Cancel)
						return false;
					
					// Yes or OK mean save; No in the Yes/No/Cancel box stops editing without
					// saving.
					save = resp == MessageBoxExResult.Yes || resp == MessageBoxExResult.OK;
				}
				
				main.SuspendDrawing();
				try
				{
					using (ProcessInfo.Create(out var process, ResLibViewerStrings.Save))
					{
						foreach (var layer in layers)
						{
							if (layer.Editing)
							{
								try
								{
									layer.StopEditing(process, save);
								}
								catch (CouldNotSaveAllEditsException ex)
								{
									// An incomplete save on one layer is logged to the process as
									// a warning, and the remaining layers are still stopped.
									process.LogWarning(ex);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					GlobalLog.LogError(ex);
				}
				finally
				{
					// ResumeDrawing sits in finally to pair with SuspendDrawing even when stopping
					// throws.
					main.ResumeDrawing();
				}
				
			}
			
			// True is also returned for an empty layer array and after a logged exception; only
			// Cancel gives false.
			return true;
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing;
		}
	}
}
