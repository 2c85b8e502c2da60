/*
 * Lets the user pick one character of an installed font, previewed at 48 points below the inputs.
 * The constructor fills the family list, copies the incoming symbol's family and character into
 * the controls, wires both controls to updatePreview and then lays the form out. updatePreview
 * builds a new preview font on every change and the form owns it until Dispose. Only when the
 * dialog closes with OK is fontSymbol rebuilt from the controls.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Picks a character of an installed font: the font family from a list, the character typed
    /// in, shown large below. After OK <see cref="fontSymbol"/> holds the choice (null without a
    /// character).
    /// </summary>
    public class SelectFontSymbolForm : Form
    {
        public FontSymbol fontSymbol;

        private readonly ComboBox comboBox_Font = new() { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly TextBox textBox_Character = new() { MaxLength = 1, Dock = DockStyle.Top };
        private readonly Label label_Preview = new() { TextAlign = ContentAlignment.MiddleCenter, Dock = DockStyle.Fill };
        /// <summary>
        /// Owned by the form: each updatePreview replaces it and disposes the previous one, and
        /// Dispose releases the last.
        /// </summary>
        private Font previewFont;

        public SelectFontSymbolForm(FontSymbol fontSymbol)
        {
            this.fontSymbol = fontSymbol;
            comboBox_Font.Items.AddRange(FontFamily.Families.Select(f => f.Name).ToArray<object>());
            // A family name missing from the list leaves nothing selected; updatePreview and
            // OnFormClosing then fall back to the generic sans-serif name.
            comboBox_Font.SelectedItem = fontSymbol?.FontFamily?.Name ?? FontFamily.GenericSansSerif.Name;
            textBox_Character.Text = fontSymbol == null ? string.Empty : fontSymbol.Character.ToString();
            // The handlers are wired after the controls are seeded, so seeding does not rebuild
            // the preview; the explicit call at the end of the constructor draws the first one.
            comboBox_Font.SelectedIndexChanged += (s, e) => updatePreview();
            textBox_Character.TextChanged += (s, e) => updatePreview();

            var panel = new Panel();
            // Docking is laid out from the last added control, so the combo box takes the top
            // edge, the text box goes under it and the label fills the rest.
            panel.Controls.Add(label_Preview);
            panel.Controls.Add(textBox_Character);
            panel.Controls.Add(comboBox_Font);
            DialogLayout.Init(this, "Select Font Symbol", panel, new Size(260, 220));
            updatePreview();
        }

        private void updatePreview()
        {
            string family = comboBox_Font.SelectedItem as string ?? FontFamily.GenericSansSerif.Name;
            Font oldFont = previewFont;
            // The label gets the new font before the old one is disposed, so it never holds a
            // disposed font.
            label_Preview.Font = previewFont = new Font(FontFamilyResource.Create(family).FontFamily, 48f);
            oldFont?.Dispose();
            label_Preview.Text = textBox_Character.Text;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                string family = comboBox_Font.SelectedItem as string ?? FontFamily.GenericSansSerif.Name;
                // An empty text box gives a null symbol, even after OK.
                fontSymbol = textBox_Character.Text.Length == 1
                    ? new FontSymbol(textBox_Character.Text[0], FontFamilyResource.Create(family))
                    : null;
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                previewFont?.Dispose();
        }
    }
}
