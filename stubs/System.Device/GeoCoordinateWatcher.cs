// Stand-in for System.Device.Location.GeoCoordinateWatcher (.NET Framework): there is no location device here, so it
// reports the positions of the file that the environment variable CV_LOCATION_FILE names (one "latitude longitude
// [altitude]" a line, invariant culture), one a second in turn, on the thread that started it (as the real one raises
// its events); without the variable it never reports a position.
using System.Collections.Concurrent;
using System.Globalization;

namespace System.Device.Location;

public class GeoCoordinateWatcher : IDisposable
{
	private readonly SynchronizationContext? context = SynchronizationContext.Current;
	private Threading.Timer? timer;

	public double MovementThreshold { get; set; }

	public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>? PositionChanged;

	/// <summary>
	/// Starts watching: the positions of the CV_LOCATION_FILE file follow, the first at once.
	/// </summary>
	public void Start(bool suppressPermissionPrompt)
	{
		string? file = Environment.GetEnvironmentVariable("CV_LOCATION_FILE");
		if (string.IsNullOrEmpty(file) || timer != null)
			return;
		var positions = new ConcurrentQueue<GeoCoordinate>(File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l =>
		{
			double[] v = l.Split([' ', '\t', ',', ';'], StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			return new GeoCoordinate { Latitude = v[0], Longitude = v[1], Altitude = v.Length > 2 ? v[2] : double.NaN };
		}));
		timer = new Threading.Timer(_ =>
		{
			if (!positions.TryDequeue(out var location))
				return;
			var args = new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, location));
			if (context != null)
				context.Post(_ => PositionChanged?.Invoke(this, args), null);
			else
				PositionChanged?.Invoke(this, args);
		}, null, 0, 1000);
	}

	public void Stop()
	{
		timer?.Dispose();
		timer = null;
	}

	public void Dispose()
	{
		Stop();
		PositionChanged = null;
	}
}
