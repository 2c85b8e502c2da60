// Stand-in for System.Device.Location.GeoPosition<T> (.NET Framework).
namespace System.Device.Location;

public class GeoPosition<T>
{
	public T Location { get; set; }

	public DateTimeOffset Timestamp { get; set; }

	/// <summary>
	/// Unlike the .NET Framework class, this stub has no parameterless constructor.
	/// </summary>
	public GeoPosition(DateTimeOffset timestamp, T location)
	{
		Timestamp = timestamp;
		Location = location;
	}
}
