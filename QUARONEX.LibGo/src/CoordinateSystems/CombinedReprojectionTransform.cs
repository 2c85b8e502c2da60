namespace QUARONEX.LibGo.CoordinateSystems;

using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

/// <summary> An interweaved coordinate transform. </summary>
public sealed class CombinedReprojectionTransform : IReprojectionTransform
{
    /// <summary> The coordinate transforms. </summary>
    public readonly IReprojectionTransform[] CoordTransforms;

    /// <summary> is true if this can create faster approx transform. </summary>
    private readonly bool canCreateFasterApproxTransform;

    /// <summary> Initializes a new instance of the CombinedReprojectionTransform class. </summary>
    /// <param name="coordTransforms"> The coordinate transforms. </param>
    public CombinedReprojectionTransform(params IReprojectionTransform[] coordTransforms)
    {
        // The array is kept as given; this object disposes every part with itself.
        CoordTransforms = coordTransforms;

        SetSpatRef = false;
        TargetSpatRef = null;
        foreach (var trans in coordTransforms)
        {
            if (trans.SetSpatRef)
            {
                // The last part that sets a spatial reference defines TargetSpatRef.
                SetSpatRef = true;
                TargetSpatRef = trans.TargetSpatRef;
            }

            if (trans.CanCreateFasterApproxTransform)
            {
                // True if any part supports approximation; the field stays false when none does.
                canCreateFasterApproxTransform = true;
            }
        }
    }

    #region ICoordTransform Members

    /// <summary>
    /// True if this coordinate transform set the spatial reference of the result.
    /// </summary>
    public bool SetSpatRef { get; }

    /// <summary>
    /// The resulting spatial reference of this coordinate transform.
    /// </summary>
    public ISpatRef TargetSpatRef { get; }

    /// <summary> Transforms the given vector. </summary>
    /// <param name="vec"> The vector. </param>
    /// <returns> A DVector2. </returns>
    public DVector2 Transform(DVector2 vec)
    {
        // The 2D and 3D paths each run the parts in array order on their own inputs.
        foreach (var trans in CoordTransforms)
        {
            vec = trans.Transform(vec);
        }

        return vec;
    }

    /// <summary>
    /// Transforms the given in 2D vector and returns true for success.
    /// </summary>
    /// <param name="inVec"> The in vector. </param>
    /// <param name="outVec"> [out] The out vector. </param>
    /// <returns> True on success. </returns>
    public bool TryTransform(DVector2 inVec, out DVector2 outVec)
    {
        foreach (var trans in CoordTransforms)
        {
            // Stops at the first failing part and reports NaN.
            if (!trans.TryTransform(inVec, out inVec))
            {
                outVec = new DVector2(double.NaN, double.NaN);
                return false;
            }
        }

        outVec = inVec;
        return true;
    }

    /// <summary>
    /// Transforms the given vector.
    /// </summary>
    /// <param name="vec"> The vector. </param>
    /// <returns> The transformed vector. </returns>
    public DVector3 Transform3D(DVector3 vec)
    {
        foreach (var trans in CoordTransforms)
        {
            vec = trans.Transform3D(vec);
        }

        return vec;
    }

    /// <summary>
    /// Transforms the given in vector and returns true for success.
    /// </summary>
    /// <param name="inVec"> The in vector. </param>
    /// <param name="outVec"> [out] The transformed vector. </param>
    /// <returns> True on success. </returns>
    public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
    {
        foreach (var trans in CoordTransforms)
        {
            // Stops at the first failing part and reports NaN in all three components.
            if (!trans.TryTransform3D(inVec, out inVec))
            {
                outVec = new DVector3(double.NaN, double.NaN, double.NaN);
                return false;
            }
        }

        outVec = inVec;
        return true;
    }

    /// <summary> Releases all resources. </summary>
    public void Dispose()
    {
        foreach (var trans in CoordTransforms)
        {
            trans.Dispose();
        }
    }

    #endregion

