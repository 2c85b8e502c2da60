/*
 * Converts geometries between GeoJSON.Net geometry objects and the library's DGeometry types, in
 * both directions. Reading dispatches on the GeoJSON object type, copies longitude into X and
 * latitude into Y, and builds immutable point and height arrays. Optional altitudes become Z
 * values, and the first position decides whether the whole part is Z-aware. FromSource then
 * optionally coerces the geometry type, applies a coordinate transform and adjusts to the target
 * spatial reference, in that order. Writing turns X and Y back into longitude and latitude, and
 * carries heights only for Z-aware geometries.
 */
using System;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using System.Collections.Immutable;
using Line = GeoJSON.Net.Geometry.LineString;
using MultiLine = GeoJSON.Net.Geometry.MultiLineString;

namespace QUARONEX.LibGo.Data.Json.Geometry
{
  public class GeoJsonGeometryConverter : IGeometryConverter<IGeometryObject>
  {
    public int Priority
    {
      get
      {
        return 100;
      }
    }

    public DGeometry FromSource(IGeometryObject obj, ISpatRef spatRef)
    {
      // Source and target spatial reference are the same, with no type coercion and no transform,
      // so the result keeps sourceSpatRef unless conversion yields null.
      return FromSource(obj, spatRef, spatRef, null, null);
    }

    public DGeometry FromSource(IGeometryObject obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, GeometryType? geometryType, ICoordTransform? transform)
    {
      // Each later step is guarded by a null check, because conversion returns null for a null
      // object and for empty coordinate lists, and that null is passed through.
      DGeometry? geo = GeoJsonGeometryConverter.ConvertFromSource(obj, sourceSpatRef);
      if (geo is not null && geometryType.HasValue)
      {
        // Coercion runs before the transform, so the transform sees the requested geometry type.
        geo = DGeometry.ToGeometryType(geometryType.Value, geo, true, true);
      }
      if (geo is not null && transform is not null)
      {
        geo = geo.CreateTransformed(transform);
      }
      // Adjustment runs only when the target differs from the geometry's current reference under
      // !=, and it keeps the geometry's existing Z-awareness.
      if (geo is not null && targetSpatRef != geo.SpatRef)
      {
        geo = geo.CreateAdjusted(targetSpatRef, geo.IsZAware);
      }
      return geo;
    }

    public bool IsPossibleSourceType(Type type)
    {
      // This is true when a value of type IGeometryObject can be stored in a variable of type, for
      // example IGeometryObject itself or object.
      return type.IsAssignableFrom(typeof(IGeometryObject));
    }

    public IGeometryObject ToSource(DGeometry geo, ISpatRef spatRef)
    {
      // The spatial reference argument is not used; coordinates are written exactly as stored in
      // geo.
      return ToSource(geo);
    }



