/*
 * Represents one multi-user participant in the 3D view: the received UserInfo and UserState, plus
 * the head and hand models built from them. After Info changes, ApplyNewUserInfo must be called so
 * that the cached head image and name label are rebuilt and the models switch to the new model
 * names. Render draws the head and, only when the head was drawn, the hands and the label, scaled
 * by the state's VR scale and exaggeration. Dispose releases the label texture and the three
 * models.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibViewer;

using Color = System.Drawing.Color;
namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public sealed class User : IDisposable
    {
        public bool Visible { get; set; } = true;
    
        /// <summary>
        /// Changes to Info reach the label, the head image and the models only after
        /// ApplyNewUserInfo.
        /// </summary>
        public UserInfo Info;
        public UserState State;

        /// <summary>
        /// The key is kept alongside the texture because drawing the label needs both.
        /// </summary>
        TextLabelTextureKey labelTextureKey;
        SharedUsage<LabelTexture> labelTexture;
        Image headImage;

        public bool IsOtherUser;

        public LabelTexture GetLabelTexture(SymbolCacheInstance cacheInstance, DXContent content, out LabelTextureKey textureKey)
        {
            // The label is built lazily from the user name, black on white, and stays cached until
            // ApplyNewUserInfo or Dispose releases it.
            if (labelTexture == null) 
            {
                labelTextureKey = new TextLabelTextureKey(Info.UserName, Labeling.Default, Color.Black, Color.White, 4 * GuiHelpers.DisplayDpi);
                labelTexture = content.LabelTexturesPool.GetTextureLabel(labelTextureKey, cacheInstance);
            }
            textureKey = labelTextureKey;
            return labelTexture.Resource;
        }

        /// <summary>
        /// The image is loaded once and cached; ApplyNewUserInfo resets it to null.
        /// </summary>
        public Image HeadImage => headImage ?? (headImage = UserObjectModel.GetModelImage(UserObjectType.Head, Info.HeadModel));
        public string UserName => Info.UserName;

        public bool ShowLabel { get; set; }
        public bool ShowViewDirection { get; set; }

        public readonly UserObjectModel HeadModel = new UserObjectModel(UserObjectType.Head);
        public readonly UserObjectModel LeftHandModel = new UserObjectModel(UserObjectType.LeftHand);
        public readonly UserObjectModel RightHandModel = new UserObjectModel(UserObjectType.RightHand);

        public MaterialShaderData LabelMaterial = new MaterialShaderData(Color3Ex.White3);

        public User(UserInfo info, bool isOtherUser)
        {
            this.Info = info;
            this.IsOtherUser = isOtherUser;

            // Labels are shown by default for other users, not for the local user.
            this.ShowLabel = isOtherUser;

            ApplyNewUserInfo();
        }

        public void ApplyNewUserInfo()
        {
            headImage = null;
    
            // The label depends on the user name, so it is released here and rebuilt lazily by
            // GetLabelTexture.
            MiscHelpers.Dispose(ref labelTexture);

            // Initialize only drops a model whose name changed; a model whose name is unchanged
            // stays loaded.
            HeadModel.Initialize(Info.HeadModel);
            LeftHandModel.Initialize(Info.LeftHandModel);
            RightHandModel.Initialize(Info.RightHandModel);
        }

        public void Render(SymbolCacheInstance cacheInstance, ViewSettings view, ID3D11DeviceContext context, bool autoHide)
        {
            if (!Visible)
                return;

            float userViewScale = State.VrScale;
            // Z is also scaled by the ratio of this view's exaggeration to the sender's. For
            // example, VrScale 2, a local exaggeration of 3 and a sender's exaggeration of 1.5
            // give a scale of (2, 2, 4).
            Vector3 scale = new Vector3(userViewScale, userViewScale, userViewScale * (view.Transform.Exaggeration / State.Exaggeration));

            // The hands and the label follow the head's result, so a head without a pose, or one
            // hidden with the camera inside it, hides all of this user.
            if(HeadModel.Render(view, context, in State, State.Head, ShowViewDirection, autoHide, scale))
            {
                LeftHandModel.Render(view, context, in State, State.LeftHand, false, autoHide, scale);
                RightHandModel.Render(view, context, in State, State.RightHand, false, autoHide, scale);

                if (ShowLabel)
                {
                    Vector3 positionLocal = view.Transform.getLocalFromWorld(view.vOrigin, State.Head.Position);
                    // The label is lifted above the head by the top of the head model, scaled like
                    // the model's Z.
                    positionLocal = positionLocal.AddedZ(HeadModel.ModelRadiusUpper * scale.Z);

                    float pixelFactor = view.GetToPixelFactor(positionLocal);

                    SharedShaderParameters sharedParam = view.Content.SharedShaderParameters;
                    // The label is placed by positionLocal, so the world matrix is reset to
                    // identity first.
                    sharedParam.SetWorldMatrixToIdentity(context);

                    sharedParam.Material.SetValue(context, in LabelMaterial);

                    LabelTexture tex = GetLabelTexture(cacheInstance, view.Content, out LabelTextureKey textureKey);
                    view.Content.DrawLabel(cacheInstance, view, view.EffectMode, context, textureKey, tex, positionLocal, pixelFactor, 1 * pixelFactor, new Vector3(0, 0, 1), HorizontalAlignment.Center, false);
                }
            }
        }

        public void Dispose()
        {
            // The models dispose their own loaded geometry, so all three are released here
            // together with the label.
            MiscHelpers.Dispose(ref labelTexture);

            HeadModel.Dispose();
            LeftHandModel.Dispose();
            RightHandModel.Dispose();
        }
    }
}
