/*
 * Extends the near-Earth propagator with deep-space terms. The constructor runs after the base
 * constructor has set the mean elements (cosio, sinio, xnodp, aodp and the secular rates) and
 * stores sun and moon coefficient sets and, for resonant orbits, resonance coefficients in
 * read-only fields. propagate applies secular drift from gravity, drag and both bodies, integrates
 * resonance when flagged, adds the long-period terms of the sun and moon and passes the result to
 * the base Periodics.
 */
namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Deep-space SDP4 model of Spacetrack Report No. 3 (orbits with a period of 225 minutes or more):
/// SGP4 with the secular and long-period terms of the sun and the moon, and the geopotential
/// resonance of 12-hour and synchronous (24-hour) orbits. The resonance integrator starts anew at
/// the epoch on every call, so one instance can serve several threads.
/// </summary>
public class Sdp4Propagator : Sgp4Propagator
{
    private const double ZNS = 1.19459E-5, C1SS = 2.9864797E-6, ZES = 0.01675;
    private const double ZNL = 1.5835218E-4, C1L = 4.7968065E-7, ZEL = 0.05490;
    private const double ZCOSIS = 0.91744867, ZSINIS = 0.39785416, ZSINGS = -0.98088458, ZCOSGS = 0.1945905;
    private const double Q22 = 1.7891679E-6, Q31 = 2.1460748E-6, Q33 = 2.2123015E-7;
    private const double G22 = 5.7686396, G32 = 0.95240898, G44 = 1.8014998, G52 = 1.0508330, G54 = 4.4108898;
    private const double ROOT22 = 1.7891679E-6, ROOT32 = 3.7393792E-7, ROOT44 = 7.3636953E-9;
    private const double ROOT52 = 1.1428639E-7, ROOT54 = 2.1765803E-9;
    private const double FASX2 = 0.13130908, FASX4 = 2.8843198, FASX6 = 0.37448087;
    private const double THDT = 4.3752691E-3;
    /// <summary>
    /// STEP is the integrator step in minutes and STEP2 is half its square, the weight of the
    /// second derivative in each Taylor step.
    /// </summary>
    private const double STEP = 720.0, STEP2 = STEP * STEP / 2.0;
    private const double TWOPI = 2.0 * Math.PI;

    /// <summary>
    /// Secular rates and periodic coefficients one perturbing body (sun or moon) gives.
    /// </summary>
    private sealed class ThirdBody
    {
        /// <summary>
        /// The body's mean anomaly at time t is Zmo + Zn·t, and Ze acts as its eccentricity in
        /// AddPeriodics.
        /// </summary>
        public double Zmo, Zn, Ze;
        /// <summary>
        /// Secular rates per minute, summed over both bodies in the constructor.
        /// </summary>
        public double Se, Si, Sl, Sgh, Sh;
        /// <summary>
        /// Coefficients of the factors f2, f3 and sin(zf) in AddPeriodics.
        /// </summary>
        public double E2, E3, I2, I3, L2, L3, L4, Gh2, Gh3, Gh4, H2, H3;

        /// <summary>
        /// Adds to the totals by reference, so the sun and moon calls sum into the same variables,
        /// which the caller must zero first.
        /// </summary>
        public void AddPeriodics(double t, ref double pe, ref double pinc, ref double pl, ref double pgh, ref double ph)
        {
            double zm = Zmo + Zn * t;
            // zf is the body's true anomaly to first order in its eccentricity.
            double zf = zm + 2.0 * Ze * Math.Sin(zm);
            double sinzf = Math.Sin(zf);
            double f2 = 0.5 * sinzf * sinzf - 0.25;
            double f3 = -0.5 * sinzf * Math.Cos(zf);
            pe += E2 * f2 + E3 * f3;
            pinc += I2 * f2 + I3 * f3;
            pl += L2 * f2 + L3 * f3 + L4 * sinzf;
            pgh += Gh2 * f2 + Gh3 * f3 + Gh4 * sinzf;
            ph += H2 * f2 + H3 * f3;
        }
    }

