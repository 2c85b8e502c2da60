/*
 * Implements the main window's event handlers and menu actions, and keeps the menus and status bar
 * in step with the viewer manager. Dock-panel activation picks the active map viewer and brings a
 * tree's viewer to the front of its pane. Raster read and write errors arrive through a static
 * event, are marshalled onto the UI thread and shown one dialog at a time. The form's normal
 * bounds and toolbar layout are tracked across moves, resizes and state changes. On close it saves
 * settings, unsubscribes from manager, GPS and raster events and closes the remaining unowned
 * forms.
 */
using QUARONEX.CyraVel.Helpers;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QUARONEX.CyraVel.Forms
{
    public partial class CyraVelForm : Form
    {
        #region Event Handlers

        /// <summary>
        /// Runs whenever the dock panel's active content changes, including activation of tree
        /// forms and other non-viewer content.
        /// </summary>
        private void dockPanel1_ActiveContentChanged(object sender, EventArgs e)
        {
            // Content that is not a Form becomes null, so no viewer is selected and neither tree
            // branch below matches.
            var formToActivate = dockPanel1.ActiveContent as Form;
            IMapControl viewer = null;
            if (formToActivate is DockableMapViewerForm mapForm)
            {
                viewer = mapForm.UserControl?.MapControl;
                if (mapForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Float)
                {
                    // A floating viewer lives in its own window, so the main form's active control
                    // is cleared when such a viewer is activated.
                    this.ActiveControl = null;
                }
            }
            else if (formToActivate is QUARONEX.LibViewer.View3D.Forms.DockableView3DForm view3dForm)
            {
                viewer = view3dForm.UserControl?.GetViewer();
                if (view3dForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Float)
                {
                    this.ActiveControl = null;
                }
            }
            // Switching the active control, and then refreshing the scale display and map
            // commands, happens only on a real change, so re-activating the same viewer does no
            // extra work. A closing window whose map was already reported closed (its control
            // still set while it is removed) does not make that map active again.
            if (viewer != null && viewer != manager.GetActiveMapControl() && manager.MapControls.Contains(viewer))
            {
                manager.SetActiveMapControl(viewer);
                mapScaleCommand?.UpdateCurrentScale();
                manager.UpdateMapCommands();
            }
            // Activating a 2D or 3D layer tree brings its own viewer to the front of that viewer's
            // pane. Viewers that are hidden or have an unknown dock state are skipped.
            DisposingDockableWindow viewerForm = null;
            if (formToActivate is DockableMapViewerTreeForm tree &&
                tree.DockableMapViewerForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Unknown &&
                tree.DockableMapViewerForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden)
            {
                viewerForm = tree.DockableMapViewerForm;
            }
            else if (formToActivate is QUARONEX.LibViewer.View3D.Controls.DockableView3DTreeForm tree3d &&
                tree3d.DockableView3DForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Unknown &&
                tree3d.DockableView3DForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden)
            {
                viewerForm = tree3d.DockableView3DForm;
            }
            if (viewerForm?.Pane != null)
            {
                // The pane is switched only when it currently shows a different 2D or 3D viewer,
                // so other kinds of content in that pane are never replaced by this code.
                if (viewerForm.Pane.ActiveContent != viewerForm &&
                    (viewerForm.Pane.ActiveContent is DockableMapViewerForm || viewerForm.Pane.ActiveContent is QUARONEX.LibViewer.View3D.Forms.DockableView3DForm))
                {
                    viewerForm.Pane.ActiveContent = viewerForm;
                }
            }
        }

        private void manager_SpatialReferenceChangedEvent(QUARONEX.LibViewer.MapViewerManager manager, ISpatRef newSpatRef)
        {
            // The short name goes to the status label, and the full definition string is stored in
            // strSpatRefFull for the hover tooltip.
            var strSpatRef = string.Empty;
            if (newSpatRef != null)
            {
                // Underscores become spaces for display only, so a name such as A_B_C is shown as
                // "A B C".
                strSpatRef = newSpatRef.Name.Replace("_", " ");
                strSpatRefFull = newSpatRef.GetSpatRefString();
            }
            else
            {
                // With no spatial reference the label reads Unknown and the tooltip text becomes
                // empty.
                strSpatRef = ResCyraVelStrings.Unknown;
                strSpatRefFull = string.Empty;
            }
            toolStripStatusLabelSpatRef.Text = strSpatRef;
        }

        private void toolStripStatusLabelSpatRef_MouseHover(object sender, EventArgs e)
        {
            // The tooltip is placed 20 pixels to the right of the cursor. Cursor.Position is in
            // screen coordinates, so it is converted to this form's client coordinates before Show
            // is called with this form as the owner.
            System.Drawing.Point p = new System.Drawing.Point(Cursor.Position.X + 20, Cursor.Position.Y); ;
            p = PointToClient(p);
            this.toolTip1.Show(strSpatRefFull, this, p);
        }

        private void toolStripStatusLabelSpatRef_MouseLeave(object sender, EventArgs e)
        {
            this.toolTip1.Hide(this);
        }

        /// <summary>
        /// The event can be raised from a reader or writer on a background thread, so handling is
        /// posted to the UI thread with BeginInvoke and never blocks the caller.
        /// </summary>
        private void RasterReaderWriter_ReadWriteErrorEvent(RasterReadWriteErrorEventArgs args)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new RasterReadingWriting.ReadWriteErrorHandler(handleRasterReadWriteErrorEvent), new object[] { args });
            }
            else
            {
                handleRasterReadWriteErrorEvent(args);
            }
        }

        private void handleRasterReadWriteErrorEvent(RasterReadWriteErrorEventArgs args)
        {
            // The status bar message names the reader or writer, or shows Unknown when none is
            // given. It appears for two seconds and is also added to the message history.
            var msg = string.Format(args.Writing ? ResCyraVelStrings.Could_not_write_Raster____0__ : ResCyraVelStrings.Could_not_read_Raster____0__,
                (args.ReaderWriter != null ? args.ReaderWriter.Name : ResLibGoStrings.Unknown));
            showMessage(msg, 2000);
            if (manager.OtherSettings.ShowMessageDialogOnRasterError)
            {
                // Errors are keyed by file path. Errors without a reader or writer all share one
                // key, so they are queued and suppressed together.
                var path = args.ReaderWriter?.FilePath ?? string.Empty;

                // A path is skipped if the user chose not to be shown it again, or if it is
                // already waiting in the queue, so repeated errors for one file queue only one
                // dialog.
                if (!this.ignoreRasterErrors.Contains(path) && !this.rasterErrorsToShow.ContainsKey(path))
                {
                    rasterErrorsToShow.Add(path, msg);
                    // ShowDialog runs a modal message loop, so errors posted with BeginInvoke can
                    // re-enter this method while a dialog is open. currentlyShowingErrors makes
                    // those calls only enqueue, and the outer loop below shows them one after
                    // another instead of stacking dialogs.
                    if (!currentlyShowingErrors)
                    {
                        currentlyShowingErrors = true;
                        while (rasterErrorsToShow.Count > 0)
                        {
                            var tuple = rasterErrorsToShow.First();
                            // The ignore set is checked again because a path may have been
                            // suppressed while an earlier dialog in the same loop was open.
                            if (!ignoreRasterErrors.Contains(tuple.Key))
                            {
                                try
                                {
                                    var msgBox = WinFormsMessageBoxManager.CreateMessageBox(null);
                                    msgBox.AllowSaveResponse = true;
                                    msgBox.UseSavedResponse = false;
                                    msgBox.Text = tuple.Value;
                                    msgBox.Icon = QUARONEX.LibGo.Helpers.MessageBoxExIcon.Error;
                                    msgBox.Caption = ResLibGoStrings.Error;
                                    msgBox.SaveResponseText = QUARONEX.LibViewer.ResLibViewerStrings.Do_not_show_again_;
                                    msgBox.ShowDialog(); //since v3.2.2.4000 keep going even if messagebox failed
                                    // A saved response means the user ticked the do-not-show-again
                                    // box, so this path is never shown as a dialog again while the
                                    // form lives. Status bar messages still appear for it.
                                    if (msgBox.ResponseWasSaved != null)
                                    {
                                        ignoreRasterErrors.Add(tuple.Key);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // The entry is removed even if the dialog threw, so the loop always
                            // drains the queue and ends.
                            rasterErrorsToShow.Remove(tuple.Key);
                        }
                        currentlyShowingErrors = false;
                    }
                }
            }
        }

        /// <summary>
        /// Connect and Disconnect are enabled as opposites. When GPS info is selected for the
        /// status bar, a running device starts as No Signal until a signal update arrives.
        /// </summary>
        public void OnGpsStatusUpdated(bool enabled)
        {
            menuItem_GPS_Connect.Enabled = !enabled;
            menuItem_GPS_Disconnect.Enabled = enabled;
            if (this.manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.GPS)
            {
                this.toolStripStatusLabelAdditionalInfo.Text = (enabled ? ResCyraVelStrings.No_Signal : ResCyraVelStrings.GPS_offline);
            }
        }

        public void OnGpsSignalUpdated(bool valid, QUARONEX.LibViewer.GPS.GpsSignal signal, QUARONEX.LibGo.Vector.DVector3 projectedPos)
        {
            if (this.manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.GPS)
            {
                if (valid)
                {
                    // A satellite count of 99 shows the generic valid-signal text instead of a
                    // count, and a PDOP of 99 leaves the PDOP part out. With 7 satellites and a
                    // PDOP of 1.5, the status bar shows the satellite text followed by ", " and
                    // the PDOP text.
                    var msg = (signal.NumSatellites != 99 ? string.Format(ResCyraVelStrings._0__GPS_Satellites, signal.NumSatellites) : ResCyraVelStrings.Valid_GPS_Signal);
                    if (signal.Pdop != 99)
                    {
                        msg += ", " + string.Format(ResCyraVelStrings.PDOP___0_, signal.Pdop);
                    }
                    this.toolStripStatusLabelAdditionalInfo.Text = msg;
                }
                else
                {
                    this.toolStripStatusLabelAdditionalInfo.Text = ResCyraVelStrings.No_Signal;
                }
            }
        }

        /// <summary>
        /// Refreshes every viewer's GUI and then recomputes the menu state from the manager. It
        /// rebuilds the saved-layout submenu each time it runs.
        /// </summary>
        public void OnUpdateGui()
        {
            foreach (var form in manager.MapControls.Select(m => m.FindForm()))
            {
                if (form is DockableMapViewerForm dockableMap)
                {
                    dockableMap.UserControl.UpdateGui();
                }
                else if (form is QUARONEX.LibViewer.View3D.Forms.DockableView3DForm dockableMap3d)
                {
                    dockableMap3d.UserControl.UpdateGui();
                }
            }
            // The two link menu items are kept mutually exclusive, and both are unchecked when the
            // viewers are not linked.
            if (manager.MapControlsLinked)
            {
                if (manager.LinkType == QUARONEX.LibViewer.LinkType.Extent)
                {
                    this.menuItem_Window_LinkCenter.Checked = false;
                    this.menuItem_Window_LinkExtent.Checked = true;
                }
                else if (manager.LinkType == QUARONEX.LibViewer.LinkType.Center)
                {
                    this.menuItem_Window_LinkExtent.Checked = false;
                    this.menuItem_Window_LinkCenter.Checked = true;
                }
            }
            else
            {
                this.menuItem_Window_LinkExtent.Checked = false;
                this.menuItem_Window_LinkCenter.Checked = false;
            }
            if (manager.View3dExtension != null)
            {
                this.menuItem_Window_Link3DViewer.Checked = manager.View3dExtension.Link3DViewer;
                this.menuItem_Window_Link3DViewer.Enabled = manager.Is3dViewerOpen;
            }
            this.menuItem_Window_ShowMultiCursor.Checked = manager.ShowMultiCursor;
            // Linking needs at least two 2D map controls, while the multi-cursor counts every
            // control. For example, with one 2D viewer and one 3D viewer, linking is disabled (one
            // MapControl) but the multi-cursor is enabled (two controls).
            this.menuItem_Window_LinkCenter.Enabled = this.menuItem_Window_LinkExtent.Enabled = this.manager.MapControls.OfType<MapControl>().Count() > 1;
            this.menuItem_Window_ShowMultiCursor.Enabled = this.manager.MapControls.Count > 1;
            //add saved window layouts
            this.toolStripMenuItemLoadSavedLayout.DropDownItems.Clear();
            foreach (var savedLayout in manager.SavedWindowLayouts)
            {
                // Each layout becomes an item carrying only its name. LoadSavedLayoutItem_OnClick
                // finds the layout again by that text, so with duplicate names the first match is
                // loaded.
                this.toolStripMenuItemLoadSavedLayout.DropDownItems.Add(savedLayout.Name).Click += LoadSavedLayoutItem_OnClick;
            }
            // The load and remove menus are enabled together, only when at least one saved layout
            // exists.
            this.toolStripMenuItemLoadSavedLayout.Enabled = this.toolStripMenuItemRemoveSavedLayout.Enabled = toolStripMenuItemLoadSavedLayout.DropDownItems.Count > 0;
            this.toolStripMenuItemLoadProjectWindowLayout.Enabled = manager.ProjectWindowLayout != null;
            this.toolStripMenuItemSaveLayout.Enabled = manager.MapControls.Count > 0;

            //statusbarinfo
            SetAdditionalStatusbarInfo();

            if (this.manager.GpsDevice != null)
            {
                this.menuItem_GPS_center.Checked = this.manager.GpsDevice.CenterOnGps;
            }

            // The embedded layout item is hidden in the Express edition, when no project is open,
            // or when the project container has no embedded print project.
            this.openEmbeddedLayoutToolStripMenuItem.Available = !manager.IsExpress && manager.Project != null && manager.Project.ContainerHasEmbeddedPrintProject;

            editedLayerCommand.Invalidate();
        }

        private void LoadSavedLayoutItem_OnClick(object sender, EventArgs e)
        {
            // Matches by the clicked item's text. If no layout with that name exists any more,
            // nothing happens.
            var layoutInfo = manager.SavedWindowLayouts.FirstOrDefault(s => s.Name == (sender as ToolStripItem)?.Text);
            if (layoutInfo != null)
            {
                manager.LoadSavedWindowLayout(layoutInfo.LayoutXml, layoutInfo.StatesXml, null);
            }
        }

        private void showMessageTimer_Tick(object sender, EventArgs e)
        {
            this.toolStripStatusLabelMessage.Text = string.Empty;
            this.showMessageTimer.Stop();
        }

        /// <summary>
        /// Shows msg in the status bar until the timer fires. A new message restarts the timer, so
        /// only the latest message's duration counts.
        /// </summary>
        public void showMessage(string msg, int timeMs)
        {
            this.showMessageTimer.Stop();
            this.toolStripStatusLabelMessage.Text = msg;
            // For example, a timeMs of 0 or -5 becomes a 1 ms interval.
            this.showMessageTimer.Interval = Math.Max(1, timeMs); //must be positive
            this.showMessageTimer.Start();
            messages.AddLast(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "   " + msg);
            // Only the 20 newest entries are kept: adding a 21st drops the oldest.
            while (messages.Count > 20)
            {
                messages.RemoveFirst();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // This handles window state changes, such as maximize or restore, that differ from the
            // state the toolbars were last arranged for. Minimizing never triggers an arrangement,
            // and nothing is arranged while the manager has drawing disabled.
            if (manager != null && manager.DrawingEnabled && formStateOnToolbarArrangement != WindowState && WindowState != FormWindowState.Minimized)
            {
                ArrangeToolbarsBecauseWindowChanged();
            }
            setWindowLocationAndSize();
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            setWindowLocationAndSize();
        }
        /// <summary>
        /// Records the window bounds only while the window is in the normal state, so maximized or
        /// minimized bounds never replace the remembered normal ones.
        /// </summary>
        private void setWindowLocationAndSize()
        {
            if (WindowState == FormWindowState.Normal && !_ignoreWindowSizeChange)
            {
                _normalWindowLeft = this.Left;
                _normalWindowTop = this.Top;
                _normalWindowWidth = this.Width;
                _normalWindowHeight = this.Height;
            }
        }
        /// <summary>
        /// Restores a saved placement. The window is first set to Normal so that Left, Top, Width
        /// and Height apply to the normal bounds, and then the requested state, such as Maximized,
        /// is applied on top.
        /// </summary>
        public void SetWindowPosition(System.Windows.Forms.FormWindowState windowState, int windowLeft, int windowTop, int windowWidth, int windowHeight)
        {
            // The move and resize events raised by the assignments below would call
            // setWindowLocationAndSize with intermediate bounds. The flag blocks those updates,
            // and finally clears it even if an assignment throws.
            _ignoreWindowSizeChange = true;
            try
            {
                this.WindowState = FormWindowState.Normal;
                _normalWindowLeft = windowLeft;
                _normalWindowTop = windowTop;
                _normalWindowWidth = windowWidth;
                _normalWindowHeight = windowHeight;
                _normalWindowState = windowState;
                this.Left = _normalWindowLeft;
                this.Top = _normalWindowTop;
                this.Width = _normalWindowWidth;
                this.Height = _normalWindowHeight;
                this.WindowState = _normalWindowState;
            }
            finally
            {
                _ignoreWindowSizeChange = false;
            }
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A close already cancelled by earlier code is left alone. manager.OnClosing may
            // itself cancel, and settings are saved only when the close still goes ahead.
            if (!e.Cancel)
            {
                manager.OnClosing(e);
                if (!e.Cancel)
                {
                    manager.SaveSettings();
                    manager.SaveFormConfigSettings();
                }
            }
            // The base is called in every case, so FormClosing subscribers still run and see the
            // final Cancel value.
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // The viewers are closed before the manager is disposed. The handlers are detached
            // first so no manager, GPS or raster callback reaches this form afterwards.
            manager.CloseAllMapViewers();
            manager.SpatialReferenceChangedEvent -= manager_SpatialReferenceChangedEvent;
            // ReadWriteErrorEvent is reached through the type name, so the handler is removed
            // explicitly. Otherwise the event would keep calling into this closed form.
            RasterReadingWriting.ReadWriteErrorEvent -= RasterReaderWriter_ReadWriteErrorEvent;
            manager.GpsDevice.GpsSignalUpdatedEvent -= OnGpsSignalUpdated;
            manager.GpsDevice.GpsStatusUpdatedEvent -= OnGpsStatusUpdated;
            manager.SpatialReferenceChangedEvent -= manager_SpatialReferenceChangedEvent;
            manager.Dispose();
            // Application.OpenForms is copied first because closing forms changes that collection.
            // Each unowned form is closed with BeginInvoke, so the Close runs after this handler
            // returns. Owned forms are skipped and left to their owners.
            foreach (var f in new System.Collections.ArrayList(Application.OpenForms))
            {
                if (f != this && ((Form)f).Owner == null)
                {
                    ((Form)f).BeginInvoke(new System.Threading.ThreadStart(((Form)f).Close));
                }
            }
        }

        /// <summary>
        /// Drawing is suspended for the whole interactive resize. OnResizeEnd resumes it after one
        /// refresh.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            manager.SuspendDrawing();
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            
            // Toolbars are arranged and the maps are refreshed to the new extent before drawing
            // resumes, so only the final size is drawn.
            ArrangeToolbarsBecauseWindowChanged();
            manager.RefreshMaps(MapRefresh.MapExtent);
            manager.ResumeDrawing();
            base.OnResizeEnd(e);
            // Marks the project as changed so that the new window size is saved with it.
            manager.ProjectWasChanged(); //saving window size
        }

        /// <summary>
        /// Rearranges the toolbars only when the width or window state differs from the values
        /// recorded at the last arrangement. Repeated calls with the same size do nothing.
        /// </summary>
        private void ArrangeToolbarsBecauseWindowChanged()
        {
            var formWidth = this.Width;
            var formState = this.WindowState;
            if (formWidthOnToolbarArrangement != formWidth || formStateOnToolbarArrangement != formState)
            {
                // A nested call returns at once with a warning and does not record new values, so
                // a later call with a changed size still arranges the toolbars.
                if (currentlyArranging)
                {
                    //debug because could happen?!?!
                    GlobalLog.LogWarning(LoggingStackTrace.Create(), "ArrangeToolbarsBecauseWindowChanged called again while still in progress.");
                    return;
                }
                try
                {
                    currentlyArranging = true;
                    if (manager?.ArrangeableCommandsNode != null)
                    {
                        manager.SetArrangeableCommands(manager.ArrangeableCommandsNode, true);
                    }
                    // The values are recorded only after SetArrangeableCommands returns. If it
                    // throws, the old values remain and the next size change retries.
                    formWidthOnToolbarArrangement = formWidth;
                    formStateOnToolbarArrangement = formState;
                }
                finally
                {
                    currentlyArranging = false;
                }
            }
        }

        #endregion

        #region Protected Methods 

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The request is marked handled before the base runs, and the main help topic for this
            // form is then shown.
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
            showMainHelp();
        }

        #endregion

        #region Private Methods 

        private void showMainHelp()
        {
            HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, typeof(CyraVelForm));
        }

        private void menuItem_ShowHelp_Click(object sender, EventArgs e)
        {
            showMainHelp();
        }

        private void menuItem_AddData_FromTree_Click(object sender, EventArgs e)
        {
            // Either call may return null, in which case nothing is shown.
            manager.GetMatchingCommand<AddLayersCommand>()?.GetOrCreateForm()?.Show(manager.DockPanel, this);
        }

        private void fromURLConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Blank or whitespace input is ignored. A failure while adding the layer is logged
            // rather than shown to the user.
            var url = GuiHelpers.GetUserString(ResLibViewerStrings.URLConnection, null, false, false, CharacterCasing.Normal, HelpTopicConnectWithUrl);
            if (!string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    manager.AddLayerFromFile(url);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }

        private void menuItem_GPS_Connect_Click(object sender, EventArgs e)
        {
            manager.GpsDevice.StartGps();
        }
        private void menuItem_GPS_Disconnect_Click(object sender, EventArgs e)
        {
            manager.GpsDevice.StopGps();
        }

        private void menuItem_GPS_Settings_Click(object sender, EventArgs e)
        {
            this.manager.GpsDevice.ShowGpsSettings();
        }

        private void menuItem_File_Open_Click(object sender, EventArgs e)
        {
            // The project is opened only when AskSave returns false. Errors from OpenProject are
            // logged.
            if (!this.manager.AskSave())
            {
                try
                {
                    this.manager.OpenProject();
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }

        private void menuItem_AddRasterFromFolder_Click(object sender, EventArgs e)
        {
            new OpenRasterFromFolderForm(this.manager).ShowOnTopOf(this);
        }

        private void menuItem_center_once_Click(object sender, EventArgs e)
        {
            this.manager.GpsDevice.CenterAtGpsPosition(true);
        }

        private void menuItem_GPS_center_Click(object sender, EventArgs e)
        {
            // The check mark toggles first, and the device's centering mode follows its new value.
            this.menuItem_GPS_center.Checked = !this.menuItem_GPS_center.Checked;
            this.manager.GpsDevice.CenterOnGps = this.menuItem_GPS_center.Checked;
        }

        private void menuItem_RemoveLogs_Click(object sender, EventArgs e)
        {
            // Collects feature layers whose names start with "GPS_Log_" but leaves out the log
            // layer the GPS device is currently writing. If none match, an empty array is passed.
            var layers = new List<QUARONEX.LibViewer.Layer.FeatureLayer>();
            foreach (var layer in manager.FeatureLayers)
            {
                if (layer.Name.StartsWith("GPS_Log_") && layer != manager.GpsDevice.GpsLogLayer)
                {
                    layers.Add(layer);
                }
            }
            manager.RemoveLayers(layers.ToArray());
        }

        private void menuItem_Window_Add_Click(object sender, EventArgs e)
        {
            this.manager.AddNewMapViewer();
            // Layer properties are loaded again after the new viewer is added.
            this.manager.LoadLayerProperties();
        }

        private void menuItem_Window_LinkExtent_Click(object sender, EventArgs e)
        {
            // Checking extent linking unchecks center linking, so only one link type is active.
            // Unchecking passes false, which unlinks the viewers.
            this.menuItem_Window_LinkExtent.Checked = !this.menuItem_Window_LinkExtent.Checked;
            if (this.menuItem_Window_LinkExtent.Checked)
            {
                this.menuItem_Window_LinkCenter.Checked = false;
            }
            manager.SetMapControlsLinked(this.menuItem_Window_LinkExtent.Checked, QUARONEX.LibViewer.LinkType.Extent);
        }

        private void menuItem_Window_LinkCenter_Click(object sender, EventArgs e)
        {
            // Mirrors the extent handler: checking center linking unchecks extent linking before
            // the manager is told.
            this.menuItem_Window_LinkCenter.Checked = !this.menuItem_Window_LinkCenter.Checked;
            if (this.menuItem_Window_LinkCenter.Checked)
            {
                this.menuItem_Window_LinkExtent.Checked = false;
            }
            manager.SetMapControlsLinked(this.menuItem_Window_LinkCenter.Checked, QUARONEX.LibViewer.LinkType.Center);
        }

        private void menuItem_Window_Link3DViewer_Click(object sender, EventArgs e)
        {
            // Without a 3D extension the click does nothing. Otherwise the check mark is set from
            // the extension's value after the toggle, not toggled on its own.
            if(manager.View3dExtension != null)
            {
                manager.View3dExtension.Link3DViewer = !manager.View3dExtension.Link3DViewer;
                this.menuItem_Window_Link3DViewer.Checked = manager.View3dExtension.Link3DViewer;
            }
        }

        private void menuItem_Window_ShowMultiCursor_Click(object sender, EventArgs e)
        {
            this.menuItem_Window_ShowMultiCursor.Checked = !this.menuItem_Window_ShowMultiCursor.Checked;
            manager.ShowMultiCursor = menuItem_Window_ShowMultiCursor.Checked;
        }

        private void menuItem_Settings_Click(object sender, EventArgs e)
        {
            try
            {
                new SettingsForm(manager).ShowDialogEx();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void menuItem_CacheUsage_Click(object sender, EventArgs e)
        {
            // A full garbage collection is forced just before the cache snapshot is generated and
            // shown.
            GC.Collect();
            new LibGo.WinForms.Forms.CacheDebugForm(QUARONEX.LibGo.Data.Raster.CacheUsage.CacheDebugInfo.GenerateInfo()).ShowDialogEx();
        }

        private void menuItem_About_Click(object sender, EventArgs e)
        {
            // The Express edition gets its own about text and logo.
            new AboutForm(manager.AppConfig, (manager.IsExpress ? ResCyraVelStrings.AboutText_Express : ResCyraVelStrings.AboutText), (manager.IsExpress ? ResCyraVelImages.Logo_vertical_Express : ResCyraVelImages.Logo_vertical)).ShowDialogEx();
        }

        private void menuItem_AddData_FromSQLQuery_Click(object sender, EventArgs e)
        {
            try
            {
                new QueryLayerForm(this.manager).ShowOnTopOf(this);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void menuItem_File_Exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menuItem_Print_newLayout_Click(object sender, EventArgs e)
        {
            // Only 2D MapControl instances count, so with only 3D viewers open an error box is
            // shown and no layout viewer is created.
            if (!manager.MapControls.OfType<MapControl>().Any())
            {
                MessageBoxEx.Show(ResLibViewerStrings.Click_At_least_one_2D_MapViewer_needed_, ResLibViewerStrings.Create_Layout, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }
            manager.SetupLayoutViewer();
        }

        #endregion
    }
}
