/*
 * Routes mouse and keyboard input from the map controls to whichever tool owns it, and batches
 * redraws through a nested suspend counter. Every input handler brackets its work with
 * SuspendDrawing and ResumeDrawing, so maps refresh once, when the outermost ResumeDrawing brings
 * the counter back to zero. Changes reported while drawing is suspended are kept in flags and a
 * pending sub-layer list, and ResumeDrawing replays them in a fixed order at that point. A
 * secondary tool, set with SetOtherTool, takes over input while the middle mouse button or its key
 * is held and hands control back once both are released.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using global::QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.UndoRedo;
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.View3D;

namespace QUARONEX.LibViewer;
public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons
{
    public void ChangePropertyWithUndo(ICanUndoRedo relatedObj, PropBag propertyBag, string propertyName, object newValue)
    {
        // Reads the property spec before changing it, so the undo entry below can capture the old
        // value.
        PropBag.APropSpec prop = propertyBag[propertyName];
        // The undo record has to be added before the assignment on the next line; assigning first
        // would make prop.Value hold the new value and the undo would restore nothing.
        UndoRedoManager.AddUndo(new PropertyChangeOperation(relatedObj,
                                                            prop.Name,
                                                            prop.DisplayName,
                                                            prop.Value,
                                                            true));
        prop.Value = newValue;
    }

    #region Public Methods

    /// <summary>
    /// Must be paired with EndUpdate, which undoes these three steps in reverse order. Undo entries
    /// added in between go into one operation started here.
    /// </summary>
    public void BeginUpdate()
    {
        SuspendDrawing();
        UndoRedoManager.StartOperation();
        ChangeEventSuspender.Suspend();
    }

    public void EndUpdate()
    {
        // Resumes in the reverse order of BeginUpdate, so change events and the undo operation are
        // closed before the final ResumeDrawing can trigger a refresh and replay deferred events.
        ChangeEventSuspender.Resume();
        UndoRedoManager.StopOperation();
        ResumeDrawing();
    }

    #endregion Public Methods

    #region Protected Methods

    private void OnTreeChanged()
    {
        // While drawing is disabled, the change is only remembered in a flag; ResumeDrawing calls
        // this method again once the suspend count returns to zero.
        if (DrawingEnabled)
        {
            TreeChangedEvent?.Invoke(this);
            // Map commands are refreshed with every delivered tree change, which is why
            // ResumeDrawing skips its separate command update when it replays a tree change.
            UpdateMapCommands();
        }
        else
        {
            treeChangedWhileSuspended = true;
        }
    }

    private void OnNodesChanged()
    {
        if (DrawingEnabled)
        {
            NodesChangedEvent?.Invoke(this);
        }
        else
        {
            // Deferred like tree changes and replayed last by ResumeDrawing.
            nodesChangedWhileSuspended = true;
        }
    }

    private void DisposeDemMosaics()
    {
        // The finally block clears both references even if a Dispose call throws, so a failed
        // mosaic is never reused; the exception still propagates to the caller.
        try
        {
            demMosaicUsage?.Dispose();
            foreach (var usage in demMosaicUsages.Values)
            {
                usage?.Dispose();
            }
        }
        finally
        {
            demMosaicUsage=null;
            demMosaicUsages.Clear();
        }
    }
    #endregion Protected Methods

    #region Private Methods

    public void DemsChanged(RasterLayer rasterLayer)
    {
        // Cached mosaics are dropped first, so the next use rebuilds them from the changed layers.
        // The 3D session, if there is one, is then told to check its DEM layers again before
        // listeners are notified.
        DisposeDemMosaics();
        View3DSession? session3d = View3dExtension?.Session;
        session3d?.DemMosaic.SetCheckDemLayers(true);


        DemsChangedEvent?.Invoke(this);
    }


    public void ReCreateSubLayersFor(ILayerWithSubLayers layer)
    {
        // While drawing is suspended, recreation is queued and done by the outermost
        // ResumeDrawing, just before the counter reaches zero.
        if (DrawingSuspended)
        {
            subLayersNeedToBeRecreatedFor.Add(layer);
        }
        else
        {
            layer.ReCreateSubLayersInternal();
        }
    }

    public void SuspendDrawing()
    {
        // Nesting counter: each call must be matched by one ResumeDrawing, and only the call that
        // brings it back to zero refreshes.
        suspendDrawing++;
    }

    public void ResumeDrawing()
    {
        // Queued sub-layers are recreated while the counter is still 1, so drawing stays suspended
        // during recreation. Example: two nested SuspendDrawing calls give a count of 2; the first
        // resume only decrements to 1, and the second recreates the layers, decrements to 0 and
        // refreshes.
        if (suspendDrawing == 1 && subLayersNeedToBeRecreatedFor.Count > 0)
        {

            // The list is copied and cleared before the loop, so layers queued again during
            // recreation are kept for a later resume and the loop does not enumerate a list that
            // is being changed.
            ILayerWithSubLayers[] toBeRecreated = subLayersNeedToBeRecreatedFor.ToArray();
            subLayersNeedToBeRecreatedFor.Clear();

            foreach (ILayerWithSubLayers layer in toBeRecreated)
            {
                layer.ReCreateSubLayersInternal();
            }
        }

        suspendDrawing--;

        if (suspendDrawing == 0)
        {
            suspendDrawing = 0;
            // Replay order at zero: map refresh, then selection change, then tree change (which
            // also updates map commands), then node change.
            RefreshMaps(MapRefresh.Nothing);

            if (selectionChangedWhileSuspended)
            {
                selectionChangedWhileSuspended = false;
                layerSelectionChanged();
            }

            if (treeChangedWhileSuspended)
            {
                treeChangedWhileSuspended = false;
                OnTreeChanged();
            }
            else if (mapCommandsNeedToBeUpdated)
            {
                UpdateMapCommands();
            }

            mapCommandsNeedToBeUpdated = false;

            if (nodesChangedWhileSuspended)
            {
                nodesChangedWhileSuspended = false;
                OnNodesChanged();
            }
        }
        else if (suspendDrawing < 0)
        {
            try
            {
                // The exception is thrown and caught only so it can be logged with a stack trace
                // showing the unbalanced caller; the counter is then reset to zero so later pairs
                // work again.
                throw new Exception("MapViewerManager ResumeDrawing was called too many times.");
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e);
            }
            suspendDrawing = 0;
        }
    }

    public void ForceMapRefresh()
    {
        // Resumes repeatedly down to zero, which forces the refresh, sub-layer recreation and
        // deferred events, then restores the saved count so the callers' own pending ResumeDrawing
        // calls still balance. The finally restores the count even if a replay throws.
        int value = suspendDrawing;
        try
        {
            while (suspendDrawing > 0)
            {
                ResumeDrawing();
            }
        }
        finally
        {
            suspendDrawing = value;
        }
    }

    public void CenterMapAt(DVector2 pos)
    {
        // Suspending makes all maps redraw once after every extent has been moved, rather than
        // once per map.
        SuspendDrawing();
        try
        {
            foreach (var map in mapControls.OfType<MapControl>())
            {
                // Overview maps keep their extent; only the other maps are centred on pos.
                if (!map.IsOverview)
                {
                    Extent extent = map.MapInfo.Extent;
                    extent.CenterAt(pos.X, pos.Y);
                    map.SetMapExtent(extent);
                }
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    /// <summary>
    /// Tool for pan, zoom and select
    /// </summary>
    public void SetOtherTool(BaseTool? otherTool, SpecialKeyControl? otherToolKey)
    {
        // The new tool starts inactive; it becomes active only through the middle button in
        // OnMapMouseDown or its key in OnMapKeyDown.
        this.otherTool = otherTool;
        this.otherToolKey = otherToolKey;
        this.otherToolActive = false;
    }


    public void OnMapMouseDoubleClick(MapControl mapControl, MouseEventArgs e)
    {
        SuspendDrawing();
        try
        {
            // The secondary tool gets the double-click only while it is active; otherwise the
            // active tool, if any, gets it.
            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnMouseDoubleClick(mapControl, e);
            }
            else
            {
                ActiveTool?.OnMouseDoubleClick(mapControl, e);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    public void OnMapMouseWheel(MapControl mapControl, MouseEventArgs e)
    {
        SuspendDrawing();
        try
        {
            // Because && binds tighter than ||, the wheel goes to the secondary tool while it is
            // active, and also when no active tool is set but a secondary tool exists. Example:
            // otherToolActive false, otherTool set, ActiveTool null: the secondary tool zooms.
            if (otherToolActive || otherTool is not null && ActiveTool is null)
            {
                otherTool?.OnMouseWheel(mapControl, e);
            }
            else
            {
                ActiveTool?.OnMouseWheel(mapControl, e);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    public void OnMapMouseLeaveWrapped(MapControl mapControl, EventArgs e)
    {
        SuspendDrawing();
        try 
        { 
            // The viewer's own leave handling runs first, then the tool that owns input gets the
            // event.
            OnMapMouseLeave(mapControl, e);
            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnMouseLeaveWrapped(mapControl, e);
            }
            else if (ActiveTool is not null)
            {
                ActiveTool.OnMouseLeaveWrapped(mapControl, e);
            }

            // The halo centre and the multi-cursor geometry are cleared so neither stays drawn at
            // the last pointer position after the mouse has left the map.
            if (SpecialKeyControls.ShowDigitizingHalo.IsActive)
            {
                SpecialKeyControls.ShowDigitizingHalo.EllipseElement.Center = null;
                RefreshMaps(MapRefresh.Graphics);
            }

            if (showMultiCursor)
            {
                MultiCursor.geometry = null;
                RefreshMaps(MapRefresh.Graphics);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    public void OnMapMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        SuspendDrawing();
        try
        {
            // The clicked map becomes the active control before any tool sees the press.
            SetActiveControl(mapControl);

            // The middle button switches to the secondary tool only if the active tool has no
            // button held, so a drag already under way in the active tool is not taken over
            // midway.
            if (!otherToolActive && otherTool is not null && e.Button is MouseButtons.Middle)
            {
                if (ActiveTool is null || !ActiveTool.AnyButtonPressed)
                {
                    otherToolActive = true;
                    SetMapCursor(otherTool.MapCursor);
                }
            }

            // The same press that activated the secondary tool is passed on to it, so it can start
            // its own drag at once.
            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnMouseDownWrapped(mapControl, e);
            }
            else
            {
                ActiveTool?.OnMouseDownWrapped(mapControl, e);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    /// <summary>
    /// Passes the move to the tool that has the mouse (the other tool while it is active), then to
    /// the viewer's own handling.
    /// </summary>
    public void OnMapMouseMoveWrapped(MapControl mapControl, MouseEventArgs e)
    {
        SuspendDrawing();
        try
        {
            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnMouseMove(mapControl, e);
            }
            else
            {
                ActiveTool?.OnMouseMove(mapControl, e);
            }
            // The viewer's own move handling runs after the tool has reacted.
            OnMapMouseMove(mapControl, e);
        }
        finally
        {
            ResumeDrawing();
        }
    }

    public void OnMapMouseUp(MapControl mapControl, MouseEventArgs e)
    {
        SuspendDrawing();
        try
        {
            if (otherToolActive && otherTool is not null)
            {
                // Only a release of a button the tool recorded as pressed is forwarded, so a
                // release that follows a press on another control or tool is not seen as the end
                // of a drag.
                if (otherTool.IsButtonPressed(e.Button))
                {
                    otherTool.OnMouseUpWrapped(mapControl, e);
                }

                // After each release the secondary tool may hand input back to the active tool.
                checkOtherToolActive();
            }
            else if (ActiveTool is not null && ActiveTool.IsButtonPressed(e.Button))
            {
                ActiveTool.OnMouseUpWrapped(mapControl, e);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    private void checkOtherToolActive()
    {
        // Deactivation needs both conditions: no mouse button held on the secondary tool and its
        // key not held (or not available). Either one keeps it active. The map cursor then goes
        // back to the active tool's cursor, or to the default cursor when no tool is active.
        if (otherToolActive && otherTool?.AnyButtonPressed == false)
        {
            if (!otherToolKey!.IsAvailable || !CurrentKeyState.IsPressed(otherToolKey))
            {
                otherToolActive = false;
                if (ActiveTool is null)
                {
                    SetMapCursor(Cursors.Default);
                }
                else
                {
                    SetMapCursor(ActiveTool.MapCursor);
                }
            }
        }
    }

    public void OnMapKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        // Events already handled elsewhere, or without a map, are ignored before drawing is
        // suspended.
        if (e.Handled || mapControl is null)
        {
            return;
        }

        SuspendDrawing();
        try
        {
            Keys key = CurrentKeyState.GetPressedKeyCode(e);

            // The secondary tool is activated by its key only when it differs from the active tool
            // and the active tool has no mouse button held. The early return marks the key as
            // handled, so no tool, pan, toggle or map command sees this keystroke; the finally
            // still resumes drawing.
            if (!otherToolActive && otherTool is not null && otherTool!=ActiveTool && otherToolKey!.IsAvailable && CurrentKeyState.WasPressed(otherToolKey, key))
            {
                if (ActiveTool is null || !ActiveTool.AnyButtonPressed)
                {
                    otherToolActive = true;
                    SetMapCursor(otherTool.MapCursor);
                    e.Handled = true;
                    return;
                }
            }

            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnKeyDown(mapControl, e);
            }
            else
            {
                ActiveTool?.OnKeyDown(mapControl, e);
            }

            // Once a tool has handled the key, the viewer shortcuts below are skipped.
            if (e.Handled)
            {
                return;
            }

            /////////////////////////// Pan ///////////////////////////
            double panX = 0;
            double panY = 0;
            // Only the first matching pan key counts. The shift is the pixel size times PanFactor,
            // truncated to whole pixels, then converted to map units. Example: Height 600 and
            // PanFactor 0.25 give 150 pixels; with CellSize.Y 2 the extent moves up by 300 units.
            if (SpecialKeyControls.PanUp.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.PanUp, key))
            {
                panY += (int)(mapControl.MapInfo.Height * OtherSettings.PanFactor) * mapControl.MapInfo.CellSize.Y;

            }
            else if (SpecialKeyControls.PanDown.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.PanDown, key))
            {
                panY -= (int)(mapControl.MapInfo.Height * OtherSettings.PanFactor) * mapControl.MapInfo.CellSize.Y;
            }
            else if (SpecialKeyControls.PanLeft.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.PanLeft, key))
            {
                panX -= (int)(mapControl.MapInfo.Width * OtherSettings.PanFactor) * mapControl.MapInfo.CellSize.X;
            }
            else if (SpecialKeyControls.PanRight.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.PanRight, key))
            {
                panX = (int)(mapControl.MapInfo.Width * OtherSettings.PanFactor) * mapControl.MapInfo.CellSize.X;
            }

            // A pan consumes the key and returns, so pan keys never trigger the shortcuts below.
            if (panX != 0 || panY != 0)
            {
                Extent newExtent = mapControl.MapInfo.Extent;
                newExtent.Offset(panX, panY);
                SetMapExtent(newExtent, mapControl);
                e.Handled = true;
                return;
            }

            /////////////////////////// to a specified scale ///////////////////////////
            if (SpecialKeyControls.ZoomToSpecificMapScale.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ZoomToSpecificMapScale, key))
            {
                // The current scale is rounded before comparing, so a map already at the target is
                // left alone. Example: MapScale 4999.6 rounds to 5000; with SpecificMapScale 5000
                // nothing is set, but the key still counts as handled.
                if (OtherSettings.SpecificMapScale != Math.Round(mapControl!.MapScale, 0))
                {
                    mapControl.MapScale = OtherSettings.SpecificMapScale;
                }

                e.Handled = true;
            }
            ////////////////////////// toggle the selected //////////////////////////
            else if (SpecialKeyControls.ToggleSelected.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleSelected, key))
            {
                LayerSelection.ToggleSelected(mapControl);
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleSelectedGlobal.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleSelectedGlobal, key))
            {
                LayerSelection.ToggleSelectedGlobal();
                e.Handled = true;
            }
            else if (SpecialKeyControls.ActivateSelected.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ActivateSelected, key))
            {
                LayerSelection.CheckSelected(mapControl, true);
                e.Handled = true;
            }
            else if (SpecialKeyControls.DeactivateSelected.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.DeactivateSelected, key))
            {
                LayerSelection.CheckSelected(mapControl, false);
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleLighting.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleLighting, key))
            {
                mapControl.SetShading(!mapControl.Shading);
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleShadows.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleShadows, key))
            {
                mapControl.SetShadows(!mapControl.Shadows);
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleStereo.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleStereo, key))
            {
                mapControl.SetAnaglyph(!mapControl.Anaglyph);
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleScalebar.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleScalebar, key))
            {
                mapControl.ShowScaleBar = !mapControl.ShowScaleBar;
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleGrid.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleGrid, key))
            {
                mapControl.ShowGrid = !mapControl.ShowGrid;
                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleDrawFeatureVertices.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleDrawFeatureVertices, key))
            {
                // The vertex, label and multi-reshape toggles each show a short on/off message for
                // 3000 ms.
                DrawFeatureVertices = !DrawFeatureVertices;
                if (DrawFeatureVertices)
                {
                    ShowMessage(ResLibViewerStrings.Drawing_vertices + " " + ResLibViewerStrings.On, 3000);
                }
                else
                {
                    ShowMessage(ResLibViewerStrings.Drawing_vertices + " " + ResLibViewerStrings.Off, 3000);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleDrawFeatureLayers.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleDrawFeatureLayers, key))
            {
                ToggleDrawFeatureLayers = !ToggleDrawFeatureLayers;

                // The nested suspend makes all the per-map check changes count as one batch; since
                // the outer handler also suspends, the actual redraw waits for its finally.
                SuspendDrawing();
                try
                {
                    // Layers whose shape type is None are left out; every other feature layer is
                    // set to the new state on each MapControl.
                    this.FeatureLayers.Where(l => l.ShapeType != GeometryType.None).ForEach(l => this.MapControls.Where(m => m is MapControl).ForEach(m => m.SetChecked(l, ToggleDrawFeatureLayers)));
                }
                finally
                {
                    ResumeDrawing();
                }

                if (ToggleDrawFeatureLayers)
                {
                    ShowMessage(ResLibViewerStrings.Toggle_Vector_Layers + " " + ResLibViewerStrings.On, 3000);
                }
                else
                {
                    ShowMessage(ResLibViewerStrings.Toggle_Vector_Layers + " " + ResLibViewerStrings.Off, 3000);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleDrawFeatureLabels.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleDrawFeatureLabels, key))
            {
                DrawFeatureLabels = !DrawFeatureLabels;
                if (DrawFeatureLabels)
                {
                    ShowMessage(ResLibViewerStrings.Drawing_labels + " " + ResLibViewerStrings.On, 3000);
                }
                else
                {
                    ShowMessage(ResLibViewerStrings.Drawing_labels + " " + ResLibViewerStrings.Off, 3000);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleDrawCommonLineForMultiReshape.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleDrawCommonLineForMultiReshape, key))
            {
                // If no multi-reshape tool is registered, nothing is toggled, but the key still
                // counts as handled.
                MultiReshapeTool? tool = this.GetMatchingCommand<MultiReshapeTool>();
                if (tool is not null)
                {
                    tool.DrawCommonLine = !tool.DrawCommonLine;
                    if (tool.DrawCommonLine)
                    {
                        ShowMessage(ResLibViewerStrings.DrawingCommonLineForMultiReshape + " " + ResLibViewerStrings.On, 3000);
                    }
                    else
                    {
                        ShowMessage(ResLibViewerStrings.DrawingCommonLineForMultiReshape + " " + ResLibViewerStrings.Off, 3000);
                    }
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ToggleUseDefinitionQueries.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleUseDefinitionQueries, key))
            {
                ToggleUseDefinitionQueriesState = !ToggleUseDefinitionQueriesState;

                // Only layers that have a definition query and are adjustable follow the new
                // shared state; the others keep their own setting.
                foreach (FeatureLayer layer in FeatureLayers)
                {
                    if (layer.HasDefinitionQuery && layer.IsLayerAdjustable)
                    {
                        layer.UseDefinitionQuery = ToggleUseDefinitionQueriesState;
                    }
                }

                if (ToggleUseDefinitionQueriesState)
                {
                    ShowMessage(ResLayerProperties.UseDefinitionQuery_DisplayName + " " + ResLibViewerStrings.On, 3000);
                }
                else
                {
                    ShowMessage(ResLayerProperties.UseDefinitionQuery_DisplayName + " " + ResLibViewerStrings.Off, 3000);
                }

                e.Handled = true;
            }

            else if (SpecialKeyControls.ToggleShowSnapHint.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleShowSnapHint, key))
            {
                FeatureEditingSettings.ShowSnapHintLabel = !FeatureEditingSettings.ShowSnapHintLabel;
                // The property bag visibility is updated after the flag changes so that dependent
                // settings show or hide to match.
                FeatureEditingSettings.UpdatePropBagVisibility();

                if (FeatureEditingSettings.ShowSnapHintLabel)
                {
                    ShowMessage(ResSettings.ShowSnapHintLabel_DisplayName + " " + ResLibViewerStrings.On, 3000);
                }
                else
                {
                    ShowMessage(ResSettings.ShowSnapHintLabel_DisplayName + " " + ResLibViewerStrings.Off, 3000);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ShowDigitizingHalo.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ShowDigitizingHalo, key))
            {

                SpecialKeyControls.ShowDigitizingHalo.ToggleHalo(this);

                e.Handled = true;
            }
            else if (SpecialKeyControls.ShowSettingsDialog.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ShowSettingsDialog, key))
            {
                // Dialog failures are logged and not rethrown, so the key handler still finishes
                // and resumes drawing.
                try
                {
                    GuiHelpers.ShowDialogEx(new SettingsForm(this));
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ShowEditingSettingsDialog.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ShowEditingSettingsDialog, key))
            {
                try
                {
                    GuiHelpers.ShowDialogEx(new SettingsForm(this, SettingsForm.TabPage.Editing));
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }

                e.Handled = true;
            }
            else if (SpecialKeyControls.ShowExtensionsDialog.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ShowExtensionsDialog, key))
            {
                ShowExtensionDialog();

                e.Handled = true;
            }

            else if (SpecialKeyControls.OpenAttributeTable.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.OpenAttributeTable, key))
            {
                foreach (BaseFeatureLayer layer in LayerSelection.SelectedLayers.OfType<BaseFeatureLayer>())
                {
                    layer.ShowAttributeTable();
                }

                e.Handled = true;
            }

            else if (SpecialKeyControls.ToggleUseAsDem.IsAvailable && CurrentKeyState.WasPressed(SpecialKeyControls.ToggleUseAsDem, key))
            {
                SuspendDrawing();
                try
                {
                    // Only single-band rasters are switched; each flips its own state, so a mixed
                    // selection stays mixed. The PropValueEdited call reports each change through
                    // the layer's property-change path.
                    foreach (var rl in LayerSelection.SelectedLayers.OfType<RasterLayer>().Where(r => r.BandCount == 1))
                    {
                        rl.UseAsDem = !rl.UseAsDem;
                        rl.PropValueEdited(null);
                    }
                }
                finally
                {
                    ResumeDrawing();
                }

                e.Handled = true;
            }

            // Runs for every key; it returns at once if a shortcut above already handled the key.
            CheckKeyDownMapCommands(e);
        }
        finally
        {
            ResumeDrawing();
        }
    }

    public void CheckKeyDownMapCommands(KeyEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }

        // Subscribers to MapKeyDownEvent get the key before map commands; enabled commands are
        // then tried in order and the first one that sets Handled stops the search.
        if (MapKeyDownEvent is not null)
        {
            MapKeyDownEvent(this, e);
            if (e.Handled)
            {
                return;
            }
        }

        foreach (var cmd in MapCommands)
        {
            if (cmd.IsEnabled)
            {
                cmd.OnGlobalKeyDown(e);
                if (e.Handled)
                {
                    return;
                }
            }
        }
    }

    public void OnMapKeyUp(MapControl mapControl, KeyEventArgs e)
    {
        if (e.Handled || mapControl is null)
        {
            return;
        }

        SuspendDrawing();
        try
        {
            // Deactivation is checked first, so once the secondary tool's key and buttons are
            // released the key-up goes to the active tool instead.
            checkOtherToolActive();

            if (otherToolActive && otherTool is not null)
            {
                otherTool.OnKeyUp(mapControl, e);
            }
            else
            {
                ActiveTool?.OnKeyUp(mapControl, e);
            }
        }
        finally
        {
            ResumeDrawing();
        }
    }

    private static bool IsModeEnabled(LoadLayerMode currentMode, LoadLayerMode mode)
    {
        // All bits of mode must be set in currentMode. Example: with currentMode 0b0011, a mode of
        // 0b0001 gives true and 0b0101 gives false.
        return (currentMode & mode) == mode;
    }

    public BaseLayer? LoadLayers(LoadLayerMode loadLayerMode, string connection, IAskToCreatePyramid? askToCreatePyramid=null)
    {
        // The viewer's data layer reference is the default target; any change made by the loader
        // is not passed back to this caller.
        ISpatRef targetSpatRef = DataLayerSpatialReference;
        return LoadLayers(loadLayerMode, connection, askToCreatePyramid, ref targetSpatRef);
    }

    public BaseLayer? LoadLayers(LoadLayerMode loadLayerMode, string connection, IAskToCreatePyramid? askToCreatePyramid, ref ISpatRef targetSpatRef)
    {
        BaseLayer? addedLayer = LoadLayers(loadLayerMode, connection, askToCreatePyramid, ref targetSpatRef, out Exception? exception);
        // Errors are logged only when no layer was returned; a returned layer means any exception
        // is ignored here.
        if (addedLayer is null && exception is not null)
        {
            // A failed ODBC initialization for that specific driver, seen in a 64-bit process, is
            // logged with its own message that wraps the original exception; every other failure
            // is logged with the add-layer caption.
            if (exception.InnerException is not null && exception.InnerException.Message.StartsWith(@"Unable to initialize ODBC connection to DSN for DRIVER=Microsoft Access Driver (*.mdb)") && Environment.Is64BitProcess)
            {
                GlobalLog.LogError(new Exception(ResLibViewerStrings.Unable_to_initialize_Microsoft_Access_Driver_for_64_bit_, exception));
            }
            else
            {
                GlobalLog.LogError(exception, ResLibViewerStrings.Add_Layer);
            }
        }

        return addedLayer;
    }

    #endregion Private Methods
}