    private readonly ThirdBody sun, moon;
    /// <summary>
    /// thgr is the Greenwich angle at the epoch in [0, 2π); the ss fields are the combined sun and
    /// moon secular rates of eccentricity, inclination, mean anomaly, argument of perigee and node.
    /// </summary>
    private readonly double thgr, sse, ssi, ssl, ssg, ssh;
    /// <summary>
    /// Both flags stay false for a non-resonant orbit, and the resonance fields below then keep
    /// their default of zero.
    /// </summary>
    private readonly bool resonant, synchronous;
    private readonly double del1, del2, del3, xlamo, xfact;
    private readonly double d2201, d2211, d3210, d3222, d4410, d4422, d5220, d5232, d5421, d5433;

    /// <summary>
    /// base(es) runs first, so the base fields that this constructor and Terms read are already
    /// set.
    /// </summary>
    public Sdp4Propagator(ElementSet es) : base(es)
    {
        double eqsq = es.EO * es.EO;
        double bsq = 1.0 - eqsq;
        double rteqsq = Math.Sqrt(bsq);
        double cosq2 = cosio * cosio;
        double sinomo = Math.Sin(es.OMEGAO);
        double cosomo = Math.Cos(es.OMEGAO);
        double sinq = Math.Sin(es.XNODEO);
        double cosq = Math.Cos(es.XNODEO);
        thgr = Mod2Pi(1.72944494 + 6.3003880987 * es.DS50);

        // Lunar orbit at the epoch (days since 1900 Jan 0.5).
        double day = es.DS50 + 18261.5;
        // xnodce is the moon's node angle, which sets the moon's inclination (zcosil) and node
        // (zsinhl) at the epoch.
        double xnodce = 4.5236020 - 9.2422029E-4 * day;
        double stem = Math.Sin(xnodce);
        double ctem = Math.Cos(xnodce);
        double zcosil = 0.91375164 - 0.03568096 * ctem;
        // zsinil is the positive root, and zsinhl divides by it.
        double zsinil = Math.Sqrt(1.0 - zcosil * zcosil);
        double zsinhl = 0.089683511 * stem / zsinil;
        double zcoshl = Math.Sqrt(1.0 - zsinhl * zsinhl);
        double c = 4.7199672 + 0.22997150 * day;
        double gam = 5.8351514 + 0.0019443680 * day;
        // Atan2 keeps the quadrant of the angle, which a plain arctangent of the ratio would lose.
        double zx = Math.Atan2(0.39785416 * stem / zsinil, zcoshl * ctem + 0.91744867 * zsinhl * stem);
        zx = gam + zx - xnodce;

        // The sun's orientation comes from constants, and its node is taken as zero, so the
        // satellite's node cosine and sine pass in unchanged.
        sun = Terms(ZCOSGS, ZSINGS, ZCOSIS, ZSINIS, cosq, sinq, C1SS, ZNS, ZES, Mod2Pi(6.2565837 + 0.017201977 * day));
        // For the moon, the angle-difference identities give the cosine and sine of the
        // satellite's node minus the moon's node.
        moon = Terms(Math.Cos(zx), Math.Sin(zx), zcosil, zsinil, zcoshl * cosq + zsinhl * sinq, sinq * zcoshl - cosq * zsinhl,
            C1L, ZNL, ZEL, Mod2Pi(c - gam));
        sse = sun.Se + moon.Se;
        ssi = sun.Si + moon.Si;
        ssl = sun.Sl + moon.Sl;
        // The node rates are divided by sinio here, and ssg removes cosio times that rate from the
        // perigee rate.
        ssh = NodeRate(sun.Sh) + NodeRate(moon.Sh);
        ssg = sun.Sgh - cosio * NodeRate(sun.Sh) + moon.Sgh - cosio * NodeRate(moon.Sh);

        ThirdBody Terms(double zcosg, double zsing, double zcosi, double zsini, double zcosh, double zsinh,
            double cc, double zn, double ze, double zmo)
        {
            // a1 to a10 combine the body's orbit orientation with the satellite's inclination, and
            // x1 to x8 further turn these by the satellite's argument of perigee.
            double a1 = zcosg * zcosh + zsing * zcosi * zsinh;
            double a3 = -zsing * zcosh + zcosg * zcosi * zsinh;
            double a7 = -zcosg * zsinh + zsing * zcosi * zcosh;
            double a8 = zsing * zsini;
            double a9 = zsing * zsinh + zcosg * zcosi * zcosh;
            double a10 = zcosg * zsini;
            double a2 = cosio * a7 + sinio * a8;
            double a4 = cosio * a9 + sinio * a10;
            double a5 = -sinio * a7 + cosio * a8;
            double a6 = -sinio * a9 + cosio * a10;
            double x1 = a1 * cosomo + a2 * sinomo;
            double x2 = a3 * cosomo + a4 * sinomo;
            double x3 = -a1 * sinomo + a2 * cosomo;
            double x4 = -a3 * sinomo + a4 * cosomo;
            double x5 = a5 * sinomo;
            double x6 = a6 * sinomo;
            double x7 = a5 * cosomo;
            double x8 = a6 * cosomo;
            double z31 = 12.0 * x1 * x1 - 3.0 * x3 * x3;
            double z32 = 24.0 * x1 * x2 - 6.0 * x3 * x4;
            double z33 = 12.0 * x2 * x2 - 3.0 * x4 * x4;
            double z1 = 3.0 * (a1 * a1 + a2 * a2) + z31 * eqsq;
            double z2 = 6.0 * (a1 * a3 + a2 * a4) + z32 * eqsq;
            double z3 = 3.0 * (a3 * a3 + a4 * a4) + z33 * eqsq;
            double z11 = -6.0 * a1 * a5 + eqsq * (-24.0 * x1 * x7 - 6.0 * x3 * x5);
            double z12 = -6.0 * (a1 * a6 + a3 * a5) + eqsq * (-24.0 * (x2 * x7 + x1 * x8) - 6.0 * (x3 * x6 + x4 * x5));
            double z13 = -6.0 * a3 * a6 + eqsq * (-24.0 * x2 * x8 - 6.0 * x4 * x6);
            double z21 = 6.0 * a2 * a5 + eqsq * (24.0 * x1 * x5 - 6.0 * x3 * x7);
            double z22 = 6.0 * (a4 * a5 + a2 * a6) + eqsq * (24.0 * (x2 * x5 + x1 * x6) - 6.0 * (x4 * x7 + x3 * x8));
            double z23 = 6.0 * a4 * a6 + eqsq * (24.0 * x2 * x6 - 6.0 * x4 * x8);
            // The z terms are doubled and given their bsq share only after z11 to z23 have read
            // the undoubled values.
            z1 = z1 + z1 + bsq * z31;
            z2 = z2 + z2 + bsq * z32;
            z3 = z3 + z3 + bsq * z33;
            // s3 scales the body's constant cc by the satellite's mean motion, and the other s
            // terms derive from it.
            double s3 = cc / xnodp;
            double s2 = -0.5 * s3 / rteqsq;
            double s4 = s3 * rteqsq;
            double s1 = -15.0 * es.EO * s4;
            double s5 = x1 * x3 + x2 * x4;
            double s6 = x2 * x3 + x1 * x4;
            double s7 = x2 * x4 - x1 * x3;
            return new ThirdBody
            {
                Zmo = zmo, Zn = zn, Ze = ze,
                Se = s1 * zn * s5,
                Si = s2 * zn * (z11 + z13),
                Sl = -zn * s3 * (z1 + z3 - 14.0 - 6.0 * eqsq),
                Sgh = s4 * zn * (z31 + z33 - 6.0),
                // Below 3 degrees of inclination the node rate is left out.
                Sh = es.XINCL < 5.2359877E-2 ? 0.0 : -zn * s2 * (z21 + z23),
                E2 = 2.0 * s1 * s6,
                E3 = 2.0 * s1 * s7,
                I2 = 2.0 * s2 * z12,
                I3 = 2.0 * s2 * (z13 - z11),
                L2 = -2.0 * s3 * z2,
                L3 = -2.0 * s3 * (z3 - z1),
                L4 = -2.0 * s3 * (-21.0 - 9.0 * eqsq) * ze,
                Gh2 = 2.0 * s4 * z32,
                Gh3 = 2.0 * s4 * (z33 - z31),
                Gh4 = -18.0 * s4 * ze,
                H2 = -2.0 * s2 * z22,
                H3 = -2.0 * s2 * (z23 - z21),
            };
        }

        // A zero rate comes back unchanged, so an orbit below 3 degrees never divides by its small
        // sinio here.
        double NodeRate(double sh) => sh == 0.0 ? 0.0 : sh / sinio;

        // Geopotential resonance of synchronous and of eccentric 12-hour orbits.
        double aqnv = 1.0 / aodp;
        // Both resonant branches assign bfact, and the non-resonant branch returns before bfact is
        // read.
        double bfact;
        // A mean motion strictly between the two bounds selects the synchronous case.
        if (xnodp < 0.0052359877 && xnodp > 0.0034906585)
        {
            resonant = synchronous = true;
            double g200 = 1.0 + eqsq * (-2.5 + 0.8125 * eqsq);
            double g310 = 1.0 + 2.0 * eqsq;
            double g300 = 1.0 + eqsq * (-6.0 + 6.60937 * eqsq);
            double f220 = 0.75 * (1.0 + cosio) * (1.0 + cosio);
            double f311 = 0.9375 * sinio * sinio * (1.0 + 3.0 * cosio) - 0.75 * (1.0 + cosio);
            double f330 = 1.0 + cosio;
            f330 = 1.875 * f330 * f330 * f330;
            // d is the common factor of all three synchronous coefficients; del1 and del3 take one
            // more factor aqnv than del2.
            double d = 3.0 * xnodp * xnodp * aqnv * aqnv;
            del2 = 2.0 * d * f220 * g200 * Q22;
            del3 = 3.0 * d * f330 * g300 * Q33 * aqnv;
            del1 = d * f311 * g310 * Q31 * aqnv;
            // xlamo is a mean longitude measured from the Greenwich meridian, and bfact is its
            // rate: the secular rates less THDT, the rate at which the Greenwich angle grows.
            xlamo = es.XMO + es.XNODEO + es.OMEGAO - thgr;
            bfact = xmdot + omgdot + xnodot - THDT + ssl + ssg + ssh;
        }
        else if (xnodp >= 8.26E-3 && xnodp <= 9.24E-3 && es.EO >= 0.5)
        {
            resonant = true;
            double eq = es.EO;
            double eoc = eq * eqsq;
            double g201 = -0.306 - (eq - 0.64) * 0.440;
            double g211, g310, g322, g410, g422, g520, g521, g532, g533;
            // The g terms are polynomial fits in eccentricity that switch at 0.65 and 0.715, and
            // the last three at 0.7.
            if (eq <= 0.65)
            {
                g211 = 3.616 - 13.247 * eq + 16.290 * eqsq;
                g310 = -19.302 + 117.390 * eq - 228.419 * eqsq + 156.591 * eoc;
                g322 = -18.9068 + 109.7927 * eq - 214.6334 * eqsq + 146.5816 * eoc;
                g410 = -41.122 + 242.694 * eq - 471.094 * eqsq + 313.953 * eoc;
                g422 = -146.407 + 841.880 * eq - 1629.014 * eqsq + 1083.435 * eoc;
                g520 = -532.114 + 3017.977 * eq - 5740.0 * eqsq + 3708.276 * eoc;
            }
            else
            {
                g211 = -72.099 + 331.819 * eq - 508.738 * eqsq + 266.724 * eoc;
                g310 = -346.844 + 1582.851 * eq - 2415.925 * eqsq + 1246.113 * eoc;
                g322 = -342.585 + 1554.908 * eq - 2366.899 * eqsq + 1215.972 * eoc;
                g410 = -1052.797 + 4758.686 * eq - 7193.992 * eqsq + 3651.957 * eoc;
                g422 = -3581.69 + 16178.11 * eq - 24462.77 * eqsq + 12422.52 * eoc;
                g520 = eq <= 0.715
                    ? 1464.74 - 4664.75 * eq + 3763.64 * eqsq
                    : -5149.66 + 29936.92 * eq - 54087.36 * eqsq + 31324.56 * eoc;
            }

            if (eq < 0.7)
            {
                g533 = -919.2277 + 4988.61 * eq - 9064.77 * eqsq + 5542.21 * eoc;
                g521 = -822.71072 + 4568.6173 * eq - 8491.4146 * eqsq + 5337.524 * eoc;
                g532 = -853.666 + 4690.25 * eq - 8624.77 * eqsq + 5341.4 * eoc;
            }
            else
            {
                g533 = -37995.78 + 161616.52 * eq - 229838.2 * eqsq + 109377.94 * eoc;
                g521 = -51752.104 + 218913.95 * eq - 309468.16 * eqsq + 146349.42 * eoc;
                g532 = -40023.88 + 170470.89 * eq - 242699.48 * eqsq + 115605.82 * eoc;
            }

            double sini2 = sinio * sinio;
            double f220 = 0.75 * (1.0 + 2.0 * cosio + cosq2);
            double f221 = 1.5 * sini2;
            double f321 = 1.875 * sinio * (1.0 - 2.0 * cosio - 3.0 * cosq2);
            double f322 = -1.875 * sinio * (1.0 + 2.0 * cosio - 3.0 * cosq2);
            double f441 = 35.0 * sini2 * f220;
            double f442 = 39.3750 * sini2 * sini2;
            double f522 = 9.84375 * sinio * (sini2 * (1.0 - 2.0 * cosio - 5.0 * cosq2)
                          + 0.33333333 * (-2.0 + 4.0 * cosio + 6.0 * cosq2));
            double f523 = sinio * (4.92187512 * sini2 * (-2.0 - 4.0 * cosio + 10.0 * cosq2)
                          + 6.56250012 * (1.0 + 2.0 * cosio - 3.0 * cosq2));
            double f542 = 29.53125 * sinio * (2.0 - 8.0 * cosio + cosq2 * (-12.0 + 8.0 * cosio + 10.0 * cosq2));
            double f543 = 29.53125 * sinio * (-2.0 - 8.0 * cosio + cosq2 * (12.0 + 8.0 * cosio - 10.0 * cosq2));
            // temp1 gains one factor aqnv per degree of the term, from the second degree to the
            // fifth.
            double temp1 = 3.0 * xnodp * xnodp * aqnv * aqnv;
            double temp = temp1 * ROOT22;
            d2201 = temp * f220 * g201;
            d2211 = temp * f221 * g211;
            temp1 *= aqnv;
            temp = temp1 * ROOT32;
            d3210 = temp * f321 * g310;
            d3222 = temp * f322 * g322;
            temp1 *= aqnv;
            temp = 2.0 * temp1 * ROOT44;
            d4410 = temp * f441 * g410;
            d4422 = temp * f442 * g422;
            temp1 *= aqnv;
            temp = temp1 * ROOT52;
            d5220 = temp * f522 * g520;
            d5232 = temp * f523 * g532;
            temp = 2.0 * temp1 * ROOT54;
            d5421 = temp * f542 * g521;
            d5433 = temp * f543 * g533;
            // This angle uses twice the node and twice the Greenwich angle, and bfact below is its
            // matching rate.
            xlamo = es.XMO + es.XNODEO + es.XNODEO - thgr - thgr;
            bfact = xmdot + xnodot + xnodot - THDT - THDT + ssl + ssh + ssh;
        }
        else
        {
            // Non-resonant orbits stop here and leave xfact at zero.
            return;
        }

        // xfact makes the integrator's rate xni + xfact equal bfact at the epoch, where xni starts
        // at xnodp.
        xfact = bfact - xnodp;
    }

