/*
 * Builds a sampling grid over a layer picked in the dialog, writes it as a new point or polygon
 * vector file and adds that file to the map. The OK handler parses and checks the inputs and
 * collects one or more extents from the layer, each with an optional clipping polygon. It then
 * creates the output table and passes every extent to one of three generators: fitted cells for
 * complete coverage, random placement, or a regular grid. The generators only append features to
 * the open table. The handler then keeps the file, deletes it when it is empty or the run is
 * cancelled, or logs the error. The other handlers keep the enabled and checked states of
 * dependent controls in line with the chosen mode.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using System.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Dialog that writes a sampling grid of points or cells over a chosen layer to a vector file
	/// and adds it to the map.
	/// </summary>
	public class CreateSamplingGridForm : Form
	{
		/// <summary>
		/// Supplies the layer tree, the spatial reference, the settings and the map that receives
		/// the result. It is set once in the constructor.
		/// </summary>
		private readonly MapViewerManager main;
		/// <summary>
		/// Layer from the selection dialog. It stays null until something is picked, and the OK
		/// handler treats null as invalid input.
		/// </summary>
		private BaseLayer layer;

		#region Konstruktoren

		/// <summary>
		/// Builds the controls first, then applies the DPI fix and the help button to them.
		/// </summary>
		public CreateSamplingGridForm(MapViewerManager main)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			this.main = main;

			// The help topic is keyed by this form's type.
			HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
		}

		#endregion

		#region Events

		/// <summary>
		/// Builds a wrapped tree from the map's root layer and lets the user pick one node, passing
		/// the current layer to the selection form.
		/// </summary>
		private void button_SelectInput_Click(object sender, EventArgs e)
		{
			IWrappedObjectNode rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new LayerClassifier(), null);
			var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, layer);
			if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
			{
				// Cancelling the selection form leaves the previous layer, its name and the check
				// box states unchanged.
				layer = (BaseLayer)form.SelectedObject;
				textBox_Layer.Text = layer.NameInTOC;
				// Selected-only and per-feature extents need feature rows, so they are enabled
				// only for feature layers.
				checkBox_SelectedFeatures.Enabled = checkBoxGridPerFeature.Enabled =layer is FeatureLayer;
			}
		}

		/// <summary>
		/// Runs in three phases: parse and check the input, collect extents from the layer, then
		/// generate features into a new file. Each phase can end early with a message and leave the
		/// dialog open.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			string path = textBox_outfile.Text;

			// In count modes the spacings stay 0. In distance modes count stays 0. The generators
			// tell the two modes apart by these zeros.
			double distx = 0;
			double disty = 0;
			int count = 0;
			double sizex = 0;
			double sizey = 0;

			bool snap = checkBox_snap.Checked;
			// These defaults are passed to the generators even when snapping is off, but they are
			// read only when snap is true.
			double snapStepX = 1;
			double snapStepY = 1;
			DVector2 snapOrigin = DVector2.Zero;

			// ueberpruefen ob eingaben ok sind
			try
			{
				// Polygon output reads a count or spacings and, unless complete coverage is on, a
				// cell size. Point output reads only a count or spacings.
				if (radioButton_Polygons.Checked)
				{
					if (radioButton_PolyCount.Checked)
						count = int.Parse(textBox_PolyCount.Text);
					else
					{
						// The text "x;y" sets both spacings, and a single value applies to both.
						// The Y checkbox then overrides y.
						string[] parts = textBox_PolyDistance.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						// Example: "10;20" gives distx 10 and disty 20, "10" and "10;" both give
						// 10 for each axis, and a third part is ignored. Empty text gives no
						// parts, so parts[0] throws and the catch below shows the input message.
						if (parts.Length == 1)
							distx = disty = double.Parse(parts[0]);
						else
						{
							distx = double.Parse(parts[0]);
							disty = double.Parse(parts[1]);
						}

						// The separate Y field wins over any Y given in the "x;y" text.
						if( checkBox_YPolyDistance.Checked ) disty = double.Parse(textBox_YPolyDistance.Text);
					}

					// Cell size is unused under complete coverage, since cells are fitted to the
					// extent. In point mode the sizes stay 0.
					if (!checkBox_CompleteCoverage.Checked)
					{
						string[] parts = textBox_PolySize.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						// Same "x;y" rule as for the spacing. Example: "5" gives 5 x 5 cells.
						if (parts.Length == 1)
							sizex = sizey = double.Parse(parts[0]);
						else
						{
							sizex = double.Parse(parts[0]);
							sizey = double.Parse(parts[1]);
						}

						if (checkBox_YPolySize.Checked) sizey = double.Parse(textBox_YPolySize.Text);


						// Throwing sends a non-positive size to the shared input-error message
						// below.
						if (sizex <= 0 || sizey <= 0)
							throw new Exception();
					}
				}
				else
				{
					// Point output never reads a size, so sizex and sizey stay 0 and are unused by
					// the point branches of the generators.
					if (radioButton_PointCount.Checked)
						count = int.Parse(textBox_PointCount.Text);
					else
					{
						string[] parts = textBox_PointDistance.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 1)
							distx = disty = double.Parse(parts[0]);
						else
						{
							distx = double.Parse(parts[0]);
							disty = double.Parse(parts[1]);
						}

						if (checkBox_YPointDistance.Checked) disty = double.Parse(textBox_YPointDistance.Text);
					}
				}

				// count stays 0 in distance modes, so either a positive count or two positive
				// spacings is required, plus a layer and an output path.
				if ((count <= 0 && (distx <= 0 || disty <= 0)) || layer == null || string.IsNullOrEmpty(path))
					throw new Exception();

				// The snap step follows the same "x;y" and Y-override rules. The origin is read
				// from two separate boxes.
				if( snap)
				{
					string[] parts = textBox_SnapStep.Text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 1)
						snapStepX = snapStepY = double.Parse(parts[0]);
					else
					{
						snapStepX = double.Parse(parts[0]);
						snapStepY = double.Parse(parts[1]);
					}

					if (checkBox_YSnapStep.Checked) snapStepY = double.Parse(textBox_YSnapStep.Text);


					// With snapping on, both origin boxes must parse even if the user means 0.
					snapOrigin = new DVector2( double.Parse(textBox_APX.Text), double.Parse(textBox_APY.Text) );

					if (snapStepX <= 0 || snapStepY <= 0)
						throw new Exception();
				}
			}
			catch
			{
				// Any parse failure or rejected value ends up here, including format or overflow
				// errors and empty text. The dialog stays open so the user can correct the input.
				MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, icon: MessageBoxExIcon.Error);
				return;
			}

			// overwrite-check
			if (!string.IsNullOrEmpty(path))
			{
				// An empty path was already rejected above, so this branch runs whenever the input
				// passed.
				try
				{
					// An existing shapefile at the path is removed first. If that fails the run
					// stops before anything is created.
					FileHelpers.DeleteShapeFile(path);
				}
				catch
				{
					MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, path), Text, icon: MessageBoxExIcon.Warning);
					return;
				}

				{
					// Declared outside the try so both catch blocks can dispose a partly written
					// table.
					FeatureTable fset = null;
					try
					{
						// Each entry pairs a bounding extent with an optional clip polygon. A null
						// polygon makes the generators use the extent rectangle itself.
						List<Tuple<Extent, DMultiPolygon>> extents = new List<Tuple<Extent, DMultiPolygon>>();

						// Extent + evtl. Auswahlgeometrie holen
						FeatureLayer lineLayer = layer as FeatureLayer;
						// For polygon feature layers, either each feature becomes its own extent
						// with its shape for clipping, or all shapes are merged into one.
						if (lineLayer != null && lineLayer.ShapeType == GeometryType.Polygon)
						{
							// The layer enumerates all its rows. The selected-only option narrows
							// this to the selection.
							IEnumerable<FeatureRow> selectRows = lineLayer;
							if (checkBox_SelectedFeatures.Checked)
								selectRows = lineLayer.SelectedFeatures;

							if( checkBoxGridPerFeature.Checked)
							{
								// With a grid per feature, each feature with a geometry is
								// processed on its own, so a feature list of n shapes gives n
								// separate grids in one file.
								foreach (FeatureRow line in selectRows)
									if (line.Geometry != null)
										extents.Add(new Tuple<Extent, DMultiPolygon>(line.Geometry.Extent, (DMultiPolygon) line.Geometry));
							}
							else
							{
								// Polygon parts from all rows are collected so that overlapping
								// shapes merge into one clip area.
								List<DGeometry> geometries = new List<DGeometry>();
								foreach (FeatureRow line in selectRows)
									if (line.Geometry != null)
										geometries.AddRange(((DMultiPolygon) line.Geometry).Polygons);

								DMultiPolygon union;
								// The union runs under its own cancellable process info with an
								// indeterminate progress bar.
								using (ProcessInfo.Create(out var processInfo, Text, cancellation: true))
								using (processInfo.Pbc?.Create(ResLibViewerStrings.Computing_Union_Geometries___ , ProgressStyle.Indeterminate))
									union = GeometryOperator.ComputeUnaryUnion(processInfo, geometries, GeoOpCheckMode.Full)?.GetPolygonComponents();

								// A null union, from no usable geometry, becomes an empty extent
								// and is skipped.
								Extent ext = union?.Extent ?? Extent.Empty;
								// An extent with zero width or height is skipped, because the
								// generators divide its sides into cells.
								if( !ext.isEmpty && ext.Width > 0 && ext.Height > 0 )
									extents.Add(new Tuple<Extent, DMultiPolygon>(ext, union));
							}
						}
						else if (layer is FeatureLayer pointLayer)
						{
							// Non-polygon feature layers supply only rectangles, so no clip
							// polygon is passed and the generators use the extent itself.
							IEnumerable<FeatureRow> selectRows = pointLayer;
							if (checkBox_SelectedFeatures.Checked)
								selectRows = pointLayer.SelectedFeatures;

							if (checkBoxGridPerFeature.Checked)
							{
								// A single point has a zero-size extent, so per-feature grids over
								// a point layer produce no entries.
								foreach (FeatureRow point in selectRows)
									if (point.Geometry != null && point.Geometry.Extent.Width > 0 && point.Geometry.Extent.Height > 0)
										extents.Add(new Tuple<Extent, DMultiPolygon>(point.Geometry.Extent, null));
							}
							else
							{
								// Starts empty and grows to the bounding box of all rows that have
								// a geometry.
								Extent ext = Extent.Empty;
								foreach (FeatureRow point in selectRows)
									if (point.Geometry != null)
									{
										var extent = point.Geometry.Extent;
										ext.Union(ref extent);
									}

								if (!ext.isEmpty && ext.Width > 0 && ext.Height > 0)
									extents.Add(new Tuple<Extent, DMultiPolygon>(ext, null));
							}
						}
						else
						{
							// Non-feature layers use their map extent. Only a PolygonLayer also
							// supplies a shape for clipping.
							Extent ext = layer.GetMapExtent();
							DMultiPolygon geometry = null;

							// Any other layer type keeps geometry null, so the grid is bounded by
							// the map extent alone.
							PolygonLayer polyLayer = layer as PolygonLayer;
							if (polyLayer != null)
								geometry = polyLayer.Geometry as DMultiPolygon;

							if (!ext.isEmpty && ext.Width > 0 && ext.Height > 0)
								extents.Add(new Tuple<Extent, DMultiPolygon>(ext, geometry));
						}

						// No usable extent remains, so no file is created.
						if( extents.Count == 0)
						{
							// Same message as for bad input. No file has been created yet at this
							// point, since the old one was deleted before this step.
							MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, icon: MessageBoxExIcon.Error);
							return;
						}


						// Fset erstellen
						bool asRandom = radioButton_Points.Checked && checkBox_PointRandom.Checked ||
										radioButton_Polygons.Checked && checkBox_PolyRandom.Checked;

						// Random output gets one running ID column. Grid output gets column and
						// row index columns.
						var attributes = new List<DataColumn>();
						if (asRandom)
						{
							attributes.Add(DataTableHelpers.CreateColumn("ID", typeof(int), null, true));
						}
						else
						{
							attributes.Add(DataTableHelpers.CreateColumn("COLID", typeof(int), null, true));
							attributes.Add(DataTableHelpers.CreateColumn("ROWID", typeof(int), null, true));
						}

						// Creates the file at the path with the geometry type from the type radio
						// buttons and the map's spatial reference.
						fset = FeatureTableLoader.CreateLoader(path).CreateNew(radioButton_Polygons.Checked
							? GeometryType.Polygon
							: GeometryType.Point, false, attributes, main.SpatialReference, null);
						

						// kacheln in abhaengigkeit der geometrie und der extents erzeugen
						using (FeatureTableEditHelpers.Edit(fset, true))
						{
							// Progress and cancellation here cover the loop over extents. Each
							// generator also reports its own inner progress.
							using (ProcessInfo.Create(out var processInfo, Text, cancellation: true))
							using (var pb = processInfo.Pbc?.Create(this.Text, ProgressStyle.Normal))
							{
								// The mode is chosen again for each extent, but the check boxes
								// cannot change during the run, so all extents use the same
								// generator.
								foreach (var ext in extents)
								{
									// Complete coverage takes precedence over random and regular
									// placement.
									if (radioButton_Polygons.Checked && checkBox_CompleteCoverage.Checked)
										InsertCompleteCoverage(processInfo, fset, ext.Item1, ext.Item2, count);
									else if (asRandom)
										InsertRandom(processInfo, fset, ext.Item1, ext.Item2, count, sizex, sizey, radioButton_Polygons.Checked, snap, snapStepX, snapStepY, snapOrigin, checkBox_completelyWithin.Checked);
									else
										InsertNormal(processInfo, fset, ext.Item1, ext.Item2, distx, disty, count, sizex, sizey, radioButton_Polygons.Checked, snap, snapStepX, snapStepY, snapOrigin, checkBox_completelyWithin.Checked);

									processInfo.ThrowIfCancellationRequested();
									// Example: with 4 extents, each finished extent adds 0.25 to
									// the bar.
									pb?.IncrementProgress(1d / extents.Count);
								}
							}
						}

						// Abbruch wenn nichts gefunden wurde
						if (fset.FeatureCount == 0)
						{
							// The table is disposed before its file is deleted.
							fset.Dispose();
							FileHelpers.DeleteShapeFile(path);
							MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, icon: MessageBoxExIcon.Information);
							return;
						}


						// Erzeugeten Layer hinzufuegen
						main.AddLayers(FeatureLayer.CreateFromTable(fset, main, Path.GetFileNameWithoutExtension(path)));
						if (main.OtherSettings.CloseToolWindowsOnSuccess)
							Close();
					}
					catch (OperationCanceledException)
					{
						// On cancel, the partly written file is removed.
						fset?.Dispose();
						// A cancel leaves no partial output, and the dialog stays open.
						FileHelpers.DeleteShapeFile(path);
					}
					catch (Exception exc)
					{
						fset?.Dispose();
						// Any other error disposes the table and logs the exception. The file is
						// left in place and the dialog stays open.
						GlobalLog.LogError(exc);
					}
				}
			}
		}

		/// <summary>
		/// Tiles the extent with about count equal cells clipped to the polygon. count must be
		/// positive.
		/// </summary>
		private void InsertCompleteCoverage(ProcessInfo processInfo, FeatureTable tileFC, Extent extent, DMultiPolygon polygon, int count)
		{
			int nx;
			int ny;

			// Round to as many decimals as count has digits before taking the ceiling, so float
			// noise such as 4.0000000001 does not add a whole row. Example: count 100 gives 3
			// decimals.
			var max_exp = (int) Math.Log10(count) + 1;

			// Without a clip polygon, the extent rectangle itself serves as the area to divide and
			// as the clip shape.
			if (polygon == null)
			{
				polygon = new DMultiPolygon(extent, tileFC.DestSpatRef);

				// Side length of a square cell such that count cells fill the area. Example:
				// extent 1000 x 400 and count 10 give a = 200, ny = ceil(400/200) = 2 and nx =
				// round(10/2) = 5, which is 10 cells of 200 x 200.
				double a = Math.Sqrt(polygon.Area / count);
				if (extent.Width > extent.Height)
				{
					// The shorter side gets the ceiling and the longer side takes count divided by
					// it, so the total stays near count.
					ny = (int) Math.Ceiling(Math.Round(extent.Height / a, max_exp));
					nx = (int) Math.Max(1, Math.Round(count / (double) ny));
				}
				else
				{
					// Example: extent 400 x 1000 and count 10 give a = 200, nx = ceil(400/200) = 2
					// and ny = round(10/2) = 5.
					nx = (int) Math.Ceiling(Math.Round(extent.Width / a, max_exp));
					ny = (int) Math.Max(1, Math.Round(count / (double) nx));
				}
			}
			else
			{
				// Cells are sized from the polygon area but laid over its whole extent. Cells
				// outside are dropped by the overlap test, so the clipped cells that remain come
				// to roughly count.
				double a = Math.Sqrt(polygon.Area / count);
				// Example: a polygon covering half of a 1000 x 1000 extent with count 50 gives a =
				// 100, so a 10 x 10 grid is laid over the extent, of which about 50 cells touch
				// the polygon.
				nx = (int) Math.Ceiling(Math.Round(extent.Width / a, max_exp));
				ny = (int) Math.Ceiling(Math.Round(extent.Height / a, max_exp));
			}

			// Rounding can turn a tiny ratio into 0 (0.0004 at 3 decimals), so at least one cell
			// is kept per axis.
			if (nx == 0)
				nx = 1;
			if (ny == 0)
				ny = 1;

			// The cells are stretched to fit the extent exactly, so they are square only when the
			// ratio divides evenly.
			double dx = extent.Width / nx;
			double dy = extent.Height / ny;

			using (var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Create_Sampling_Grid, ProgressStyle.Normal))
			{
				for (int j = 0; j < ny; j++)
				{
					// Columns run left to right from Min.X. A cell's column and row indexes are
					// stored as i and j.
					for (int i = 0; i < nx; i++)
					{
						// Rows run from Max.Y downward, so row 0 is the top row.
						DVector2 center = new DVector2(extent.Min.X + (i + 0.5) * dx, extent.Max.Y - (j + 0.5) * dy);

						DMultiPolygon p = new DMultiPolygon(new Extent(center.X - dx / 2, center.Y - dy / 2,
							center.X + dx / 2, center.Y + dy / 2), tileFC.DestSpatRef);

						// The fast overlap test skips the costlier intersection for cells wholly
						// outside the polygon.
						if (GeometryOperator.Overlaps(polygon, p, GeoOpCheckMode.Fast))
						{
							// Cells are clipped to the polygon. Non-polygon parts are dropped, and
							// a null result means nothing areal is left, so no feature is written.
							p = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(polygon, p, false));
							if (p != null)
							{
								var feature = tileFC.CreateAndAttachNewFeature();
								feature.Geometry = p;
								feature["COLID"] = i;
								feature["RowID"] = j;
							}
						}
					}

					// Progress and cancellation are checked once per row, not per cell.
					pb?.IncrementProgress(1d / ny);

					processInfo.ThrowIfCancellationRequested();
				}
			}
		}

		/// <summary>
		/// Places up to count random points or squares inside the polygon, or inside the extent
		/// when no polygon is given.
		/// </summary>
		private static void InsertRandom(ProcessInfo processInfo, FeatureTable tileFC, Extent extent, DMultiPolygon polygon, int count, double sizex, double sizey, bool asPolygons, bool snap, double snapStepX, double snapStepY, DVector2 snapOrigin, bool completelyWithin)
		{
			// Without a clip polygon, draws are tested against the extent rectangle, so every
			// unsnapped draw is accepted.
			if (polygon == null)
				polygon = new DMultiPolygon(extent, tileFC.DestSpatRef);

			// ti counts written features and sets the ID. iterations counts all draws, including
			// rejected ones.
			int ti = 0;
			int iterations = 0;

			Random rand = MiscHelpers.CreateNewRandom();
			// Snapping maps many random draws onto one lattice point, so positions already taken
			// are skipped.
			var coords = new UniqueList<DVector2>();
			using (var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Create_Sampling_Grid, ProgressStyle.Indeterminate))
			{
				// The cap of ten million tries ends the loop when the area or the snap lattice has
				// fewer free spots than count. Fewer than count features are then written.
				while (ti < count && iterations < 10*1000*1000)
				{
					iterations++;
					// Draws are uniform over the bounding extent. Those outside the polygon are
					// rejected below, so a thin polygon in a large extent needs many draws per
					// feature.
					DVector2 coord = new DVector2 { X = rand.NextDouble() * extent.Width + extent.Min.X, Y = rand.NextDouble() * extent.Height + extent.Min.Y };

					if (snap)
					{
						// Round to the nearest multiple of the step measured from the snap origin.
						// Example: origin 0, step 10, x 123.4 becomes 120.
						coord.X = Math.Round((coord.X - snapOrigin.X) / snapStepX) * snapStepX + snapOrigin.X;
						coord.Y = Math.Round((coord.Y - snapOrigin.Y) / snapStepY) * snapStepY + snapOrigin.Y;
					}

					// The duplicate check runs first and matters only when snapping is on.
					// Unsnapped doubles almost never repeat.
					if (!coords.Contains(coord) && polygon.IsInsideSimple(coord))
					{
						// The position is recorded before the within test, so a rejected spot is
						// never drawn again.
						coords.Add(coord);


						DGeometry geom;
						if (asPolygons)
						{
							// The square is centred on the drawn point and is not clipped to the
							// polygon.
							Extent e = new Extent(coord.X - sizex / 2, coord.Y - sizey / 2, coord.X + sizex / 2, coord.Y + sizey / 2);
							if (completelyWithin)
							{
								bool within = true;
								// The square is kept only if all four corners lie inside the
								// polygon.
								foreach (DVector2 c in e.getCorners())
									if (!polygon.IsInsideSimple(c))
									{
										within = false;
										break;
									}

								if (!within)
									continue;
							}

							// Without the within test, a square whose centre lies inside the
							// polygon is written even if it crosses the border.
							geom = new DMultiPolygon(e, tileFC.DestSpatRef);
						}
						else
							geom = new DPoint(coord, tileFC.DestSpatRef);

						// ausgabe
						var feature = tileFC.CreateAndAttachNewFeature();
						feature.Geometry = geom;
						feature["ID"] = ti;
						// ti grows only when a feature is written, so IDs run 0..count-1 without
						// gaps.
						ti++;
					}

					// Cancellation is checked after every draw, including rejected ones.
					processInfo.ThrowIfCancellationRequested();
				}
			}
		}

		/// <summary>
		/// Lays a regular grid of points or squares, from spacing or from count, and keeps those
		/// that meet the polygon.
		/// </summary>
		private static void InsertNormal(ProcessInfo processInfo, FeatureTable tileFC, Extent extent, DMultiPolygon polygon, double distx, double disty, int count, double sizex, double sizey, bool asPolygons, bool snap, double snapStepX, double snapStepY, DVector2 snapOrigin, bool completelyWithin)
		{
			// Without a clip polygon, cells and points are tested against the extent rectangle, so
			// all of them are kept.
			if (polygon == null)
				polygon = new DMultiPolygon(extent, tileFC.DestSpatRef);

			// The prepared polygon is built once per extent and reused for every cell. It is null
			// when full containment is not required.
			using (var completeWithinPolygon = completelyWithin ? GeometryOperator.CreatePreparedGeometry(polygon, GeoOpCheckMode.Fast) : null)
			{
				// In count mode the OK handler passes 0 spacing, and the spacing is derived here
				// from area / count. For polygons the area is the polygon buffered by half the
				// mean cell half-size, capped at the extent area. Example: size 10 x 20 gives a
				// buffer of 7.5.
				if (distx == 0 || disty == 0)
				{
					double area;
					if (asPolygons)
					{
						// The buffer distance is half of the mean half-size. The result is capped
						// by the extent area, so the buffer cannot enlarge the area beyond the
						// bounding box.
						var p = GeometryOperator.ComputeBuffered(polygon, (sizex + sizey) / 2 / 2, GeoOpCheckMode.Fast);
						area = Math.Min(p.GetPolygonComponents().Area, extent.Area);
					}
					else
						area = polygon.Area;
					
					// Example: in point mode, a polygon area of 1,000,000 and count 100 give a
					// spacing of 100 on both axes.
					distx = disty = Math.Sqrt(area / count);
				}


				int nx, ny;
				// In count mode the shorter side is ceiled and the longer side rounded. The
				// spacing is then stretched so the grid spans the extent exactly. Example: extent
				// 250 x 1000 and spacing 100 give nx 3 and ny 10, then distx 83.33.
				if (count != 0)
				{

					if (extent.Width < extent.Height)
					{
						nx = (int)Math.Ceiling(extent.Width / distx);
						ny = Math.Max(1, (int)Math.Round(extent.Height / disty));
					}
					else
					{
						ny = (int)Math.Ceiling(extent.Height / disty);
						nx = Math.Max(1, (int)Math.Round(extent.Width / distx));
					}

					// After stretching, nx * distx equals the width, so every cell centre lies
					// inside the extent.
					distx = extent.Width / nx;
					disty = extent.Height / ny;
				}
				else
				{
					// In distance mode the given spacing is kept. The ceiling covers the whole
					// extent, so the last column or row may overhang it.
					nx = (int)Math.Ceiling(extent.Width / distx);
					// Example: height 250 and spacing 100 give 3 rows with centres 50, 150 and 250
					// below Max.Y, so the last centre sits on the lower edge.
					ny = (int)Math.Ceiling(extent.Height / disty);
				}


				using (var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Create_Sampling_Grid, ProgressStyle.Normal))
				{
					for (int j = 0; j < ny; j++)
					{
						for (int i = 0; i < nx; i++)
						{
							// punkt
							DVector2 coord = new DVector2(extent.Min.X + (i + 0.5) * distx, extent.Max.Y - (j + 0.5) * disty);

							if (snap)
							{
								coord.X = Math.Round((coord.X - snapOrigin.X) / snapStepX) * snapStepX + snapOrigin.X;
								coord.Y = Math.Round((coord.Y - snapOrigin.Y) / snapStepY) * snapStepY + snapOrigin.Y;
							}


							// geometrie
							DGeometry geom = null;
							if (asPolygons)
							{
								// The square uses the size, not the spacing, so squares may leave
								// gaps or overlap depending on the two values.
								DMultiPolygon p = new DMultiPolygon(new Extent(coord.X - sizex / 2, coord.Y - sizey / 2, coord.X + sizex / 2, coord.Y + sizey / 2), tileFC.DestSpatRef);
								// With full containment the cell must lie entirely inside.
								// Otherwise any overlap keeps the cell unclipped, unlike complete
								// coverage, which clips.
								if (completeWithinPolygon != null)
								{
									// Each cell is prepared and disposed on its own. Only the
									// polygon side is reused across cells.
									using (var prep = GeometryOperator.CreatePreparedGeometry(p, GeoOpCheckMode.Fast))
										if (completeWithinPolygon.Contains(prep))
											geom = p;
								}
								else if (GeometryOperator.Overlaps(polygon, p, GeoOpCheckMode.Fast))
									geom = p;
							}
							else if (polygon.IsInsideSimple(coord)) geom = new DPoint(coord, tileFC.DestSpatRef);

							// ausgabe
							if (geom != null)
							{
								var feature = tileFC.CreateAndAttachNewFeature();
								feature.Geometry = geom;
								feature["COLID"] = i;
								feature["RowID"] = j;
							}
						}

						// Cancellation and progress are updated once per finished row.
						processInfo.ThrowIfCancellationRequested();
						pb?.IncrementProgress(1d / ny);
					}
				}
			}
		}

		/// <summary>
		/// Only the group box of the chosen output type is enabled. Its contents keep their own
		/// enable states.
		/// </summary>
		private void radioButton_Type_CheckedChanged(object sender, EventArgs e)
		{
			groupBox_Point.Enabled = radioButton_Points.Checked;
			groupBox_Poly.Enabled = radioButton_Polygons.Checked;
		}

		/// <summary>
		/// Shared by the polygon count radio button and the random and complete-coverage check
		/// boxes, so any of them re-derives the whole polygon group state. The distance radio
		/// button needs no handler, because toggling it also toggles the count button, which calls
		/// this handler.
		/// </summary>
		private void radioButton_PolyCountDist_CheckedChanged(object sender, EventArgs e)
		{
			textBox_PolyCount.Enabled = radioButton_PolyCount.Checked;
			textBox_PolyDistance.Enabled = radioButton_PolyDist.Checked;
			label_XPolyDistance.Enabled = radioButton_PolyDist.Checked;
			checkBox_YPolyDistance.Enabled = radioButton_PolyDist.Checked;
			textBox_YPolyDistance.Enabled = checkBox_YPolyDistance.Checked && radioButton_PolyDist.Checked;


			checkBox_PolyRandom.Enabled = radioButton_PolyCount.Checked;
			// Complete coverage is offered only in count mode while random is off.
			checkBox_CompleteCoverage.Enabled = radioButton_PolyCount.Checked && !checkBox_PolyRandom.Checked;

			// This later assignment decides the final state. Random is offered only while complete
			// coverage is off and count mode is on.
			checkBox_PolyRandom.Enabled = !checkBox_CompleteCoverage.Checked && !radioButton_PolyDist.Checked;

			// Size entry is disabled only for count mode with complete coverage, which matches the
			// OK handler reading sizes only when complete coverage is off.
			textBox_PolySize.Enabled = !checkBox_CompleteCoverage.Checked || !radioButton_PolyCount.Checked;
			label_XPolySize.Enabled = !checkBox_CompleteCoverage.Checked || !radioButton_PolyCount.Checked;
			checkBox_YPolySize.Enabled = !checkBox_CompleteCoverage.Checked || !radioButton_PolyCount.Checked;

			textBox_YPolySize.Enabled = checkBox_YPolySize.Checked && (!checkBox_CompleteCoverage.Checked || !radioButton_PolyCount.Checked);


			// Distance mode supports neither random nor complete coverage, so both are cleared.
			if (radioButton_PolyDist.Checked)
			{
				// Unchecking these boxes raises their CheckedChanged, which runs this handler
				// again with the settled state.
				checkBox_PolyRandom.Checked = false;
				checkBox_CompleteCoverage.Checked = false;
			}

			// Complete coverage and random are kept mutually exclusive.
			if (checkBox_CompleteCoverage.Checked)
				checkBox_PolyRandom.Checked = false;

			// Snapping would shift the fitted coverage cells, so it is disabled and cleared under
			// complete coverage.
			checkBox_snap.Enabled = !checkBox_CompleteCoverage.Checked;
			if (!checkBox_snap.Enabled)
				checkBox_snap.Checked = false;

			// Full containment stays available unless complete coverage is both checked and
			// enabled.
			checkBox_completelyWithin.Enabled = !checkBox_CompleteCoverage.Checked || !checkBox_CompleteCoverage.Enabled;
		}

		/// <summary>
		/// Also called by the random check box. The distance radio button relies on the count
		/// button's event when the pair toggles.
		/// </summary>
		private void radioButton_PointCountDist_CheckedChanged(object sender, EventArgs e)
		{
			textBox_PointCount.Enabled = radioButton_PointCount.Checked;
			textBox_PointDistance.Enabled = radioButton_PointDistance.Checked;
			label_XPointDistance.Enabled = radioButton_PointDistance.Checked;
			checkBox_YPointDistance.Enabled = radioButton_PointDistance.Checked;
			textBox_YPointDistance.Enabled = radioButton_PointDistance.Checked && checkBox_YPointDistance.Checked;

			// Random placement needs a target count, so it is offered only in count mode.
			checkBox_PointRandom.Enabled = radioButton_PointCount.Checked;

			if (radioButton_PointDistance.Checked)
				checkBox_PointRandom.Checked = false;
		}

		/// <summary>
		/// The browse result is written into the path box only when a file name was chosen.
		/// Cancelling leaves the previous path.
		/// </summary>
		private void button_browseShape_Click(object sender, EventArgs e)
		{
			string fileName = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Grid", Array.Empty<BaseLayer>());

			if (!string.IsNullOrEmpty(fileName))
			{
				textBox_outfile.Text = fileName;
			}
		}

		#endregion

		/// <summary>
		/// The snap check box enables the step, the Y-step check box and both origin boxes
		/// together.
		/// </summary>
		private void checkBox_snap_CheckedChanged(object sender, EventArgs e)
		{
			TextBox ys = this.textBox_APX;

			TextBox x = this.textBox_APY;
			bool enabled;
			// The chained assignment gives the Y-step check box, the local flag and the step box
			// the same snap state.
			textBox_SnapStep.Enabled = enabled = checkBox_YSnapStep.Enabled = checkBox_snap.Checked;
			x.Enabled = enabled;
			ys.Enabled = enabled;

			// The separate Y step box needs both snapping and its own check box.
			this.textBox_YSnapStep.Enabled = checkBox_snap.Checked && checkBox_YSnapStep.Checked;
		}

		/// <summary>
		/// Closing with Cancel writes nothing and keeps the selected layer only for the life of
		/// this form.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// The label is shown and the Y box enabled only while the separate Y spacing is checked.
		/// </summary>
		private void checkBox_YPolyDistance_CheckedChanged(object sender, EventArgs e)
		{
			label_XPolyDistance.Visible = checkBox_YPolyDistance.Checked;
			textBox_YPolyDistance.Enabled = checkBox_YPolyDistance.Checked;
		}

		/// <summary>
		/// Same pattern for the polygon cell size.
		/// </summary>
		private void checkBox_YPolySize_CheckedChanged(object sender, EventArgs e)
		{
			label_XPolySize.Visible = checkBox_YPolySize.Checked;
			textBox_YPolySize.Enabled = checkBox_YPolySize.Checked;
		}

		/// <summary>
		/// Same pattern for the point spacing.
		/// </summary>
		private void checkBox_YPointDistance_CheckedChanged(object sender, EventArgs e)
		{
			label_XPointDistance.Visible = checkBox_YPointDistance.Checked;
			textBox_YPointDistance.Enabled = checkBox_YPointDistance.Checked;
		}

		/// <summary>
		/// Same pattern for the snap step. Its enable state is also set by the snap handler.
		/// </summary>
		private void checkBox_YSnapStep_CheckedChanged(object sender, EventArgs e)
		{
			label_XSnapStep.Visible = checkBox_YSnapStep.Checked;
			textBox_YSnapStep.Enabled = checkBox_YSnapStep.Checked;
		}

		#region Designer

		/// <summary>
		/// Holds designer components. Dispose releases them when the form is disposed.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Releases the designer components on explicit disposal, then lets the base form release
		/// its controls.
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
		/// Creates all controls, applies the localized layout resources and wires the events.
		/// Polygon output, polygon count and point count start checked.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateSamplingGridForm));
			this.textBox_Layer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button_SelectInput = new System.Windows.Forms.Button();
			this.textBox_PolyDistance = new System.Windows.Forms.TextBox();
			this.radioButton_Polygons = new System.Windows.Forms.RadioButton();
			this.radioButton_Points = new System.Windows.Forms.RadioButton();
			this.groupBox_Poly = new System.Windows.Forms.GroupBox();
			this.label_XPolySize = new System.Windows.Forms.Label();
			this.label_XPolyDistance = new System.Windows.Forms.Label();
			this.textBox_YPolySize = new System.Windows.Forms.TextBox();
			this.checkBox_YPolySize = new System.Windows.Forms.CheckBox();
			this.textBox_YPolyDistance = new System.Windows.Forms.TextBox();
			this.checkBox_YPolyDistance = new System.Windows.Forms.CheckBox();
			this.checkBox_completelyWithin = new System.Windows.Forms.CheckBox();
			this.checkBox_CompleteCoverage = new System.Windows.Forms.CheckBox();
			this.checkBox_PolyRandom = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_PolySize = new System.Windows.Forms.TextBox();
			this.radioButton_PolyCount = new System.Windows.Forms.RadioButton();
			this.textBox_PolyCount = new System.Windows.Forms.TextBox();
			this.radioButton_PolyDist = new System.Windows.Forms.RadioButton();
			this.groupBox_Point = new System.Windows.Forms.GroupBox();
			this.label_XPointDistance = new System.Windows.Forms.Label();
			this.textBox_YPointDistance = new System.Windows.Forms.TextBox();
			this.checkBox_YPointDistance = new System.Windows.Forms.CheckBox();
			this.checkBox_PointRandom = new System.Windows.Forms.CheckBox();
			this.radioButton_PointCount = new System.Windows.Forms.RadioButton();
			this.textBox_PointCount = new System.Windows.Forms.TextBox();
			this.radioButton_PointDistance = new System.Windows.Forms.RadioButton();
			this.textBox_PointDistance = new System.Windows.Forms.TextBox();
			this.checkBox_SelectedFeatures = new System.Windows.Forms.CheckBox();
			this.button_browseShape = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox_outfile = new System.Windows.Forms.TextBox();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.textBox_APY = new System.Windows.Forms.TextBox();
			this.textBox_APX = new System.Windows.Forms.TextBox();
			this.label_APX = new System.Windows.Forms.Label();
			this.checkBox_snap = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBox_SnapStep = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.checkBoxGridPerFeature = new System.Windows.Forms.CheckBox();
			this.textBox_YSnapStep = new System.Windows.Forms.TextBox();
			this.checkBox_YSnapStep = new System.Windows.Forms.CheckBox();
			this.label_XSnapStep = new System.Windows.Forms.Label();
			this.label_APY = new System.Windows.Forms.Label();
			this.groupBox_Poly.SuspendLayout();
			this.groupBox_Point.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox_Layer
			// 
			this.textBox_Layer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
			resources.ApplyResources(this.textBox_Layer, "textBox_Layer");
			this.textBox_Layer.Name = "textBox_Layer";
			this.textBox_Layer.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// button_SelectInput
			// 
			this.button_SelectInput.Image = ResLibViewerImages.select_layer_small;
			resources.ApplyResources(this.button_SelectInput, "button_SelectInput");
			this.button_SelectInput.Name = "button_SelectInput";
			this.button_SelectInput.UseVisualStyleBackColor = true;
			this.button_SelectInput.Click += new System.EventHandler(this.button_SelectInput_Click);
			// 
			// textBox_PolyDistance
			// 
			resources.ApplyResources(this.textBox_PolyDistance, "textBox_PolyDistance");
			this.textBox_PolyDistance.Name = "textBox_PolyDistance";
			// 
			// radioButton_Polygons
			// 
			resources.ApplyResources(this.radioButton_Polygons, "radioButton_Polygons");
			this.radioButton_Polygons.Checked = true;
			this.radioButton_Polygons.Name = "radioButton_Polygons";
			this.radioButton_Polygons.TabStop = true;
			this.radioButton_Polygons.UseVisualStyleBackColor = true;
			this.radioButton_Polygons.CheckedChanged += new System.EventHandler(this.radioButton_Type_CheckedChanged);
			// 
			// radioButton_Points
			// 
			resources.ApplyResources(this.radioButton_Points, "radioButton_Points");
			this.radioButton_Points.Name = "radioButton_Points";
			this.radioButton_Points.UseVisualStyleBackColor = true;
			this.radioButton_Points.CheckedChanged += new System.EventHandler(this.radioButton_Type_CheckedChanged);
			// 
			// groupBox_Poly
			// 
			this.groupBox_Poly.Controls.Add(this.label_XPolySize);
			this.groupBox_Poly.Controls.Add(this.label_XPolyDistance);
			this.groupBox_Poly.Controls.Add(this.textBox_YPolySize);
			this.groupBox_Poly.Controls.Add(this.checkBox_YPolySize);
			this.groupBox_Poly.Controls.Add(this.textBox_YPolyDistance);
			this.groupBox_Poly.Controls.Add(this.checkBox_YPolyDistance);
			this.groupBox_Poly.Controls.Add(this.checkBox_completelyWithin);
			this.groupBox_Poly.Controls.Add(this.checkBox_CompleteCoverage);
			this.groupBox_Poly.Controls.Add(this.checkBox_PolyRandom);
			this.groupBox_Poly.Controls.Add(this.label1);
			this.groupBox_Poly.Controls.Add(this.textBox_PolySize);
			this.groupBox_Poly.Controls.Add(this.radioButton_PolyCount);
			this.groupBox_Poly.Controls.Add(this.textBox_PolyCount);
			this.groupBox_Poly.Controls.Add(this.radioButton_PolyDist);
			this.groupBox_Poly.Controls.Add(this.textBox_PolyDistance);
			resources.ApplyResources(this.groupBox_Poly, "groupBox_Poly");
			this.groupBox_Poly.Name = "groupBox_Poly";
			this.groupBox_Poly.TabStop = false;
			// 
			// label_XPolySize
			// 
			resources.ApplyResources(this.label_XPolySize, "label_XPolySize");
			this.label_XPolySize.Name = "label_XPolySize";
			// 
			// label_XPolyDistance
			// 
			resources.ApplyResources(this.label_XPolyDistance, "label_XPolyDistance");
			this.label_XPolyDistance.Name = "label_XPolyDistance";
			// 
			// textBox_YPolySize
			// 
			resources.ApplyResources(this.textBox_YPolySize, "textBox_YPolySize");
			this.textBox_YPolySize.Name = "textBox_YPolySize";
			// 
			// checkBox_YPolySize
			// 
			resources.ApplyResources(this.checkBox_YPolySize, "checkBox_YPolySize");
			this.checkBox_YPolySize.Name = "checkBox_YPolySize";
			this.checkBox_YPolySize.UseVisualStyleBackColor = true;
			this.checkBox_YPolySize.CheckedChanged += new System.EventHandler(this.checkBox_YPolySize_CheckedChanged);
			// 
			// textBox_YPolyDistance
			// 
			resources.ApplyResources(this.textBox_YPolyDistance, "textBox_YPolyDistance");
			this.textBox_YPolyDistance.Name = "textBox_YPolyDistance";
			// 
			// checkBox_YPolyDistance
			// 
			resources.ApplyResources(this.checkBox_YPolyDistance, "checkBox_YPolyDistance");
			this.checkBox_YPolyDistance.Name = "checkBox_YPolyDistance";
			this.checkBox_YPolyDistance.UseVisualStyleBackColor = true;
			this.checkBox_YPolyDistance.CheckedChanged += new System.EventHandler(this.checkBox_YPolyDistance_CheckedChanged);
			// 
			// checkBox_completelyWithin
			// 
			resources.ApplyResources(this.checkBox_completelyWithin, "checkBox_completelyWithin");
			this.checkBox_completelyWithin.Name = "checkBox_completelyWithin";
			this.checkBox_completelyWithin.UseVisualStyleBackColor = true;
			// 
			// checkBox_CompleteCoverage
			// 
			resources.ApplyResources(this.checkBox_CompleteCoverage, "checkBox_CompleteCoverage");
			this.checkBox_CompleteCoverage.Name = "checkBox_CompleteCoverage";
			this.checkBox_CompleteCoverage.UseVisualStyleBackColor = true;
			this.checkBox_CompleteCoverage.CheckedChanged += new System.EventHandler(this.radioButton_PolyCountDist_CheckedChanged);
			// 
			// checkBox_PolyRandom
			// 
			resources.ApplyResources(this.checkBox_PolyRandom, "checkBox_PolyRandom");
			this.checkBox_PolyRandom.Name = "checkBox_PolyRandom";
			this.checkBox_PolyRandom.UseVisualStyleBackColor = true;
			this.checkBox_PolyRandom.CheckedChanged += new System.EventHandler(this.radioButton_PolyCountDist_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBox_PolySize
			// 
			resources.ApplyResources(this.textBox_PolySize, "textBox_PolySize");
			this.textBox_PolySize.Name = "textBox_PolySize";
			// 
			// radioButton_PolyCount
			// 
			resources.ApplyResources(this.radioButton_PolyCount, "radioButton_PolyCount");
			this.radioButton_PolyCount.Checked = true;
			this.radioButton_PolyCount.Name = "radioButton_PolyCount";
			this.radioButton_PolyCount.TabStop = true;
			this.radioButton_PolyCount.UseVisualStyleBackColor = true;
			this.radioButton_PolyCount.CheckedChanged += new System.EventHandler(this.radioButton_PolyCountDist_CheckedChanged);
			// 
			// textBox_PolyCount
			// 
			resources.ApplyResources(this.textBox_PolyCount, "textBox_PolyCount");
			this.textBox_PolyCount.Name = "textBox_PolyCount";
			// 
			// radioButton_PolyDist
			// 
			resources.ApplyResources(this.radioButton_PolyDist, "radioButton_PolyDist");
			this.radioButton_PolyDist.Name = "radioButton_PolyDist";
			this.radioButton_PolyDist.UseVisualStyleBackColor = true;
			// 
			// groupBox_Point
			// 
			this.groupBox_Point.Controls.Add(this.label_XPointDistance);
			this.groupBox_Point.Controls.Add(this.textBox_YPointDistance);
			this.groupBox_Point.Controls.Add(this.checkBox_YPointDistance);
			this.groupBox_Point.Controls.Add(this.checkBox_PointRandom);
			this.groupBox_Point.Controls.Add(this.radioButton_PointCount);
			this.groupBox_Point.Controls.Add(this.textBox_PointCount);
			this.groupBox_Point.Controls.Add(this.radioButton_PointDistance);
			this.groupBox_Point.Controls.Add(this.textBox_PointDistance);
			resources.ApplyResources(this.groupBox_Point, "groupBox_Point");
			this.groupBox_Point.Name = "groupBox_Point";
			this.groupBox_Point.TabStop = false;
			// 
			// label_XPointDistance
			// 
			resources.ApplyResources(this.label_XPointDistance, "label_XPointDistance");
			this.label_XPointDistance.Name = "label_XPointDistance";
			// 
			// textBox_YPointDistance
			// 
			resources.ApplyResources(this.textBox_YPointDistance, "textBox_YPointDistance");
			this.textBox_YPointDistance.Name = "textBox_YPointDistance";
			// 
			// checkBox_YPointDistance
			// 
			resources.ApplyResources(this.checkBox_YPointDistance, "checkBox_YPointDistance");
			this.checkBox_YPointDistance.Name = "checkBox_YPointDistance";
			this.checkBox_YPointDistance.UseVisualStyleBackColor = true;
			this.checkBox_YPointDistance.CheckedChanged += new System.EventHandler(this.checkBox_YPointDistance_CheckedChanged);
			// 
			// checkBox_PointRandom
			// 
			resources.ApplyResources(this.checkBox_PointRandom, "checkBox_PointRandom");
			this.checkBox_PointRandom.Name = "checkBox_PointRandom";
			this.checkBox_PointRandom.UseVisualStyleBackColor = true;
			this.checkBox_PointRandom.CheckedChanged += new System.EventHandler(this.radioButton_PointCountDist_CheckedChanged);
			// 
			// radioButton_PointCount
			// 
			resources.ApplyResources(this.radioButton_PointCount, "radioButton_PointCount");
			this.radioButton_PointCount.Checked = true;
			this.radioButton_PointCount.Name = "radioButton_PointCount";
			this.radioButton_PointCount.TabStop = true;
			this.radioButton_PointCount.UseVisualStyleBackColor = true;
			this.radioButton_PointCount.CheckedChanged += new System.EventHandler(this.radioButton_PointCountDist_CheckedChanged);
			// 
			// textBox_PointCount
			// 
			resources.ApplyResources(this.textBox_PointCount, "textBox_PointCount");
			this.textBox_PointCount.Name = "textBox_PointCount";
			// 
			// radioButton_PointDistance
			// 
			resources.ApplyResources(this.radioButton_PointDistance, "radioButton_PointDistance");
			this.radioButton_PointDistance.Name = "radioButton_PointDistance";
			this.radioButton_PointDistance.UseVisualStyleBackColor = true;
			// 
			// textBox_PointDistance
			// 
			resources.ApplyResources(this.textBox_PointDistance, "textBox_PointDistance");
			this.textBox_PointDistance.Name = "textBox_PointDistance";
			// 
			// checkBox_SelectedFeatures
			// 
			resources.ApplyResources(this.checkBox_SelectedFeatures, "checkBox_SelectedFeatures");
			this.checkBox_SelectedFeatures.Name = "checkBox_SelectedFeatures";
			this.checkBox_SelectedFeatures.UseVisualStyleBackColor = true;
			// 
			// button_browseShape
			// 
			resources.ApplyResources(this.button_browseShape, "button_browseShape");
			this.button_browseShape.Name = "button_browseShape";
			this.button_browseShape.UseVisualStyleBackColor = true;
			this.button_browseShape.Click += new System.EventHandler(this.button_browseShape_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBox_outfile
			// 
			resources.ApplyResources(this.textBox_outfile, "textBox_outfile");
			this.textBox_outfile.Name = "textBox_outfile";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// textBox_APY
			// 
			resources.ApplyResources(this.textBox_APY, "textBox_APY");
			this.textBox_APY.Name = "textBox_APY";
			// 
			// textBox_APX
			// 
			resources.ApplyResources(this.textBox_APX, "textBox_APX");
			this.textBox_APX.Name = "textBox_APX";
			// 
			// label_APX
			// 
			resources.ApplyResources(this.label_APX, "label_APX");
			this.label_APX.Name = "label_APX";
			// 
			// checkBox_snap
			// 
			resources.ApplyResources(this.checkBox_snap, "checkBox_snap");
			this.checkBox_snap.Name = "checkBox_snap";
			this.checkBox_snap.UseVisualStyleBackColor = true;
			this.checkBox_snap.CheckedChanged += new System.EventHandler(this.checkBox_snap_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// textBox_SnapStep
			// 
			resources.ApplyResources(this.textBox_SnapStep, "textBox_SnapStep");
			this.textBox_SnapStep.Name = "textBox_SnapStep";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// checkBoxGridPerFeature
			// 
			resources.ApplyResources(this.checkBoxGridPerFeature, "checkBoxGridPerFeature");
			this.checkBoxGridPerFeature.Name = "checkBoxGridPerFeature";
			this.checkBoxGridPerFeature.UseVisualStyleBackColor = true;
			// 
			// textBox_YSnapStep
			// 
			resources.ApplyResources(this.textBox_YSnapStep, "textBox_YSnapStep");
			this.textBox_YSnapStep.Name = "textBox_YSnapStep";
			// 
			// checkBox_YSnapStep
			// 
			resources.ApplyResources(this.checkBox_YSnapStep, "checkBox_YSnapStep");
			this.checkBox_YSnapStep.Name = "checkBox_YSnapStep";
			this.checkBox_YSnapStep.UseVisualStyleBackColor = true;
			this.checkBox_YSnapStep.CheckedChanged += new System.EventHandler(this.checkBox_YSnapStep_CheckedChanged);
			// 
			// label_XSnapStep
			// 
			resources.ApplyResources(this.label_XSnapStep, "label_XSnapStep");
			this.label_XSnapStep.Name = "label_XSnapStep";
			// 
			// label_APY
			// 
			resources.ApplyResources(this.label_APY, "label_APY");
			this.label_APY.Name = "label_APY";
			// 
			// CreateSamplingGridForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label_APY);
			this.Controls.Add(this.label_XSnapStep);
			this.Controls.Add(this.textBox_YSnapStep);
			this.Controls.Add(this.checkBoxGridPerFeature);
			this.Controls.Add(this.checkBox_YSnapStep);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.textBox_SnapStep);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBox_snap);
			this.Controls.Add(this.textBox_APY);
			this.Controls.Add(this.textBox_APX);
			this.Controls.Add(this.label_APX);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_browseShape);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox_outfile);
			this.Controls.Add(this.checkBox_SelectedFeatures);
			this.Controls.Add(this.groupBox_Point);
			this.Controls.Add(this.groupBox_Poly);
			this.Controls.Add(this.radioButton_Points);
			this.Controls.Add(this.radioButton_Polygons);
			this.Controls.Add(this.button_SelectInput);
			this.Controls.Add(this.textBox_Layer);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateSamplingGridForm";
			this.groupBox_Poly.ResumeLayout(false);
			this.groupBox_Poly.PerformLayout();
			this.groupBox_Point.ResumeLayout(false);
			this.groupBox_Point.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Designer-created control fields. The handlers above refer to them by name.
		/// </summary>
		private System.Windows.Forms.Button button_SelectInput;
		private System.Windows.Forms.TextBox textBox_Layer;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox_PolyDistance;
		private System.Windows.Forms.RadioButton radioButton_Polygons;
		private System.Windows.Forms.RadioButton radioButton_Points;
		private System.Windows.Forms.GroupBox groupBox_Poly;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_PolySize;
		private System.Windows.Forms.RadioButton radioButton_PolyCount;
		private System.Windows.Forms.TextBox textBox_PolyCount;
		private System.Windows.Forms.RadioButton radioButton_PolyDist;
		private System.Windows.Forms.GroupBox groupBox_Point;
		private System.Windows.Forms.CheckBox checkBox_PointRandom;
		private System.Windows.Forms.RadioButton radioButton_PointCount;
		private System.Windows.Forms.TextBox textBox_PointCount;
		private System.Windows.Forms.RadioButton radioButton_PointDistance;
		private System.Windows.Forms.TextBox textBox_PointDistance;
		private System.Windows.Forms.CheckBox checkBox_SelectedFeatures;
		private System.Windows.Forms.Button button_browseShape;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox_outfile;
		private System.Windows.Forms.CheckBox checkBox_PolyRandom;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.CheckBox checkBox_CompleteCoverage;
		private System.Windows.Forms.TextBox textBox_APY;
		private System.Windows.Forms.TextBox textBox_APX;
		private System.Windows.Forms.Label label_APX;
		private System.Windows.Forms.CheckBox checkBox_snap;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBox_SnapStep;
		private System.Windows.Forms.CheckBox checkBox_completelyWithin;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.CheckBox checkBoxGridPerFeature;
		private System.Windows.Forms.Label label_XPolyDistance;
		private System.Windows.Forms.TextBox textBox_YPolySize;
		private System.Windows.Forms.CheckBox checkBox_YPolySize;
		private System.Windows.Forms.TextBox textBox_YPolyDistance;
		private System.Windows.Forms.CheckBox checkBox_YPolyDistance;
		private System.Windows.Forms.TextBox textBox_YPointDistance;
		private System.Windows.Forms.CheckBox checkBox_YPointDistance;
		private System.Windows.Forms.TextBox textBox_YSnapStep;
		private System.Windows.Forms.CheckBox checkBox_YSnapStep;
		private System.Windows.Forms.Label label_XSnapStep;
		private System.Windows.Forms.Label label_XPolySize;
		private System.Windows.Forms.Label label_XPointDistance;
		private System.Windows.Forms.Label label_APY;

		#endregion
	}
}
