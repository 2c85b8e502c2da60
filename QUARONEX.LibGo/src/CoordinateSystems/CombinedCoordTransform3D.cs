namespace QUARONEX.LibGo.CoordinateSystems;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

/// <summary> A combined coordinate transform. </summary>
public sealed class CombinedCoordTransform3D : ICoordTransform3D
{
    /// <summary> The coordinate transforms. </summary>
    public readonly ICoordTransform3D[] CoordTransforms;

    /// <summary> Initializes a new instance of the <see cref="T:CombinedCoordTransform3D"/> class. </summary>
    /// <param name="coordTransforms"> The coordinate transforms. </param>
    public CombinedCoordTransform3D(params ICoordTransform3D[] coordTransforms)
    {
        // Same ownership as the 2D chain: the array is kept as given and each part is disposed
        // with this object.
        CoordTransforms = coordTransforms;

        SetSpatRef = false;
        TargetSpatRef = null;

        foreach (var trans in coordTransforms)
        {
            // The last part that sets a spatial reference defines TargetSpatRef.
            if (trans.SetSpatRef)
            {
                SetSpatRef = true;
                TargetSpatRef = trans.TargetSpatRef;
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

    /// <summary>
    /// Transforms the given vector.
    /// </summary>
    /// <param name="vec"> The vector. </param>
    /// <returns> The transformed vector. </returns>
    public DVector3 Transform3D(DVector3 vec)
    {
        // Applied in array order; an empty chain returns the vector unchanged.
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
            // Stops at the first failure and reports NaN in all three components.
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
        // Disposes every part, so parts must not be shared with another chain that is disposed
        // too.
        foreach (var trans in CoordTransforms)
        {
            trans.Dispose();
        }
    }

    #endregion
}