    /// <param name="tsince">Minutes since the element epoch.</param>
    public override OrbitalState propagate(double tsince)
    {
        // Secular gravity and atmospheric drag, then the secular sun and moon terms.
        double xmdf = es.XMO + xmdot * tsince + ssl * tsince;
        double omgadf = es.OMEGAO + omgdot * tsince + ssg * tsince;
        double tsq = tsince * tsince;
        // xnodcf·t² adds the drag term of the node.
        double xnode = es.XNODEO + xnodot * tsince + xnodcf * tsq + ssh * tsince;
        double tempa = 1.0 - c1 * tsince;
        double tempe = es.BSTAR * c4 * tsince;
        double templ = t2cof * tsq;
        // Eccentricity and inclination drift linearly at the combined sun and moon rates.
        double em = es.EO + sse * tsince;
        double xinc = es.XINCL + ssi * tsince;
        // A negative inclination is made positive with the node moved by π and the perigee by −π,
        // which describes the same orbit.
        if (xinc < 0.0)
        {
            xinc = -xinc;
            xnode += Math.PI;
            omgadf -= Math.PI;
        }

        double xn = xnodp;
        if (resonant)
        {
            // Resonance replaces xmdf with the resonant mean anomaly and sets xn; otherwise xn
            // keeps the epoch mean motion.
            Resonance(tsince, omgadf, xnode, ref xmdf, out xn);
        }

        // a follows from xn by Kepler's third law and shrinks with drag through tempa².
        double a = Math.Pow(C1.XKE / xn, C1.TOTHRD) * tempa * tempa;
        double e = em - tempe;
        double xmam = xmdf + xnodp * templ;

        // Long period sun and moon periodics.
        double pe = 0, pinc = 0, pl = 0, pgh = 0, ph = 0;
        // Both bodies add into the zeroed totals.
        sun.AddPeriodics(tsince, ref pe, ref pinc, ref pl, ref pgh, ref ph);
        moon.AddPeriodics(tsince, ref pe, ref pinc, ref pl, ref pgh, ref ph);
        // sinis and cosis are taken before pinc is added, because the low-inclination branch needs
        // the unperturbed inclination.
        double sinis = Math.Sin(xinc);
        double cosis = Math.Cos(xinc);
        xinc += pinc;
        e += pe;
        // Above 0.2 radians of epoch inclination the periodics are added to the elements directly;
        // below it the node is rebuilt from a vector, and that branch never divides by sinio.
        if (es.XINCL >= 0.2)
        {
            ph /= sinio;
            omgadf += pgh - cosio * ph;
            xnode += ph;
            xmam += pl;
        }
        else
        {
            // Lyddane's form for low inclinations; the new node is taken on the side of the old one.
            double sinok = Math.Sin(xnode);
            double cosok = Math.Cos(xnode);
            // alfdp and betdp are the perturbed node vector's components, sin(i)·sin(Ω) and
            // sin(i)·cos(Ω) to first order.
            double alfdp = sinis * sinok + ph * cosok + pinc * cosis * sinok;
            double betdp = sinis * cosok - ph * sinok + pinc * cosis * cosok;
            double xls = xmam + omgadf + cosis * xnode + pl + pgh - pinc * xnode * sinis;
            double oldNode = xnode;
            xnode = Math.Atan2(alfdp, betdp);
            // Atan2 returns an angle in (−π, π], and adding the nearest multiple of 2π keeps the
            // node continuous: an old node of 6.2 and a result of −0.1 give Round(1.003) = 1, so
            // the node becomes about 6.183.
            xnode += TWOPI * Math.Round((oldNode - xnode) / TWOPI);
            xmam += pl;
            // The perigee is recovered from the perturbed mean longitude xls once the node and the
            // mean anomaly are set.
            omgadf = xls - xmam - Math.Cos(xinc) * xnode;
        }

        // The fifth argument is the mean longitude: mean anomaly plus perigee plus node.
        return Periodics(a, e, omgadf, xnode, xmam + omgadf + xnode, xinc);
    }

