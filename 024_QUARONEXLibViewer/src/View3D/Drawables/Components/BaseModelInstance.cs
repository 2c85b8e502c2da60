using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;
using System;
using System.Collections.Generic;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract partial class BaseModelInstance: IDisposable
    {
        public abstract string Name { get; }
        public abstract string Pack(PackAndGoSettings packAndGoSettings, CompressionType compressionType);
        public abstract Dictionary<string, long> GetPackSize();
        public abstract bool IsTiled { get; }
        public abstract bool SupportsDrawing2D { get; }
        public abstract int GetPrimitiveCount2D();
        public abstract void Draw2D(DrawMapInfo mapInfo, Renderer renderer, Symbology symbology);
        public abstract void DisposeResources();
        public abstract void Dispose();
        public abstract void Draw3D(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, bool isSelected);
        public abstract bool Intersects3D(ViewSettings view, in DRay ray, out float closestDist);

        /// <summary>
        /// Returns the box unchanged for Z-up models; otherwise rotates it into Z-up space, which
        /// can enlarge it since the result is axis aligned.
        /// </summary>
        public static BoundingBox AdjustBoundingBox(in BoundingBox bbox, ModelUpAxis upAxis)
        {
            if (upAxis != ModelUpAxis.Z)
            {
                var m = GetInherentModelMatrix(upAxis);
                BoundingBoxEx.TransformNonUniform(bbox, m, out var res);
                return res;
            }
            return bbox;
        }

        /// <summary>
        /// Rotates Y-up or X-up models into the Z-up convention used in the view; Z-up needs no
        /// change.
        /// </summary>
        public static Matrix4x4 GetInherentModelMatrix(ModelUpAxis upAxis)
        {
            if (upAxis == ModelUpAxis.Y)
            {
                // X rotation by 90 degrees lifts Y to Z, then a half turn about Z sets the model's
                // heading.
                return Matrix4x4.CreateRotationX(MathF.PI/2) * Matrix4x4.CreateRotationZ(MathF.PI);
            }
            if (upAxis == ModelUpAxis.X)
            {
                return Matrix4x4.CreateRotationY(MathF.PI/2);
            }
            return Matrix4x4.Identity;
        }

        /// <summary>
        /// Double precision twin of GetInherentModelMatrix; both must stay the same rotations or
        /// the two paths would place models differently.
        /// </summary>
        public static Matrix4X4<double> GetInherentModelMatrixD(ModelUpAxis upAxis)
        {
            if (upAxis == ModelUpAxis.Y)
            {
                return Matrix4X4.CreateRotationX<double>(Math.PI/2)* Matrix4X4.CreateRotationZ<double>(Math.PI);
            }
            if (upAxis == ModelUpAxis.X)
            {
                return Matrix4X4.CreateRotationY<double>(Math.PI / 2);
            }
            return Matrix4X4<double>.Identity;
        }
        
        private Matrix4X4<double> InherentMatrix;

        public ModelUpAxis ModelUpAxis { get; private set; } = ModelUpAxis.Z;
        public float? BestResolution { get; private set; }
        public double MeterScale { get; private set; } = 1d;

        private DOrientedBoundingBox origBBox;

        private bool modelReferenceNeedsUpdate = false;

        private ModelReference reference;
        protected MatrixTransform3D modelMatrix;
        private MatrixTransform3D invModelMatrix;
        protected DVector3 translation;
        protected DVector3 spatRefScaling;
        private EffectMode modelMatrixIsMirror;


        private DBoundingBox iBBox;
        private DEnvelope wEnvel;

        public void Initialize(ModelReference reference, ModelUpAxis modelUpAxis, Matrix4X4<double> inherentMatrix, 
                               in DOrientedBoundingBox origBBox, double meterScale, float bestResolution)
        {
            this.reference = reference;
            this.ModelUpAxis = modelUpAxis;
            InherentMatrix = inherentMatrix;
            this.origBBox = origBBox;
            MeterScale = meterScale;
            // Zero, negative or float.MaxValue count as having no resolution, stored as null.
            if (bestResolution > 0 && bestResolution < float.MaxValue)
                BestResolution = bestResolution;
            else
                BestResolution = null;
        }

        /// <summary>
        /// so we have a link to the source like ModelLayer
        /// </summary>
        public Func<ModelReference> GetUpdatedModelReferenceFunc { get; set; }

        /// <summary>
        /// Marks the reference stale only; it is reloaded on the next read of any of the getters
        /// below, not right away.
        /// </summary>
        public void InvalidateModelReference()
        {
            modelReferenceNeedsUpdate = true;
        }

        public ModelReference Reference
        {
            get
            {
                if (modelReferenceNeedsUpdate) updateModelReference();
                return reference;
            }
        }
		
        public MatrixTransform3D ModelMatrix
        {
            get
            {
                // Every getter that depends on the reference checks the stale flag first, so the
                // matrices, boxes and envelope are never served from an outdated reference.
                if (modelReferenceNeedsUpdate) updateModelReference();
                return modelMatrix;
            }
        }
        public MatrixTransform3D InvModelMatrix
        {
            get
            {
                if (modelReferenceNeedsUpdate) updateModelReference();
                return invModelMatrix;
            }
        }
		public EffectMode ModelMatrixIsMirror
        {
            get
            {
                if (modelReferenceNeedsUpdate) updateModelReference();
                return modelMatrixIsMirror;
            }
        }

        public DBoundingBox InternalBBox
        {
            get
            {
                if (modelReferenceNeedsUpdate) updateModelReference();
                return iBBox;
            }
        }

        public DEnvelope Envelope
        {
            get
            {
                if (modelReferenceNeedsUpdate) updateModelReference();
                return wEnvel;
            }
        }
		
        /// <summary>
        /// Goes through Envelope, so it gets the same stale-reference refresh.
        /// </summary>
        public DBoundingBox WorldBBox
        {
            get { return Envelope.GetBoundingBox(); }
        }

        public virtual string? GetCopyright() { return null; }



    }
}
