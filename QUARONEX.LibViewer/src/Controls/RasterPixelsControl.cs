/*
 * Reads a rectangular block of one raster band into a grid, with one grid column per pixel column
 * and one grid row per pixel row. It computes the minimum, maximum, mean, population standard
 * deviation and sum of the valid pixels, and colours the cells holding the extremes. The
 * constructor does all the reading and builds the grid. The selected cell becomes a map point,
 * passed through the item's forward transform when there is one, which moves a cross marker and
 * updates a coordinate label. addGraphics puts the cross and the block outline on the map, and
 * deleteGraphics takes them off again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.Controls
{
    /// <summary>
    /// Shows a block of one band's pixels with their statistics. It places a position marker and
    /// the block outline on the map.
    /// </summary>
    public class RasterPixelsControl : UserControl
    {
        /// <summary>
        /// The centre pixel is returned in the raster's own spatial reference, with no FwTransform
        /// applied, unlike the marker position computed in setPosition.
        /// </summary>
        public DPoint CenterPoint
        {
            get
            {
                // Integer division: a width of 5 starting at 10 gives centre column 12.
                return new DPoint(RasterInfo.PixelToMap(indexExtent.Start.X + indexExtent.Width / 2, indexExtent.Start.Y + indexExtent.Height / 2), RasterInfo.SpatRef);
            }
        }

        /// <summary>
        /// Supplies the raster information, the shared raster usage, the optional value adjustments
        /// and the optional forward transform used throughout.
        /// </summary>
        public IManagedRasterLevelsItem RasterLevelsItem { get; }

        public DataGridView DataGridView
        {
            get { return dataGridView1; }
        }

        /// <summary>
        /// Its geometry is replaced on every selection change. It only shows on the map after
        /// addGraphics has added it.
        /// </summary>
        private readonly VerticalLineShapeElement positionMarker;
        /// <summary>
        /// Outline of the whole block; its geometry is set only in addGraphics.
        /// </summary>
        private readonly ShapeElement extentMarker;

        private readonly IMapControl mapControl;

        /// <summary>
        /// Start and End are inclusive file pixel indices: grid cell (col, row) is pixel (Start.X +
        /// col, Start.Y + row).
        /// </summary>
        private IndexExtent indexExtent;
        public readonly RasterInformation RasterInfo;

        private IContainer components;
        private DoubleBufferedDataGridView dataGridView1;
        private Label label_coordinates;
        private Label label_stats;

        /// <summary>
        /// band indexes the full raster's bands. cell_width and cell_height are unscaled sizes that
        /// get multiplied by the DPI scaling.
        /// </summary>
        public RasterPixelsControl(IManagedRasterLevelsItem rasterLevelsItem, int band, IndexExtent indexExtent, IMapControl mapControl, short cell_width, short cell_height)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            RasterLevelsItem = rasterLevelsItem;
            RasterInfo = rasterLevelsItem.RasterInfo;
            this.mapControl = mapControl;
            this.indexExtent = indexExtent;

            // Both elements are created with no geometry and are not yet part of the map's
            // graphics.
            positionMarker = new VerticalLineShapeElement("pixelPos", null, mapControl.Main.ViewingSettings.SmallCrossSymbology);
            extentMarker = new ShapeElement("pixelExtent", null, mapControl.Main.FeatureEditingSettings.SketchLineSymbology);

            // Column widths are fixed at cell_width times the DPI scaling, for example 60 at 1.5
            // gives 90.
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            // One column per pixel column is created before any row is added, so each row's cells
            // array matches the column count.
            dataGridView1.Columns.Clear();
            for (int x = 0; x < indexExtent.Width; x++)
            {
                var column = new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
                    FillWeight = 0.1f,
                    Width = Round.Int(cell_width * GuiHelpers.DpiScaling)
                };
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dataGridView1.Columns.Add(column);
            }
            // The opposite extremes ensure the first valid value replaces both. min keeping
            // double.MaxValue later signals that no value was counted.
            double min = double.MaxValue;
            double max = double.MinValue;

            // These lists hold grid column and row, reset whenever a new extreme appears.
            List<Index2> min_indices = new List<Index2>();
            List<Index2> max_indices = new List<Index2>();

            double sum = 0;
            double sumsqr = 0;
            int n = 0;

            // Both stay null when the requested extent lies wholly outside the raster, and every
            // pixel then shows "NoData".
            SharedUsage<ManagedRasterLevels> shareUsage = null;
            IBand band0 = null;

            // The clamped copy only decides whether the raster is opened at all. The loops still
            // walk the full requested extent, and pixels outside the raster show "NoData".
            IndexExtent clampedIndexExtent = indexExtent;
            RasterInfo.ClampIndexExtent(ref clampedIndexExtent);
            if (!clampedIndexExtent.isEmpty)
            {
                shareUsage = RasterLevelsItem.GetSharedUsage();
                band0 = shareUsage.Resource.GetFullRaster()[band];
            }
            try
            {
                // r and r2 count grid rows and columns from zero, while j and i run over file
                // pixel indices.
                int r = 0;
                // pixel0 is null when band0 is null; a using block on null skips disposal.
                using (var pixel0 = band0?.GetPixels())
                {
                    for (int j = indexExtent.Start.Y; j <= indexExtent.End.Y; j++)
                    {
                        var cells = new object[indexExtent.Width];
                        int r2 = 0;
                        for (int i = indexExtent.Start.X; i <= indexExtent.End.X; i++)
                        {
                            // band0 is tested first because pixel0 is null whenever band0 is.
                            // Reordering these checks would dereference null.
                            if (band0 == null || !RasterInfo.IsInside(i, j) || !pixel0.IsValidValue(i, j))
                            {
                                cells[r2] = "NoData";
                            }
                            else
                            {
                                double val = pixel0.GetDouble(i, j);
                                // Adjustments are applied before the statistics, so the statistics
                                // describe the adjusted values, not the stored ones.
                                if (RasterLevelsItem.ValueAdjustments != null)
                                    val = RasterLevelsItem.ValueAdjustments.AdjustValue(band, val);
                                // Float32 rasters are printed through float so the text has float
                                // precision and no spurious double digits.
                                if (RasterInfo.PixelType == RasterPixelType.PT_FLOAT)
                                    cells[r2] = "" + (float)val;
                                else
                                    cells[r2] = "" + val;
                                // A NaN value fails every comparison, so it changes neither min
                                // nor max. It is still added to sum and n, which turns the mean
                                // and deviation into NaN.
                                if (val > max)
                                {
                                    max = val;
                                    max_indices.Clear();
                                    // Index2 holds grid column and row, not file pixel indices.
                                    // Every cell tied with the current extreme is kept, so all of
                                    // them get highlighted.
                                    max_indices.Add(new Index2(r2, r));
                                }
                                else if (val == max)
                                {
                                    max_indices.Add(new Index2(r2, r));
                                }

                                if (val < min)
                                {
                                    min = val;
                                    min_indices.Clear();
                                    min_indices.Add(new Index2(r2, r));
                                }
                                else if (val == min)
                                {
                                    min_indices.Add(new Index2(r2, r));
                                }

                                // The running sums are only used after the loop, for the mean and
                                // standard deviation.
                                sum += val;
                                sumsqr += val * val;
                                n++;
                            }

                            r2++;
                        }

                        // Each finished row of text is appended as one grid row, so grid row r is
                        // file row Start.Y + r.
                        dataGridView1.Rows.Add(cells);
                        r++;
                    }
                }
            }
            finally
            {
                // The shared raster usage is released as soon as reading finishes, and also when
                // reading throws.
                shareUsage?.Dispose();
            }

            // Row heights can only be set once the rows exist, and they use the same DPI scaling
            // as the columns.
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                row.Height = Round.Int(cell_height * GuiHelpers.DpiScaling);
            }

            // The extent needs at least one column and one row. Integer halves pick the centre
            // cell: a 4 x 3 block selects column 2, row 1.
            dataGridView1[indexExtent.Width / 2, indexExtent.Height / 2].Selected = true;

            // Places the label and marker geometry at the centre cell right away. The marker is
            // not on the map yet, so addGraphics repeats this call.
            setPosition(dataGridView1.SelectedCells[0].ColumnIndex, dataGridView1.SelectedCells[0].RowIndex);

            // With no valid pixels, n is zero and these become NaN. They are only shown when min
            // moved off its starting value. This is the population deviation E[x²] - mean². For
            // values 1, 2, 3: 14/3 - 4 = 0.667, std ≈ 0.816. SqrtSafe covers the difference when
            // rounding leaves it slightly negative.
            double average = sum / n;
            double std = MiscHelpers.SqrtSafe(sumsqr / n - average * average);

            // True only if at least one valid, non-NaN value was counted; otherwise the statistics
            // line is left blank.
            if (min != double.MaxValue)
            {
                label_stats.Text = ResLibViewerStrings.Min + ": " + min + " " + ResLibViewerStrings.Max + ": " + max + " " + ResLibViewerStrings.Mean + ": " + average + " " + ResLibViewerStrings.StdDev + ": " + std + "  " + ResLibViewerStrings.Sum + ": " + sum;

                foreach (Index2 idx in max_indices)
                {
                    dataGridView1.Rows[idx.Y].Cells[idx.X].Style.BackColor = System.Drawing.Color.LightCoral;
                }
                // Minimum colouring runs after maximum, so when every value is equal the cells end
                // up green.
                foreach (Index2 idx in min_indices)
                {
                    dataGridView1.Rows[idx.Y].Cells[idx.X].Style.BackColor = System.Drawing.Color.LightGreen;
                }

            }
            else
            {
                label_stats.Text = string.Empty;
            }
        }

        /// <summary>
        /// Turns grid offsets into file pixel indices and then into a map point, applies the
        /// forward transform if present, moves the cross and redraws the map graphics. The label
        /// shows both the map and the file coordinates.
        /// </summary>
        private void setPosition(int col, int row)
        {
            // Grid column and row are offsets from the extent start, giving file pixel indices.
            DPoint position = new DPoint(RasterInfo.PixelToMap(col + indexExtent.Start.X, row + indexExtent.Start.Y), RasterInfo.SpatRef);
            // Without FwTransform the point stays in the raster's spatial reference.
            if (RasterLevelsItem.FwTransform != null)
            {
                position = position.CreateTransformedPoint(RasterLevelsItem.FwTransform);
            }
            positionMarker.geometry = position;
            mapControl.RefreshMap(MapRefresh.Graphics);
            label_coordinates.Text = "MapX: " + position.X.ToString() + "  MapY: " + position.Y.ToString() + "  FileX: " + (indexExtent.Start.X + col).ToString() + "  FileY: " + (indexExtent.Start.Y + row).ToString();
        }

        /// <summary>
        /// Counterpart of addGraphics: takes both elements off the map and redraws it. Dispose does
        /// not do this, so callers must call it themselves.
        /// </summary>
        public void deleteGraphics()
        {
            // Removing the graphics is best-effort; any exception is ignored.
            try
            {
                mapControl.GraphicElements.Remove(positionMarker);
                mapControl.GraphicElements.Remove(extentMarker);
                mapControl.RefreshMap(MapRefresh.Graphics);
            }
            catch { }
        }

        /// <summary>
        /// Adds the cross and the block outline to the map graphics; the outline geometry is
        /// rebuilt on every call.
        /// </summary>
        public void addGraphics()
        {
            mapControl.GraphicElements.Add(positionMarker);

            // The polygon covers the map area of the whole block. It goes through the same forward
            // transform as the marker so that the two line up.
            DMultiPolygon cellsExtent = new DMultiPolygon(RasterInfo.getExtent(indexExtent), RasterInfo.SpatRef);
            if (RasterLevelsItem.FwTransform != null)
            {
                cellsExtent = cellsExtent.CreateTransformedMultiPolygon(RasterLevelsItem.FwTransform, double.NaN);
            }
            extentMarker.geometry = cellsExtent;
            mapControl.GraphicElements.Add(extentMarker);

            // The position is set again once the marker has been added, so the map shows it
            // immediately.
            setPosition(dataGridView1.SelectedCells[0].ColumnIndex, dataGridView1.SelectedCells[0].RowIndex);
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// The guard stops SelectedCells[0] being read while no cell is selected.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView1.SelectedCells.Count == 0)
                return;
            setPosition(dataGridView1.SelectedCells[0].ColumnIndex, dataGridView1.SelectedCells[0].RowIndex);
        }

        /// <summary>
        /// Only the designer components are disposed here; the map graphic elements stay until
        /// deleteGraphics is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a read-only grid with no headers that allows a single cell selection,
        /// and two labels anchored below it. SelectionChanged is wired here and is what keeps the
        /// map marker following the selected cell.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.label_coordinates = new System.Windows.Forms.Label();
            this.label_stats = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.ColumnHeadersVisible = false;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(806, 592);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // label_coordinates
            // 
            this.label_coordinates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_coordinates.AutoSize = true;
            this.label_coordinates.Location = new System.Drawing.Point(-3, 595);
            this.label_coordinates.Name = "label_coordinates";
            this.label_coordinates.Size = new System.Drawing.Size(62, 13);
            this.label_coordinates.TabIndex = 2;
            this.label_coordinates.Text = "coordinates";
            // 
            // label_stats
            // 
            this.label_stats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_stats.AutoSize = true;
            this.label_stats.Location = new System.Drawing.Point(-3, 610);
            this.label_stats.Name = "label_stats";
            this.label_stats.Size = new System.Drawing.Size(29, 13);
            this.label_stats.TabIndex = 3;
            this.label_stats.Text = "stats";
            // 
            // RasterPixelsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label_stats);
            this.Controls.Add(this.label_coordinates);
            this.Controls.Add(this.dataGridView1);
            this.Name = "RasterPixelsControl";
            this.Size = new System.Drawing.Size(806, 626);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
