/*
 * Lets the user enter a WMTS service URL and optional credentials, downloads the service's
 * capabilities XML, and lists the layers found under its Contents element in a checked list box. A
 * fetch clears and refills layersInfos through GetCapabilities and getLayers, and fillLayers then
 * binds a copy of it, filtered by the filter box. Loading turns each checked entry into a
 * WmtsConfig, serialises it to XML, builds a RasterLayer from that XML and adds it to the shared
 * MapViewerManager. The manager also holds the saved URL history that the Save and Open buttons
 * write and read.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Form to open a Web Map Tile Service (WMTS) layer.
	/// See http://wiki.opengeospatial.org/display/CON/OGC+Abstract+Web+Map+Tile+Service.
	/// </summary>
	public class ConnectWmtsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="main"></param>
		public ConnectWmtsForm(MapViewerManager main)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			// The manager is used later to add layers, to read the close-on-success setting and to
			// hold the URL history.
			this.main = main;

			this.FixDpiScalingIssues();
			// Runs after InitializeComponent because btnShowHelp only exists once the designer
			// code has created it.
			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}


		#region Controls event handlers

		private void button_GetLayers_Click(object sender, System.EventArgs e)
		{
			// Only an empty URL is caught here; a blank or malformed URL throws inside the try
			// when the Uri is built, and that exception is logged.
			if (String.IsNullOrEmpty(this.textBox_url.Text))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			var errorLogger = new ImportErrorLogger();
			var importSettings = new ExportImportSettings(null);
			// Starts empty so that the logger receives an empty string when the request fails
			// before any XML arrives.
			string capabilitiesXml = "";
			try
			{
				// Cleared before the request, so a failed fetch leaves an empty list rather than
				// layers from an earlier URL.
				layersInfos.Clear();
                XmlDocument xml = GetCapabilities();
                capabilitiesXml = xml.InnerXml;

                XmlNode rootNode = xml.DocumentElement;
                // With no Contents element the node passed is null and getLayers returns at once,
                // which leaves the list empty.
                this.getLayers(importSettings, XmlHelper.GetFirstNode(rootNode ,"Contents"), errorLogger);
			}
			catch (System.Exception exc)
			{
				errorLogger.LogException(exc, capabilitiesXml);

				// get the contents of the response
				// that gave the error.
				var webExc = exc as WebException;
				// A WebException raised for an HTTP error status can carry the server's reply
				// body, which is read here and logged as well.
				if (webExc != null && webExc.Response != null)
				{
					// Reading the error body is best effort, and a failure here is ignored so that
					// it does not replace the exception already logged.
					try
					{
						using (var stream = webExc.Response.GetResponseStream())
						{
							if (stream != null)
							{
								using (StreamReader responseReader = new StreamReader(stream))
								{
									errorLogger.LogError(responseReader.ReadToEnd());
								}
							}
						}
					}
					catch
					{
					}
				}
			}
			finally
			{
				// These steps run on success and on failure, so the cursor is restored and the
				// list box always reflects the current layersInfos.
				this.Cursor = Cursors.Default;
				errorLogger.GlobalLogErrorIfAny(null);
				this.fillLayers();
			}
		}

		private void textBoxFilter_TextChanged(object sender, EventArgs e)
		{
			this.fillLayers();
		}

		private void fillLayers()
		{
			// The filter is split on '*', and a layer matches when its text contains every piece;
			// "road*osm" and "osm*road" give the same result, and an empty filter gives no pieces,
			// so All is true and every layer is shown.
			var filter = this.textBoxFilter.Text.Split('*', StringSplitOptions.RemoveEmptyEntries);
			// Rebinding the DataSource replaces the items, so check marks set before the filter
			// text changes do not carry over.
			this.checkedListBox_layers.DataSource = this.layersInfos.Where(l => filter.All(f => l.ToString().ContainsNoCase(f))).ToList();
		}

        XmlDocument GetCapabilities()
        {
            WebRequest req = QUARONEX.LibGo.Helpers.WebRequestHelper.CreateWebRequest(new Uri(textBox_url.Text), 15000);
            // Credentials are attached when either field is non-blank, so a user name with an
            // empty password is still sent.
            if (!String.IsNullOrWhiteSpace(textBox_User.Text) || !String.IsNullOrWhiteSpace(textBox_Password.Text))
            {
                req.Credentials = new NetworkCredential(textBox_User.Text, textBox_Password.Text);
            }

            // The whole document is parsed before the stream and response are disposed, so the
            // returned XmlDocument does not depend on them.
            using (var webResponse=req.GetResponse())
            {
                using (var source = webResponse.GetResponseStream())
                {
                    return XmlHelper.LoadFromStream(source);
                }
            }
        }

        private void getLayers(QUARONEX.LibGo.Xml.ExportImportSettings importerSettings, System.Xml.XmlNode parentLayerNode, QUARONEX.LibGo.Xml.ImportErrorLogger errorLogger)
		{
			if (parentLayerNode == null)
				return;

			List<XmlNode> layers = null;

            layers = XmlHelper.GetChildNodes(parentLayerNode, "Layer");
			foreach (XmlNode n in layers)
			{
                // One WmtsLayerInfo is made per Layer node, and any parse problems go to the
                // shared error logger.
                var lInfo = new WmtsLayerInfo(importerSettings ,n, errorLogger);
				this.layersInfos.Add(lInfo);
			}
		}

		/// <summary>
		/// Add the selected WMTS layers to the view.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_Load_Click(object sender, System.EventArgs e)
		{
			try
			{
                String url = this.textBox_url.Text;
                // CheckedItems holds only items currently in the list box, so layers hidden by the
                // filter are never loaded.
                foreach(var item in this.checkedListBox_layers.CheckedItems)
                {
					var wmtsL = item as WmtsLayerInfo;
					if (wmtsL != null)
					{
                        // The config stores the capabilities URL and the layer identifier rather
                        // than a tile URL, and UnsafeSSL is set to false.
                        WmtsConfig wConfig = new WmtsConfig()
                        {
                            GetCapabilitiesUrl = url,
                            Layer = wmtsL.Identifier,
                            UnsafeSSL = false,
                        };
                        if (!String.IsNullOrWhiteSpace(textBox_User.Text) || !String.IsNullOrWhiteSpace(textBox_Password.Text))
                        {
                            // Credentials are stored as one "user:password" string.
                            wConfig.UserPwd = textBox_User.Text + ":" + textBox_Password.Text;
                        }
						// The layer title becomes the display name; when creation returns null,
						// that layer is skipped with no message.
						RasterLayer l = RasterLayer.CreateRasterLayer(wConfig.ToXml(), this.main,wmtsL.Title);
						if (l != null)
						{
							l.LayerInfo = wmtsL.GetInfo();
							l.InterpolationMode = ImageInterpolationMode.Bilinear;
							l.UpdatePropertyVisibility();
							this.main.AddLayers(l);
						}
					}
                }

                // Closing happens only after every checked layer has been processed, and only when
                // the manager's setting asks for it.
                if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                    this.Close();
            }
            catch (System.Exception exce)
            {
                // Layers added before an exception stay in the view.
                GlobalLog.LogError(exce);
            }
        }

		/// <summary>
		/// All layers in checked State
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_all_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
			{
				this.checkedListBox_layers.SetItemChecked(i, true);
			}
		}

		/// <summary>
		/// All layers in unchecked state
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_none_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
			{
				this.checkedListBox_layers.SetItemChecked(i, false);
			}
		}

		/// <summary>
		/// Invert the checked state of all layers
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_inv_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
			{
				// Each item flips on its own, so two checked items out of five become three
				// checked items.
				this.checkedListBox_layers.SetItemChecked(i, !this.checkedListBox_layers.GetItemChecked(i));
			}
		}

		/// <summary>
		/// Show layer information
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonInfo_Click(object sender, System.EventArgs e)
		{
			var l = this.checkedListBox_layers.SelectedItem as WmtsLayerInfo;
			if (l != null)
			{
                // This is the same info text that button_Load_Click stores on each created layer.
                var wForm = new BrowserForm(ResLayerProperties.LayerInfo_DisplayName, l.GetInfo());
                wForm.ShowAtCenterOf(this);
			}
		}

		/// <summary>
		/// Close form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Save URL to history
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_Save_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (!String.IsNullOrWhiteSpace(this.textBox_url.Text))
				{
					// A blank or whitespace-only URL is not stored in the history.
					this.main.WmtsUrls.Add(this.textBox_url.Text);
				}
			}
			catch (System.Exception exce)
			{
				GlobalLog.LogError(exce);
			}
		}

		/// <summary>
		/// Load URL from history
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_Open_Click(object sender, System.EventArgs e)
		{
			var form = new SelectStringFromListForm(ResLibViewerStrings.URL, this.main.WmtsUrls);
			// Cancel or an empty selection leaves the URL unchanged, and choosing a URL does not
			// fetch its layers; Get Layers must still be pressed.
			if (form.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(form.SelectedObject))
				{
				this.textBox_url.Text = form.SelectedObject;
				}
			}

		#endregion


		/// <summary>
		/// Holds the full unfiltered result of the last fetch, while the list box only ever gets
		/// filtered copies of it.
		/// </summary>
		private readonly List<WmtsLayerInfo> layersInfos = new List<WmtsLayerInfo >();
		private MapViewerManager main = null;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are disposed when disposing is true; the base call runs in
			// both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectWmtsForm));
			this.buttonInfo = new System.Windows.Forms.Button();
			this.button_Open = new System.Windows.Forms.Button();
			this.button_Save = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.textBox_Password = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.textBox_User = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.button_inv = new System.Windows.Forms.Button();
			this.button_none = new System.Windows.Forms.Button();
			this.button_all = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.checkedListBox_layers = new QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx();
			this.button_GetLayers = new System.Windows.Forms.Button();
			this.textBox_url = new System.Windows.Forms.TextBox();
			this.button_cancel = new System.Windows.Forms.Button();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.button_Load = new System.Windows.Forms.Button();
			this.textBoxFilter = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonInfo
			// 
			resources.ApplyResources(this.buttonInfo, "buttonInfo");
			this.buttonInfo.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Info;
			this.buttonInfo.Name = "buttonInfo";
			this.buttonInfo.UseVisualStyleBackColor = true;
			this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
			// 
			// button_Open
			// 
			resources.ApplyResources(this.button_Open, "button_Open");
			this.button_Open.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Folder;
			this.button_Open.Name = "button_Open";
			this.button_Open.UseVisualStyleBackColor = true;
			this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
			// 
			// button_Save
			// 
			resources.ApplyResources(this.button_Save, "button_Save");
			this.button_Save.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Save;
			this.button_Save.Name = "button_Save";
			this.button_Save.UseVisualStyleBackColor = true;
			this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// textBox_Password
			// 
			resources.ApplyResources(this.textBox_Password, "textBox_Password");
			this.textBox_Password.Name = "textBox_Password";
			this.textBox_Password.UseSystemPasswordChar = true;
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// textBox_User
			// 
			resources.ApplyResources(this.textBox_User, "textBox_User");
			this.textBox_User.Name = "textBox_User";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// button_inv
			// 
			resources.ApplyResources(this.button_inv, "button_inv");
			this.button_inv.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Toggle_Checked;
			this.button_inv.Name = "button_inv";
			this.button_inv.UseVisualStyleBackColor = true;
			this.button_inv.Click += new System.EventHandler(this.button_inv_Click);
			// 
			// button_none
			// 
			resources.ApplyResources(this.button_none, "button_none");
			this.button_none.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Uncheck_All;
			this.button_none.Name = "button_none";
			this.button_none.UseVisualStyleBackColor = true;
			this.button_none.Click += new System.EventHandler(this.button_none_Click);
			// 
			// button_all
			// 
			resources.ApplyResources(this.button_all, "button_all");
			this.button_all.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Check_All;
			this.button_all.Name = "button_all";
			this.button_all.UseVisualStyleBackColor = true;
			this.button_all.Click += new System.EventHandler(this.button_all_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkedListBox_layers
			// 
			resources.ApplyResources(this.checkedListBox_layers, "checkedListBox_layers");
			this.checkedListBox_layers.CheckOnClick = true;
			this.checkedListBox_layers.FormattingEnabled = true;
			this.checkedListBox_layers.Name = "checkedListBox_layers";
			// 
			// button_GetLayers
			// 
			resources.ApplyResources(this.button_GetLayers, "button_GetLayers");
			this.button_GetLayers.Name = "button_GetLayers";
			this.button_GetLayers.UseVisualStyleBackColor = true;
			this.button_GetLayers.Click += new System.EventHandler(this.button_GetLayers_Click);
			// 
			// textBox_url
			// 
			resources.ApplyResources(this.textBox_url, "textBox_url");
			this.textBox_url.Name = "textBox_url";
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// button_Load
			// 
			resources.ApplyResources(this.button_Load, "button_Load");
			this.button_Load.Name = "button_Load";
			this.button_Load.UseVisualStyleBackColor = true;
			this.button_Load.Click += new System.EventHandler(this.button_Load_Click);
			// 
			// textBoxFilter
			// 
			resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
			this.textBoxFilter.Name = "textBoxFilter";
			this.textBoxFilter.TextChanged += new System.EventHandler(this.textBoxFilter_TextChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// ConnectWmtsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxFilter);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.textBox_url);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_Load);
			this.Controls.Add(this.buttonInfo);
			this.Controls.Add(this.button_Open);
			this.Controls.Add(this.button_Save);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.textBox_Password);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.textBox_User);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.button_inv);
			this.Controls.Add(this.button_none);
			this.Controls.Add(this.button_all);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkedListBox_layers);
			this.Controls.Add(this.button_GetLayers);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.Name = "ConnectWmtsForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button buttonInfo;
		private System.Windows.Forms.Button button_Open;
		private System.Windows.Forms.Button button_Save;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox textBox_Password;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox textBox_User;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Button button_inv;
		private System.Windows.Forms.Button button_none;
		private System.Windows.Forms.Button button_all;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx checkedListBox_layers;
		private System.Windows.Forms.Button button_GetLayers;
		private System.Windows.Forms.TextBox textBox_url;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.Button button_Load;
		private System.Windows.Forms.TextBox textBoxFilter;
		private System.Windows.Forms.Label label11;
	}
}
