// Stand-in for System.Device.Location.GeoPositionChangedEventArgs<T> (.NET Framework).
namespace System.Device.Location;

public class GeoPositionChangedEventArgs<T> : EventArgs
{
	public GeoPosition<T> Position { get; }

	public GeoPositionChangedEventArgs(GeoPosition<T> position)
	{
		Position = position;
	}
}
