namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Gathers the capture date ranges of the tiles or images shown, as CopyrightsHelper gathers their
/// copyrights, and gives the overall range; dates are the integers the tile infos store, 0 for
/// none.
/// </summary>
public class CaptureDateRangeHelper
{
    private int minStart = int.MaxValue;
    private int maxEnd = int.MinValue;

    public void AddRange(int startDate, int endDate)
    {
        if (startDate > 0 && startDate < minStart)
            minStart = startDate;
        if (endDate > 0 && endDate > maxEnd)
            maxEnd = endDate;
    }

    /// <summary>
    /// "start - end", one date when both are equal or only one is known, or null when no date was added.
    /// </summary>
    public string? GetDateRangeString()
    {
        bool hasStart = minStart != int.MaxValue;
        bool hasEnd = maxEnd != int.MinValue;
        if (hasStart && hasEnd && minStart != maxEnd)
            return minStart + " - " + maxEnd;
        if (hasStart)
            return minStart.ToString();
        return hasEnd ? maxEnd.ToString() : null;
    }
}