    public static DGeometry? ConvertFromSource(IGeometryObject? obj, ISpatRef sourceSpatRef)
    {
      if (obj is null)
      {
        return null;
      }
      switch (obj.Type)
      {
        case GeoJSONObjectType.Point:
          {
            Point geo = (Point)obj;
            IPosition pos = geo.Coordinates;
            // A missing altitude gives Z = 0 and a point that is not Z-aware; for example,
            // position (lon 8, lat 47) becomes X = 8, Y = 47, Z = 0.
            return new DPoint(pos.Longitude, pos.Latitude, pos.Altitude.GetValueOrDefault(), sourceSpatRef, pos.Altitude.HasValue);
          }
        case GeoJSONObjectType.MultiPoint:
          {
            MultiPoint geo = (MultiPoint)obj;
            var points = geo.Coordinates;
            if (points.Count == 0)
            {
              return null;
            }
            ImmutableArrayFixedSizeBuilder<DVector2> xys = new ImmutableArrayFixedSizeBuilder<DVector2>(points.Count);
            ImmutableArrayFixedSizeBuilder<double>? zs = null;
            // Only the first point decides Z-awareness: later points without altitude get height
            // 0, and altitudes on later points are dropped when the first point has none.
            bool isZAware = points[0].Coordinates.Altitude.HasValue;
            if (isZAware)
            {
              zs = new ImmutableArrayFixedSizeBuilder<double>(xys.Length);
            }
            for (int ptIx = 0; ptIx < xys.Length; ptIx++)
            {
              IPosition pos = points[ptIx].Coordinates;
              xys[ptIx] = new DVector2(pos.Longitude, pos.Latitude);
              if (isZAware)
              {
                zs![ptIx] = pos.Altitude.GetValueOrDefault();
              }
            }
            // When the geometry is not Z-aware, the heights argument is a default ImmutableArray
            // rather than an empty array.
            return new DMultiPoint(xys.MoveToImmutable(), zs is not null ? zs.MoveToImmutable() : default, sourceSpatRef);
          }
        case GeoJSONObjectType.LineString:
          {
            return ConvertLineFromSource((Line)obj, sourceSpatRef);
          }
        case GeoJSONObjectType.MultiLineString:
          {
            MultiLine geo = (MultiLine)obj;
            var lines = geo.Coordinates;
            if (lines.Count == 0)
            {
              return null;
            }
            ImmutableArrayFixedSizeBuilder<DLine> geoLines = new ImmutableArrayFixedSizeBuilder<DLine>(lines.Count);
            for (int lineIx = 0; lineIx < geoLines.Length; lineIx++)
            {
              // Each line goes through ConvertLineFromSource, so each part decides its own
              // Z-awareness from its first position.
              geoLines[lineIx] = GeoJsonGeometryConverter.ConvertLineFromSource(lines[lineIx], sourceSpatRef);
            }
            return new DPolyline(geoLines.MoveToImmutable(), sourceSpatRef);
          }
        case GeoJSONObjectType.Polygon:
          {
            return GeoJsonGeometryConverter.ConvertPolygonFromSource((Polygon)obj, sourceSpatRef);
          }
        case GeoJSONObjectType.MultiPolygon:
          {
            MultiPolygon geo = (MultiPolygon)obj;
            var polygons = geo.Coordinates;
            if (polygons.Count == 0)
            {
              return null;
            }
            ImmutableArrayFixedSizeBuilder<DSinglePolygon> geoPolygons = new ImmutableArrayFixedSizeBuilder<DSinglePolygon>(polygons.Count);
            for (int polygonIx = 0; polygonIx < geoPolygons.Length; polygonIx++)
            {
              // Each GeoJSON polygon's ring list becomes one DSinglePolygon, with the first ring
              // as the exterior.
              DSinglePolygon geoPolygon = GeoJsonGeometryConverter.ConvertPolygonFromSource(polygons[polygonIx], sourceSpatRef);
              geoPolygons[polygonIx] = geoPolygon;
            }
            return new DMultiPolygon(geoPolygons.MoveToImmutable(), sourceSpatRef);
          }
        case GeoJSONObjectType.GeometryCollection:
          {
            GeometryCollection geo = (GeometryCollection)obj;
            var geos = geo.Geometries;
            if (geos.Count == 0)
            {
              return null;
            }
            ImmutableArrayFixedSizeBuilder<DGeometry> geoObjs = new ImmutableArrayFixedSizeBuilder<DGeometry>(geos.Count);
            for (int geoIx = 0; geoIx < geoObjs.Length; geoIx++)
            {
              // Members are converted recursively with the same source reference, so nested
              // collections become nested DGeometryCollection objects.
              geoObjs[geoIx] = GeoJsonGeometryConverter.ConvertFromSource(geos[geoIx], sourceSpatRef)!;
            }
            // Z-awareness of the collection is taken from its first member only.
            bool zAware = geoObjs[0]?.IsZAware ?? false;
            return new DGeometryCollection(geoObjs.MoveToImmutable(), sourceSpatRef, zAware);
          }
        default:
          // Any other object type, such as Feature or FeatureCollection, reaches this branch and
          // throws.
          throw new Exception($"{nameof(GeoJsonGeometryConverter)}: unexpected source type '{obj.GetType()}'");
      }
    }

    /// <summary>
    /// Returns null for a line without positions; otherwise X and Y come from longitude and
    /// latitude, with heights only if the first position has an altitude.
    /// </summary>
    public static DLine? ConvertLineFromSource(Line lineString, ISpatRef sourceSpatRef)
    {
      var pts = lineString.Coordinates;
      if (pts.Count == 0)
      {
        return null;
      }
      ImmutableArrayFixedSizeBuilder<DVector2> xys = new ImmutableArrayFixedSizeBuilder<DVector2>(pts.Count);
      ImmutableArrayFixedSizeBuilder<double>? zs = null;
      bool zAware = pts[0].Altitude.HasValue;
      if (zAware)
      {
        zs = new ImmutableArrayFixedSizeBuilder<double>(xys.Length);
      }
      for (int ptIx = 0; ptIx < xys.Length; ptIx++)
      {
        var pos = pts[ptIx];
        xys[ptIx] = new DVector2(pos.Longitude, pos.Latitude);
        if (zAware)
        {
          zs![ptIx] = pos.Altitude.GetValueOrDefault();
        }
      }
      return new DLine(xys.MoveToImmutable(), zs is not null ? zs.MoveToImmutable() : default, sourceSpatRef);
    }

    /// <summary>
    /// Same conversion as ConvertLineFromSource but produces a DRing, and positions are taken as
    /// given, with no closing point added or removed.
    /// </summary>
    public static DRing? ConvertRingFromSource(Line lineString, ISpatRef sourceSpatRef)
    {
      var pts = lineString.Coordinates;
      if (pts.Count == 0)
      {
        return null;
      }
      ImmutableArrayFixedSizeBuilder<DVector2> xys = new ImmutableArrayFixedSizeBuilder<DVector2>(pts.Count);
      ImmutableArrayFixedSizeBuilder<double>? zs = null;
      bool zAware = pts[0].Altitude.HasValue;
      if (zAware)
      {
        zs = new ImmutableArrayFixedSizeBuilder<double>(xys.Length);
      }
      for (int ptIx = 0; ptIx < xys.Length; ptIx++)
      {
        var pos = pts[ptIx];
        xys[ptIx] = new DVector2(pos.Longitude, pos.Latitude);
        if (zAware)
        {
          zs![ptIx] = pos.Altitude.GetValueOrDefault();
        }
      }
      return new DRing(xys.MoveToImmutable(), zs is not null ? zs.MoveToImmutable() : default, sourceSpatRef);
    }

