using System;
using System.Globalization;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Immutable representation of element set
/// </summary>
/// <param name="XMO">mean anomaly at epoch in radians</param>
/// <param name="XNODEO">right ascension of ascending node at epoch</param>
/// <param name="OMEGAO">argument of perigee</param>
/// <param name="EO">eccentricity</param>
/// <param name="XINCL">inclination</param>
/// <param name="XNO">mean motion</param>
/// <param name="XNDT2O">first derivative of mean motion</param>
/// <param name="XNDD6O">second derivative of mean motion</param>
/// <param name="BSTAR">BSTAR drag term</param>
/// <param name="EPOCH">epoch field of the element set</param>
/// <param name="DS50">days since jan 1, 1950 0:00</param>
/// <param name="EPHTYP">ephemeris type</param>
public record ElementSet(double XMO,
  double XNODEO,
  double OMEGAO ,
  double EO,
  double XINCL,
  double XNO,
  double XNDT2O,
  double XNDD6O,
  double BSTAR,
  double EPOCH,
  double DS50,
  char EPHTYP)
{
  /// <summary>
  /// Computes ElementSet for two LineElementSet lines
  /// </summary>
  public ElementSet FromTwoLineElementSet(string[] tle)
  {
    // A shorter array throws IndexOutOfRangeException.
    return FromTwoLineElementSet(tle[0], tle[1]);
  }

  /// <summary>
  /// Computes ElementSet for the two-line element set lines
  /// </summary>
  /// <see href="http://celestrak.com/NORAD/elements/index.asp"/>
  public static ElementSet FromTwoLineElementSet(string tleLine1,
                                                 string tleLine2)
  {
    double field6, field3, field4a, field5, field8;
    double DS50;

    // from (un)defined fields:
    double a0 =
      double.Parse(tleLine1.AsSpan(18, 14),CultureInfo.InvariantCulture);
    double a1 =
      double.Parse(tleLine1.AsSpan(33, 10),CultureInfo.InvariantCulture);
    string temp2 = tleLine1.Substring(44, 8);
    // Rewrites the implied-decimal exponent field and keeps the sign column, so "-11606-4" becomes
    // "-.11606e-4".
    temp2 = temp2[..1] + '.' + temp2.Substring(1, 5) + 'e' + temp2.Substring(6, 2);
    field6
      = double.Parse(temp2,CultureInfo.InvariantCulture);
    string temp3 = tleLine1.Substring(53, 8);
    temp3 = temp3[..1] + '.' + temp3.Substring(1, 5) + 'e' + temp3.Substring(6, 2);
    field8
      = double.Parse(temp3,CultureInfo.InvariantCulture);
    char field0 = tleLine1[62];
    field3 = double.Parse(tleLine2.AsSpan(8, 8),CultureInfo.InvariantCulture);
    field4a =
      double.Parse(tleLine2.AsSpan(17, 8),CultureInfo.InvariantCulture);
    string temp1 = tleLine2.Substring(26, 7).Trim();
    // Eccentricity has an implied leading decimal point, so "0006703" parses as 0.0006703.
    temp1 = '.' + temp1;
    field5 = double.Parse(temp1,CultureInfo.InvariantCulture);
    double field7 =
      double.Parse(tleLine2.AsSpan(34, 8),CultureInfo.InvariantCulture);
    double field2 =
      double.Parse(tleLine2.AsSpan(43, 8),CultureInfo.InvariantCulture);
    // A short line makes Substring throw, and a blank field makes double.Parse throw.
    double field1 = double.Parse(tleLine2.Substring(52, 11).Trim(),
                                            CultureInfo.InvariantCulture);

    // convert units (from deg to rad and from rev/d to rad/min):
    field4a *= Constants.piDiv180deg;
    field7 *= Constants.piDiv180deg;
    double field1a = field2 * Constants.piDiv180deg;
    field3 *= Constants.piDiv180deg;
    double convFactor = 2.0d * Math.PI / (1440.0d * 1440.0d);
    // Revolutions per day become radians per minute as rev/day × 2π × minPerDay / 1440².
    field1 = field1 * convFactor * Constants.minPerDay;
    a1 *= convFactor;
    // The second derivative has one more per-day factor, so it is also divided by minPerDay.
    field6 = field6 * convFactor / Constants.minPerDay;

    field8 /= 1.0;

    DS50 = MathUtils.computeDS50(a0);
    // Arguments follow the record's order, so field2 (the mean anomaly) comes first, then field4a,
    // field7 and field3.
    ElementSet ret = new(field1a,
                  field4a,
                  field7,
                 field5,
                 field3,
                 field1,
                 a1,
                 field6,
                 field8,
                 a0,
                 DS50,
                 field0);
    return ret;
  }

  public bool isDeep()
  {
    double xnp = (0.07436691613317) / XNO;
    const double xnp3 = 0.66666667;
    double a1 = Math.Pow(xnp, xnp3);
    double cnst1 = 1.5 * C1.CK2;
    double ak1 = Math.Pow(Math.Cos(XINCL), 2.0);
    double t2 = EO * EO;
    // An eccentricity of 1 or more makes this infinite or NaN, and a NaN period returns false.
    double temp1 = cnst1 * (3.0 * ak1 - 1.0) / Math.Pow(1.0 - t2, 1.5);
    double del1 = temp1 / (a1 * a1);
    double a0 = a1 * (1.0 - del1 * ((0.5 * xnp3) + del1 *
                                          (1.0 + 134.0 / 81.0 * del1)));
    double del0 = temp1 / (a0 * a0);
    double xn = XNO / (1.0 + del0);
    double temp2 = 2 * Math.PI / xn;
    double temp3 = temp2 / Constants.minPerDay;
    // temp2 is the period in minutes and temp3 is that period in units of minPerDay. With 1440,
    // the threshold is 225 minutes.
    return temp3 >= 0.15625;
  }
}
