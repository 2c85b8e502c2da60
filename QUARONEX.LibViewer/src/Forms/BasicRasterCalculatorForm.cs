/*
 * Lets the user combine one band of a raster layer with either a band of a second raster or a
 * numeric constant, optionally only where a condition on the first band holds, and adds the result
 * to the map as a new raster layer. SetRaster1 and SetRaster2 store the chosen layers and fill the
 * band lists, then call checkExtent, which recomputes the default extent shown in extentControl1.
 * ExtentChanged is the control's callback that fits user-entered extents to raster1's cell grid.
 * button_start_Click validates every input, then builds a RasterCalculatorCreator with the operand
 * "a" and, optionally, "b". It composes the expression text, saves the definition and hands the
 * saved code to RasterLayer.CreateRasterLayer. The fields raster1, raster2 and initialExtent are
 * the state shared by these methods.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Linq;
using System.IO;
using QUARONEX.LibGo.Data.Raster;
using System.Drawing;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Dialog for single-expression raster arithmetic; the result is always a float raster whose
	/// no-data value is float.MinValue.
	/// </summary>
	public class BasicRasterCalculatorForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Supplies the raster layers, map spatial reference, layer group, drawing lock and
		/// settings, and receives the created layer.
		/// </summary>
		private readonly MapViewerManager main;

		/// <summary>
		/// Selected operands: raster1 is "a"; raster2 is "b" and is used only while
		/// radioButton_raster2 is checked. Each stays null until chosen, and a skewed or RPC layer
		/// is never stored.
		/// </summary>
		private RasterLayer raster1, raster2;
		/// <summary>
		/// Set only by the extent constructor; when present, checkExtent uses it as the default
		/// extent instead of the extent derived from the rasters.
		/// </summary>
		private DEnvelope? initialExtent;

		private System.Windows.Forms.Button button_start;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnShowHelp;
		private System.Windows.Forms.RadioButton radioButton_Substract;
		private System.Windows.Forms.RadioButton radioButton_Add;
		private System.Windows.Forms.RadioButton radioButton_Divide;
		private System.Windows.Forms.RadioButton radioButton_Multiply;
		private System.Windows.Forms.RadioButton radioButton_raster2;
		private System.Windows.Forms.RadioButton radioButton_constant;
		private System.Windows.Forms.TextBox textBox_constant;
		private System.Windows.Forms.CheckBox checkBox_condition;
		private System.Windows.Forms.ComboBox comboBox_condition;
		private System.Windows.Forms.TextBox textBox_condition_value;
		private System.Windows.Forms.Panel panel_condition;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.RadioButton radioButton_set;
		private System.Windows.Forms.ComboBox comboBox_band1;
		private System.Windows.Forms.ComboBox comboBox_band2;
		private System.Windows.Forms.Button button_SelectRaster1;
		private System.Windows.Forms.TextBox textBox_Raster1;
		private System.Windows.Forms.Button button_SelectRaster2;
		private System.Windows.Forms.TextBox textBox_Raster2;
		private System.Windows.Forms.Panel panel_ifRaster1;
		private System.Windows.Forms.Panel panel_operations;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel_raster;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel_constant;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button button_cancel;
		private LibViewer.Controls.ExtentControl extentControl1;

		public BasicRasterCalculatorForm(MapViewerManager main)
		{
			// Controls must exist before anything below touches them, and extentControl1 must be
			// initialized before SetRaster1, because SetRaster1 calls checkExtent, which writes to
			// the control.
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.main = main;

			this.extentControl1.Initialize(main, null, null, this.ExtentChanged);

			// Uses the same skew and RPC test as SetRaster1, so the automatic picks never raise
			// its error message.
			List<RasterLayer> rasterLayers = new List<RasterLayer>(main.RasterLayers.Where(raster => raster.RasterLevels.FullRasterInfo.Skew == null && !raster.UseRpc));
			if (rasterLayers.Count > 0)
			{
				this.SetRaster1(rasterLayers[0]);
			}
			// A second layer is preselected only when its spatial reference matches the first or
			// cannot be transformed. Otherwise checking the constant radio fires
			// radioButton_constant_CheckedChanged, which switches the panels and reruns
			// checkExtent.
			if ((rasterLayers.Count > 1) && SpatRefHelpers.IsEqualOrCannotTransform(rasterLayers[0].SpatialReference, rasterLayers[1].SpatialReference))
			{
				this.SetRaster2(rasterLayers[1]);
			}
			else
			{
				this.radioButton_constant.Checked = true;
			}

			// button_start_Click maps the choice by its displayed text, not by index, so this
			// order only affects the display. Setting index 0 (Equals) fires
			// comboBox_condition_SelectedIndexChanged, which enables the value box.
			comboBox_condition.Items.Add(ResLibViewerStrings.Equals_);
			comboBox_condition.Items.Add(ResLibViewerStrings.Bigger_than);
			comboBox_condition.Items.Add(ResLibViewerStrings.Equal_or_bigger_than);
			comboBox_condition.Items.Add(ResLibViewerStrings.Smaller_than);
			comboBox_condition.Items.Add(ResLibViewerStrings.Equal_or_smaller_than);
			comboBox_condition.Items.Add(ResLibViewerStrings.Not);
			comboBox_condition.Items.Add(ResLibViewerStrings.IsNoData);
			comboBox_condition.Items.Add(ResLibViewerStrings.IsNotNoData);
			comboBox_condition.SelectedIndex = 0;

			HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
		}

		public BasicRasterCalculatorForm(MapViewerManager main, Extent extent)
			: this(main)
		{
			// The extent arrives in the map's spatial reference. Because this runs after
			// this(main), the checkExtent calls during construction used extents taken from the
			// rasters; only later calls use initialExtent.
			this.initialExtent = new DEnvelope(extent, main.SpatialReference);

			this.extentControl1.SetSnappedExtentAndDefaultExtent(this.initialExtent.To(this.extentControl1.SpatialReference).Extent);
		}

		/// <summary>
		/// Returns the extent unchanged until raster1 is set. Otherwise the extent is converted to
		/// raster1's cell index range and back, so the result follows that raster's cell grid.
		/// </summary>
		private Extent ExtentChanged(Extent extent)
		{

			if (this.raster1 == null)
			{
				return extent;
			}
			else
			{
				return this.raster1.RasterInfo.getExtent(this.raster1.RasterInfo.getIndexExtent(extent));
			}
		}

		/// <summary>
		/// A skewed or RPC layer is rejected with a message, and the previous selection is kept.
		/// Null is accepted and clears the selection. Bands are listed as boxed 1-based ints; for
		/// example, with 3 bands the items are 1, 2 and 3, and choosing 2 yields band index 1 in
		/// button_start_Click.
		/// </summary>
		private void SetRaster1(RasterLayer raster)
		{
			if (raster != null)
			{
				if ((raster.RasterLevels.FullRasterInfo.Skew != null) || raster.UseRpc)
				{
					MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
			}

			this.raster1 = raster;

			this.textBox_Raster1.Text = null;
			this.comboBox_band1.Items.Clear();
			if (raster != null)
			{
				this.textBox_Raster1.Text = raster.NameInTOC;
				for (int bandIdx = 0; bandIdx < raster.BandCount; bandIdx++)
				{
					this.comboBox_band1.Items.Add(bandIdx + 1);
				}

				this.comboBox_band1.SelectedIndex = 0;
			}

			this.checkExtent();
		}

		/// <summary>
		/// Same rules as SetRaster1, for the second operand and comboBox_band2.
		/// </summary>
		private void SetRaster2(RasterLayer raster)
		{
			if (raster != null)
			{
				if ((raster.RasterLevels.FullRasterInfo.Skew != null) || raster.UseRpc)
				{
					MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
			}

			this.raster2 = raster;

			this.textBox_Raster2.Text = null;
			this.comboBox_band2.Items.Clear();
			if (raster != null)
			{
				this.textBox_Raster2.Text = raster.NameInTOC;
				for (int bandIdx = 0; bandIdx < raster.BandCount; bandIdx++)
				{
					this.comboBox_band2.Items.Add(bandIdx + 1);
				}

				this.comboBox_band2.SelectedIndex = 0;
			}

			this.checkExtent();
		}

		/// <summary>
		/// The default extent is raster1's full extent, or in raster mode its overlap with raster2,
		/// falling back to raster1's extent if they do not overlap. A spatial reference mismatch
		/// only warns and leaves the control untouched. Exceptions are logged, not shown.
		/// </summary>
		private void checkExtent()
		{

			try
			{
				// Returns silently while the selection is incomplete, which happens during
				// construction and while the user is still choosing layers.
				if ((this.raster1 == null) || (this.radioButton_raster2.Checked && (this.raster2 == null)))
				{
					return;
				}

				Extent newExtent = this.raster1.RasterLevels.FullRasterInfo.Extent;
				if (this.radioButton_raster2.Checked)
				{
					if (!SpatRefHelpers.IsEqualOrCannotTransform(this.raster1.RasterLevels.FullRasterInfo.SpatRef, this.raster2.RasterLevels.FullRasterInfo.SpatRef))
					{
						MessageBoxEx.Show(ResLibViewerStrings.Both_rasters_must_have_the_same_spatial_reference_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
						return;
					}
					newExtent = Extent.Intersect(this.raster1.RasterLevels.FullRasterInfo.Extent, this.raster2.RasterLevels.FullRasterInfo.Extent);
					if (newExtent.isEmpty)
					{
						newExtent = this.raster1.RasterLevels.FullRasterInfo.Extent;
					}
				}

				// Must be set before DefaultExtent, because initialExtent is transformed into this
				// spatial reference on the next lines.
				this.extentControl1.SpatialReference = this.raster1.SpatialReference;
				if (this.initialExtent == null)
				{
					this.extentControl1.DefaultExtent = newExtent;
				}
				else
				{
					this.extentControl1.DefaultExtent = this.initialExtent.To(this.extentControl1.SpatialReference).Extent;
				}

				this.extentControl1.SetExtent(this.extentControl1.DefaultExtent);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}

		private void button_start_Click(object sender, System.EventArgs e)
		{
			// Builds the calculator input for one layer under the variable name used in the
			// expression text. Any custom transformation is re-expressed in the map's spatial
			// reference, and the levels usage offer is passed only when useLevels is true.
			static RasterCalculatorParameter createParameter(RasterLayer rasterLayer, int bandIdx, ResamplingTypes resamplingType, bool useLevels, string parameterName)
			{
				PointCoordTransformInfo transformInfo = null;
				if (rasterLayer?.CustomTransformation != null)
				{
					transformInfo = rasterLayer.CustomTransformation.CreateWithTransformedToPoints(rasterLayer.Main.SpatialReference);
				}
				return new RasterCalculatorParameter(rasterLayer.RasterLevels.GetFullRaster(), bandIdx, resamplingType, parameterName, transformInfo, null, rasterLayer.UseRpc, rasterLayer.GetRpcDem(), true, rasterLayer.RpcDemIsGeoidal, true, useLevels ? rasterLayer.GetRasterLevelsUsageOffer() : null);
			}

			if ((this.raster1 == null) || (this.radioButton_raster2.Checked && (this.raster2 == null)))
			{
				MessageBoxEx.Show(ResLibViewerStrings.Select_rasters_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
				return;
			}

			// Converts the 1-based band item back to a 0-based index.
			int bandIdx1 = (int)this.comboBox_band1.SelectedItem - 1;
			int bandIdx2 = 0;
			double constant = 0;

			if (this.radioButton_raster2.Checked)
			{
				// Checked again here because checkExtent only warns and does not block the start.
				if (!SpatRefHelpers.IsEqualOrCannotTransform(this.raster1.RasterLevels.FullRasterInfo.SpatRef, this.raster2.RasterLevels.FullRasterInfo.SpatRef))
				{
					MessageBoxEx.Show(ResLibViewerStrings.Both_rasters_must_have_the_same_spatial_reference_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
					return;
				}
				bandIdx2 = (int)this.comboBox_band2.SelectedItem - 1;
			}
			else
			{
				try
				{
					// Parsed with the current culture but later written out with the invariant "R"
					// format. For example, "2,5" entered under a comma-decimal culture becomes 2.5
					// and appears in the expression as "2.5".
					constant = double.Parse(this.textBox_constant.Text);
				}
				catch
				{
					MessageBoxEx.Show(ResLibViewerStrings.Invalid_Constant_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
					return;
				}
			}

			Extent extent;
			// A missing extent (Value on null) and an extent that does not overlap raster1 both
			// end in the same message; the empty case throws so that it joins that path.
			try
			{
				extent = this.extentControl1.GetExtent().Value;
				Extent newExtent = Extent.Intersect(this.raster1.RasterInfo.Extent, extent);
				if (newExtent.isEmpty)
				{
					throw new Exception();
				}
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}
			// In raster mode the output is further clipped to the overlap of both rasters.
			if (this.radioButton_raster2.Checked && (this.raster2 != null))
			{
				Extent intersection = Extent.Intersect(this.raster1.RasterLevels.FullRasterInfo.Extent, this.raster2.RasterLevels.FullRasterInfo.Extent);
				extent = Extent.Intersect(intersection, extent);
				if (extent.isEmpty)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
					return;
				}
			}

			// Parsed only when the condition is enabled and its value box is active. For IsNoData
			// and IsNotNoData, condition stays null, and those branches never read it.
			double? condition = null;
			try
			{
				if (this.checkBox_condition.Checked)
				{
					if (this.textBox_condition_value.Enabled)
					{
						condition = double.Parse(this.textBox_condition_value.Text);
					}
				}
			}
			catch
			{
				MessageBoxEx.Show(ResLibViewerStrings.Invalid_Condition_entered, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				return;
			}

			// Drawing is suspended and the lock taken before the try, so the finally always
			// releases them in reverse order.
			this.main.SuspendDrawing();
			this.main.EnterLock();

			try
			{
				bool useLevels = true;
				string code;
				string rasterName;
				RasterLayer createdRaster;

				using (ProcessInfo.Create(out var pi, ResLibViewerStrings.Raster_Calculator))
				{
					RasterLayer rasterLayer1 = this.raster1;
					RasterLayer rasterLayer2 = null;
					if (this.radioButton_raster2.Checked && (this.raster2 != null))
					{
						rasterLayer2 = this.raster2;
					}
					// Add is the fallback when none of the other operation radios is checked.
					BasicRasterCalculator.Operation operation = BasicRasterCalculator.Operation.Add;
					if (this.radioButton_Substract.Checked)
					{
						operation = BasicRasterCalculator.Operation.Substract;
					}
					if (this.radioButton_Multiply.Checked)
					{
						operation = BasicRasterCalculator.Operation.Multiply;
					}
					if (this.radioButton_Divide.Checked)
					{
						operation = BasicRasterCalculator.Operation.Divide;
					}
					if (this.radioButton_set.Checked)
					{
						operation = BasicRasterCalculator.Operation.SetTo;
					}
					// Not is the fallback, which also covers the Not entry, since no text test
					// below matches it.
					BasicRasterCalculator.Condition condition1 = BasicRasterCalculator.Condition.Not;
					if (this.comboBox_condition.Text == ResLibViewerStrings.Equals_)
					{
						condition1 = BasicRasterCalculator.Condition.Equals;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.Bigger_than)
					{
						condition1 = BasicRasterCalculator.Condition.BiggerThan;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.Equal_or_bigger_than)
					{
						condition1 = BasicRasterCalculator.Condition.EqualOrBiggerThan;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.Smaller_than)
					{
						condition1 = BasicRasterCalculator.Condition.SmallerThan;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.Equal_or_smaller_than)
					{
						condition1 = BasicRasterCalculator.Condition.EqualOrSmallerThan;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.IsNoData)
					{
						condition1 = BasicRasterCalculator.Condition.IsNoData;
					}
					if (this.comboBox_condition.Text == ResLibViewerStrings.IsNotNoData)
					{
						condition1 = BasicRasterCalculator.Condition.IsNotNoData;
					}

					RasterCalculatorCreator creator = new RasterCalculatorCreator();
					var parameters = new List<RasterCalculatorParameter>();
					// Both operands use cubic resampling; the names "a" and "b" must match the
					// variables used in the expression text built below.
					parameters.Add(createParameter(rasterLayer1, bandIdx1, ResamplingTypes.Cubic, useLevels, "a"));
					if (rasterLayer2 != null)
					{
						parameters.Add(createParameter(rasterLayer2, bandIdx2, ResamplingTypes.Cubic, useLevels, "b"));
					}

					creator.BandSpecificExpressions = true;
					// The output grid's origin, cell size, size and spatial reference come from
					// the chosen extent and the operand rasters.
					var resultingRasterInfo = BasicRasterCalculator.GetResultingRasterInfo(extent, rasterLayer1.RasterLevels.FullRasterInfo, rasterLayer2?.RasterLevels.FullRasterInfo);
					creator.Origin = new Setting<DVector2>(resultingRasterInfo.Origin);
					creator.CellSize = new Setting<DVector2>(resultingRasterInfo.CellSize);
					creator.Size = new Setting<Size>(new Size(resultingRasterInfo.Width, resultingRasterInfo.Height));
					creator.PixelType = new Setting<RasterPixelType>(RasterPixelType.PT_FLOAT);
					creator.NoDataValue = new Setting<double?>(float.MinValue);
					creator.SpatRef = new Setting<ISpatRef>(resultingRasterInfo.SpatRef);
					string operatorCode;
					string secondVariable;
					// The second operand is either the variable "b" or the constant as a literal;
					// for example, Multiply with constant 2 gives "output = a * 2;".
					if (rasterLayer2 != null)
					{
						secondVariable = "b";
					}
					else
					{
						secondVariable = constant.ToString("R", CultureInfo.InvariantCulture);
					}
					switch (operation)
					{
						case BasicRasterCalculator.Operation.Add:
							operatorCode = "output = a + " + secondVariable + ";";
							break;
						case BasicRasterCalculator.Operation.Substract:
							operatorCode = "output = a - " + secondVariable + ";";
							break;
						case BasicRasterCalculator.Operation.Divide:
							operatorCode = "output = a / " + secondVariable + ";";
							break;
						case BasicRasterCalculator.Operation.Multiply:
							operatorCode = "output = a * " + secondVariable + ";";
							break;
						case BasicRasterCalculator.Operation.SetTo:
							operatorCode = "output = " + secondVariable + ";";
							break;
						default:
							throw new NotImplementedException();
					}
					// Wraps the operation so cells that fail the test keep a's value. For example,
					// BiggerThan 10 with Subtract and raster b gives "if (a > 10) output = a - b;
					// else output = a;".
					if (this.checkBox_condition.Checked)
					{
						string conditionCode;
						switch (condition1)
						{
							case BasicRasterCalculator.Condition.Equals:
								conditionCode = "a == " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.BiggerThan:
								conditionCode = "a > " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.EqualOrBiggerThan:
								conditionCode = "a >= " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.SmallerThan:
								conditionCode = "a < " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.EqualOrSmallerThan:
								conditionCode = "a <= " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.Not:
								conditionCode = "a != " + condition.Value.ToString("R", CultureInfo.InvariantCulture);
								break;
							case BasicRasterCalculator.Condition.IsNoData:
								conditionCode = "IsNoData(a)";
								break;
							case BasicRasterCalculator.Condition.IsNotNoData:
								conditionCode = "IsSet(a)";
								break;
							default:
								throw new NotImplementedException();
						}
						operatorCode = $"if ({conditionCode}) {operatorCode} else output = a;";
					}
					// Appended after any condition wrapping, so an infinite quotient (for example
					// a nonzero a divided by 0) becomes NoData on either branch.
					if (operation == BasicRasterCalculator.Operation.Divide)
					{
						operatorCode += System.Environment.NewLine + "if (double.IsNegativeInfinity(output) || double.IsPositiveInfinity(output)) output = NoData;";
					}

					creator.Expressions.Add(new RasterCalculatorExpression(null, operatorCode, parameters, true, 1, true));

					// The saved definition text is the only input RasterLayer.CreateRasterLayer
					// receives below.
					code = creator.Save(null);
				}
				// For example, if raster1's cleaned name is "dem.tif" and the constant text is
				// "5", the name is "Calculation_dem_5". The raw text box content is used, not the
				// parsed value.
				rasterName = "Calculation_" + Path.GetFileNameWithoutExtension(this.raster1.Name.CleanFileName()) + "_";
				if (this.radioButton_raster2.Checked && (this.raster2 != null))
				{
					rasterName += Path.GetFileNameWithoutExtension(this.raster2.Name.CleanFileName());
				}
				else
				{
					rasterName += this.textBox_constant.Text;
				}
				createdRaster = RasterLayer.CreateRasterLayer(code, this.main, rasterName);
				main.AddLayers(createdRaster);
				// When this setting is off, the form stays open for another run.
				if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
				{
					this.Close();
				}
			}
			catch (OperationCanceledException)
			{
				return;
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
				return;
			}
			finally
			{
				this.main.ExitLock();
				this.main.ResumeDrawing();
			}
		}

		private void checkBox_condition_CheckedChanged(object sender, System.EventArgs e)
		{
			this.panel_condition.Enabled = this.checkBox_condition.Checked;
		}

		/// <summary>
		/// Fires on both check and uncheck of the constant radio. The default extent depends on
		/// whether raster2 takes part, so checkExtent reruns.
		/// </summary>
		private void radioButton_constant_CheckedChanged(object sender, System.EventArgs e)
		{
			this.panel_raster.Enabled = !this.radioButton_constant.Checked;
			this.panel_constant.Enabled = this.radioButton_constant.Checked;

			this.checkExtent();
		}

		private void radioButton_set_CheckedChanged(object sender, System.EventArgs e)
		{
			// SetTo assigns the second operand directly, so choosing it switches the operand to
			// the constant.
			if (this.radioButton_set.Checked)
			{
				this.radioButton_constant.Checked = true;
			}
		}

		private void button_SelectRaster1_Click(object sender, System.EventArgs e)
		{
			// The picker offers the raster layers of main's layer group and preselects the current
			// choice; SetRaster1 may still reject the pick.
			var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup,
					   new RasterLayerClassifier(null),
					   null);
			var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.raster1);
			if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
			{
				this.SetRaster1(form.SelectedObject as RasterLayer);
			}
		}

		private void button_SelectRaster2_Click(object sender, System.EventArgs e)
		{
			var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup,
					   new RasterLayerClassifier(null),
					   null);
			var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.raster2);
			if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
			{
				this.SetRaster2(form.SelectedObject as RasterLayer);
			}
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void comboBox_condition_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The no-data tests take no value, so the box is disabled for them, and
			// button_start_Click then leaves condition null.
			this.textBox_condition_value.Enabled = (this.comboBox_condition.Text != ResLibViewerStrings.IsNoData) && (this.comboBox_condition.Text != ResLibViewerStrings.IsNotNoData);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components holds designer-created components such as toolTip1.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicRasterCalculatorForm));
			this.button_start = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnShowHelp = new System.Windows.Forms.Button();
			this.radioButton_Substract = new System.Windows.Forms.RadioButton();
			this.radioButton_Add = new System.Windows.Forms.RadioButton();
			this.radioButton_Divide = new System.Windows.Forms.RadioButton();
			this.radioButton_Multiply = new System.Windows.Forms.RadioButton();
			this.radioButton_set = new System.Windows.Forms.RadioButton();
			this.radioButton_raster2 = new System.Windows.Forms.RadioButton();
			this.radioButton_constant = new System.Windows.Forms.RadioButton();
			this.textBox_constant = new System.Windows.Forms.TextBox();
			this.checkBox_condition = new System.Windows.Forms.CheckBox();
			this.comboBox_condition = new System.Windows.Forms.ComboBox();
			this.textBox_condition_value = new System.Windows.Forms.TextBox();
			this.panel_condition = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.comboBox_band1 = new System.Windows.Forms.ComboBox();
			this.comboBox_band2 = new System.Windows.Forms.ComboBox();
			this.button_SelectRaster1 = new System.Windows.Forms.Button();
			this.textBox_Raster1 = new System.Windows.Forms.TextBox();
			this.button_SelectRaster2 = new System.Windows.Forms.Button();
			this.textBox_Raster2 = new System.Windows.Forms.TextBox();
			this.panel_ifRaster1 = new System.Windows.Forms.Panel();
			this.panel_operations = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.panel_raster = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.panel_constant = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.button_cancel = new System.Windows.Forms.Button();
			this.extentControl1 = new LibViewer.Controls.ExtentControl();
			this.panel_condition.SuspendLayout();
			this.panel_ifRaster1.SuspendLayout();
			this.panel_operations.SuspendLayout();
			this.panel_raster.SuspendLayout();
			this.panel_constant.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_start
			// 
			resources.ApplyResources(this.button_start, "button_start");
			this.button_start.Name = "button_start";
			this.button_start.UseVisualStyleBackColor = true;
			this.button_start.Click += new System.EventHandler(this.button_start_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnShowHelp
			// 
			resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
			this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnShowHelp.FlatAppearance.BorderSize = 0;
			this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnShowHelp.Image = LibViewer.ResLibViewerImages.help_unselected;
			this.btnShowHelp.Name = "btnShowHelp";
			this.btnShowHelp.TabStop = false;
			this.btnShowHelp.UseVisualStyleBackColor = false;
			// 
			// radioButton_Substract
			// 
			resources.ApplyResources(this.radioButton_Substract, "radioButton_Substract");
			this.radioButton_Substract.Checked = true;
			this.radioButton_Substract.Name = "radioButton_Substract";
			this.radioButton_Substract.TabStop = true;
			this.radioButton_Substract.UseVisualStyleBackColor = true;
			// 
			// radioButton_Add
			// 
			resources.ApplyResources(this.radioButton_Add, "radioButton_Add");
			this.radioButton_Add.Name = "radioButton_Add";
			this.radioButton_Add.UseVisualStyleBackColor = true;
			// 
			// radioButton_Divide
			// 
			resources.ApplyResources(this.radioButton_Divide, "radioButton_Divide");
			this.radioButton_Divide.Name = "radioButton_Divide";
			this.radioButton_Divide.UseVisualStyleBackColor = true;
			// 
			// radioButton_Multiply
			// 
			resources.ApplyResources(this.radioButton_Multiply, "radioButton_Multiply");
			this.radioButton_Multiply.Name = "radioButton_Multiply";
			this.radioButton_Multiply.UseVisualStyleBackColor = true;
			// 
			// radioButton_set
			// 
			resources.ApplyResources(this.radioButton_set, "radioButton_set");
			this.radioButton_set.Name = "radioButton_set";
			this.radioButton_set.UseVisualStyleBackColor = true;
			this.radioButton_set.CheckedChanged += new System.EventHandler(this.radioButton_set_CheckedChanged);
			// 
			// radioButton_raster2
			// 
			resources.ApplyResources(this.radioButton_raster2, "radioButton_raster2");
			this.radioButton_raster2.Checked = true;
			this.radioButton_raster2.Name = "radioButton_raster2";
			this.radioButton_raster2.TabStop = true;
			this.radioButton_raster2.UseVisualStyleBackColor = true;
			// 
			// radioButton_constant
			// 
			resources.ApplyResources(this.radioButton_constant, "radioButton_constant");
			this.radioButton_constant.Name = "radioButton_constant";
			this.radioButton_constant.UseVisualStyleBackColor = true;
			this.radioButton_constant.CheckedChanged += new System.EventHandler(this.radioButton_constant_CheckedChanged);
			// 
			// textBox_constant
			// 
			resources.ApplyResources(this.textBox_constant, "textBox_constant");
			this.textBox_constant.Name = "textBox_constant";
			// 
			// checkBox_condition
			// 
			resources.ApplyResources(this.checkBox_condition, "checkBox_condition");
			this.checkBox_condition.Name = "checkBox_condition";
			this.checkBox_condition.UseVisualStyleBackColor = true;
			this.checkBox_condition.CheckedChanged += new System.EventHandler(this.checkBox_condition_CheckedChanged);
			// 
			// comboBox_condition
			// 
			this.comboBox_condition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_condition.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox_condition, "comboBox_condition");
			this.comboBox_condition.Name = "comboBox_condition";
			this.comboBox_condition.SelectedIndexChanged += new System.EventHandler(this.comboBox_condition_SelectedIndexChanged);
			// 
			// textBox_condition_value
			// 
			resources.ApplyResources(this.textBox_condition_value, "textBox_condition_value");
			this.textBox_condition_value.Name = "textBox_condition_value";
			// 
			// panel_condition
			// 
			this.panel_condition.Controls.Add(this.textBox_condition_value);
			this.panel_condition.Controls.Add(this.comboBox_condition);
			resources.ApplyResources(this.panel_condition, "panel_condition");
			this.panel_condition.Name = "panel_condition";
			// 
			// comboBox_band1
			// 
			resources.ApplyResources(this.comboBox_band1, "comboBox_band1");
			this.comboBox_band1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_band1.FormattingEnabled = true;
			this.comboBox_band1.Name = "comboBox_band1";
			// 
			// comboBox_band2
			// 
			resources.ApplyResources(this.comboBox_band2, "comboBox_band2");
			this.comboBox_band2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_band2.FormattingEnabled = true;
			this.comboBox_band2.Name = "comboBox_band2";
			// 
			// button_SelectRaster1
			// 
			resources.ApplyResources(this.button_SelectRaster1, "button_SelectRaster1");
			this.button_SelectRaster1.Image = LibViewer.ResLibViewerImages.select_layer_small;
			this.button_SelectRaster1.Name = "button_SelectRaster1";
			this.button_SelectRaster1.UseVisualStyleBackColor = true;
			this.button_SelectRaster1.Click += new System.EventHandler(this.button_SelectRaster1_Click);
			// 
			// textBox_Raster1
			// 
			resources.ApplyResources(this.textBox_Raster1, "textBox_Raster1");
			this.textBox_Raster1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_Raster1.Name = "textBox_Raster1";
			this.textBox_Raster1.ReadOnly = true;
			// 
			// button_SelectRaster2
			// 
			resources.ApplyResources(this.button_SelectRaster2, "button_SelectRaster2");
			this.button_SelectRaster2.Image = LibViewer.ResLibViewerImages.select_layer_small;
			this.button_SelectRaster2.Name = "button_SelectRaster2";
			this.button_SelectRaster2.UseVisualStyleBackColor = true;
			this.button_SelectRaster2.Click += new System.EventHandler(this.button_SelectRaster2_Click);
			// 
			// textBox_Raster2
			// 
			resources.ApplyResources(this.textBox_Raster2, "textBox_Raster2");
			this.textBox_Raster2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
			this.textBox_Raster2.Name = "textBox_Raster2";
			this.textBox_Raster2.ReadOnly = true;
			// 
			// panel_ifRaster1
			// 
			this.panel_ifRaster1.Controls.Add(this.checkBox_condition);
			this.panel_ifRaster1.Controls.Add(this.panel_condition);
			resources.ApplyResources(this.panel_ifRaster1, "panel_ifRaster1");
			this.panel_ifRaster1.Name = "panel_ifRaster1";
			// 
			// panel_operations
			// 
			this.panel_operations.Controls.Add(this.radioButton_set);
			this.panel_operations.Controls.Add(this.radioButton_Multiply);
			this.panel_operations.Controls.Add(this.radioButton_Substract);
			this.panel_operations.Controls.Add(this.radioButton_Divide);
			this.panel_operations.Controls.Add(this.radioButton_Add);
			resources.ApplyResources(this.panel_operations, "panel_operations");
			this.panel_operations.Name = "panel_operations";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// panel_raster
			// 
			this.panel_raster.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel_raster.Controls.Add(this.label3);
			this.panel_raster.Controls.Add(this.textBox_Raster2);
			this.panel_raster.Controls.Add(this.comboBox_band2);
			this.panel_raster.Controls.Add(this.button_SelectRaster2);
			resources.ApplyResources(this.panel_raster, "panel_raster");
			this.panel_raster.Name = "panel_raster";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// panel_constant
			// 
			this.panel_constant.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panel_constant.Controls.Add(this.label4);
			this.panel_constant.Controls.Add(this.textBox_constant);
			resources.ApplyResources(this.panel_constant, "panel_constant");
			this.panel_constant.Name = "panel_constant";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// button_cancel
			// 
			resources.ApplyResources(this.button_cancel, "button_cancel");
			this.button_cancel.Name = "button_cancel";
			this.button_cancel.UseVisualStyleBackColor = true;
			this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
			// 
			// extentControl1
			// 
			this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.extentControl1, "extentControl1");
			this.extentControl1.Name = "extentControl1";
			// 
			// BasicRasterCalculatorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.extentControl1);
			this.Controls.Add(this.button_cancel);
			this.Controls.Add(this.panel_constant);
			this.Controls.Add(this.radioButton_constant);
			this.Controls.Add(this.panel_raster);
			this.Controls.Add(this.panel_operations);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel_ifRaster1);
			this.Controls.Add(this.button_SelectRaster1);
			this.Controls.Add(this.textBox_Raster1);
			this.Controls.Add(this.comboBox_band1);
			this.Controls.Add(this.radioButton_raster2);
			this.Controls.Add(this.btnShowHelp);
			this.Controls.Add(this.button_start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BasicRasterCalculatorForm";
			this.panel_condition.ResumeLayout(false);
			this.panel_condition.PerformLayout();
			this.panel_ifRaster1.ResumeLayout(false);
			this.panel_ifRaster1.PerformLayout();
			this.panel_operations.ResumeLayout(false);
			this.panel_operations.PerformLayout();
			this.panel_raster.ResumeLayout(false);
			this.panel_raster.PerformLayout();
			this.panel_constant.ResumeLayout(false);
			this.panel_constant.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
