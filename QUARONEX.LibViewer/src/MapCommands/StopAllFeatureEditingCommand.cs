/*
 * Stops editing on every layer that is being edited, except the GPS log layer. It uses the shared
 * StopFeatureEditingCommand.StopEditing, so all these layers share one save prompt with Yes, No
 * and Cancel.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
	public class StopAllFeatureEditingCommand : ButtonBaseCommand
	{
		public StopAllFeatureEditingCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base(_main, ResLibViewerStrings.stopalledits, ResLibViewerImages.StopAllEditing, arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}
		
		/// <summary>
		/// With no GPS device no layer is left out; the returned false from a cancel is ignored
		/// here.
		/// </summary>
		public override void OnClick(object sender, EventArgs e)
		{
			// The GPS log layer is left out so that logging goes on.
			StopFeatureEditingCommand.StopEditing(false, main.FeatureLayers.Where(
				layer => layer.Editing && (main.GpsDevice == null || main.GpsDevice.GpsLogLayer != layer)).ToArray());
		}
		
		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			enabled = enabled && main.IsCurrentlyFeatureEditing;
		}
	}
}
