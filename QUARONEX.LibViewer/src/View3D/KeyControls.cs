/*
 * Defines the 3D viewer's keyboard and mouse controls and renders them as an HTML help table. The
 * KeyControls constructor builds each entry in one pass from the manager: section headers,
 * rebindable shortcuts registered in the manager's shared list under string ids, fixed text
 * descriptions of mouse gestures, and wrappers around shortcuts defined elsewhere. Every
 * non-header entry gets the same "View3D" extension requirement. generateHTMLText then reflects
 * over the public properties, casts each one to IKeyControlInfo, and uses getKeyString(1) and
 * getKeyString(2) to choose a header row, a single-key row or a two-key row. The properties are
 * only set in the constructor, so they are complete before any rendering takes place.
 */
using System.Windows.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.View3D.Helpers.UserInput;

namespace QUARONEX.LibViewer.View3D;

/// <summary>
/// A section title row in the help table; both key strings are null, which generateHTMLText renders
/// as a full-width header.
/// </summary>
public sealed class KeyControlHeader : IKeyControlInfo {
    /// <summary>
    /// Only the title is stored; there are no keys to hold, because getKeyString answers null for
    /// every index.
    /// </summary>
    public KeyControlHeader(string _descr) {
        Text = _descr;
    }
    /// <summary>
    /// This title is written into one th cell spanning all three columns.
    /// </summary>
    public string Text { get; }

    /// <summary>
    /// Always null regardless of i, which is what marks this entry as a header.
    /// </summary>
    public string? getKeyString(int i) {
        return null;
    }
}

/// <summary>
/// A rebindable shortcut registered in the shared list under its setting id; the category is
/// prefixed with the 3D viewer label for display.
/// </summary>
public sealed class KeyControl : QUARONEX.LibViewer.Helpers.KeyShortCuts.SpecialKeyControl, IKeyControlInfo {
    /// <summary>
    /// Nothing happens here beyond forwarding the arguments. The shared list reaches only the base
    /// constructor, so any registration under typeStr happens there.
    /// </summary>
    public KeyControl(QUARONEX.LibViewer.Helpers.KeyShortCuts.KeyControlsList list, string name,
      string category, System.Drawing.Image? icon, string? typeStr, Keys defaultKey1, Keys defaultKey2,
      LibGo.Helpers.ExtensionRequirement extensionRequirement)
      : base(list, name, ResLibViewerStrings._3D_Viewer + " - " + category, icon, typeStr, defaultKey1, defaultKey2, extensionRequirement) {
    }

    /// <summary>
    /// The KeyboardState argument is not read. The answer comes from CurrentKeyState.IsPressed
    /// called with this control.
    /// </summary>
    public bool isActive(KeyboardState state) {
        return QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.IsPressed(this);
    }

    /// <summary>
    /// Any index other than 2 returns the first binding.
    /// </summary>
    public string? getKeyString(int i) {
        // generateHTMLText calls this with 1 and 2. If a control has no second binding, its row
        // spans both key columns only when KeyToString(Key2) returns null; any non-null result,
        // even an empty one, produces a separate second cell.
        if (i == 2)
            return  QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.KeyToString(Key2);
        else
            return QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.KeyToString(Key1);
    }
}

