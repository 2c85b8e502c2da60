/*
 * Coordinates a map viewer. It guards shared map state with one monitor that has two priorities:
 * high-priority holders make low-priority callers back off until a grace period has passed. Long
 * operations run under that monitor inside a BeginUpdate/EndUpdate bracket, with an optional
 * progress dialog. Dock window arrangements are saved as two XML strings: the dock panel layout
 * and a list of per-window states keyed by PersistString. GetWindowLayoutXml produces that pair,
 * and the LoadSavedWindowLayout overloads consume it. View options such as the multi cursor,
 * vertex drawing and labels trigger the matching kind of map refresh when set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer
{
    public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons, ICanUndoRedo, IDisposable
    {
        #region Field and auto properties

        /// <summary>
        /// Per-thread flag, so each thread sees and sets its own value independently of the others.
        /// </summary>
        [ThreadStatic]
        public static bool CurrentlyDrawingMap;
        /// <summary>
        /// The single monitor shared by the high-priority (EnterLock/ExitLock) and low-priority
        /// (TryEnterLockLowPrio/ExitLockLowPrio) paths; CreateLock and Run also build on it.
        /// </summary>
        public readonly object LockObject = new Object();
        /// <summary>
        /// Count of high-priority callers that have announced themselves and not yet released; read
        /// and written only under lowPrioLockObject.
        /// </summary>
        private int highPrioWaitingCounter = 0;
        /// <summary>
        /// Base unit in milliseconds for low-priority back-off: the sleep while high-priority
        /// callers are active, and the length of the grace window after the last one leaves.
        /// </summary>
        private const int MinWaitMs = 25;
        public readonly RenderingCore RenderingCore;
        public readonly LayerSelection LayerSelection;
        public readonly GpsDevice GpsDevice;
        private bool showMultiCursor;
        public readonly MouseCursorElement MultiCursor;
        private bool drawFeatureVertices;
        public bool IsAllToolsTracingEnabled;
        /// <summary>
        /// Nesting counter behind DrawingEnabled and DrawingSuspended: zero means drawing is
        /// enabled, and any positive value means it is suspended.
        /// </summary>
        private int suspendDrawing;
        private bool selectionChangedWhileSuspended;
        private bool treeChangedWhileSuspended;
        private bool nodesChangedWhileSuspended;
        private bool mapCommandsNeedToBeUpdated;
        private BaseTool otherTool;
        private SpecialKeyControl otherToolKey;
        private bool otherToolActive;

        private readonly CombinedLayerCheckStateProvider combinedLayerCheckStates;
        public bool CloseWithoutAsking;
        private SharedUsage<ManagedRasterLevels> demMosaicUsage;

        private DockableIdentifyForm identifyForm;
        private LayerPropertiesForm form_selectedLayerProperties;
        private NewGraphicsSymbologyForm form_graphicsSymbology;

        private System.Windows.Forms.Timer mouseWheelZoomTimer;
        private int mouseWheelZoomDelta;
        private MapControl mouseWheelZoomMapControl;
        private int mouseWheelZoomX;
        private int mouseWheelZoomY;

        #endregion

        /// <summary>
        /// True while at least one high-priority caller is between EnterLock and ExitLock.
        /// </summary>
        public bool IsHighPrioWaiting()
        {
            lock (lowPrioLockObject)
                return highPrioWaitingCounter > 0;
        }
        /// <summary>
        /// Returns how many milliseconds a low-priority caller should sleep before trying again, or
        /// 0 when it may take the lock; TryEnterLockLowPrio loops on this value.
        /// </summary>
        public int WaitBeforeLowPrioLockIsAllowed()
        {
            lock (lowPrioLockObject)
            {
                // Once the gate has been opened it stays open until the next high-priority entry
                // closes it, so later low-priority callers pay no wait.
                if (allowLowPrioLock)
                    return 0;
                // While any high-priority caller is active, low-priority callers poll at the fixed
                // MinWaitMs interval.
                if (highPrioWaitingCounter > 0)
                    return MinWaitMs;
                // After the last high-priority holder leaves, low-priority entry stays blocked for
                // a grace period measured from that moment. With MinWaitMs = 25, at 30 ms elapsed
                // w is 5 and the caller sleeps 5 ms; before 25 ms it sleeps MinWaitMs; only once
                // elapsed exceeds 50 ms is the gate opened.
                long w = highPrioSw.ElapsedMilliseconds - MinWaitMs;
                // Opening the gate here, instead of in decrementHighPrioWaitingCounter, makes sure
                // the full grace period has passed before the first low-priority entry.
                if (w > MinWaitMs)
                {
                    allowLowPrioLock = true;
                    return 0;
                }
                else
                    return w > 0 ? (int)w : MinWaitMs;
            }
        }
        /// <summary>
        /// Closes the low-priority gate before counting itself, so a low-priority poller that runs
        /// afterwards sees the counter and waits.
        /// </summary>
        private void incrementHighPrioWaitingCounter()
        {
            lock (lowPrioLockObject)
            {
                allowLowPrioLock = false;
                highPrioWaitingCounter++;
            }
        }
        /// <summary>
        /// When the last high-priority caller leaves, the stopwatch restarts and the grace period
        /// in WaitBeforeLowPrioLockIsAllowed is measured from that moment.
        /// </summary>
        private void decrementHighPrioWaitingCounter()
        {
            lock (lowPrioLockObject)
            {
                highPrioWaitingCounter--;
                if (highPrioWaitingCounter == 0)
                    highPrioSw.Restart();
            }
        }
        /// <summary>
        /// High-priority entry: the caller announces itself first, so low-priority pollers back off
        /// while it is still blocked waiting on the monitor.
        /// </summary>
        public void EnterLock()
        {
            incrementHighPrioWaitingCounter();
            // Blocks without a timeout; a thread that already holds the monitor re-enters, because
            // Monitor is reentrant.
            Monitor.Enter(LockObject);
        }
        /// <summary>
        /// Must pair with EnterLock; the counter is decremented only after the monitor is released.
        /// </summary>
        public void ExitLock()
        {
            try
            {
                // Monitor.Exit throws SynchronizationLockException when the calling thread does
                // not hold the monitor. The decrement is then skipped, so the counter stays
                // balanced against successful exits.
                Monitor.Exit(LockObject);
                decrementHighPrioWaitingCounter();
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e, "MapViewerManager.ExitLock was called too many times.");
            }
        }
        /// <summary>
        /// Low-priority entry. It returns false if isCancelled reports true while waiting;
        /// otherwise it blocks on the monitor and returns true. A true result must be matched with
        /// ExitLockLowPrio, not ExitLock, because this path never touched the high-priority
        /// counter.
        /// </summary>
        public bool TryEnterLockLowPrio(Func<bool> isCancelled)
        {
            // A thread that already holds the monitor skips the wait: making it yield to a
            // high-priority thread that is itself waiting for this monitor would never end.
            if (!Monitor.IsEntered(LockObject))
            {
                int w = 0;
                do
                {
                    // Cancellation is checked before each poll, so a cancelled caller returns
                    // without ever touching the monitor.
                    if (isCancelled())
                        return false;
                    w = WaitBeforeLowPrioLockIsAllowed();
                    if (w > 0)
                        Thread.Sleep(w);
                }
                while (w > 0);
            }
            // The gate check and the Enter are not atomic, so a high-priority thread can still get
            // in between; this Enter then simply blocks until the monitor is free.
            Monitor.Enter(LockObject);
            return true;
        }
        /// <summary>
        /// Releases a lock taken by TryEnterLockLowPrio; leaves the high-priority counter and the
        /// grace stopwatch untouched.
        /// </summary>
        public void ExitLockLowPrio()
        {
            try
            {
                Monitor.Exit(LockObject);
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e, "MapViewerManager.ExitLockLowPrio was called too many times.");
            }
        }
        /// <summary>
        /// Wraps LockObject so callers can hold it in a using block, as Run does.
        /// </summary>
        public ThreadLock CreateLock() { return new ThreadLock(LockObject); }

        #region ProcessDialog

        /// <summary>
        /// Returning null means ProcessInfo gets no dialog provider, so progress is not shown in a
        /// dialog; derived managers can override this to supply one.
        /// </summary>
        public virtual IProcessDialogProvider ProcessDialogProvider { get { return null; } }

        /// <summary>
        /// Convenience overload. End messages are logged and shown at Warning and above, no
        /// immediate messages are shown, and background logging is filtered at Trace.
        /// </summary>
        public TR Run<TR>(string mainTitle, Func<ProcessInfo, TR> func, CancellationValue cancellation = null, ILogger logWriter = null, bool runFuncInCurrentTread = false)
        {
            return Run(mainTitle, func, cancellation, logWriter, LogLevel.Warning, LogLevel.Warning, LogLevel.None, LogLevel.Trace, null, 0, runFuncInCurrentTread);
        }
        /// <summary>
        /// Uses one filter for the end-message level, the end-message condition and immediate
        /// messages alike.
        /// </summary>
        public TR Run<TR>(string mainTitle, Func<ProcessInfo, TR> func, CancellationValue cancellation, ILogger logWriter, LogLevel uiLogFilter, bool runFuncInCurrentTread = false)
        {
            return Run(mainTitle, func, cancellation, logWriter, uiLogFilter, uiLogFilter, uiLogFilter, LogLevel.Trace, null, 0, runFuncInCurrentTread);
        }
        /// <summary>
        /// Runs func while holding LockObject, with a ProcessInfo for progress and logging. The
        /// result of func is returned unchanged, and exceptions from func propagate after cleanup.
        /// </summary>
        public TR Run<TR>(string mainTitle, Func<ProcessInfo, TR> func, CancellationValue cancellation, ILogger logWriter, LogLevel endMessageLogLevel, LogLevel endMessageCondition, LogLevel immediateLogLevel, LogLevel bgLogFilter = LogLevel.Trace, ILogger ovBgLogger = null, int workerThreadCount = 0, bool runFuncInCurrentTread = false)
        {
            // The lock is taken before the ProcessInfo is created and both are disposed in reverse
            // order, so any progress UI is torn down before the lock is released.
            using (CreateLock())
            using (ProcessInfo.Create(out ProcessInfo pi, mainTitle, cancellation, logWriter, endMessageLogLevel, endMessageCondition, immediateLogLevel, bgLogFilter, ovBgLogger, workerThreadCount,
                runFuncInCurrentTread ? null : ProcessDialogProvider))
            {
                // Update bracket around the work; the finally block guarantees EndUpdate runs even
                // when func throws.
                BeginUpdate();
                try
                {
                    // A main-thread progress dialog runs func itself; otherwise func is called
                    // directly on this thread.
                    if (pi.Pbc is MainThreadProgressDialog pd)
                        return pd.Run(func);
                    else
                        return func(pi);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        #endregion

        #region SeparateGraphicsSymbology

        /// <summary>
        /// When false, the manager keeps its own symbology, which is loaded from and saved with the
        /// project XML; when true, the symbology from ViewingSettings is used and the project XML
        /// is neither read nor written for it.
        /// </summary>
        public virtual bool UseSettingsGraphicsSymbology { get { return false; } }

        /// <summary>
        /// Does nothing when parent has no NewGraphicsSymbology child, so the existing
        /// separateGraphicsSymbology is kept.
        /// </summary>
        public void LoadSeparateGraphicsSymbology(ExportImportSettings importSettings, XmlNode parent, ImportErrorLogger errorLogger)
        {
            if (!UseSettingsGraphicsSymbology)
                if (parent.SelectSingleNode("NewGraphicsSymbology") is XmlNode n)
                    separateGraphicsSymbology = GraphicsSymbology.ImportFromXml(importSettings, n, errorLogger);
        }

        /// <summary>
        /// Written under the same NewGraphicsSymbology element name that
        /// LoadSeparateGraphicsSymbology reads.
        /// </summary>
        public void ExportSeparateGraphicsSymbology(ExportImportSettings exportSettings, XmlNode parent)
        {
            if (!UseSettingsGraphicsSymbology)
                XmlHelper.exportValue(exportSettings, parent.OwnerDocument, parent, "NewGraphicsSymbology", separateGraphicsSymbology);
        }

        public GraphicsSymbology GraphicsSymbology
        {
            get
            {
                if (!UseSettingsGraphicsSymbology)
                    return separateGraphicsSymbology;
                else
                    return ViewingSettings.GraphicsSymbology;
            }
        }

        #endregion

        #region 3D Viewer

        public View3DExtension View3dExtension { get; protected set; }
        /// <summary>
        /// Requires both a loaded extension and the View3D switch in the application config.
        /// </summary>
        public bool View3dExtensionEnabled { get { return View3dExtension != null && AppConfig.IsExtensionEnabled("View3D"); } }
        /// <summary>
        /// Null-conditional: false both when no extension exists and when it has no open session.
        /// </summary>
        public bool Is3dViewerOpen { get { return View3dExtension?.Session != null; } }

        #endregion

        #region WindowLayouts

        public SavedWindowLayout ProjectWindowLayout { get; private set; }
        public void ClearProjectWindowLayout()
        {
            ProjectWindowLayout = null;
        }
        public void UpdateProjectWindowLayout()
        {
            // Captures the current dock layout as the project's layout, stored with an empty name.
            GetWindowLayoutXml(out string w, out string s);
            ProjectWindowLayout = new SavedWindowLayout(string.Empty, w, s);
        }
        /// <summary>
        /// No-op when no project layout has been captured or it was cleared.
        /// </summary>
        public void LoadProjectWindowLayout()
        {
            if (ProjectWindowLayout != null)
                LoadSavedWindowLayout(ProjectWindowLayout.LayoutXml, ProjectWindowLayout.StatesXml);
        }

        /// <summary>
        /// Produces the pair of XML strings that LoadSavedWindowLayout accepts. Both are null when
        /// there is no DockPanel.
        /// </summary>
        public void GetWindowLayoutXml(out string windowLayoutXml, out string layoutStatesXml)
        {
            if (DockPanel != null)
            {
                // Records each floating dockable window whose float window is minimized or
                // maximized, together with that state.
                var minimizedWindows = new Dictionary<DockableWindow, FormWindowState>();
                foreach ((var w, var fw) in DockPanel.Contents.OfType<DockableWindow>().Select(w => (w, fw: w.FloatPane?.FloatWindow)).Where(t => t.fw != null && t.fw.WindowState != FormWindowState.Normal))
                    minimizedWindows.Add(w, fw.WindowState);
                // Such windows are switched to Normal before saving, so the layout records their
                // normal bounds; their real state is written separately as a WindowState
                // attribute.
                foreach (var w in minimizedWindows.Keys)
                    if (w.FloatPane?.FloatWindow is FloatWindow fw && fw.WindowState != FormWindowState.Normal)
                    {
                        fw.WindowState = FormWindowState.Normal;
                        fw.WindowState = FormWindowState.Normal;
                        (fw as CustomFloatWindow)?.SetNormalState();
                    }
                try
                {
                    var xsettings = new LayerExportImportSettings(this, null, false, true, false);
                    var xdoc = XmlHelper.CreateEmptyDoc();
                    XmlNode statesN = XmlHelper.createNode(xdoc, xdoc, "LayoutStates");
                    // Each window can contribute its own state element; windows that return none
                    // and were not minimized or maximized are left out of LayoutStates.
                    foreach (var w in DockPanel.Contents.OfType<DockableWindow>())
                    {
                        XmlNode n = w.ExportLayoutStateToXml(xsettings, xdoc);
                        if (minimizedWindows.TryGetValue(w, out var fws))
                        {
                            // A window with no state of its own but a non-normal float state still
                            // gets an element, so its WindowState survives.
                            if (n == null)
                                n = xdoc.CreateElement("LayoutState");
                            XmlHelper.exportAttribute(xsettings, xdoc, n, "WindowState", fws);
                        }
                        if (n != null)
                        {
                            // PersistString is the key that LoadSavedWindowLayout uses to match
                            // each element back to its window.
                            XmlHelper.exportAttribute(xsettings, xdoc, n, "PersistString", w.PersistString);
                            statesN.AppendChild(n);
                        }
                    }
                    layoutStatesXml = statesN.OuterXml;
                    using var ms = new MemoryStream();
                    DockPanel.SaveAsXml(ms, System.Text.Encoding.UTF8);
                    // The stream buffer is decoded as UTF-8, and the text is cut at the first
                    // "<DockPanel" so anything written before the root element is dropped.
                    string xx = System.Text.Encoding.UTF8.GetString(ms.GetBufferForced());
                    windowLayoutXml = xx.Substring(xx.IndexOf("<DockPanel"));
                }
                finally
                {
                    // Puts back each recorded minimized or maximized state, even when exporting
                    // failed.
                    foreach (var kv in minimizedWindows)
                        if (kv.Key.FloatPane?.FloatWindow is FloatWindow fw && fw.WindowState != kv.Value)
                        {
                            fw.WindowState = kv.Value;
                            fw.WindowState = kv.Value;
                        }
                }
            }
            else
            {
                windowLayoutXml = null;
                layoutStatesXml = null;
            }
        }

        /// <summary>
        /// Looks up a named saved layout case-insensitively; an unknown name only logs a warning
        /// and leaves the current layout in place.
        /// </summary>
        public void LoadSavedWindowLayout(string name)
        {
            var o = SavedWindowLayouts.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (o != null)
                LoadSavedWindowLayout(o.LayoutXml, o.StatesXml);
            else
                GlobalLog.LogWarning(name + " window layout not found.");
        }

        /// <summary>
        /// Loads a layout, then fixes the extent of map controls it created. The MapControls list
        /// is snapshotted first, so controls added by the load can be told apart from existing
        /// ones.
        /// </summary>
        public void LoadSavedWindowLayout(string windowLayoutXml, string layoutStatesXml, Dictionary<string, DockableWindow> dockableWindows = null)
        {
            var active = GetActiveOrFirstLinkedMapControl();
            var existingMapControls = new UniqueList<MapControl>();
            existingMapControls.AddRange(MapControls.OfType<MapControl>());

            XmlNode n = null;
            // A null or empty states string means no per-window states are applied.
            if (!string.IsNullOrEmpty(layoutStatesXml))
                n = XmlHelper.LoadFromXml(layoutStatesXml).DocumentElement;

            LoadSavedWindowLayout(windowLayoutXml, n, dockableWindows);

            // New map controls copy the extent of the control that was active or first linked
            // before the load; if there were no map controls before, every control zooms to full
            // extent instead.
            if (existingMapControls.Count > 0)
                mapControls.OfType<MapControl>().Where(m => !existingMapControls.Contains(m))
                    .ForEach(m => m.SetMapExtent(active.MapInfo));
            else
                MapControls.OfType<MapControl>().ForEach(ZoomToFullExtent);
        }

        /// <summary>
        /// Rebuilds the dock arrangement from windowLayoutXml and then applies the per-window
        /// states. If windowLayoutXml is null, the docking is left as it is, but the states are
        /// still applied. The whole method does nothing without a DockPanel.
        /// </summary>
        public void LoadSavedWindowLayout(string windowLayoutXml, XmlNode layoutStatesNode, Dictionary<string, DockableWindow> dockableWindows = null)
        {
            if (DockPanel != null)
            {
                // With no dictionary given, windows are keyed by PersistString; ToDictionary
                // throws if two windows share one.
                dockableWindows = dockableWindows ?? DockPanel.Contents.OfType<DockableWindow>().ToDictionary(c => c.PersistString, c => c);
                Dictionary<DockPane, DockableWindow> contentsAtPaneActiveIndex = null;
                // Layout and dock-state change handling are suspended for the whole rebuild and
                // resumed in the outer finally.
                DockPanel.SuspendLayout(true);
                foreach (var w in dockableWindows.Values)
                    w.SuspendDockStateChanges();
                try
                {

                    if (windowLayoutXml != null)
                    {
                        // Every known window is detached first, so the deserializer can place it
                        // afresh.
                        foreach (var w in dockableWindows.Values)
                        {
                            w.DockPanel = null;
                            // Windows with restricted dock areas are temporarily allowed every
                            // area, so a saved position outside their restriction can still be
                            // loaded.
                            if (w is IHasRestrictedDockAreas)
                                w.DockAreas = DockAreas.DockBottom | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.Float | DockAreas.Document;
                        }
                        try
                        {
                            // Any other docked content is detached too, so the panel is empty
                            // before loading.
                            DockPanel.Contents.OfType<DockContent>().ToList().ForEach(d => d.DockPanel = null);
                            using var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(windowLayoutXml));
                            DockPanel.LoadFromXml(ms, new DeserializeDockContent(f =>
                            {
                                // Saved entries whose persist string matches no known window get
                                // null and are not restored.
                                if (dockableWindows.TryGetValue(f, out var w))
                                    return w;
                                else
                                    return null;
                            }));
                        }
                        finally
                        {
                            // Restores each restriction. A window left in a state its restriction
                            // forbids is moved to Float first, because Float must be valid before
                            // the narrower DockAreas is set.
                            foreach (var w in dockableWindows.Values)
                                if (w is IHasRestrictedDockAreas rw)
                                {
                                    if (!DockHelper.IsDockStateValid(w.DockState, rw.RestrictedDockAreas))
                                        w.DockState = DockState.Float;
                                    w.DockAreas = rw.RestrictedDockAreas;
                                }
                        }
                    }
                }
                finally
                {
                    foreach (var w in dockableWindows.Values)
                    {
                        // A window the layout did not place is attached as a hidden floating
                        // window, so it stays owned by the panel and can be shown later.
                        if (w.DockPanel == null)
                        {
                            w.Show(DockPanel, DockState.Float);
                            w.Hide();
                        }
                        w.ResumeDockStateChanges();
                    }
                    DockPanel.ResumeLayout(true, true);

                    // Each pane's active content is captured right after layout resumes, before
                    // the per-window states are applied, so it can be reactivated at the end.
                    contentsAtPaneActiveIndex = DockPanel.Panes.ToDictionary(p => p, p => p.ActiveContent as DockableWindow);

                    foreach (var w in dockableWindows.Values)
                        w.PerformLayout();

                    if (layoutStatesNode != null)
                    {
                        var isettings = new LayerExportImportSettings(this, null, false, true, false);
                        var errorLogger = new ImportErrorLogger();
                        try
                        {
                            foreach (XmlNode n in layoutStatesNode.ChildNodes)
                            {
                                string ps = null;
                                // State elements without a PersistString, or with one matching no
                                // window, are skipped.
                                if (XmlHelper.importAttribute(isettings, n, "PersistString", ref ps, errorLogger) && ps != null &&
                                    dockableWindows.TryGetValue(ps, out DockableWindow dw))
                                {
                                    dw.ImportLayoutStateFromXml(isettings, n, errorLogger);
                                    FormWindowState fws = FormWindowState.Normal;
                                    // WindowState is optional; it only applies to windows that are
                                    // currently floating.
                                    if (XmlHelper.importOptionalAttribute(isettings, n, "WindowState", ref fws, errorLogger))
                                    {
                                        if (dw.FloatPane?.FloatWindow is FloatWindow fw && fw.WindowState != fws)
                                        {
                                            fw.WindowState = fws;
                                            fw.WindowState = fws;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure stops processing of the remaining state elements. Errors
                            // are collected and reported once through the global log and a short
                            // on-screen message.
                            errorLogger.LogException(ex);
                        }
                        finally
                        {
                            var errMsg = errorLogger.GlobalLogWarningIfAny();
                            if (!string.IsNullOrEmpty(errMsg))
                                ShowMessage(errMsg, 2000);
                        }
                    }
                }

                // A floating window whose bounds are not on any screen is moved to the top-left
                // corner of the primary working area and keeps its size.
                foreach (FloatWindow fw in DockPanel.FloatWindows)
                {
                    if (!GuiHelpers.IsOnScreen(fw.Bounds))
                        fw.Bounds = new Rectangle(Screen.PrimaryScreen.WorkingArea.Location, fw.Size);
                }

                // Each pane that had active content gets that captured content activated again.
                contentsAtPaneActiveIndex.Where(p => p.Value != null)
                    .ForEach(p =>
                    {
                        DockPanel.UpdateDockWindowZOrder(ToDockStyle(p.Key.DockState), true);
                        p.Value.DockHandler.Activate();
                    });
                // Runs after all pane activations, so keyboard focus ends up on the map.
                ReturnFocusToMap();
            }
        }
        #endregion

        public HiddenRootLayer HiddenRootLayer { get; private set; }
        public RootLayer RootLayer { get; private set; }
        public MainGraphicsGroup GraphicsGroup { get; private set; }
        public MainLayerGroup LayerGroup { get; private set; }

        public List<IMapControl> MapControls { get { return this.mapControls; } }
        public LinkType LinkType { get; private set; }

        /// <summary>
        /// The setter clears the cursor geometry, redraws the graphics and marks the project
        /// changed, even when the value is the same.
        /// </summary>
        public bool ShowMultiCursor
        {
            get { return showMultiCursor; }
            set
            {
                showMultiCursor = value;
                MultiCursor.geometry = null;
                RefreshMaps(MapRefresh.Graphics);
                ProjectWasChanged();
            }
        }
        /// <summary>
        /// Changing this drops every feature layer cache, so cached drawings cannot keep the old
        /// vertex setting; the full background redraw that follows rebuilds them. Setting the same
        /// value does nothing.
        /// </summary>
        public bool DrawFeatureVertices
        {
            get { return drawFeatureVertices; }
            set
            {
                if (drawFeatureVertices != value)
                {
                    drawFeatureVertices = value;
                    foreach (var f in FeatureLayers)
                        f.RemoveLayerCache();
                    RefreshMaps(MapRefresh.Background);
                }
            }
        }
        /// <summary>
        /// No change check: each set redraws the labels.
        /// </summary>
        public bool DrawFeatureLabels
        {
            get { return drawFeatureLabels; }
            set
            {
                drawFeatureLabels = value;
                RefreshMaps(MapRefresh.Labels);
            }
        }

        #region ArrageableCommands

        /// <summary>
        /// GUI configuration
        /// </summary>
        public HiddenArrangeableRootNode ArrangeableCommandsNode { get; private set; }
        /// <summary>
        /// Replaces the command GUI with node's layout. A null node loads all commands into the
        /// first panel, which must leave ArrangeableCommandsNode set, because the next call
        /// dereferences it.
        /// </summary>
        public void SetArrangeableCommands(HiddenArrangeableRootNode node, bool keepSelectedSplitButtonItems)
        {
            Dictionary<string, string> prevSelectedSplitButtons = null;
            // Split-button selections are saved by the old GUI before it is removed, and restored
            // onto the new one after it is created.
            if (keepSelectedSplitButtonItems)
            {
                prevSelectedSplitButtons = new Dictionary<string, string>();
                SepVisManager.SaveSplitButtonsSelectedItems(prevSelectedSplitButtons);
            }

            ArrangeableCommandsNode?.RemoveGuiElements();
            this.ArrangeableCommandsNode = node;
            if (ArrangeableCommandsNode == null)
                loadAllCommandsIntoFirstPanel();
            ArrangeableCommandsNode.CreateGuiElements(null);

            if (prevSelectedSplitButtons != null)
                SepVisManager.LoadSplitButtonsSelectedItems(prevSelectedSplitButtons);
            // Refreshes command states after the new GUI elements exist.
            UpdateMapCommands();
        }

        #endregion

        #region Events
        public event ExtentQueueChangedEventHandler ExtentQueueChangedEvent;
        public event ActiveToolChangedEventHandler ActiveToolChangedEvent;
        public event SettingsChangedEventHandler SettingsChangedEvent;
        public event SpatialReferenceChangedEventHandler SpatialReferenceChangedEvent;
        public event AllMapControlsClosedEventHandler AllMapControlsClosedEvent;
        public event MapControlClosedEventHandler MapControlClosedEvent;
        public event LayerSelectionChangedEventHandler LayerSelectionChangedEvent;
        public event FeatureSelectionChangedEventHandler FeatureSelectionChangedEvent;
        public event EditedFeatureLayerChangedEventHandler EditedFeatureLayerChangedEvent;
        public event FeatureLayerEditingChangedEventHandler FeatureLayerEditingChangedEvent;
        public event StatusUpdatedEventHandler StatusUpdatedEvent;
        public event TreeChangedEventHandler TreeChangedEvent;
        public event NodesChangedEventHandler NodesChangedEvent;
        public event MapKeyDownEventHandler MapKeyDownEvent;
        public event DemsChangedEventHandler DemsChangedEvent;
        #endregion

        #region DrawingEnabled/Suspend for UpdateCursor

        /// <summary>
        /// This property is for internal use only for mixing BeginUpdate/EndUpdate and Suspend/Resume UpdatesExt calls.
        /// Use CheckDrawingEnabled instead.
        /// </summary>
        public bool DrawingEnabled { get { return suspendDrawing == 0; } }

        /// <summary>
        /// This property is for internal use only for mixing BeginUpdate/EndUpdate and Suspend/Resume UpdatesExt calls.
        /// Use CheckDrawingEnabled instead.
        /// </summary>
        public bool DrawingSuspended { get { return suspendDrawing > 0; } }

        #endregion

        public IReprojectionTransform FromWgs84Transform { get; private set; }
        public IReprojectionTransform ToWgs84Transform { get; private set; }

        public BaseProject Project { get; private set; }
        public WorkingUnitSettings WorkingUnitSettings { get; set; }

        public ChangeEventSuspender ChangeEventSuspender { get; }
        public UndoRedoManager UndoRedoManager { get; }
        public ISpatRef SpatialReference { get; private set; }
        public CoordinatePrecision CoordinatePrecision { get; private set; }
        /// <summary>
        /// Null until at least one data layer or graphics element layer is loaded, even when a
        /// spatial reference is set.
        /// </summary>
        public ISpatRef DataLayerSpatialReference
        {
            get
            {
                if (SpatialReference != null &&
                    (HasDataLayersLoaded || HasGraphicsElementLayersLoaded))
                    return SpatialReference;
                else
                    return null;
            }
        }

        public bool MapControlsLinked { get; private set; }

        public MapTools.BaseTool ActiveTool { get; private set; }

        /// <summary>The panel edge a dock state (shown or auto-hidden) stands at; Fill for the others.</summary>
        private static DockStyle ToDockStyle(DockState dockState)
        {
            switch (dockState)
            {
                case DockState.DockLeft:
                case DockState.DockLeftAutoHide:
                    return DockStyle.Left;
                case DockState.DockRight:
                case DockState.DockRightAutoHide:
                    return DockStyle.Right;
                case DockState.DockTop:
                case DockState.DockTopAutoHide:
                    return DockStyle.Top;
                case DockState.DockBottom:
                case DockState.DockBottomAutoHide:
                    return DockStyle.Bottom;
                default:
                    return DockStyle.Fill;
            }
        }
    }
}
