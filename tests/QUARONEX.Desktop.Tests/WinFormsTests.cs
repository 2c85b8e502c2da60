using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.UITypeEditors;

public class WinFormsTests
{
    /// <summary>
    /// GuiHelpers.GetUserStringFromComboBox (the viewer asks for a helper type with it): OK on an empty choice
    /// keeps the dialog open; OK after picking a value returns it.
    /// </summary>
    [Fact]
    public void SelectFormRefusesAnEmptyChoice()
    {
        Ui.Run(() =>
        {
            bool openAfterEmptyOk = false;
            Ui.WhenShown<SelectForm>(form =>
            {
                var ok = Ui.Find<Button>(form, "btnOK");
                ok.PerformClick();
                openAfterEmptyOk = form.Visible && form.DialogResult == DialogResult.None;
                Ui.Find<ComboBox>(form, "comboBoxValues").SelectedIndex = 1;
                ok.PerformClick();
            });

            string picked = GuiHelpers.GetUserStringFromComboBox("Helper", new List<string> { "Date", "Lookup" });
            Ui.Rethrow();

            Assert.True(openAfterEmptyOk);
            Assert.Equal("Lookup", picked);
        });
    }

    /// <summary>
    /// StringArrayTypeEditor (a string array property in a property grid): OK on the unchanged text gives the same
    /// entries back, with no empty one added.
    /// </summary>
    [Fact]
    public void StringArrayEditorKeepsAnUnchangedArray()
    {
        Ui.Run(() =>
        {
            Ui.WhenShown<GetMultiLineStringForm>(form => Ui.Find<Button>(form, "btnOK").PerformClick());
            var edited = new StringArrayTypeEditor().EditValue(null, null!, new[] { "a", "b" });
            Ui.Rethrow();

            Assert.Equal(new[] { "a", "b" }, (string[])edited!);
        });
    }

    /// <summary>
    /// EditorFuncHelper's number editor (an entry of a module's number list option): Cancel keeps the old number.
    /// </summary>
    [Fact]
    public void NumberEditorKeepsTheNumberOnCancel()
    {
        Ui.Run(() =>
        {
            Ui.WhenShown<GetStringForm>(form => Ui.Find<Button>(form, "btnCancel").PerformClick());
            var edited = QUARONEX.LibViewer.UITypeEditors.EditorFuncHelper.CreateEditorFunc("n", typeof(int))(5);
            Ui.Rethrow();

            Assert.Equal(5, edited);
        });
    }
}
