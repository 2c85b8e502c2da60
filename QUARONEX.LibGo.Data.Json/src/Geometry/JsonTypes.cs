/*
 * Plain GeoJSON shapes for serialization: the lowercase property names become the JSON member
 * names, and each get-only type property supplies the fixed GeoJSON name that Json.NET writes next
 * to the coordinates.
 */
namespace QUARONEX.LibGo.Data.Json.Geometry {
    public class JsonPoint {
        public string type => "Point";
        public double[]? coordinates { get; set; }
    }
    public class JsonMultiPoint {
        public string type => "MultiPoint";
        public double[][]? coordinates { get; set; }
    }
    public class JsonLineString {
        public string type => "LineString";
        public double[][]? coordinates { get; set; }
    }
    public class JsonMultiLineString {
        public string type => "MultiLineString";
        public double[][][]? coordinates { get; set; }
    }
    public class JsonPolygon {
        public string type => "Polygon";
        public double[][][]? coordinates { get; set; }
    }
    public class JsonMultiPolygon {
        public string type => "MultiPolygon";
        public double[][][][]? coordinates { get; set; }
    }
}
