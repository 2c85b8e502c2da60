/*
 * Adds a date range and a month window to search settings and splits them into per-year searches.
 * PerYear walks the years from start to end. For each year it builds a shallow copy via
 * GetYearSetting, narrows the copy's dates to the window's months and skips copies whose range is
 * empty. The class also adds coverage and Aoi result columns. It localizes the property bag from a
 * lazily loaded resource set that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommandLine;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public abstract class TimedSearchSettings : BaseSearchSettings
{
    /// <summary>
    /// Shared by all instances; built on the first read of Localization.
    /// </summary>
    private static ILocalizedProperties localization;

    protected int endMonth = 12;
    protected DateTime endDate = DateTime.UtcNow;

    protected int startMonth = 1;
    /// <summary>
    /// If no dates are set, the range covers the two years up to construction time and the month
    /// window covers the whole year.
    /// </summary>
    protected DateTime startDate = DateTime.UtcNow.AddYears(-2);

    public override PropBag PropBag { get; } = new();

    public DateTime StartDateTime => startDate;

    public DateTime EndDateTime => endDate;

    public Dictionary<string, List<string>> AdditionalResultFilter { get; set; } = new();

    public override IEnumerable<DataColumn> GetAdditionalResultColumns()
    {
        // The coverage columns appear when coverage is requested or either minimum cover is above
        // zero. Aoi is always appended last.
        if (CalculateCoverage || MinAOICover > 0 || MinSceneCover > 0)
        {
            yield return DataTableHelpers.CreateColumn("AoiCoverage", typeof(double), null, true);
            yield return DataTableHelpers.CreateColumn("SceneCoverage", typeof(double), null, true);
        }

        yield return DataTableHelpers.CreateColumn("Aoi", typeof(string), null, true);
    }

    private byte simultaneousConnections = 1;

    protected TimedSearchSettings()
    {
        PropBag.addProperties(this, "SearchSettings", [new PropGridAttribute()], true);
        // Runs after the properties are registered, so the localization applies to them.
        PropBag.Localize(Localization);
    }

    public override byte GetNumberOfSimultaneousConnections()
    {
        return simultaneousConnections;
    }

    public string AdditionalResultWhereClause { get; set; }

    [PropGrid]
    [Option(nameof(MinAOICover))]
    public int MinAOICover
    {
        get;
        set => field = Math.Max(Math.Min(value, 100), 0);
    }

    [PropGrid]
    [Option(nameof(MinSceneCover))]
    public int MinSceneCover
    {
        get;
        set => field = Math.Max(Math.Min(value, 100), 0);
    }

    [PropGrid]
    [Option(nameof(SimultaneousConnections))]
    public byte SimultaneousConnections
    {
        get => simultaneousConnections;
        // Zero is raised to 1, so at least one connection is always reported.
        set => simultaneousConnections = Math.Max((byte) 1, value);
    }

    public bool CalculateCoverage { get; set; }

    public TimedSearchSettings CreateCopy()
    {
        // This is a shallow copy: the copy shares the PropBag and the AdditionalResultFilter
        // dictionary with the original.
        return (TimedSearchSettings) MemberwiseClone();
    }

    public override IEnumerable<BaseSearchSettings> PerYear()
    {
        // Example: start 2021-05-10, end 2023-03-15 and months 4..9 yield 2021-05-10..2021-09-30
        // 23:59:59 and 2022-04-01..2022-09-30 23:59:59. The 2023 copy would start on 2023-04-01,
        // after its end date, so it is skipped.
        for (int year = startDate.Year; year <= endDate.Year; year++)
        {
            // A wrapped window such as 11..2 becomes January..endMonth and startMonth..December
            // within each year.
            if (startMonth > endMonth)
            {
                //first
                var yearSetting = GetYearSetting(year, 1, endMonth);
                if (yearSetting.endDate > yearSetting.startDate)
                {
                    yield return yearSetting;
                }

                //second
                yearSetting = GetYearSetting(year, startMonth, 12);
                if (yearSetting.endDate > yearSetting.startDate)
                {
                    yield return yearSetting;
                }
            }
            else
            {
                var yearSetting = GetYearSetting(year, startMonth, endMonth);
                if (yearSetting.endDate > yearSetting.startDate)
                {
                    yield return yearSetting;
                }
            }
        }
    }

    private TimedSearchSettings GetYearSetting(int year, int tmpStartMonth, int tmpEndMonth)
    {
        var searchSetting = CreateCopy();
        // In the start year, the real start date is kept unless the window begins in a later
        // month.
        if (year == startDate.Year && tmpStartMonth > startDate.Month)
        {
            searchSetting.startDate = new DateTime(year, tmpStartMonth, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        if (year == endDate.Year && tmpEndMonth < endDate.Month)
        {
            // Here the window ends before endDate's month, so tmpEndMonth + 1 is at most 12. The
            // end becomes the last second of tmpEndMonth.
            searchSetting.endDate = new DateTime(year, tmpEndMonth + 1, 1, 0, 0, 0, DateTimeKind.Utc) - new TimeSpan(0, 0, 1);
        }

        if (year != startDate.Year)
        {
            searchSetting.startDate = new DateTime(year, tmpStartMonth, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        if (year != endDate.Year)
        {
            // December is handled separately because month 13 does not exist. Each end is
            // inclusive, one second before the next month begins.
            searchSetting.endDate = tmpEndMonth == 12 ? new DateTime(year + 1, 1, 1, 0, 0, 0, DateTimeKind.Utc) - new TimeSpan(0, 0, 1) : new DateTime(year, tmpEndMonth + 1, 1, 0, 0, 0, DateTimeKind.Utc) - new TimeSpan(0, 0, 1);
        }

        return searchSetting;
    }

    public static ILocalizedProperties Localization
    {
        // The first read loads the resources and keeps them; the setter replaces the shared
        // instance for every later constructor.
        get
        {
            if (localization is null)
            {
                var localizedProperties = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedSatelliteSceneSearchSettings", true);
                localizedProperties.LoadFromResManager(ResLibGoSatelliteSceneSearchSettings.ResourceManager);
                localization = localizedProperties;
            }

            return localization;
        }

        set => localization = value;
    }

    public override bool SupportsExtentSearch => true;
}