    public static DSinglePolygon? ConvertPolygonFromSource(Polygon polygon, ISpatRef sourceSpatRef)
    {
      // GeoJSON stores a polygon as a list of rings: the first is the exterior, the rest are
      // holes.
      var lines = polygon.Coordinates;
      if (lines.Count == 0)
      {
        return null;
      }
      DRing exRing = GeoJsonGeometryConverter.ConvertRingFromSource(lines[0], sourceSpatRef)!;
      ImmutableArrayFixedSizeBuilder<DRing>? inRings = null;
      if (lines.Count > 1)
      {
        // For example, three rings give exterior lines[0] and a hole array of size 2 filled from
        // lines[1] and lines[2].
        inRings = new ImmutableArrayFixedSizeBuilder<DRing>(lines.Count - 1);
        for (int ringIx = 0; ringIx < inRings.Length; ringIx++)
        {
          DRing inRing = GeoJsonGeometryConverter.ConvertRingFromSource(lines[ringIx + 1], sourceSpatRef)!;
          inRings[ringIx] = inRing;
        }
      }
      // The polygon gets no spatial reference here; it comes only from the rings, each built with
      // sourceSpatRef.
      return new DSinglePolygon(exRing, inRings is not null ? inRings.MoveToImmutable() : default);
    }

    public static IGeometryObject ToSource(DGeometry geo)
    {
      switch (geo)
      {
        case DPoint point:
          // The Position constructor takes latitude first, so Y goes in as latitude and X as
          // longitude, mirroring the read path.
          return new Point(new Position(point.Y, point.X, point.IsZAware ? point.Z : null));
        case DMultiPoint multiPoint:
          {
            Point[] pts = new Point[multiPoint.Points.Length];
            bool zAware = multiPoint.IsZAware;
            for (int ptIx = 0; ptIx < pts.Length; ptIx++)
            {
              DVector2 pt = multiPoint.Points[ptIx];
              // Heights are read by the same index as points from PointHeights, and altitude is
              // left null when the multipoint is not Z-aware.
              pts[ptIx] = new Point(new Position(pt.Y, pt.X, zAware ? multiPoint.PointHeights[ptIx] : null));
            }
            return new MultiPoint(pts);
          }
        case DLine line:
          return GeoJsonGeometryConverter.ToSourceLineString(line);
        case DPolyline pl:
          {
            Line[] pts = new Line[pl.Lines.Length];
            for (int ptIx = 0; ptIx < pts.Length; ptIx++)
            {
              pts[ptIx] = GeoJsonGeometryConverter.ToSourceLineString(pl.Lines[ptIx]);
            }
            return new MultiLine(pts);
          }
        case DSinglePolygon polygon:
          return GeoJsonGeometryConverter.ToSourcePolygon(polygon);
        case DMultiPolygon mp:
          {
            Polygon[] polygons = new Polygon[mp.Polygons.Length];
            for (int polyIx = 0; polyIx < polygons.Length; polyIx++)
            {
              polygons[polyIx] = GeoJsonGeometryConverter.ToSourcePolygon(mp.Polygons[polyIx]);
            }
            return new MultiPolygon(polygons);
          }
        default:
          // DGeometryCollection and any other DGeometry type not matched above end here.
          throw new Exception($"{nameof(GeoJsonGeometryConverter)}: cannot convert '{geo.GeoType}' to GeoJSON.");
      }
    }

    /// <summary>
    /// This takes any DPath, so it serves both lines and polygon rings.
    /// </summary>
    public static Line ToSourceLineString(DPath path)
    {
      Position[] pts = new Position[path.Points.Length];
      bool zAware = path.IsZAware;
      for (int ptIx = 0; ptIx < pts.Length; ptIx++)
      {
        DVector2 pt = path.Points[ptIx];
        pts[ptIx] = new Position(pt.Y, pt.X, zAware ? path.PointHeights[ptIx] : null);
      }
      return new Line(pts);
    }

    public static Polygon ToSourcePolygon(DSinglePolygon polygon)
    {
      // The array is sized to hold the exterior ring at index 0, followed by each interior ring in
      // order.
      Line[] lines = new Line[1 + polygon.InRings.Length];
      lines[0] = GeoJsonGeometryConverter.ToSourceLineString(polygon.ExRing);
      for (int ringIx = 0; ringIx < polygon.InRings.Length; ringIx++)
      {
        lines[1 + ringIx] = GeoJsonGeometryConverter.ToSourceLineString(polygon.InRings[ringIx]);
      }
      return new Polygon(lines);
    }
  }
}
