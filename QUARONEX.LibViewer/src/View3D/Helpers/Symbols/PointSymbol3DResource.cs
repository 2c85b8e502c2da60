using System;
using QUARONEX.LibGo.Drawing.Vector;
using Vortice.Mathematics;
using Util = QUARONEX.LibGo.Helpers.MiscHelpers;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Vector.Helpers;
using System.Diagnostics;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
	/// <summary>
	/// New renderer for point symbols (ReplacementPoints IFCappeared in v3.2). This
	/// renderer implements dynamic scaling and dynamic distance visibility, as well as
	/// bounding spheres. Assumes right-handed coordinate system of the symbols.
	/// </summary>
	public abstract partial class PointSymbol3DResource : IDisposableEx
	{
		// Condition to use debug information which requires a lot of memory, should be false in releases!
		public static bool CollectStackTrace = true;

		public readonly PointSymbol3D PointSymbol;

		// Scale and drawing criteria
		private readonly bool checkDistance;
		private readonly float minDistanceSquared;
		private readonly float maxDistanceSquared;
		public SizeUnit ScaleUnit;
		public InstanceMatrix BaseMatrix;
		public EffectMode MatrixIsMirror;

		/// <summary>
		/// Extension of a box containing geometry as preprocessed by Open3MOD. All
		/// intensive operations (such as parsing) should already have been carried out.
		/// </summary>
		public Vector3 OrigCenter;
		public BoundingBox BBoxOrig;
		public BoundingBox BBoxBeforeRotation;
		public BoundingBox BoundingBox;
		public BoundingSphere BoundingSphere;
		public float MaxDistanceToOrigin;
		public bool HasHalfTransparencies;
		public EffectMode EffectModeFilter;

		/// <summary>
		/// Draws the geometry after scale and rotation are applied (via TempResultingMatrix). Asserts that the shader has been applied, that scaling isn't
		/// changed after startBufferMode() and that identity scaling will not update the bounding box for the instance.
		/// </summary>
		public abstract void RenderInternal(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode,
			in InstanceMatrix matrix);

		/// <summary>
		/// Draws the geometry after scale and rotation are applied (via TempResultingMatrix) using the immediate context. While the normal Render function
		/// is used for static objects, this one is used to render geometries that change within one frame or need immediate rendering for other reasons.
		/// </summary>
		public abstract void RenderInternalImmediate(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode,
			in InstanceMatrix matrix);

		/// <summary>
		/// Determines the intersection of the geometry with the given ray, after scale and rotation are applied (via TempResultingMatrix). The matrix determines the inverse of TempResultingMatrix.
		/// Closest dist storaes the length of the projected ray to the intersection in world space.
		/// </summary>
		public abstract bool IntersectsInternal(ViewSettings view, in Matrix4x4 invMatrix, in Ray ray, out float closestDist);

		#region Tracking instances, properly dispose them!

		/// <summary>
		/// Calls to this method are removed unless ENABLE_DEBUG_CHECKS is defined.
		/// </summary>
		[Conditional("ENABLE_DEBUG_CHECKS")]
		protected void trackInstance()
		{
			UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
		}

		[Conditional("ENABLE_DEBUG_CHECKS")]
		private void stopTracking()
		{
			UndisposedObjectTracker.StopTracking(this);
		}

		#endregion

		bool IDisposableEx.UsageWrapped { get; set; }

		protected PointSymbol3DResource(PointSymbol3D pointSymbol)
		{
			PointSymbol = pointSymbol;
			// Distance culling is on when either bound is positive. A maximum not above the
			// minimum means no upper bound: Min 100, Max 0 hides the symbol only nearer than 100
			// m.
			checkDistance = (pointSymbol.MinDistanceMeter > 0f || pointSymbol.MaxDistanceMeter > 0f);
			if (checkDistance)
			{
				// Bounds are kept squared so the test compares against LengthSquared without a
				// square root.
				minDistanceSquared = Util.Square(pointSymbol.MinDistanceMeter);
				if (pointSymbol.MaxDistanceMeter > pointSymbol.MinDistanceMeter)
				{
					maxDistanceSquared = Util.Square(pointSymbol.MaxDistanceMeter);
				}
				else
				{
					maxDistanceSquared = float.MaxValue;
				}
			}
		}

		public Matrix4x4 GetRotationMatrix()
		{
			// Angles are in degrees and negated. With System.Numerics row vectors the Y rotation
			// applies first, then X, then Z.
			return Matrix4x4.CreateRotationY(-PointSymbol.Rotation.Y.DegreeToRadian())*
				Matrix4x4.CreateRotationX(-PointSymbol.Rotation.X.DegreeToRadian())*
				Matrix4x4.CreateRotationZ(-PointSymbol.Rotation.Z.DegreeToRadian());
		}

		/// <summary>
		/// Called by the derived constructors once the geometry is known: the base matrix takes the
		/// geometry (box bbox in model units, scaled by sizeFactor, turned from its up axis to Z) to
		/// the symbol: stretched, sized for its unit (metres, thousandths of the scene or pixels),
		/// rotated and offset. The boxes, the bounding sphere and the farthest distance from the
		/// symbol origin follow from it; the effect filter drops light and shadows as asked.
		/// </summary>
		protected void FinishInit<T>(in T pointSymbol, in BoundingBox bbox, float sizeFactor, QUARONEX.LibViewer.Layer.ModelUpAxis upAxis,
			bool hasHalfTransparencies, bool shading, bool castAndReceiveShadows) where T : PointSymbol3D
		{
			ScaleUnit = pointSymbol.ScaleUnit;
			float size = ScaleUnit switch
			{
				SizeUnit.Pixel => pointSymbol.SizePixel,
				SizeUnit.Scene => pointSymbol.SizeScene,
				_ => pointSymbol.ScaleMeter,
			};
			var scale = pointSymbol.Stretch * (sizeFactor * size);
			var upMatrix = QUARONEX.LibViewer.View3D.Drawables.Components.BaseModelInstance.GetInherentModelMatrix(upAxis);
			var beforeRotation = upMatrix * Matrix4x4.CreateScale(scale);
			var matrix = beforeRotation * GetRotationMatrix() * Matrix4x4.CreateTranslation(pointSymbol.Offset);
			InstanceMatrix.Create(in matrix, out BaseMatrix);
			MatrixIsMirror = DXHelpers.MatrixIsMirror(in matrix);

			BBoxOrig = bbox;
			OrigCenter = (bbox.Min + bbox.Max) * 0.5f;
			BoundingBoxEx.TransformNonUniform(in bbox, in beforeRotation, out BBoxBeforeRotation);
			BoundingBoxEx.TransformNonUniform(in bbox, in matrix, out BoundingBox);
			MaxDistanceToOrigin = 0;
			foreach (var corner in BoundingBox.GetCorners())
				MaxDistanceToOrigin = Math.Max(MaxDistanceToOrigin, corner.Length());
			BoundingSphere = new BoundingSphere((BoundingBox.Min + BoundingBox.Max) * 0.5f, (BoundingBox.Max - BoundingBox.Min).Length() * 0.5f);

			HasHalfTransparencies = hasHalfTransparencies;
			EffectModeFilter = EffectMode.Everything;
			if (!shading)
				EffectModeFilter &= ~EffectMode.LightFlag;
			if (!castAndReceiveShadows)
				EffectModeFilter &= ~(EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag);
		}

		/// <summary>
		/// The matrix of this instance: the base matrix, the resulting scale (Z also with the
		/// exaggeration), the instance rotation and the translation to its position; with
		/// DetermineBBox also the box of the instance.
		/// </summary>
		protected void ComputeFinalMatrix(in SymbolRenderOptions symbolRenderOptions, ref SymbolRenderData symbolRenderData)
		{
			var scale = symbolRenderData.TempResultingScale;
			scale.Z *= symbolRenderData.TempExaggeration;
			var instance = Matrix4x4.CreateScale(scale);
			if (symbolRenderOptions.HasRotation)
				instance *= symbolRenderOptions.RotationMatrix.Matrix;
			instance *= symbolRenderOptions.TranslationMatrix;
			var final = BaseMatrix.Matrix * instance;
			InstanceMatrix.Create(in final, out symbolRenderData.TempFinalMatrix);
			if (symbolRenderOptions.DetermineBBox)
				BoundingBoxEx.TransformNonUniform(in BoundingBox, in instance, out symbolRenderData.TempBoundingBox);
		}

		protected void SetResultingScaleAndExaggeration(ViewSettings view, in SymbolRenderOptions symbolRenderOptions, ref SymbolRenderData symbolRenderData)
		{
			if (ScaleUnit == SizeUnit.Pixel)
			{
				// Pixel size depends on the symbol position, and exaggeration is fixed at 1 so
				// screen-sized symbols are not stretched.
				symbolRenderData.TempResultingScale = symbolRenderOptions.AdditionalScale*view.GetToPixelFactor(symbolRenderOptions.Position);
				symbolRenderData.TempExaggeration = 1f;
			}
			else if (ScaleUnit == SizeUnit.Scene)
			{
				symbolRenderData.TempResultingScale = symbolRenderOptions.AdditionalScale * symbolRenderOptions.LoadedLocalExtentMaxLenThousands;
				symbolRenderData.TempExaggeration = view.RenderOptions.Exaggeration;
			}
			else if (ScaleUnit == SizeUnit.Meter)
			{
				symbolRenderData.TempResultingScale = symbolRenderOptions.AdditionalScale;
				symbolRenderData.TempExaggeration = view.RenderOptions.Exaggeration;
			}
		}

		protected void DetermineBoundingSphere(in SymbolRenderOptions symbolRenderOptions, ref SymbolRenderData symbolRenderData,
			out BoundingSphere sphere)
		{

			// The maximum is the minimum expansion
			var absScale = Vector3.Abs(symbolRenderData.TempResultingScale);
			// The sphere radius is the largest absolute scale component times MaxDistanceToOrigin.
			// Scale (2,-3,1) with distance 5 gives 15, and exaggeration 2 makes it 30.
			var maxExpansion = absScale.GetMaxComponent()*MaxDistanceToOrigin;
			// Exaggeration only ever widens the sphere; values up to 1 leave it unchanged.
			if (symbolRenderData.TempExaggeration > 1f) maxExpansion *= symbolRenderData.TempExaggeration;

			sphere = new BoundingSphere(symbolRenderOptions.Position, maxExpansion);
		}

	
		public bool Render(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in SymbolRenderOptions symbolRenderOptions,
			ref SymbolRenderData symbolRenderData)
		{
			if (view.vpType == VPType.vpShadowMap && !EffectModeFilter.HasShadow())
			{
				// The box is set empty so a caller asking for it does not read values left from an
				// earlier symbol.
				if (symbolRenderOptions.DetermineBBox) symbolRenderData.TempBoundingBox = BoundingBoxEx.Empty;
				return false;
			}

			if (checkDistance && symbolRenderOptions.DistanceCheck)
			{
				var transCoord = view.Transform;
				var delta = symbolRenderOptions.Position - view.vHead;
				var distanceSquared = transCoord.getMetricFromLocalVector(in delta).LengthSquared();
				// The visible range is half-open: a distance equal to the minimum draws, one equal
				// to the maximum does not.
				if (distanceSquared < minDistanceSquared || distanceSquared >= maxDistanceSquared)
				{
					if (symbolRenderOptions.DetermineBBox) symbolRenderData.TempBoundingBox = BoundingBoxEx.Empty;
					return false;
				}
			}

			// This is set once the shadow and distance checks pass, even if frustum culling then
			// rejects the symbol.
			symbolRenderData.IsInDistanceRange = true;

			SetResultingScaleAndExaggeration(view, in symbolRenderOptions, ref symbolRenderData);

			DetermineBoundingSphere(in symbolRenderOptions, ref symbolRenderData, out var sphere);

			bool renderIt = Collision.FrustumIntersectsSphere(in view.Frustum, in sphere);
			// The final matrix is also computed for culled symbols when a bounding box is
			// requested. The head-inside test below reads TempBoundingBox after this call.
			if (renderIt || symbolRenderOptions.DetermineBBox)
			{
				ComputeFinalMatrix(in symbolRenderOptions, ref symbolRenderData);
				// A symbol containing the viewer's head reports true without being drawn.
				if (renderIt && symbolRenderOptions.DoNotRenderIfHeadInside &&
					Collision.BoxContainsPoint(in symbolRenderData.TempBoundingBox, in view.vHead) != ContainmentType.Disjoint) return true;
			}

			if (renderIt)
			{
				// Symbols with a radius over 20 times the loaded local extent are not drawn but
				// still report true.
				if (sphere.Radius > 20f * view.Transform.LoadedLocalExtentMaxLen) return true;

				// A mirroring scale inverts the effect mode before it is masked by the filter.
				effectMode = ((effectMode.Inverse(DXHelpers.ScaleIsMirror(symbolRenderData.TempResultingScale))) & EffectModeFilter);

				if (HasHalfTransparencies)
				{
					// Half-transparent symbols are queued with the matrix of this frame and sorted
					// by position, not drawn now.
					view.AddTransparentObject(new PointSymbol3DResourceRenderItem(this, symbolRenderData.TempFinalMatrix), symbolRenderOptions.Position, effectMode);
				}
				else
				{
					RenderInternal(view, context, effectMode, in symbolRenderData.TempFinalMatrix);
				}
			}
			return renderIt;
		}

	
		public bool Intersects(ViewSettings view, in SymbolRenderOptions symbolRenderOptions, ref SymbolRenderData symbolRenderData,
			in Ray ray, out float closestDist)
		{

			// Unlike Render, picking applies the distance range regardless of
			// symbolRenderOptions.DistanceCheck.
			if (checkDistance)
			{
				var transCoord = view.Transform;
				var delta = symbolRenderOptions.Position - view.vHead;
				var distanceSquared = transCoord.getMetricFromLocalVector(in delta).LengthSquared();
				if (distanceSquared < minDistanceSquared || distanceSquared >= maxDistanceSquared)
				{
					if (symbolRenderOptions.DetermineBBox) symbolRenderData.TempBoundingBox = BoundingBoxEx.Empty;
					// float.MaxValue marks "no hit" for the caller's closest-distance comparison.
					closestDist = float.MaxValue;
					return false;
				}
			}

			SetResultingScaleAndExaggeration(view, in symbolRenderOptions, ref symbolRenderData);

			DetermineBoundingSphere(in symbolRenderOptions, ref symbolRenderData, out var sphere);

			bool renderIt = Collision.RayIntersectsSphere(in ray, in sphere, out var maxLengthOut);
			if (renderIt || symbolRenderOptions.DetermineBBox)
			{
				ComputeFinalMatrix(in symbolRenderOptions, ref symbolRenderData);
				// Symbols around the viewer's head cannot be picked.
				if (renderIt && symbolRenderOptions.DoNotRenderIfHeadInside &&
					Collision.BoxContainsPoint(in symbolRenderData.TempBoundingBox, in view.vHead) != ContainmentType.Disjoint) renderIt = false;
			}

			if (renderIt)
			{
				// The inverse maps the ray into the symbol's local space for IntersectsInternal.
				symbolRenderData.TempFinalMatrixInv = symbolRenderData.TempFinalMatrix.Matrix;
				symbolRenderData.TempFinalMatrixInv.Invert();
				return IntersectsInternal(view, symbolRenderData.TempFinalMatrixInv, in ray, out closestDist);
			}
			closestDist = float.MaxValue;
			return false;
		}


		#region IDispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// A resource wrapped as a usage is only logged here, never disposed directly.
			if (disposing && ((IDisposableEx)this).UsageWrapped)
			{
				GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
				return;
			}
		}

		#endregion
	}
}
