/*
 * Hosts a compare-attributes control in a dockable window and shows the control's shape element on
 * the map while the window is entered or active. The element is removed on leave or deactivation.
 * Two option flags, GetSelection and CheckIntersection, are kept in fields across disposal of the
 * control and are exported with the window. The control width is kept apart as layout state, with
 * its own export and import. createUserControl pushes the stored values into a new control, and
 * disposeUserControl removes the shape and copies the values back before disposing. ImportFromXml
 * finds the form through the compare-attributes command.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
  public class DockableCompareAttributesForm : DisposingDockableWindow
  {
    /// <copydoc cref='QUARONEX.LibViewer.Forms.CompareAttributesForm'/>
    public CompareAttributesForm UserControl { get; private set; }

    private readonly MapViewerManager main;

    public DockableCompareAttributesForm(MapViewerManager main)
      : base("CompareAttributesForm")
    {
      this.main = main;
      AutoScaleMode = AutoScaleMode.None;
      HideOnClose = true;
      Icon = GuiHelpers.DefaultFormIcon;
    }

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);

      AddShapeElement();
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);

      AddShapeElement();
    }

    /// <summary>
    /// Enter and Activated can both call this, so the Contains check stops the element being added
    /// twice. The geometry is refreshed only when the element is actually inserted.
    /// </summary>
    private void AddShapeElement()
    {
      if ((UserControl != null)
          && !main.GraphicElements.Contains(UserControl.ShapeElement))
      {
        main.GraphicElements.Add(UserControl.ShapeElement);
        UserControl.RefreshShapeElementGeometry();
      }
    }

    protected override void OnLeave(EventArgs e)
    {
      base.OnLeave(e);

      RemoveShapeElement();
    }

    protected override void OnDeactivate(EventArgs e)
    {
      base.OnDeactivate(e);

      RemoveShapeElement();
    }

    /// <summary>
    /// Maps are redrawn only when the element was in the list or still had geometry. Because
    /// geometry is then cleared, a second call from Leave or Deactivate finds nothing to do and
    /// skips the redraw.
    /// </summary>
    private void RemoveShapeElement()
    {
      if (UserControl != null)
      {
        if (main.GraphicElements.Remove(UserControl.ShapeElement)
              || UserControl.ShapeElement.geometry != null)
        {
          UserControl.ShapeElement.geometry = null; // detect mode switch wo/ AddShapeElement  
          main.RefreshMaps(MapRefresh.Graphics);
        }
      }
    }

    /// <summary>
    /// The width and both flags come from fields, so a rebuilt control starts with the values saved
    /// at the last disposal or import. The width is 240 when nothing has been stored.
    /// </summary>
    protected override void createUserControl(bool setFormSize)
    {
      if (UserControl == null)
      {
        UserControl = new CompareAttributesForm(main);
        UserControl.ControlWidth = controlWidth;
        UserControl.GetSelection = getSelection;
        UserControl.CheckIntersection = checkIntersection;
        loadLayoutState();
        Text = ResLibViewerStrings.Compare_Attributes;

        if (setFormSize)
          ClientSize = UserControl.Size + new Size(2, 2);

        UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
        Controls.Add(UserControl);

        GuiHelpers.CheckTabOrder(this);
      }
    }

    protected override void disposeUserControl()
    {
      if (UserControl != null)
      {
        // RemoveShapeElement does nothing once UserControl is null, so the shape is removed before
        // the control is cleared.
        RemoveShapeElement();
        saveState();
        saveLayoutState(); // ! immediate
        Controls.Remove(UserControl);
        UserControl.Dispose();
        UserControl = null;
      }
    }

    protected override void processDockStateChange()
    {
      base.processDockStateChange();

      if (UserControl != null)
        GuiHelpers.FixToolTips(UserControl?.toolTip1, UserControl);
    }

    /// <summary>
    /// Both stay false until saveState or ImportFromXml sets them.
    /// </summary>
    private bool getSelection;
    private bool checkIntersection;

    private void saveState()
    {
      getSelection = UserControl.GetSelection;
      checkIntersection = UserControl.CheckIntersection;
    }

    /// <summary>
    /// Only the LayoutState export and import carry this value. ExportToXml does not.
    /// </summary>
    private int controlWidth = 240; // Layout stored (synchronized in saveLayoutState)

    private void loadLayoutState()
    {
      UserControl.ControlWidth = controlWidth;
    }

    /// <summary>
    /// A live control's width is copied first. The new LayoutState element is created but not
    /// attached to xmlDocument here.
    /// </summary>
    public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
    {
      if (UserControl != null)
        saveLayoutState();

      var xmlNode = xmlDocument.CreateElement("LayoutState");
      XmlHelper.exportValue(exportSettings, xmlDocument, xmlNode,
          "ControlWidth", controlWidth);
      return xmlNode;
    }

    private void saveLayoutState()
    {
      controlWidth = UserControl.ControlWidth;
    }

    /// <summary>
    /// The field is updated first so that a control created later picks it up in loadLayoutState. A
    /// control that already exists gets the width at once.
    /// </summary>
    public override void ImportLayoutStateFromXml(ExportImportSettings importSettings,
        XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
      XmlHelper.importOptionalValue(importSettings, xmlNode,
          "ControlWidth", ref controlWidth, errorLogger);
      if (UserControl != null)
        loadLayoutState();
    }

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
      base.ExportToXml(exportSettings, xmlNode);

      // A live control's flags win. Without one, the values saved at disposal or import are
      // exported.
      if (UserControl != null)
        saveState();

      XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode,
          "GetSelection", getSelection);
      XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode,
          "CheckIntersection", checkIntersection);
    }

    /// <summary>
    /// GetSelection is read with importValue and CheckIntersection with importOptionalValue, and
    /// each starts from false. A live control gets the flags directly, with no further refresh.
    /// </summary>
    public static DockableCompareAttributesForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
      if (importSettings is LayerExportImportSettings eis)
      {
        QUARONEX.LibViewer.MapCommands.CompareAttributesCommand loadLayersCommand =
            eis.Main.GetMatchingCommand<QUARONEX.LibViewer.MapCommands.CompareAttributesCommand>()!;
        if (loadLayersCommand != null)
        {
          DockableCompareAttributesForm form = loadLayersCommand.GetOrCreateForm()!;
          if (form != null)
          {
            bool getSelection = false;
            XmlHelper.importValue(importSettings, xmlNode, "GetSelection", ref getSelection, errorLogger);
            form.getSelection = getSelection;

            bool checkIntersection = false;
            XmlHelper.importOptionalValue(importSettings, xmlNode, "CheckIntersection", ref checkIntersection, errorLogger); // new since v3.2.2.0
            form.checkIntersection = checkIntersection;

            if (form.UserControl != null)
            {
              form.UserControl.GetSelection = getSelection;
              form.UserControl.CheckIntersection = checkIntersection;
            }
          }
          return form;
        }
      }

      return null;
    }

  }
}
