/*
 * Dockable form that applies raster display settings to a chosen set of raster layers: a
 * standard-deviation stretch factor, whether stretch statistics come from the area of view or the
 * dataset, band combinations, and a channel or time stamp that sets the first band.
 * button_SelectLayer_Click feeds setLayer, which swaps the layer-removal subscriptions, shows the
 * layer names and builds the sorted time-stamp list. Each control handler writes its setting to
 * every selected layer inside a main.Suspension() scope and then calls UpdateRaster to drop layer
 * caches and refresh the maps. ExportToXml and ImportFromXml save and restore the controls and the
 * layer selection by layer GUID.
 */
using System.ComponentModel;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Forms;

public class SetRasterPropsForm : DockableWindow
{
	#region ********** fields **********

	/// <summary>
	/// Viewer manager that supplies the layer tree, the map controls and the refresh calls.
	/// </summary>
	private readonly MapViewerManager main;
	private IContainer components;

	#endregion
	#region ********** private **********
	private Button button_SelectLayer;
	private TextBox textBox_SelectedLayer;
	private NumericUpDown numericUpDownStdDevFactor;
	private Label label1;
	private CheckBox checkBoxAreaOfView;
	private RadioButton radioButtonBandCombo1;
	private RadioButton radioButtonBandCombo2;
	private TextBox textBoxBandCombo1;
	private TextBox textBoxBandCombo2;
	private Panel panel1;
	/// <summary>
	/// Layers the settings apply to; never null, since setLayer turns a null selection into an
	/// empty array.
	/// </summary>
	private RasterLayer[] layers = Array.Empty<RasterLayer>();
	private NumericUpDown numericUpDownChannel1;
	private Label label2;
	private Button button1;
	private Label label_TimeStamp;
	private Button button2;
	/// <summary>
	/// Distinct band times of the selected timeline layers, sorted ascending; rebuilt by setLayer.
	/// </summary>
	private List<DateTime> timeStamps = [];
	/// <summary>
	/// Position in timeStamps; -1 means no time stamp has been chosen since the last layer change.
	/// </summary>
	private int timeStampIndex = -1;
	private TextBox textBoxBandCombo3;
	private RadioButton radioButtonBandCombo3;

	#endregion


