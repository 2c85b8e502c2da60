/*
 * Shows a list of symbols, each drawn into its own transparent bitmap of previewSize pixels and
 * labelled with its name. Image i in the image list belongs to list item i, and each item's Tag
 * holds its symbol. SelectedSymbol reads that Tag back, and OK, a double click or Cancel sets
 * DialogResult and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
/// Shows the symbols as previews of previewSize pixels with their names and lets the user pick one;
/// after OK (or a double click) it is in <see cref="SelectedSymbol"/>.
/// </summary>
public partial class SelectSymbolForm : Form
{
    private readonly List<BaseSymbol> symbols;

    public SelectSymbolForm(string title, List<BaseSymbol> symbols, int previewSize, string helpTopic = null)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        Text = title;
        this.symbols = symbols;
        // Set before any image is added, because changing an ImageList's ImageSize later discards
        // its images.
        imageList.ImageSize = new Size(previewSize, previewSize);
        // Images and items are added in the same order, so the image index i given to each item
        // matches its bitmap.
        for (int i = 0; i < symbols.Count; i++)
        {
            var preview = new Bitmap(previewSize, previewSize);
            using (Graphics g = Graphics.FromImage(preview))
            {
                // A transparent background keeps only the symbol's own pixels visible in the list.
                g.Clear(Color.Transparent);
                symbols[i].DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, g, new Rectangle(0, 0, previewSize, previewSize), Symbology.DisplayDpi, 0);
            }
            imageList.Images.Add(preview);
            // Symbols without a name are labelled with their ToString text.
            string name = (symbols[i] as BaseSymbolWithNameAndCategory)?.Name ?? symbols[i].ToString();
            listViewSymbols.Items.Add(new ListViewItem(name, i) { Tag = symbols[i] });
        }
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
    }

    /// <summary>
    /// Null when nothing is selected, for example after Cancel or a click on empty space.
    /// </summary>
    public BaseSymbol SelectedSymbol => listViewSymbols.SelectedItems.Count > 0 ? (BaseSymbol)listViewSymbols.SelectedItems[0].Tag : null;

    private void listViewSymbols_DoubleClick(object sender, EventArgs e)
    {
        // A double click that selects nothing leaves the dialog open.
        if (SelectedSymbol != null)
            btnOK_Click(sender, e);
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        // components owns the image list and its bitmaps.
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }
}
