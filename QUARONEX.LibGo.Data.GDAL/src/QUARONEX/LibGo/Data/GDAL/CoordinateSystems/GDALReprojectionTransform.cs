/*
 * Reprojects points between two spatial references through one GDAL CoordinateTransformation,
 * handing GDAL pointers to each point's own fields so the result is written in place. The throwing
 * and Try variants treat two things as failure: a zero return from GDAL, or NaN in any output
 * component. CreateFastApproxTransform transforms a caller's sample polygon exactly. If that works
 * and the shape keeps its orientation without crossing itself, it returns a point-based
 * approximation. Otherwise it returns a non-owning view over the same native transform.
 * CreateVersionForOtherThread clones the native object, and instances that own their native object
 * dispose it.
 */
using OSGeo.OSR;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System;
using System.Collections;

namespace QUARONEX.LibGo.Data.GDAL.CoordinateSystems;

/// <summary>
/// A coordinate transformation from one SpatRef into another one using GDALs CoordinateTransformation
/// </summary>
public sealed unsafe class GDALReprojectionTransform : IReprojectionTransform
{
    /// <summary>
    /// Native transformation behind every Transform call. The fallback instances built in
    /// CreateFastApproxTransform share it rather than cloning it.
    /// </summary>
    public readonly CoordinateTransformation CoordTrans;
    /// <summary>
    /// True only when this instance owns CoordTrans. It is false for the shared fallbacks, so
    /// disposing one of them leaves the original usable.
    /// </summary>
    private readonly bool disposeCoordTrans;
    private readonly ISpatRef sourceSpatRef;

    internal GDALReprojectionTransform(CoordinateTransformation coordTrans, bool disposeCoordTrans, ISpatRef fromSR, ISpatRef toSR)
    {
        this.sourceSpatRef = fromSR;
        this.TargetSpatRef = toSR;
        this.CoordTrans = coordTrans;
        this.disposeCoordTrans = disposeCoordTrans;
    }

    public bool SetSpatRef => true;

    public ISpatRef? TargetSpatRef { get; }

    public DVector2 Transform(DVector2 input)
    {
        // input is a by-value copy, so GDAL writes the result straight into its fields and that
        // copy is returned. The null z pointer makes this a 2D transform.
        if (CoordTrans.Transform(1, &input.X, &input.Y, null) == 0)
        {
            throw new CoordTransformException(ResLibGoDataStrings.Could_not_reproject_coordinate_);
        }

        if ((double.IsNaN(input.X)) || (double.IsNaN(input.Y)))
        {
            throw new CoordTransformException(ResLibGoDataStrings.Could_not_reproject_coordinate_ + " (NaN)");
        }

        return input;
    }

    public bool TryTransform(DVector2 inVec, out DVector2 outVec)
    {
        // On failure outVec is set to NaN, NaN rather than to a partial result, so a caller that
        // ignores the return value still sees an invalid point.
        if ((CoordTrans.Transform(1, &inVec.X, &inVec.Y, null) == 0) || (double.IsNaN(inVec.X)) || (double.IsNaN(inVec.Y)))
        {
            outVec = new(double.NaN, double.NaN);
            return false;
        }
        outVec = inVec;
        return true;
    }

    public DVector3 Transform3D(DVector3 input)
    {
        if (CoordTrans.Transform(1, &input.X, &input.Y, &input.Z) == 0)
        {
            throw new Exception("Could not transform point.");
        }

        if ((double.IsNaN(input.X)) || (double.IsNaN(input.Y)) || (double.IsNaN(input.Z)))
        {
            throw new Exception("Could not transform point (NaN).");
        }

        return input;
    }

    public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
    {
        if ((CoordTrans.Transform(1, &inVec.X, &inVec.Y, &inVec.Z) == 0) || (double.IsNaN(inVec.X)) || (double.IsNaN(inVec.Y)) || (double.IsNaN(inVec.Z)))
        {
            outVec = new(double.NaN, double.NaN, double.NaN);
            return false;
        }
        outVec = inVec;
        return true;
    }

    public void Dispose()
    {
        if (disposeCoordTrans)
        {
            CoordTrans.Dispose();
        }
    }

    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        yield return this;
    }

    public bool CanCreateFasterApproxTransform => true;

    public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
    {
        // Each sample point is transformed exactly. The first point that fails abandons the
        // approximation, and the exact transform must be used instead.
        toPoints = new DVector2[fromPoints.Length];
        for (int i=0;i<fromPoints.Length;i++)
        {
            if (!this.TryTransform(fromPoints[i], out toPoints[i]))
            {
                mustBeUsed=true;
                toPoints=null;
                return new GDALReprojectionTransform(this.CoordTrans, false, sourceSpatRef, this.TargetSpatRef!);
            }                
        }
        // Both point lists are closed into rings by repeating their first point so their signed
        // areas can be compared. If the transformed ring's area has the opposite sign, the mapping
        // has reversed the polygon's orientation. In that case, or if the transformed ring crosses
        // itself, interpolating between these samples is not used.
        var dRing1 = new DRing(fromPoints.Append(fromPoints[0]).ToImmutableArray(), null);
        var dRing2 = new DRing(toPoints.Append(toPoints[0]).ToImmutableArray(), null);
        if (Math.Sign(dRing1.Area) != Math.Sign(dRing2.Area) || SplitInfo.HasSelfIntersections(dRing2))
        {
            mustBeUsed = true;
            toPoints = null;
            return new GDALReprojectionTransform(this.CoordTrans, false, sourceSpatRef, this.TargetSpatRef!);
        }
        // mustBeUsed false tells the caller the approximation is optional. toPoints keeps the
        // exact transformed samples it was built from.
        mustBeUsed=false;
        return PointCoordTransform.Create(fromPoints, toPoints, PointCoordTansformType.All);
    }

    public ICoordTransform CreateVersionForOtherThread()
    {
        // Clone gives a separate native object that the new instance owns and disposes, so it can
        // run on another thread independently of this one.
        return new GDALReprojectionTransform(this.CoordTrans.Clone(), true, this.sourceSpatRef, this.TargetSpatRef!);
    }

    /// <summary>
    /// extent, size and spatRef are not used; the result is just an independent clone.
    /// </summary>
    public ICoordTransform CreateMatching(Extent extent, Indices.Index2 size, ISpatRef? spatRef)
    {
        return CreateVersionForOtherThread();
    }
}
