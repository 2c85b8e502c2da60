/*
 * Immutable record pairing a time and visible-satellite count with five dilution values.
 */
using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

public record DopValue(DateTime Time, int VisibleSatellites, double GDOP, double PDOP, double HDOP, double VDOP, double TDOP);
