/*
 * Keeps the placement data for one point symbol resource: the points, one scale and rotation
 * shared by all of them, and an extrusion height. A caller first writes scale and rotation into
 * its render options through SetSymbolRenderOptions, which hands back the symbol. It then draws
 * that symbol at each position from EnumeratePoints.
 */
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public class PointSymbolBuffer
{
    private readonly MultiPointSymbol3DResource symbol;
    private readonly Vector3[] points;
    private readonly Vector3 symbolScale;
    private readonly Vector3 symbolRotation;
    private readonly float localExtrusionHeight;

    public PointSymbolBuffer(MultiPointSymbol3DResource symbol, Vector3[] points, Vector3 symbolScale, Vector3 symbolRotation, float localExtrusionHeight)
    {
        this.symbol = symbol;
        this.points = points;
        this.symbolScale = symbolScale;
        this.symbolRotation = symbolRotation;
        this.localExtrusionHeight = localExtrusionHeight;
    }

    public MultiPointSymbol3DResource SetSymbolRenderOptions(ref SymbolRenderOptions symbolRenderOptions)
    {
        symbolRenderOptions.SetScale(this.symbolScale);
        symbolRenderOptions.SetRotation(this.symbolRotation);
        return this.symbol;
    }

    public IEnumerable<Vector3> EnumeratePoints(DrawSymbolMode mode)
    {
        // With zero extrusion the points are yielded once whatever the mode, since top and bottom
        // would coincide. Otherwise the Bottom flag gives the points as stored and the Top flag
        // gives copies raised in Z. For example, height 3 with both flags yields every point, then
        // every point again plus 3 in Z.
        if (this.localExtrusionHeight == 0 || (mode & DrawSymbolMode.Bottom) != 0)
            foreach (var point in this.points)
                yield return point;
        if (this.localExtrusionHeight != 0 && (mode & DrawSymbolMode.Top) != 0)
        {
            foreach (var point in this.points)
                yield return point.AddedZ(this.localExtrusionHeight);
        }
    }
}
