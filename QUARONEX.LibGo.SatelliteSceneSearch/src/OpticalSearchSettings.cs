/*
 * Optical scene filters on top of the timed settings. Each setter clamps its value into a fixed
 * range rather than rejecting it. The date and month setters write the base-class fields that
 * PerYear splits on.
 */
using CommandLine;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class OpticalSearchSettings : TimedSearchSettings
{
	/// <summary>
	/// Default maximum cloud cover, in percent.
	/// </summary>
	private int maxCloudCover = 30;
	private double maxSatelliteAzimuth = 360;
	private double maxSatelliteElevation = 90;
	private double maxIncidenceAngle = 90;
	private double maxSunAzimuth = 360;
	private double maxSunElevation = 90;

	public override SearchResultColumnType SearchResultColumnType => SearchResultColumnType.Optical;

	[PropGrid]
	[DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
	[Option("StartDate", Required = true)]
	public DateTime StartDate
	{
		get => startDate;
		// The value passes through ConvertKind with Utc before it is stored in the shared
		// startDate field, which StartDateTime and PerYear read.
		set => startDate = value.ConvertKind(DateTimeKind.Utc);
	}

	[PropGrid]
	[DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
	[Option("EndDate", Required = true)]
	public DateTime EndDate
	{
		get => endDate;
		set => endDate = value.ConvertKind(DateTimeKind.Utc);
	}

	[PropGrid]
	[Option]
	public int StartMonth
	{
		get => startMonth;
		// Clamped to 1..12, so 0 becomes 1 and 13 becomes 12. A StartMonth greater than EndMonth
		// is allowed; PerYear reads it as a window across the turn of the year.
		set => startMonth = Math.Max(Math.Min(value, 12), 1);
	}

	[PropGrid]
	[Option]
	public int EndMonth
	{
		get => endMonth;
		set => endMonth = Math.Max(Math.Min(value, 12), 1);
	}

	[PropGrid]
	[Option]
	public int MaxCloudCover
	{
		get => maxCloudCover;
		set => maxCloudCover = Math.Max(Math.Min(value, 100), 0);
	}

	/// <summary>
	/// Cloud cover as a fraction: the default 30 gives 0.3.
	/// </summary>
	public double MaxCloudCoverPerOne => maxCloudCover / 100d;

	[PropGrid]
	[Option]
	public double MinSatelliteAzimuth
	{
		get;
		// Each minimum and maximum is clamped on its own; nothing keeps a minimum below its
		// maximum.
		set => field = Math.Max(Math.Min(value, 360), 0);
	}

	[PropGrid]
	[Option]
	public double MaxSatelliteAzimuth
	{
		get => maxSatelliteAzimuth;
		set => maxSatelliteAzimuth = Math.Max(Math.Min(value, 360), 0);
	}

	[PropGrid]
	[Option]
	public double MinSatelliteElevation
	{
		get;
		set => field = Math.Max(Math.Min(value, 90), 0);
	}

	[PropGrid]
	[Option]
	public double MaxSatelliteElevation
	{
		get => maxSatelliteElevation;
		set => maxSatelliteElevation = Math.Max(Math.Min(value, 90), 0);
	}

	/// <summary>
	/// Unlike its neighbours, this property carries no PropGrid or Option attribute.
	/// </summary>
	public double MinIncidenceAngle
	{
		get;
		set => field = Math.Max(Math.Min(value, 90), 0);
	}

	public double MaxIncidenceAngle
	{
		get => maxIncidenceAngle;
		set => maxIncidenceAngle = Math.Max(Math.Min(value, 90), 0);
	}

	[PropGrid]
	[Option]
	public double MinSunAzimuth
	{
		get;
		set => field = Math.Max(Math.Min(value, 360), 0);
	}

	[PropGrid]
	[Option]
	public double MaxSunAzimuth
	{
		get => maxSunAzimuth;
		set => maxSunAzimuth = Math.Max(Math.Min(value, 360), 0);
	}

	[PropGrid]
	[Option]
	public double MinSunElevation
	{
		get;
		// Sun elevation accepts -90..90, unlike satellite elevation, which accepts 0..90.
		set => field = Math.Max(Math.Min(value, 90), -90);
	}

	[PropGrid]
	[Option]
	public double MaxSunElevation
	{
		get => maxSunElevation;
		set => maxSunElevation = Math.Max(Math.Min(value, 90), -90);
	}

	[PropGrid]
	[Option]
	public bool OnlyWithStereoMate { get; set; }
}
