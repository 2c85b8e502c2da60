// Stand-in for GeoJSON.Net's Position: latitude first, as GeoJSON.Net takes it; the altitude is optional.
namespace GeoJSON.Net.Geometry
{
    public class Position : IPosition
    {
        public Position(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double? Altitude { get; }
        public double Latitude { get; }
        public double Longitude { get; }
    }
}
