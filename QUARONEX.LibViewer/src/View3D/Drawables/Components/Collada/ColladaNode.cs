/*
 * Holds one node of a parsed COLLADA scene graph and turns it, with its descendants, into a
 * ModelNode tree. A node is created by name and later filled in by Initialize. GetModelNode then
 * recurses through SubNodes and caches each ModelNode it builds, so a node instance reached twice
 * is converted once.
 */
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using Silk.NET.Maths;

using System.Collections.Generic;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada
{
	public class ColladaNode
	{
		public readonly string				Name;
		public DInstanceMatrix				Matrix;
		public Matrix4X4<double>			InvMatrix;
		public ModelMesh					Mesh;
		public List<ColladaNode>			SubNodes;
		private ModelNode					modelNode;

		public ColladaNode(string name)
		{
			Name = name;
		}

		public bool Initialized { get; private set; }

		public void Initialize(ModelMesh mesh, List<ColladaNode> subNodes, in DInstanceMatrix matrix, in Matrix4X4<double> invMatrix)
		{
			Initialized = true;
			Mesh = mesh;
			SubNodes = subNodes;
			Matrix = matrix;
			InvMatrix = invMatrix;
		}

		public ModelNode GetModelNode()
		{
			// The result is cached, so later changes to Mesh, SubNodes or the matrices are not
			// reflected; a null result is not cached and is retried on each call.
			if (modelNode == null)
			{
				// A node with no mesh and no children yields null, and that null is added as is to
				// its parent's child list.
				if (Mesh != null || (SubNodes != null && SubNodes.Count > 0))
				{
					List<ModelNode>	childNodes = null;
					if (SubNodes != null && SubNodes.Count > 0)
					{
						childNodes = new List<ModelNode>(SubNodes.Count);
						foreach (ColladaNode node in SubNodes)
							childNodes.Add(node.GetModelNode());
					}
					modelNode = new ModelNode(Mesh, childNodes, in Matrix, in InvMatrix, null);
				}
			}
			return modelNode;
		}
	}
}
