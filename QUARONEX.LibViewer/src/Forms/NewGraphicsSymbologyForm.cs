/*
 * Dockable panel that edits, in a property grid, the symbology applied to newly drawn graphics.
 * Properties are loaded through a LayerPropBagManager when the window is shown or docked visibly
 * and unloaded when it is hidden or closed, with isLoaded keeping each step from running twice.
 * The grid's label column width is saved and restored as a fraction of the grid width, so it still
 * fits when the window size changes. Restoring that width waits until OnShown has run.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Drawing.Design;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class NewGraphicsSymbologyForm : DockableWindow {

    private readonly MapViewerManager manager;
    private readonly LayerPropBagManager propBagManager;

        /// <summary>
        /// Reading and applying the label width are skipped until OnShown sets isShown, and a
        /// labelWidthPercent of -1 means no width is known yet.
        /// </summary>
        private bool isShown = false;
        private bool isLoaded = false;
        private float labelWidthPercent = -1;

    public NewGraphicsSymbologyForm(MapViewerManager manager) : base(nameof(NewGraphicsSymbologyForm)) {
        this.manager = manager;

        InitializeComponent();

        GuiHelpers.FixDpiScalingIssues(this);

        Icon = GuiHelpers.DefaultFormIcon;

        Text = ResLibViewerStrings.Symbology_for_new_Graphics;

        propBagManager = new LayerPropBagManager(this.manager, propertyGrid_symbology, false);
    }

    #region Implement IExportImportXml

    public override XmlNode? ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument) {

        float labelWidthPercent = GetLabelWidthPercent();

        // Only a positive fraction is written; otherwise null is returned and no layout element is
        // exported.
        if (labelWidthPercent > 0) {

            XmlElement root = xmlDocument.CreateElement("LayoutState");

            XmlHelper.exportValue(exportSettings, root.OwnerDocument, root, "LabelWidthPercent", labelWidthPercent);

            return root;
        }

        return null;

    }

    public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode? xmlNode, ImportErrorLogger errorLogger) {
        float labelWidthPercent = 0.0f;
        if (xmlNode != null && XmlHelper.importValue<float>(importSettings, xmlNode, "LabelWidthPercent", ref labelWidthPercent, errorLogger)) {
            if (labelWidthPercent > 0) {
                // The value is kept even before the form is shown, since SetLabelWidthPercent does
                // nothing then and OnShown applies it later.
                this.labelWidthPercent = labelWidthPercent;
                SetLabelWidthPercent();
            }
        }
    }

    public static NewGraphicsSymbologyForm? ImportFromXml(ExportImportSettings importSettings, XmlNode? xmlNode, ImportErrorLogger errorLogger) {

        if (importSettings is LayerExportImportSettings imex) {
            // Returns the form the manager already holds or creates, not a new instance; other
            // settings types give null.
            return imex.Main.GetOrCreateGraphicsSymbologyPropertiesForm();
        }

        return null;
    }


    public float GetLabelWidthPercent() {
        if (isShown) {
            // Example: a label width of 120 px on a 400 px grid gives 0.3. A non-positive result
            // keeps the previous fraction.
            float percent = ((float)PropertyGridExtensions.GetInternalLabelWidth(propertyGrid_symbology) /
                             propertyGrid_symbology.Width);
            if (percent > 0) {
                labelWidthPercent = percent;
            }
        }
        return labelWidthPercent;
    }

    public void SetLabelWidthPercent() {
        if (isShown && labelWidthPercent > 0) {
            // Inverse of the read: 0.3 on a 500 px grid moves the splitter to 150 px.
            PropertyGridExtensions.MoveSplitterTo(propertyGrid_symbology,
                (int)MathF.Round(labelWidthPercent * propertyGrid_symbology.Width));
        }
    }

    protected override void OnShown(System.EventArgs e) {
            base.OnShown(e);
            isShown = true;
            SetLabelWidthPercent();
        }

    #endregion

    public void RefreshPropertyGrid() {
        propBagManager.RefreshPropertyGrid();
    }

    public bool IsSuspended => propBagManager.IsSuspended;

    public void SuspendPropBagChanges() {
        propBagManager.SuspendPropBagChanges();
    }

    public void ResumePropBagChanges() {
        propBagManager.ResumePropBagChanges();
    }

    public void LoadProperties() {

        GraphicsSymbology graphicsSymbology = manager.GraphicsSymbology;
        // A fresh PropBag is built from the current GraphicsSymbology on every load and localized
        // before the grid receives it.
        PropBag propBag = new PropBag();
        graphicsSymbology.InitProperties(manager.AppConfig, null, propBag, manager.SymbolLists);
        propBag.Localize(LocalizedSettingsProperties.Localization);

        propBagManager.LoadProperties(propBag, null);

        isLoaded = true;
        }

    public void UnloadProperties() {

        propBagManager.UnloadProperties();

        isLoaded = false;
    }

    protected override void OnFormClosed(FormClosedEventArgs e) {

        if (isLoaded) {
            UnloadProperties();
        }

        base.OnFormClosed(e);
    }

    protected override void processDockStateChange() {

        // Hidden unloads; any other state except Unknown loads if nothing is loaded yet.
        if (DockState == DockState.Hidden) {
            if (isLoaded) {
                UnloadProperties();
            }
        } else {
            if (DockState != DockState.Unknown && !isLoaded) {
                LoadProperties();
            }
        }
    }

    protected override void show(DockPanel dockPanel, Form parentForm) {

        if (!isLoaded) {
            LoadProperties();
        }

        base.show(dockPanel, parentForm);

    }

    private void propertyGrid_symbology_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
        // After each edit, focus goes back to the active 3D view, and its dockable window is
        // activated first.
        if (manager.GetActiveMapControl() is View3D.Controls.ViewerControl mapControl) {
            (mapControl.FindForm() as DockableWindow)?.ActivateEx();
            mapControl.Focus();
        }
    }
}
