// Stand-in for System.Device.Location.GeoCoordinateWatcher (.NET Framework): there is no location device here, so it never reports a position.
namespace System.Device.Location;

public class GeoCoordinateWatcher : IDisposable
{
	public double MovementThreshold { get; set; }

	public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>? PositionChanged;

	/// <summary>
	/// Starts watching; without a location device nothing follows.
	/// </summary>
	public void Start(bool suppressPermissionPrompt)
	{
	}

	public void Stop()
	{
	}

	public void Dispose()
	{
		PositionChanged = null;
	}
}
