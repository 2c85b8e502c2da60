/*
 * Builds the left and right Oculus Touch controller models from PLY mesh files under the program
 * folder's Extensions/View3D/VRControllers/OculusTouch directory. Each factory fills an array of
 * parts: trigger, thumbstick, grip, three face buttons and a body. Each moving part gets a rotate,
 * joystick or translate motion whose lambdas read a value from an OVR.InputState passed by in
 * reference. The array, a display name and the session then go to OculusControllerModel. The
 * right-hand factory mirrors the left by flipping X coordinates and the grip axis, and it reads
 * the Right inputs and the A, B and Home buttons.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;

public static class OculusTouchController
{
    /// <summary>
    /// Creates the left-hand model; every input reader uses the Left members of the OVR state or
    /// the LThumb, X, Y and Enter button flags.
    /// </summary>
    public static OculusControllerModel CreateOculusTouchLeftController(View3DSession session)
    {
        // Rebuilt on each call, and shared by every part including the static body, so all seven
        // PLY files must sit in this one directory.
        var folder = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "VRControllers", "OculusTouch");

        // Seven parts in a fixed order; only the body carries no Motion, so no input ever moves
        // it.
        var components = new OculusControllerModel.Component[]
        {
            new()
            {
                // The trigger rotates about the +X axis through the pivot, driven by the left
                // index-trigger value; its mapping runs from 0 to -17. The thumbstick takes two
                // rotation values from the stick's X and Y, each mapped across 18 to -18, and a
                // press value of 1 or 0 that drives PressTranslate. The grip turns about -Y from
                // the hand-trigger value. Each button reader yields only 1.0 or 0.0, never a
                // partial press. The button axis (0, -0.635, 0.773) is close to unit length, since
                // 0.635² + 0.773² ≈ 0.403 + 0.598 ≈ 1.0.
                Name = "trigger",
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_trigger.ply",
                Motion = new OculusControllerModel.RotateMotion()
                {
                    ValueMapping = new FMinMax(0, -17.0f),
                    Pivot = new System.Numerics.Vector3(0.000f, -0.02622f, 0.03769f),
                    Axis = new System.Numerics.Vector3(1.000000f, 0.000000f, 0.000000f),
                    Func = (in OVR.InputState state) => state.IndexTriggers.Left,
                },
            },
            new()
            {
                Name = "thumbstick",
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_thumbstick.ply",
                Motion = new OculusControllerModel.JoystickMotion()
                {
                    Center = new System.Numerics.Vector3(-0.00149f, -0.01393f, 0.05283f),
                    RotationX = new FMinMax(18.0f, -18.0f),
                    RotationY = new FMinMax(18.0f, -18.0f),
                    PressTranslate = new System.Numerics.Vector3(0.000000f, -0.000317f, 0.000386f),
                    GetRotateXFunc = (in OVR.InputState state) => state.Thumbsticks.Left.X,
                    GetRotateYFunc = (in OVR.InputState state) => state.Thumbsticks.Left.Y,
                    GetPressFunc = (in OVR.InputState state) => (state.Buttons & OVR.Button.LThumb) != 0 ? 1.0f : 0.0f,
                },
            },
            new()
            {
                Name = "grip", 
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_grip.ply",
                Motion = new OculusControllerModel.RotateMotion()
                {
                    ValueMapping = new FMinMax(0, 10),
                    Pivot = new System.Numerics.Vector3(0.010000f, 0.008000f, 0.075000f),
                    Axis = new System.Numerics.Vector3(0.000000f, -1.000000f, 0.000000f),
                    Func = (in OVR.InputState state) => state.HandTriggers.Left,
                }
            },
            new()
            {
                Name = "x_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_button_x.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.X) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "y_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_button_y.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Y) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "enter_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_button_enter.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Enter) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "body", 
                Folder = folder, 
                FileName = "oculus_cv1_controller_left_body.ply"
            },
        };

        // The component array is handed over as built, together with the session and the display
        // name "Oculus Touch Left".
        return new OculusControllerModel("Oculus Touch Left", components, session);
    }

    /// <summary>
    /// Creates the right-hand model as a mirror of the left: same part names and order, with
    /// right-side PLY files and inputs.
    /// </summary>
    public static OculusControllerModel CreateOculusTouchRightController(View3DSession session)
    {
        // Same directory as the left controller; only the file names differ.
        var folder = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "VRControllers", "OculusTouch");
        
        // Kept in the same order as the left array so that part names line up between hands.
        var components = new OculusControllerModel.Component[]
        {
            new()
            {
                // Compared with the left, the thumbstick center X is +0.00149 instead of -0.00149.
                // The grip pivot X is -0.01 instead of +0.01 and its axis is +Y instead of -Y, so
                // the grip turns the opposite way. The parts named x_button, y_button and
                // enter_button load the A, B and Home meshes and test OVR.Button.A, B and Home.
                // Trigger pivot, thumbstick ranges, press offset and button axis are unchanged.
                Name = "trigger",
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_trigger.ply",
                Motion = new OculusControllerModel.RotateMotion()
                {
                    ValueMapping = new FMinMax(0, -17.0f),
                    Pivot = new System.Numerics.Vector3(0.000f, -0.02622f, 0.03769f),
                    Axis = new System.Numerics.Vector3(1.000000f, 0.000000f, 0.000000f),
                    Func = (in OVR.InputState state) => state.IndexTriggers.Right,
                }
            },
            new()
            {
                Name = "thumbstick",
                Folder = folder,                 
                FileName = "oculus_cv1_controller_right_thumbstick.ply",
                Motion = new OculusControllerModel.JoystickMotion()
                {
                    Center = new System.Numerics.Vector3(0.00149f, -0.01393f, 0.05283f),
                    RotationX = new FMinMax(18.0f, -18.0f),
                    RotationY = new FMinMax(18.0f, -18.0f),
                    PressTranslate = new System.Numerics.Vector3(0.000000f, -0.000317f, 0.000386f),
                    GetRotateXFunc = (in OVR.InputState state) => state.Thumbsticks.Right.X,
                    GetRotateYFunc = (in OVR.InputState state) => state.Thumbsticks.Right.Y,
                    GetPressFunc = (in OVR.InputState state) => (state.Buttons & OVR.Button.RThumb) != 0 ? 1.0f : 0.0f,
                }
            },
            new()
            {
                Name = "grip", 
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_grip.ply",
                Motion = new OculusControllerModel.RotateMotion()
                {
                    ValueMapping = new FMinMax(0, 10),
                    Pivot = new System.Numerics.Vector3(-0.010000f, 0.008000f, 0.075000f),
                    Axis = new System.Numerics.Vector3(0.000000f, 1.000000f, 0.000000f),
                    Func = (in OVR.InputState state) => state.HandTriggers.Right,
                }
            },
            new()
            {
                Name = "x_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_button_a.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.A) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "y_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_button_b.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.B) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "enter_button",
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_button_home.ply",
                Motion = new OculusControllerModel.TranslateMotion()
                {
                    ValueMapping = new FMinMax(0, 0.00085f),
                    Axis = new System.Numerics.Vector3( 0.000000f, -0.635000f, 0.773000f),
                    Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Home) != 0 ? 1.0f : 0.0f
                }
            },
            new()
            {
                Name = "body", 
                Folder = folder, 
                FileName = "oculus_cv1_controller_right_body.ply"
            },
        };

        // Built the same way as the left model, with the display name "Oculus Touch Right".
        return new OculusControllerModel("Oculus Touch Right", components, session);
    }
}