	public SetRasterPropsForm(MapViewerManager main) : base("SetRasterProps")
	{
		this.InitializeComponent();
		this.Icon = GuiHelpers.DefaultFormIcon;
		GuiHelpers.CheckTabOrder(this, TabOrderManager.TabScheme.RightThenDown);
		this.main = main;
	}
	/// <summary>
	/// Writes the layer selection only when there is at least one layer, as GUIDs in "d" format
	/// joined by ';'.
	/// </summary>
	public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
	{
		base.ExportToXml(exportSettings, xmlNode);
		if (this.layers is { Length: > 0 })
		{
			XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Layer",
								  String.Join(';', from l in this.layers select l.GetOrCreateGuid().ToString("d")));
		}
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "StdDevFactor", numericUpDownStdDevFactor.Value);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "AreaOfView", checkBoxAreaOfView.Checked);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "BandCombo1", this.textBoxBandCombo1.Text);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "BandCombo2", this.textBoxBandCombo2.Text);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "BandCombo3", this.textBoxBandCombo3.Text);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Channel", numericUpDownChannel1.Value);
	}
	/// <summary>
	/// Works only with LayerExportImportSettings, reusing the form from the matching command; other
	/// settings yield null. BandCombo3, Channel and Layer are optional, and any value that fails to
	/// import leaves its control unchanged.
	/// </summary>
	public static SetRasterPropsForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		if (importSettings is LayerExportImportSettings layerExportImportSettings)
		{
			var form = layerExportImportSettings.Main.GetMatchingCommand<SetRasterPropsCommand>()?.GetOrCreateForm();
			if (form != null)
			{
				decimal stdDev = 2;
				// Setting a control fires its change handler, which applies the value to the
				// layers the form holds right now. Layer is restored last, so these values act on
				// the previous selection.
				if (XmlHelper.importValue(importSettings, xmlNode, "StdDevFactor", ref stdDev, errorLogger))
				{
					form.numericUpDownStdDevFactor.Value = stdDev;
				}
				var aoview = false;
				if (XmlHelper.importValue(importSettings, xmlNode, "AreaOfView", ref aoview, errorLogger))
				{
					form.checkBoxAreaOfView.Checked = aoview;
				}
				var bandCombo = "1;2;3";
				if (XmlHelper.importValue(importSettings, xmlNode, "BandCombo1", ref bandCombo, errorLogger))
				{
					form.textBoxBandCombo1.Text = bandCombo;
				}
				bandCombo = "3;2;1";
				if (XmlHelper.importValue(importSettings, xmlNode, "BandCombo2", ref bandCombo, errorLogger))
				{
					form.textBoxBandCombo2.Text = bandCombo;
				}
				var bandCombo3 = "4;3;2";
				if (XmlHelper.importOptionalValue(importSettings, xmlNode, "BandCombo3", ref bandCombo3, errorLogger))
				{
					form.textBoxBandCombo3.Text = bandCombo3;
				}
				var channel = 1.0m;
				if (XmlHelper.importOptionalValue(importSettings, xmlNode, "Channel", ref channel, errorLogger))
				{
					form.numericUpDownChannel1.Value = channel;
				}
				string? layers = null;
				if (XmlHelper.importOptionalValue(importSettings, xmlNode, "Layer", ref layers, errorLogger)
				    && layers != null)
				{
					// GUIDs that match no raster layer become null and are dropped, so a missing
					// layer shortens the selection instead of failing it.
					form.setLayer(layers.Split(';').Select(l => layerExportImportSettings.Main.GetFirstLayer<RasterLayer>(Guid.ParseExact(l, "d")))
										.Where(l => l != null).ToArray());
				}
			}
			return form;
		}
		return null;
	}

	#region ********** public **********
	public void DecreaseTimeStamp()
	{
		this.button1_Click(null, null);
	}
	public void IncreaseTimeStamp()
	{
		this.button2_Click(null, null);
	}
	/// <summary>
	/// Clamps to Maximum instead of stepping past it, because NumericUpDown rejects a Value outside
	/// its range. The value change then sets Band1 through numericUpDownChannel1_ValueChanged.
	/// </summary>
	public void IncreaseChannel()
	{
		if (this.numericUpDownChannel1.Value + this.numericUpDownChannel1.Increment>this.numericUpDownChannel1.Maximum)
		{
			this.numericUpDownChannel1.Value = this.numericUpDownChannel1.Maximum;
		}
		else
		{
			this.numericUpDownChannel1.Value += this.numericUpDownChannel1.Increment;
		}
	}
	/// <summary>
	/// Clamps to Minimum in the same way as IncreaseChannel.
	/// </summary>
	public void DecreaseChannel()
	{
		if (this.numericUpDownChannel1.Value - this.numericUpDownChannel1.Increment < this.numericUpDownChannel1.Minimum)
		{
			this.numericUpDownChannel1.Value = this.numericUpDownChannel1.Minimum;
		}
		else
		{
			this.numericUpDownChannel1.Value -= this.numericUpDownChannel1.Increment;
		}
	}
	/// <summary>
	/// Same clamping as IncreaseChannel; the change handler applies the new factor to all layers.
	/// </summary>
	public void IncreaseStdDevFactor()
	{
		if (this.numericUpDownStdDevFactor.Value + this.numericUpDownStdDevFactor.Increment>this.numericUpDownStdDevFactor.Maximum)
		{
			this.numericUpDownStdDevFactor.Value = this.numericUpDownStdDevFactor.Maximum;
		}
		else
		{
			this.numericUpDownStdDevFactor.Value += this.numericUpDownStdDevFactor.Increment;
		}
	}
	public void DecreaseStdDevFactor()
	{
		if (this.numericUpDownStdDevFactor.Value - this.numericUpDownStdDevFactor.Increment < this.numericUpDownStdDevFactor.Minimum)
		{
			this.numericUpDownStdDevFactor.Value = this.numericUpDownStdDevFactor.Minimum;
		}
		else
		{
			this.numericUpDownStdDevFactor.Value -= this.numericUpDownStdDevFactor.Increment;
		}
	}
	public void ToggleAreaOfView()
	{
		this.checkBoxAreaOfView.Checked = !this.checkBoxAreaOfView.Checked;
	}
	/// <summary>
	/// Switches only between combos 1 and 2; if combo 3 is checked, combo 1 becomes checked. The
	/// checked radio button's handler then applies its band text.
	/// </summary>
	public void ToggleBandCombo()
	{
		// ReSharper disable once ConvertIfStatementToConditionalTernaryExpression
		if (this.radioButtonBandCombo1.Checked)
		{
			this.radioButtonBandCombo2.Checked = true;
		}
		else
		{
			this.radioButtonBandCombo1.Checked = true;
		}

		// Moves focus off a radio button so that it no longer holds keyboard focus after the
		// toggle.
		if (this.ActiveControl is RadioButton)
		{
			this.ActiveControl = null;
		}
	}
	#endregion

	#region ********** private **********

	/// <summary>
	/// Shows only raster layers, preselects the current selection and allows any count from zero
	/// up. Cancelling leaves the selection as it was.
	/// </summary>
	private void button_SelectLayer_Click(object? sender, EventArgs e)
	{
		var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new Helpers.WrappedLayerClassifiers.RasterLayerClassifier());
		var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.MultiSelect, 0, int.MaxValue, this.layers);
		// ReSharper disable once ConvertIfStatementToSwitchStatement
		if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
		{
			if (form.SelectedObjects == null)
			{
				this.setLayer(null);
			}
			else
			{
				this.setLayer(form.SelectedObjects.Cast<RasterLayer>().ToArray());
			}
		}
	}
	/// <summary>
	/// Unsubscribes the old layers before replacing the array and subscribes the new ones, so
	/// removal events come only from selected layers. Also resets the time-stamp index and label,
	/// because the old index has no meaning in the new list.
	/// </summary>
	private void setLayer(RasterLayer[]? rasterLayers)
	{
		this.layers.ForEach(l => l.LayerRemovingEvent -= this.layerRemoving);
		this.layers = rasterLayers ?? [];
		this.layers.ForEach(l => l.LayerRemovingEvent += this.layerRemoving);
		this.textBox_SelectedLayer.Text = String.Join("; ", from l in this.layers select l.Name);
		this.timeStampIndex = -1;
		UniqueList<DateTime> allTimes = new();
		foreach (var layer in this.layers)
		{
			// Only layers flagged for the timeline add times; UniqueList keeps a time shared by
			// two layers once.
			if (layer.UseForTimeLine)
			{
				var times = layer.GetBandTimes();
				if (times.Count>0)
				{
					allTimes.AddRange(times.Keys);
				}
			}
		}

		this.timeStamps = allTimes.Order().ToList();
		this.label_TimeStamp.Text = "Set TimeStamp";
	}
	/// <summary>
	/// Rebuilds the selection without the layer being removed, which also unsubscribes it and
	/// rebuilds the time list.
	/// </summary>
	private void layerRemoving(object? sender, EventArgs e)
	{
		this.setLayer((from l in this.layers where l != sender select l).ToArray());
	}
	/// <summary>
	/// Changing the factor also forces the standard-deviation stretch on every layer.
	/// </summary>
	private void numericUpDownStdDevFactor_ValueChanged(object? sender, EventArgs e)
	{
		using (this.main.Suspension())
		{
			this.layers.ForEach(l =>
								{
									l.StretchType = StretchType.StandardDeviation;
									l.StandardDeviationFactor = (double)this.numericUpDownStdDevFactor.Value;
								});
			this.UpdateRaster();
		}
	}
	private void checkBoxAreaOfView_CheckedChanged(object? sender, EventArgs e)
	{
		using (this.main.Suspension())
		{
			// Turns on the standard-deviation stretch only for layers with no stretch; other
			// stretch types are kept.
			this.layers.ForEach(l =>
								{
									if (l.StretchType == StretchType.None)
									{
										l.StretchType = StretchType.StandardDeviation;
									}
									l.StretchStatsType = this.checkBoxAreaOfView.Checked ? StretchStatsType.AreaOfView : StretchStatsType.Dataset;
								});
			this.UpdateRaster();
		}
	}
	/// <summary>
	/// Assigns the parts in order to Band1 to Band4; bands beyond the number of parts stay
	/// unchanged. For example, "4;3;2" sets Band1=4, Band2=3, Band3=2 and leaves Band4 unchanged.
	/// </summary>
	private void setCombo(string[] combo)
	{
		using (this.main.Suspension())
		{
			if (combo.Length>0)
			{
				this.layers.ForEach(l => l.Band1 = combo[0]);
			}
			if (combo.Length>1)
			{
				this.layers.ForEach(l => l.Band2 = combo[1]);
			}
			if (combo.Length>2)
			{
				this.layers.ForEach(l => l.Band3 = combo[2]);
			}
			if (combo.Length>3)
			{
				this.layers.ForEach(l => l.Band4 = combo[3]);
			}
			this.UpdateRaster();
		}
	}

	/// <summary>
	/// Runs only for the newly checked button; any exception is logged rather than raised out of
	/// the UI event.
	/// </summary>
	private void radioButtonBandCombo1_CheckedChanged(object? sender, EventArgs e)
	{
		try
		{
			if (this.radioButtonBandCombo1.Checked)
			{
				this.setCombo(this.textBoxBandCombo1.Text.Split(';'));
			}
		}
		catch (Exception a)
		{
			GlobalLog.LogError(a);
		}
	}
	private void radioButtonBandCombo2_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if (this.radioButtonBandCombo2.Checked)
			{
				this.setCombo(this.textBoxBandCombo2.Text.Split(';'));
			}
		}
		catch (Exception a)
		{
			GlobalLog.LogError(a);
		}
	}
	private void radioButtonBandCombo3_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if (this.radioButtonBandCombo3.Checked)
			{
				this.setCombo(this.textBoxBandCombo3.Text.Split(';'));
			}
		}
		catch (Exception a)
		{
			GlobalLog.LogError(a);
		}
	}

	/// <summary>
	/// Clears each layer's cache before refreshing, so the maps redraw with the new band and
	/// stretch settings, then refreshes the properties form and every map.
	/// </summary>
	private void UpdateRaster()
	{
		this.layers.ForEach(l => l.RemoveLayerCache());
		this.layers.ForEach(l => l.UpdatePropertyVisibility());
		this.main.RefreshSelectedLayersPropertiesForm();
		this.main.RefreshMaps(MapRefresh.Graphics | MapRefresh.PostProcessing | MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground
							  | MapRefresh.Background | MapRefresh.HeightBuffer | MapRefresh.MapExtent | MapRefresh.MapComposition | MapRefresh.DelayedDrawing);
	}

	/// <summary>
	/// Enter reapplies edited text only while its combo is the active one.
	/// </summary>
	private void textBoxBandCombo1_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Enter && this.radioButtonBandCombo1.Checked)
		{
			this.setCombo(this.textBoxBandCombo1.Text.Split(';'));
		}
	}
	private void textBoxBandCombo2_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Enter && this.radioButtonBandCombo2.Checked)
		{
			this.setCombo(this.textBoxBandCombo2.Text.Split(';'));
		}
	}
	private void textBoxBandCombo3_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Enter && this.radioButtonBandCombo3.Checked)
		{
			this.setCombo(this.textBoxBandCombo3.Text.Split(';'));
		}
	}

	/// <summary>
	/// Sets just Band1 to the channel number, e.g. 5 gives Band1 = "5".
	/// </summary>
	private void numericUpDownChannel1_ValueChanged(object sender, EventArgs e)
	{
		this.setCombo([this.numericUpDownChannel1.Value.ToString()]);
	}

	/// <summary>
	/// Steps back with wrap-around: from 0 or -1 it jumps to the last time stamp, e.g. index 2 of 3
	/// stamps. With no stamps the index becomes -1 and setTimeStamp does nothing.
	/// </summary>
	private void button1_Click(object? sender, EventArgs e)
	{
		if (this.timeStampIndex>0)
		{
			this.timeStampIndex--;
		}
		else
		{
			this.timeStampIndex = this.timeStamps.Count - 1;
		}

		this.setTimeStamp();
	}

	/// <summary>
	/// Steps forward with wrap-around: from the last stamp or from -1 the next index is 0. With no
	/// stamps the index becomes 0, which setTimeStamp rejects.
	/// </summary>
	private void button2_Click(object? sender, EventArgs e)
	{
		if (this.timeStampIndex < this.timeStamps.Count-1)
		{
			this.timeStampIndex++;
		}
		else
		{
			this.timeStampIndex = 0;
		}

		this.setTimeStamp();
	}

	/// <summary>
	/// Looks up the chosen time in each layer's band times and sets Band1 to the matching
	/// zero-based index plus one. Layers without that time keep their band.
	/// </summary>
	private void setTimeStamp()
	{
		if (this.timeStampIndex >= 0 && this.timeStampIndex < this.timeStamps.Count)
		{
			var ts = this.timeStamps[this.timeStampIndex];
			this.label_TimeStamp.Text = ts.ToString("yyyy-MM-dd HH:mm:ss");
			using (this.main.Suspension())
			{
				foreach (var mapControl in main.MapControls)
				{
					foreach (var layer in this.layers)
					{
						if (layer.GetBandTimes().TryGetValue(ts, out var index))
						{
							layer.Band1 = (index + 1).ToString();
						}
					}
				}
				this.UpdateRaster();
			}
		}
	}

	/// <summary>
	/// Frees the designer components before the base class disposes the form.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	/// <summary>
	/// Creates the controls, applies their localized resources and wires each change, key and click
	/// handler used above. Setting HideOnClose makes closing hide the window, so the form and its
	/// layer subscriptions stay alive.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(SetRasterPropsForm));
		this.button_SelectLayer = new System.Windows.Forms.Button();
		this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
		this.numericUpDownStdDevFactor = new System.Windows.Forms.NumericUpDown();
		this.label1 = new System.Windows.Forms.Label();
		this.checkBoxAreaOfView = new System.Windows.Forms.CheckBox();
		this.radioButtonBandCombo1 = new System.Windows.Forms.RadioButton();
		this.radioButtonBandCombo2 = new System.Windows.Forms.RadioButton();
		this.textBoxBandCombo1 = new System.Windows.Forms.TextBox();
		this.textBoxBandCombo2 = new System.Windows.Forms.TextBox();
		this.panel1 = new System.Windows.Forms.Panel();
		this.textBoxBandCombo3 = new System.Windows.Forms.TextBox();
		this.radioButtonBandCombo3 = new System.Windows.Forms.RadioButton();
		this.button2 = new System.Windows.Forms.Button();
		this.button1 = new System.Windows.Forms.Button();
		this.label_TimeStamp = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.numericUpDownChannel1 = new System.Windows.Forms.NumericUpDown();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownStdDevFactor)).BeginInit();
		this.panel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel1)).BeginInit();
		this.SuspendLayout();
		// 
		// button_SelectLayer
		// 
		resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
		this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
		this.button_SelectLayer.Name = "button_SelectLayer";
		this.button_SelectLayer.UseVisualStyleBackColor = true;
		this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
		// 
		// textBox_SelectedLayer
		// 
		resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
		this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
		this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
		this.textBox_SelectedLayer.ReadOnly = true;
		// 
		// numericUpDownStdDevFactor
		// 
		resources.ApplyResources(this.numericUpDownStdDevFactor, "numericUpDownStdDevFactor");
		this.numericUpDownStdDevFactor.DecimalPlaces = 2;
		this.numericUpDownStdDevFactor.Increment = new decimal(new int[] {
            3,
            0,
            0,
            65536});
		this.numericUpDownStdDevFactor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
		this.numericUpDownStdDevFactor.Name = "numericUpDownStdDevFactor";
		this.numericUpDownStdDevFactor.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
		this.numericUpDownStdDevFactor.ValueChanged += new System.EventHandler(this.numericUpDownStdDevFactor_ValueChanged);
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// checkBoxAreaOfView
		// 
		resources.ApplyResources(this.checkBoxAreaOfView, "checkBoxAreaOfView");
		this.checkBoxAreaOfView.Name = "checkBoxAreaOfView";
		this.checkBoxAreaOfView.UseVisualStyleBackColor = true;
		this.checkBoxAreaOfView.CheckedChanged += new System.EventHandler(this.checkBoxAreaOfView_CheckedChanged);
		// 
		// radioButtonBandCombo1
		// 
		resources.ApplyResources(this.radioButtonBandCombo1, "radioButtonBandCombo1");
		this.radioButtonBandCombo1.Name = "radioButtonBandCombo1";
		this.radioButtonBandCombo1.TabStop = true;
		this.radioButtonBandCombo1.UseVisualStyleBackColor = true;
		this.radioButtonBandCombo1.CheckedChanged += new System.EventHandler(this.radioButtonBandCombo1_CheckedChanged);
		// 
		// radioButtonBandCombo2
		// 
		resources.ApplyResources(this.radioButtonBandCombo2, "radioButtonBandCombo2");
		this.radioButtonBandCombo2.Name = "radioButtonBandCombo2";
		this.radioButtonBandCombo2.TabStop = true;
		this.radioButtonBandCombo2.UseVisualStyleBackColor = true;
		this.radioButtonBandCombo2.CheckedChanged += new System.EventHandler(this.radioButtonBandCombo2_CheckedChanged);
		// 
		// textBoxBandCombo1
		// 
		resources.ApplyResources(this.textBoxBandCombo1, "textBoxBandCombo1");
		this.textBoxBandCombo1.Name = "textBoxBandCombo1";
		this.textBoxBandCombo1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxBandCombo1_KeyDown);
		// 
		// textBoxBandCombo2
		// 
		resources.ApplyResources(this.textBoxBandCombo2, "textBoxBandCombo2");
		this.textBoxBandCombo2.Name = "textBoxBandCombo2";
		this.textBoxBandCombo2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxBandCombo2_KeyDown);
		// 
		// panel1
		// 
		resources.ApplyResources(this.panel1, "panel1");
		this.panel1.Controls.Add(this.textBoxBandCombo3);
		this.panel1.Controls.Add(this.radioButtonBandCombo3);
		this.panel1.Controls.Add(this.button2);
		this.panel1.Controls.Add(this.button1);
		this.panel1.Controls.Add(this.label_TimeStamp);
		this.panel1.Controls.Add(this.label2);
		this.panel1.Controls.Add(this.numericUpDownChannel1);
		this.panel1.Controls.Add(this.textBoxBandCombo2);
		this.panel1.Controls.Add(this.textBoxBandCombo1);
		this.panel1.Controls.Add(this.radioButtonBandCombo2);
		this.panel1.Controls.Add(this.radioButtonBandCombo1);
		this.panel1.Controls.Add(this.checkBoxAreaOfView);
		this.panel1.Controls.Add(this.label1);
		this.panel1.Controls.Add(this.numericUpDownStdDevFactor);
		this.panel1.Controls.Add(this.textBox_SelectedLayer);
		this.panel1.Controls.Add(this.button_SelectLayer);
		this.panel1.Name = "panel1";
		// 
		// textBoxBandCombo3
		// 
		resources.ApplyResources(this.textBoxBandCombo3, "textBoxBandCombo3");
		this.textBoxBandCombo3.Name = "textBoxBandCombo3";
		this.textBoxBandCombo3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxBandCombo3_KeyDown);
		// 
		// radioButtonBandCombo3
		// 
		resources.ApplyResources(this.radioButtonBandCombo3, "radioButtonBandCombo3");
		this.radioButtonBandCombo3.Name = "radioButtonBandCombo3";
		this.radioButtonBandCombo3.TabStop = true;
		this.radioButtonBandCombo3.UseVisualStyleBackColor = true;
		this.radioButtonBandCombo3.CheckedChanged += new System.EventHandler(this.radioButtonBandCombo3_CheckedChanged);
		// 
		// button2
		// 
		resources.ApplyResources(this.button2, "button2");
		this.button2.Name = "button2";
		this.button2.UseVisualStyleBackColor = true;
		this.button2.Click += new System.EventHandler(this.button2_Click);
		// 
		// button1
		// 
		resources.ApplyResources(this.button1, "button1");
		this.button1.Name = "button1";
		this.button1.UseVisualStyleBackColor = true;
		this.button1.Click += new System.EventHandler(this.button1_Click);
		// 
		// label_TimeStamp
		// 
		resources.ApplyResources(this.label_TimeStamp, "label_TimeStamp");
		this.label_TimeStamp.Name = "label_TimeStamp";
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// numericUpDownChannel1
		// 
		resources.ApplyResources(this.numericUpDownChannel1, "numericUpDownChannel1");
		this.numericUpDownChannel1.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
		this.numericUpDownChannel1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
		this.numericUpDownChannel1.Name = "numericUpDownChannel1";
		this.numericUpDownChannel1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
		this.numericUpDownChannel1.ValueChanged += new System.EventHandler(this.numericUpDownChannel1_ValueChanged);
		// 
		// SetRasterPropsForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.panel1);
		this.HideOnClose = true;
		this.Name = "SetRasterPropsForm";
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownStdDevFactor)).EndInit();
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownChannel1)).EndInit();
		this.ResumeLayout(false);
	}

	#endregion
}
