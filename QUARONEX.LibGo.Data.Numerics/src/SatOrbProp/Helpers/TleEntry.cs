using System.Globalization;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;


/// <summary>
/// A representation of a Two Line Element Set (TLE) entry.
/// </summary>
public record TleEntry(string SatelliteName, string LineOne, string LineTwo)
{
    private PropagatorEx? propagator;


    /// <summary>
    /// Create a <see cref="TleOrbit"/> for this entry type.
    /// </summary>
    public TleOrbit CreateOrbit()
    {
        var es = ElementSet.FromTwoLineElementSet(LineOne, LineTwo);
        
        // Get epoch.
        
        double raw_epoch = double.Parse(LineOne.AsSpan(18, 14), CultureInfo.InvariantCulture);
        // The epoch is the 14 characters at offset 18 of line one, parsed with the invariant
        // culture so that '.' is always the decimal point.
        var julian_epoch = TimeJulian.FromEpoch(raw_epoch);
        return new TleOrbit(SatelliteName, es, julian_epoch);
    }


    public PropagatorEx GetPropagator()
    {
        // The propagator is built on the first call only, and later calls return that same
        // instance.
        if (propagator is null)
        {
            propagator = new PropagatorEx(CreateOrbit());
        }
            
        return propagator;
    }
}
