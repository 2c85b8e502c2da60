/*
 * Record pairing an update time with TLE entries; its properties are init-only, but the List
 * itself stays mutable.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

public record TleCacheEntry(DateTime UpdateTime, List<TleEntry> tleEntries);
