/*
 * Holds a three-dimensional grid of 2D results together with a bounding box, an inverse step, and
 * a scale and shift for results. The static Create builds an instance from a 3D-to-2D function, a
 * source box and a bound on mean reprojection error. Dispose frees the grid only when this
 * instance owns it.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public partial class Approximate3DTo2DTransform : IDisposable
{
    public static Approximate3DTo2DTransform Create(
        ProcessInfo processInfo,
        Func<DVector3, DVector2> transform,
        DBoundingBox origBBox,
        double maxMeanReprojError
        )
    {
        // Forwards to the six-argument Create with the fixed Index3 arguments (16, 16, 8) and
        // (128, 128, 64).
        return Create(processInfo, transform, origBBox, new Index3(16, 16, 8), new Index3(128, 128, 64), maxMeanReprojError);
    }

    public readonly PinnedMemory3D<DVector2> lut;
    /// <summary>
    /// The constructor overwrites this true initializer, and its ownsLut parameter defaults to
    /// false. An instance built through it therefore owns the grid only when the caller asks for
    /// that.
    /// </summary>
    public readonly bool ownsLut = true;
    public readonly DBoundingBox BBox;
    public readonly DVector3 InvStep;
    public readonly DVector2 ResultScale = DVector2.One;
    public readonly DVector2 ResultShift = DVector2.Zero;

    public Approximate3DTo2DTransform(
        PinnedMemory3D<DVector2> lut,
        DBoundingBox bBox,
        DVector3 invStep,
        DVector2 resultScale,
        DVector2 resultShift,
        bool ownsLut = false)
    {
        this.lut = lut;
        this.BBox = bBox;
        this.InvStep = invStep;
        this.ResultScale = resultScale;
        this.ResultShift = resultShift;
        this.ownsLut = ownsLut;
    }


    public void Dispose()
    {
        // A borrowed grid is left for its owner to free.
        if (ownsLut)
            lut.Dispose();
    }
}