/// <summary>
/// Holds each 3D viewer control entry as a public property. The properties are read by code that
/// uses the bindings and, through reflection, by generateHTMLText.
/// </summary>
public class KeyControls {
    public KeyControls(MapViewerManager main) {
        // This one object receives the new KeyControl registrations and also supplies the existing
        // shortcuts that are wrapped further down. It is the same object later read again as
        // main.SpecialKeyControls.
        QUARONEX.LibViewer.Settings.SpecialKeyControls list = main.SpecialKeyControls;
        // One requirement object, built from the app config with the "View3D" key, is shared by
        // each entry below.
        var extRequirement = LibGo.Helpers.ExtensionRequirement.Create(main.AppConfig, "View3D");

        // The string ids such as "QUARONEX.View3D.KeyControls.ToggleControlMode" key the user's
        // saved bindings; renaming one drops that customisation.
        ToggleControlMode = new KeyControl(list, ResInputControls.Toggle_First_Person_Mode,
          ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.ToggleControlMode", Keys.T, 0, extRequirement);

        // Declaration order matters: generateHTMLText walks these as properties, so each header
        // must precede its entries in the property list below, not here.
        MouseControls = new KeyControlHeader(ResInputControls.Category_Mouse_Controls);
        // This kind of entry takes a text label for the gesture rather than Keys values, and it
        // gets no list or id. Nothing here ties it to saved bindings.
        SelectObject = new KeyControlStr(ResInputControls.Select_Object, ResInputControls.Key_Mouse1, null, extRequirement);
        
        // Pan mode and first-person mode reuse the same mouse gestures for different actions,
        // hence the paired "2" entries.
        MouseControlsHPan = new KeyControlHeader(ResInputControls.Category_Mouse_Controls + " - " + ResInputControls.Pan_Mode);
        // In pan mode the plain mouse wheel zooms, while the first-person group below maps the
        // plain wheel to move speed. Shift+wheel swaps the other way: move speed here, zoom in
        // first-person.
        Zooming = new KeyControlStr(ResInputControls.Zoom_In_Out, ResInputControls.Key_MouseWheel, null, extRequirement);
        HorizontalPan = new KeyControlStr(ResInputControls.Pan, ResInputControls.Key_Mouse2_MouseMove, null, extRequirement);
        RotateViewAround2 = new KeyControlStr(ResInputControls.Rotate_View_Circular, ResInputControls.Key_MiddleMouse_MouseMove, null, extRequirement);
        // Ctrl+wheel for turn speed and Alt+wheel for field of view are the same in both modes.
        // Only the wheel and Shift+wheel meanings differ between the two groups.
        ChangeMoveSpeed2 = new KeyControlStr(ResInputControls.Change_MoveSpeed, ResInputControls.Key_Shift_MouseWheel, null, extRequirement);
        ChangeTurnSpeed2 = new KeyControlStr(ResInputControls.Change_TurnSpeed, ResInputControls.Key_Ctrl_MouseWheel, null, extRequirement);
        AdjustFieldOfView2 = new KeyControlStr(ResInputControls.KeyControls_KeyControls_Change_Field_of_View, ResInputControls.Key_Alt_MouseWheel, null, extRequirement);

        // In first-person mode the right-drag gesture rotates the view instead of panning.
        MouseControlsFirstPerson = new KeyControlHeader(ResInputControls.Category_Mouse_Controls + " - " + ResInputControls.First_Person_Mode);
        RotateView = new KeyControlStr(ResInputControls.Rotate_View, ResInputControls.Key_Mouse2_MouseMove, null, extRequirement);
        RotateViewAround = new KeyControlStr(ResInputControls.Rotate_View_Circular, ResInputControls.Key_MiddleMouse_MouseMove, null, extRequirement);
        ChangeMoveSpeed = new KeyControlStr(ResInputControls.Change_MoveSpeed, ResInputControls.Key_MouseWheel, null, extRequirement);
        ChangeTurnSpeed = new KeyControlStr(ResInputControls.Change_TurnSpeed, ResInputControls.Key_Ctrl_MouseWheel, null, extRequirement);
        Zooming2 = new KeyControlStr(ResInputControls.Zoom_In_Out, ResInputControls.Key_Shift_MouseWheel, null, extRequirement);
        AdjustFieldOfView = new KeyControlStr(ResInputControls.KeyControls_KeyControls_Change_Field_of_View, ResInputControls.Key_Alt_MouseWheel, null, extRequirement);

        // The header uses the same category string as the entries below it. Those entries show
        // that category in settings with the 3D viewer prefix added in KeyControl's constructor.
        MoveControls = new KeyControlHeader(ResInputControls.Category_Move_Turn_Camera);
        // A defaultKey2 of 0 leaves the second slot without a default.
        MoveForward = new KeyControl(list, ResInputControls.Move_Forward, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveForward", Keys.W, 0, extRequirement);
        MoveBackward = new KeyControl(list, ResInputControls.Move_Backward, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveBackward", Keys.S, 0, extRequirement);
        MoveUp = new KeyControl(list, ResInputControls.Move_Up, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveUp", Keys.Space, 0, extRequirement);
        MoveDown = new KeyControl(list, ResInputControls.Move_Down, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveDown", Keys.OemBackslash, 0, extRequirement);
        // Left and Right arrows are second defaults here. The Up and Down arrows are instead the
        // only defaults of the horizontal forward and backward entries below.
        MoveLeft = new KeyControl(list, ResInputControls.Move_Left, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveLeft", Keys.A, Keys.Left, extRequirement);
        MoveRight = new KeyControl(list, ResInputControls.Move_Right, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveRight", Keys.D, Keys.Right, extRequirement);
        // The 0 first key leaves this with only the second binding set.
        MoveForwardHorizontal = new KeyControl(list, ResInputControls.Move_Forward_Horizontally, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveForwardHorizontally", 0, Keys.Up, extRequirement);
        MoveBackwardHorizontal = new KeyControl(list, ResInputControls.Move_Backward_Horizontally, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveBackwardHorizontally", 0, Keys.Down, extRequirement);
        // PageUp and PageDown sit in the second slot, just as the arrows do in the two lines
        // above.
        MoveUpVertical = new KeyControl(list, ResInputControls.Move_Up_Vertically, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveUpVertically", 0, Keys.PageUp, extRequirement);
        MoveDownVertical = new KeyControl(list, ResInputControls.Move_Down_Vertically, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.MoveDownVertically", 0, Keys.PageDown, extRequirement);
        // The id strings do not have to match the property names. For example, the one for
        // HorizontalView below ends in "LookHorizontally", and the saved-settings key is the
        // string, not the property.
        TurnLeft = new KeyControl(list, ResInputControls.Turn_Left, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.TurnLeft", Keys.Q, 0, extRequirement);
        TurnRight = new KeyControl(list, ResInputControls.Turn_Right, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.TurnRight", Keys.E, 0, extRequirement);
        PitchUp = new KeyControl(list, ResInputControls.Pitch_Up, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.PitchUp", Keys.R, 0, extRequirement);
        PitchDown = new KeyControl(list, ResInputControls.Pitch_Down, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.PitchDown", Keys.F, 0, extRequirement);
        // This entry has two defaults, C and End, so it renders as a full two-key row.
        HorizontalView = new KeyControl(list, ResInputControls.Look_Horizontally, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.LookHorizontally", Keys.C, Keys.End, extRequirement);
        AlignViewNorth = new KeyControl(list, ResInputControls.Align_Camera_North, ResInputControls.Category_Move_Turn_Camera, null, "QUARONEX.View3D.KeyControls.AlignViewNorth", Keys.N, 0, extRequirement);
        // These three entries exist only when the manager exposes the matching command; otherwise
        // the properties stay null and the help table skips them.
        if (main.LastExtentCommand != null) {
            // Each wrapper receives the manager's command object instead of a name and default
            // keys.
            PreviousView = new KeyControlDummy(main.LastExtentCommand, ResInputControls.Category_Move_Turn_Camera, extRequirement);
        }
        if (main.NextExtentCommand != null) {
            NextView = new KeyControlDummy(main.NextExtentCommand, ResInputControls.Category_Move_Turn_Camera, extRequirement);
        }
        if (main.ZoomToFullExtentCommand != null) {
            ResetView = new KeyControlDummy(main.ZoomToFullExtentCommand, ResInputControls.Category_Move_Turn_Camera, extRequirement);
        }

        // The animation section mixes rebindable keys (U, Escape) with text-only rows for the
        // digit shortcuts.
        AnimationControls = new KeyControlHeader(ResInputControls.Category_Flight_Animation);
        StartPauseAnimation = new KeyControl(list, ResInputControls.Start_Pause_Animation, ResInputControls.Category_Flight_Animation, null, "QUARONEX.View3D.KeyControls.StartPauseAnimation", Keys.U, 0, extRequirement);
        StopAnimation = new KeyControl(list, ResInputControls.Stop_Animation, ResInputControls.Category_Flight_Animation, null, "QUARONEX.View3D.KeyControls.StopAnimation", Keys.Escape, 0, extRequirement);
        // This single row stands for the nine presets bound to digits 1 to 9. The Ctrl variant in
        // the next line starts the numbered flightline animations.
        LoadViewPreset = new KeyControlStr(ResInputControls.Fly_to_View_Point__1__9_, ResInputControls.Key__1__9_, null, extRequirement);
        StartFlightAnimation = new KeyControlStr(ResInputControls.Start_Flightline_Animation__1__9_, ResInputControls.Key_Ctrl____1__9_, null, extRequirement);

        // The stereo section opens with the wrapped ToggleStereo shortcut, followed by F3 to F8
        // defaults.
        StereoscopicControls = new KeyControlHeader(ResView3DStrings.Stereoscopic_Rendering);
        // Wraps an existing shared shortcut so it appears in this table under the stereo category
        // without a second registration.
        ToggleStereo = new KeyControlDummy(main.SpecialKeyControls.ToggleStereo, ResView3DStrings.Stereoscopic_Rendering, extRequirement);
        // The focus distance and depth exaggeration controls come in decrease/increase pairs on
        // adjacent function keys: F3/F4 and F5/F6.
        DecreaseFocusDistance = new KeyControl(list, ResView3DStrings.Decrease_Focus_Distance, ResView3DStrings.Stereoscopic_Rendering, null, "QUARONEX.View3D.KeyControls.DecreaseFocusDistance", Keys.F3, 0, extRequirement);
        IncreaseFocusDistance = new KeyControl(list, ResView3DStrings.Increase_Focus_Distance, ResView3DStrings.Stereoscopic_Rendering, null, "QUARONEX.View3D.KeyControls.IncreaseFocusDistance", Keys.F4, 0, extRequirement);
        DecreaseDepthExaggeration = new KeyControl(list, ResView3DStrings.Decrease_Depth_Exaggeration, ResView3DStrings.Stereoscopic_Rendering, null, "QUARONEX.View3D.KeyControls.DecreaseDepthExaggeration", Keys.F5, 0, extRequirement);
        IncreaseDepthExaggeration = new KeyControl(list, ResView3DStrings.Increase_Depth_Exaggeration, ResView3DStrings.Stereoscopic_Rendering, null, "QUARONEX.View3D.KeyControls.IncreaseDepthExaggeration", Keys.F6, 0, extRequirement);
        RecenterHmdPose = new KeyControl(list, ResView3DStrings.Recenter_Oculus_Rift_Pose, ResView3DStrings.Stereoscopic_Rendering, null, "QUARONEX.View3D.KeyControls.RecenterHmdPose", Keys.F8, 0, extRequirement);

        // This header holds a single entry.
        MultiUserControls = new KeyControlHeader(ResView3DStrings.Multi_User);
        // Listed under the Multi User header in the table, but registered in the Common category
        // for settings.
        PointDirectionMultiUser = new KeyControl(list, ResInputControls.Send_Mouse_Cursor_Ray, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.PointDirectionMultiUser", Keys.P, 0, extRequirement);

        // The header text is the Common label, and each entry after it up to the end of the
        // constructor uses Common as its category.
        OtherControls = new KeyControlHeader(ResLibViewerStrings.Common);
        // These three wrap the manager's shared selection shortcuts, so their bindings live in
        // that shared object and not in a new registration.
        ToggleSelectedObjects = new KeyControlDummy(main.SpecialKeyControls.ToggleSelected, ResLibViewerStrings.Common, extRequirement);
        ActivateSelectedObjects = new KeyControlDummy(main.SpecialKeyControls.ActivateSelected, ResLibViewerStrings.Common, extRequirement);
        DeactivateSelectedObjects = new KeyControlDummy(main.SpecialKeyControls.DeactivateSelected, ResLibViewerStrings.Common, extRequirement);

        // Control | Keys.X packs the modifier flag and the key code into one Keys value. Unlike
        // most entries, this one also passes an icon.
        ToggleSelectedTexture = new KeyControl(list, ResInputControls.KeyControls_KeyControls_Toggle_Selected_Layer_s__for_Texture, ResLibViewerStrings.Common, ResLibViewerImages.Toggle_Checked, "QUARONEX.View3D.KeyControls.ToggleSelectedTexture", Keys.Control | Keys.X, 0, extRequirement);
        // No default binding in either slot; the user must assign one.
        ActivateSelectedTexture = new KeyControl(list, ResInputControls.KeyControls_KeyControls_Check_Selected_Layer_s__for_Texture, ResLibViewerStrings.Common, ResLibViewerImages.Check_All, "QUARONEX.View3D.KeyControls.ActivateSelectedTexture", 0, 0, extRequirement);
        DeactivateSelectedTexture = new KeyControl(list, ResInputControls.KeyControls_KeyControls_Uncheck_Selected_Layer_s__for_Texture, ResLibViewerStrings.Common, ResLibViewerImages.Uncheck_All, "QUARONEX.View3D.KeyControls.DeactivateSelectedTexture", 0, 0, extRequirement);

        // The extra argument supplies the display text for this entry.
        ToggleLighting = new KeyControlDummy(main.SpecialKeyControls.ToggleLighting, ResLibViewerStrings.Common, extRequirement, ResView3DStrings.DEM_Shading);
        // Like ToggleLighting, this wrapper takes a fourth argument that supplies its display
        // text.
        ToggleShadows = new KeyControlDummy(main.SpecialKeyControls.ToggleShadows, ResLibViewerStrings.Common, extRequirement, ResLibViewerStrings.EnableDisableShadows);
        // F11 is the default for fullscreen. No second key is set.
        ToggleFullscreen = new KeyControl(list, ResView3DStrings.Toggle_Fullscreen, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.ToggleFullscreen", Keys.F11, 0, extRequirement);

        // There is no header property between ToggleFullscreen and these four, so their rows
        // continue the Common section of the table.
        ChangeFillMode = new KeyControl(list, ResInputControls.Change_FillMode, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.ChangeFillMode", Keys.F9, 0, extRequirement);
        RenderingLoop = new KeyControl(list, ResInputControls.Rendering_Loop, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.RenderingLoop", Keys.O, 0, extRequirement);
        RequestStreaming = new KeyControl(list, ResInputControls.Request_Streaming, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.RequestStreaming", Keys.J, 0, extRequirement);
        CancelStreaming = new KeyControl(list, ResInputControls.Cancel_Streaming, ResLibViewerStrings.Common, null, "QUARONEX.View3D.KeyControls.CancelStreaming", Keys.I, 0, extRequirement);
    }

    /// <summary>
    /// Property order is the row order of the help table, so moving a property moves its row.
    /// </summary>
    public KeyControl ToggleControlMode { get; private set; }

    /// <summary>
    /// Each header property is declared directly before the entries of its section.
    /// </summary>
    public KeyControlHeader MouseControls { get; private set; }
    public KeyControlStr SelectObject { get; private set; }

    public KeyControlHeader MouseControlsHPan { get; private set; }
    public KeyControlStr Zooming { get; private set; }
    public KeyControlStr HorizontalPan { get; private set; }
    public KeyControlStr RotateViewAround2 { get; private set; }
    public KeyControlStr ChangeMoveSpeed2 { get; private set; }
    public KeyControlStr ChangeTurnSpeed2 { get; private set; }
    public KeyControlStr AdjustFieldOfView2 { get; private set; }

    public KeyControlHeader MouseControlsFirstPerson { get; private set; }
    public KeyControlStr RotateView { get; private set; }
    public KeyControlStr RotateViewAround { get; private set; }
    public KeyControlStr ChangeMoveSpeed { get; private set; }
    public KeyControlStr ChangeTurnSpeed { get; private set; }
    public KeyControlStr Zooming2 { get; private set; }
    public KeyControlStr AdjustFieldOfView { get; private set; }

    public KeyControlHeader MoveControls { get; private set; }
    public KeyControl MoveForward { get; private set; }
    public KeyControl MoveBackward { get; private set; }
    public KeyControl MoveUp { get; private set; }
    public KeyControl MoveDown { get; private set; }
    public KeyControl MoveLeft { get; private set; }
    public KeyControl MoveRight { get; private set; }
    public KeyControl MoveForwardHorizontal { get; private set; }
    public KeyControl MoveBackwardHorizontal { get; private set; }
    public KeyControl MoveUpVertical { get; private set; }
    public KeyControl MoveDownVertical { get; private set; }
    public KeyControl TurnLeft { get; private set; }
    public KeyControl TurnRight { get; private set; }
    public KeyControl PitchUp { get; private set; }
    public KeyControl PitchDown { get; private set; }
    public KeyControl HorizontalView { get; private set; }
    public KeyControl AlignViewNorth { get; private set; }
    /// <summary>
    /// These three keep their default null when the manager lacks the matching command, even though
    /// the type is not declared nullable. Callers must check them before use.
    /// </summary>
    public KeyControlDummy PreviousView { get; private set; }
    public KeyControlDummy NextView { get; private set; }
    public KeyControlDummy ResetView { get; private set; }

    public KeyControlHeader AnimationControls { get; private set; }
    public KeyControl StartPauseAnimation { get; private set; }
    public KeyControl StopAnimation { get; private set; }
    public KeyControlStr LoadViewPreset { get; private set; }
    public KeyControlStr StartFlightAnimation { get; private set; }

    public KeyControlHeader StereoscopicControls { get; private set; }
    public KeyControlDummy ToggleStereo { get; private set; }
    public KeyControl DecreaseFocusDistance { get; private set; }
    public KeyControl IncreaseFocusDistance { get; private set; }
    public KeyControl DecreaseDepthExaggeration { get; private set; }
    public KeyControl IncreaseDepthExaggeration { get; private set; }
    public KeyControl RecenterHmdPose { get; private set; }

    /// <summary>
    /// The Multi User header is followed by one row, whose setting category is nonetheless Common.
    /// </summary>
    public KeyControlHeader MultiUserControls { get; private set; }
    public KeyControl PointDirectionMultiUser { get; private set; }

    public KeyControlHeader OtherControls { get; private set; }
    public KeyControlDummy ToggleSelectedObjects { get; private set; }
    public KeyControlDummy ActivateSelectedObjects { get; private set; }
    public KeyControlDummy DeactivateSelectedObjects { get; private set; }
    public KeyControl ToggleSelectedTexture { get; private set; }
    public KeyControl ActivateSelectedTexture { get; private set; }
    public KeyControl DeactivateSelectedTexture { get; private set; }
    public KeyControlDummy ToggleLighting { get; private set; }
    public KeyControlDummy ToggleShadows { get; private set; }
    public KeyControl ToggleFullscreen { get; private set; }

    public KeyControl ChangeFillMode { get; private set; }
    public KeyControl RenderingLoop { get; private set; }
    public KeyControl RequestStreaming { get; private set; }
    public KeyControl CancelStreaming { get; private set; }

    /// <summary>
    /// Writes the controls as an HTML table: headers span all three columns, single-key entries
    /// span both key columns.
    /// </summary>
    public void generateHTMLText(System.IO.StringWriter sw) {
        // LightGray is converted to an HTML colour name or hex code for the bgcolor attributes.
        string strHeaderBgCol = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.LightGray);
        // This opens the style and the table before any rows. The first COLGROUP is the action
        // column with width '*'. The second spans the two key columns at 20% each. A shaded row of
        // localized column titles follows.
        sw.Write("<style type='text/css'>table{font-family: Arial;font-size: 8pt;}</style>" +
          "<table width='100%' border='1'>" +
          "<COLGROUP width='*' align='center'>" +
          "<COLGROUP span='2' width='20%' align='center'>" +
          "<tr bgcolor='"+ strHeaderBgCol + "'><th>" + ResInputControls.Action + "</th><th>" + ResInputControls.Key1 + "</th><th>" + ResInputControls.Key2 + "</th></tr>");

        // GetProperties does not guarantee declaration order, though in practice it usually
        // follows it; rows and headers rely on that order.
        foreach (var prop in GetType().GetProperties()) {
            // Null properties and properties not implementing IKeyControlInfo fail the cast and
            // are skipped.
            var kc1 = prop.GetValue(this, null) as IKeyControlInfo;
            // Rows are written in the order the properties are enumerated. A property that is
            // skipped leaves no placeholder.
            if (kc1 != null) {
                // A KeyControlHeader yields null for both keys. A KeyControl yields Key1 for index
                // 1 and Key2 for index 2.
                string actionStr = kc1.Text;
                string key1 = kc1.getKeyString(1);
                string key2 = kc1.getKeyString(2);
                // cs is the colspan of the first key cell: 1 by default, or 2 when there is no
                // second key.
                int cs = 1;
                // Both keys null marks a header row; only key 1 present widens it across both key
                // columns.
                if (key2 == null) {
                    // Example: the Mouse Controls header gives key1 = key2 = null, so a shaded row
                    // with colspan 3 is written and the loop moves on to the next property.
                    if (key1 == null) {
                        sw.Write("<tr bgcolor='" + strHeaderBgCol + "'><th colspan='3'>" + actionStr + "</th></tr>");
                        continue;
                    }
                    // Example: an entry whose key 2 string is null but key 1 is not gets one key
                    // cell with colspan 2, so the row still fills three columns.
                    cs = 2;
                }
                // The action text always occupies the first cell of a non-header row.
                sw.Write("<tr><td>" + actionStr + "</td>");
                // Action names and key strings are inserted without HTML encoding.
                if (key1 != null)
                    sw.Write("<td colspan='" + cs.ToString() + "'>&nbsp;" + key1 + "</td>");
                // When key1 is null but key2 is not, only this cell follows the action cell. The
                // row then has two cells, and the second key shows under the Key1 column.
                if (key2 != null)
                    sw.Write("<td>&nbsp;" + key2 + "</td>");
                // Each non-header row is closed here, whichever key cells were written.
                sw.Write("</tr>");
            }
        }
        // Only the table is closed. The writer is left open for the caller, who owns it.
        sw.Write("</table>");
    }
}
