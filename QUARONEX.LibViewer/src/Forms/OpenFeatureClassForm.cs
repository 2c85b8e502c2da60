/*
 * Dialog that takes a feature data source, an optional query and an optional extent, and loads the
 * matching feature layers into the map manager. The source is in one of two modes: free text,
 * where txtConnection is editable and holds a path or connection string, or stored entry, where
 * connectionStringEntry is set and the read-only text box shows only the entry's name. The browse,
 * folder, reset, save and open-connection handlers switch modes by setting the text box, the entry
 * field and three buttons together. Loading uses the stored entry when one is set, otherwise the
 * raw text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class OpenFeatureClassForm : Form
{
	private readonly MapViewerManager main;
	/// <summary>
	/// Null in free-text mode; when set, it supplies the connection string at load time and
	/// txtConnection only shows its name.
	/// </summary>
	private ConnectionStringEntry connectionStringEntry;

	public OpenFeatureClassForm(MapViewerManager main)
	{
		InitializeComponent();
		this.FixDpiScalingIssues();

		this.main = main;

		// The extent control works in the map's spatial reference, and button_Load_Click wraps the
		// extent it returns in that same reference.
		this.extentControl1.Initialize(this.main, this.main.SpatialReference, null, null);

		HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
	}

	private void button_Load_Click(object sender, EventArgs e)
	{
		Cursor.Current = Cursors.WaitCursor;
		try
		{
			// No extent means no spatial filter, so extent stays null when passed on.
			Extent? extentEx = this.extentControl1.GetExtent();
			DEnvelope extent = null;
			if(extentEx.HasValue)
			{
				extent = new DEnvelope(extentEx.Value, this.main.SpatialReference);
			}

			// An empty query box yields null rather than an empty string.
			string query = null;
			if(this.textBox_query.Text.Length > 0)
			{
				query = this.textBox_query.Text;
			}

			string connectionString = this.txtConnection.Text;
			if(this.connectionStringEntry != null)
			{
				connectionString = this.connectionStringEntry.GetConnectionString();
			}

			// Passed by ref, so LoadFeatureLayers may replace this value; it is not read again
			// here.
			var defaultSpatialRef = this.main.DataLayerSpatialReference;
			var featureLayers = this.main.LoadFeatureLayers(connectionString,
                MapViewerManager.LoadSubDatasetsMode.AskIfMultiple, null, query,
                extent, ref defaultSpatialRef, out var abort);
			// When the load reports abort, the dialog stays open and nothing is added.
			if (abort)
			{
				return;
			}
			// A null result adds nothing but still closes the dialog.
			if(featureLayers != null)
			{
				// Layers are added only if the tree holds at least one FeatureLayer; otherwise an
				// error is shown and the dialog stays open for another source.
				if(featureLayers.NodeAndRealSubNodes.Any(f => f is FeatureLayer))
				{
					this.main.AddLayers(featureLayers);
				}
				else
				{
					QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Database_does_not_contain_GDAL_readable_layers,
						this.txtConnection.Text,
						MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
			}

			this.Close();
		}
		catch(Exception exc)
		{
			// Errors are logged and the dialog is left open.
			Cursor.Current = Cursors.Default;
			GlobalLog.LogError(exc, this.Text);
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
	}

	private void button_browse_Click(object sender, EventArgs e)
	{
		string toOpenFileName = GuiHelpers.BrowseFile("FeatureClass|" + FeatureTableLoader.GetSupportedFileExtensions().GetOpenFileFilter() + "|" + ResLibViewerStrings.All + "|*.*", 1, this.main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);

		if(toOpenFileName != null)
		{
			this.txtConnection.Text = toOpenFileName;

			// Picking a file leaves stored-entry mode, so the new path rather than the old entry
			// is loaded.
			if (this.connectionStringEntry != null)
			{
				this.txtConnection.ReadOnly = false;
				this.connectionStringEntry = null;
				this.button_Open.Visible = true;
				this.buttonReset.Visible = false;
				this.buttonSaveConnection.Enabled = true;
			}
		}
	}
	private void button_cancel_Click(object sender, EventArgs e)
	{
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}

	private void button_Open_Click(object sender, EventArgs e)
	{
		string toOpenDirectory = GuiHelpers.BrowseDirectory(this.main.OtherSettings.DefaultDataDirectory, GuiHelpers.VectorInputRestoreKey);
		if (!string.IsNullOrEmpty(toOpenDirectory))
		{
			this.txtConnection.Text = toOpenDirectory;

			if (this.connectionStringEntry != null)
			{
				this.txtConnection.ReadOnly = false;
				this.connectionStringEntry = null;
				this.button_Open.Visible = true;
				this.buttonReset.Visible = false;
				this.buttonSaveConnection.Enabled = true;
			}
		}
	}

	private void buttonReset_Click(object sender, EventArgs e)
	{
		this.txtConnection.ReadOnly = false;
		this.txtConnection.Text = string.Empty;
		this.connectionStringEntry = null;
		this.button_Open.Visible = true;
		this.buttonReset.Visible = false;
		this.buttonSaveConnection.Enabled = true;
	}

	private void buttonSaveConnection_Click(object sender, EventArgs e)
	{
		if (string.IsNullOrEmpty(this.txtConnection.Text))
		{
			MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			return;
		}

		// Nothing is saved unless the user gives a non-blank name.
		var fileName = ManageCredentialsControl.GetName(ConnectionStore.Instance);
		if (!string.IsNullOrWhiteSpace(fileName))
		{
			ConnectionStringEntry connectionEntry;
			// A stored entry is saved again under the new name; typed text is wrapped in a
			// GenericConnectionString.
			if (this.connectionStringEntry != null)
			{
				connectionEntry = this.connectionStringEntry;
			}
			else
			{
				connectionEntry = new GenericConnectionString() { ConnectionString = this.txtConnection.Text };
			}
			ConnectionStore.Instance.AddEntry(fileName, connectionEntry);
			ConnectionStore.Instance.SaveToUserFolder(fileName);

			//update UI
			this.txtConnection.ReadOnly = true;
			this.txtConnection.Text = fileName;
			this.connectionStringEntry = connectionEntry;
			this.button_Open.Visible = false;
			this.buttonReset.Visible = true;
			this.buttonSaveConnection.Enabled = false;
		}
	}

	private void buttonOpenConnection_Click(object sender, EventArgs e)
	{
		var form = new SelectConnectionStringForm(ConnectionStore.Instance);

		if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
		{
			// If no connection is returned, the current mode is kept.
			if (form.ConnectionString != null)
			{
				this.txtConnection.ReadOnly = true;
				this.txtConnection.Text = form.ConnectionString.Value.connName;
				this.connectionStringEntry = form.ConnectionString.Value.connString;
				this.button_Open.Visible = false;
				this.buttonReset.Visible = true;
				this.buttonSaveConnection.Enabled = false;
			}
		}
	}
}
