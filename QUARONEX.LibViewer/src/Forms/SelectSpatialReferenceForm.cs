using System.Linq;
using System.Windows.Forms;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Asks for a spatial reference: typed as "EPSG:n" or WKT, read from a .prj/.wkt file, or taken
	/// from the map or one of its layers.
	/// </summary>
	public partial class SelectSpatialReferenceForm : Form
	{
		private readonly MapViewerManager main;

		private SelectSpatialReferenceForm(ISpatRef spatRef, MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			if (spatRef != null)
				textBox_definition.Text = spatRef.GetSpatRefWkt();
			// The map's and the loaded layers' reference systems, each once.
			var spatRefs = new List<ISpatRef>();
			if (main?.SpatialReference != null)
				spatRefs.Add(main.SpatialReference);
			if (main != null)
			{
				foreach (BaseLayer layer in main.AllLayers)
				{
					ISpatRef sr = layer.SpatialReference;
					if (sr != null && !spatRefs.Any(s => SpatRefHelpers.IsEqual(s, sr)))
						spatRefs.Add(sr);
				}
			}
			comboBox_known.DisplayMember = nameof(ISpatRef.Name);
			comboBox_known.Items.AddRange(spatRefs.ToArray());
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		/// <summary>The chosen spatial reference; null when the dialog was cancelled.</summary>
		public ISpatRef SpatialReference { get; private set; }

		/// <summary>
		/// Shows the dialog with <paramref name="current"/> filled in; returns null on cancel.
		/// </summary>
		public static ISpatRef SelectSpatialReference(ISpatRef current, MapViewerManager main)
		{
			using var form = new SelectSpatialReferenceForm(current, main);
			return form.ShowDialogEx() == DialogResult.OK ? form.SpatialReference : null;
		}

		private void comboBox_known_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBox_known.SelectedItem is ISpatRef sr)
				textBox_definition.Text = sr.GetSpatRefWkt();
		}

		private void button_browse_Click(object sender, EventArgs e)
		{
			using var dialog = new OpenFileDialog();
			dialog.Filter = "Projection (*.prj;*.wkt)|*.prj;*.wkt|*.*|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				textBox_definition.Text = File.ReadAllText(dialog.FileName).Trim();
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			try
			{
				SpatialReference = SpatRefHelpers.CreateFromFileOrString(textBox_definition.Text);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
				SpatialReference = null;
			}
			// An empty or unreadable definition keeps the dialog open.
			if (SpatialReference == null)
			{
				textBox_definition.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void button_cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
