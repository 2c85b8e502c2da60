/*
 * A WinForms control for placing one 3D point graphic. Coordinates typed into the X/Y/Z spinners,
 * or passed in through SetPosition, feed a PointLayer, and setProperties copies the name,
 * position, height and symbology onto it. Initialize fixes one of two modes. With
 * addPointImmediately set, every map pick adds a new layer to the map at once. Otherwise the layer
 * is only drawn as a temporary graphic element until Create adds it to the map, optionally sending
 * it to other users. Symbol, icon and label choices start from the main viewer's stored point
 * symbology and can be written back to it when the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Helpers;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace QUARONEX.LibViewer.View3D.Controls
{
  public class GraphicsCreationUserControl : UserControl
  {
    /// <summary>
    /// Set by Initialize; almost every handler reads it, so Initialize has to run before the
    /// control is used.
    /// </summary>
    private View3DSession session;
    private Action infoChangedAction;
    /// <summary>
    /// Chosen once in Initialize. It decides whether layers go straight onto the map or are
    /// previewed through drawableElement first.
    /// </summary>
    private bool addPointImmediately;
    /// <summary>
    /// The layer currently being edited. It is null before the first coordinate is set, after
    /// Create hands it to the map, and after the user removes it from the map in immediate mode.
    /// </summary>
    private PointLayer pointLayer;
    /// <summary>
    /// Used only in preview mode. It wraps pointLayer so the 3D viewer draws the layer before it is
    /// added to the map.
    /// </summary>
    private TempLayerElement drawableElement;
    /// <summary>
    /// Raised while SetPosition writes all three spinners, so their ValueChanged events don't each
    /// rebuild the layer.
    /// </summary>
    private bool ignoreCoordinateChange;
    /// <summary>
    /// Starts true so that checkbox changes made while Initialize runs resetSymbology don't redraw
    /// or touch a layer. Initialize clears it in its finally block.
    /// </summary>
    private bool ignoreCheckedChanges = true;
    /// <summary>
    /// True when the generated 2D symbol had to fall back to the default because Symbol3D had no
    /// Preview yet. setProperties regenerates the symbol once the Preview exists.
    /// </summary>
    private bool wasMissingPreview;

    /// <summary>
    /// The private setters are only assigned through the Set* methods and resetSymbology.
    /// Initialize replaces these defaults with the stored ones.
    /// </summary>
    public MultiPointSymbol3D Symbol3D { get; private set; } = MultiPointSymbol3D.Default;
    public MultiPointSymbol CustomSymbol { get; private set; } = MultiPointSymbol.Default;
    public LabelPlacement3D LabelPlacement { get; private set; } = LabelPlacement3D.Default;
    public Labeling Labeling { get; private set; } = Labeling.Default;

    public GraphicsCreationUserControl()
    {
      this.InitializeComponent();
      this.Disposed += this.OnDisposed;
    }

    /// <summary>
    /// Order matters here. session is stored before the multi-user handler runs. resetSymbology
    /// loads the symbology before the name is made unique. Create stays disabled because no layer
    /// exists yet.
    /// </summary>
    public void Initialize(View3DSession session, Action infoChangedAction, bool addPointImmediately)
    {
      this.ignoreCheckedChanges = true;
      try
      {
        this.session = session;
        this.infoChangedAction = infoChangedAction;
        this.addPointImmediately = addPointImmediately;

        this.session.MultiUserChanged += this.SessionOnMultiUserChanged;
        // Called once directly so the send-to-others checkbox matches the current multi-user state
        // without waiting for the event.
        this.SessionOnMultiUserChanged();

        this.txtName.Text = this.session.Main.SuggestLayerName(ResLibViewerStrings._3D_Point);
        // A missing spatial reference is treated like a geographic one, so the degree-style
        // precision is used.
        if (this.session.Main.SpatialReference?.IsGeographic() ?? true)
        {
          this.numX.DecimalPlaces = this.numY.DecimalPlaces = 7; // => 1 cm, at least at equator
          this.numX.Increment = this.numY.Increment = new decimal(1, 0, 0, false, 4); // 10^-4
        }
        else
        {
          this.numX.DecimalPlaces = this.numY.DecimalPlaces = 3; // => 1 mm
          this.numX.Increment = this.numY.Increment = decimal.One;
        }

        this.resetSymbology();
        this.checkUniqueLayerName();
        this.setCreateEnabled(false);

        // not useful when this dialog is a child of a form because then always the help of this control is displayed
        if (infoChangedAction == null)
          HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        else
          this.btnShowHelp.Visible = false;
        
        // Immediate mode shows Close, Use-as-default and Reset. Preview mode shows only Create.
        this.btnCreate.Visible = !this.addPointImmediately;
        this.buttonClose.Visible = this.addPointImmediately;
        this.checkBoxUseAsDefault.Visible = this.addPointImmediately;
        this.buttonReset.Visible = this.addPointImmediately;
      }
      finally
      {
        this.ignoreCheckedChanges = false;
      }
    }

    /// <summary>
    /// Sending to other users is offered only in preview mode and only while the session has a
    /// Client. The host is notified through infoChangedAction in both cases.
    /// </summary>
    private void SessionOnMultiUserChanged()
    {
      this.chkSendToOtherUsers.Visible = !this.addPointImmediately && this.session.Client != null;
      this.infoChangedAction?.Invoke();
    }

    /// <summary>
    /// Removes the temporary preview element. In immediate mode the layer stays on the map and only
    /// the removal handler is detached. In preview mode the unsaved layer gets View3DStopped.
    /// </summary>
    private void OnDisposed(object sender, EventArgs e)
    {
      this.session.MultiUserChanged -= this.SessionOnMultiUserChanged;

      if (this.drawableElement != null)
      {
        this.session.Viewer.GraphicElements.Remove(this.drawableElement);
        this.session.Viewer.RequestRender();
        this.drawableElement = null;
      }

      if (this.pointLayer != null)
      {
        if (this.addPointImmediately)
          this.pointLayer.LayerRemovingEvent -= this.PointLayer_OnLayerRemovingEvent;
        else
          this.pointLayer.View3DStopped();
        this.pointLayer = null;
      }
    }

    /// <summary>
    /// Runs when the user deletes the layer from the map. Dropping the reference makes the next
    /// spinner edit create a fresh layer instead of editing the removed one.
    /// </summary>
    private void PointLayer_OnLayerRemovingEvent(object sender, EventArgs e)
    {
      this.pointLayer = null;
      this.setCreateEnabled(false);
    }

    /// <summary>
    /// Each value is rounded to its spinner's DecimalPlaces with AwayFromZero. For example, 1.0005
    /// with 3 places becomes 1.001. A value outside the spinner's Minimum/Maximum makes
    /// NumericUpDown throw ArgumentOutOfRangeException.
    /// </summary>
    public void SetPosition(DVector3 vec3)
    {
      this.ignoreCoordinateChange = true;
      try
      {
        this.numX.Value = decimal.Round((decimal) vec3.X, this.numX.DecimalPlaces, MidpointRounding.AwayFromZero);
        this.numY.Value = decimal.Round((decimal) vec3.Y, this.numY.DecimalPlaces, MidpointRounding.AwayFromZero);

        this.numZ.Value = decimal.Round((decimal) vec3.Z, this.numZ.DecimalPlaces, MidpointRounding.AwayFromZero);
      }
      finally
      {
        this.ignoreCoordinateChange = false;
      }
      // Passing true always starts a new layer, so each map pick places a separate point.
      this.coordinateSet(true);
    }

    private void coordinateChanged(object sender, EventArgs e)
    {
      if (!this.ignoreCoordinateChange)
        this.coordinateSet(false);
    }

    /// <summary>
    /// A map pick, or an edit made while no layer exists, creates a layer. A spinner edit on an
    /// existing layer only updates it.
    /// </summary>
    private void coordinateSet(bool inMap)
    {
      if (this.pointLayer == null || inMap)
        this.createNewLayer();
      else
        this.setProperties();
    }

    /// <summary>
    /// The 2D symbol built from Symbol3D's preview image by updateGeneratedMultiPointSymbol.
    /// CurrentSymbol uses it while UseCustomSymbol is false.
    /// </summary>
    private MultiPointSymbol generatedSymbol { get; set; }

    /// <summary>
    /// The part argument is unused; it keeps the signature usable with RegisterHandler. The icon
    /// and label previews depend on CurrentSymbol, so they are redrawn only when the generated
    /// symbol is the one in use.
    /// </summary>
    public void SetSymbol3D(SymbologyPart part, MultiPointSymbol3D value)
    {
      this.Symbol3D = value;
      this.updateGeneratedMultiPointSymbol();

      var cacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
      // prefetch and draw preview
      this.drawSymbolPreview(cacheInstance);
      if (!this.UseCustomSymbol)
      {
        this.drawIconPreview(cacheInstance);
        this.drawLabelPreview(cacheInstance);
      }

      this.setProperties();
    }

    public bool UseCustomSymbol { get; private set; }
    /// <summary>
    /// Passing false keeps customSymbol stored but switches CurrentSymbol back to the generated
    /// one. btnResetIcon relies on this.
    /// </summary>
    public void SetCustomSymbol(MultiPointSymbol customSymbol, bool useCustomSymbol)
    {
      this.CustomSymbol = customSymbol;
      this.UseCustomSymbol = useCustomSymbol;
      var cacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
      // prefetch and draw preview
      this.drawIconPreview(cacheInstance);
      this.drawLabelPreview(cacheInstance);

      this.setButtonStates();
      this.setProperties();
    }
    public MultiPointSymbol CurrentSymbol => this.UseCustomSymbol ? this.CustomSymbol : this.generatedSymbol;

    /// <summary>
    /// setButtonStates runs last because the labeling button's state depends on the new placement
    /// type.
    /// </summary>
    public void SetLabelPlacement(SymbologyPart part, LabelPlacement3D value)
    {
      this.LabelPlacement = value;
      this.drawLabelPreview(SymbolCacheInstance.DefaultSymbolCacheInstance);
      this.setProperties();
      this.setButtonStates();
    }

    public void SetLabeling(SymbologyPart part, Labeling value)
    {
      this.Labeling = value;
      this.drawLabelPreview(SymbolCacheInstance.DefaultSymbolCacheInstance);
      this.setProperties();
    }

    /// <summary>
    /// The bitmap is 2 pixels smaller than the panel in each direction to leave room for the
    /// FixedSingle border. For example, a 34x34 panel gets a 32x32 preview.
    /// </summary>
    private void drawIconPreview(SymbolCacheInstance cacheInstance)
    {
      var size = this.panelIcon.Size - new Size(2, 2);
      var bmp = new Bitmap(size.Width, size.Height);
      var gr = Graphics.FromImage(bmp);
      this.CurrentSymbol.DrawPreview(cacheInstance, gr, new Rectangle(0, 0, size.Width, size.Height), GuiHelpers.DisplayDpi);
      gr.Dispose();
      this.panelIcon.BackgroundImage = bmp;
    }

    private void drawSymbolPreview(SymbolCacheInstance cacheInstance)
    {
      var size = this.panelSymbol.Size - new Size(2, 2);
      Bitmap bmp = new Bitmap(size.Width, size.Height);
      Graphics gr = Graphics.FromImage(bmp);
      this.Symbol3D.DrawPreview(cacheInstance, gr, new Rectangle(0, 0, size.Width, size.Height), GuiHelpers.DisplayDpi);
      gr.Dispose();
      this.panelSymbol.BackColor = Color.White;
      this.panelSymbol.BackgroundImage = bmp;
    }

    /// <summary>
    /// When labels are off, the image is cleared and the panel takes the control's BackColor so
    /// that it looks empty.
    /// </summary>
    private void drawLabelPreview(SymbolCacheInstance cacheInstance)
    {
      if (this.checkBoxShowLabel.Checked)
      {
        var size = this.panelLabel.Size - new Size(2, 2);
        var bmp = new Bitmap(size.Width, size.Height);
        var gr = Graphics.FromImage(bmp);
        this.LabelPlacement.DrawPreview(cacheInstance, gr, new Rectangle(0, 0, size.Width, size.Height), GuiHelpers.DisplayDpi, 0f, true, this.CurrentSymbol, this.Labeling);
        gr.Dispose();
        this.panelLabel.BackColor = Color.White;
        this.panelLabel.BackgroundImage = bmp;
      }
      else
      {
        this.panelLabel.BackColor = this.BackColor;
        this.panelLabel.BackgroundImage = null;
      }
    }

    /// <summary>
    /// There are three cases. An empty 3D symbol gives an empty 2D symbol. A 3D symbol with a
    /// Preview becomes an image symbol. A 3D symbol without a Preview falls back to the default
    /// symbol and is marked for a later retry.
    /// </summary>
    private void updateGeneratedMultiPointSymbol()
    {
      if (this.Symbol3D.IsEmpty)
      {
        // if point symbol was removed
        this.wasMissingPreview = false;
        this.generatedSymbol = MultiPointSymbol.Empty;
      }
      else if (this.Symbol3D.Preview != null)
      {
        this.wasMissingPreview = false;
        // The image size is divided by PreviewDpiScaling to get logical pixels, then truncated.
        // For example, a 64x64 preview at 2.0 scaling gives a 32x32 symbol.
        this.generatedSymbol = MultiPointSymbol.Create("GeneratedSymbol", null,
                                                       ImagePointSymbol.Create(this.Symbol3D.Preview,
                                                                               (int) (this.Symbol3D.Preview.Width / this.Symbol3D.PreviewDpiScaling),
                                                                               (int) (this.Symbol3D.Preview.Height / this.Symbol3D.PreviewDpiScaling)));
      }
      else
      {
        this.wasMissingPreview = true;
        this.generatedSymbol = MultiPointSymbol.Default;
      }
    }

    private void createNewLayer()
    {
      bool checkName = false;
      // In immediate mode the previous layer is left on the map as a finished point. Its removal
      // handler is detached, and the name is made unique again so the new layer doesn't reuse it.
      if (this.addPointImmediately && this.pointLayer != null)
      {
        this.pointLayer.LayerRemovingEvent -= this.PointLayer_OnLayerRemovingEvent;
        this.pointLayer = null;
        checkName = true;
      }
      // Created at (0, 0) with an empty Symbology. The setProperties call below writes the real
      // position and styling before the layer is shown.
      this.pointLayer = new PointLayer(this.session.Main, ResLibViewerStrings._3D_Point, new DPoint(0, 0, null), new Symbology());
      if (checkName)
        this.checkUniqueLayerName();
      this.pointLayer.IsZAware = true;
      this.pointLayer.RelativeHeights = false;
      this.setProperties();
      if (this.addPointImmediately)
      {
        var mapViewer = this.session.Main;
        // Drawing is suspended while the layer is added and checked, and resumed in finally even
        // if adding fails.
        mapViewer.SuspendDrawing();
        try
        {
          mapViewer.AddGraphicsLayers(new BaseGraphicsLayer[] { this.pointLayer });
          this.session.Viewer.SetChecked(this.pointLayer, true);
        }
        finally
        {
          mapViewer.ResumeDrawing();
        }

        this.pointLayer.LayerRemovingEvent += this.PointLayer_OnLayerRemovingEvent;
      }
      else
      {
        // Only one preview element exists at a time; the element for the previous layer is
        // replaced.
        if (this.drawableElement != null)
        {
          this.session.Viewer.GraphicElements.Remove(this.drawableElement);
          this.drawableElement = null;
        }
        this.drawableElement = new TempLayerElement(this.pointLayer);
        this.session.Viewer.GraphicElements.Add(this.drawableElement);
      }

      this.setCreateEnabled(true);
    }

    /// <summary>
    /// Writing txtName.Text raises TextChanged, which runs setProperties. For that reason the text
    /// is only changed when the suggested name differs.
    /// </summary>
    private void checkUniqueLayerName()
    {
      if (!string.IsNullOrEmpty(this.txtName.Text))
      {
        string suggestedName = this.session.Main.SuggestLayerNameEx(this.txtName.Text);
        if (suggestedName != this.txtName.Text)
          this.txtName.Text = suggestedName;
      }
    }

    /// <summary>
    /// The Create button and the name, symbol and label groups are enabled together, and only while
    /// a layer exists to apply them to.
    /// </summary>
    private void setCreateEnabled(bool val)
    {
      this.btnCreate.Enabled = this.groupBoxName.Enabled = this.groupBoxSymbol.Enabled = this.groupBoxLabel.Enabled = val;
    }

    /// <summary>
    /// Does nothing without a layer. Otherwise it pushes every current UI value onto pointLayer and
    /// requests a render.
    /// </summary>
    private void setProperties()
    {
      if (this.pointLayer != null)
      {
        // Catches up on a preview that was missing when the symbol was chosen. Until this runs,
        // the layer would keep the default 2D symbol.
        if (this.wasMissingPreview && this.Symbol3D.Preview != null)
        {
          this.updateGeneratedMultiPointSymbol();

          var cacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
          // prefetch and draw preview
          this.drawSymbolPreview(cacheInstance);
          if (!this.UseCustomSymbol)
          {
            this.drawIconPreview(cacheInstance);
            this.drawLabelPreview(cacheInstance);
          }
        }
        // An empty name box falls back to a freshly suggested name rather than giving the layer an
        // empty name.
        string name = !string.IsNullOrEmpty(this.txtName.Text) ? this.txtName.Text : this.session.Main.SuggestLayerName(ResLibViewerStrings._3D_Point);
        var mapViewer = this.session.Main;
        DVector3 vec3;
        vec3.X = (double) this.numX.Value;
        vec3.Y = (double) this.numY.Value;
        vec3.Z = (double) this.numZ.Value;

        this.pointLayer.SetName(name);
        // X/Y are interpreted in the main viewer's spatial reference; Z is stored separately as
        // the layer Height.
        this.pointLayer.Geometry = new DPoint(vec3.X, vec3.Y, mapViewer.SpatialReference);
        this.pointLayer.Height = vec3.Z;
        var symbology = this.pointLayer.Symbology;
        symbology.PointSymbol = this.CurrentSymbol;
        symbology.PointSymbol3D = this.Symbol3D;
        symbology.ShowLabel3D = this.checkBoxShowLabel.Checked;
        symbology.LabelPlacement3D = this.LabelPlacement;
        symbology.Labeling = this.Labeling;
        this.pointLayer.PropValueEdited(null);
        this.pointLayer.UpdateLayerIcon();
        this.pointLayer.UpdatePropertyVisibility();
        this.session.Viewer.RequestRender();
      }
    }

    /// <summary>
    /// Only preview mode uses this. It moves the layer from the temporary element into the map,
    /// after which the control no longer owns it.
    /// </summary>
    private void btnCreate_Click(object sender, EventArgs e)
    {
      if (this.addPointImmediately)
        return;

      if (this.pointLayer != null)
      {
        var mapViewer = this.session.Main;
        mapViewer.SuspendDrawing();
        try
        {
          this.session.Viewer.GraphicElements.Remove(this.drawableElement);
          this.drawableElement = null;
          mapViewer.AddGraphicsLayers(new BaseGraphicsLayer[] { this.pointLayer });
          this.session.Viewer.SetChecked(this.pointLayer, true);

          // Sending requires the checkbox to be both enabled and checked. The Client may be null
          // by then, in which case only the message is shown.
          if (this.chkSendToOtherUsers.Enabled && this.chkSendToOtherUsers.Checked)
          {
            this.session.View3DForm.ShowMessage(ResView3DStrings.Sent_the_newly_created_layer_to_the_other_users_, true, 3000);
            this.session.Client?.SendLayers(new BaseLayer[] { this.pointLayer });
          }
          // The layer is released before the name is made unique, so the TextChanged triggered by
          // renaming can't alter the layer just added.
          this.pointLayer = null;
          this.checkUniqueLayerName();
          this.setCreateEnabled(false);
        }
        finally
        {
          mapViewer.ResumeDrawing();
        }
      }
    }

    private void txtName_TextChanged(object sender, EventArgs e)
    {
      this.setProperties();
    }

    /// <summary>
    /// Hides or shows the preview without discarding it. Both methods do nothing in immediate mode,
    /// where no element exists.
    /// </summary>
    public void HideElement()
    {
      if (this.drawableElement != null)
        this.session.Viewer.GraphicElements.Remove(this.drawableElement);
    }

    public void ShowElement()
    {
      if (this.drawableElement != null)
        this.session.Viewer.GraphicElements.Add(this.drawableElement);
    }

    /// <summary>
    /// Handles checkBoxShowLabel. It updates the buttons, the label preview and the layer in that
    /// order.
    /// </summary>
    private void checkBoxNoLabel_CheckedChanged(object sender, EventArgs e)
    {
      if (this.ignoreCheckedChanges)
        return;
      this.setButtonStates();
      this.drawLabelPreview(SymbolCacheInstance.DefaultSymbolCacheInstance);
      this.setProperties();
    }

    private void setButtonStates()
    {
      this.btnSelectPlacement.Enabled = this.checkBoxShowLabel.Checked;
      // Label placement requires labels to be shown. Labeling additionally needs an AtLine or
      // AtPolygon placement.
      this.btnSelectLabeling.Enabled = this.checkBoxShowLabel.Checked && (this.LabelPlacement.Type == LabelType.AtLine || this.LabelPlacement.Type == LabelType.AtPolygon);
      this.btnResetIcon.Enabled = this.UseCustomSymbol;
    }

    /// <summary>
    /// pointSymbolChanged is registered with the form and called again with its final choice when
    /// it closes with OK. Choosing an icon always switches to the custom symbol.
    /// </summary>
    private void btnSelectIcon_Click(object sender, EventArgs e)
    {
      using (var form = EditSymbologyHelper.CreateChangeSymbolForm(this.CustomSymbol, this.session.Main.SymbolLists))
      {
        form.RegisterHandler(this.pointSymbolChanged);
        if (form.ShowDialogEx() == DialogResult.OK)
          this.pointSymbolChanged(form.Part, form.CurrentSymbol);
      }
    }

    private void pointSymbolChanged(SymbologyPart part, MultiPointSymbol newSymbol)
    {
      this.SetCustomSymbol(newSymbol, true);
    }

    private void btnResetIcon_Click(object sender, EventArgs e)
    {
      this.SetCustomSymbol(this.CustomSymbol, false);
    }

    /// <summary>
    /// The same pattern as the icon dialog, but SetSymbol3D is registered and it replaces the 3D
    /// symbol.
    /// </summary>
    private void btnSelectSymbol_Click(object sender, EventArgs e)
    {
      using (var form = EditSymbologyHelper.CreateChangeSymbolForm(this.Symbol3D, this.session.Main.SymbolLists))
      {
        form.RegisterHandler(this.SetSymbol3D);
        if (form.ShowDialogEx() == DialogResult.OK)
          this.SetSymbol3D(form.Part, form.CurrentSymbol);
      }
    }

    private void btnSelectPlacement_Click(object sender, EventArgs e)
    {
      using (var form = EditSymbologyHelper.CreateChangeSymbolForm(this.LabelPlacement, this.session.Main.SymbolLists, this.CurrentSymbol, this.Labeling))
      {
        form.RegisterHandler(this.SetLabelPlacement);
        if (form.ShowDialogEx() == DialogResult.OK)
          this.SetLabelPlacement(form.Part, form.CurrentSymbol);
      }
    }

    private void btnSelectLabeling_Click(object sender, EventArgs e)
    {
      using (var form = EditSymbologyHelper.CreateChangeSymbolForm(this.Labeling, this.session.Main.SymbolLists))
      {
        form.RegisterHandler(this.SetLabeling);
        if (form.ShowDialogEx() == DialogResult.OK)
          this.SetLabeling(form.Part, form.CurrentSymbol);
      }
    }

    private void buttonClose_Click(object sender, EventArgs e)
    {
      this.FindForm()?.Close();
    }

    /// <summary>
    /// UseNewSymbolAsDefault is always written back. The remaining values are stored only when it
    /// is checked, and the custom 2D symbol only when it is in use.
    /// </summary>
    public void OnFormClosed()
    {
      var symbol = this.session.Main.GraphicsSymbology.PointSymbology;
      symbol.UseNewSymbolAsDefault = this.checkBoxUseAsDefault.Checked;
      if (symbol.UseNewSymbolAsDefault)
      {
        symbol.Generate2DSymbolFrom3DSymbol = !this.UseCustomSymbol;
        if (this.UseCustomSymbol)
          symbol.Symbology.PointSymbol = this.CustomSymbol;
        symbol.Symbology.PointSymbol3D = this.Symbol3D;
        symbol.Symbology.ShowLabel3D = this.checkBoxShowLabel.Checked;
        symbol.Symbology.LabelPlacement3D = this.LabelPlacement;
        symbol.Symbology.Labeling = this.Labeling;
      }
    }

    /// <summary>
    /// Loads the stored defaults. If reading them throws, the error is logged and the values
    /// already assigned stay. The button states and previews are refreshed either way.
    /// </summary>
    private void resetSymbology()
    {
      NewPointSymbology pointSymbol = this.session.Main.GraphicsSymbology.PointSymbology;
      try
      {
        this.checkBoxUseAsDefault.Checked = pointSymbol.UseNewSymbolAsDefault;

        this.UseCustomSymbol = !pointSymbol.Generate2DSymbolFrom3DSymbol;
        this.CustomSymbol = pointSymbol.Symbology.PointSymbol;

        this.Symbol3D = pointSymbol.Symbology.PointSymbol3D;

        // Outside Initialize this raises CheckedChanged, so a Reset also redraws the label preview
        // and updates the layer.
        this.checkBoxShowLabel.Checked = pointSymbol.Symbology.ShowLabel3D;
        this.LabelPlacement = pointSymbol.Symbology.LabelPlacement3D;
        this.Labeling = pointSymbol.Symbology.Labeling;
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }

      this.setButtonStates();
      this.updateGeneratedMultiPointSymbol();

      var cacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
      // draw default preview
      this.drawSymbolPreview(cacheInstance);
      this.drawIconPreview(cacheInstance);
      this.drawLabelPreview(cacheInstance);
    }

    /// <summary>
    /// Reloads the stored defaults and pushes them onto the current layer, if there is one.
    /// </summary>
    private void buttonReset_Click(object sender, EventArgs e)
    {
      this.resetSymbology();
      this.setProperties();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphicsCreationUserControl));
      this.panelIcon = new System.Windows.Forms.Panel();
      this.groupBoxLabel = new System.Windows.Forms.GroupBox();
      this.checkBoxShowLabel = new System.Windows.Forms.CheckBox();
      this.btnSelectLabeling = new System.Windows.Forms.Button();
      this.btnSelectPlacement = new System.Windows.Forms.Button();
      this.panelLabel = new System.Windows.Forms.Panel();
      this.groupBoxSymbol = new System.Windows.Forms.GroupBox();
      this.btnSelectSymbol = new System.Windows.Forms.Button();
      this.panelSymbol = new System.Windows.Forms.Panel();
      this.groupBox4 = new System.Windows.Forms.GroupBox();
      this.numX = new System.Windows.Forms.NumericUpDown();
      this.numZ = new System.Windows.Forms.NumericUpDown();
      this.numY = new System.Windows.Forms.NumericUpDown();
      this.label9 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBoxName = new System.Windows.Forms.GroupBox();
      this.txtName = new System.Windows.Forms.TextBox();
      this.btnResetIcon = new System.Windows.Forms.Button();
      this.btnSelectIcon = new System.Windows.Forms.Button();
      this.btnCreate = new System.Windows.Forms.Button();
      this.chkSendToOtherUsers = new System.Windows.Forms.CheckBox();
      this.buttonClose = new System.Windows.Forms.Button();
      this.checkBoxUseAsDefault = new System.Windows.Forms.CheckBox();
      this.buttonReset = new System.Windows.Forms.Button();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.groupBoxLabel.SuspendLayout();
      this.groupBoxSymbol.SuspendLayout();
      this.groupBox4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numX)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numZ)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numY)).BeginInit();
      this.groupBoxName.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelIcon
      // 
      resources.ApplyResources(this.panelIcon, "panelIcon");
      this.panelIcon.BackColor = System.Drawing.SystemColors.Window;
      this.panelIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelIcon.Name = "panelIcon";
      // 
      // groupBoxLabel
      // 
      this.groupBoxLabel.Controls.Add(this.checkBoxShowLabel);
      this.groupBoxLabel.Controls.Add(this.btnSelectLabeling);
      this.groupBoxLabel.Controls.Add(this.btnSelectPlacement);
      this.groupBoxLabel.Controls.Add(this.panelLabel);
      resources.ApplyResources(this.groupBoxLabel, "groupBoxLabel");
      this.groupBoxLabel.Name = "groupBoxLabel";
      this.groupBoxLabel.TabStop = false;
      // 
      // checkBoxShowLabel
      // 
      resources.ApplyResources(this.checkBoxShowLabel, "checkBoxShowLabel");
      this.checkBoxShowLabel.Name = "checkBoxShowLabel";
      this.checkBoxShowLabel.UseVisualStyleBackColor = true;
      this.checkBoxShowLabel.CheckedChanged += new System.EventHandler(this.checkBoxNoLabel_CheckedChanged);
      // 
      // btnSelectLabeling
      // 
      resources.ApplyResources(this.btnSelectLabeling, "btnSelectLabeling");
      this.btnSelectLabeling.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Font;
      this.btnSelectLabeling.Name = "btnSelectLabeling";
      this.toolTip1.SetToolTip(this.btnSelectLabeling, resources.GetString("btnSelectLabeling.ToolTip"));
      this.btnSelectLabeling.UseVisualStyleBackColor = true;
      this.btnSelectLabeling.Click += new System.EventHandler(this.btnSelectLabeling_Click);
      // 
      // btnSelectPlacement
      // 
      resources.ApplyResources(this.btnSelectPlacement, "btnSelectPlacement");
      this.btnSelectPlacement.Image = global::QUARONEX.LibViewer.ResLibViewerImages.LabelStyle;
      this.btnSelectPlacement.Name = "btnSelectPlacement";
      this.toolTip1.SetToolTip(this.btnSelectPlacement, resources.GetString("btnSelectPlacement.ToolTip"));
      this.btnSelectPlacement.UseVisualStyleBackColor = true;
      this.btnSelectPlacement.Click += new System.EventHandler(this.btnSelectPlacement_Click);
      // 
      // panelLabel
      // 
      resources.ApplyResources(this.panelLabel, "panelLabel");
      this.panelLabel.BackColor = System.Drawing.SystemColors.Window;
      this.panelLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelLabel.Name = "panelLabel";
      // 
      // groupBoxSymbol
      // 
      this.groupBoxSymbol.Controls.Add(this.btnSelectSymbol);
      this.groupBoxSymbol.Controls.Add(this.panelSymbol);
      resources.ApplyResources(this.groupBoxSymbol, "groupBoxSymbol");
      this.groupBoxSymbol.Name = "groupBoxSymbol";
      this.groupBoxSymbol.TabStop = false;
      // 
      // btnSelectSymbol
      // 
      resources.ApplyResources(this.btnSelectSymbol, "btnSelectSymbol");
      this.btnSelectSymbol.Name = "btnSelectSymbol";
      this.toolTip1.SetToolTip(this.btnSelectSymbol, resources.GetString("btnSelectSymbol.ToolTip"));
      this.btnSelectSymbol.UseVisualStyleBackColor = true;
      this.btnSelectSymbol.Click += new System.EventHandler(this.btnSelectSymbol_Click);
      // 
      // panelSymbol
      // 
      resources.ApplyResources(this.panelSymbol, "panelSymbol");
      this.panelSymbol.BackColor = System.Drawing.SystemColors.Window;
      this.panelSymbol.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelSymbol.Name = "panelSymbol";
      // 
      // groupBox4
      // 
      this.groupBox4.Controls.Add(this.numX);
      this.groupBox4.Controls.Add(this.numZ);
      this.groupBox4.Controls.Add(this.numY);
      this.groupBox4.Controls.Add(this.label9);
      this.groupBox4.Controls.Add(this.label8);
      this.groupBox4.Controls.Add(this.label1);
      resources.ApplyResources(this.groupBox4, "groupBox4");
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.TabStop = false;
      // 
      // numX
      // 
      resources.ApplyResources(this.numX, "numX");
      this.numX.DecimalPlaces = 3;
      this.numX.Maximum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            0});
      this.numX.Minimum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            -2147483648});
      this.numX.Name = "numX";
      this.numX.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.numX.ValueChanged += new System.EventHandler(this.coordinateChanged);
      // 
      // numZ
      // 
      resources.ApplyResources(this.numZ, "numZ");
      this.numZ.DecimalPlaces = 3;
      this.numZ.Maximum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            0});
      this.numZ.Minimum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            -2147483648});
      this.numZ.Name = "numZ";
      this.numZ.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.numZ.ValueChanged += new System.EventHandler(this.coordinateChanged);
      // 
      // numY
      // 
      resources.ApplyResources(this.numY, "numY");
      this.numY.DecimalPlaces = 3;
      this.numY.Maximum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            0});
      this.numY.Minimum = new decimal(new int[] {
            -1304428545,
            434162106,
            542,
            -2147483648});
      this.numY.Name = "numY";
      this.numY.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.numY.ValueChanged += new System.EventHandler(this.coordinateChanged);
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // groupBoxName
      // 
      this.groupBoxName.Controls.Add(this.txtName);
      this.groupBoxName.Controls.Add(this.btnResetIcon);
      this.groupBoxName.Controls.Add(this.btnSelectIcon);
      this.groupBoxName.Controls.Add(this.panelIcon);
      resources.ApplyResources(this.groupBoxName, "groupBoxName");
      this.groupBoxName.Name = "groupBoxName";
      this.groupBoxName.TabStop = false;
      // 
      // txtName
      // 
      resources.ApplyResources(this.txtName, "txtName");
      this.txtName.Name = "txtName";
      this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
      // 
      // btnResetIcon
      // 
      resources.ApplyResources(this.btnResetIcon, "btnResetIcon");
      this.btnResetIcon.Name = "btnResetIcon";
      this.toolTip1.SetToolTip(this.btnResetIcon, resources.GetString("btnResetIcon.ToolTip"));
      this.btnResetIcon.UseVisualStyleBackColor = true;
      this.btnResetIcon.Click += new System.EventHandler(this.btnResetIcon_Click);
      // 
      // btnSelectIcon
      // 
      resources.ApplyResources(this.btnSelectIcon, "btnSelectIcon");
      this.btnSelectIcon.Name = "btnSelectIcon";
      this.toolTip1.SetToolTip(this.btnSelectIcon, resources.GetString("btnSelectIcon.ToolTip"));
      this.btnSelectIcon.UseVisualStyleBackColor = true;
      this.btnSelectIcon.Click += new System.EventHandler(this.btnSelectIcon_Click);
      // 
      // btnCreate
      // 
      resources.ApplyResources(this.btnCreate, "btnCreate");
      this.btnCreate.Name = "btnCreate";
      this.btnCreate.UseVisualStyleBackColor = true;
      this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
      // 
      // chkSendToOtherUsers
      // 
      resources.ApplyResources(this.chkSendToOtherUsers, "chkSendToOtherUsers");
      this.chkSendToOtherUsers.Name = "chkSendToOtherUsers";
      this.chkSendToOtherUsers.UseVisualStyleBackColor = true;
      // 
      // buttonClose
      // 
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.UseVisualStyleBackColor = true;
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // checkBoxUseAsDefault
      // 
      resources.ApplyResources(this.checkBoxUseAsDefault, "checkBoxUseAsDefault");
      this.checkBoxUseAsDefault.Name = "checkBoxUseAsDefault";
      this.checkBoxUseAsDefault.UseVisualStyleBackColor = true;
      // 
      // buttonReset
      // 
      resources.ApplyResources(this.buttonReset, "buttonReset");
      this.buttonReset.Image = global::QUARONEX.LibViewer.ResLibViewerImages.reset;
      this.buttonReset.Name = "buttonReset";
      this.toolTip1.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
      this.buttonReset.UseVisualStyleBackColor = true;
      this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
      // 
      // btnShowHelp
      // 
      this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnShowHelp.FlatAppearance.BorderSize = 0;
      this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
      this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
      this.btnShowHelp.Name = "btnShowHelp";
      this.btnShowHelp.TabStop = false;
      this.btnShowHelp.UseVisualStyleBackColor = false;
      // 
      // GraphicsCreationUserControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.buttonReset);
      this.Controls.Add(this.checkBoxUseAsDefault);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.chkSendToOtherUsers);
      this.Controls.Add(this.btnCreate);
      this.Controls.Add(this.groupBoxName);
      this.Controls.Add(this.groupBox4);
      this.Controls.Add(this.groupBoxSymbol);
      this.Controls.Add(this.groupBoxLabel);
      this.Name = "GraphicsCreationUserControl";
      this.groupBoxLabel.ResumeLayout(false);
      this.groupBoxLabel.PerformLayout();
      this.groupBoxSymbol.ResumeLayout(false);
      this.groupBox4.ResumeLayout(false);
      this.groupBox4.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numX)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numZ)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numY)).EndInit();
      this.groupBoxName.ResumeLayout(false);
      this.groupBoxName.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panelIcon;
    private System.Windows.Forms.GroupBox groupBoxLabel;
    private System.Windows.Forms.GroupBox groupBoxSymbol;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBoxName;
    private System.Windows.Forms.CheckBox chkSendToOtherUsers;
    private System.Windows.Forms.NumericUpDown numY;
    /// <summary>
    /// Initialize overrides the designer's 3 decimal places and the increment of numX and numY to
    /// match the spatial reference; numZ keeps its designer settings.
    /// </summary>
    private System.Windows.Forms.NumericUpDown numX;
    private System.Windows.Forms.NumericUpDown numZ;
    public System.Windows.Forms.Button btnSelectIcon;
    public System.Windows.Forms.Button btnResetIcon;
    public System.Windows.Forms.Button btnCreate;
    private System.Windows.Forms.TextBox txtName;
    private System.Windows.Forms.Button btnShowHelp;
    public System.Windows.Forms.Button btnSelectLabeling;
    public System.Windows.Forms.Button btnSelectPlacement;
    private System.Windows.Forms.Panel panelLabel;
    public System.Windows.Forms.Button btnSelectSymbol;
    private System.Windows.Forms.Panel panelSymbol;
    private System.Windows.Forms.CheckBox checkBoxShowLabel;
    public System.Windows.Forms.Button buttonClose;
    private System.Windows.Forms.CheckBox checkBoxUseAsDefault;
    public System.Windows.Forms.Button buttonReset;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
