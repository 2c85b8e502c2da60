using System;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.View3D.Controls;
using System.Xml;
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibGo;

namespace QUARONEX.LibViewer.View3D.Forms
{
    /// <summary>
    /// Dock window hosting the 3D viewer. The viewer control is created lazily on show and disposed
    /// on close, while the layer panel layout is kept in fields so it survives between sessions and
    /// round-trips through the layout XML.
    /// </summary>
    public class DockableView3DForm : DisposingDockableWindow, IHasRestrictedDockAreas, IContextMenuStripHost
    {
        private readonly MapViewerManager main;

        public MapViewerManager Main => main;

        /// <summary>
        /// will be set to the data display on construction
        /// </summary>
        public View3DForm UserControl { get; private set; }
		public readonly DockableView3DTreeForm DockableView3DTreeForm;
		/// <summary>
		/// Layout fields are the source of truth whenever UserControl is null. They are copied into
		/// the control by LoadLayoutState and copied back by SaveLayoutState.
		/// </summary>
		private bool tocSeparate = false;
        internal bool tocSeparateVisible = false;
		public bool tocVisible = true;
		public int tocSize = 325;
		private int layerColumnSize = 70, selectionCountColumnSize = 50;

		public DockAreas RestrictedDockAreas => DockAreas.Document | DockAreas.Float;

        public DockableView3DForm(MapViewerManager main)
            : base("View3DForm")
        {
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;

            this.main = main;
            DockAreas = RestrictedDockAreas;

            //Initialize the view3d Viewer
            Icon = ResLibViewerImages.DEM;
            DockableView3DTreeForm = new DockableView3DTreeForm(this);
            // The close button is shown only when the "AddData" extension is enabled.
            CloseButton = CloseButtonVisible = main.AppConfig.IsExtensionEnabled("AddData");
            // DockPanelSuite 3.1.1 has no ControlBoxAlwaysVisible/HideRequested: the user can only
            // close the dock content, which goes through the map-closing check in OnFormClosing.
        }

        protected override void processDockStateChange()
        {
            base.processDockStateChange();
            if (DockState == DockState.Float)
                Activate();
        }

        protected override void OnResizeBegin(EventArgs e)
        {
            // Viewer resizing is suppressed during an interactive drag and a single render is
            // requested at OnResizeEnd, instead of rebuilding on every intermediate size.
            if (UserControl != null)
                UserControl.viewer.IgnoreResizing = true;
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            if (UserControl != null)
            {
                UserControl.viewer.IgnoreResizing = false;
                UserControl.viewer.RequestRender();
            }
            base.OnResizeEnd(e);
        }

