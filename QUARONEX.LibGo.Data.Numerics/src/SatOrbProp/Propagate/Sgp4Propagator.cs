/*
 * Propagates a satellite's mean orbital elements to any number of minutes after their epoch with
 * the near-earth SGP4 model. The constructor does all time-independent work once: it recovers the
 * mean motion and semi-major axis, decides whether the higher drag terms are used, and stores
 * every secular rate and drag coefficient in readonly fields. propagate applies secular gravity
 * and drag for the requested time and hands the updated elements to Periodics, which adds the
 * periodic terms, solves Kepler's equation and returns position and velocity. No field changes
 * after construction, so calls can come in any order.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Near-earth SGP4 model of Spacetrack Report No. 3 (orbits with a period below 225 minutes).
/// Distances are computed in earth radii and minutes and returned in metres and seconds.
/// </summary>
public class Sgp4Propagator : AbstractPropagator
{
    protected readonly ElementSet es;
    /// <summary>
    /// True when the perigee lies below the 220 km threshold; d2, d3, d4 and t3cof to t5cof then
    /// keep their default zero, and propagate skips every term that uses them, omgcof and xmcof
    /// included.
    /// </summary>
    private readonly bool isimp;
    /// <summary>
    /// Shared with Periodics: cosio, sinio, x3thm1, x1mth2 and x7thm1 depend only on the
    /// inclination, aodp is in earth radii and xnodp in radians per minute, since propagate
    /// multiplies rates by minutes.
    /// </summary>
    protected readonly double aodp, xnodp, cosio, sinio, x3thm1, x1mth2, x7thm1;
    private readonly double eta, c5, d2, d3, d4, delmo, sinmo, omgcof, xmcof, t3cof, t4cof, t5cof;
    protected readonly double c1, c4, xnodcf, t2cof, xlcof, aycof, xmdot, omgdot, xnodot;

    public Sgp4Propagator(ElementSet es)
    {
        this.es = es;

        // Recover the original mean motion and semi-major axis from the input elements.
        double a1 = Math.Pow(C1.XKE / es.XNO, C1.TOTHRD);
        cosio = Math.Cos(es.XINCL);
        double theta2 = cosio * cosio;
        x3thm1 = 3.0 * theta2 - 1.0;
        double eosq = es.EO * es.EO;
        double betao2 = 1.0 - eosq;
        double betao = Math.Sqrt(betao2);
        // del1 and delo are the same correction, worked out first with a1 and then with the
        // corrected ao; only the second pass feeds the stored xnodp and aodp.
        double del1 = 1.5 * C1.CK2 * x3thm1 / (a1 * a1 * betao * betao2);
        double ao = a1 * (1.0 - del1 * (0.5 * C1.TOTHRD + del1 * (1.0 + 134.0 / 81.0 * del1)));
        double delo = 1.5 * C1.CK2 * x3thm1 / (ao * ao * betao * betao2);
        xnodp = es.XNO / (1.0 + delo);
        aodp = ao / (1.0 - delo);

        // Perigee below 220 km truncates the drag terms; below 156 km S and QOMS2T are altered.
        isimp = aodp * (1.0 - es.EO) / C1.AE < 220.0 / C1.XKMPER + C1.AE;
        double s4 = C1.S;
        double qoms24 = C1.QOMS2T;
        double perige = (aodp * (1.0 - es.EO) - C1.AE) * C1.XKMPER;
        // Example: a perigee of 120 km gives s4 = 120 - 78 = 42 km and qoms24 = ((120 - 42) · AE /
        // XKMPER)^4; any perigee at or below 98 km uses 20 km. s4 is then turned into earth radii
        // measured from the earth's centre.
        if (perige < 156.0)
        {
            s4 = perige > 98.0 ? perige - 78.0 : 20.0;
            qoms24 = Math.Pow((120.0 - s4) * C1.AE / C1.XKMPER, 4.0);
            s4 = s4 / C1.XKMPER + C1.AE;
        }

        double pinvsq = 1.0 / (aodp * aodp * betao2 * betao2);
        double tsi = 1.0 / (aodp - s4);
        eta = aodp * es.EO * tsi;
        double etasq = eta * eta;
        double eeta = es.EO * eta;
        // Abs keeps the base of the 3.5 power below non-negative, since Math.Pow of a negative
        // base with a fractional exponent returns NaN.
        double psisq = Math.Abs(1.0 - etasq);
        double coef = qoms24 * Math.Pow(tsi, 4.0);
        double coef1 = coef / Math.Pow(psisq, 3.5);
        double c2 = coef1 * xnodp * (aodp * (1.0 + 1.5 * etasq + eeta * (4.0 + etasq))
                    + 0.75 * C1.CK2 * tsi / psisq * x3thm1 * (8.0 + 3.0 * etasq * (8.0 + etasq)));
        // Every drag term goes through BSTAR: with BSTAR = 0, c1, xnodcf, t2cof, omgcof, xmcof and
        // all d and t coefficients are zero, and tempe stays zero in propagate, leaving pure
        // gravity.
        c1 = es.BSTAR * c2;
        sinio = Math.Sin(es.XINCL);
        double a3ovk2 = -C1.XJ3 / C1.CK2 * Math.Pow(C1.AE, 3.0);
        double c3 = coef * tsi * a3ovk2 * xnodp * C1.AE * sinio / es.EO;
        x1mth2 = 1.0 - theta2;
        c4 = 2.0 * xnodp * coef1 * aodp * betao2 * (eta * (2.0 + 0.5 * etasq) + es.EO * (0.5 + 2.0 * etasq)
             - 2.0 * C1.CK2 * tsi / (aodp * psisq) * (-3.0 * x3thm1 * (1.0 - 2.0 * eeta + etasq * (1.5 - 0.5 * eeta))
             + 0.75 * x1mth2 * (2.0 * etasq - eeta * (1.0 + etasq)) * Math.Cos(2.0 * es.OMEGAO)));
        c5 = 2.0 * coef1 * aodp * betao2 * (1.0 + 2.75 * (etasq + eeta) + eeta * etasq);
        double theta4 = theta2 * theta2;
        double temp1 = 3.0 * C1.CK2 * pinvsq * xnodp;
        double temp2 = temp1 * C1.CK2 * pinvsq;
        double temp3 = 1.25 * C1.CK4 * pinvsq * pinvsq * xnodp;
        xmdot = xnodp + 0.5 * temp1 * betao * x3thm1 + 0.0625 * temp2 * betao * (13.0 - 78.0 * theta2 + 137.0 * theta4);
        double x1m5th = 1.0 - 5.0 * theta2;
        omgdot = -0.5 * temp1 * x1m5th + 0.0625 * temp2 * (7.0 - 114.0 * theta2 + 395.0 * theta4)
                 + temp3 * (3.0 - 36.0 * theta2 + 49.0 * theta4);
        double xhdot1 = -temp1 * cosio;
        xnodot = xhdot1 + (0.5 * temp2 * (4.0 - 19.0 * theta2) + 2.0 * temp3 * (3.0 - 7.0 * theta2)) * cosio;
        omgcof = es.BSTAR * c3 * Math.Cos(es.OMEGAO);
        xmcof = -C1.TOTHRD * coef * es.BSTAR * C1.AE / eeta;
        xnodcf = 3.5 * betao2 * xhdot1 * c1;
        t2cof = 1.5 * c1;
        xlcof = 0.125 * a3ovk2 * sinio * (3.0 + 5.0 * cosio) / (1.0 + cosio);
        aycof = 0.25 * a3ovk2 * sinio;
        // Epoch values that propagate subtracts, so delm and the c5 term in tempe are both zero at
        // tsince = 0.
        delmo = Math.Pow(1.0 + eta * Math.Cos(es.XMO), 3.0);
        sinmo = Math.Sin(es.XMO);
        x7thm1 = 7.0 * theta2 - 1.0;
        // These higher powers of time extend the drag decay of the semi-major axis (tempa) and the
        // mean longitude (templ).
        if (!isimp)
        {
            double c1sq = c1 * c1;
            d2 = 4.0 * aodp * tsi * c1sq;
            double temp = d2 * tsi * c1 / 3.0;
            d3 = (17.0 * aodp + s4) * temp;
            d4 = 0.5 * temp * aodp * tsi * (221.0 * aodp + 31.0 * s4) * c1;
            t3cof = d2 + 2.0 * c1sq;
            t4cof = 0.25 * (3.0 * d3 + c1 * (12.0 * d2 + 10.0 * c1sq));
            t5cof = 0.2 * (3.0 * d4 + 12.0 * c1 * d3 + 6.0 * d2 * d2 + 15.0 * c1sq * (2.0 * d2 + c1sq));
        }
    }

    /// <param name="tsince">Minutes since the element epoch.</param>
    public override OrbitalState propagate(double tsince)
    {
        // Secular gravity and atmospheric drag.
        double xmdf = es.XMO + xmdot * tsince;
        double omgadf = es.OMEGAO + omgdot * tsince;
        double xnoddf = es.XNODEO + xnodot * tsince;
        double omega = omgadf;
        double xmp = xmdf;
        double tsq = tsince * tsince;
        double xnode = xnoddf + xnodcf * tsq;
        // At tsince = 0 tempa, tempe and templ are 1, 0 and 0, so the result then has a = aodp and
        // e = EO.
        double tempa = 1.0 - c1 * tsince;
        double tempe = es.BSTAR * c4 * tsince;
        double templ = t2cof * tsq;
        // Skipped when isimp is set: the argument of perigee and the mean anomaly then move with
        // their secular rates alone.
        if (!isimp)
        {
            double delomg = omgcof * tsince;
            double delm = xmcof * (Math.Pow(1.0 + eta * Math.Cos(xmdf), 3.0) - delmo);
            // delomg and delm are added to the mean anomaly and taken from the argument of
            // perigee, so their sum in xl stays xmdf + omgadf; only the split between the two
            // angles changes.
            xmp = xmdf + delomg + delm;
            omega = omgadf - delomg - delm;
            double tcube = tsq * tsince;
            double tfour = tsince * tcube;
            tempa = tempa - d2 * tsq - d3 * tcube - d4 * tfour;
            tempe += es.BSTAR * c5 * (Math.Sin(xmp) - sinmo);
            templ += t3cof * tcube + tfour * (t4cof + tsince * t5cof);
        }

        // The semi-major axis shrinks with the square of tempa: tempa = 0.99 gives a = 0.9801 ·
        // aodp.
        double a = aodp * tempa * tempa;
        double e = es.EO - tempe;
        double xl = xmp + omega + xnode + xnodp * templ;
        return Periodics(a, e, omega, xnode, xl, es.XINCL);
    }

    /// <summary>
    /// Long and short period periodics of the mean elements after the secular update, and the
    /// position and velocity they give.
    /// </summary>
    protected OrbitalState Periodics(double a, double e, double omega, double xnode, double xl, double xinc)
    {
        double beta = Math.Sqrt(1.0 - e * e);
        double xn = C1.XKE / Math.Pow(a, 1.5);

        // Long period periodics.
        double axn = e * Math.Cos(omega);
        double temp = 1.0 / (a * beta * beta);
        double xll = temp * xlcof * axn;
        double aynl = temp * aycof;
        double xlt = xl + xll;
        double ayn = e * Math.Sin(omega) + aynl;

        // Kepler's equation.
        double capu = (xlt - xnode) % (2.0 * Math.PI);
        // The remainder keeps the sign of its left operand, so a negative difference is moved into
        // [0, 2π): -1 becomes about 5.283.
        if (capu < 0)
        {
            capu += 2.0 * Math.PI;
        }

        double epw = capu;
        // Declared outside the loop because the sines, cosines and products of the last angle the
        // loop evaluated are reused for ecose and esine.
        double sinepw = 0, cosepw = 0, temp3 = 0, temp4 = 0, temp5 = 0, temp6 = 0;
        // Newton iteration for E + ω in Kepler's equation written with axn and ayn, starting at
        // capu; it stops once a step is no larger than C1.E6A or after 10 steps.
        for (int i = 0; i < 10; i++)
        {
            double previous = epw;
            sinepw = Math.Sin(previous);
            cosepw = Math.Cos(previous);
            temp3 = axn * sinepw;
            temp4 = ayn * cosepw;
            temp5 = axn * cosepw;
            temp6 = ayn * sinepw;
            epw = (capu - temp4 + temp3 - previous) / (1.0 - temp5 - temp6) + previous;
            if (Math.Abs(epw - previous) <= C1.E6A)
            {
                break;
            }
        }

        // Short period preliminary quantities.
        double ecose = temp5 + temp6;
        double esine = temp3 - temp4;
        double elsq = axn * axn + ayn * ayn;
        temp = 1.0 - elsq;
        double pl = a * temp;
        double r = a * (1.0 - ecose);
        double temp1 = 1.0 / r;
        double rdot = C1.XKE * Math.Sqrt(a) * esine * temp1;
        double rfdot = C1.XKE * Math.Sqrt(pl) * temp1;
        double temp2 = a * temp1;
        double betal = Math.Sqrt(temp);
        temp3 = 1.0 / (1.0 + betal);
        double cosu = temp2 * (cosepw - axn + ayn * esine * temp3);
        double sinu = temp2 * (sinepw - ayn - axn * esine * temp3);
        double u = Math.Atan2(sinu, cosu);
        double sin2u = 2.0 * sinu * cosu;
        double cos2u = 2.0 * cosu * cosu - 1.0;
        temp = 1.0 / pl;
        temp1 = C1.CK2 * temp;
        temp2 = temp1 * temp;

        // Short periodics.
        double rk = r * (1.0 - 1.5 * temp2 * betal * x3thm1) + 0.5 * temp1 * x1mth2 * cos2u;
        double uk = u - 0.25 * temp2 * x7thm1 * sin2u;
        double xnodek = xnode + 1.5 * temp2 * cosio * sin2u;
        double xinck = xinc + 1.5 * temp2 * cosio * sinio * cos2u;
        double rdotk = rdot - xn * temp1 * x1mth2 * sin2u;
        double rfdotk = rfdot + xn * temp1 * (x1mth2 * cos2u + 1.5 * x3thm1);

        // Orientation vectors.
        double sinuk = Math.Sin(uk);
        double cosuk = Math.Cos(uk);
        double sinik = Math.Sin(xinck);
        double cosik = Math.Cos(xinck);
        double sinnok = Math.Sin(xnodek);
        double cosnok = Math.Cos(xnodek);
        double xmx = -sinnok * cosik;
        double xmy = cosnok * cosik;
        // uv points toward the satellite and vv lies at right angles to it in the orbital plane,
        // both built from the corrected node, inclination and argument of latitude.
        var uv = new DVector3(xmx * sinuk + cosnok * cosuk, xmy * sinuk + sinnok * cosuk, sinik * sinuk);
        var vv = new DVector3(xmx * cosuk - cosnok * sinuk, xmy * cosuk - sinnok * sinuk, sinik * cosuk);

        // Earth radii to metres, earth radii per minute to metres per second.
        double m = C1.XKMPER * 1000.0 / C1.AE;
        double ms = m / 60.0;
        // Position is rk along uv; velocity is the radial rate along uv plus the transverse rate
        // along vv.
        return new OrbitalState(
            new DVector3(rk * uv.X * m, rk * uv.Y * m, rk * uv.Z * m),
            new DVector3((rdotk * uv.X + rfdotk * vv.X) * ms, (rdotk * uv.Y + rfdotk * vv.Y) * ms, (rdotk * uv.Z + rfdotk * vv.Z) * ms));
    }

    public override string getName()
    {
        return "SGP4";
    }

    public override bool isDeep()
    {
        return false;
    }
}
