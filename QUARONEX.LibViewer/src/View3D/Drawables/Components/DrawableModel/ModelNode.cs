/*
 * Builds a tree of meshes with per-node transforms and walks it recursively for resource loading,
 * drawing, picking, culling and 2D output. Each walk handles a node's own mesh before its
 * children, and composes the node's matrix with the one passed down from its parent. Bounding
 * boxes and the opaque/transparent order are computed lazily and cached. SetMatrix clears the
 * cached boxes up the parent chain, which linkChildren makes reachable.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Silk.NET.Maths;
using Vortice.Direct3D11;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public class ModelNode
{
    private List<ModelNode> children;
    public string Name { get; set; }
    public List<ModelNode> Children => children;
    public readonly ModelMesh Mesh;
    /// <summary>
    /// Node-to-parent transform. It must agree with inverseMatrix and matrixIsMirror, because
    /// picking uses the inverse and drawing uses the mirror flag.
    /// </summary>
    DInstanceMatrix matrix;
    EffectMode matrixIsMirror;
    Matrix4X4<double> inverseMatrix;
    /// <summary>
    /// Box in this node's space before its own matrix is applied, covering its mesh and its
    /// children's transformed boxes. Null means not yet computed, and while it is null Intersects
    /// does not prune this subtree.
    /// </summary>
    Boxed<DBoundingBox> cachedBBox;
    /// <summary>
    /// Set by the parent through linkChildren, so that SetMatrix can clear each ancestor's cached
    /// box.
    /// </summary>
    ModelNode parent;
    /// <summary>
    /// Cached CheckOrder result; ModelNodeSorting.Compare reads it when sorting siblings.
    /// </summary>
    internal ModelNodeOrder order;

    /// <summary>
    /// Starts from inverted extremes and widens them with every primitive box and every child box.
    /// With no mesh and no children, Min stays at double.MaxValue and Max at double.MinValue.
    /// </summary>
    void computeBBox()
    {
        if (cachedBBox == null)
        {
            var topLeft = new DVector3(double.MaxValue, double.MaxValue, double.MaxValue);
            var bottomRight = new DVector3(double.MinValue, double.MinValue, double.MinValue);
            if (Mesh != null)
            {
                BoundingBox bBox;
                foreach (var primitives in Mesh)
                {
                    bBox = primitives.BBox;
                    DVector3 v = bBox.Min.ToDVector();
                    topLeft = DVector3.Min(topLeft, v);
                    v = bBox.Max.ToDVector();
                    bottomRight = DVector3.Max(bottomRight, v);
                }
            }
            if (children != null)
            {
                DBoundingBox bBox;
                foreach (var child in children)
                {
                    // Applies the child's matrix to its box, and recursively fills the child's own
                    // cache.
                    bBox = child.GetTransformedBBox();
                    topLeft = DVector3.Min(topLeft, bBox.Min);
                    bottomRight = DVector3.Max(bottomRight, bBox.Max);
                }
            }
            cachedBBox = new Boxed<DBoundingBox>(new DBoundingBox(topLeft, bottomRight));
        }
    }

    /// <summary>
    /// Gives the box as seen in the parent's space, which is what the parent's computeBBox merges.
    /// </summary>
    public DBoundingBox GetTransformedBBox()
    {
        computeBBox();
        DBoundingBox result = default;
        DBoundingBox.TransformNonUniform(cachedBBox.Value, matrix.Matrix, out result);
        return result;
    }

    /// <summary>
    /// A supplied cachedBBox is used as given and is never recomputed until SetMatrix clears it.
    /// </summary>
    public ModelNode(ModelMesh mesh, List<ModelNode> children = null, Boxed<DBoundingBox> cachedBBox = null)
    {
        this.children = children;
        Mesh = mesh;
        matrix = DInstanceMatrix.Identity;
        inverseMatrix = Matrix4X4<double>.Identity;
        matrixIsMirror = EffectMode.None;
        this.cachedBBox = cachedBBox;
        linkChildren();
    }

    private void linkChildren()
    {
        if (children != null)
        {
            foreach (var child in children) child.parent = this;
        }
    }

    /// <summary>
    /// The inverse is stored as passed, not derived, so the caller must supply the one matching
    /// matrix.
    /// </summary>
    public ModelNode(ModelMesh mesh, List<ModelNode> children, in DInstanceMatrix matrix, in Matrix4X4<double> inverseMatrix, Boxed<DBoundingBox> cachedBBox = null)
    {
        this.children = children;
        Mesh = mesh;
        this.matrix = matrix;
        this.matrixIsMirror = DXHelpers.MatrixIsMirror(in matrix.Matrix);
        this.inverseMatrix = inverseMatrix;
        this.cachedBBox = cachedBBox;
        linkChildren();
    }

    /// <summary>
    /// The cached order is not reset here, since it does not depend on any matrix.
    /// </summary>
    public void SetMatrix(in DInstanceMatrix matrix, in Matrix4X4<double> inverseMatrix)
    {
        this.cachedBBox = null;
        // Every ancestor's box includes this node's transformed box, so those are dropped too.
        for (var p = parent; p != null; p = p.parent) p.cachedBBox = null;
        this.matrix = matrix;
        this.matrixIsMirror = DXHelpers.MatrixIsMirror(in matrix.Matrix);
        this.inverseMatrix = inverseMatrix;
    }

    /// <summary>
    /// Children's orders are combined and, if mixed, the children are sorted before the mesh's
    /// order is added. Each child's CheckOrder runs before the sort, so Compare reads filled-in
    /// order fields. A subtree with no primitives stays Unknown.
    /// </summary>
    public ModelNodeOrder CheckOrder()
    {
        if (order == ModelNodeOrder.Unknown)
        {
            if (children != null && children.Count > 0)
            {
                foreach (var child in children)
                {
                    order |= child.CheckOrder();
                }
                if (order == ModelNodeOrder.Mixed) children.Sort(ModelNodeSorting.Compare);
            }
            if (Mesh != null) order |= Mesh.CheckOrder();
        }
        return order;
    }

    public void ConvertPureEmissiveMaterials()
    {
        if (Mesh != null)
        {
            foreach (var primitives in Mesh)
            {
                primitives.Material?.ConvertPureEmissiveMaterial();
            }
        }
        if (children != null)
        {
            foreach (var child in children)
            {
                child.ConvertPureEmissiveMaterials();
            }
        }
    }

    /// <summary>
    /// bufferBytesLoaded is passed by ref through every call, so all primitives in the subtree
    /// update one counter.
    /// </summary>
    public void CreateResources(ResourceCache cache, ImportErrorLogger importErrorLogger, ref long bufferBytesLoaded)
    {
        if (Mesh != null)
        {
            foreach (var primitives in Mesh)
            {
                primitives.CreateResources(cache, importErrorLogger, ref bufferBytesLoaded);
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                child.CreateResources(cache, importErrorLogger, ref bufferBytesLoaded);
            }
        }
    }

    public void DisposeResources()
    {
        if (Mesh != null)
        {
            foreach (var primitives in Mesh)
            {
                primitives.DisposeResources();
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                child.DisposeResources();
            }
        }
    }

    /// <summary>
    /// The inverseMatrix passed in maps the world ray toward the parent's space, and multiplying by
    /// this node's inverse extends that mapping to this node. Children get the original ray
    /// together with the composed inverse, so each level transforms from world space only once.
    /// </summary>
    public bool Intersects(Matrix4X4<double> inverseMatrix, in DRay ray, ref float maxDist)
    {
        bool result = false;
        inverseMatrix *= this.inverseMatrix;
        double hitMinDist;
        DRay.Transform(in ray, in inverseMatrix, out DRay xRay);
        // The box is skipped when the ray misses it or first hits it beyond maxDist. maxDist is
        // shared by ref, so a closer hit found earlier narrows every later test.
        if (cachedBBox == null || (DCollision.RayIntersectsBox(in xRay, cachedBBox.Value, out hitMinDist) && hitMinDist <= maxDist))
        {
            if (Mesh != null)
            {
                Ray xfRay = xRay.ToFloat();
                foreach (var mesh in Mesh)
                {
                    result |= mesh.Intersects(in xfRay, ref maxDist);
                }
            }

            if (children != null)
            {
                foreach (var child in children)
                {
                    result |= child.Intersects(inverseMatrix, in ray, ref maxDist);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Stops at the first primitive found inside the frustum. The composed matrix stays in double
    /// precision for the children and is converted to float only for the primitive tests.
    /// </summary>
    internal bool IntersectsFrustum(in BoundingFrustumEx frustum, in Ray centerRay, in Matrix4X4<double> world)
    {
        var worldMatrix = this.matrix.Matrix * world;
        if (Mesh != null)
        {
            var fMatrix = worldMatrix.ToFloat();
            foreach (var mesh in Mesh)
            {
                if (mesh.IntersectsFrustum(in frustum, in centerRay, in fMatrix)) return true;
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                if (child.IntersectsFrustum(in frustum, in centerRay, in worldMatrix)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the subtree: this node's matrix is applied before the parent's (as in
    /// IntersectsFrustum), set as the world matrix for the mesh, and passed on to the children; a
    /// mirroring matrix flips the facing.
    /// </summary>
    public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in DInstanceMatrix world)
    {
        DInstanceMatrix.Multiply(in matrix, in world, out var worldMatrix);
        // This adjusted mode is passed to the children, so each child's own mirror flag is applied
        // on top of it.
        var mode = effectMode.Inverse(matrixIsMirror);
        if (Mesh != null)
        {
            // Set before the primitives are drawn, because each child overwrites the shared world
            // matrix with its own.
            view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, worldMatrix.ToFloat());
            foreach (var primitives in Mesh)
                primitives.Draw(view, context, mode);
        }

        if (children != null)
        {
            foreach (var child in children)
                child.Draw(view, context, mode, in worldMatrix);
        }
    }

    /// <summary>
    /// As Draw, with one instance per matrix in vib; the node's composed matrix is the world
    /// matrix the instance matrices are combined with.
    /// </summary>
    public void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in DInstanceMatrix world, VertexBuffer<InstanceMatrix> vib)
    {
        DInstanceMatrix.Multiply(in matrix, in world, out var worldMatrix);
        var mode = effectMode.Inverse(matrixIsMirror);
        if (Mesh != null)
        {
            view.Content.SharedShaderParameters.WorldMatrix.SetValue(context, worldMatrix.ToFloat());
            foreach (var primitives in Mesh)
                primitives.DrawInstanced(view, context, mode, vib);
        }

        if (children != null)
        {
            foreach (var child in children)
                child.DrawInstanced(view, context, mode, in worldMatrix, vib);
        }
    }

    /// <summary>
    /// Sums triangle, line and point counts over every primitive in the subtree.
    /// </summary>
    public int GetPrimitiveCount()
    {
        int result = 0;
        if (Mesh != null)
        {
            foreach (var mesh in Mesh)
            {
                result += mesh.TriangleCount + mesh.LineCount + mesh.PointCount;
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                result += child.GetPrimitiveCount();
            }
        }
        return result;
    }

    public bool HasNormals()
    {
        if (Mesh != null)
        {
            foreach (var mesh in Mesh)
            {
                if (mesh.Normals != null) return true;
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                if (child.HasNormals()) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads each primitive's alpha-blending flag directly rather than the cached order, and stops
    /// at the first match.
    /// </summary>
    public bool HasHalfTransparencies()
    {
        if (Mesh != null)
        {
            foreach (var mesh in Mesh)
            {
                if (ModelNodeSorting.NeedsAlphaBlending(mesh)) return true;
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                if (child.HasHalfTransparencies()) return true;
            }
        }
        return false;
    }

    public void Draw2D(DrawMapInfo mapInfo, Renderer renderer, Symbology symbology, in Matrix4X4<double> world)
    {
        var worldMatrix = this.matrix.Matrix * world;
        if (Mesh != null)
        {
            var fMatrix = worldMatrix.ToFloat();
            foreach (var mesh in Mesh)
            {
                mesh.Draw2D(mapInfo, renderer, symbology, in fMatrix);
            }
        }

        if (children != null)
        {
            foreach (var child in children)
            {
                child.Draw2D(mapInfo, renderer, symbology, in worldMatrix);
            }
        }
    }
}
