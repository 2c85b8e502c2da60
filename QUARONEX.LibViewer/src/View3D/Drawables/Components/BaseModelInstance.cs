/*
 * Abstract base for one placed model: derived classes supply naming, packing, 2D and 3D drawing
 * and ray hits, while this part turns a ModelReference into a model matrix, its inverse, a mirror
 * flag, a model-space box and a world envelope. Initialize stores the inputs and marks that state
 * stale. Each accessor that returns derived state first calls updateModelReference while the stale
 * flag is set, so InvalidateModelReference only defers the rebuild to the next read. The protected
 * world-matrix helpers chain ModelMatrix with a mapping of WorldBBox onto a caller's local box.
 */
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
        /// For a Z-up model the box comes back unchanged; otherwise it is pushed through the same
        /// float rotation that GetInherentModelMatrix gives, and TransformNonUniform returns the
        /// result as a new box.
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
        /// With System.Numerics row vectors the left factor applies first: for Y-up, +90° about X
        /// turns the model's Y axis onto Z, then 180° about Z negates X and Y. X-up uses a single
        /// 90° turn about Y. Z-up, and any other value, gets the identity.
        /// </summary>
        public static Matrix4x4 GetInherentModelMatrix(ModelUpAxis upAxis)
        {
            if (upAxis == ModelUpAxis.Y)
            {
                return Matrix4x4.CreateRotationX(MathF.PI/2) * Matrix4x4.CreateRotationZ(MathF.PI);
            }
            if (upAxis == ModelUpAxis.X)
            {
                return Matrix4x4.CreateRotationY(MathF.PI/2);
            }
            return Matrix4x4.Identity;
        }

        /// <summary>
        /// Double-precision twin of GetInherentModelMatrix with the same rotations in the same
        /// order, so float and double paths agree.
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
        
        /// <summary>
        /// First factor of the model matrix in updateModelReference; set only by Initialize.
        /// </summary>
        private Matrix4X4<double> InherentMatrix;

        public ModelUpAxis ModelUpAxis { get; private set; } = ModelUpAxis.Z;
        public float? BestResolution { get; private set; }
        public double MeterScale { get; private set; } = 1d;

        private DOrientedBoundingBox origBBox;

        /// <summary>
        /// Set by Initialize and InvalidateModelReference, cleared by updateModelReference; every
        /// derived-state getter checks it.
        /// </summary>
        private bool modelReferenceNeedsUpdate = false;

        private ModelReference reference;
        protected MatrixTransform3D modelMatrix;
        private MatrixTransform3D invModelMatrix;
        protected DVector3 translation;
        protected DVector3 spatRefScaling;
        /// <summary>
        /// Holds InversedFacing when the model matrix mirrors, otherwise None.
        /// </summary>
        private EffectMode modelMatrixIsMirror;


        /// <summary>
        /// iBBox is the original box in model space; wEnvel is the transformed box in the
        /// reference's spatial reference.
        /// </summary>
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
            // Only a finite positive resolution is kept: 0, negatives, float.MaxValue, infinity
            // and NaN (every comparison false) all give null.
            if (bestResolution > 0 && bestResolution < float.MaxValue)
                BestResolution = bestResolution;
            else
                BestResolution = null;
            // The matrices, boxes and envelope are built from the reference on first use.
            modelReferenceNeedsUpdate = true;
        }

        /// <summary>
        /// so we have a link to the source like ModelLayer
        /// </summary>
        public Func<ModelReference> GetUpdatedModelReferenceFunc { get; set; }

        /// <summary>
        /// Sets only the flag; the reference is reloaded and the matrices rebuilt on the next read
        /// of any dependent getter.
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
        /// Reads through Envelope, so it also triggers a pending rebuild.
        /// </summary>
        public DBoundingBox WorldBBox
        {
            get { return Envelope.GetBoundingBox(); }
        }

        public virtual string? GetCopyright() { return null; }

        /// <summary>
        /// Reloads the reference (through GetUpdatedModelReferenceFunc when set) and rebuilds the
        /// model matrix: inherent up-axis rotation, model scaling in meters, roll/tilt/heading, the
        /// meter to spatial reference unit scaling at the location, then the location itself.
        /// </summary>
        protected virtual void updateModelReference()
        {
            // The flag is cleared before any work, so if a later step throws, the fields keep
            // their partial values until the next invalidation.
            modelReferenceNeedsUpdate = false;
            var updated = GetUpdatedModelReferenceFunc?.Invoke();
            // A null result from the callback, or no callback, keeps the reference already held.
            if (updated != null) reference = updated;

            translation = reference.GetAdjustedLocation();
            reference.GetAdjustedRotation(out double heading, out double tilt, out double roll);
            var spatRef = reference.Location.SpatRef;
            spatRefScaling = new DVector3(1, 1, 1);
            if (spatRef != null)
            {
                if (spatRef.IsGeographic())
                {
                    // Degrees per meter on the ellipsoid's equator, X shrunk by the latitude.
                    double degPerMeter = 180.0 / (Math.PI * spatRef.GetSemiMajor());
                    // translation.Y is read as latitude in degrees. With a semi-major axis of
                    // 6378137 m, degPerMeter ≈ 8.983e-6; at 60° latitude cos is 0.5, so X becomes
                    // ≈ 1.797e-5 degrees per meter. Z stays 1.
                    spatRefScaling = new DVector3(degPerMeter / Math.Cos(translation.Y * Math.PI / 180.0), degPerMeter, 1);
                }
                else
                {
                    // Every axis, Z included, gets the same factor; a linear unit of 0.3048 gives
                    // about 3.281.
                    double unitsPerMeter = 1.0 / spatRef.GetLinearUnits();
                    spatRefScaling = new DVector3(unitsPerMeter, unitsPerMeter, unitsPerMeter);
                }
            }

            // The reference's own scaling is multiplied by MeterScale on each axis, so the model's
            // units end up in meters.
            var scale = reference.Scaling * new DVector3(MeterScale, MeterScale, MeterScale);
            // Degrees become radians; with row vectors, roll about Y applies first, then tilt
            // about X, then heading about Z.
            var rotation = Matrix4X4.CreateRotationY(roll * Math.PI / 180.0) * Matrix4X4.CreateRotationX(tilt * Math.PI / 180.0)
                           * Matrix4X4.CreateRotationZ(heading * Math.PI / 180.0);
            // Applied left to right: up-axis fix, scaling in meters, rotation, meters to spatial
            // reference units at the location, then the move to the location. The unit scaling
            // must follow the rotation, because the geographic X and Y factors differ.
            var matrix = InherentMatrix * Matrix4X4.CreateScale(scale.X, scale.Y, scale.Z) * rotation
                         * Matrix4X4.CreateScale(spatRefScaling.X, spatRefScaling.Y, spatRefScaling.Z)
                         * Matrix4X4.CreateTranslation(translation.ToVec3D());

            modelMatrix = new MatrixTransform3D(matrix);
            Matrix4X4.Invert(matrix, out var inverse);
            invModelMatrix = new MatrixTransform3D(inverse);
            // An odd number of negative scalings mirrors the model, which flips the triangle winding.
            modelMatrixIsMirror = matrix.GetDeterminant() < 0 ? EffectMode.InversedFacing : EffectMode.None;

            // The internal box ignores the model matrix and stays in model coordinates.
            iBBox = origBBox.ToAABB();
            // The oriented box corners are taken through the full model matrix; the envelope is
            // the axis-aligned box around them.
            var wBBox = origBBox.TransformedAABB(modelMatrix);
            wEnvel = new DEnvelope(wBBox.Min, wBBox.Max, spatRef);
        }

        /// <summary>
        /// The model matrix into the local space of localBBox, the world box (WorldBBox) as seen
        /// from the view: the world box is mapped onto the local box axis by axis.
        /// </summary>
        protected void getWorldMatrix(in DBoundingBox localBBox, out DInstanceMatrix worldMatrix)
        {
            // A model-space point first goes to world coordinates, then into the local box space.
            var matrix = ModelMatrix.Matrix * getWorldToLocal(localBBox);
            DInstanceMatrix.Create(matrix, out worldMatrix);
        }

        protected void getInverseWorldMatrix(in DBoundingBox localBBox, out Matrix4X4<double> invWorldMatrix)
        {
            // Inverts the same product, taking local box coordinates back to model space.
            Matrix4X4.Invert(ModelMatrix.Matrix * getWorldToLocal(localBBox), out invWorldMatrix);
        }

        /// <summary>
        /// Moves the world minimum to zero, scales each axis, then moves to the local minimum.
        /// Example: world X from 100 to 300 and local X from -1 to 1 give sx = 2/200 = 0.01, so
        /// world 300 maps to 200·0.01 − 1 = 1.
        /// </summary>
        private Matrix4X4<double> getWorldToLocal(in DBoundingBox localBBox)
        {
            var wBBox = WorldBBox;
            var wSize = wBBox.Max - wBBox.Min;
            var lSize = localBBox.Max - localBBox.Min;
            // An axis where the box is flat takes the scale of X (or Y) instead.
            double sx = wSize.X != 0 ? lSize.X / wSize.X : wSize.Y != 0 ? lSize.Y / wSize.Y : 1;
            double sy = wSize.Y != 0 ? lSize.Y / wSize.Y : sx;
            double sz = wSize.Z != 0 ? lSize.Z / wSize.Z : sx;
            return Matrix4X4.CreateTranslation((-wBBox.Min).ToVec3D()) * Matrix4X4.CreateScale(sx, sy, sz)
                   * Matrix4X4.CreateTranslation(localBBox.Min.ToVec3D());
        }



    }
}
