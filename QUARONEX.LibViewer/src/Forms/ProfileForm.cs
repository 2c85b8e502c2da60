using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Shows the height profile along a line on the map (the profile tool's sketch or a polyline
	/// layer's line). The vertical exaggeration is automatic or fixed; minimum and maximum height
	/// may be set by hand (an empty box follows the profile).
	/// </summary>
	public partial class ProfileForm : Form
	{
		private readonly ProfileTool tool;
		private readonly MapViewerManager main;
		private readonly ShapeElement mapMouseRect;
		private double? minHeight;
		private double? maxHeight;
		private bool settingValues;

		/// <summary>tool is null when a layer shows its line's profile.</summary>
		public ProfileForm(ProfileTool tool, MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.tool = tool;
			this.main = main;
			mapMouseRect = new ShapeElement("Profile Position", null, main.ViewingSettings.HighlightSymbology);
			main.GraphicElements.Add(mapMouseRect);
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		/// <summary>True when the profile follows the mouse while a line is sketched.</summary>
		public bool UpdateImmediately => checkBox_updateImmediately.Checked;

		public bool AutoExaggeration => checkBox_autoExaggeration.Checked;

		/// <summary>Read for a fixed exaggeration; the profile writes back the one it drew with.</summary>
		public double Exaggeration
		{
			get { return (double)numericUpDown_exaggeration.Value; }
			set { showValue(() => numericUpDown_exaggeration.Value = Math.Clamp((decimal)value, numericUpDown_exaggeration.Minimum, numericUpDown_exaggeration.Maximum)); }
		}

		/// <summary>
		/// Read: the minimum height typed by the user (null: follow the profile). Set: shows the
		/// minimum the profile was drawn with, without making it a fixed bound.
		/// </summary>
		public double? MinHeight
		{
			get { return minHeight; }
			set { showValue(() => showHeight(textBox_minHeight, value)); }
		}

		/// <summary>As <see cref="MinHeight"/>, for the maximum.</summary>
		public double? MaxHeight
		{
			get { return maxHeight; }
			set { showValue(() => showHeight(textBox_maxHeight, value)); }
		}

		/// <summary>Shows the height under the mouse; null clears it and the map marker.</summary>
		public void SetHeightAtCursor(double? height)
		{
			label_height.Text = height.HasValue ? height.Value.ToString("0.##", CultureInfo.CurrentCulture) : string.Empty;
			if (!height.HasValue && mapMouseRect.geometry != null)
			{
				mapMouseRect.geometry = null;
				main.RefreshMaps(MapRefresh.Graphics);
			}
		}

		/// <summary>
		/// Computes the profile of the line through <paramref name="points"/> (map coordinates);
		/// fewer than two points clear it.
		/// </summary>
		public void RefreshForm(ImmutableArray<DVector2> points)
		{
			ShapeElement profileShape = null;
			ShapeElement polygonShape = null;
			List<DVector2> vertexXs = null;
			double length = 0;
			try
			{
				if (points.Length > 1)
				{
					var line = new DLine(points, main.SpatialReference);
					length = line.Length;
					var profile = main.GetProfileLine(line, main.SpatialReference);
					if (profile?.Geometry is DLine profileLine && profileLine.Points.Length > 1)
					{
						profileShape = new ShapeElement("Profile", profileLine, Symbology.GetDefaultLineSymbology("Profile", Color.Black));
						// The area under the profile, closed along its lowest height.
						double bottom = profileLine.Extent.Min.Y;
						var ring = profileLine.Points
							.Add(new DVector2(profileLine.Points[^1].X, bottom))
							.Add(new DVector2(profileLine.Points[0].X, bottom));
						polygonShape = new ShapeElement("Profile Area", new DSinglePolygon(ring, null), new Symbology());
						// The line's vertices at their share of the length along the profile.
						vertexXs = new List<DVector2>();
						Extent extent = profileLine.Extent;
						double distance = 0;
						for (int i = 0; i < points.Length; i++)
						{
							if (i > 0)
								distance += (points[i] - points[i - 1]).Length();
							vertexXs.Add(new DVector2(extent.Min.X + (length > 0 ? distance / length : 0) * extent.Width, 0));
						}
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			profileControl1.Init(this, profileShape, length, polygonShape, vertexXs, main, points, mapMouseRect);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			main.GraphicElements.Remove(mapMouseRect);
			main.RefreshMaps(MapRefresh.Graphics);
			tool?.OnFormClosing();
		}

		/// <summary>Values the profile writes back must not count as user input.</summary>
		private void showValue(Action set)
		{
			settingValues = true;
			try
			{
				set();
			}
			finally
			{
				settingValues = false;
			}
		}

		private static void showHeight(TextBox textBox, double? value)
		{
			// A box being typed into keeps its text.
			if (!textBox.Focused)
				textBox.Text = value.HasValue ? value.Value.ToString("0.##", CultureInfo.CurrentCulture) : string.Empty;
		}

		private static double? parseHeight(TextBox textBox)
		{
			return double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double h) ? h : null;
		}

		private void textBox_height_TextChanged(object sender, EventArgs e)
		{
			if (settingValues)
				return;
			minHeight = parseHeight(textBox_minHeight);
			maxHeight = parseHeight(textBox_maxHeight);
			profileControl1.Refresh();
		}

		private void button_resetHeights_Click(object sender, EventArgs e)
		{
			minHeight = null;
			maxHeight = null;
			profileControl1.Refresh();
		}

		private void exaggeration_Changed(object sender, EventArgs e)
		{
			numericUpDown_exaggeration.Enabled = !checkBox_autoExaggeration.Checked;
			if (!settingValues)
				profileControl1.Refresh();
		}
	}
}
