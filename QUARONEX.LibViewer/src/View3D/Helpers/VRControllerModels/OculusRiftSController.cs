/*
 * Builds the left and right controller models as fixed tables of mesh parts, each pairing a mesh
 * file in a shared extensions folder with a motion that reads one value from the OVR input state.
 * The two factory methods mirror each other: pivot and centre X coordinates change sign, the grip
 * axis flips direction, and right-hand fields and button bits replace left-hand ones. The returned
 * model loads every mesh at construction, so calling either method loads files in the given
 * session.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.IO;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels
{
    /// <summary>
    /// Holds no state; each call builds a new parts array and a new model.
    /// </summary>
    public static class OculusRiftSController
    {
        #region
        
        /// <summary>
        /// Returns a left controller with seven parts: trigger, thumbstick, grip, X, Y and enter
        /// buttons, and a body without motion.
        /// </summary>
        public static OculusControllerModel CreateOculusRiftSLeftController(View3DSession session)
        {
            // Both factories use this same folder and differ only in the left or right part of
            // each file name.
            var folder = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "VRControllers", "OculusRiftS");

            // Array order is the update and draw order. The body comes last and has no Motion, so
            // it keeps the identity local matrix.
            var components = new OculusControllerModel.Component[]
            {
                new OculusControllerModel.Component()
                {
                    // The analogue IndexTriggers value drives a RotateMotion about X through the
                    // pivot, with mapping endpoints 0 and -15 degrees. The thumbstick tilts
                    // between 18 and -18 degrees on each axis, and its PressTranslate is 0.001
                    // times the face button axis. The grip rotates about -Y. The face buttons move
                    // along (0, -0.927, 0.375), a vector of length about 1, with endpoints 0 and
                    // 0.002, while the enter button moves along -Y with endpoint 0.00075. Buttons
                    // test one bit of the Buttons mask, so their motions only ever receive 0 or 1.
                    Name = "trigger",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_trigger.ply",
                    Motion = new OculusControllerModel.RotateMotion()
                    {
                        ValueMapping = new FMinMax(0f, -15f),
                        Pivot = new System.Numerics.Vector3(-0.0031f, -0.0287f, 0.040629f),
                        Axis = new System.Numerics.Vector3(1f, 0f, 0f),
                        Func = (in OVR.InputState state) => state.IndexTriggers.Left,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "thumbstick",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_thumbstick.ply",
                    Motion = new OculusControllerModel.JoystickMotion()
                    {
                        Center = new System.Numerics.Vector3(-0.011158f, -0.013387f, 0.04861f),
                        RotationX = new FMinMax(18f, -18f),
                        RotationY = new FMinMax(18f, -18f),
                        PressTranslate = new System.Numerics.Vector3(0f, -0.000927f, 0.000375f),
                        GetRotateXFunc = (in OVR.InputState state) => state.Thumbsticks.Left.X,
                        GetRotateYFunc = (in OVR.InputState state) => state.Thumbsticks.Left.Y,
                        GetPressFunc = (in OVR.InputState state) => (state.Buttons & OVR.Button.LThumb) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "grip",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_button_grip.ply",
                    Motion = new OculusControllerModel.RotateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 10f),
                        Pivot = new System.Numerics.Vector3(0.01f, 0.008f, 0.075f),
                        Axis = new System.Numerics.Vector3(0f, -1f, 0f),
                        Func = (in OVR.InputState state) => state.HandTriggers.Left,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "x_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_button_x.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.002f),
                        Axis = new System.Numerics.Vector3(0f, -0.927f, 0.375f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.X) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "y_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_button_y.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.002f),
                        Axis = new System.Numerics.Vector3(0f, -0.927f, 0.375f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Y) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "enter_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_button_enter.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.00075f),
                        Axis = new System.Numerics.Vector3(0f, -1f, 0f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Enter) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "body",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_left_body.ply",
                },
            };

            // Constructing the model loads every part's mesh now; the first argument becomes the
            // model's Name.
            return new OculusControllerModel("Oculus Touch Left", components, session);
        }

        /// <summary>
        /// Returns a right controller with the same seven parts, with A and B in place of X and Y.
        /// </summary>
        public static OculusControllerModel CreateOculusRiftSRightController(View3DSession session)
        {
            // Same folder as the left controller; only the file names differ.
            var folder = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "VRControllers", "OculusRiftS");

            // Values mirror the left table. For example, the trigger pivot X is 0.0031 here and
            // -0.0031 on the left, the grip axis is +Y instead of -Y, and every delegate reads the
            // Right member or a right-hand button bit.
            var components = new OculusControllerModel.Component[]
            {
                new OculusControllerModel.Component()
                {
                    // The trigger axis stays +X on both sides because mirroring across X leaves a
                    // rotation about X unchanged. Mirroring reverses a rotation about Y, which is
                    // why the grip axis changes sign.
                    Name = "trigger",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_trigger.ply",
                    Motion = new OculusControllerModel.RotateMotion()
                    {
                        ValueMapping = new FMinMax(0f, -15f),
                        Pivot = new System.Numerics.Vector3(0.0031f, -0.0287f, 0.040629f),
                        Axis = new System.Numerics.Vector3(1f, 0f, 0f),
                        Func = (in OVR.InputState state) => state.IndexTriggers.Right,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "thumbstick",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_thumbstick.ply",
                    Motion = new OculusControllerModel.JoystickMotion()
                    {
                        Center = new System.Numerics.Vector3(0.011158f, -0.013387f, 0.04861f),
                        RotationX = new FMinMax(18f, -18f),
                        RotationY = new FMinMax(18f, -18f),
                        PressTranslate = new System.Numerics.Vector3(0f, -0.000927f, 0.000375f),
                        GetRotateXFunc = (in OVR.InputState state) => state.Thumbsticks.Right.X,
                        GetRotateYFunc = (in OVR.InputState state) => state.Thumbsticks.Right.Y,
                        GetPressFunc = (in OVR.InputState state) => (state.Buttons & OVR.Button.RThumb) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "grip",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_button_grip.ply",
                    Motion = new OculusControllerModel.RotateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 10f),
                        Pivot = new System.Numerics.Vector3(-0.01f, 0.008f, 0.075f),
                        Axis = new System.Numerics.Vector3(0f, 1f, 0f),
                        Func = (in OVR.InputState state) => state.HandTriggers.Right,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "a_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_button_a.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.002f),
                        Axis = new System.Numerics.Vector3(0f, -0.927f, 0.375f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.A) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "b_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_button_b.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.002f),
                        Axis = new System.Numerics.Vector3(0f, -0.927f, 0.375f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.B) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "enter_button",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_button_enter.ply",
                    Motion = new OculusControllerModel.TranslateMotion()
                    {
                        ValueMapping = new FMinMax(0f, 0.00075f),
                        Axis = new System.Numerics.Vector3(0f, -1f, 0f),
                        Func = (in OVR.InputState state) => (state.Buttons & OVR.Button.Home) != 0 ? 1f : 0f,
                    },
                },

                new OculusControllerModel.Component()
                {
                    Name = "body",
                    Folder = folder,
                    FileName = "oculus_rifts_controller_right_body.ply",
                },
            };

            // Parts load here as they do for the left controller. In this table the enter_button
            // part follows the Home button bit rather than Enter.
            return new OculusControllerModel("Oculus Touch Right", components, session);
        }

        #endregion
    }
}
