/*
 * Builds an animated VR controller from separate mesh parts. Each Component loads its own model
 * file, and its optional ComponentMotion turns the current OVR input state into a local matrix for
 * that part. The owning model passes each call to every part in array order: the constructor loads
 * the models, UpdateState recomputes the local matrices, Draw combines each one with the shared
 * world matrix, and Dispose releases the models. UpdateState must run before Draw for the drawn
 * pose to follow the latest input.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System.IO;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using static QUARONEX.LibViewer.View3D.Helpers.VRControllerModels.OculusControllerModel;
using OVRInputState = OVR.InputState;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels
{
    /// <summary>
    /// Every member delegates to the Components array, which is the caller's array reference, not a
    /// copy.
    /// </summary>
    public sealed class OculusControllerModel : IVRControllerModel
    {
        #region Public Properties

        public string Name { get; }

        /// <summary>
        /// Always true because every part's model is loaded synchronously in the constructor.
        /// </summary>
        public bool IsReady => true;

        public Component[] Components { get; }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Loading happens here, so the session's content caches must already exist; a part with no
        /// FileName keeps a null Model and is skipped when drawn.
        /// </summary>
        public OculusControllerModel(string name, Component[] components, View3DSession session)
        {
            Name = name;
            Components = components;
            foreach (var item in Components)
                item.LoadModel(session);
        }

        #endregion

        #region Public Methods

        public void UpdateState(in OVRInputState inputState)
        {
            foreach (var item in Components)
                item.UpdateState(inputState);
        }

        public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
        {
            foreach (var item in Components)
                item.Draw(view, context, effectMode, in world);
        }

        public void Dispose()
        {
            foreach (var item in Components)
                item.Dispose();
        }

        void IVRControllerModel.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
            => this.Draw(view, context, effectMode, world);

        #endregion

        #region Public Classes

        /// <summary>
        /// One mesh part. Motion may be null, in which case the part keeps its identity local
        /// matrix.
        /// </summary>
        public class Component
        {
            #region Public Properties

            public string Name { get; set; }
            public string Folder;

            public string FileName;
            public ComponentMotion Motion;
            public SharedUsage<Model> Model;

            #endregion

            #region Private Variables

            /// <summary>
            /// Starts as identity so a part drawn before any UpdateState, or one with no Motion, is
            /// not moved by input.
            /// </summary>
            private InstanceMatrix matrix = InstanceMatrix.Identity;
            /// <summary>
            /// Set by Motion and used to adjust the effect mode when drawing; every motion in this
            /// file sets it to EffectMode.None.
            /// </summary>
            private EffectMode matrixIsMirror;

            #endregion

            #region Public Methods

            /// <summary>
            /// Resolves FileName against Folder, takes the model from the default shared pool and
            /// creates its resources in the session's normal resource cache, logging import
            /// problems to a new logger that is not kept.
            /// </summary>
            public void LoadModel(View3DSession session)
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    var fileName = Path.Combine(Folder, FileName);

                    Model = ModelLoader.LoadShared(SharedModelsPool.Default, fileName);
                    Model.Resource.CreateResources(session.Content.NormalResourceCache, new QUARONEX.LibGo.Xml.ImportErrorLogger());
                }
            }

            public void UpdateState(in OVRInputState inputState)
            {
                // Parts without Motion skip the update and keep their previous matrix and mirror
                // flag.
                Motion?.UpdateMatrix(inputState, out matrix, out matrixIsMirror);
            }

            public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
            {
                if (Model != null)
                {
                    effectMode = effectMode.Inverse(matrixIsMirror);

                    InstanceMatrix tmp;
                    // Combines the local motion matrix with the controller's world matrix into a
                    // temporary, so the stored matrix stays unchanged for later frames.
                    InstanceMatrix.MultiplyUnsafe(matrix, world, out tmp);

                    Model.Resource.Draw(view, context, effectMode, tmp);
                }
            }

            public void Dispose()
            {
                // Clearing Model after releasing it makes a repeated Dispose do nothing and makes
                // later Draw calls skip this part.
                if (Model != null)
                {
                    Model.Resource.DisposeResources();
                    Model.Dispose();
                    Model = null;                   
                }
            }

            #endregion
        }

        public abstract class ComponentMotion
        {
            #region Public Methods

            /// <summary>
            /// Implementations must assign both out values on every call.
            /// </summary>
            public abstract void UpdateMatrix(in OVRInputState inputState, out InstanceMatrix matrix, out EffectMode matrixIsMirror);

            #endregion

            #region Public Classes

            /// <summary>
            /// Reads a single float from the input state, such as an axis value or a 0/1 button
            /// flag.
            /// </summary>
            public delegate float GetValueDelegate(in OVRInputState inputState);

            #endregion
        }

        public class JoystickMotion : ComponentMotion
        {
            #region Public Properties

            public Vector3 Center;

            public FMinMax RotationX;
            public FMinMax RotationY;
            public Vector3 PressTranslate;
            public GetValueDelegate GetRotateXFunc;
            public GetValueDelegate GetRotateYFunc;
            public GetValueDelegate GetPressFunc;

            #endregion

            #region Public Methods

            public override void UpdateMatrix(in OVRInputState inputState, out InstanceMatrix matrix, out EffectMode matrixIsMirror)
            {
                // Maps the stick axis from -1..1 to 0..1 before Lerp: -1 gives 0, 0 gives 0.5 and
                // 1 gives 1.
                var rotateX = (0.5f * GetRotateXFunc(inputState)) + 0.5f;
                var rotateY = (0.5f * GetRotateYFunc(inputState)) + 0.5f;
                var press = GetPressFunc(inputState);

                // With System.Numerics row-vector order this moves Center to the origin, rotates,
                // then moves it back, so the stick tilts about Center. Horizontal input turns
                // about Y and vertical input about X, and the press offset is added last so it is
                // not rotated.
                var mtx = Matrix4x4.CreateTranslation(-Center);
                mtx = mtx * Matrix4x4.CreateRotationY(MathHelper.ToRadians(RotationX.Lerp(rotateX)));
                mtx = mtx * Matrix4x4.CreateRotationX(MathHelper.ToRadians(RotationY.Lerp(rotateY)));
                mtx = mtx * Matrix4x4.CreateTranslation(Center);
                mtx = mtx * Matrix4x4.CreateTranslation(press * PressTranslate);

                InstanceMatrix.Create(mtx, out matrix);

                matrixIsMirror = EffectMode.None;
            }

            #endregion
        }

        public class RotateMotion : ComponentMotion
        {
            #region Public Properties

            public FMinMax ValueMapping;

            public Vector3 Pivot;
            public Vector3 Axis;

            public GetValueDelegate Func;

            #endregion

            #region Public Methods

            public override void UpdateMatrix(in OVRInputState inputState, out InstanceMatrix matrix, out EffectMode matrixIsMirror)
            {
                var value = Func(inputState);

                var mtx = Matrix4x4.CreateTranslation(-Pivot);
                // The delegate value goes to Lerp without the joystick's -1..1 remapping, and the
                // result is used as degrees; CreateFromAxisAngle expects Axis to be unit length.
                mtx = mtx * Matrix4x4.CreateFromAxisAngle(Axis, MathHelper.ToRadians(ValueMapping.Lerp(value)));
                mtx = mtx * Matrix4x4.CreateTranslation(Pivot);

                InstanceMatrix.Create(mtx, out matrix);

                matrixIsMirror = EffectMode.None;
            }

            #endregion
        }

        public class TranslateMotion : ComponentMotion
        {
            #region Public Properties

            public FMinMax ValueMapping;
            public Vector3 Axis;

            public GetValueDelegate Func;

            #endregion

            #region Public Methods

            public override void UpdateMatrix(in OVRInputState inputState, out InstanceMatrix matrix, out EffectMode matrixIsMirror)
            {
                var value = Func(inputState);

                // The length of Axis scales the travel; no rotation is involved.
                var translate = ValueMapping.Lerp(value) * Axis;

                InstanceMatrix.Translation(translate, out matrix);

                matrixIsMirror = EffectMode.None;
            }

            #endregion
        }

        #endregion
    }
}
