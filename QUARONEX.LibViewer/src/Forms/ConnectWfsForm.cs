/*
 * Lets the user enter a WFS service address, fetch its layer names, narrow the shown names with a
 * star-separated filter, check some of them, and load those as feature layers into the map viewer
 * manager passed to the constructor. The layers list is the state the handlers share. Get Layers
 * refills it, and fillLayers rebuilds the list box from it whenever the list or the filter text
 * changes. Load builds its connection string from the URL box at click time, not from the server
 * that was last listed. Saved URLs are written to and read from the manager's WfsUrls collection.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;
using System.ComponentModel;
using Resource = QUARONEX.LibViewer.ResLibViewerImages;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Dialog that lists the layers of a WFS service, filters and checks them, and loads the
    /// checked ones, optionally limited to an extent.
    /// </summary>
    public class ConnectWfsForm : Form
    {
        /// <summary>
        /// Supplies the spatial reference, the saved URL list and the settings, and receives the
        /// loaded layers.
        /// </summary>
        private readonly MapViewerManager main;
        private System.ComponentModel.IContainer components;
        private TextBox textBox_url;
        private Button button_GetLayers;
        private CheckedListBoxEx checkedListBox_layers;
        private Button button_Load;
        private Label label1;
        private Label label2;
        private Button btnShowHelp;
        private Button button_cancel;
        private Button button_inv;
        private Button button_none;
        private Button button_all;
        private Button button_Open;
        private Button button_Save;
        private ExtentControl extentControl1;
        private TextBox textBoxFilter;
        private Label label11;

        /// <summary>
        /// Full sorted name list from the last Get Layers. The list box shows only the filtered
        /// subset.
        /// </summary>
        private readonly List<string> layers = new();

        /// <summary>
        /// InitializeComponent has to run first, because it creates every control field the later
        /// lines use.
        /// </summary>
        public ConnectWfsForm(MapViewerManager main)
        {
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            // main is assigned before this call, so the extent control gets the live manager
            // rather than null.
            this.extentControl1.Initialize(this.main, null, null, null);

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private void button_GetLayers_Click(object sender, EventArgs e)
        {
            // Only null or empty text is rejected here. Whitespace-only text passes and is sent to
            // the loader with the prefix.
            if (string.IsNullOrEmpty(this.textBox_url.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The "WFS:" prefix routes the URL to the WFS source.
                string url = "WFS:" + this.textBox_url.Text;
                // Cleared first, so a failed request leaves an empty list rather than the previous
                // server's layers.
                layers.Clear();

                var fis = FeatureTableLoader.GetFeatureTableInfoSource(url);

                // The names are sorted with the default string comparer, which is
                // culture-sensitive rather than ordinal.
                layers.AddRange(fis.GetTableNames().OrderBy(n => n));
            }
            catch (Exception ex)
            {
                // The error is only logged, so the user sees no message, just an empty list.
                this.Cursor = Cursors.Default;
                GlobalLog.LogError(ex);
            }
            finally
            {
                // Runs on success and failure alike, so the list box always matches the list.
                this.fillLayers();
                this.Cursor = Cursors.Default;
            }
        }

        private void textBoxFilter_TextChanged(object sender, EventArgs e)
        {
            this.fillLayers();
        }

        private void fillLayers()
        {
            // The filter is split at '*'. A layer is shown if its name contains any piece
            // (case-sensitive). For example, "road*river" shows "roads_a" and "rivers". Empty text
            // or "*" alone shows all.
            var filter = this.textBoxFilter.Text.Split(['*'], StringSplitOptions.RemoveEmptyEntries);
            // Each call binds a new list, so the list box always shows a fresh copy of the current
            // filtered subset. For example, with the names "a_road" and "b_rail", the filter
            // "rail" gives a one-item list ["b_rail"].
            this.checkedListBox_layers.DataSource = this.layers.Where(l => filter.Length == 0 || filter.Any(f => l.Contains(f))).ToList();
        }

        private void button_Load_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.textBox_url.Text))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                // The URL is read again here, so text edited after Get Layers changes the server
                // used for loading.
                string connectionString = "WFS:" + this.textBox_url.Text;

                // Null means no spatial limit.
                DEnvelope? env = null;

                // When no extent is given, env stays null and every layer loads unrestricted.
                var ext = extentControl1.GetExtent();
                if (ext.HasValue)
                {
                    // The extent is read in the map's spatial reference.
                    env = new DEnvelope(ext.Value, this.main.SpatialReference);
                }

                List<FeatureLayer> loaders = [ ];
                try
                {
                    // The final argument is true only when more than one layer is checked.
                    using (ProcessInfo.Create(out ProcessInfo process, ResLibGoDataStrings.Loading_Data___, this.checkedListBox_layers.CheckedItems.Count > 1))
                    {
                        foreach (object item in this.checkedListBox_layers.CheckedItems)
                        {
                            // Cancellation is checked only between layers. A layer already started
                            // loads to the end, because its loader gets a non-cancelling process.
                            // Cancelling throws OperationCanceledException, which is caught below
                            // without a message.
                            process.ThrowIfCancellationRequested();
                            // Items are the name strings from the data source, so ToString gives
                            // the layer name. Every layer shares the same env.
                            loaders.Add(FeatureLayer.CreateFromLoader(process.WithNoCancellation(),
                                FeatureTableLoader.CreateLoader(connectionString, item.ToString()!, env: env), this.main));
                        }
                    }
                }
                finally
                {
                    // Adds whatever loaded before a cancel or failure, so partial results still
                    // appear.
                    this.main.AddLayers(loaders.ToArray());
                }
                // A cancel or error skips this, leaving the dialog open.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    // The dialog closes without setting DialogResult, unlike the cancel button.
                    this.Close();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other failures are only logged. Layers already added in the finally block stay
                // in the map.
                GlobalLog.LogError(ex);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // The result is set before Close, so a caller using ShowDialog sees Cancel.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void button_all_Click(object sender, EventArgs e)
        {
            // Items holds only the currently filtered names, so hidden layers keep their check
            // state.
            for (int i = 0; i < this.checkedListBox_layers.Items.Count; i++)
            {
                this.checkedListBox_layers.SetItemChecked(i, true);
            }
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.checkedListBox_layers.Items.Count; i++)
            {
                this.checkedListBox_layers.SetItemChecked(i, false);
            }
        }

        private void button_inv_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.checkedListBox_layers.Items.Count; i++)
            {
                // Each shown item is flipped on its own. With three shown items, checked as [on,
                // off, off], the result is [off, on, on].
                this.checkedListBox_layers.SetItemChecked(i, !this.checkedListBox_layers.GetItemChecked(i));
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(this.textBox_url.Text))
                {
                    // Whitespace-only URLs are not stored.
                    this.main.WfsUrls.Add(this.textBox_url.Text);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }


        private void button_Open_Click(object sender, EventArgs e)
        {
            // The picker is filled from the manager's saved URL collection, the same one the save
            // button adds to.
            var d = new SelectStringFromListForm(ResLibViewerStrings.URL, this.main.WfsUrls);
            if (d.ShowDialogEx() == DialogResult.OK)
            {
                // An empty selection keeps the current URL.
                if (!string.IsNullOrEmpty(d.SelectedObject))
                {
                    this.textBox_url.Text = d.SelectedObject;
                }
            }
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not when running from a
            // finalizer.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectWfsForm));
            this.textBox_url = new TextBox();
            this.button_GetLayers = new Button();
            this.checkedListBox_layers = new QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx();
            this.button_Load = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.btnShowHelp = new Button();
            this.button_cancel = new Button();
            this.button_inv = new Button();
            this.button_none = new Button();
            this.button_all = new Button();
            this.button_Open = new Button();
            this.button_Save = new Button();
            this.extentControl1 = new ExtentControl();
            this.textBoxFilter = new TextBox();
            this.label11 = new Label();
            this.SuspendLayout();
            // 
            // textBox_url
            // 
            resources.ApplyResources(this.textBox_url, "textBox_url");
            this.textBox_url.Name = "textBox_url";
            // 
            // button_GetLayers
            // 
            resources.ApplyResources(this.button_GetLayers, "button_GetLayers");
            this.button_GetLayers.Name = "button_GetLayers";
            this.button_GetLayers.UseVisualStyleBackColor = true;
            this.button_GetLayers.Click += new EventHandler(this.button_GetLayers_Click);
            // 
            // checkedListBox_layers
            // 
            resources.ApplyResources(this.checkedListBox_layers, "checkedListBox_layers");
            this.checkedListBox_layers.CheckOnClick = true;
            this.checkedListBox_layers.FormattingEnabled = true;
            this.checkedListBox_layers.Name = "checkedListBox_layers";
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new EventHandler(this.button_Load_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnShowHelp.Image = Resource.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // button_inv
            // 
            resources.ApplyResources(this.button_inv, "button_inv");
            this.button_inv.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Toggle_Checked;
            this.button_inv.Name = "button_inv";
            this.button_inv.UseVisualStyleBackColor = true;
            this.button_inv.Click += new EventHandler(this.button_inv_Click);
            // 
            // button_none
            // 
            resources.ApplyResources(this.button_none, "button_none");
            this.button_none.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Uncheck_All;
            this.button_none.Name = "button_none";
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new EventHandler(this.button_none_Click);
            // 
            // button_all
            // 
            resources.ApplyResources(this.button_all, "button_all");
            this.button_all.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Check_All;
            this.button_all.Name = "button_all";
            this.button_all.UseVisualStyleBackColor = true;
            this.button_all.Click += new EventHandler(this.button_all_Click);
            // 
            // button_Open
            // 
            resources.ApplyResources(this.button_Open, "button_Open");
            this.button_Open.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Folder;
            this.button_Open.Name = "button_Open";
            this.button_Open.UseVisualStyleBackColor = true;
            this.button_Open.Click += new EventHandler(this.button_Open_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Save;
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new EventHandler(this.button_Save_Click);
            // 
            // extentControl1
            // 
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.BorderStyle = BorderStyle.FixedSingle;
            this.extentControl1.Name = "extentControl1";
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.TextChanged += new EventHandler(this.textBoxFilter_TextChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // ConnectWfsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBoxFilter);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.extentControl1);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.button_inv);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.button_all);
            this.Controls.Add(this.checkedListBox_layers);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button_Load);
            this.Controls.Add(this.button_GetLayers);
            this.Controls.Add(this.textBox_url);
            this.MinimizeBox = false;
            this.Name = "ConnectWfsForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
