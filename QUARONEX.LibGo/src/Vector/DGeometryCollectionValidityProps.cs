/*
 * Validates the collection by validating each child and caches the resulting valid collection in
 * cachedValidGeometryCollection. A cache holding this instance marks the collection as confirmed
 * valid. A cache holding another instance or null records the repaired result, which may be null
 * when nothing survived. SetIsValid seeds the cache without checking, and IsConfirmedValid reads
 * it without computing.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    /// <summary>
    /// Runs a full validation when no cache exists, without collecting problems.
    /// </summary>
    public override bool IsValid() => GetValidGeometryCollection(null, false) == this;

    public override bool IsConfirmedValid()
    {
        var cachedValid = this.cachedValidGeometryCollection;
        // A cache holding a different or null value means the collection is known to need repair.
        return cachedValid != null && cachedValid.Value == this;
    }

    public override DGeometry? GetWindingOrderChecked()
    {
        var cachedValid = this.cachedValidGeometryCollection;
        // A collection already confirmed valid is taken to need no winding check.
        if (cachedValid != null && cachedValid.Value == this) return this;

        ImmutableArrayFixedSizeBuilder<DGeometry>? builder = default;
        for (int i = 0; i < Geometries.Length; i++)
        {
            var fixedGeo = Geometries[i].GetWindingOrderChecked();
            // The builder is created lazily at the first changed child, copying earlier children.
            // With children A, B, C where only B changes, the result is A, B', C.
            if (fixedGeo != Geometries[i] && builder == null)
            {
                builder = new ImmutableArrayFixedSizeBuilder<DGeometry>(Geometries.Length);
                for (int j = 0; j < i; j++) builder[j] = Geometries[j];
            }
            // Assumes the child winding check never returns null, so the array stays full length.
            if (builder != null) builder[i] = fixedGeo!;
        }

        if (builder != null)
            return new DGeometryCollection(builder.MoveToImmutable(), this.SpatRef, this.IsZAware);

        return this;
    }

    public override DGeometry? GetValid(List<ProblemPosition>? problems, bool unmodifiedIsValid = false)
        => GetValidGeometryCollection(problems, unmodifiedIsValid);

    public override void SetIsValid()
    {
        this.cachedValidGeometryCollection = new Cached<DGeometryCollection>(this);
        // Marks children too, so later per-child checks reuse their caches.
        foreach (var geometry in this.Geometries) geometry.SetIsValid();
    }

    public DGeometryCollection? GetValidGeometryCollection(List<ProblemPosition>? problems, bool unmodifiedIsValid = false)
    {
        // Recomputes when there is no cache, or when problems are wanted and the cached result is
        // a repair, so the problems get reported again. A cache confirming validity skips the walk
        // even if problems are requested.
        if (this.cachedValidGeometryCollection == null || (problems != null && this.cachedValidGeometryCollection.Value != this))
        {
            bool geomsAllSame = true;
            List<DGeometry>? newGeometries = default;

            for (int i = 0; i < Geometries.Length; i++)
            {
                var geometry = Geometries[i];
                var fixedGeometry = geometry.GetValid(problems, unmodifiedIsValid);
                geomsAllSame &= fixedGeometry == geometry;
                // The list is created at the first differing child and backfilled with the
                // unchanged earlier ones.
                if (!geomsAllSame)
                {
                    if (newGeometries == null)
                    {
                        newGeometries = new List<DGeometry>(Geometries.Length);
                        for (int j = 0; j < i; j++)
                            newGeometries.Add(Geometries[j]);
                    }
                    // Children repaired to null are dropped.
                    if (fixedGeometry != null)
                        newGeometries.Add(fixedGeometry);
                }
            }

            if (geomsAllSame)
            {
                this.cachedValidGeometryCollection = new Cached<DGeometryCollection>(this);
            }
            else
            {
                // newGeometries is non-null here because at least one child differed.
                var fixedGeometry = DGeometryCollection.Create(newGeometries!.ToImmutableArray(), this.SpatRef, this.IsZAware);
                if (fixedGeometry != null)
                    fixedGeometry.cachedValidGeometryCollection = new Cached<DGeometryCollection>(fixedGeometry);
                // May cache a null result when every child was dropped.
                this.cachedValidGeometryCollection = new Cached<DGeometryCollection>(fixedGeometry);
            }
        }

        return this.cachedValidGeometryCollection.Value;
    }
}
