namespace QUARONEX.LibGo.CoordinateSystems;

using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

/// <summary> An exception thrown on error in CoordTransformer </summary>
public class CoordTransformException : Exception
{
    /// <summary> Constructor. </summary>
    /// <param name="msg"> The error message. </param>
    public CoordTransformException(string msg)
        : base(msg)
    {
    }
}


/// <summary> A combined coordinate transform. </summary>
public sealed class CombinedCoordTransform : ICoordTransform
{
    /// <summary> The coordinate transforms. </summary>
    public readonly ICoordTransform[] CoordTransforms;

    /// <summary> is true if this can create faster approx transform. </summary>
    private readonly bool canCreateFasterApproxTransform;

    /// <summary> Initializes a new instance of the CombinedCoordTransform class. </summary>
    /// <param name="coordTransforms"> The coordinate transforms. </param>
    public CombinedCoordTransform(params ICoordTransform[] coordTransforms)
    {
        // The array is used without copying, so later changes to it by the caller alter this
        // chain.
        CoordTransforms = coordTransforms;

        SetSpatRef = false;
        TargetSpatRef = null;
        canCreateFasterApproxTransform = false;

        foreach (var trans in coordTransforms)
        {
            // When several parts set a spatial reference, the last one wins, since it is the
            // reference the output ends up in.
            if (trans.SetSpatRef)
            {
                SetSpatRef = true;
                TargetSpatRef = trans.TargetSpatRef;
            }

            // True if any single part can be approximated, not only when all of them can.
            if (trans.CanCreateFasterApproxTransform)
            {
                canCreateFasterApproxTransform = true;
            }
        }
    }

    /// <summary> Enumerates the single transforms. </summary>
    /// <returns> An enumerator that allows foreach to be used to get single transforms. </returns>
    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        foreach (var coordTransform in CoordTransforms)
        {
            // Nested combinations are flattened recursively so callers see only the leaf
            // transforms in order.
            if (coordTransform is CombinedCoordTransform subCombined)
            {
                foreach (var sub in subCombined.GetSingleTransforms())
                {
                    yield return sub;
                }
            }
            else
            {
                yield return coordTransform;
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

    /// <summary> Transform 2D . </summary>
    /// <param name="vec"> The vector. </param>
    /// <returns> DVector2. </returns>
    public DVector2 Transform(DVector2 vec)
    {
        // Transforms run in array order, each taking the previous output; an empty chain returns
        // the input unchanged.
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
            // The first failing step stops the chain and yields NaN, so results of later steps are
            // never produced from a bad point.
            if (!trans.TryTransform(inVec, out inVec))
            {
                outVec = new DVector2(double.NaN, double.NaN);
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

    #region ICoordTransform Members

    /// <summary>
    /// Returns true if a faster approximation of this transformation can be created.
    /// </summary>
    public bool CanCreateFasterApproxTransform => canCreateFasterApproxTransform;

    /// <summary>
    /// Create a faster (approximated) transformation.
    /// </summary>
    /// <param name="fromPoints"> The from points. </param>
    /// <param name="toPoints"> [out] The to points. </param>
    /// <param name="mustBeUsed"> True if the
    ///  transformation is needed, false if it will work with the original transformation </param>
    /// <returns> An ICoordTransform. </returns>
    public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints,
        out bool mustBeUsed)
    {
        // An empty chain is the identity: this instance is returned with no sample points and need
        // not replace the original.
        if (CoordTransforms.Length == 0)
        {
            mustBeUsed = false;
            toPoints = null;
            return this;
        }

        if (CoordTransforms.Length == 1)
        {
            // A single transform is delegated directly, keeping its own result and need flag.
            return CoordTransforms[0].CreateFastApproxTransform(fromPoints, out toPoints, out mustBeUsed);
        }

        toPoints = null;
        mustBeUsed = false;

        var approxTf = new ICoordTransform[CoordTransforms.Length];
        var pts = fromPoints;
        for (int i = 0; i < CoordTransforms.Length; i++)
        {
            // Each stage is sampled at the previous stage's outputs, so the fromPoints samples
            // pass through the whole chain.
            approxTf[i] = CoordTransforms[i].CreateFastApproxTransform(pts, out toPoints, out var subNeedsToBeUsed);
            mustBeUsed |= subNeedsToBeUsed;

            // A stage that gives no sample points is evaluated point by point, so the next stage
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

        // If any stage insists on its approximation, the chained approximations are kept;
        // otherwise they are disposed and replaced by one point-fitted transform from first inputs
        // to final outputs.
        if (mustBeUsed)
        {
            return new CombinedCoordTransform(approxTf);
        }

        foreach (var tr in approxTf)
        {
            tr.Dispose();
        }

        return PointCoordTransform.Create(fromPoints, toPoints, PointCoordTansformType.Automatic);
    }

    /// <summary> Creates a version for other thread. </summary>
    /// <returns> An ICoordTransform. </returns>
    public ICoordTransform CreateVersionForOtherThread()
    {
        // Each part gets its own per-thread copy; the new chain owns those copies, not the
        // originals.
        var vers = new ICoordTransform[CoordTransforms.Length];

        for (int i = 0; i < vers.Length; i++)
        {
            vers[i] = CoordTransforms[i].CreateVersionForOtherThread();
        }

        return new CombinedCoordTransform(vers);
    }

    /// <summary> Creates a matching coordinate transformation. </summary>
    /// <param name="extent">  The Extent. </param>
    /// <param name="size">    The Extent. </param>
    /// <param name="spatRef"> The Extent. </param>
    /// <returns> A coordinate transform. </returns>
    public ICoordTransform CreateMatching(Extent extent, QUARONEX.LibGo.Indices.Index2 size, ISpatRef spatRef)
    {
        // Every part receives the same extent, size and spatial reference rather than the output
        // of the previous part.
        var matching = new ICoordTransform[CoordTransforms.Length];

        for (int i = 0; i < matching.Length; i++)
        {
            matching[i] = CoordTransforms[i].CreateMatching(extent, size, spatRef);
        }

        return new CombinedCoordTransform(matching);
    }

    #endregion
}
