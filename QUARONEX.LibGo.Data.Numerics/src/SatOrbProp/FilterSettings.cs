/*
 * Filters satellite pass points by time of day, sun geometry, heading, target-to-satellite
 * geometry and ground sample distance. FilterSettings holds every bound and builds the smaller
 * filters. It returns null for a filter whose bounds cover the full range or are equal, which
 * means that check is skipped.
 */
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp;

public record TimeFilter(TimeSpan StartTime, TimeSpan EndTime) : IFilter<TimeJulian>
{
    public bool MatchesFilter(TimeJulian t)
    {
        // The time is rounded with the helper Round(10000), and only its time-of-day part is
        // compared, so the date is ignored.
        var tickTime = t.Time.Round(10000).TimeOfDay;

        // When EndTime is earlier than StartTime, the window wraps past midnight. For example,
        // with 22:00 to 02:00, both 23:00 and 01:00 match, but 12:00 does not.
        if (EndTime < StartTime)
        {
            return tickTime >= StartTime || tickTime <= EndTime;
        }
        else
        {
            return tickTime >= StartTime && tickTime <= EndTime;
        }
    }
}

public record SunFilter(double MinSunAzimuth, double MaxSunAzimuth, double MinSunElevation, double MaxSunElevation, bool FilterShadow) : IFilter<SunRelationInfo>
{
    public bool MatchesFilter(SunRelationInfo pt)
    {
        if (pt.SunAzimuth <= MaxSunAzimuth &&
            pt.SunAzimuth >= MinSunAzimuth &&
            pt.SunElevation <= MaxSunElevation &&
            pt.SunElevation >= MinSunElevation)
        {
            // Shadow is checked only after all four angle bounds pass, and it can only reject a
            // point.
            if (FilterShadow)
            {
                return pt.InShadow == false;
            }
            return true;
        }
        return false;
    }

}

public record HeadingFilter(double MinHeading, double MaxHeading) : IFilter<SatellitePosition>
{
    public bool MatchesFilter(SatellitePosition satPos)
    {
        return satPos.Heading <= MaxHeading &&
                satPos.Heading >= MinHeading;
    }
}

public record FilterSettings(
    double MinHeading,
    double MaxHeading,
    double MinAzimuth_TarToSat,
    double MaxAzimuth_TarToSat,
    double MinElevation_TarToSat,
    double MaxElevation_TarToSat,
    bool FilterObstructed,
    double MinGsd,
    double MaxGsd,
    double MinSunAzimuth,
    double MaxSunAzimuth,
    double MinSunElevation,
    double MaxSunElevation,
    bool FilterInShadow,
    TimeSpan StartTime,
    TimeSpan EndTime,
    bool MaxOffNadir) : IFilter<(SatelliteInformation, SopPoint)>
{
    public TimeFilter? GetTimeFilter()
    {
        // Equal start and end times mean no time restriction, not an empty window.
        if (StartTime == EndTime)
        {
            return null;
        }
        else
        {
            return new TimeFilter(StartTime, EndTime);
        }
    }

    public SunFilter? GetSunFilter()
    {
        if (FilterInShadow == false)
        {
            // Because && binds tighter than ||, each range counts as unrestricted if it is either
            // 0–360 (or −90–90 for elevation) or collapsed to one value.
            if (MinSunAzimuth == 0 && MaxSunAzimuth == 360 || MinSunAzimuth == MaxSunAzimuth)
            {
                if (MinSunElevation == -90 && MaxSunElevation == 90 || MinSunElevation == MaxSunElevation)
                {
                    return null;
                }
            }
        }
        return new SunFilter(MinSunAzimuth, MaxSunAzimuth, MinSunElevation, MaxSunElevation, FilterInShadow);
    }

    public HeadingFilter? GetHeadingFilter()
    {
        if (MinHeading == 0 && MaxHeading == 360 || MinHeading == MaxHeading)
            return null;
        else
            return new HeadingFilter(MinHeading, MaxHeading);
    }

    public bool MatchesFilter((SatelliteInformation, SopPoint) t)
    {
        // With MaxOffNadir set, the target elevation must be non-negative and Ona must be at least
        // MinOffNadirAngle minus half the FOV.
        if (t.Item2.TargetElevation >= MinElevation_TarToSat &&
                t.Item2.TargetElevation <= MaxElevation_TarToSat &&
                t.Item2.TargetAzimuth > MinAzimuth_TarToSat &&
                t.Item2.TargetAzimuth <= MaxAzimuth_TarToSat &&
                (FilterObstructed == false || t.Item2.Obstructed == false) &&
                (MaxOffNadir == false || (t.Item2.TargetElevation >= 0) && t.Item2.Ona >= t.Item1.MinOffNadirAngle - t.Item1.FOV / 2)
            ) return true;
        else return false;
    }

    public bool MatchesGsdAndMaxOna((SatelliteInformation, SopPoint) t)
    {
        // This is the upper off-nadir bound. For example, with MaxOffNadirAngle 30 and FOV 2, an
        // Ona of 31 passes and 31.5 fails.
        return t.Item2.Gsd <= MaxGsd &&
            t.Item2.Gsd >= MinGsd &&
            (MaxOffNadir == false || ((t.Item2.TargetElevation >= 0) && t.Item2.Ona <= t.Item1.MaxOffNadirAngle + t.Item1.FOV / 2));
    }
}
