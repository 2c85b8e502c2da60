using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public sealed class UserObjectModel : IDisposable
    {
        readonly UserObjectType type;
        string modelName;

        SharedUsage<Model> model;

        Matrix4x4 modelMatrix;
        EffectMode modelMatrixIsMirror;

        public float ModelRadius;
        public float ModelRadiusUpper; 
        MaterialShaderData lineMaterial;
        
        /// <summary>
        /// Heads have their own folder, and both hand types share the "Hands" folder. Any other
        /// type throws.
        /// </summary>
        public static string GetFolder(UserObjectType type) => 
            Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "View3D", "MultiUserModels", type == UserObjectType.Head ? "Heads" : (type == UserObjectType.LeftHand || type == UserObjectType.RightHand ? "Hands" : throw new Exception("Invalid UserObjectType")));

        public static List<UserObjectModelEntry> GetAvailableModels(UserObjectType type)
        {
            List<UserObjectModelEntry> result = new List<UserObjectModelEntry>();
            string folder = GetFolder(type);
            // Each subfolder is one model, named after the folder. They are sorted for a stable
            // list order. A missing folder makes Directory.GetDirectories throw.
            string[] subFolders = Directory.GetDirectories(folder);
            Array.Sort(subFolders);
            foreach (string subFolder in subFolders)
            {
                string dirName = Path.GetFileName(subFolder);
                result.Add(new UserObjectModelEntry(type, dirName));
            }
            return result;
        }

        public static Image GetModelImage(UserObjectType type, string modelName)
        {
            // Falls back to a placeholder image when a model folder has no image.jpg.
            string imageFile = Path.Combine(GetFolder(type), modelName, "image.jpg");
            if (File.Exists(imageFile))
                return ImageLoader.LoadImageToMemory(imageFile);
            return ResLibViewerImages.Missing;
        }

        public static string GetXglFileName(UserObjectType type, string modelName)
        {
            string folder = GetFolder(type);
            switch (type)
            {
                // Left and right hands live in the same model folder as separate files.
                case UserObjectType.Head: return Path.Combine(folder, modelName, "head.xgl");
                case UserObjectType.LeftHand: return Path.Combine(folder, modelName, "left.xgl");
                case UserObjectType.RightHand: return Path.Combine(folder, modelName, "right.xgl");
            }
            throw new Exception("Invalid UserObjectType");
        }

        public UserObjectModel(UserObjectType type)
        {
            this.type = type;
            lineMaterial = new MaterialShaderData(this.type == UserObjectType.Head ? Color3Ex.Yellow3 : Color3Ex.White3);
        }

        public void Initialize(string newModelName)
        {
            // Passing the current name again keeps the loaded model. A new name releases it and
            // resets the radii to 0 until the model loads again.
            if (modelName != newModelName)
            {
                Dispose();
                ModelRadius = ModelRadiusUpper = 0;

                modelName = newModelName;
            }
        }

        public void Dispose()
        {
            // The model's GPU resources are released before the shared usage itself. Setting model
            // to null makes repeated calls harmless.
            if (model != null)
            {
                model.Resource.DisposeResources();
                model.Dispose();
                model = null;
            }
        }
    }
}
