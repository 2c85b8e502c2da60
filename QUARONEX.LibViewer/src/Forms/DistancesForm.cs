/*
 * A hand-built tool window holding a read-only grid. The measuring tool passes a map point to
 * Fill. Fill walks the selected features of every feature layer, brings each geometry into the
 * map's spatial reference where possible and measures between nearest points. It lists one row per
 * feature, then points the shared shapeElement at a line to the nearest feature and refreshes the
 * map graphics. Closing the form hands control back to the tool unless the close is cancelled.
 */
using System.Windows.Forms;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Lists the distances (in map units) from a measured point to every selected feature of the
    /// feature layers and draws the measure line to the nearest one. Closing it ends the tool.
    /// </summary>
    public class DistancesForm : Form
    {
        private readonly MapViewerManager main;
        /// <summary>
        /// Graphic element whose geometry Fill replaces with the line to the nearest feature, or
        /// clears.
        /// </summary>
        private readonly ShapeElement shapeElement;
        private readonly MeasureDistanceToSelectedFeaturesTool tool;
        private readonly DataGridView dataGridView;

        public DistancesForm(MapViewerManager main, ShapeElement shapeElement, MeasureDistanceToSelectedFeaturesTool tool)
        {
            this.main = main;
            this.shapeElement = shapeElement;
            this.tool = tool;

            dataGridView = new DataGridView();
            SuspendLayout();
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView.Name = "dataGridView";
            dataGridView.Columns.Add("Column_Layer", ResLibViewerStrings.Layer);
            dataGridView.Columns.Add("Column_Feature", "Feature");
            dataGridView.Columns.Add("Column_Distance", "Distance");
            dataGridView.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(420, 240);
            Controls.Add(dataGridView);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            Name = "DistancesForm";
            Text = "Distances";
            ResumeLayout(false);

            // Runs after the layout is resumed, once all controls exist.
            GuiHelpers.FixDpiScalingIssues(this);
        }

        /// <summary>
        /// Measures from point (map coordinates): one row per selected feature, numbered in
        /// selection order within its layer; the measure line goes to the nearest feature.
        /// </summary>
        public void Fill(DVector2 point)
        {
            ISpatRef mapSpatRef = main.SpatialReference;
            var from = new DPoint(point, mapSpatRef);
            // Stays infinite when no selected feature has a geometry, which later clears the line.
            double nearestDistance = double.PositiveInfinity;
            DVector2 nearestPoint = point;

            dataGridView.Rows.Clear();
            foreach (FeatureLayer layer in main.FeatureLayers)
            {
                int index = 0;
                foreach (FeatureRow feature in layer.SelectedFeatures)
                {
                    // Counted before the geometry check, so numbers match the selection position.
                    // If the second feature has no geometry, the third is still numbered 3.
                    index++;
                    DGeometry geometry = feature.Geometry;
                    if (geometry == null)
                        continue;
                    // Reprojects only when the references differ and a transform exists; otherwise
                    // the geometry is used as stored. The transform is disposed right after use.
                    if (!geometry.SpatRef.IsEqualOrCannotTransform(mapSpatRef))
                    {
                        using IReprojectionTransform transform = geometry.SpatRef.GetReprojectionTransform(mapSpatRef);
                        geometry = geometry.CreateTransformed(transform);
                    }
                    // Yields the closest point on the measured point and the closest point on the
                    // feature; their gap is the distance.
                    from.NearestPoints(geometry, out DVector2 onPoint, out DVector2 onFeature);
                    double distance = (onFeature - onPoint).Length();
                    // Example: 12.34567 is shown as "12.346".
                    dataGridView.Rows.Add(layer.Name, index, distance.ToString("0.###"));
                    // Strict comparison, so among equal distances the first feature listed keeps
                    // the line.
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestPoint = onFeature;
                    }
                }
            }

            shapeElement.geometry = double.IsInfinity(nearestDistance) ? null : DLine.Create(point, nearestPoint, mapSpatRef);
            main.RefreshMaps(MapRefresh.Graphics);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call runs the closing handlers first, so the tool is told only when the
            // close goes ahead.
            base.OnFormClosing(e);
            if (!e.Cancel)
                tool.OnFormClosing();
        }
    }
}