        private void DockHandler_OnHideRequested(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (UserControl != null)
                main.OnMapClosing(UserControl.viewer, e);
        }

        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            if (UserControl != null)
            {
                main.OnMapClosing(UserControl.viewer, e);
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// just here to enable the special logic for dockable views with and AddLayer button
        /// (not applicable to this child class)
        /// </summary>
        /// <param name="dockPanel"></param>
        protected override void showDockedForm(DockPanel dockPanel)
        {
            // DocumentsCount of 1 or less means no other document is open, so the form is shown
            // directly as a document instead of taking the base placement logic.
            if (dockPanel.DocumentsCount > 1) //generic call
                base.showDockedForm(dockPanel);
            else //3d is already open, dock next to it
                Show(dockPanel, DockState.Document);
        }

        /// <summary>
        /// called by the base class when the OnShown is invoked. This is usually the result of calling Show() 
        ///   or when the view is restored from a file.
        ///   If the UserControl is null this will create a new UserControl and set itself as the parent
        /// </summary>
        protected override void createUserControl(bool setFormSize)
        {
            // CreateSession is expected to call back into SetUserControl. If it fails it shows an
            // error and UserControl stays null.
            if (UserControl == null) //we are trying to show this window, so we need to create 
                //the view3D extension takes care of either creating the session or an error message
                main.View3dExtension.CreateSession(null, RelevantFor3DViewerExtent.GetRelevantMapExtent(main, false), false, setFormSize);
        }

        /// <summary>
        /// called by the View3dExtension.CreateSession()
        /// </summary>
        public void SetUserControl(View3DForm userControl, bool setFormSize)
        {
            this.UserControl = userControl;
            UpdateTitle();
            // The extra 2 pixels on each axis leave room for the border, so a 400x300 control
            // gives a 402x302 client area.
            if (setFormSize)
                ClientSize = UserControl.Size + new System.Drawing.Size(2, 2); //this has to be done with the dockAreaType created and before it is docked
            UserControl.Dock = System.Windows.Forms.DockStyle.Fill; //if it is not set to fill it won't be sized on showAtRelativePosition
            Controls.Add(UserControl);
			// Runs after the control is added, so the stored panel layout is applied to the new
			// session.
			LoadLayoutState();
			GuiHelpers.CheckTabOrder(this, QUARONEX.LibGo.WinForms.Helpers.TabOrderManager.TabScheme.AcrossFirst);
        }

		internal void UpdateTitle()
		{
			var title = ResLibViewerStrings._3D_Viewer;
            // A ">> " prefix marks this view as the active map control.
            if (main.GetActiveMapControl() == UserControl.GetViewer())
                title = ">> " + title;
            Text = title;
		}

		/// <summary>
		/// called by the base class when the FormClosing is invoked. This is usually the result of calling Close()
		/// user has closed our form. We need to do a cleanup here.
		/// </summary>
		protected override void disposeUserControl()
		{
			if (UserControl != null)
			{
				// Layout must be saved before the control is removed, because SaveLayoutState
				// reads from UserControl.
				SaveLayoutState();
                // Records whether the separate layer panel was actually showing, so the next
                // session can reopen it in the same state.
                tocSeparateVisible = tocSeparate &&
                    !(DockableView3DTreeForm.DockState == DockState.Hidden || DockableView3DTreeForm.DockState == DockState.Unknown);
                if (DockableView3DTreeForm.DockState != DockState.Unknown && DockableView3DTreeForm.DockState != DockState.Hidden)
                    BeginInvoke(new Action(() => DockableView3DTreeForm.DockState = DockState.Hidden));
				// the 3D map is reported closed while its control still stands, as the other viewer forms do
				main.OnMapClosed(UserControl.GetViewer());
				Controls.Remove(UserControl);
				// The session is disposed only after the control has been detached from the form.
				UserControl.DisposeSession();
				UserControl = null;
			}
		}

        /// <summary>
        /// this will set the UserControl TOCVisible and size based on what the user has set the toc to be
        /// </summary>
		public void LoadLayoutState()
		{
			// When the panel is separate, only the separate window's visibility is restored.
			// Embedded size and column widths are left untouched until the panel is embedded
			// again.
			UserControl.TOCIsSeparate = tocSeparate;
			if (!UserControl.TOCIsSeparate)
			{
				UserControl.TOCVisible = tocVisible;
				UserControl.TOCSize = tocSize;
				UserControl.View3DTreeControl.LayerColumnSize = layerColumnSize;
				UserControl.View3DTreeControl.SelectionCountColumnSize = selectionCountColumnSize;
				UserControl.View3DTreeControl.CheckTreeWidth();
			}
			else
			{
                if (tocSeparateVisible)
					DockableView3DTreeForm.Show(main.DockPanel, main.Form);
				else
					DockableView3DTreeForm.Hide();
			}
		}

        /// <summary>
        /// this will save the UserControl TOCVisible and size based on what the user has set the toc to be
        /// </summary>
		public void SaveLayoutState()
		{
			UpdateTocSeparate();
			// Embedded sizes are captured only while the panel is embedded, so values from the
			// last embedded state are kept while it is separate.
			if (!UserControl.TOCIsSeparate)
			{
				tocVisible = UserControl.TOCVisible;
				tocSize = UserControl.TOCSize;
				layerColumnSize = UserControl.View3DTreeControl.LayerColumnSize;
				selectionCountColumnSize = UserControl.View3DTreeControl.SelectionCountColumnSize;
			}
		}

        /// <summary>
        /// called to check if we should split the toc into its own separate window.
        /// </summary>
		public void UpdateTocSeparate()
		{
			tocSeparate = UserControl.TOCIsSeparate;
		}

		public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, System.Xml.XmlNode xmlNode, 
			ImportErrorLogger errorLogger)
		{
			base.ImportLayoutStateFromXml(importSettings, xmlNode, errorLogger);

			//handle the import for reading
			XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSeparate", ref tocSeparate, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSeparateVisible", ref tocSeparateVisible, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCVisible", ref tocVisible, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "TOCSize", ref tocSize, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "LayerColumnSize", ref layerColumnSize, errorLogger);
			XmlHelper.importOptionalValue(importSettings, xmlNode, "SelectionCountColumnSize", ref selectionCountColumnSize, errorLogger);

			// Applied immediately only if a session already exists. Otherwise the values wait for
			// SetUserControl.
			if (UserControl != null)
				LoadLayoutState();
		}

		public override System.Xml.XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
		{
			if (UserControl != null)
			{
				// A live session is saved first so the export reflects the current layout and not
				// stale fields.
				SaveLayoutState(); //save the user changes as needed
                tocSeparateVisible = tocSeparate &&
                    !(DockableView3DTreeForm.DockState == DockState.Hidden || DockableView3DTreeForm.DockState == DockState.Unknown);
			}

			XmlElement xmlLayout = xmlDocument.CreateElement("LayoutState");
			//add display items to save
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "TOCSeparate", tocSeparate);
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "TOCSeparateVisible", tocSeparateVisible);
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "TOCVisible", tocVisible);
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "TOCSize", tocSize);
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "LayerColumnSize", layerColumnSize);
			XmlHelper.exportValue(exportSettings, xmlDocument, xmlLayout, "SelectionCountColumnSize", selectionCountColumnSize);
			return xmlLayout;
		}

		public static DockableView3DForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
			ImportErrorLogger errorLogger)
		{
			// There is only one 3D form per manager. Import returns that form or creates it, and
			// null means no 3D extension is available.
			if (importSettings is LayerExportImportSettings les && les.Main.View3dExtension != null)
			{
				return les.Main.View3dExtension.GetOrCreateDockableView3DForm();
			}

			return null; //this can happen if the layers are null
		}

        /// <summary>
        /// sets the state of the 3D session, creating the session if there is none yet
        /// </summary>
        /// <param name="aoiLayer"></param>
        /// <param name="extent"></param>
        /// <param name="clipWithLoadedExtent"></param>
        public void SetState(AoiLayer aoiLayer, Extent extent, bool clipWithLoadedExtent)
        {
            // The first call creates the session with setFormSize true, while later calls only
            // update the area and extent of the existing session.
            if (UserControl == null)
            {
                main.View3dExtension.CreateSession(aoiLayer, extent, clipWithLoadedExtent, true);
            }
            else
            {
                main.View3dExtension.SetSessionState(aoiLayer, extent, clipWithLoadedExtent);
            }
        }
    }
}
