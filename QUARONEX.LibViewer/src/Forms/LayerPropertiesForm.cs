/*
 * Dockable window that shows the properties of the manager's current layer selection in a property
 * grid and remembers the width of the grid's label column. A LayerPropBagManager does the grid
 * work. This class decides when to load and unload through the isLoaded flag: it loads on show or
 * on a visible dock state, and unloads when the window is hidden or closed. The label width is
 * kept as a fraction of the grid width so it survives layout export and import, but it is read
 * from or applied to the grid only once the window has been shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms;

using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using ResLibViewerStrings = QUARONEX.LibViewer.ResLibViewerStrings;

namespace QUARONEX.LibViewer.Forms
{
    public partial class LayerPropertiesForm : DockableWindow
    {
        private readonly MapViewerManager manager;
        /// <summary>
        /// Binds property bags to the grid; the suspend, refresh and load methods below forward to
        /// it.
        /// </summary>
        private readonly LayerPropBagManager propBagManager;

        /// <summary>
        /// isShown gates reading and moving the grid splitter. isLoaded lets the event handlers
        /// load only when nothing is loaded and unload only when something is.
        /// </summary>
        private bool isShown;
        private bool isLoaded;

        /// <summary>
        /// Label column width as a fraction of the grid width; -1 means no value is known yet.
        /// Example: a 108 pixel label column in a 324 pixel grid gives about 0.333.
        /// </summary>
        private float labelWidthPercent = -1;

        #region Constructor
        public LayerPropertiesForm(MapViewerManager manager) : base("LayerProperties")
        {
            this.manager = manager;

            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            Icon = GuiHelpers.DefaultFormIcon;

            propBagManager = new LayerPropBagManager(this.manager, propertyGrid_symbology, false);
        }
        #endregion

        #region Properties
        public bool IsSuspended { get { return propBagManager.IsSuspended; } }
        #endregion

        #region Methods
        public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
        {
            // While no positive fraction is known, nothing is exported and null is returned
            // instead of an element.
            float labelWidthPercent = GetLabelWidthPercent();
            if (labelWidthPercent > 0)
            {
                XmlElement xmlParentElement = xmlDocument.CreateElement("LayoutState");
                XmlHelper.exportValue(exportSettings, xmlParentElement.OwnerDocument, xmlParentElement,
                    "LabelWidthPercent", labelWidthPercent);
                return xmlParentElement;
            }
            return null;
        }

        public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            float subLabelWidthPercent = 0;
            // Zero, negative or unreadable values keep the current fraction. Applying it here
            // takes effect only if the window is already shown; otherwise OnShown applies it
            // later.
            if (xmlNode != null && XmlHelper.importValue(importSettings, xmlNode, "LabelWidthPercent", ref subLabelWidthPercent,
                errorLogger))
            {
                if (subLabelWidthPercent > 0)
                {
                    this.labelWidthPercent = subLabelWidthPercent;
                    SetLabelWidthPercent();
                }
            }
        }

        public static LayerPropertiesForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            // The form belongs to the manager, so import returns the manager's existing or newly
            // created instance instead of building one from the XML. Other settings types yield
            // null.
            if (importSettings is LayerExportImportSettings xis)
            {
                return xis.Main.GetOrCreateLayerPropertiesForm();
            }
            return null;
        }

        public void RefreshPropertyGrid()
        {
            propBagManager.RefreshPropertyGrid();
        }

        #region Suspend/Resume
        public void SuspendPropBagChanges()
        {
            propBagManager.SuspendPropBagChanges();
        }

        public void ResumePropBagChanges()
        {
            propBagManager.ResumePropBagChanges();
        }
        #endregion

        #region Load/Unload Properties
        public void LoadProperties()
        {
            manager.GetLayerProperties(out string name, out IRememberScrollPosition layer, out PropBag[] propertyBags);

            // The title gets the localized Properties prefix only when there are property bags to
            // show; otherwise it shows the name alone.
            if (propertyBags != null && propertyBags.Length > 0) {
                Text = ResLibViewerStrings.Properties + ": " + name;
            } else {
                Text = name;
            }

            propBagManager.LoadCombinedProperties(true, layer, propertyBags);
            propBagManager.Name = name;

            isLoaded = true;
        }

        public void UnloadProperties()
        {
            propBagManager.UnloadProperties();
            isLoaded = false;
        }
        #endregion

        #region GetLabelWidthPercent
        public float GetLabelWidthPercent()
        {
            if (isShown)
            {
                // While shown, the fraction is re-read from the grid on each call, so a splitter
                // the user dragged is what gets exported. Before the window is shown, the last
                // known or imported value is returned.
                float newLabelWidthPercent = ((float)propertyGrid_symbology.GetInternalLabelWidth()) /
                    propertyGrid_symbology.Width;
                if (newLabelWidthPercent > 0) { this.labelWidthPercent = newLabelWidthPercent; }
            }
            return labelWidthPercent;
        }
        #endregion

        #region SetLabelWidthPercent
        public void SetLabelWidthPercent()
        {
            if (isShown && labelWidthPercent > 0) 
            {
                // Converts back to pixels with the current width: for example, 0.333 on a 300
                // pixel grid moves the splitter to 100.
                propertyGrid_symbology.MoveSplitterTo((int)MathF.Round(labelWidthPercent * propertyGrid_symbology.Width));
            }
        }
        #endregion
        #endregion

        #region Events
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The flag is set before the stored fraction is applied, because SetLabelWidthPercent
            // does nothing until it is true.
            isShown = true;
            SetLabelWidthPercent();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Releases the loaded properties on close, pairing with the load done when the window
            // was shown.
            if (isLoaded)
            {
                UnloadProperties();
            }
            base.OnFormClosed(e);
        }

        protected override void processDockStateChange()
        {
            // Hidden unloads, Unknown changes nothing, and any other state loads if nothing is
            // loaded yet.
            if (DockState == WeifenLuo.WinFormsUI.Docking.DockState.Hidden)
            {
                if (isLoaded) UnloadProperties();
            }
            else if (DockState != WeifenLuo.WinFormsUI.Docking.DockState.Unknown && !isLoaded)
            {
                LoadProperties();
            }
        }

        protected override void show(WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel, Form parentForm)
        {
            // Properties are loaded before the base class shows the window, so the grid is filled
            // when it appears.
            if (!isLoaded)
            {
                LoadProperties();
            }
            base.show(dockPanel, parentForm);
        }

        private void propertyGrid_symbology_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // After an edit, the window holding the active map view is activated and the view gets
            // focus. If the active map control is not a ViewerControl, nothing happens.
            ViewerControl vc = manager.GetActiveMapControl() as ViewerControl;
            if (vc != null)
            {
                (vc.FindForm() as DockableWindow)?.ActivateEx();
                vc.Focus();
            }
        }
        #endregion
    }
}
