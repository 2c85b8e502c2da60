/*
 * Holder computes Value at most once into a Cached<double> field and returns the stored result
 * until Invalidate sets the field back to null. Computations counts how often the source was read.
 * The Setting tests resolve an override against a detected value the way a caller would. The
 * dictionary tests check that positional and key access stay consistent.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

// Change tracking of computed values (Cached) and optional overrides (Setting) that geometry,
// loader and orbit code rest on, and the key order of OrderedListDictionary (band order of VRF
// stacks, unique-value colours).
public class CachedSettingTests
{
    private sealed class Holder
    {
        private Cached<double>? cached;
        public int Computations;
        public double Source;

        public double Value
        {
            get
            {
                // Whether a value is cached depends only on the field being null, not on the value
                // it holds.
                if (cached == null)
                {
                    Computations++;
                    // This assignment relies on an implicit conversion from double to
                    // Cached<double>.
                    cached = Source;
                }
                return cached.Value;
            }
        }

        public void Invalidate() => cached = null;
    }

    [Fact]
    public void Cached_KeepsDefaultResultUntilDropped_ThenRecomputes()
    {
        var h = new Holder { Source = 0.0 };
        Assert.Equal(0.0, h.Value);
        Assert.Equal(0.0, h.Value);
        Assert.Equal(1, h.Computations); // a cached 0 is a result, not "not computed"

        h.Source = 5.0;
        Assert.Equal(0.0, h.Value);      // stale until invalidated
        h.Invalidate();
        Assert.Equal(5.0, h.Value);
        Assert.Equal(2, h.Computations);
    }

    [Fact]
    public void Cached_TimeJulianCalendarDate_RoundTrips()
    {
        var t = new DateTime(2024, 3, 1, 12, 30, 15, DateTimeKind.Utc);
        var tj = TimeJulian.FromDateTime(t);
        // The round trip is checked to within 1 ms either way, not for exact equality.
        Assert.InRange((tj.Time - t).TotalMilliseconds, -1.0, 1.0);
    }

    [Fact]
    public void Setting_SetToDefaultOverrides_UnsetLeavesDetectedValue()
    {
        // A set Setting wins even when it holds false or null. Only an unset one falls back to the
        // detected value, as the four assertions below trace.
        static T Resolve<T>(Setting<T> s, T detected) => s.IsSet ? s.Value : detected;

        Assert.False(Resolve(new Setting<bool>(false), true));
        Assert.Null(Resolve(new Setting<string>(null!), "detected"));
        Assert.True(Resolve(new Setting<bool>(), true));
        Assert.Equal("detected", Resolve(new Setting<string>(), "detected"));
    }

    [Fact]
    public void OrderedListDictionary_RemoveAtKeepsOrderAndKeyLookup()
    {
        var map = new OrderedListDictionary<string, string>();
        map.Add("B1", "s1");
        map.Add("B2", "s2");
        map.Add("B3", "s3");

        // IndexOf searches by value, so "s2" gives position 1. After the removal "B3" moves to
        // position 1, and lookup by position and by key both find "s3".
        map.RemoveAt(map.IndexOf("s2"));

        Assert.Equal(new[] { "B1", "B3" }, map.Keys);
        Assert.Equal("s3", map[1]);
        Assert.Equal("s3", map["B3"]);
        Assert.Equal(new[] { "s1", "s3" }, map.Values);
    }

    [Fact]
    public void OrderedListDictionary_ReadOnlyView_RefusesSetByPosition()
    {
        var map = new OrderedListDictionary<string, string>();
        map.Add("B1", "s1");

        // Setting by position through the read-only view throws, and the assertion after it shows
        // the map itself keeps "s1".
        Assert.Throws<NotSupportedException>(() => map.AsReadOnly()[0] = "x");
        Assert.Equal("s1", map[0]);
    }
}
