/*
 * A VR page that lets the user pick one symbol of type T from a categorized list. On creation it
 * loads the categories and preselects the given symbol. The choice is committed through the
 * supplied callback, either by double-clicking an item or by pressing a button whose DialogResult
 * is OK. Cancel closes the page without calling the callback. Callers can reach the underlying
 * list box to change how previews are drawn.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public sealed class VRSelectSymbolPage<T> : VRPage<QUARONEX.LibViewer.View3D.Helpers.VRUserControls.VRSelectSymbolUserControl> where T : QUARONEX.LibGo.Drawing.Vector.BaseSymbolWithNameAndCategory
    {
        private readonly QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart symbologyPart;
        private readonly System.Action<QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart, T> setSelectedSymbolAction;
        private readonly QUARONEX.LibGo.Drawing.Vector.UI.SymbolListHelper<T> symbolListHelper;

        public QUARONEX.LibGo.Drawing.Vector.UI.ImagedListBox ImagedListBox
        {
            get
            {
                // Exposed so callers can customize item drawing, as the placement picker does with
                // DrawPreviewAction.
                return userControl.symbolListControl1.listBox_defaultSymbols;
            }
        }

        public VRSelectSymbolPage(QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart symbologyPart, QUARONEX.LibGo.Drawing.Vector.SymbolList<T> defaultSymbolLists, System.Drawing.Size iconSize,
            T selectedSymbol, System.Action<QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart, T> setSelectedSymbolAction)
        {
            this.symbologyPart = symbologyPart;

            // Binds the helper to the page's list control with single selection, using the given
            // default symbols and icon size.
            symbolListHelper = new QUARONEX.LibGo.Drawing.Vector.UI.SymbolListHelper<T>(userControl.symbolListControl1, defaultSymbolLists, iconSize, false, System.Windows.Forms.SelectionMode.One,
                true, System.Windows.Forms.ToolStripTextDirection.Horizontal);
            // Categories are loaded first, and then the category of selectedSymbol is opened and
            // that symbol is selected.
            symbolListHelper.LoadCategories();

            symbolListHelper.LoadCategoryAndSelectSymbol(selectedSymbol);

            this.setSelectedSymbolAction = setSelectedSymbolAction;
        }

        protected override void PerformClick(System.Windows.Forms.Control control, System.Drawing.Point loc, System.Windows.Forms.MouseEventArgs eventArgs, bool isDoubleClick,
            System.Windows.Forms.Keys modifierKeys, out bool redraw, out bool closeDialog, out VRPage newDialog)
        {
            base.PerformClick(control, loc, eventArgs, isDoubleClick, modifierKeys, out redraw, out closeDialog, out newDialog);

            // IndexFromPoint returns -1 when the double-click lands outside any item, so
            // double-clicking empty list space does not commit the earlier selection.
            if (isDoubleClick && control == userControl.symbolListControl1.listBox_defaultSymbols && symbolListHelper.SelectedItem != null && userControl.symbolListControl1.listBox_defaultSymbols.IndexFromPoint(loc) != -1)
            {
                // Committing marks the page for closing and redraw, overriding what the base click
                // returned.
                setSelectedSymbolAction(symbologyPart, symbolListHelper.SelectedItem);
                closeDialog = true;
                redraw = true;
            }
        }

        public override bool ClosesDialog(System.Windows.Forms.Button button)
        {
            if (button.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The OK path commits whatever item is currently selected.
                setSelectedSymbolAction(symbologyPart, symbolListHelper.SelectedItem);
                return true;
            }
            else if (button.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                return true;
            }

            // Buttons with any other DialogResult do not close the page.
            return false;
        }
    }
}
