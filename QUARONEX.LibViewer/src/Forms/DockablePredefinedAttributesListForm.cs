/*
 * Shows predefined attribute sets in a dockable list that stays in step with a
 * PredefinedAttributesComboBoxCommand. createUserControl fills and wires the list once, and
 * disposeUserControl unwires and releases it. Selecting an item passes it to the command, and
 * double-clicking applies attributes to the selected features of the command's layer. Key presses
 * are forwarded to the active or first map control.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Forms;

public class DockablePredefinedAttributesListForm : DisposingDockableWindow
{
    public PredefinedAttributesListForm UserControl { get; private set; }
    readonly PredefinedAttributesComboBoxCommand command;
    public DockablePredefinedAttributesListForm(PredefinedAttributesComboBoxCommand command) : base("PredefinedAttributesList") => this.command = command;
    /// <summary>
    /// When the selection is cleared, the cast yields null, and that null is passed to the command.
    /// </summary>
    void ListBox_OnSelectedIndexChanged(object sender, EventArgs e) => command.SetSelectedPredefinedAttributes((string)UserControl.ListBox.SelectedItem);
    void ListBox_KeyDown(object sender, KeyEventArgs e) => command.Main.OnMapKeyDown(command.Main.GetActiveOrFirstMapControl(), e);
    void ListBox_KeyUp(object sender, KeyEventArgs e) => command.Main.OnMapKeyUp(command.Main.GetActiveOrFirstMapControl(), e);
    void ListBox_DoubleClick(object? sender, EventArgs e)
    {
        // Double-clicks with no selected item are ignored, and the item itself is not passed here.
        if (UserControl.ListBox.SelectedItem is string)
        {
            ApplyPredefinedAttributesCommand.ApplyPredefinedAttributesToSelectedFeatures(command.Layer);
        }
    }

    protected override void createUserControl(bool setFormSize)
    {
        // This guard makes repeated calls do nothing until disposeUserControl sets UserControl
        // back to null.
        if (UserControl == null)
        {
            UserControl = new PredefinedAttributesListForm();
            UserControl.ListBox.Items.AddRange(command.GetComboBoxItems());
            // The selection is set before the handlers are attached, so this initial value is not
            // echoed back to the command.
            UserControl.ListBox.SelectedItem = command.GetSelectedPredefinedAttributes();
            UserControl.ListBox.SelectedIndexChanged += ListBox_OnSelectedIndexChanged;
            UserControl.ListBox.DoubleClick += ListBox_DoubleClick;
            UserControl.ListBox.KeyDown += ListBox_KeyDown;
            UserControl.ListBox.KeyUp += ListBox_KeyUp;

            Text = ResLibViewerStrings.Predefined_Attributes;

            if (setFormSize)
                ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);

            UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(UserControl);
            GuiHelpers.CheckTabOrder(this);
        }
    }

    protected override void disposeUserControl()
    {
        if (UserControl != null)
        {
            UserControl.ListBox.SelectedIndexChanged -= ListBox_OnSelectedIndexChanged;
            UserControl.ListBox.DoubleClick -= ListBox_DoubleClick;
            UserControl.ListBox.KeyDown -= ListBox_KeyDown;
            UserControl.ListBox.KeyUp -= ListBox_KeyUp;


            Controls.Remove(UserControl);

            UserControl.Dispose();
            // Setting this to null lets createUserControl build a new list next time.
            UserControl = null;
        }
    }

    public static DockablePredefinedAttributesListForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // The XML node is not read; other settings types, or a missing command, give null.
        if (importSettings is LayerExportImportSettings exportImportSettings)
            return exportImportSettings.Main.GetMatchingCommand<PredefinedAttributesComboBoxCommand>()?.GetOrCreateForm();
        return default;
    }
}
