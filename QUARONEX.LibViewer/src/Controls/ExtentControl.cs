/*
 * A WinForms control that lets the user set a rectangular extent in four ways: by typing four
 * coordinates, by dragging a rectangle on the map, by taking a layer's extent, or by resetting to
 * a default. The four text boxes hold the extent as text. SetExtent writes them, raises
 * ExtentChanged and redraws a map outline, and GetExtent parses them back. Values are kept in the
 * control's own spatial reference; extents from the map are projected in, and the outline is
 * projected back into the map's system for drawing. Initialize must run before use, because it
 * wires the drag tool, the map graphic and the cleanup on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
namespace QUARONEX.LibViewer.Controls;

public class ExtentControl : UserControl
{
	/// <summary>
	/// The extent is null when the boxes are empty or cannot be parsed.
	/// </summary>
	public delegate void ExtentChangedEventHandler(object sender, Extent? extent);

	/// <summary>
	/// Supplies the map's spatial reference, graphics list and layers; it stays null until
	/// Initialize runs.
	/// </summary>
	private MapViewerManager main;

	/// <summary>
	/// Restored by the clear button and kept in the control's own spatial reference.
	/// </summary>
	private Extent? defaultExtent;

	private ExtentTool extentTool;

	private ShapeElement extentElement;

	/// <summary>
	/// True only when Initialize got no reference; any assignment through SpatialReference clears
	/// it.
	/// </summary>
	private bool autoSpatialReference;

	/// <summary>
	/// The coordinate system in which the text box values are written and read.
	/// </summary>
	private ISpatRef spatialReference;

	/// <summary>
	/// Optional. Applied to dragged extents and SetSnappedExtentAndDefaultExtent, but not to typed
	/// values.
	/// </summary>
	private Func<Extent, Extent> snapFunc;

	private IContainer components = null;

	private SplitContainer splitContainer1;

	private TableLayoutPanel tblPanel_manualExtent;

	private TextBox textBox_ymax;

	private TextBox textBox_ymin;

	private TextBox textBox_xmax;

	private TextBox textBox_xmin;

	private Label label7;

	private TableLayoutPanel tableLayoutPanel1;

	private Panel panel1;

	private ToolStripEx toolStrip1;

	private ToolStripButton toolStripButton1;

	private ToolStripButton toolStripButton_clear;

	private ToolStripButton toolStripButton_SelectLayer;

	private ToolStripEx miniToolStrip;

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Extent? DefaultExtent
	{
		get
		{
			return defaultExtent;
		}
		set
		{
			defaultExtent = value;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public ISpatRef SpatialReference
	{
		get
		{
			return spatialReference;
		}
		set
		{
			autoSpatialReference = false;
			// Read the boxes before the reference changes, so the old extent is projected from the
			// old system into the new one.
			Extent? prevExtent = GetExtent();
			if (prevExtent.HasValue)
			{
				// This projection has no try, so an exception here propagates before
				// spatialReference is assigned.
				prevExtent = prevExtent.Value.ProjectAtLeastPartOfExtent(spatialReference, value, 21);
			}
			if (defaultExtent.HasValue)
			{
				try
				{
					defaultExtent = defaultExtent.Value.ProjectExtent(spatialReference, value);
				}
				catch
				{
					// A default that cannot be projected is dropped, so Clear then empties the
					// boxes.
					defaultExtent = null;
				}
			}
			// Assigned only after both projections, which still need the old system as their
			// source.
			spatialReference = value;
			// Rewrites the boxes in the new system and notifies listeners of the projected extent.
			SetExtent(prevExtent);
		}
	}

	public event ExtentChangedEventHandler ExtentChanged;

	public ExtentControl()
	{
		InitializeComponent();
		toolStrip1.Renderer = new SystemToolStripRenderer();
	}

	/// <summary>
	/// Must be called before use. A null reference makes the control follow the map's coordinate
	/// system.
	/// </summary>
	public void Initialize(MapViewerManager main, ISpatRef spatialReference = null, Extent? defaultExtent = null, Func<Extent, Extent> snapFunc = null)
	{
		this.main = main;
		if (spatialReference == null)
		{
			autoSpatialReference = true;
			this.spatialReference = this.main.SpatialReference;
			this.main.SpatialReferenceChangedEvent += Main_SpatialReferenceChangedEvent;
		}
		else
		{
			this.spatialReference = spatialReference;
		}
		DefaultExtent = defaultExtent;
		this.snapFunc = snapFunc;
		// The tool is bound to toolStripButton1 and draws with the map's drag rectangle symbology;
		// its events feed extentTool_ExtentChanged.
		extentTool = new ExtentTool(main, toolStripButton1, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, main.ViewingSettings.DragRectangleSymbology, null);
		extentTool.ExtentChanged += extentTool_ExtentChanged;
		extentElement = new ShapeElement("Extent", null, main.FeatureEditingSettings.SketchLineSymbology);
		// Registered with the map so DrawExtent can update its geometry; ExtentControl_Disposed
		// removes it.
		this.main.GraphicElements.Add(extentElement);
		base.Disposed += ExtentControl_Disposed;
		// Runs after extentElement exists, so the default is both shown in the boxes and drawn.
		SetExtent(DefaultExtent);
	}

	public void ActivateExtentTool()
	{
		extentTool.Activate();
	}

	private void Main_SpatialReferenceChangedEvent(MapViewerManager manager, ISpatRef newSpatRef)
	{
		if (autoSpatialReference)
		{
			SpatialReference = newSpatRef;
			// The setter above clears this flag, so it is set again to keep following the map's
			// coordinate system.
			autoSpatialReference = true;
		}
	}

	private void ExtentControl_Disposed(object sender, EventArgs e)
	{
		// This is harmless when the control never subscribed, because removing a handler that was
		// never added does nothing.
		main.SpatialReferenceChangedEvent -= Main_SpatialReferenceChangedEvent;
		extentTool.Dispose();
		main.GraphicElements.Remove(extentElement);
		main.RefreshMaps(MapRefresh.Graphics);
	}

	private void extentTool_ExtentChanged(object sender, Extent extent)
	{
		try
		{
			// The tool reports extents in the map's system, but this control stores and shows them
			// in its own.
			if (!main.SpatialReference.IsEqualOrCannotTransform(spatialReference))
			{
				extent = extent.ProjectExtent(main.SpatialReference, spatialReference);
			}
			if (snapFunc != null)
			{
				extent = snapFunc(extent);
			}
			SetExtent(extent);
		}
		catch (Exception ex)
		{
			GlobalLog.LogError(ex);
			// On failure the boxes are emptied and listeners receive null.
			SetExtent(null);
		}
	}

	public void SetSnappedExtentAndDefaultExtent(Extent? extent)
	{
		// Empty extents are passed through unsnapped.
		if (extent.HasValue && !extent.Value.isEmpty && snapFunc != null)
		{
			extent = snapFunc(extent.Value);
		}
		DefaultExtent = extent;
		SetExtent(extent);
	}

	public void SetExtent(Extent? extent)
	{
		// A null or empty extent clears all four boxes.
		if (extent.HasValue && !extent.Value.isEmpty)
		{
			// "R" round-trips the double, so GetExtent reads back the same value.
			textBox_xmin.Text = extent.Value.Min.X.ToString("R");
			textBox_xmax.Text = extent.Value.Max.X.ToString("R");
			textBox_ymin.Text = extent.Value.Min.Y.ToString("R");
			textBox_ymax.Text = extent.Value.Max.Y.ToString("R");
		}
		else
		{
			TextBox xminBox = textBox_xmin;
			TextBox xmaxBox = textBox_xmax;
			string text;
			// The chained assignment sets every box to the empty string.
			textBox_ymin.Text = (text = (textBox_ymax.Text = string.Empty));
			xmaxBox.Text = text;
			xminBox.Text = text;
		}
		// Listeners get the value passed in, while the drawing below reads it back from the boxes.
		this.ExtentChanged?.Invoke(this, extent);
		DrawExtent();
	}

	public Extent? GetExtent()
	{
		try
		{
			// Arguments are xmin, ymin, xmax, ymax: boxes 10, 30, 20, 40 give Extent(10, 20, 30,
			// 40). Any empty or unparsable box yields null.
			return new Extent(double.Parse(textBox_xmin.Text), double.Parse(textBox_ymin.Text), double.Parse(textBox_xmax.Text), double.Parse(textBox_ymax.Text));
		}
		catch
		{
			return null;
		}
	}

	private void DrawExtent()
	{
		// Before Initialize this is null, so SetExtent then only updates the boxes and raises the
		// event.
		if (extentElement != null)
		{
			Extent? extent = GetExtent();
			if (extent.HasValue)
			{
				try
				{
					// Stored in this control's system but drawn in the map's.
					DMultiPolygon geometry = new DMultiPolygon(extent.Value, spatialReference).To(main.SpatialReference);
					extentElement.geometry = geometry;
				}
				catch (Exception ex)
				{
					// A failed projection shows the error through the manager and hides the
					// outline, leaving the boxes untouched.
					main.ShowMessage(ex.Message, 2000);
					extentElement.geometry = null;
				}
			}
			else
			{
				extentElement.geometry = null;
			}
			// Only the graphics are refreshed, not the map layers.
			main.RefreshMaps(MapRefresh.Graphics);
		}
	}

	private void textBox_Leave(object sender, EventArgs e)
	{
		// A blank or whitespace-only box gives no error, and the extent is still reported as null.
		if (!string.IsNullOrEmpty(((TextBox)sender).Text.Trim()) && !double.TryParse(((TextBox)sender).Text, out var _))
		{
			// The extent is still reported below; with an unparsable box, GetExtent yields null.
			MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, ResLibViewerStrings.Error);
		}
		// This fires on every leave, even when the text did not change.
		this.ExtentChanged?.Invoke(this, GetExtent());
		DrawExtent();
	}

	private void toolStripButton_clear_Click(object sender, EventArgs e)
	{
		// With no default, this empties the boxes and reports null.
		SetExtent(defaultExtent);
	}

	private void toolStripButton_SelectLayer_Click(object sender, EventArgs e)
	{
		// Builds a tree of the layers under the map's root for the selection dialog.
		RootWrappedObjectNode rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.RootLayer, new LayerClassifier());
		SelectFromTreeForm selLayerForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode);
		if (GuiHelpers.ShowDialogEx(selLayerForm) != DialogResult.OK)
		{
			return;
		}
		// Any failure, including projection, is only logged and leaves the current extent
		// unchanged.
		try
		{
			BaseLayer layer = selLayerForm.SelectedObject as BaseLayer;
			// The layer's extent is in the map's system; unlike dragged extents, snapFunc is not
			// applied here.
			Extent mapExt = layer.GetMapExtent().ProjectExtent(main.SpatialReference, spatialReference);
			SetExtent(mapExt);
		}
		catch (Exception ex)
		{
			GlobalLog.LogError(ex);
		}
	}

	private void textBox_KeyPress(object sender, KeyPressEventArgs e)
	{
		if (e.KeyChar == '\r')
		{
			// Enter commits the value the same way as leaving the box.
			textBox_Leave(sender, e);
		}
	}

	/// <summary>
	/// Only the designer components are released here; map cleanup happens in
	/// ExtentControl_Disposed.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Lays out the toolbar on the left of the split and the boxes in a cross on the right: ymax
	/// above, ymin below, xmin left and xmax right of label7. Each box routes KeyPress and Leave to
	/// the handlers above. toolStripButton1 gets no Click handler here, because Initialize hands it
	/// to ExtentTool.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtentControl));
		this.splitContainer1 = new System.Windows.Forms.SplitContainer();
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.panel1 = new System.Windows.Forms.Panel();
		this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
		this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_clear = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_SelectLayer = new System.Windows.Forms.ToolStripButton();
		this.tblPanel_manualExtent = new System.Windows.Forms.TableLayoutPanel();
		this.textBox_ymax = new System.Windows.Forms.TextBox();
		this.textBox_ymin = new System.Windows.Forms.TextBox();
		this.textBox_xmax = new System.Windows.Forms.TextBox();
		this.textBox_xmin = new System.Windows.Forms.TextBox();
		this.label7 = new System.Windows.Forms.Label();
		this.miniToolStrip = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
		((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
		this.splitContainer1.Panel1.SuspendLayout();
		this.splitContainer1.Panel2.SuspendLayout();
		this.splitContainer1.SuspendLayout();
		this.tableLayoutPanel1.SuspendLayout();
		this.panel1.SuspendLayout();
		this.toolStrip1.SuspendLayout();
		this.tblPanel_manualExtent.SuspendLayout();
		this.SuspendLayout();
		resources.ApplyResources(this.splitContainer1, "splitContainer1");
		this.splitContainer1.Name = "splitContainer1";
		this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
		this.splitContainer1.Panel2.Controls.Add(this.tblPanel_manualExtent);
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		resources.ApplyResources(this.panel1, "panel1");
		this.panel1.Controls.Add(this.toolStrip1);
		this.panel1.Name = "panel1";
		this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
		resources.ApplyResources(this.toolStrip1, "toolStrip1");
		this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton_clear,
            this.toolStripButton_SelectLayer});
		this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
		this.toolStrip1.Name = "toolStrip1";
		this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
		this.toolStripButton1.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_rectangle;
		resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
		this.toolStripButton1.Margin = new System.Windows.Forms.Padding(0);
		this.toolStripButton1.Name = "toolStripButton1";
		this.toolStripButton_clear.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_rectangle_clear;
		resources.ApplyResources(this.toolStripButton_clear, "toolStripButton_clear");
		this.toolStripButton_clear.Margin = new System.Windows.Forms.Padding(0);
		this.toolStripButton_clear.Name = "toolStripButton_clear";
		this.toolStripButton_clear.Click += new System.EventHandler(this.toolStripButton_clear_Click);
		this.toolStripButton_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.layer_select;
		resources.ApplyResources(this.toolStripButton_SelectLayer, "toolStripButton_SelectLayer");
		this.toolStripButton_SelectLayer.Margin = new System.Windows.Forms.Padding(0);
		this.toolStripButton_SelectLayer.Name = "toolStripButton_SelectLayer";
		this.toolStripButton_SelectLayer.Click += new System.EventHandler(this.toolStripButton_SelectLayer_Click);
		this.tblPanel_manualExtent.BackColor = System.Drawing.SystemColors.ControlLight;
		resources.ApplyResources(this.tblPanel_manualExtent, "tblPanel_manualExtent");
		this.tblPanel_manualExtent.Controls.Add(this.textBox_ymax, 2, 1);
		this.tblPanel_manualExtent.Controls.Add(this.textBox_ymin, 2, 3);
		this.tblPanel_manualExtent.Controls.Add(this.textBox_xmax, 3, 2);
		this.tblPanel_manualExtent.Controls.Add(this.textBox_xmin, 1, 2);
		this.tblPanel_manualExtent.Controls.Add(this.label7, 2, 2);
		this.tblPanel_manualExtent.Name = "tblPanel_manualExtent";
		resources.ApplyResources(this.textBox_ymax, "textBox_ymax");
		this.textBox_ymax.Name = "textBox_ymax";
		this.textBox_ymax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
		this.textBox_ymax.Leave += new System.EventHandler(this.textBox_Leave);
		resources.ApplyResources(this.textBox_ymin, "textBox_ymin");
		this.textBox_ymin.Name = "textBox_ymin";
		this.textBox_ymin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
		this.textBox_ymin.Leave += new System.EventHandler(this.textBox_Leave);
		resources.ApplyResources(this.textBox_xmax, "textBox_xmax");
		this.textBox_xmax.Name = "textBox_xmax";
		this.textBox_xmax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
		this.textBox_xmax.Leave += new System.EventHandler(this.textBox_Leave);
		resources.ApplyResources(this.textBox_xmin, "textBox_xmin");
		this.textBox_xmin.Name = "textBox_xmin";
		this.textBox_xmin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
		this.textBox_xmin.Leave += new System.EventHandler(this.textBox_Leave);
		resources.ApplyResources(this.label7, "label7");
		this.label7.Name = "label7";
		this.miniToolStrip.AccessibleRole = System.Windows.Forms.AccessibleRole.ButtonDropDownGrid;
		this.miniToolStrip.BackColor = System.Drawing.Color.Transparent;
		this.miniToolStrip.CanOverflow = false;
		resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
		this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		this.miniToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
		this.miniToolStrip.Name = "miniToolStrip";
		this.miniToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		base.Controls.Add(this.splitContainer1);
		base.Name = "ExtentControl";
		this.splitContainer1.Panel1.ResumeLayout(false);
		this.splitContainer1.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
		this.splitContainer1.ResumeLayout(false);
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		this.toolStrip1.ResumeLayout(false);
		this.toolStrip1.PerformLayout();
		this.tblPanel_manualExtent.ResumeLayout(false);
		this.tblPanel_manualExtent.PerformLayout();
		base.ResumeLayout(false);
	}
}
