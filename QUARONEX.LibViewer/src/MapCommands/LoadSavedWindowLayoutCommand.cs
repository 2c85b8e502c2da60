/*
 * Registers ten configurable key bindings, each loading one saved window layout slot, and reacts
 * to them only through the global key handler. It adds no toolbar or menu item and offers no
 * ordinary shortcut.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Allows to load the stored window layout in the given slot.
    /// </summary>
    public class LoadSavedWindowLayoutCommand : BaseCommand
    {
        protected readonly SpecialKeyControl[] LoadSavedWindowLayout;

        public LoadSavedWindowLayoutCommand(MapViewerManager main) : base(main, ResLibViewerStrings.Load_Saved_Window_Layout, null, false, true)
        {
            // Key control ids use the suffixes 0 to 9 while labels show 1 to 10; with Keys.None no
            // key is bound until the user assigns one.
            this.LoadSavedWindowLayout = new SpecialKeyControl[10];
            for (int i = 0; i < this.LoadSavedWindowLayout.Length; i++)
            {
                this.LoadSavedWindowLayout[i] = new SpecialKeyControl(this.main.SpecialKeyControls, ResLibViewerStrings.Load_Saved_Window_Layout + ": " + (i + 1),
                    ResLibViewerStrings.Load_Saved_Window_Layout, ResLibViewerImages.keyboard_command, "QUARONEX.LibViewer.SpecialKeyControls.LoadSavedWindowLayout" + i, Keys.None, Keys.None, this.ExtensionRequirement);
            }
        }

        /// <summary>
        /// Left empty, so the command never appears on a toolbar or menu.
        /// </summary>
        public override void AddGuiElements(object parent)
        {
        }

        public override void RemoveGuiElements()
        {
        }

        public override bool AllowKeyShortCut { get { return false; } }

        public override void OnGlobalKeyDown(KeyEventArgs e)
        {
            Keys keyDown = CurrentKeyState.GetPressedKeyCode(e);

            for (int i = 0; i < this.LoadSavedWindowLayout.Length; i++)
            {
                if (CurrentKeyState.WasPressed(this.LoadSavedWindowLayout[i], keyDown))
                {
                    // A slot past the saved count shows a message instead; with 3 saved layouts,
                    // the binding at i = 4 reports slot 5 as missing.
                    if (i < this.main.SavedWindowLayouts.Count)
                    {
                        this.main.LoadSavedWindowLayout(this.main.SavedWindowLayouts[i].LayoutXml, this.main.SavedWindowLayouts[i].StatesXml);
                    }
                    else
                    {
                        this.main.ShowMessage(string.Format(ResLibViewerStrings.No_saved_window_layout__0_, i + 1), 2000);
                    }
                    // Marks the key handled either way, and break ensures one key press triggers
                    // at most one slot.
                    e.Handled = true;
                    break;
                }
            }
        }
    }
}
