using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// Where GPS positions come from (a COM port with NMEA sentences or the Windows location
/// service), how often they are read and when a signal counts as lost or invalid. Times are in
/// seconds; 0 switches a timeout off.
/// </summary>
public class GpsSettings : BaseSettings
{
	public const string CategoryKey = "GPS";

	public GpsSettings()
		: base("Gps")
	{
		PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], true, false);
		PropBag.Localize(LocalizedSettingsProperties.Localization);
		UpdatePropBagVisibility();
		SetSaveableCategories(CategoryKey);
	}

	[PropGrid]
	public LocationProviderType ProviderType { get; set; } = LocationProviderType.ComPort;

	[PropGrid]
	public string ComPort { get; set; } = "COM1";

	/// <summary>4800 baud is the NMEA 0183 standard rate.</summary>
	[PropGrid]
	public int BaudRate { get; set; } = 4800;

	/// <summary>Heights are taken above the WGS84 ellipsoid instead of above the geoid.</summary>
	[PropGrid]
	public bool Wgs84EllipsoidHeight { get; set; }

	/// <summary>Dilution of precision is read from the GGA sentence instead of GSA.</summary>
	[PropGrid]
	public bool UseGGADilution { get; set; }

	[PropGrid]
	public bool CreateGpsLog { get; set; }

	[PropGrid]
	public int PositionUpdateFrequency { get; set; } = 1;

	/// <summary>How long positions are collected when a position is averaged.</summary>
	[PropGrid]
	public int PositionAggregationTime { get; set; } = 10;

	/// <summary>Positions with a larger PDOP are left out when averaging.</summary>
	[PropGrid]
	public double MaxPdop { get; set; } = 6;

	/// <summary>Without any signal for this long the device counts as lost.</summary>
	[PropGrid]
	public int SignalTimeoutTime { get; set; } = 10;

	/// <summary>The last signal is no longer used after this long.</summary>
	[PropGrid]
	public int SignalInvalidationTime { get; set; } = 5;

	[PropGrid]
	public Symbology GpsPositionSymbology { get; set; } = new();

	public override void UpdatePropBagVisibility()
	{
		base.UpdatePropBagVisibility();
		// The COM port settings only matter when reading from a COM port.
		bool comPort = ProviderType == LocationProviderType.ComPort;
		foreach (var name in new[] { nameof(ComPort), nameof(BaudRate), nameof(UseGGADilution) })
			PropBag[name].Browsable = comPort;
	}

	public override void PropValueEdited(PropBag.APropSpec name)
	{
		base.PropValueEdited(name);
		if (name.Name == nameof(ProviderType))
			UpdatePropBagVisibility();
	}
}
