/*
 * Keeps the four viewports (X, Y, Z and perspective) of one 3D window, along with their layout
 * mode, their start views and a back/forward history of camera states. Camera moves are queued and
 * saved only after 300 ms pass without another move. Explicit saves, layout changes and resets
 * write at once, and any write cuts off the entries ahead of the history cursor. Going back or
 * forward restores all four viewports and the layout mode. Every saved or restored state also
 * moves the camera's view triangle on the 2D maps.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// Uses ViewSettings
/// Uses ViewStreaming as multiple streamings below each ViewSettings
/// Is used by DockForm3D and View3DForm
/// </summary>
public sealed partial class ViewportManager : IDisposable
{
    // four Fenstervieweinstellungen
    private readonly ViewSettings[] view;
    // Settings multiple viewports to one window
    private ViewportMode viewportMode;

    /// <summary>
    /// Indexes 0 to 2 are the X, Y and Z axis views, and 3 is the perspective view.
    /// </summary>
    public ViewSettings this[int i] => view[i];

    public ViewportMode ViewportMode
    {
        get => viewportMode;

        set
        {
            // Setting the same mode again does nothing, so it adds no history entry and requests
            // no render.
            if (viewportMode != value)
            {
                viewportMode = value;
                // The new layout is applied first so that the history entry saved next records the
                // new mode.
                InitViewports();
                saveCurrentView();
                session.Main.ProjectWasChanged();
                session.Viewer.RequestRender();
            }
        }
    }

    private readonly View3DSession session;

    public ViewportManager(View3DSession session)
    {
        this.session = session;

        // X, Y, Z, 3D
        view = new[]
        {
            new ViewSettings(session.Content, session.Transform, VPType.vpX, false, this.session.Prop.RenderOptions, session.Streaming),
            new ViewSettings(session.Content, session.Transform, VPType.vpY, false, this.session.Prop.RenderOptions, session.Streaming),
            new ViewSettings(session.Content, session.Transform, VPType.vpZ, false, this.session.Prop.RenderOptions, session.Streaming),
            new ViewSettings(session.Content, session.Transform, VPType.vp3D, true, this.session.Prop.RenderOptions, session.Streaming)
        };

        // This sets the field, not the property, so construction writes no history entry and
        // signals no project change.
        viewportMode = ViewportMode.only3D;

        // Passing false frames the loaded part of the scene rather than the full scene.
        var d = getDefaultViewData(false);

        for (var i = 0; i < 4; i++)
        {
            view[i].setViewData(d[i]);
        }

        InitViewports();

        // This timer debounces QueueView, and as a WinForms timer it ticks on the UI thread.
        saveViewTimer = new Timer();
        saveViewTimer.Interval = 300;
        saveViewTimer.Tick += SaveViewTimerOnTick;
    }

    public void InitViewports()
    {
        InitViewports(session.RenderOutput.RenderTargetWidth, session.RenderOutput.RenderTargetHeight);
    }

    public void InitViewports(int width, int height)
    {
        for (var i = 0; i < 4; i++)
        {
            // All four viewports are initialised, whatever the mode, with the same mode and size.
            view[i].initViewport(viewportMode, width, height, 0, 0, 0, 0, -1);
        }
    }

    // some views are saved as navigation steps while moving around
    #region View History
    private Timer saveViewTimer;
    /// <summary>
    /// Holds the latest params waiting for the debounce timer, and is null when nothing is pending.
    /// </summary>
    private ViewParams tempViewParams;

    /// <summary>
    /// When the history is full, the oldest entry is dropped before a new one is appended.
    /// </summary>
    private int maxSavedViews = 100;
    //generic class
    // https://learn.microsoft.com/en-us/dotnet/standard/collections/when-to-use-generic-collection-classes
    // https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.queue-1?view=net-8.0
    // https://learn.microsoft.com/en-us/dotnet/api/system.collections.generic.linkedlist-1?view=net-8.0&redirectedfrom=MSDN
    readonly LinkedList<ViewParams> savedViews = new LinkedList<ViewParams>();
    /// <summary>
    /// History cursor. After going back it sits before the end, and a new save discards the entries
    /// after it. It is null until the first save and again after ClearHistory.
    /// </summary>
    private LinkedListNode<ViewParams> lastView;
    /// <summary>
    /// True while the newest entry is a reset view with nothing saved since, so repeated resets add
    /// only one entry.
    /// </summary>
    private bool currentViewIsDefault;

    /// <summary>
    /// Each call restarts the 300 ms timer and overwrites the pending params, so a burst of moves
    /// saves only the last one, 300 ms after it.
    /// </summary>
    public void QueueView(ViewParams viewParams)
    {
        if (saveViewTimer != null)
        {
            saveViewTimer.Stop();
            tempViewParams = viewParams;
            saveViewTimer.Start();
        }
    }

    private void SaveViewTimerOnTick(object sender, EventArgs e)
    {
        // Stopping here makes the timer fire once per burst.
        saveViewTimer.Stop();
        var vp = tempViewParams;
        tempViewParams = null;
        if (vp != null)
        {
            saveView(vp);
        }
    }
    
    private void saveCurrentDefaultView()
    {
        if (currentViewIsDefault)
        {
            return;
        }

        saveCurrentView();
        currentViewIsDefault = true;
    }

    public ViewParams getCurrentViewParams()
    {
        var data = new ViewSettingsData[4];
        for (var i = 0; i < 4; i++)
        {
            data[i] = view[i].getViewData();
        }

        return new ViewParams(data, viewportMode);
    }

    public void saveCurrentView()
    {
        saveView(getCurrentViewParams());
    }

    public void saveView(ViewParams viewParams)
    {
        // A direct save supersedes a queued one, so the pending params are dropped and a later
        // tick finds null.
        tempViewParams = null;

        currentViewIsDefault = false;

        if (lastView != null)
        {
            // Example: with A B C D and the cursor on B after two steps back, saving E removes D
            // and C and leaves A B E.
            while (lastView.Next != null)
            {
                savedViews.RemoveLast();
            }
        }

        if (savedViews.Count >= maxSavedViews)
        {
            // One removal is enough, since each save adds exactly one entry.
            savedViews.RemoveFirst();
        }

        savedViews.AddLast(viewParams);
        lastView = savedViews.Last;
        // The new entry is always the newest, so forward is disabled here.
        session.View3DForm.setNextViewButton(false);
        session.View3DForm.setPrevViewButton(lastView.Previous != null);
        session.Main.View3dExtension.Viewer3dViewQueueChanged();

        updateEyeElement(viewParams.viewData[3].vOrigin);
    }

    public void updateEyeElement()
    {
        updateEyeElement(view[3].vOrigin);
    }

    public bool HasNextSavedView => lastView?.Next != null;

    public void nextSavedView()
    {
        if (lastView?.Next != null)
        {
            currentViewIsDefault = false;
            lastView = lastView.Next;
            restoreView(lastView.Value);
            session.View3DForm.setNextViewButton(lastView.Next != null);
            session.View3DForm.setPrevViewButton(lastView.Previous != null);
            session.Main.View3dExtension.Viewer3dViewQueueChanged();
            updateEyeElement();
        }
    }

    public bool HasPrevSavedView => lastView?.Previous != null;

    public void prevSavedView()
    {
        if (lastView?.Previous != null)
        {
            currentViewIsDefault = false;
            lastView = lastView.Previous;
            restoreView(lastView.Value);
            session.View3DForm.setNextViewButton(lastView.Next != null);
            session.View3DForm.setPrevViewButton(lastView.Previous != null);
            session.Main.View3dExtension.Viewer3dViewQueueChanged();
            updateEyeElement();
        }
    }

    private void restoreView(ViewParams par)
    {
        // The field is set directly because the property would save a new entry and cut off the
        // history being walked.
        if (viewportMode != par.viewportMode)
        {
            viewportMode = par.viewportMode;
            InitViewports();
        }
        for (var i = 0; i < 4; i++)
        {
            view[i].setViewData(par.viewData[i]);
            view[i].updateViewmatrix();
        }
        session.Main.ProjectWasChanged();
        session.Viewer.RequestRender();
    }
    #endregion

    #region Reset View

    public bool updateEyePos;

    public void ResetView(bool fullExtent)
    {
        var viewSettingsData = getDefaultViewData(fullExtent);

        // The perspective field of view goes back to 45 degrees, the value used by the default
        // data, and the message appears only when it actually changed.
        if (view[3].FieldOfView != 45f)
        {
            view[3].FieldOfView = 45f;
            session.View3DForm.ShowMessage("Reset FieldOfView to: " + 45f, false, 2000);
        }

        for (var i = 0; i < 4; i++)
        {
            view[i].setViewData(viewSettingsData[i]);
            view[i].updateViewmatrix();
        }

        // This is skipped when the previous reset already saved and nothing has been saved since.
        saveCurrentDefaultView();

        session.Main.ProjectWasChanged();
        session.Viewer.RequestRender();
    }
    #endregion
    public void ClearHistory()
    {
        // With lastView null, the next save starts a new list without truncating.
        savedViews.Clear();
        lastView = null;
    }

    /// <summary>
    /// Moves the view triangle of the 3D camera on the 2D maps: the eye and two points along the
    /// left and right border of the field of view, a tenth of the loaded extent away.
    /// </summary>
    private void updateEyeElement(DVector3 origin)
    {
        var v = view[3];
        var t = session.Transform;
        var element = session.Extension.View3DElement;
        element.vEye = t.getWorldFromLocal(in origin, in v.vEye);

        // The camera looks along -vLook; only its direction on the ground counts.
        var dir = new Vector2(-v.vLook.X, -v.vLook.Y);
        // Looking straight down or up leaves no ground direction, so the ground part of the up
        // vector is used instead, and UnitY if that is also zero.
        if (dir.LengthSquared() < 1e-12f)
            dir = new Vector2(v.vUp.X, v.vUp.Y);
        dir = dir.LengthSquared() < 1e-12f ? Vector2.UnitY : Vector2.Normalize(dir);
        var halfAngle = GeometryHelpers.DegreeToRadian(v.FieldOfView) * 0.5f;
        var len = t.LoadedLocalExtentMaxLen * 0.1f;
        // For the default perspective view, look (0, -0.87, 0.5) gives dir (0, 1). A 45 degree
        // field makes halfAngle 22.5 degrees. Rotating by +22.5 degrees gives (-0.38, 0.92) for
        // the left edge, and -22.5 degrees gives (0.38, 0.92) for the right edge. Both are scaled
        // to a tenth of the loaded extent.
        var left = Vector2.Transform(dir, Matrix3x2.CreateRotation(halfAngle)) * len;
        var right = Vector2.Transform(dir, Matrix3x2.CreateRotation(-halfAngle)) * len;
        // The offsets have zero Z, so the triangle lies at eye height.
        element.vEyeLeft = t.getWorldFromLocal(in origin, v.vEye + new Vector3(left, 0));
        element.vEyeRight = t.getWorldFromLocal(in origin, v.vEye + new Vector3(right, 0));

        session.Main.RefreshMaps(MapRefresh.Graphics);
    }

    /// <summary>
    /// Start views of the four viewports: the axis views look at the centre of the scene box from
    /// +X, -Y and above; the perspective view looks from the south at 30 degrees down onto the
    /// whole box. The box is the full scene with fullExtent, else the loaded part, both first checked against the
    /// layers' boxes (those that changed invalidated it).
    /// </summary>
    private ViewSettingsData[] getDefaultViewData(bool fullExtent)
    {
        var t = session.Transform;
        // The scene boxes are rechecked against the layers first so that the framing uses current
        // bounds.
        session.HandleGlobalTransformChanges(t.CheckWorldBBox(session.HiddenRoot));
        var box = fullExtent ? t.FullWorldBBox : t.LoadedWorldBBox;
        var center = box.getCenter();

        var result = new ViewSettingsData[4];
        // Because the camera looks along -vLook, UnitX makes it look toward -X from the +X side,
        // and axisView derives vRight as up cross look.
        result[0] = axisView(center, Vector3.UnitX, Vector3.UnitZ);
        result[1] = axisView(center, -Vector3.UnitY, Vector3.UnitZ);
        result[2] = axisView(center, Vector3.UnitZ, Vector3.UnitY);

        const float fieldOfView = 45f;
        var localSize = t.getLocalFromWorldVector(box.getDiag());
        // The 1e-3 floor keeps the distance positive for an empty or flat box.
        float extent = Math.Max(Math.Max(localSize.X, localSize.Y), 1e-3f);
        // This is the distance at which a 45 degree field spans the larger ground side, plus half
        // the height. Example: extent 1000 and height 100 give 1000 / (2 × tan 22.5°) ≈ 1207, plus
        // 50, so about 1257.
        float distance = extent / (2 * MathF.Tan(GeometryHelpers.DegreeToRadian(fieldOfView) / 2)) + localSize.Z / 2;
        float pitch = GeometryHelpers.DegreeToRadian(30f);
        // The look vector points toward -Y and up at 30 degrees. The origin is moved along it from
        // the centre, so the camera sits south of and above the centre and looks back along -look
        // onto it.
        var look = new Vector3(0, -MathF.Cos(pitch), MathF.Sin(pitch));
        var right = Vector3.UnitX;
        result[3] = new ViewSettingsData
        {
            vOrigin = center + t.getWorldFromLocalVector(look * distance),
            vLook = look,
            vRight = right,
            vUp = Vector3.Cross(look, right),
            viewportScale = 1,
            fieldOfView = fieldOfView,
        };
        return result;
    }

    private static ViewSettingsData axisView(DVector3 center, Vector3 look, Vector3 up) => new()
    {
        vOrigin = center,
        vLook = look,
        vRight = Vector3.Cross(up, look),
        vUp = up,
        viewportScale = 1,
        fieldOfView = 45f,
    };

    public void Dispose()
    {
        if (saveViewTimer != null)
        {
            saveViewTimer.Stop();
            saveViewTimer.Dispose();
            // Nulling the timer makes later QueueView calls do nothing.
            saveViewTimer = null;
        }
    }
}
