/*
 * Keeps a toolbar drop-down, an optional dockable list and the edited feature layer's selected
 * predefined attribute set in step. When the edited layer changes, both lists are refilled with an
 * empty entry followed by the layer's predefined attribute keys, and the layer's stored choice is
 * then restored. A pick in the combo box, a pick in the dockable list or a press of one of ten
 * configurable shortcut keys all end in SetSelectedPredefinedAttributes. That method updates each
 * control that differs and then writes the choice to the layer. A flag blocks this path while the
 * lists are being rebuilt.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class PredefinedAttributesComboBoxCommand : BaseCommand
    {
        /// <summary>
        /// Ten shortcut slots, where slot i selects combo box item i. Slot 0 therefore picks the
        /// empty entry and slot 1 picks the first attribute set.
        /// </summary>
        public readonly SpecialKeyControl[] SetPredefinedAttributes;

        protected ToolStripComboBox comboBox;

        private DockablePredefinedAttributesListForm dockablePredefinedAttributesListForm;
        /// <summary>
        /// The form is created only when a combo box exists and the command is licensed, so callers
        /// must handle a null result. The FormClosed handler clears the field, so the next call
        /// builds a fresh form.
        /// </summary>
        internal DockablePredefinedAttributesListForm GetOrCreateForm()
        {
            if (dockablePredefinedAttributesListForm == null && comboBox != null)
            {
                if (IsLicensed)
                {
                    dockablePredefinedAttributesListForm = new DockablePredefinedAttributesListForm(this);
                    dockablePredefinedAttributesListForm.FormClosed += (sender, args) =>
                    {
                        dockablePredefinedAttributesListForm = null;
                    };
                }
            }

            return dockablePredefinedAttributesListForm;
        }

        public FeatureLayer Layer { get; private set; }
        public MapViewerManager Main
        {
            get { return this.main; }
        }

        /// <summary>
        /// Set while the lists are cleared and refilled. Without it, the SelectedIndexChanged
        /// events raised during the rebuild would write a transient selection back to the layer.
        /// </summary>
        private bool ignoreSelectionChanges = false;
        /// <summary>
        /// Null whenever no dockable form is open, so every use below checks it first.
        /// </summary>
        private PredefinedAttributesListForm predefinedAttributesListForm
        {
            get { return dockablePredefinedAttributesListForm?.UserControl; }
        }

        public PredefinedAttributesComboBoxCommand(MapViewerManager _main, bool arrangeable, ToolStripComboBox _comboBox) :
        base(_main, ResLibViewerStrings.Predefined_Attributes_ComboBox, null, arrangeable, true, "PredefinedAttributes")
        {
            this.Category = ResLibViewerStrings.Feature_Editing;
            this.comboBox = _comboBox;
            // The combo box passed in may be null; in that case no handlers are attached until
            // AddGuiElements creates one.
            this.initializeCombobox();

            this.main.EditedFeatureLayerChangedEvent += main_EditedFeatureLayerChangedEvent;

            // Each slot gets an identifier ending in its index 0 to 9, a display name numbered 1
            // to 10 and no default keys.
            this.SetPredefinedAttributes = new SpecialKeyControl[10];
            for (int i = 0; i < this.SetPredefinedAttributes.Length; i++)
                this.SetPredefinedAttributes[i] = new SpecialKeyControl(this.main.SpecialKeyControls,
                    ResLibViewerStrings.Set_Predefined_Attributes_ + " " + (i + 1).ToString(), ResLibViewerStrings.Feature_Editing,
                    ResLibViewerImages.keyboard_command, "QUARONEX.LibViewer.SpecialKeyControls.SetPredefinedAttributes" + i.ToString(), Keys.None, Keys.None, ExtensionRequirement);

            this.UpdateStatus();
        }

        private void initializeCombobox()
        {
            if (comboBox != null)
            {
                comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
                comboBox.DropDownClosed += comboBox_DropDownClosed;
                comboBox.DropDown += comboBox_DropDown;
            }
        }

        public override void AddGuiElements(object parent)
        {
            ToolStrip parentToolStrip = (ToolStrip)parent;

            // The configured width is scaled by DPI and rounded up; for example, 150 at a scaling
            // of 1.25 gives 187.5, which becomes 188.
            this.comboBox = new ToolStripComboBox(this.Text)
            {
                AutoSize = false, FlatStyle = FlatStyle.Flat, DropDownStyle = ComboBoxStyle.DropDownList,
                Width = (int)Math.Ceiling(this.main.FeatureEditingSettings.PredefinedAttributesComboboxWidth * LibGo.Drawing.Vector.Symbology.DpiScaling)
            };
            this.initializeCombobox();
            parentToolStrip.Items.Add(this.comboBox);

            // Fills the new combo box at once for whatever layer is being edited now.
            this.main_EditedFeatureLayerChangedEvent(this.main);
        }

        public override void RemoveGuiElements()
        {
            if (this.comboBox != null)
            {
                this.comboBox.SelectedIndexChanged -= comboBox_SelectedIndexChanged;
                this.comboBox.DropDownClosed -= comboBox_DropDownClosed;
                this.comboBox.DropDown -= comboBox_DropDown;
                this.comboBox = null;
            }
        }

        private void comboBox_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Focus goes back to the map only if the closed combo box still holds it.
            if (this.comboBox.Focused)
            {
                this.main.ReturnFocusToMap();
            }
        }

        private void main_EditedFeatureLayerChangedEvent(MapViewerManager manager)
        {
            if (this.comboBox != null)
            {
                // The layer is taken only while a combo box exists; otherwise Layer keeps its
                // previous value.
                this.Layer = manager.EditedFeatureLayer;

                this.ignoreSelectionChanges = true;
                try
                {
                    this.comboBox.Items.Clear();
                    if (this.predefinedAttributesListForm != null)
                        this.predefinedAttributesListForm.ListBox.Items.Clear();

                    if (this.Layer != null)
                    {
                        // The empty entry sits at index 0 in both lists, so indexes match between
                        // the combo box, the dockable list and the shortcut slots.
                        this.comboBox.Items.Add(ResLibViewerStrings._Empty_);
                        if (this.predefinedAttributesListForm != null)
                            this.predefinedAttributesListForm.ListBox.Items.Add(ResLibViewerStrings._Empty_);

                        IEnumerable<string> keys = this.Layer.PredefinedAttributes.Keys;
                        if (this.Layer.Main.FeatureEditingSettings.AutoSortPredefinedAttributes)
                        {
                            // Without auto-sort, the keys keep the order the layer's dictionary
                            // yields.
                            keys = keys.OrderBy(x => x, Comparer<string>.Create((x, y) => StringLogicalComparer.Compare(x, y)));
                        }

                        foreach (string predefinedAttributes in keys)
                        {
                            this.comboBox.Items.Add(predefinedAttributes);
                            if (this.predefinedAttributesListForm != null)
                                this.predefinedAttributesListForm.ListBox.Items.Add(predefinedAttributes);
                        }
                    }
                }
                finally
                {
                    this.ignoreSelectionChanges = false;
                }

                // Restored after the flag is cleared so that the selection actually reaches the
                // controls; a layer with no stored choice falls back to the empty entry.
                if (this.Layer != null)
                {
                    if (!String.IsNullOrEmpty(this.Layer.SelectedPredefinedAttributes))
                    {
                        this.SetSelectedPredefinedAttributes(this.Layer.SelectedPredefinedAttributes);
                    }
                    else
                    {
                        this.SetSelectedPredefinedAttributes(ResLibViewerStrings._Empty_);
                    }
                }
            }
        }

        public override void OnGlobalKeyDown(KeyEventArgs e)
        {
            if (this.comboBox != null)
            {
                Keys keys = CurrentKeyState.GetPressedKeyCode(e);

                for (int i = 0; i < this.SetPredefinedAttributes.Length; i++)
                {
                    if (CurrentKeyState.WasPressed(this.SetPredefinedAttributes[i], keys))
                    {
                        // Slots past the item count are consumed but change nothing. For example,
                        // with three attribute sets there are four items, so slots 5 to 10 only
                        // mark the key handled.
                        if (i < this.comboBox.Items.Count)
                            this.comboBox.SelectedIndex = i;

                        e.Handled = true;
                        break;
                    }
                }
            }
        }

        public sealed override void UpdateStatus()
        {
            base.UpdateStatus();
            if (this.comboBox != null)
            {
                // Copies the status computed by the base class onto the combo box.
                this.comboBox.Available = this.IsAvailable;
                this.comboBox.Visible = this.IsVisible;
                this.comboBox.Enabled = this.IsEnabled;
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // The command is disabled while no feature layer is being edited.
            enabled &= this.Layer != null;
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetSelectedPredefinedAttributes((String)this.comboBox.SelectedItem);
        }

        public object[] GetComboBoxItems()
        {
            if (this.comboBox != null)
                return this.comboBox.Items.Cast<object>().ToArray();
            else
                return Array.Empty<object>();
        }

        public string GetSelectedPredefinedAttributes()
		{
            // Returns null when there is no combo box or nothing is selected.
            return comboBox?.SelectedItem as string;
        }

        /// <summary>
        /// Updates the combo box, then the dockable list, then the layer, each only when its value
        /// differs. Setting SelectedItem raises SelectedIndexChanged, which calls back in with the
        /// same value. On that inner call the combo box already matches, so the checks stop the
        /// loop and the layer is written only once.
        /// </summary>
        public void SetSelectedPredefinedAttributes(string predefinedAttributes)
        {
            if (this.ignoreSelectionChanges)
            {
                return;
            }

            if (this.comboBox.SelectedItem as string != predefinedAttributes)
                this.comboBox.SelectedItem = predefinedAttributes;

            if (this.predefinedAttributesListForm != null && this.predefinedAttributesListForm.ListBox.SelectedItem as string != predefinedAttributes)
                this.predefinedAttributesListForm.ListBox.SelectedItem = predefinedAttributes;

            if (this.Layer != null && this.Layer.SelectedPredefinedAttributes != predefinedAttributes)
            {
                this.Layer.SetSelectedPredefinedAttributes(predefinedAttributes);
                // Other map commands are refreshed only when the layer's stored choice actually
                // changes.
                this.main.UpdateMapCommands();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are detached only if RemoveMapCommand reports success and a combo
                // box exists. The dockable form is closed in either case.
                if (this.main.RemoveMapCommand(this))
                {
                    if (comboBox != null)
                    {
                        this.comboBox.SelectedIndexChanged -= comboBox_SelectedIndexChanged;
                        this.comboBox.DropDownClosed -= comboBox_DropDownClosed;

                        this.main.EditedFeatureLayerChangedEvent -= main_EditedFeatureLayerChangedEvent;
                    }
                }

                dockablePredefinedAttributesListForm?.Close();
            }
        }
    }
}
