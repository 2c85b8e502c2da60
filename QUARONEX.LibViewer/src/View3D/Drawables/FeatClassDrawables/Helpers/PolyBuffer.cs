/*
 * Abstract holder for the render data of one geometry type. It carries height settings, tube
 * radius and transparency set by whoever builds it, the drawable parts and other disposables, and
 * label positions supplied by subclasses.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public abstract class PolyBuffer<TP> : IDisposable where TP : DGeometry
{
    protected const int MaxLabelsAlongLinesPerLine = 1000;

    public bool UseBaseHeight;
    public double BaseHeight;
    public double OffsetHeight;
    public double ExtrusionHeight;
    public float ExtrusionWidthMeter;

    public DrawableModel.SimpleDisposablesList? Disposables;
    public PolyBufferPart<TP>[]? Parts;
    public float LineRadius;
    public bool LinesAreTransparent;

    /// <summary>
    /// Subclasses yield candidate label anchors together with the segment index, the factor along
    /// that segment, and the owning part and path.
    /// </summary>
    public abstract IEnumerable<(DVector2 position, int segmentId, double segmentFactor, PolyBufferPart<TP> part, DPath path)> EnumerateLabelPoints(bool onlyOne, bool alongLines, double labelEvery);

    #region IDisposable Support

    /// <summary>
    /// Releases the shared disposables and every part, then clears both fields, so a second call
    /// finds null and does nothing.
    /// </summary>
    public void Dispose()
    {
        if (this.Disposables != null)
        {
            this.Disposables.Dispose();
            this.Disposables = null;
        }
        if (this.Parts != null)
        {
            foreach (var part in this.Parts) part.Dispose();
            this.Parts = null;
        }
    }

    #endregion
}
