/*
 * Collects a database connection string, either typed or picked from the shared ConnectionStore,
 * and passes it to MapViewerManager to load feature layers, which are then added to the map. The
 * text box works in two modes: editable free text, or read-only text backed by a stored entry held
 * in connectionStringEntry. The Open, Reset and Save buttons switch between these modes. Connect
 * uses the stored entry's string when one is held, and otherwise the typed text. The last typed
 * string is kept in a static field so that each new form starts with it.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using System.ComponentModel;
using Resource = QUARONEX.LibViewer.ResLibViewerImages;

namespace QUARONEX.LibViewer.Forms
{
    public class ConnectToDBWithStringForm : Form
    {
        private readonly MapViewerManager main;
        /// <summary>
        /// Null means free-text mode. Non-null means the text box is read-only and only displays a
        /// label, and Connect asks this entry for the real string.
        /// </summary>
        private ConnectionStringEntry connectionStringEntry = null;
        private System.ComponentModel.IContainer components;
        private Button button_ok;
        private TextBox textBox_string;
        private Label label1;
        private Button btnShowHelp;
        private Button button_cancel;
        private Button button_Open;
        private ToolTip toolTip1;
        private Button buttonReset;
        private Button buttonSaveConnection;
        /// <summary>
        /// Static, so it is shared by every instance of the form in the process. The constructor
        /// shows it, and Connect overwrites it with typed text only.
        /// </summary>
        private static string lastConnection = "POSTGRESQL:Host=addr; Port=5432; Username=x; Password=y; Database=test;";

        public ConnectToDBWithStringForm(MapViewerManager main)
        {
            this.InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            this.textBox_string.Text = lastConnection;

            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            this.Connect();
        }

        private void textBox_string_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.Connect();
            }
        }
        private void Connect()
        {
            try
            {
                string connectionString = this.textBox_string.Text;
                // In stored-entry mode the text box may hold a saved name rather than a connection
                // string, so the entry supplies the string. Only typed strings are remembered in
                // lastConnection.
                if (connectionStringEntry != null)
                {
                    connectionString = connectionStringEntry.GetConnectionString();
                }
                else
                {
                    lastConnection = connectionString;
                }
                bool canceled;
                // Starts from the manager's current data-layer reference and is passed by ref, so
                // the call may change it. AlwaysAsk is the mode passed for sub-datasets.
                ISpatRef? newSpatialReference = main.DataLayerSpatialReference;
                BaseLayer? loader = main.LoadFeatureLayers(connectionString,
                    MapViewerManager.LoadSubDatasetsMode.AlwaysAsk,
                    null, null, null, ref newSpatialReference, out canceled);
                // A cancelled load returns quietly and leaves the form open.
                if (canceled) return;
                if (loader != null)
                {
                    main.AddLayers(new LibViewer.Layer.BaseLayer[] { loader });
                }
                else
                {
                    // A null loader with no cancel shows an error and keeps the form open so the
                    // input can be corrected. The caption is the text box text, which in stored
                    // mode is the displayed name.
                    MessageBoxEx.Show(ResLibViewerStrings.Database_does_not_contain_GDAL_readable_layers, this.textBox_string.Text,
                        MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception is logged and the form stays open.
                GlobalLog.LogError(ex);
            }
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            var dlg = new LibGo.WinForms.Forms.SelectConnectionStringForm(ConnectionStore.Instance);
            if (dlg.ShowDialogEx() == DialogResult.OK)
            {
                if (dlg.ConnectionString.HasValue)
                {
                    // Switches to stored-entry mode. Item1 is shown read-only, and Item2 is kept
                    // for Connect. Save is disabled because the entry is already in the store.
                    this.textBox_string.ReadOnly = true;
                    this.textBox_string.Text = dlg.ConnectionString.Value.Item1;
                    this.connectionStringEntry = dlg.ConnectionString.Value.Item2;
                    this.button_Open.Visible = false;
                    this.buttonReset.Visible = true;
                    this.buttonSaveConnection.Enabled = false;
                }
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            this.textBox_string.ReadOnly = false;
            // Returns to free-text mode. Dropping the entry makes Connect read the text box again.
            // lastConnection is left unchanged.
            this.textBox_string.Text = string.Empty;
            this.connectionStringEntry = null;
            this.button_Open.Visible = true;
            this.buttonReset.Visible = false;
            this.buttonSaveConnection.Enabled = true;
        }

        private void buttonSaveConnection_Click(object sender, EventArgs e)
        {
            // Only null or empty text is rejected here; whitespace-only text passes.
            if (string.IsNullOrEmpty(this.textBox_string.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            var name = QUARONEX.LibGo.WinForms.Controls.ManageCredentialsControl.GetName(ConnectionStore.Instance);
            // A blank or whitespace name saves nothing and leaves the mode unchanged.
            if (!string.IsNullOrWhiteSpace(name))
            {
                ConnectionStringEntry entry;
                // A held entry is stored again under the new name. Otherwise the typed text is
                // wrapped as a GenericConnectionString.
                if (connectionStringEntry != null)
                {
                    entry = connectionStringEntry;
                }
                else
                {
                    entry = new QUARONEX.LibGo.Helpers.GenericConnectionString() { ConnectionString = this.textBox_string.Text };
                }
                ConnectionStore.Instance.AddEntry(name, entry);
                ConnectionStore.Instance.SaveToUserFolder(name);
                this.textBox_string.ReadOnly = true;
                // From here the box shows the name, not the string, which is why Connect relies on
                // connectionStringEntry.
                this.textBox_string.Text = name;
                this.connectionStringEntry = entry;
                this.button_Open.Visible = false;
                this.buttonReset.Visible = true;
                this.buttonSaveConnection.Enabled = false;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so it is released together with the form.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectToDBWithStringForm));
            this.button_ok = new Button();
            this.textBox_string = new TextBox();
            this.label1 = new Label();
            this.btnShowHelp = new Button();
            this.button_cancel = new Button();
            this.button_Open = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.buttonReset = new Button();
            this.buttonSaveConnection = new Button();
            this.SuspendLayout();
            // 
            // button_ok
            // 
            resources.ApplyResources(this.button_ok, "button_ok");
            this.button_ok.Name = "button_ok";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new EventHandler(this.button_ok_Click);
            // 
            // textBox_string
            // 
            resources.ApplyResources(this.textBox_string, "textBox_string");
            this.textBox_string.Name = "textBox_string";
            this.textBox_string.KeyPress += new KeyPressEventHandler(this.textBox_string_KeyPress);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            this.button_cancel.DialogResult = DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // button_Open
            // 
            resources.ApplyResources(this.button_Open, "button_Open");
            this.button_Open.Image = global::QUARONEX.LibViewer.ResLibViewerImages.ConnectionStore;
            this.button_Open.Name = "button_Open";
            this.toolTip1.SetToolTip(this.button_Open, resources.GetString("button_Open.ToolTip"));
            this.button_Open.UseVisualStyleBackColor = true;
            this.button_Open.Click += new EventHandler(this.button_Open_Click);
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Image = global::QUARONEX.LibViewer.ResLibViewerImages.delete;
            this.buttonReset.Name = "buttonReset";
            this.toolTip1.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new EventHandler(this.buttonReset_Click);
            // 
            // buttonSaveConnection
            // 
            resources.ApplyResources(this.buttonSaveConnection, "buttonSaveConnection");
            this.buttonSaveConnection.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Save;
            this.buttonSaveConnection.Name = "buttonSaveConnection";
            this.toolTip1.SetToolTip(this.buttonSaveConnection, resources.GetString("buttonSaveConnection.ToolTip"));
            this.buttonSaveConnection.UseVisualStyleBackColor = true;
            this.buttonSaveConnection.Click += new EventHandler(this.buttonSaveConnection_Click);
            // 
            // ConnectToDBWithStringForm
            // 
            this.AcceptButton = this.button_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.buttonSaveConnection);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.textBox_string);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectToDBWithStringForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
