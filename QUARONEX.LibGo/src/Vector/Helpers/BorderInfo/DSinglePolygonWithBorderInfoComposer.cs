/*
 * Collects the interior rings of one polygon around a fixed exterior ring, optionally with their
 * border infos. It then builds the polygon and its matching DSinglePolygonBorderInfo. Border infos
 * are tracked only when the exterior ring has one. They stay in the same order as the rings, so
 * index i in each list describes the same ring.
 */
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public class DSinglePolygonWithBorderInfoComposer
{
    public readonly DRingBorderInfo BorderInfo;

    public readonly DRing Ring;
    private readonly List<DRing> inRings;
    private readonly List<DRingBorderInfo>? inRingBorderInfos;

    public void AddInRing(DRing inRing, DRingBorderInfo? inRingBorderInfo)
    {
        inRings.Add(inRing);
        // A null info is still added, so the two lists stay aligned by index.
        if (BorderInfo != null) inRingBorderInfos.Add(inRingBorderInfo);
    }

    public DSinglePolygonWithBorderInfoComposer(DRing exRing, DRingBorderInfo borderInfo, int inRingCapacity = 0)
    {
        Ring = exRing;
        BorderInfo = borderInfo;
        inRings = new List<DRing>(inRingCapacity);
        if (BorderInfo != null) inRingBorderInfos = new List<DRingBorderInfo>(inRingCapacity);
    }

    public DSinglePolygon BuildExteringRing(out DSinglePolygonBorderInfo? exRingBorderInfo)
    {
        if (BorderInfo != null)
            exRingBorderInfo = new DSinglePolygonBorderInfo(BorderInfo,
                inRingBorderInfos.ToImmutableArray());
        else
            exRingBorderInfo = null;

        // The arrays are copied from the lists, so later AddInRing calls do not change a polygon
        // that was already built.
        return new DSinglePolygon(Ring, inRings.ToImmutableArray());
    }
}
