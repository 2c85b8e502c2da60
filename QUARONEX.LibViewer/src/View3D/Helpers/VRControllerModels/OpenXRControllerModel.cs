/*
 * Renders a VR controller using the glTF model that the OpenXR runtime supplies through the MSFT
 * controller-model extension. The constructor only stores the session, the extension and the
 * controller's top-level user path; `LoadModel` asks the runtime for the model key, fetches the
 * GLB bytes with the two-call pattern and builds GPU resources. It then maps each runtime node to
 * the matching node in the loaded model tree by name and parent name. `IsReady` and `Draw` both
 * depend on `model` being set, and `Dispose` clears it again.
 */
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Drawing.Imaging;
using System.Numerics;
using Silk.NET.OpenXR;
using QUARONEX.LibGo.Xml;
using System.Diagnostics.Eventing.Reader;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibGo.Helpers;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Helpers;

using Vortice.Direct3D;
using Vortice.DXGI;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using Silk.NET.OpenXR.Extensions.MSFT;

namespace QUARONEX.LibViewer.View3D.Helpers.VRControllerModels
{
    public class OpenXRControllerModel : IVRControllerModel
    {
        /// <summary>
        /// Passed to `CreateResources` when the model's GPU resources are built.
        /// </summary>
        readonly ResourceCache resourceCache;
        readonly Session xr_session;
        readonly MsftControllerModel msftControllerModelExt;
        readonly ulong topLevelUserPath;
        /// <summary>
        /// Runtime key of the loaded model; 0 until `LoadModel` finds one.
        /// </summary>
        ulong modelKey;
        Model model;
        ControllerModelNodeStateMSFT[] nodeStates;
        /// <summary>
        /// `animatedNodes[i]` is the model node that matches the runtime's i-th node property, or
        /// null when no node in the tree matches.
        /// </summary>
        ModelNode[] animatedNodes;


        public OpenXRControllerModel(ResourceCache resourceCache, Session xr_session, MsftControllerModel msftControllerModelExt, ulong topLevelUserPath, string name)
        {
            this.resourceCache = resourceCache;
            this.xr_session = xr_session;
            this.msftControllerModelExt = msftControllerModelExt;
            this.topLevelUserPath= topLevelUserPath;
            this.Name=name;
        }


        private unsafe void LoadModel()
        {
            var modelKeyState = new ControllerModelKeyStateMSFT
            {
                Type = StructureType.ControllerModelKeyStateMsft
            };

            OpenXRHelper.Check(msftControllerModelExt.GetControllerModelKeyMsft(xr_session, topLevelUserPath, &modelKeyState));

            // A key of 0 means the runtime has no model for this controller yet, so nothing is
            // loaded and `IsReady` stays false.
            if (modelKeyState.ModelKey!=0)
            {
                modelKey = modelKeyState.ModelKey;

               
                uint count = 0;
                // The first call passes no buffer and only reports the GLB size in `count`; the
                // second call fills an array of exactly that size.
                OpenXRHelper.Check(msftControllerModelExt.LoadControllerModelMsft(xr_session, modelKeyState.ModelKey, 0, ref count, null));

                var glbData = new byte[count];
                
                OpenXRHelper.Check(msftControllerModelExt.LoadControllerModelMsft(xr_session, modelKeyState.ModelKey, &count, glbData));
                
                model = GltfLoader.LoadModel(null, glbData, null);

                // Resource errors are collected and reported as one warning instead of being
                // thrown, so `model` stays assigned even if creation partly failed.
                ImportErrorLogger loader = new ImportErrorLogger();
                try
                {
                    model.CreateResources(resourceCache, loader);
                }
                catch (Exception ex)
                {
                    loader.LogException(ex, "Could not create Model Resources.");
                }
                loader.GlobalLogWarningIfAny();


                var propertiesMsft = new ControllerModelPropertiesMSFT
                {
                    Type = StructureType.ControllerModelPropertiesMsft,
                };

                // The first properties call has zero capacity and only returns `NodeCountOutput`,
                // which sizes the node array.
                OpenXRHelper.Check(msftControllerModelExt.GetControllerModelPropertiesMsft(xr_session, modelKey, ref propertiesMsft));

                var nodeProperites = new ControllerModelNodePropertiesMSFT[(int)propertiesMsft.NodeCountOutput];

                // The array is pinned so the runtime can write node names through the pointer
                // during the second call.
                fixed (ControllerModelNodePropertiesMSFT* nodeProperitesPtr = nodeProperites)
                {
                    propertiesMsft.NodeCapacityInput = propertiesMsft.NodeCountOutput;
                    propertiesMsft.NodeProperties = nodeProperitesPtr;

                    OpenXRHelper.Check(msftControllerModelExt.GetControllerModelPropertiesMsft(xr_session, modelKey, ref propertiesMsft));

                    nodeStates = new ControllerModelNodeStateMSFT[(int)propertiesMsft.NodeCountOutput];
                    animatedNodes = new ModelNode[(int)propertiesMsft.NodeCountOutput];

                    for (int i = 0; i < nodeProperites.Length; i++)
                    {
                        var nodeProp = nodeProperites[i];
                        string nodeName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(nodeProp.NodeName, 64);
                        string parentNodeName = QUARONEX.LibGo.Helpers.StringEncoding.UnsafeUtf8Encoder.Utf8PointerToString(nodeProp.ParentNodeName, 64);

                        // Each runtime node is matched by name, and by parent name when the
                        // runtime gives one; for example, node "trigger" with parent "grip"
                        // matches only a "trigger" whose parent in the tree is named "grip".
                        animatedNodes[i] = locateNode(model.Root, null, parentNodeName, nodeName);


                    }
                }
            }

        }


        public string Name { get; }
        public bool IsReady => model != null;


        public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world)
        {
            if (model != null)
                model.Draw(view, context, effectMode,in world);

        }


        /// <summary>
        /// Clearing `model` makes `IsReady` false and makes a second `Dispose` do nothing.
        /// </summary>
        public void Dispose()
        {
            if (model!=null)
            {
                model.DisposeResources();
                model.Dispose();
                model=null;
            }
        }


        /// <summary>
        /// Depth-first search that returns the first match in child order; `parentName` is the name
        /// of the node's parent, which is null for the root.
        /// </summary>
        static ModelNode locateNode(ModelNode node, string parentName, string parentNodeName, string nodeName)
        {
            if (node.Name == nodeName)
            {
                // An empty required parent name accepts a matching node anywhere in the tree.
                if (string.IsNullOrEmpty(parentNodeName) || parentName == parentNodeName)
                {
                    return node;
                }
            }

            if (node.Children!=null)
            { 
                foreach (var child in node.Children)
                {
                    var foundModelNode = locateNode(child, node.Name, parentNodeName, nodeName);
                    if (foundModelNode != null)
                    {
                        return foundModelNode;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// The explicit interface member forwards to the public `Draw`, so both paths behave the
        /// same.
        /// </summary>
        void IVRControllerModel.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world) => Draw(view, context, effectMode, in world);
    }
}
