/*
 * Handles GeoJSON text by delegating to a JsonObjectGeometryConverter created with the same
 * priority. Reading parses the string into Json.NET tokens and passes them on, and writing
 * serializes the object converter's Json* result back to a string.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Newtonsoft.Json;
using System;

namespace QUARONEX.LibGo.Data.Json.Geometry {

    public class JsonStringGeometryConverter : IGeometryConverter<string> {

        public int Priority { get; }

        private readonly JsonObjectGeometryConverter jObjectConverter;

        public JsonStringGeometryConverter(int priority = 1000) {
            Priority = priority;
            jObjectConverter = new JsonObjectGeometryConverter(priority);
        }

        public bool IsPossibleSourceType(Type type) {
            return type == typeof(string);
        }

        public DGeometry? FromSource(string obj, ISpatRef spatRef) {
            // Null or empty text returns null before any parsing.
            if(string.IsNullOrEmpty(obj)) {
                return null;
            }
            var jObj = JsonConvert.DeserializeObject(obj);
            return jObjectConverter.FromSource(jObj, spatRef);
        }

        public DGeometry? FromSource(string obj, ISpatRef sourceSpatRef, ISpatRef? targetSpatRef, GeometryType? geometryType, ICoordTransform? transform) {
            if(string.IsNullOrEmpty(obj)) {
                return null;
            }
            var jObj = JsonConvert.DeserializeObject(obj);
            return jObjectConverter.FromSource(jObj, sourceSpatRef, targetSpatRef,geometryType, transform);
        }

        /// <summary>
        /// A null geometry gives null; otherwise the output is JSON with the "type" and
        /// "coordinates" members of the Json* classes.
        /// </summary>
        public string? ToSource(DGeometry geo, ISpatRef? spatRef) {
            if(geo is null) {
                return null;
            }
            var obj = jObjectConverter.ToSource(geo, spatRef);
            return JsonConvert.SerializeObject(obj);
        }
    }
}
