/*
 * Streams positions from the platform location service to a caller-supplied callback as text
 * lines, for testing a location source. StartTest stores the callback and starts a watcher whose
 * change event formats each fix; StopTest tears the watcher down and clears both fields, so
 * StartTest must run again before more messages arrive.
 */
using System;
using System.Device.Location;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.GPS;

public class LocationServiceGpsReaderTest : GpsReaderTest
{
	private Action<string> gotMessageAction;
	private GeoCoordinateWatcher geoCoordinateWatcher;

	// ReSharper disable UnusedMember.Global
	public override void StartTest(Action<string> gotMessageAction)
	{
		this.gotMessageAction = gotMessageAction;

		geoCoordinateWatcher = new GeoCoordinateWatcher
		{
			MovementThreshold = 0
		};
		geoCoordinateWatcher.PositionChanged += geoCoordinateWatcher_PositionChanged;
		geoCoordinateWatcher.Start(true);
	}

	private void geoCoordinateWatcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
	{
		string sentence = e.Position.Location.Longitude + " " + e.Position.Location.Latitude + "\r\n";
		gotMessageAction?.Invoke(sentence);
	}

	public override void StopTest()
	{
		try
		{
			geoCoordinateWatcher.Stop();
			geoCoordinateWatcher.PositionChanged -= geoCoordinateWatcher_PositionChanged;
			geoCoordinateWatcher.Dispose();
		}
		catch (Exception ex)
		{
			GlobalLog.LogError(ex);
		}

		geoCoordinateWatcher = null;
		gotMessageAction = null;
	}
}
