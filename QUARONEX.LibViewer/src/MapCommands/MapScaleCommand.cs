/*
 * Keeps a toolbar combo box in step with the active map's scale. The box lists eleven preset
 * scales plus any custom ones the user typed, sets the map scale when an entry is selected, and
 * shows the map's rounded scale when UpdateCurrentScale is called. Pressing Enter parses the typed
 * text, reuses an entry with the same value or adds a custom one, and selects it; that selection
 * drives the handler that changes the map. The list is re-sorted after every insertion. Handlers
 * are attached whenever a combo box is initialised and detached when the GUI is removed.
 */
using QUARONEX.LibViewer.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class MapScaleCommand : BaseCommand
    {
        protected ToolStripComboBox comboBox;

        /// <summary>
        /// Presets are created with IsCustomScale false; entries typed by the user are flagged true
        /// so RemoveCustomMapScales can drop them.
        /// </summary>
        private readonly List<MapScale> mapScales = new List<MapScale>();

        public MapScaleCommand(MapViewerManager _main, bool arrangeable, ToolStripComboBox _comboBox) : base(_main, ResLibViewerStrings.MapScale, null, arrangeable, false)
        {
            this.comboBox = _comboBox;

            Text = ResLibViewerStrings.MapScale;
            Category = null;
            this.mapScales.Add(new MapScale(1000, false));
            this.mapScales.Add(new MapScale(5000, false));
            this.mapScales.Add(new MapScale(10000, false));
            this.mapScales.Add(new MapScale(25000, false));
            this.mapScales.Add(new MapScale(50000, false));
            this.mapScales.Add(new MapScale(100000, false));
            this.mapScales.Add(new MapScale(250000, false));
            this.mapScales.Add(new MapScale(500000, false));
            this.mapScales.Add(new MapScale(1000000, false));
            this.mapScales.Add(new MapScale(3000000, false));
            this.mapScales.Add(new MapScale(10000000, false));
            // Sorts with MapScale's own ordering; the combo box shows entries in this list order.
            this.mapScales.Sort();
            this.initializeCombobox();
            // UpdateStatus is sealed, so calling it from the constructor cannot reach a subclass
            // override.
            this.UpdateStatus();
        }

        private void initializeCombobox()
        {
            if (this.comboBox != null)
            {
                this.comboBox.Items.Clear();
                this.comboBox.Items.AddRange(this.mapScales.ToArray());
                this.comboBox.MaxDropDownItems = 20;
                this.comboBox.SelectedIndexChanged += this.toolStripComboBox_scale_SelectedIndexChanged;
                this.comboBox.DropDownClosed += this.comboBox_DropDownClosed;
                this.comboBox.KeyPress += this.toolStripComboBox_scale_KeyPress;
                this.comboBox.DropDown += this.comboBox_DropDown;
            }
        }

        public override void AddGuiElements(object parent)
        {
            // A new combo box replaces the one given to the constructor, then initializeCombobox
            // fills it and attaches the handlers.
            this.comboBox = new ToolStripComboBox(Text)
            {
                AutoSize = false,
                FlatStyle = FlatStyle.Popup,
                Width = (int)Math.Ceiling(100f * Symbology.DpiScaling)
            };


            this.initializeCombobox();

            ((ToolStrip)parent).Items.Add(this.comboBox);
        }

        public override void RemoveGuiElements()
        {
            if (this.comboBox != null)
            {
                this.comboBox.SelectedIndexChanged -= this.toolStripComboBox_scale_SelectedIndexChanged;
                this.comboBox.DropDownClosed -= this.comboBox_DropDownClosed;
                this.comboBox.KeyPress -= this.toolStripComboBox_scale_KeyPress;
                this.comboBox.DropDown -= this.comboBox_DropDown;
                this.comboBox = null;
            }
        }

        private void comboBox_DropDown(object sender, EventArgs e)
        {
            GuiHelpers.AdjustComboBoxDropDownWidth(sender);
        }

        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Focus goes back to the map only when the box still holds it, so closing the list
            // after clicking elsewhere does not steal focus.
            if (this.comboBox.Focused)
            {
                this.main.ReturnFocusToMap();
            }
        }

        public void RemoveCustomMapScales()
        {
            for (int i = 0; i < this.mapScales.Count;i++)
                if (this.mapScales[i].IsCustomScale)
                {
                    this.mapScales.RemoveAt(i);
                    // Steps back after a removal so the entry that shifted into index i is checked
                    // too; two adjacent custom entries at 3 and 4 are then both removed.
                    i--;
                }
            this.comboBox.Items.Clear();
            this.comboBox.Items.AddRange(this.mapScales.ToArray());
        }

        private void toolStripComboBox_scale_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == '\r')
                {
                    // A parse failure throws into the catch below, leaving the list and the map
                    // unchanged.
                    int scale = MapScale.Parse(this.comboBox.Text);

                    bool addScale = true;
                    MapScale mapScale = null;
                    // Matching by Scale value means typing 25000 reuses the preset instead of
                    // adding a duplicate custom entry.
                    foreach (MapScale s in this.mapScales)
                        if (s.Scale == scale)
                        {
                            mapScale = s;
                            addScale = false;
                            break;
                        }

                    if (addScale)
                    {
                        mapScale = new MapScale(scale, true);
                        this.mapScales.Add(mapScale);
                        this.mapScales.Sort();
                    }

                    // Rebuilding the items puts a new entry in its sorted position.
                    this.comboBox.Items.Clear();
                    this.comboBox.Items.AddRange(this.mapScales.ToArray());
                    // After Clear the selected index is -1, so this assignment changes it and
                    // raises SelectedIndexChanged, which applies the scale to the map.
                    this.comboBox.SelectedItem = mapScale;

                    if (this.comboBox.Focused)
                        this.main.ReturnFocusToMap();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void toolStripComboBox_scale_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Only MapControl instances are handled; any other active map control leaves the
                // scale untouched.
                MapControl mapControl = this.main.GetActiveMapControl() as MapControl;

                if (mapControl != null)
                {
                    var item = this.comboBox.SelectedItem as MapScale;

                    // The comparison uses the rounded current scale, so a map at 24999.6 with
                    // 25000 selected is not reset.
                    if (item != null && item.Scale != Math.Round(mapControl.MapScale, 0))
                    {
                        mapControl.MapScale = item.Scale;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        public void UpdateCurrentScale()
        {
            MapControl mapControl = this.main.GetActiveMapControl() as MapControl;

            if (mapControl != null && this.comboBox != null)
            {
                // Writes only the text, rounded to a whole number, and never changes the map.
                this.comboBox.Text = MapScale.ScaleToString((int)Math.Round(mapControl.MapScale, 0));
            }
        }

        public sealed override void UpdateStatus()
        {
            base.UpdateStatus();
            if (this.comboBox != null)
            {
                this.comboBox.Available = this.IsVisible;
                this.comboBox.Enabled = this.IsEnabled;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only when main reports that it actually removed this command.
            if (disposing && main.RemoveMapCommand(this))
            {
                this.comboBox.SelectedIndexChanged -= this.toolStripComboBox_scale_SelectedIndexChanged;
                this.comboBox.DropDownClosed -= this.comboBox_DropDownClosed;
                this.comboBox.KeyPress -= this.toolStripComboBox_scale_KeyPress;
            }
        }
    }
}
