using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Asks whether pyramids are built for a large raster, and with which resampling: Yes or No
	/// close the form with that result. Indexed (classified) rasters start with nearest
	/// resampling, others with averaging, unless earlier options are handed in. "Apply to all" is
	/// offered only when several rasters are asked about.
	/// </summary>
	public partial class AskCreatePyramidForm : Form
	{
		private readonly string compression;

		public AskCreatePyramidForm(string name, RasterInformation rasterInfo, bool isIndexed, PyramidOptions defaultOptions, bool showApplyToAll)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			label_question.Text = rasterInfo != null
				? string.Format(label_question.Text, name, rasterInfo.Width, rasterInfo.Height)
				: name;
			comboBox_resampling.DataSource = Enum.GetValues(typeof(PyramidResampleType));
			comboBox_resampling.SelectedItem = defaultOptions?.ResampleType ?? (isIndexed ? PyramidResampleType.NEAREST : PyramidResampleType.AVERAGE);
			compression = defaultOptions?.Compression ?? PyramidOptions.NoCompression;
			checkBox_applyToAll.Visible = showApplyToAll;
		}

		public PyramidOptions PyramidOptions => new PyramidOptions((PyramidResampleType)comboBox_resampling.SelectedItem, compression);

		public bool ApplyToAll => checkBox_applyToAll.Visible && checkBox_applyToAll.Checked;
	}
}
