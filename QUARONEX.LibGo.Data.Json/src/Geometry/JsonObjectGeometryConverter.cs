/*
 * Reads GeoJSON-shaped Json.NET tokens or JSON text into the library's vector geometries, and
 * writes geometries back as small GeoJSON objects. FromSource takes the geometry type from the
 * caller or from the object's "type" member and finds the coordinate array. It then measures that
 * array's nesting depth, and type and depth together pick one of the Get* builders, which nest
 * down to GetCoordinate. Geometries are built in the source spatial reference, then transformed
 * and moved to the target reference. ToSource maps each supported geometry to a Json* type whose
 * coordinate arrays come from the two static coordinate helpers.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;

namespace QUARONEX.LibGo.Data.Json.Geometry {

    public class JsonObjectGeometryConverter : IGeometryConverter<object> {

        /// <summary>
        /// Names match the GeoJSON "type" values exactly, because FromSource turns the string into
        /// this enum with a case-sensitive Enum.Parse, and a name not listed here throws there.
        /// </summary>
        private enum GeoJsonGeometryType {
            Point, LineString, Polygon, MultiPoint, MultiLineString, MultiPolygon, GeometryCollection
        }

        /// <summary>
        /// Counts nesting by following only the first element at each level: [1,2] gives 1,
        /// [[1,2],[3,4]] gives 2, and a polygon [[[0,0],[1,0],[1,1],[0,0]]] gives 3. An empty array
        /// gives 0, and an empty inner array stops the count, so [[]] gives 1.
        /// </summary>
        private static int GetArrayDepth(JArray jToken) {
            if(jToken is JArray jArray && jToken.Count > 0) {
                if(jArray[0] is JArray jArray2) {
                    return 1 + GetArrayDepth(jArray2);
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Each element is one polygon's ring list, handled by GetSinglePolygon; the builder is
        /// sized from the array so every slot is filled before MoveToImmutable.
        /// </summary>
        private static DMultiPolygon GetMultiPolygon(JArray jArray, ISpatRef targetSpatRef) {
            ImmutableArrayFixedSizeBuilder<DSinglePolygon> builder = new(jArray.Count);
            for(int i = 0; i < builder.Length; i++) {
                builder[i] = GetSinglePolygon(jArray[i] as JArray, targetSpatRef);
            }
            return DMultiPolygon.Create(builder.MoveToImmutable());
        }

        /// <summary>
        /// Ring 0 is the exterior ring and every later ring is an interior ring, which is the
        /// layout CoordinatesFromSinglePolygon writes; the array needs at least one ring.
        /// </summary>
        private static DSinglePolygon GetSinglePolygon(JArray jArray, ISpatRef targetSpatRef) {
            DRing exRing = GetRing(jArray[0] as JArray, targetSpatRef);
            ImmutableArrayFixedSizeBuilder<DRing> builder = new(jArray.Count - 1);
            for(int i = 0; i < builder.Length; i++) {
                builder[i] = GetRing(jArray[i + 1] as JArray, targetSpatRef);
            }
            return new DSinglePolygon(exRing, builder.MoveToImmutable());
        }

        private static DRing GetRing(JArray jArray, ISpatRef targetSpatRef) {
            return new DRing(GetCoordinates(jArray), targetSpatRef);
        }

        /// <summary>
        /// Each element is one line's coordinate list, so a MultiLineString's coordinates become
        /// one DLine per element.
        /// </summary>
        private static DPolyline GetPolyline(JArray jArray, ISpatRef targetSpatRef) {
            ImmutableArrayFixedSizeBuilder<DLine> builder = new(jArray.Count);
            for(int i = 0; i < builder.Length; i++) {
                builder[i] = GetLine(jArray[i] as JArray, targetSpatRef);
            }
            return DPolyline.Create(builder.MoveToImmutable());
        }

        private static DLine GetLine(JArray jArray, ISpatRef targetSpatRef) {
            return new DLine(GetCoordinates(jArray), targetSpatRef);
        }

        private static DMultiPoint GetMultiPoint(JArray jArray, ISpatRef targetSpatRef) {
            return new DMultiPoint(GetCoordinates(jArray), targetSpatRef);
        }

        private static DPoint GetPoint(JArray jArray, ISpatRef targetSpatRef) {
            return new DPoint(GetCoordinate(jArray), targetSpatRef);
        }

        /// <summary>
        /// Each element must itself be a coordinate array, and the result keeps the input order.
        /// </summary>
        private static ImmutableArray<DVector2> GetCoordinates(JArray jArray) {
            ImmutableArrayFixedSizeBuilder<DVector2> builder = new(jArray.Count);
            for(int i = 0; i < builder.Length; i++) {
                builder[i] = GetCoordinate(jArray[i] as JArray);
            }
            return builder.MoveToImmutable();
        }

        private static DVector2 GetCoordinate(JArray jArray) {
            return new DVector2(
                Convert.ToDouble(((JValue)jArray[0]).Value, CultureInfo.InvariantCulture), 
                Convert.ToDouble(((JValue)jArray[1]).Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Maps GeoJSON names to internal types. LineString becomes Line, and MultiLineString
        /// becomes Polyline.
        /// </summary>
        private static GeometryType GetGeometryType(GeoJsonGeometryType geoJsonGeometryType) {
            switch(geoJsonGeometryType) {
            case GeoJsonGeometryType.Point: return GeometryType.Point;
            case GeoJsonGeometryType.LineString: return GeometryType.Line;
            case GeoJsonGeometryType.Polygon: return GeometryType.SinglePolygon;
            case GeoJsonGeometryType.MultiPoint: return GeometryType.MultiPoint;
            case GeoJsonGeometryType.MultiLineString: return GeometryType.Polyline;
            case GeoJsonGeometryType.MultiPolygon: return GeometryType.MultiPolygon;
            case GeoJsonGeometryType.GeometryCollection: return GeometryType.GeometryCollection;
            default: return GeometryType.Unknown;
            }
        }

        public int Priority { get; }

        public JsonObjectGeometryConverter(int priority = 1000) {
            Priority = priority;
        }

        /// <summary>
        /// True only when type is JToken itself or a type JToken can be assigned to, such as
        /// object; a derived type like JObject gives false.
        /// </summary>
        public bool IsPossibleSourceType(Type type) {
            return type.IsAssignableFrom(typeof(JToken));
        }

        /// <summary>
        /// Passes the same reference as source and target, so the re-referencing step is skipped,
        /// and lets the "type" member choose the geometry.
        /// </summary>
        public DGeometry? FromSource(object obj, ISpatRef spatRef) {
            return FromSource(obj, spatRef, spatRef, null, null);
        }

        public DGeometry? FromSource(object? jsonObj, ISpatRef sourceSpatRef, ISpatRef? targetSpatRef, GeometryType? nullableGeometryType, ICoordTransform? transform) {
            if(jsonObj is null) {
                return null;
            }
            // JSON text for an object or array becomes a JObject or JArray; any other JSON value
            // matches neither branch below and ends in null.
            if(jsonObj is string geoString) {
                jsonObj = JsonConvert.DeserializeObject(geoString);
            }
            JArray? coords = null;
            var geometryType = GeometryType.Unknown;
            // An explicit geometry type wins; the "type" member is read only when the caller
            // passed none or passed Unknown.
            if(nullableGeometryType is not null) {
                geometryType = (GeometryType)nullableGeometryType;
            }
            if(jsonObj is JObject jsonObject) {
                if(geometryType == GeometryType.Unknown && jsonObject["type"] is JValue typeValue) {
                    geometryType = GetGeometryType((GeoJsonGeometryType)Enum.Parse(typeof(GeoJsonGeometryType), (string)typeValue.Value!));
                }
                if(geometryType == GeometryType.GeometryCollection) {
                    var geos = (JArray)jsonObject["geometries"]!;
                    ImmutableArrayFixedSizeBuilder<DGeometry> builder = new(geos.Count);
                    for(int i = 0; i < builder.Length; i++) {
                        // Members are built without a forced type, so each member is parsed by its
                        // own "type" member, and a member that cannot be read becomes a null entry.
                        builder[i] = FromSource(geos[i], sourceSpatRef, targetSpatRef, null, transform)!;
                    }
                    // Members carry targetSpatRef; the first member, which may be null, gives the Z
                    // awareness.
                    var members = builder.MoveToImmutable();
                    return DGeometryCollection.Create(members, targetSpatRef, members.FirstOrDefault()?.IsZAware ?? false);
                }
                // Coordinates come from the "coordinates" member or, failing that, from the first
                // array found depth-first among the object's property values, so wrappers with
                // differently named arrays still read.
                coords = jsonObject["coordinates"] as JArray;
                coords ??= GetFirstArray(jsonObject);
            } else if(jsonObj is JArray array) {
                // A bare array carries no type, so it yields a geometry only when the caller
                // supplied one.
                coords = array;
            }
            if(coords is not null) {
                DGeometry? geo = null;
                // Type and depth together select the builder; a depth the type does not accept
                // leaves geo null, so the method returns null. MultiPolygon, for example, accepts
                // depth 4 (polygons), 3 (one polygon) or 2 (one bare exterior ring).
                var arrayDepth = GetArrayDepth(coords);
                switch(geometryType) {
                case GeometryType.MultiPolygon:
                    switch(arrayDepth) {
                    case 4:
                        geo = GetMultiPolygon(coords, sourceSpatRef);
                        break;
                    case 3:
                        var newSinglePolygon = GetSinglePolygon(coords, sourceSpatRef);
                        if(newSinglePolygon is not null) {
                            geo = new DMultiPolygon(newSinglePolygon);
                        }
                        break;
                    case 2:
                        var ring = GetRing(coords, sourceSpatRef);
                        if(ring is not null) {
                            geo = new DMultiPolygon(new DSinglePolygon(ring));
                        }
                        break;
                    default:
                        break;
                    }
                    break;
                // A depth-2 array is taken as a lone exterior ring with no holes.
                case GeometryType.SinglePolygon:
                    switch(arrayDepth) {
                    case 2:
                        var ring = GetRing(coords, sourceSpatRef);
                        if(ring is not null) {
                            geo = new DSinglePolygon(ring);
                        }
                        break;
                    case 3:
                        geo = GetSinglePolygon(coords, sourceSpatRef);
                        break;
                    default:
                        break;
                    }
                    break;
                // Depth 2 is one LineString's coordinates wrapped as a one-line polyline; depth 3
                // is a MultiLineString.
                case GeometryType.Polyline:
                    switch(arrayDepth) {
                    case 2:
                        var line = GetLine(coords, sourceSpatRef);
                        if(line is not null) {
                            geo = new DPolyline(line);
                        }
                        break;
                    case 3:
                        geo = GetPolyline(coords, sourceSpatRef);
                        break;
                    default:
                        break;
                    }
                    break;
                case GeometryType.Line:
                    switch(arrayDepth) {
                    case 2:
                        geo = GetLine(coords, sourceSpatRef);
                        break;
                    default:
                        break;
                    }
                    break;
                // Depth 1 is a single [x, y] pair turned into a one-point multipoint.
                case GeometryType.MultiPoint:
                    switch(arrayDepth) {
                    case 1:
                        geo = DMultiPoint.Create(ImmutableArray.Create(GetCoordinate(coords)), sourceSpatRef);
                        break;
                    case 2:
                        geo = GetMultiPoint(coords, sourceSpatRef);
                        break;
                    default:
                        break;
                    }
                    break;
                case GeometryType.Point:
                    switch(arrayDepth) {
                    case 1:
                        geo = GetPoint(coords, sourceSpatRef);
                        break;
                    default:
                        break;
                    }
                    break;
                // Unknown builds nothing, and so does GeometryCollection when it is requested for
                // a bare array.
                default:
                    break;
                }
                // The transform runs before re-referencing, so it sees coordinates in the source
                // reference.
                if(geo is not null && transform is not null) {
                    geo = geo.CreateTransformed(transform);
                }
                // References are compared by identity, not equality; whenever the instances differ
                // the geometry is adjusted to targetSpatRef and keeps its Z awareness.
                if(geo is not null && !ReferenceEquals(targetSpatRef, geo.SpatRef)) {
                    geo = geo.CreateAdjusted(targetSpatRef, geo.IsZAware);
                }
                return geo;
            }
            return null;
        }

        /// <summary>
        /// Searches depth-first in property order. An array token is returned as it is, without
        /// looking inside it. An object yields the first array found in its nested values, and any
        /// other token gives null.
        /// </summary>
        private static JArray? GetFirstArray(JToken jToken) {
            if(jToken is JArray array) {
                return array;
            }
            if(jToken is JObject jObject) {
                foreach(JToken jtoken in jObject.PropertyValues()) {
                    JArray? jArray = GetFirstArray(jtoken);
                    if(jArray is not null) {
                        return jArray;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each supported geometry becomes a Json* object whose type name and coordinate nesting
        /// follow GeoJSON, and an envelope is written as a polygon built from its extent. Any other
        /// geometry type throws NotSupportedException.
        /// </summary>
        public object ToSource(DGeometry geo, ISpatRef? spatRef) {
            // A point writes [x, y, z] when Z-aware and [x, y] otherwise.
            if(geo is DPoint point) {
                return new JsonPoint() {
                    coordinates = point.IsZAware ? new double[] { point.X, point.Y, point.Z } : new double[] { point.X, point.Y }
                };
            }
            if(geo is DMultiPoint multiPoint) {
                return new JsonMultiPoint() {
                    coordinates = CoodinatesFromPointCollection(multiPoint)
                };
            }
            if(geo is DLine line) {
                return new JsonLineString() {
                    coordinates = CoodinatesFromPointCollection(line)
                };
            }
            if(geo is DPolyline polyline) {
                return new JsonMultiLineString() {
                    coordinates = polyline.Lines.Select(CoodinatesFromPointCollection).ToArray()
                };
            }
            if(geo is DSinglePolygon singlePolygon) {
                return new JsonPolygon() {
                    coordinates = CoordinatesFromSinglePolygon(singlePolygon)
                };
            }
            if(geo is DMultiPolygon multiPolygon) {
                return new JsonMultiPolygon() {
                    coordinates = multiPolygon.Polygons.Select(CoordinatesFromSinglePolygon).ToArray()
                };
            }
            if(geo is DEnvelope env) {
                return new JsonPolygon() {
                    coordinates = CoordinatesFromSinglePolygon(new DSinglePolygon(env.Extent, env.SpatRef))
                };
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the exterior ring at index 0 followed by each interior ring, the same layout
        /// GetSinglePolygon reads.
        /// </summary>
        public static double[][][] CoordinatesFromSinglePolygon(DSinglePolygon singlePolygon) {
            double[][][] coords = new double[1 + singlePolygon.InRings.Length][][];
            coords[0] = CoodinatesFromPointCollection(singlePolygon.ExRing);
            for(int i = 0; i < singlePolygon.InRings.Length; i++) {
                coords[i + 1] = CoodinatesFromPointCollection(singlePolygon.InRings[i]);
            }
            return coords;
        }

        /// <summary>
        /// Z-aware collections read AllPoints3D to emit [x, y, z] triples; otherwise Points gives
        /// [x, y] pairs.
        /// </summary>
        public static double[][] CoodinatesFromPointCollection(DPointCollection pointCollection) {
            if(pointCollection.IsZAware) {
                return pointCollection.AllPoints3D.Select(p => new[] { p.X, p.Y, p.Z }).ToArray();
            }
            return pointCollection.Points.Select(p => new[] { p.X, p.Y }).ToArray();
        }
    }

}