    /// <summary>
    /// Integrates mean motion and mean longitude of a resonant orbit from the epoch in steps of
    /// 720 minutes, and gives the mean anomaly and mean motion at tsince.
    /// </summary>
    private void Resonance(double tsince, double omgasm, double xnodes, ref double xll, out double xn)
    {
        // Each call restarts from the epoch values, so no state carries over between calls.
        double xli = xlamo;
        double xni = xnodp;
        double atime = 0.0;
        double delt = tsince >= 0.0 ? STEP : -STEP;
        double xldot, xndot, xnddt;
        while (true)
        {
            if (synchronous)
            {
                xndot = del1 * Math.Sin(xli - FASX2) + del2 * Math.Sin(2.0 * (xli - FASX4)) + del3 * Math.Sin(3.0 * (xli - FASX6));
                xnddt = del1 * Math.Cos(xli - FASX2) + 2.0 * del2 * Math.Cos(2.0 * (xli - FASX4))
                        + 3.0 * del3 * Math.Cos(3.0 * (xli - FASX6));
            }
            else
            {
                // xomi is the argument of perigee advanced to the integrator's time atime.
                double xomi = es.OMEGAO + omgdot * atime;
                double x2omi = xomi + xomi;
                double x2li = xli + xli;
                xndot = d2201 * Math.Sin(x2omi + xli - G22) + d2211 * Math.Sin(xli - G22)
                        + d3210 * Math.Sin(xomi + xli - G32) + d3222 * Math.Sin(-xomi + xli - G32)
                        + d4410 * Math.Sin(x2omi + x2li - G44) + d4422 * Math.Sin(x2li - G44)
                        + d5220 * Math.Sin(xomi + xli - G52) + d5232 * Math.Sin(-xomi + xli - G52)
                        + d5421 * Math.Sin(xomi + x2li - G54) + d5433 * Math.Sin(-xomi + x2li - G54);
                xnddt = d2201 * Math.Cos(x2omi + xli - G22) + d2211 * Math.Cos(xli - G22)
                        + d3210 * Math.Cos(xomi + xli - G32) + d3222 * Math.Cos(-xomi + xli - G32)
                        + d5220 * Math.Cos(xomi + xli - G52) + d5232 * Math.Cos(-xomi + xli - G52)
                        + 2.0 * (d4410 * Math.Cos(x2omi + x2li - G44) + d4422 * Math.Cos(x2li - G44)
                                 + d5421 * Math.Cos(xomi + x2li - G54) + d5433 * Math.Cos(-xomi + x2li - G54));
            }

            xldot = xni + xfact;
            // Multiplying by xldot turns the derivative with respect to xli into a time
            // derivative.
            xnddt *= xldot;
            // The loop stops once tsince is less than one step away: tsince 1500 steps to atime
            // 1440 and leaves ft = 60, and tsince −1000 steps once to −720 and leaves ft = −280.
            if (Math.Abs(tsince - atime) < STEP)
            {
                break;
            }

            // This is a second-order Taylor step; STEP2 is positive in either direction because
            // the step is squared.
            xli += xldot * delt + xndot * STEP2;
            xni += xndot * delt + xnddt * STEP2;
            atime += delt;
        }

        double ft = tsince - atime;
        // The remaining time ft is covered by the same Taylor form without another pass of the
        // loop.
        xn = xni + xndot * ft + xnddt * ft * ft * 0.5;
        double xl = xli + xldot * ft + xndot * ft * ft * 0.5;
        // temp is the Greenwich angle at tsince minus the node.
        double temp = -xnodes + thgr + tsince * THDT;
        // This undoes the xlamo definitions: the synchronous angle loses perigee and node and
        // gains the Greenwich angle once, and the 12-hour angle adds temp twice.
        xll = synchronous ? xl - omgasm + temp : xl + temp + temp;
    }

    private static double Mod2Pi(double x)
    {
        // C#'s % keeps the sign of the dividend, so a negative remainder gets 2π added: −1 becomes
        // about 5.283.
        x %= TWOPI;
        return x < 0.0 ? x + TWOPI : x;
    }

    public override string getName()
    {
        return "SDP4";
    }

    public override bool isDeep()
    {
        return true;
    }
}
