/*
 * Keeps an ascending list of page zoom percentages, made of fixed presets plus custom entries the
 * user types and confirms with Enter, and shows it in a toolbar combo box. The box comes either
 * from the constructor or from AddGuiElements; initializeCombobox fills it and hooks four
 * handlers, and RemoveGuiElements unhooks them and drops the reference. Choosing an item or
 * pressing Enter ends in SelectedIndexChanged, which rescales MapControl.MapScale on the active
 * map. UpdateCurrentScale writes the current percentage back as text only, and UpdateStatus copies
 * the command's visibility and enabled state onto the box.
 */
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
    /// <summary>
    /// Drop-down of page zoom percentages, presets plus typed values, derived from the map DPI
    /// relative to the display DPI.
    /// </summary>
    public class PageScaleCommand : BaseCommand
    {
        /// <summary>
        /// Null until a caller passes a box or AddGuiElements creates one, and null again after
        /// RemoveGuiElements.
        /// </summary>
        protected ToolStripComboBox comboBox;

        /// <summary>
        /// Stays ascending because Sort runs after the presets are added and after each custom
        /// insert; custom entries carry IsCustomScale true.
        /// </summary>
        private readonly List<PageScale> pageScales = new List<PageScale>();
        
        /// <summary>
        /// A null combo box is accepted here; initializeCombobox then does nothing, and the items
        /// and handlers are set up later by AddGuiElements.
        /// </summary>
        public PageScaleCommand(MapViewerManager _main, bool arrangeable, ToolStripComboBox _comboBox) : base(_main, ResLibViewerStrings.MapScale, null, arrangeable, false)
        {
            this.comboBox = _comboBox;

            Text = ResLibViewerStrings.MapScale;
            Category = null;
            // Presets run from 12 to 4000 percent; typed values are added beside them rather than
            // replacing them.
            this.pageScales.Add(new PageScale(12, false));
            this.pageScales.Add(new PageScale(25, false));
            this.pageScales.Add(new PageScale(50, false));
            this.pageScales.Add(new PageScale(100, false));
            this.pageScales.Add(new PageScale(150, false));
            this.pageScales.Add(new PageScale(200, false));
            this.pageScales.Add(new PageScale(300, false));
            this.pageScales.Add(new PageScale(500, false));
            this.pageScales.Add(new PageScale(1000, false));
            this.pageScales.Add(new PageScale(2000, false));
            this.pageScales.Add(new PageScale(4000, false));
            this.pageScales.Sort();
            this.initializeCombobox();
            this.UpdateStatus();
        }

        private void initializeCombobox()
        {
            if (this.comboBox != null)
            {
                this.comboBox.Items.Clear();
                this.comboBox.Items.AddRange(this.pageScales.ToArray());
                // Twenty visible rows fit all eleven presets plus nine custom entries before the
                // list scrolls.
                this.comboBox.MaxDropDownItems = 20;
                // Handlers are added on each call, so initializing the same box twice without
                // RemoveGuiElements in between would run each handler twice.
                this.comboBox.SelectedIndexChanged += this.toolStripComboBox_scale_SelectedIndexChanged;
                this.comboBox.DropDownClosed += this.comboBox_DropDownClosed;
                this.comboBox.KeyPress += this.toolStripComboBox_scale_KeyPress;
                this.comboBox.DropDown += this.comboBox_DropDown;
            }
        }

        public override void AddGuiElements(object parent)
        {
            // Width follows display scaling, e.g. 100 × 1.5 = 150 pixels at 150 % scaling.
            this.comboBox = new ToolStripComboBox(this.Text)
            {
                AutoSize = false,
                FlatStyle = FlatStyle.Popup,
                Width = (int)Math.Ceiling(100f * Symbology.DpiScaling)
            };

            // initializeCombobox clears and refills the items, so these two lines have no lasting
            // effect.
            this.comboBox.Items.AddRange(pageScales.ToArray());
            this.comboBox.MaxDropDownItems = 20;

            this.initializeCombobox();

            ((ToolStrip)parent).Items.Add(this.comboBox);
        }

        /// <summary>
        /// After this, UpdateStatus and UpdateCurrentScale skip the box, because both check it for
        /// null.
        /// </summary>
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

        /// <summary>
        /// Focus goes back to the map only if the box still holds it when the list closes.
        /// </summary>
        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (this.comboBox.Focused)
            {
                this.main.ReturnFocusToMap();
            }
        }

        /// <summary>
        /// Removes only the typed entries and keeps the presets in their order, then refills the
        /// box from the list.
        /// </summary>
        public void RemoveCustomScales()
        {
            // The index steps back after RemoveAt so the element shifted into slot i is checked
            // too.
            for (int i = 0; i < this.pageScales.Count;i++)
                if (this.pageScales[i].IsCustomScale)
                {
                    this.pageScales.RemoveAt(i);
                    i--;
                }
            this.comboBox.Items.Clear();
            this.comboBox.Items.AddRange(this.pageScales.ToArray());
        }

        private void toolStripComboBox_scale_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Only Enter commits the typed text; other keys are left to normal editing.
                if (e.KeyChar == '\r')
                {
                    // Unparsable text throws and is logged by the catch, leaving list and map
                    // unchanged.
                    int scale = PageScale.Parse(this.comboBox.Text);

                    // An existing entry is reused, so typing a preset value such as 200 selects
                    // that preset and adds no duplicate.
                    bool addScale = true;
                    PageScale pageScale = null;
                    foreach (PageScale s in this.pageScales)
                        if (s.Scale == scale)
                        {
                            pageScale = s;
                            addScale = false;
                            break;
                        }

                    if (addScale)
                    {
                        // Flagged as custom so RemoveCustomScales can drop it later.
                        pageScale = new PageScale(scale, true);
                        this.pageScales.Add(pageScale);
                        this.pageScales.Sort();
                    }

                    // The items are rebuilt from the list so the new entry appears at its sorted
                    // position.
                    this.comboBox.Items.Clear();
                    this.comboBox.Items.AddRange(this.pageScales.ToArray());
                    // Setting the item fires SelectedIndexChanged, which rescales the map to the
                    // new zoom.
                    this.comboBox.SelectedItem = pageScale;

                    // Returning focus sends later key presses to the map rather than to the box.
                    if (this.comboBox.Focused)
                        this.main.ReturnFocusToMap();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a bad value or missing map does not
                // escape the event handler.
                GlobalLog.LogError(ex);
            }
        }

        private void toolStripComboBox_scale_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The scale changes only when the active control is a MapControl; otherwise the
                // selection has no effect on any map.
                MapControl mapControl = this.main.GetActiveMapControl() as MapControl;

                if (mapControl != null)
                {
                    var item = this.comboBox.SelectedItem as PageScale;

                    // Current zoom percent is map DPI / display DPI × 100, e.g. 192 / 96 × 100 =
                    // 200.
                    if (item != null && item.Scale != Math.Round(mapControl.MapInfo.DPI / Symbology.DisplayDpi * 100.0f, 0))
                    {
                        // Scales the map scale by current zoom over target zoom; e.g. scale 10000
                        // at 200 % switched to 100 % gives 10000 × 192 / 100 / 96 × 100 = 20000.
                        mapControl.MapScale = mapControl.MapScale * mapControl.MapInfo.DPI / item.Scale / Symbology.DisplayDpi * 100.0;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Shows the zoom the map actually has, e.g. 96 / 96 × 100 = 100, even when that value is
        /// not in the list.
        /// </summary>
        public void UpdateCurrentScale()
        {
            MapControl mapControl = this.main.GetActiveMapControl() as MapControl;

            if (mapControl != null && this.comboBox != null)
            {
                // Text is set without a selection, so no event fires and the map keeps its scale.
                this.comboBox.Text = PageScale.ScaleToString((int)Math.Round(mapControl.MapInfo.DPI / Symbology.DisplayDpi * 100.0f, 0));
            }
        }

        /// <summary>
        /// Updates the visibility and available status of the command.
        /// </summary>
        public sealed override void UpdateStatus()
        {
            // Runs the base update first, then puts IsVisible into Available, which takes the item
            // out of the strip layout, and IsEnabled into Enabled.
            base.UpdateStatus();
            if (this.comboBox != null)
            {
                this.comboBox.Available = this.IsVisible;
                this.comboBox.Enabled = this.IsEnabled;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only unhooks if the manager still held this command; DropDown is not unhooked here.
            if (disposing && main.RemoveMapCommand(this))
            {
                this.comboBox.SelectedIndexChanged -= this.toolStripComboBox_scale_SelectedIndexChanged;
                this.comboBox.DropDownClosed -= this.comboBox_DropDownClosed;
                this.comboBox.KeyPress -= this.toolStripComboBox_scale_KeyPress;
            }
        }
    }
}
