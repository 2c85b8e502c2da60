/*
 * Holds a UTC start and end date, a step interval with its unit and an exclusivity flag, and
 * round-trips them as attributes on one XML node. Export writes all five values, and import builds
 * a fresh instance and overwrites only the properties whose attributes it reads.
 */
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.Video;

namespace QUARONEX.LibViewer.Extensions.TimeLine;

public class CustomTimeStepSettings : IXmlExportable
{
	/// <summary>
	/// The property-bag attribute fixes how this value is formatted and treats it as UTC; the
	/// default start is noon, exactly one day before the default end.
	/// </summary>
	[DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
	public DateTime StartDateUtc { get; set; } = new DateTime(2000, 1, 1, 12, 0, 0, 0, DateTimeKind.Utc);

	[DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
	public DateTime EndDateUtc { get; set; } = new DateTime(2000, 1, 2, 12, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The interval is a count of IntervalUnit, so together the defaults describe one day.
	/// </summary>
	public int Interval { get; set; } = 1;

	public TimeIntervalUnit IntervalUnit { get; set; } = TimeIntervalUnit.Day;

	public bool ExclusiveCustomTimeSteps { get; set; }


	/// <summary>
	/// The attribute names written here must match those read in ImportFromXml, or saved settings
	/// would not come back on import.
	/// </summary>
	public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
	{
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Start", StartDateUtc);
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "End", EndDateUtc);
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Interval", Interval);
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "IntervalUnit", IntervalUnit);
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ExclusiveCustomTimeSteps", ExclusiveCustomTimeSteps);
	}

	/// <summary>
	/// The errorLogger is passed to every attribute read, so errors are reported per attribute
	/// rather than stopping the whole import.
	/// </summary>
	public static CustomTimeStepSettings ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		CustomTimeStepSettings result = new CustomTimeStepSettings();

		// A property can't be passed by ref, so each value goes through a local seeded with the
		// instance default; if the read leaves the local unchanged, the default is written back as
		// is.
		DateTime startDateUtc = result.StartDateUtc;
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Start", ref startDateUtc, errorLogger);
		result.StartDateUtc = startDateUtc;

		DateTime endDateUtc = result.EndDateUtc;
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "End", ref endDateUtc, errorLogger);
		result.EndDateUtc = endDateUtc;

		int interval = result.Interval;
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Interval", ref interval, errorLogger);
		result.Interval = interval;

		TimeIntervalUnit intervalUnit = result.IntervalUnit;
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "IntervalUnit", ref intervalUnit, errorLogger);
		result.IntervalUnit = intervalUnit;

		bool exclusiveCustomTimeSteps = result.ExclusiveCustomTimeSteps;
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ExclusiveCustomTimeSteps", ref exclusiveCustomTimeSteps, errorLogger);
		result.ExclusiveCustomTimeSteps = exclusiveCustomTimeSteps;

		return result;
	}
}
