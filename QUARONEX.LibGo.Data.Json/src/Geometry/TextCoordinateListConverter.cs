/*
 * Reads geometries from space-separated coordinate text such as "x1 y1 x2 y2", given as a string
 * or as a Json.NET token holding one. Numbers are paired in order and swapped to longitude-first
 * when the source reference is geographic. The resulting points are shaped into the requested
 * geometry type and transformed. Writing back is not supported.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;

namespace QUARONEX.LibGo.Data.Json.Geometry {

    public class TextCoordinateListConverter : IGeometryConverter<object> {

        public int Priority { get; }

        public TextCoordinateListConverter(int priority = 1000) {
            Priority = priority;
        }

        public bool IsPossibleSourceType(Type type) {
            return type == typeof(string) || type.IsAssignableFrom(typeof(JToken));
        }

        public DGeometry? FromSource(object obj, ISpatRef spatRef) {
            return FromSource(obj, spatRef, spatRef, null, null);
        }

        public DGeometry? FromSource(object obj, ISpatRef sourceSpatRef, ISpatRef? targetSpatRef, GeometryType? geometryType, ICoordTransform? transform) {
            string? textCoords;
            // Nested arrays are unwrapped through their first element until a non-array token is
            // reached, and that token's string value is used.
            if(obj is JToken jtoken) {
                while (jtoken is JArray jArray) {
                    jtoken = jArray.First!;
                }
                textCoords = jtoken.Value<string>();
            } else {
                textCoords = obj as string;
            }
            if(string.IsNullOrWhiteSpace(textCoords)) {
                return null;
            }
            // Only the space character separates numbers, and repeated spaces are ignored. Numbers
            // are taken in pairs, so a trailing odd number is dropped: five numbers give two
            // points.
            string[] coords = textCoords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<DVector2> pointList = new(coords.Length / 2 + 1);
            // Geographic text lists latitude before longitude, so each pair is swapped: "50.1 8.6"
            // gives X 8.6, Y 50.1.
            if(sourceSpatRef is not null && sourceSpatRef.IsGeographic()) {
                for(int i = 1; i < coords.Length; i += 2) {
                    pointList.Add(new DVector2(double.Parse(coords[i], CultureInfo.InvariantCulture),double.Parse(coords[i-1], CultureInfo.InvariantCulture)));
                }
                // Make first point in geographic extent by adjusting rest of points to be adjacent
                var firstX = pointList[0].X;
                // A first longitude above 180 is shifted down by 360, so 190 becomes -170, and
                // every X, the first included, is then checked against this value and written back
                // into the list.
                if(firstX > 180) {
                    firstX -= 360;
                }
                for(int i = 0; i < pointList.Count; i++) {
                    DVector2 point1 = pointList[i];
                    GeometryHelpers.CheckGeographicX(ref point1.X, firstX);
                    pointList[i] = point1;
                }
            } else {
                for(int i = 1; i < coords.Length; i += 2) {
                    pointList.Add(new DVector2(double.Parse(coords[i-1], CultureInfo.InvariantCulture),double.Parse(coords[i], CultureInfo.InvariantCulture)));
                }
            }

            // Without a requested type, one point gives a DPoint and several give a DMultiPoint.
            if(geometryType is null) {
                if(pointList.Count == 1) {
                    return new DPoint(pointList[0], sourceSpatRef).CreateTransformedPoint(transform);
                }
                return new DMultiPoint(pointList.ToImmutableArray(), sourceSpatRef).CreateTransformedMultiPoint(transform);
            }
            switch(geometryType) {
            case GeometryType.MultiPolygon:
            case GeometryType.SinglePolygon:
                // Closes the ring. If the last point differs from the first under the default
                // precision, the first point is appended; if they match, the last is replaced by
                // the first. "0 0 1 0 1 1" thus becomes four points ending at (0, 0).
                if(!CoordinatePrecision.DefaultUnknownPrecision.PointsIdentical(pointList[0], pointList[pointList.Count - 1])) {
                    pointList.Add(pointList[0]);
                } else {
                    pointList[pointList.Count - 1] = pointList[0];
                }
                DSinglePolygon sPoly = new DSinglePolygon(pointList.ToImmutableArray(), sourceSpatRef).CreateTransformedSinglePolygon(transform);
                // A multipolygon request yields the one polygon wrapped as a multipolygon.
                return geometryType == GeometryType.SinglePolygon
                    ? sPoly
                    : new DMultiPolygon(sPoly);
            case GeometryType.Polyline:
                return new DPolyline(pointList.ToImmutableArray(), sourceSpatRef).CreateTransformed(transform);
            case GeometryType.Line:
                return new DLine(pointList.ToImmutableArray(), sourceSpatRef).CreateTransformed(transform);
            case GeometryType.MultiPoint:
                DMultiPoint mp = new DMultiPoint(pointList.ToImmutableArray(), sourceSpatRef);
                return mp.CreateTransformed(transform);
            case GeometryType.Point:
                // A point request with more than one coordinate pair throws rather than picking
                // one.
                if(pointList.Count == 1) {
                    return new DPoint(pointList[0], sourceSpatRef).CreateTransformed(transform);
                }
                throw new NotSupportedException();
            default:
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Writing coordinate text is not supported, so every call throws.
        /// </summary>
        public object? ToSource(DGeometry geo, ISpatRef? spatRef) {
            throw new NotSupportedException();
        }
    }
}