    /// <summary> Enumerates the single transforms. </summary>
    /// <returns> An enumerator that allows foreach to be used to get single transforms. </returns>
    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        // Unlike the 2D combination, nested combinations are not flattened; each direct part is
        // returned as it is.
        foreach (var t in CoordTransforms)
        {
            yield return t;
        }
    }

    #region ICoordTransform Members

    /// <summary>
    /// Returns true if a faster approximation of this transformation can be created.
    /// </summary>
    public bool CanCreateFasterApproxTransform => canCreateFasterApproxTransform;

    /// <summary>
    /// Create a faster (approximated) transformation.
    /// </summary>
    /// <param name="fromPoints"> The source points. </param>
    /// <param name="toPoints"> [out] The target points. </param>
    /// <param name="mustBeUsed"> True if the transformation is needed,
    ///  false if it will work with the original transformation </param>
    /// <returns> An ICoordTransform. </returns>
    public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints,
        out bool mustBeUsed)
    {
        if (CoordTransforms.Length == 0)
        {
            mustBeUsed = false;
            toPoints = null;
            // An empty chain returns itself as the identity, with no sample points and no need to
            // replace the original.
            return this;
        }

        if (CoordTransforms.Length == 1)
        {
            return CoordTransforms[0].CreateFastApproxTransform(fromPoints, out toPoints, out mustBeUsed);
        }


        toPoints = null;
        mustBeUsed = false;

        var approxTf = new ICoordTransform[CoordTransforms.Length];
        var pts = fromPoints;
        for (int i = 0; i < CoordTransforms.Length; i++)
        {
            // Each stage is sampled at the previous stage's outputs so the samples follow the
            // whole chain.
            approxTf[i] = CoordTransforms[i].CreateFastApproxTransform(pts, out toPoints, out var subNeedsToBeUsed);
            mustBeUsed |= subNeedsToBeUsed;

            // A stage that gives no sample points is evaluated point by point so the next stage
            // always gets inputs.
            if (toPoints == null)
            {
                toPoints = new DVector2[pts.Length];
                for (int j = 0; j < pts.Length; j++)
                {
                    toPoints[j] = approxTf[i].Transform(pts[j]);
                }
            }

            pts = toPoints;
        }

        // Approximations are 2D only, so the result is a plain CombinedCoordTransform and loses
        // the 3D path.
        if (mustBeUsed)
        {
            return new CombinedCoordTransform(approxTf);
        }

        foreach (var tr in approxTf)
        {
            tr.Dispose();
        }

        // The approximations are disposed and one point-fitted transform maps the original samples
        // to the final outputs.
        return PointCoordTransform.Create(fromPoints, toPoints, PointCoordTansformType.Automatic);
    }

    /// <summary> Creates a version for other thread. </summary>
    /// <returns> An ICoordTransform. </returns>
    public ICoordTransform CreateVersionForOtherThread()
    {
        var vers = new ICoordTransform[CoordTransforms.Length];

        for (int i = 0; i < vers.Length; i++)
        {
            vers[i] = CoordTransforms[i].CreateVersionForOtherThread();
        }

        // The per-thread copy is a 2D-only CombinedCoordTransform, not a reprojection transform.
        return new CombinedCoordTransform(vers);
    }

    /// <summary> Creates a matching coordinate transformation. </summary>
    /// <param name="extent">    The Extent. </param>
    /// <param name="size">    The Extent. </param>
    /// <param name="spatRef">    The Extent. </param>
    /// <returns> A coordinate transform. </returns>
    public ICoordTransform CreateMatching(Extent extent, QUARONEX.LibGo.Indices.Index2 size, ISpatRef spatRef)
    {
        var matching = new ICoordTransform[CoordTransforms.Length];

        for (int i = 0; i < matching.Length; i++)
        {
            // Every part receives the same extent, size and spatial reference; the result is a
            // 2D-only combination.
            matching[i] = CoordTransforms[i].CreateMatching(extent, size, spatRef);
        }

        return new CombinedCoordTransform(matching);
    }

    #endregion
}
