/*
 * Pressing Enter in the search box runs the whole search inside textBox_KeyPress: unless regex
 * mode is on, online geocoding services are queried first and each non-empty result becomes a new
 * map layer. Then every row of each configured search layer is matched against patterns built from
 * the text. Hits are gathered per layer in one LayerCollection, which then feeds either the
 * identify form or the layers' feature selection, followed by a zoom to all hits. The toolbar
 * items can be removed and rebuilt at any time, and the typed text survives this through
 * currentSearchText.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Toolbar search box. Enter searches online geocoding services and the configured search
    /// layers, then selects the hits or shows them in the identify form and zooms to them.
    /// </summary>
    public class SearchFeaturesCommand : BaseCommand
    {
        protected ToolStripLabel label;
        protected ToolStripTextBox textBox;
        /// <summary>
        /// Written only by RemoveGuiElements and read only by AddGuiElements, so it is stale while
        /// a text box exists and null before the first removal.
        /// </summary>
        protected string currentSearchText;
        protected ToolStripButton buttonSettings;
        private readonly FormLocationAndSize resultsFormLocationAndSize = new FormLocationAndSize();

        /// <summary>
        /// The three controls may be null, for example when the command is later placed on a
        /// toolbar through AddGuiElements. initializeEvents then attaches nothing for the missing
        /// ones.
        /// </summary>
        public SearchFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripLabel _label, ToolStripTextBox _textBox, ToolStripButton _buttonSettings) :
            base(_main, ResLibViewerStrings.Feature_Search, null, arrangeable, true, "FeatureSearch")
        {
            this.label = _label;
            this.textBox = _textBox;
            this.buttonSettings = _buttonSettings;

            this.Category = null;

            this.initializeEvents();
            this.UpdateStatus();
        }
        /// <summary>
        /// Attaches handlers to whichever controls the fields hold at the time of the call.
        /// AddGuiElements calls it again after creating new controls, so RemoveGuiElements and
        /// Dispose must detach from the same instances.
        /// </summary>
        private void initializeEvents()
        {
            if (this.textBox != null)
            {
                this.textBox.KeyPress += textBox_KeyPress;
            }
            if (this.buttonSettings != null)
            {
                this.buttonSettings.Click += ButtonSettings_Click;
            }
        }

        private void ButtonSettings_Click(object sender, EventArgs e)
        {
            // The search layer list is copied at each search, so changes made in this dialog take
            // effect on the next Enter.
            SettingsForm form = new SettingsForm(this.main, SettingsForm.TabPage.SearchLayers);
            form.ShowDialogEx();
        }

        public override void AddGuiElements(object parent)
        {
            ToolStrip toolStrip = (ToolStrip)parent;
            this.label = new ToolStripLabel(ResLibViewerStrings.Search);
            toolStrip.Items.Add(this.label);
            // The width is 100 logical pixels scaled for DPI, for example 150 pixels at a scaling
            // of 1.5.
            this.textBox = new ToolStripTextBox(this.Text)
            {
                AutoSize = false, BorderStyle = BorderStyle.FixedSingle, Width = (int)Math.Ceiling(100f * Symbology.DpiScaling),
                Text = currentSearchText
            };
            this.buttonSettings = new ToolStripButton(ResLibViewerStrings.Search_Settings, ResLibViewerImages.settings)
            {
                ToolTipText = ResLibViewerStrings.Search_Settings,
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Margin = new Padding(1, 1, 1, 2)
            };

            // Handlers are attached after the new items replace the fields, so they bind to the
            // new instances.
            this.initializeEvents();

            toolStrip.Items.Add(this.textBox);
            toolStrip.Items.Add(this.buttonSettings);
        }

        public override void RemoveGuiElements()
        {
            // The label has no handlers, so only its reference is dropped.
            if (this.label != null)
            {
                this.label = null;
            }
            if (this.textBox != null)
            {
                this.textBox.KeyPress -= textBox_KeyPress;
                // Keeps the typed text so that AddGuiElements can restore it when the toolbar is
                // rebuilt.
                this.currentSearchText = this.textBox.Text;
                this.textBox = null;
            }
            if (this.buttonSettings != null)
            {
                this.buttonSettings.Click -= ButtonSettings_Click;
                this.buttonSettings = null;
            }
        }

        public sealed override void UpdateStatus()
        {
            base.UpdateStatus();
            if (this.textBox != null)
            {
                // Availability follows IsVisible here, not IsAvailable.
                this.textBox.Available = this.IsVisible;
                this.textBox.Enabled = this.IsEnabled;
            }
            if (this.label != null)
            {
                this.label.Available = this.IsVisible;
                this.label.Enabled = this.IsEnabled;
            }
            if (this.buttonSettings != null)
            {
                this.buttonSettings.Available = this.IsVisible;
                this.buttonSettings.Enabled = this.IsEnabled;
            }
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter starts a search. Every other key reaches the text box unchanged.
            if (e.KeyChar == '\r')
            {
                string searchText = this.textBox.Text;
                // Empty text does nothing and shows no message. Whitespace-only text still runs a
                // search.
                if (string.IsNullOrEmpty(searchText))
                    return;

                // Paired with ResumeDrawing in the finally block below.
                this.main.SuspendDrawing();
                try
                {
                    // Each key is a layer and each value is a List<FeatureRow> of its hits. The
                    // result handling further down casts the values back to that type.
                    LayerCollection layers = new LayerCollection();

                    List<GeocodingService> onlineServices = this.main.GeocodingSettings.UsedServices;
                    // A copy, so the loop over search layers works on the list as it stood when
                    // Enter was pressed.
                    List<FeatureLayer> searchLayers = new List<FeatureLayer>(this.main.SearchLayers);

                    // When results go to the identify form, the current selection is left as it
                    // is.
                    if (!this.main.OtherSettings.OpenIdentifyFromFeatureSearch)
                    {
                        this.main.ClearFeatureSelection();
                    }

                    List<Exception> exceptions = new List<Exception>();

                    // pi.Pbc may be null, in which case no progress indicator is shown. The
                    // marquee style is used because the number of steps is not known in advance.
                    using (var processInformation = ProcessInfo.Create(out ProcessInfo pi, ResLibViewerStrings.Feature_Search))
                    {
                        using (pi.Pbc?.Create(ResLibViewerStrings.Searching___, ProgressStyle.Marquee))
                        { 
                            // Online geocoding is skipped in regex mode, because the text is a
                            // pattern and not an address.
                            if (!this.main.SearchSettings.Regex && onlineServices.Count > 0)
                            { 
								// Passed by ref to every query, so if a service replaces it, the
								// next service or query receives the replaced value.
								ISpatRef spatRef = this.main.DataLayerSpatialReference;
                                List<FeatureLayer> onlineLayers = new List<FeatureLayer>();

                                foreach (GeocodingService service in onlineServices)
                                {
                                    // Each non-blank part separated by '|' is a separate query and
                                    // becomes its own layer, named for example "ServiceName:
                                    // Berlin".
                                    foreach (var splittedSearchText in searchText.Split('|').Where(s => !string.IsNullOrWhiteSpace(s)))
                                    {
                                        try
                                        {
                                            string layerName = service.ServiceName + ": " + splittedSearchText;
                                            // A null table means nothing is added for this query,
                                            // and it is not treated as an error.
                                            FeatureTable onlineServiceTable = service.PerformSearch(layerName, splittedSearchText, ref spatRef);
                                            if (onlineServiceTable != null)
                                            {
                                                if (onlineServiceTable.Rows.Count > 0)
                                                {
                                                    onlineLayers.Add(FeatureLayer.CreateFromTable(onlineServiceTable, this.main, layerName));
                                                }
                                                else
                                                {
                                                    // An empty result table is disposed here because no
                                                    // layer takes ownership of it.
                                                    onlineServiceTable.Dispose();
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Failures of one service or query are collected so
                                            // the remaining ones still run. They are logged after
                                            // the search finishes.
                                            exceptions.Add(ex);
                                        }
                                    }
                                }
                                if (onlineLayers.Count > 0)
                                {
                                    // The online layers are added to the map first. All rows of
                                    // each one are then recorded as hits, because the service
                                    // already did the matching.
                                    this.main.AddLayers(onlineLayers.ToArray());

                                    foreach (var featureLayer in onlineLayers)
                                    {
                                        layers.Add(featureLayer, new List<FeatureRow>(featureLayer));
                                    }
                                }
                            }

                            Regex[] regexes;
                            if (this.main.SearchSettings.Regex)
                            {
                                // The whole text is one pattern, so '|' keeps its regex meaning of
                                // alternation. The pattern is not anchored and is case-sensitive
                                // unless it says otherwise, and an invalid pattern throws into the
                                // outer catch.
                                regexes = new Regex[] { new Regex(searchText) };
                            }
                            else
                            {
                                // In plain mode each part becomes a case-insensitive wildcard
                                // match that is implicitly surrounded by '*'. For example "ab*c"
                                // becomes ^.*ab.*c.*$. Empty parts are dropped, so "a||b" gives
                                // two patterns.
                                regexes = searchText.Split('|')
                                    .Where(s => !string.IsNullOrEmpty(s))
                                    .Select(p => new Regex(@"(?i)^" + Regex.Escape(@"*" + p + @"*").Replace(@"\*", ".*") + "$"))
                                    .ToArray();
                            }
                            // In plain mode, whitespace-only parts are kept as patterns, unlike
                            // the online queries above. For example " " becomes ^.* .*$ and
                            // matches any row whose joined values contain a space. Text made only
                            // of '|' gives no patterns, so no row matches.
                            foreach (FeatureLayer featureLayer in searchLayers)
                            {
                                DataColumn[] columns = featureLayer.GetSearchColumns();

                                // A layer without search columns is skipped entirely.
                                if (columns != null)
                                {
                                    List<FeatureRow> features = new List<FeatureRow>();

                                    foreach (FeatureRow feature in featureLayer)
                                    {
                                        string featureString = string.Empty;

                                        foreach (DataColumn column in columns)
                                        {
                                            // Each column value is wrapped in '#' characters and
                                            // all of them are concatenated, for example "#Main
                                            // St##12#". A user regex can anchor on '#' to match a
                                            // whole field, while a plain-mode pattern can also
                                            // match across field boundaries.
                                            featureString += "#" + (!feature.IsNull(column) ? featureLayer.GetFeatureValueString(feature, column) : "") + "#";
                                        }

                                        // A row is a hit when any one of the patterns matches its
                                        // joined string.
                                        if (regexes.Any(r => r.IsMatch(featureString)))
                                        {
                                            features.Add(feature);
                                        }
                                    }

                                    // Layers without hits are left out, so layers.Count counts
                                    // only layers that produced results.
                                    if (features.Count > 0)
                                    {
                                        layers.Add(featureLayer, features);
                                    }
                                }
                            }
                        }
                    }

                    if (exceptions.Count > 0)
                    {
                        exceptions.ForEach(ex => GlobalLog.LogError(ex));
                    }

                    // Online layers count as well, so a search that finds results only online
                    // still reaches the selection or identify step.
                    if (layers.Count > 0)
                    {
                        if (this.main.OtherSettings.OpenIdentifyFromFeatureSearch)
                        {
                            DockableIdentifyForm form = this.main.GetOrCreateIdentifyForm();
                            // The form is shown before it is filled, docked in the main dock
                            // panel.
                            form.Show(this.main.DockPanel, this.main.Form);
                            form.UserControl.Fill(layers, null);
                        }
                        else
                        {
                            // In this branch the selection was cleared before the search, so after
                            // this loop only this search's hits are selected.
                            foreach (KeyValuePair<BaseLayer, object> pair in layers.Entries)
                            {
                                ((FeatureLayer)pair.Key).SetFeatureSelection(false, false, ((List<FeatureRow>)pair.Value).ToArray());
                            }
                        }

                        // One zoom covers every hit of every layer, flattened into (layer, row)
                        // pairs.
                        this.main.ZoomTo(from p in layers.Entries
                                        from f in ((List<FeatureRow>)p.Value)
                                        select (FeatureLayer: (FeatureLayer)p.Key, FeatureRow: f), null);
                    }
                    else
                    {
                        // The no-hits message is shown even when some services failed and only the
                        // log records it.
                        MessageBoxEx.Show(ResLibViewerStrings.No_features_found +
                            Environment.NewLine + ResLibViewerStrings.Enable_Geocoding_Services_to_search_online_, ResLibViewerStrings.Search,
                            MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    // An invalid user regex also ends up here, and the error is only logged.
                    GlobalLog.LogError(ex);
                }
                finally
                {
                    // Drawing was suspended before the search and is always resumed, even after a
                    // failure.
                    this.main.ResumeDrawing();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached only when RemoveMapCommand returns true. Otherwise the
                // controls keep their handlers.
                if (this.main.RemoveMapCommand(this))
                {
                    if (this.textBox != null)
                        this.textBox.KeyPress -= textBox_KeyPress;
                    if (this.buttonSettings != null)
                        this.buttonSettings.Click -= ButtonSettings_Click;
                }
            }
        }
    }
}
