/*
 * Converts a collection into a single target geometry type. Every conversion first delegates to
 * the only child when there is exactly one. The point, line, ring, single-polygon and multipatch
 * conversions fail for larger collections. Multipoint, polyline and multipolygon conversions merge
 * their children, recursing into nested ones with the same flags. Failure either throws or returns
 * null, depending on throwException.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector.GeometryConverters;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    /// <summary>
    /// Only a one-child collection can yield a single point; otherwise it throws or returns null.
    /// </summary>
    public override DPoint? ToPoint(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToPoint(multiSingleOnly, throwException);
        if (throwException) throw new Exception("Cannot convert GeometryCollection to Point.");
        return null;
    }

    public override DMultiPoint? ToMultiPoint(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToMultiPoint(multiSingleOnly, throwException);
        // With multiSingleOnly, each direct child must be a point, multipoint or nested
        // collection; a nested collection is checked again when the recursive call below applies
        // the same rule to its own children.
        if (multiSingleOnly && !Geometries.All(g => g.GeoType == GeometryType.GeometryCollection || g.GeoType == GeometryType.Point || g.GeoType == GeometryType.MultiPoint))
        {
            if (throwException) throw new Exception("Cannot convert GeometryCollection to MultiPoint (Only MultiSingle Conversion was allowed).");
            return null;
        }
        var points = new IntelligentArrayList<DVector2>();
        // Heights are tracked only for a Z-aware collection. Non-Z children add 0.0 per point so
        // heights stay index-aligned with points, e.g. a Z point at height 5 followed by a non-Z
        // multipoint of 3 points gives heights 5, 0, 0, 0.
        var heights = this.IsZAware ? new IntelligentArrayList<double>() : null;
        foreach (var geometry in Geometries)
        {
            if (geometry is DPoint p)
            {
                points.Add(p.Vec2);
                if (heights != null)
                {
                    if (p.IsZAware) heights.Add(p.Z);
                    else heights.Add(0.0);
                }
            }
            else
            {
                // The recursive call may itself throw; when it returns null, that child is
                // skipped.
                var part = geometry.ToMultiPoint(multiSingleOnly, throwException);
                if (part != null)
                {
                    points.AddRange(part.Points);
                    if (heights != null)
                    {
                        if (part.IsZAware) heights.AddRange(part.PointHeights);
                        else for (int i = 0; i < part.Points.Length; i++)
                                heights.Add(0.0);
                    }
                }
            }
        }
        // Returns null instead of an empty multipoint when no child contributed points.
        if (points.Count == 0) return null;
        // A non-Z collection passes a default height array.
        return new DMultiPoint(points.MoveOrCopyToImmutable(), heights?.MoveOrCopyToImmutable() ?? default, this.SpatRef);
    }

    public override DLine? ToLine(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToLine(multiSingleOnly, throwException);
        if (throwException) throw new Exception("Cannot convert GeometryCollection to Line.");
        return null;
    }

    public override DPolyline? ToPolyline(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToPolyline(multiSingleOnly, throwException);
        // Same allowed-type rule as for multipoints, with Path and Polyline as the accepted kinds.
        if (multiSingleOnly && !Geometries.All(g => g.GeoType == GeometryType.GeometryCollection || g.GeoType == GeometryType.Path || g.GeoType == GeometryType.Polyline))
        {
            if (throwException) throw new Exception("Cannot convert GeometryCollection to Polyline (Only MultiSingle Conversion was allowed).");
            return null;
        }
        var lines = new List<DLine>();
        foreach (var geometry in Geometries)
        {
            // DLine children go in as they are; any other child is converted recursively and its
            // lines are appended.
            if (geometry is DLine line) lines.Add(line);
            else
            {
                var polyline = geometry.ToPolyline(multiSingleOnly, throwException);
                if (polyline != null) lines.AddRange(polyline.Lines);
            }
        }
        // Null when nothing produced lines, matching the multipoint case.
        if (lines.Count == 0) return null;
        return new DPolyline(lines.ToImmutableArray(), this.SpatRef);
    }

    public override DRing? ToRing(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToRing(multiSingleOnly, throwException);
        if (throwException) throw new Exception("Cannot convert GeometryCollection to Ring.");
        return null;
    }

    public override DSinglePolygon? ToSinglePolygon(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToSinglePolygon(multiSingleOnly, throwException);
        if (throwException) throw new Exception("Cannot convert GeometryCollection to SinglePolygon.");
        return null;
    }

    public override DMultiPolygon? ToMultiPolygon(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToMultiPolygon(multiSingleOnly, throwException);
        // SinglePolygon and Polygon children, or nested collections, are the only kinds allowed
        // under multiSingleOnly.
        if (multiSingleOnly && !Geometries.All(g => g.GeoType == GeometryType.GeometryCollection || g.GeoType == GeometryType.SinglePolygon || g.GeoType == GeometryType.Polygon))
        {
            if (throwException) throw new Exception("Cannot convert GeometryCollection to MultiPolygon (Only MultiSingle Conversion was allowed).");
            return null;
        }
        var poly = new List<DSinglePolygon>();
        foreach (var geometry in Geometries)
        {
            if (geometry is DSinglePolygon singlePolygon) poly.Add(singlePolygon);
            else
            {
                var multiPolygon = geometry.ToMultiPolygon(multiSingleOnly, throwException);
                if (multiPolygon != null) poly.AddRange(multiPolygon.Polygons);
            }
        }
        // Null when no child yielded polygons.
        if (poly.Count == 0) return null;
        return new DMultiPolygon(poly.ToImmutableArray(), this.SpatRef);
    }

    public override DEnvelope? ToEnvelope(bool multiSingleOnly, bool throwException)
    {
        // Under multiSingleOnly only a one-child collection converts. Otherwise the bounding
        // envelope of all children is returned whatever their types.
        if (multiSingleOnly)
        {
            if (Geometries.Length == 1) return Geometries[0].ToEnvelope(multiSingleOnly, throwException);
            if (throwException) throw new Exception("Cannot convert GeometryCollection with other geometry types in it to Envelope (Only MultiSingle Conversion was allowed).");
            return null;
        }
        return GetEnvelope();
    }

    public override DMultiPatch? ToMultiPatch(bool multiSingleOnly, bool throwException)
    {
        if (Geometries.Length == 1) return Geometries[0].ToMultiPatch(multiSingleOnly, throwException);
        if (throwException) throw new Exception("Cannot convert GeometryCollection to MultiPatch.");
        return null;
    }

    /// <summary>
    /// Already a collection, so the same instance comes back for any flags.
    /// </summary>
    public override DGeometryCollection? ToGeometryCollection(bool multiSingleOnly, bool throwException)
        => this;
}
