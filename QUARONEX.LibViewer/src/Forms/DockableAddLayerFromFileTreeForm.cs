/*
 * Hosts an add-layer-from-file-tree control in a dockable window that can dispose its control and
 * build it again later. The directory and filter are kept in fields so they survive disposal, and
 * they are written to and read from XML with the window. createUserControl applies the saved
 * values before it fills the tree. disposeUserControl and ExportToXml first copy the live
 * control's values back into the fields. ImportFromXml finds the form through the add-layers
 * command and sets both the fields and any live control.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
  public class DockableAddLayerFromFileTreeForm : DisposingDockableWindow
  {
    /// <copydoc cref='QUARONEX.LibViewer.Forms.AddLayerFromFileTreeForm'/>
    public AddLayerFromFileTreeForm UserControl { get; private set; }

    private readonly MapViewerManager main;

    public DockableAddLayerFromFileTreeForm(MapViewerManager main)
        : base("DockableAddLayerFromFileTreeForm")
    {
      this.main = main;
      AutoScaleMode = AutoScaleMode.None;
      HideOnClose = true;
      Icon = GuiHelpers.DefaultFormIcon;
    }

    /// <summary>
    /// Builds a control only when none exists, so repeated calls keep the current one. Saved values
    /// are set before RefreshTree, so the first fill of the tree already uses them.
    /// </summary>
    protected override void createUserControl(bool setFormSize)
    {
      if (UserControl == null)
      {
        UserControl = new AddLayerFromFileTreeForm(main);
        Text = ResLibViewerStrings.Add_Layer;

        // optional parameters
        if (directory != null)
          UserControl.Directory = directory;

        if (filter != null)
          UserControl.Filter = filter;

        // refresh anyway
        UserControl.RefreshTree();

        // Two pixels are added to each dimension, so a 300x400 control gives a 302x402 client
        // area.
        if (setFormSize)
          ClientSize = UserControl.Size + new Size(2, 2);

        UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
        Controls.Add(UserControl);

        GuiHelpers.CheckTabOrder(this);
      }
    }

    protected override void processDockStateChange()
    {
      base.processDockStateChange();

      // When no control exists, ?. passes null as the tool tip.
      GuiHelpers.FixToolTips(UserControl?.toolTip1, UserControl);
    }

    protected override void disposeUserControl()
    {
      if (UserControl != null)
      {
        // Values are copied before Dispose so that a later createUserControl can restore them.
        saveState();

        Controls.Remove(UserControl);
        UserControl.Dispose();
        UserControl = null;
      }
    }

    /// <summary>
    /// Null means nothing has been saved or imported, and createUserControl then leaves the
    /// control's own value in place.
    /// </summary>
    private string? directory;
    private string? filter;

    private void saveState()
    {
      // Both callers check UserControl for null first. The ! only silences the nullable warning
      // and does not test anything.
      directory = UserControl!.Directory!;
      filter = UserControl.Filter;
    }

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
      base.ExportToXml(exportSettings, xmlNode);

      // A live control's current values win. Without one, the values saved at disposal or import
      // are exported, and these may be null.
      if (UserControl != null)
        saveState();

      XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode,
          "Directory", directory);
      XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode,
          "Filter", filter);
    }

    /// <summary>
    /// Returns null unless the settings are LayerExportImportSettings and the add-layers command
    /// yields a form.
    /// </summary>
    public static DockableAddLayerFromFileTreeForm? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
      if (importSettings is LayerExportImportSettings eis)
      {
        QUARONEX.LibViewer.MapCommands.AddLayersCommand loadLayersCommand =
            eis.Main.GetMatchingCommand<QUARONEX.LibViewer.MapCommands.AddLayersCommand>()!;
        if (loadLayersCommand != null)
        {
          DockableAddLayerFromFileTreeForm form = loadLayersCommand.GetOrCreateForm()!;
          if (form != null)
          {
            // The value starts as null, so if importValue leaves it unchanged, the field stays
            // null and the control's directory is not touched.
            string? directory = null;
            XmlHelper.importValue(importSettings, xmlNode, "Directory", ref directory, errorLogger);
            form.directory = directory;

            string? filter = null;
            XmlHelper.importValue(importSettings, xmlNode, "Filter", ref filter, errorLogger);
            form.filter = filter;

            // A control that already exists gets the imported values at once and is refreshed. A
            // control built later reads them from the fields.
            if (form.UserControl != null)
            {
              if (directory != null)
                form.UserControl.Directory = directory;
              if (filter != null)
                form.UserControl.Filter = filter;
              form.UserControl.RefreshTree();
            }

            return form;
          }
        }
      }

      return null;
    }
  }
}
