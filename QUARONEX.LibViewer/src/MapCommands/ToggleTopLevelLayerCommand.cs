/*
 * Gives ten configurable shortcut keys, each of which toggles the checked state of the top-level
 * layer at the matching position in the active map control. The command adds no toolbar or menu
 * elements and turns off the ordinary shortcut, so only these special keys reach it. Slot i maps
 * to sub node i of the layer group, or to sub node i of the graphics group when no layer group
 * exists.
 */
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class ToggleTopLevelLayerCommand : BaseCommand
    {
        /// <summary>
        /// Ten slots with identifiers ending in 0 to 9 and display names numbered 1 to 10; none has
        /// default keys.
        /// </summary>
        protected readonly SpecialKeyControl[] ToggleTopLevelLayer;

        public ToggleTopLevelLayerCommand(MapViewerManager main)
            : base(main, null, null, false, true)
        {
            ToggleTopLevelLayer = new SpecialKeyControl[10];
            for (int i = 0; i < ToggleTopLevelLayer.Length; i++)
                ToggleTopLevelLayer[i] = new SpecialKeyControl(this.main.SpecialKeyControls,
                    ResLibViewerStrings.Toggle_Top_Level_Layer + ": " + (i + 1).ToString(), ResLibViewerStrings.Toggle_Top_Level_Layer,
                    ResLibViewerImages.keyboard_command, "QUARONEX.LibViewer.SpecialKeyControls.ToggleTopLevelLayer" + i.ToString(), Keys.None, Keys.None, ExtensionRequirement);
        }

        public override void AddGuiElements(object parent) { }
        public override void RemoveGuiElements() { }

        public override bool AllowKeyShortCut { get { return false; } }

        public override void OnGlobalKeyDown(KeyEventArgs e)
        {
            Keys keys = CurrentKeyState.GetPressedKeyCode(e);

            for (int i = 0; i < this.ToggleTopLevelLayer.Length; i++)
            {
                if (CurrentKeyState.WasPressed(this.ToggleTopLevelLayer[i], keys))
                {
                    // The layer group takes precedence; the graphics group is used only when there
                    // is no layer group.
                    BaseLayer group = null;

                    if (main.LayerGroup != null)
                    {
                        group = main.LayerGroup;
                    }
                    else if (main.GraphicsGroup != null)
                    {
                        group = main.GraphicsGroup;
                    }

                    // Out-of-range slots do nothing. For example, with two top-level layers, slot
                    // 3 (index 2) toggles nothing.
                    if (group != null && group.SubNodes.Count > i)
                    {
                        IMapControl mapControl = this.main.GetActiveMapControl();
                        BaseLayer layerGroup = group.SubNodes[i];
                        if (mapControl != null && layerGroup != null)
                            mapControl.SetChecked(layerGroup, !mapControl.IsChecked(layerGroup));
                    }

                    // The key is marked handled even when nothing was toggled, and the loop stops
                    // at the first slot that matches.
                    e.Handled = true;
                    break;
                }
            }
        }
    }
}
