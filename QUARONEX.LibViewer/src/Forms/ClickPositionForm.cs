using System;
using System.Globalization;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Edits a 3D position in the viewer's spatial reference: typed into the X, Y and Z boxes, or
	/// clicked in the map while "Pick in map" is checked (Z is then the terrain height there, 0
	/// where none is known). Every change is reported through CoordinateChanged; Clear sets no
	/// position.
	/// </summary>
	public partial class ClickPositionForm : Form
	{
		public delegate void CoordinateChangedEventHandler(object sender, DVector3? coordinate);
		public event CoordinateChangedEventHandler? CoordinateChanged;

		private readonly MapViewerManager main;
		private readonly MapControl? mapControl;

		/// <param name="mapControl">The map whose clicks pick the position; null takes the active
		/// map.</param>
		public ClickPositionForm(MapViewerManager main, IMapControl? mapControl, DVector3? coordinate)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;
			this.mapControl = (mapControl ?? main.GetActiveMapControl()) as MapControl;
			checkBox_pick.Enabled = this.mapControl != null;
			if (this.mapControl != null)
				this.mapControl.MouseClick += mapControl_MouseClick;
			setCoordinate(coordinate, false);
		}

		public DVector3? Coordinate { get; private set; }

		public ISpatRef SpatialReference => main.SpatialReference;

		private void setCoordinate(DVector3? coordinate, bool raise)
		{
			Coordinate = coordinate;
			textBox_x.Text = coordinate?.X.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
			textBox_y.Text = coordinate?.Y.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
			textBox_z.Text = coordinate?.Z.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
			if (raise)
				CoordinateChanged?.Invoke(this, coordinate);
		}

		private void mapControl_MouseClick(object? sender, MouseEventArgs e)
		{
			if (!checkBox_pick.Checked || e.Button != MouseButtons.Left)
				return;
			DVector2 position = mapControl!.MapInfo.PixelToMap(e.X, e.Y);
			double z = main.TryGetPointHeight(position, out var height) ? height : 0;
			setCoordinate(new DVector3(position.X, position.Y, z), true);
		}

		private void textBox_Validated(object? sender, EventArgs e)
		{
			if (double.TryParse(textBox_x.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double x)
				&& double.TryParse(textBox_y.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double y))
			{
				double.TryParse(textBox_z.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double z);
				var coordinate = new DVector3(x, y, z);
				if (coordinate != Coordinate)
					setCoordinate(coordinate, true);
			}
		}

		private void button_clear_Click(object? sender, EventArgs e)
		{
			setCoordinate(null, true);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (mapControl != null)
				mapControl.MouseClick -= mapControl_MouseClick;
			base.OnFormClosed(e);
		}
	}
}
