using System;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A <see cref="DateTime"/> extension Class that adds functions to round dates and to change or convert their <see cref="DateTimeKind"/>
/// </summary>
public static class DateTimeExtensions
{

    /// <summary>
    /// Rounds down to a multiple of <see cref="ticks"/>. Returns a date with the same <see cref="DateTimeKind"/>.
    /// </summary>
    public static DateTime Trim(this DateTime date, long ticks) {
        // Floors the value to a multiple of the tick count. Example: 12:07:30 with ticks of 5
        // minutes gives 12:05:00. Ticks of 0 throw DivideByZeroException.
        return new DateTime(date.Ticks - date.Ticks % ticks, date.Kind);
    }

    /// <summary>
    /// Rounds to a multiple of <see cref="ticks"/>. Returns a date with the same <see cref="DateTimeKind"/>.
    /// </summary>
    public static DateTime Round(this DateTime date, long ticks) {
        // Rounds to the nearest multiple, using Math.Round's default round-half-to-even. Going
        // through double can lose precision for very small tick counts.
        return new DateTime((long)Math.Round(date.Ticks / (double)ticks) * ticks, date.Kind);
    }

    /// <summary>
    /// Change kind without altering time.
    /// </summary>
    public static DateTime ChangeKind(this DateTime date, DateTimeKind newKind) {
        return DateTime.SpecifyKind(date, newKind);
    }

    /// <summary>
    /// Converts time when needed to another kind. If the kinds are unspecific, changing kind is typically needed.
    /// </summary>
    public static DateTime ConvertKind(this DateTime date, DateTimeKind newKind) {
        if (date.Kind == newKind) return date;
        // Converting to or from Unspecified only relabels the kind and leaves the clock value
        // unchanged.
        if (date.Kind == DateTimeKind.Unspecified || newKind == DateTimeKind.Unspecified) {
            return DateTime.SpecifyKind(date, newKind);
        } else if (newKind == DateTimeKind.Utc) {
            return date.ToUniversalTime();
        } else if (newKind == DateTimeKind.Local) {
            return date.ToLocalTime();
        } else {
            return date;
        }
    }
}
