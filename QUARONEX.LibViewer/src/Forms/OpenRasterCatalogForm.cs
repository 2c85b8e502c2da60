/*
 * Scans a folder for raster files that match semicolon-separated patterns, optionally limited to
 * an extent, and adds them to the map viewer as one raster catalog layer. The constructor fills
 * the extent control, the default filter and the pixel-type list. The Load handler checks the
 * input, collects the files and asks for confirmation. It then takes band count, pixel type and
 * no-data value from the first raster, either combined over all files or taken from the user's
 * entries. Each load creates one catalog cache, which every raster item uses and the new layer is
 * given a share of.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
	public class OpenRasterCatalogForm : Form
	{
		/// <summary>
		/// Supplies the spatial reference, lock, settings and map controls, and receives the new
		/// layer.
		/// </summary>
		private readonly MapViewerManager main;

		private IContainer components = null;

		private Button button_Load;

		private Label label2;

		private TextBox textBox_filter;

		private Button button_browse;

		private Label label1;

		private TextBox textBox_folder;

		private Button btnShowHelp;

		private Button button_cancel;

		private Controls.ExtentControl extentControl1;

		private ComboBox comboBox_PixelType;

		private Label label3;

		private TextBox textBox_NoDataValue;

		private Label label6;

		private CheckBox checkBox_Automatic;

		public OpenRasterCatalogForm(MapViewerManager main)
		{
			InitializeComponent();
			this.FixDpiScalingIssues();
			this.main = main;
			// The extent is entered in the map's spatial reference, which is reused when the
			// extent is wrapped as a search envelope.
			extentControl1.Initialize(this.main, this.main.SpatialReference, null, null);
			textBox_filter.Text = "*.img;*.tif;*.tiff;*.dt2;*.dt1;*.dt0;*.ecw;*.sid;*.jp2";

			// Only pixel types in DataRaster.SupportedPixelTypes are listed; SelectedValue returns
			// the bound Value, which other handlers cast to RasterPixelType.
			LocVal<RasterPixelType>[] pixelTypesLoc = LocalizedEnums.Default.GetEnumLocalization<RasterPixelType>().
				GetSomeLocVals(QUARONEX.LibGo.Data.Raster.DataRaster.SupportedPixelTypes);
			comboBox_PixelType.DisplayMember = "Name";
			comboBox_PixelType.ValueMember = "Value";
			comboBox_PixelType.DataSource = pixelTypesLoc;

			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		private void button_Load_Click(object sender, EventArgs e)
		{
			// Empty input only shows a warning and leaves the form open.
			if ((string.IsNullOrEmpty(textBox_folder.Text)) || (string.IsNullOrEmpty(textBox_filter.Text)))
			{
				QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Warning);
			}
			else
			{
				Cursor.Current = Cursors.WaitCursor;
				// Paired with ExitLock in the finally block, so every return and exception below
				// releases the lock.
				main.EnterLock();
				try
				{
					string rootName = textBox_folder.Text;
					// Example: "C:\data\tiles\" is trimmed to "C:\data\tiles" and becomes "tiles".
					// Without the trim the last backslash is the final character, giving an empty
					// name. A path with no backslash is kept whole because -1 + 1 is 0.
					if (rootName.EndsWith('\\'))
					{
						rootName = rootName.Substring(0, rootName.Length - 1);
					}
					rootName = rootName.Substring(rootName.LastIndexOf('\\') + 1);

					// A null extent leaves searchEnvelope null, so no spatial filter is applied.
					Extent? extent = extentControl1.GetExtent();
					DEnvelope? searchEnvelope = null;
					if (extent != null)
					{
						searchEnvelope = new DEnvelope(extent.Value, main.SpatialReference);
					}

					// The layer receives OfferShare() before this usage is disposed at the end of
					// the block.
					using (var catalogCacheUsage = new QUARONEX.LibGo.Helpers.SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache()))
					{
						string[] rasters = getRasters(textBox_folder.Text, textBox_filter.Text, searchEnvelope);
						if (rasters.Length == 0)
						{
							QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Information);
							// Returning here still runs the finally block but skips Close, so the
							// form stays open.
							return;
						}
						if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings.Load_raster_catalog_with__0__files_, rasters.Length), Text,
							QUARONEX.LibGo.Helpers.MessageBoxExButtons.YesNo, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Question) == QUARONEX.LibGo.Helpers.MessageBoxExResult.No)
						{
							return;
						}

						// Every item is built on the same cache, so its no-data and resampling
						// settings below apply to all files.
						List<VirtualRasterItem> dataVrasters = rasters.Select((string p) => new VirtualRasterItem(catalogCacheUsage.Resource, p.GetDtedName(), p, null, null, -1, -1)).ToList();
						List<RasterInformation> rinfos = dataVrasters.Select((VirtualRasterItem p) => p.RasterInfo).ToList();

						UniqueValueColors? uvColor = null;

						// rinfos cannot be empty here, because an empty result returned above.
						RasterInformation rinfo1 = rinfos[0];
						// Unique-value colors are read from band 0 only when the first raster has
						// exactly one band.
						if (rinfo1.BandCount == 1)
						{
							using (var rasterUsage = dataVrasters[0].GetRasterUsage())
							{
								uvColor = rasterUsage.Resource.GetUniqueValueColors(0);
							}
						}

						// The first raster's band count is applied to the whole catalog; other
						// files' band counts are not compared.
						int bandCount = rinfo1.BandCount;

						RasterPixelType pixelType = rinfo1.PixelType;
						double noDataValue = rinfo1.DoubleNoDataValue;
						bool uniqueNoDataValue = rinfo1.HasNoDataVal;

						if (!checkBox_Automatic.Checked)
						{
							// A missing selection or text such as "abc" becomes a generic
							// exception that the outer catch logs, leaving the form open.
							try
							{
								pixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
								noDataValue = double.Parse(textBox_NoDataValue.Text);
							}
							catch
							{
								throw new Exception(ResLibViewerStrings.Check_your_input_);
							}

							double minPossible, maxPossible;
							// A no-data value outside the range the chosen type can hold is
							// rejected.
							RasterHelpers.GetPossibleMinMax(pixelType, null, out minPossible, out maxPossible);
							if (noDataValue < minPossible || noDataValue > maxPossible)
							{
								throw new Exception(ResLibViewerStrings.Invalid_NoData_Value_);
							}
						}
						else
						{
							// Folds every file's pixel type into one, and clears uniqueNoDataValue
							// as soon as any file's no-data value differs from the first file's.
							foreach (RasterInformation rinfo in rinfos)
							{
								pixelType = RasterHelpers.GetCombinedPixelType(pixelType, rinfo.PixelType);
								if (noDataValue != rinfo.DoubleNoDataValue)
								{
									uniqueNoDataValue = false;
								}
							}

							// Example: files with no-data values 0 and -9999, or a first file
							// without one, force PT_DOUBLE and that type's default no-data value.
							if (!uniqueNoDataValue)
							{
								pixelType = RasterPixelType.PT_DOUBLE;
								noDataValue = RasterHelpers.GetDefaultNoDataValue(pixelType);
							}
						}

						// Set on the shared cache before the layer is created from it.
						catalogCacheUsage.Resource.CatalogNoDataValue = noDataValue;
						catalogCacheUsage.Resource.OnTheFlyResampleType = ResamplingTypes.Bilinear;
						SimpleRasterCatalogLayer rasterCatalog = SimpleRasterCatalogLayer.CreateRasterCatalogLayer(
							catalogCacheUsage.OfferShare(), dataVrasters.Select(r => new QUARONEX.LibViewer.Helpers.SimpleRasterCatalogItem(r)).ToList(),
							bandCount, pixelType, main, rootName);

						if (uvColor != null)
						{
							rasterCatalog.RendererType = QUARONEX.LibGo.Drawing.Raster.Helpers.RendererType.UniqueValue;
							rasterCatalog.UniqueValueColors = uvColor;
						}

						main.AddLayers(rasterCatalog);

						// Expands the new layer in each MapControl the manager holds.
						foreach (var control in main.MapControls.OfType<QUARONEX.LibViewer.MapControl>())
						{
							control.SetExpanded(rasterCatalog, true);
						}
					}

					// Reached only on success; exceptions skip it.
					Close();
				}
				catch (Exception exp)
				{
					// Errors are only written to the log, with no message shown to the user.
					Cursor.Current = Cursors.Default;
					QUARONEX.LibGo.Helpers.GlobalLog.LogError(exp);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
					main.ExitLock();
				}
			}
		}

		private static string[] getRasters(string folder, string searchPatterns, DEnvelope? searchEnvelope)
		{
			return RasterCatalogHelpers.GetRasters(folder, searchPatterns, searchEnvelope, true);
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			// A null result means the user cancelled, so the current folder text is kept.
			string rootName = GuiHelpers.BrowseDirectory(main.OtherSettings.DefaultDataDirectory,
				GuiHelpers.RasterInputRestoreKey,false, null);
			if (rootName == null)
			{
				return;
			}
			textBox_folder.Text = rootName;
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			// Only this path sets DialogResult; a successful load closes without setting it.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void checkBox_Automatic_CheckedChanged(object sender, EventArgs e)
		{
			setFormatGui();
		}

		private void setFormatGui()
		{
			comboBox_PixelType.Enabled = !checkBox_Automatic.Checked;
			textBox_NoDataValue.Enabled = !checkBox_Automatic.Checked;
		}

		private void comboBox_PixelType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Replaces any typed value with the type's default. "R" formatting lets double.Parse
			// in the Load handler read back the same value.
			RasterPixelType pixelType = (RasterPixelType)comboBox_PixelType.SelectedValue;
			textBox_NoDataValue.Text = pixelType.GetDefaultNoDataValue().ToString("R");
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OpenRasterCatalogForm));
			button_Load = new Button();
			label2 = new Label();
			textBox_filter = new TextBox();
			button_browse = new Button();
			label1 = new Label();
			textBox_folder = new TextBox();
			btnShowHelp = new Button();
			button_cancel = new Button();
			extentControl1 = new Controls.ExtentControl();
			comboBox_PixelType = new ComboBox();
			label3 = new Label();
			textBox_NoDataValue = new TextBox();
			label6 = new Label();
			checkBox_Automatic = new CheckBox();
			SuspendLayout();
			// 
			// button_Load
			// 
			resources.ApplyResources(button_Load, "button_Load");
			button_Load.Name = "button_Load";
			button_Load.UseVisualStyleBackColor = true;
			button_Load.Click += button_Load_Click;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// textBox_filter
			// 
			resources.ApplyResources(textBox_filter, "textBox_filter");
			textBox_filter.Name = "textBox_filter";
			// 
			// button_browse
			// 
			resources.ApplyResources(button_browse, "button_browse");
			button_browse.Name = "button_browse";
			button_browse.UseVisualStyleBackColor = true;
			button_browse.Click += button_browse_Click;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// textBox_folder
			// 
			resources.ApplyResources(textBox_folder, "textBox_folder");
			textBox_folder.Name = "textBox_folder";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(btnShowHelp, "btnShowHelp");
			btnShowHelp.Cursor = Cursors.Hand;
			btnShowHelp.FlatAppearance.BorderSize = 0;
			btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
			btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
			btnShowHelp.Image = ResLibViewerImages.help_unselected;
			btnShowHelp.Name = "btnShowHelp";
			btnShowHelp.TabStop = false;
			btnShowHelp.UseVisualStyleBackColor = false;
			//          
			//button_cancel
			//
			resources.ApplyResources(button_cancel, "button_cancel");
			button_cancel.Name = "button_cancel";
			button_cancel.UseVisualStyleBackColor = true;
			button_cancel.Click += button_cancel_Click;
			// 
			// comboBox_PixelType
			// 
			comboBox_PixelType.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(comboBox_PixelType, "comboBox_PixelType");
			comboBox_PixelType.FormattingEnabled = true;
			comboBox_PixelType.Name = "comboBox_PixelType";
			comboBox_PixelType.SelectedIndexChanged += comboBox_PixelType_SelectedIndexChanged;
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// textBox_NoDataValue
			// 
			resources.ApplyResources(textBox_NoDataValue, "textBox_NoDataValue");
			textBox_NoDataValue.Name = "textBox_NoDataValue";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// checkBox_Automatic
			// 
			resources.ApplyResources(checkBox_Automatic, "checkBox_Automatic");
			checkBox_Automatic.Checked = true;
			checkBox_Automatic.CheckState = CheckState.Checked;
			checkBox_Automatic.Name = "checkBox_Automatic";
			checkBox_Automatic.UseVisualStyleBackColor = true;
			checkBox_Automatic.CheckedChanged += checkBox_Automatic_CheckedChanged;
			// 
			// extentControl1
			// 
			extentControl1.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(extentControl1, "extentControl1");
			extentControl1.Name = "extentControl1";
			//
			//OpenRasterCatalogForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(extentControl1);
			Controls.Add(checkBox_Automatic);
			Controls.Add(textBox_NoDataValue);
			Controls.Add(label6);
			Controls.Add(comboBox_PixelType);
			Controls.Add(label3);
			Controls.Add(button_cancel);
			Controls.Add(btnShowHelp);
			Controls.Add(button_browse);
			Controls.Add(label1);
			Controls.Add(textBox_folder);
			Controls.Add(label2);
			Controls.Add(textBox_filter);
			Controls.Add(button_Load);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OpenRasterCatalogForm";
			ShowIcon = false;
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

	}
}
