// Stand-in for System.Device.Location.GeoCoordinate (.NET Framework): a position with its accuracy; unknown values are NaN.
namespace System.Device.Location;

public class GeoCoordinate
{
	public double Latitude { get; set; } = double.NaN;
	public double Longitude { get; set; } = double.NaN;
	public double Altitude { get; set; } = double.NaN;
	public double Course { get; set; } = double.NaN;
	public double Speed { get; set; } = double.NaN;
	public double HorizontalAccuracy { get; set; } = double.NaN;
	public double VerticalAccuracy { get; set; } = double.NaN;

	public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
}
