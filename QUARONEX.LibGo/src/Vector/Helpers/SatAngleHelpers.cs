/*
 * Converts between satellite and target viewing angles, with all angles in degrees except in
 * ResolutionFromOffNadir. The Earth is treated as a sphere, and the off-nadir/incidence pair is
 * related by the law of sines with satellite height h. Azimuth helpers flip a direction by 180° to
 * switch between satellite and target views.
 */
using System;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static class SatAngleHelpers
    {
        /// <summary>
        /// Incidence is asin((Re + h) / Re * sin(ona)), and the elevation is 90 minus that. ona=0
        /// gives 90. An asin argument above 1 makes Math.Asin return NaN.
        /// </summary>
        public static double SatElFromOffNadir(double ona, double h)
        {
            if (ona == 90) return 0;
            const double Re = 6378137.0;
            ona = Math.Abs(ona) * Math.PI / 180;
            var inc = Math.Asin((Re + h) / Re * Math.Sin(ona));
            inc = inc * 180 / Math.PI;
            return 90 - inc;
        }

        public static double SatElFromIncidence(double incidence)
        {
            return 90 - Math.Abs(incidence);
        }

        public static double AverageSatAzFromTarAz(double avTarAz, double minTarAz, double maxTarAz)
        {
            return FlipAz(AverageTarAz(avTarAz, minTarAz, maxTarAz));
        }

        /// <summary>
        /// Each signed incidence is turned into the cotangent of its complement, so its sign
        /// carries into the atan2 quadrant. The resulting direction relative to the scan line is
        /// subtracted from the scan-line azimuth, and the result is not normalised to 0..360.
        /// </summary>
        public static double SatAzFromIncidence(double incidenceAlongTrack, double incidenceAcrossTrack, double azimuthScanLine)
        {
            var alongTrackPositive = incidenceAlongTrack >= 0;
            var acrossTrackPositive = incidenceAcrossTrack >= 0;
            incidenceAlongTrack = 90 - Math.Abs(incidenceAlongTrack);
            incidenceAcrossTrack = 90 - Math.Abs(incidenceAcrossTrack);
            var cotAlongTrack = 1 / Math.Tan(GeometryHelpers.DegreeToRadian(incidenceAlongTrack));
            var cotAcrossTrack = 1 / Math.Tan(GeometryHelpers.DegreeToRadian(incidenceAcrossTrack));
            if (!alongTrackPositive) cotAlongTrack = -cotAlongTrack;
            if (!acrossTrackPositive) cotAcrossTrack = -cotAcrossTrack;
            var incDirection = GeometryHelpers.RadianToDegree(Math.Atan2(cotAcrossTrack, cotAlongTrack));
            return azimuthScanLine - incDirection;
        }

        public static double SatAzFromIncidenceSign(double incidence)
        {
            return FlipAz(TarAzFromIncidenceSign(incidence));
        }

        public static double SatAzFromOffNadirSign(double ona)
        {
            return FlipAz(TarAzFromOffNadirSign(ona));
        }

        public static double OffNadirFromTarEl(double tarEl, double h)
        {
            var inc = 90 - Math.Abs(tarEl);
            return OffNadirFromIncidence(inc, h);
        }

        /// <summary>
        /// This inverts SatElFromOffNadir's relation: ona = asin(sin(incidence) * Re / (Re + h)).
        /// Incidence 0 gives 0.
        /// </summary>
        public static double OffNadirFromIncidence(double incidence, double h)
        {
            const double Re = 6378137.0;
            incidence = Math.Abs(incidence) * Math.PI / 180;
            var ona = Math.Asin(Math.Sin(incidence) * Re / (Re + h));
            ona = ona * 180 / Math.PI;
            return ona;
        }

        public static double AverageTarAz(double avTarAz, double minTarAz, double maxTarAz)
        {
            // A spread over 180° means the range wraps past north, so the mean is taken across
            // 0/360. min 20 with max 350 gives (350 - 360 + 20) / 2 = 5. Otherwise avTarAz is
            // returned as given.
            if (maxTarAz - minTarAz > 180)
            {
                avTarAz = (maxTarAz - 360 + minTarAz) / 2;
                if (avTarAz < 0) avTarAz += 360;
            }
            return avTarAz;
        }

        public static double TarAzFromIncidence(double incidenceAlongTrack, double incidenceAcrossTrack, double azimuthScanLine)
        {
            return FlipAz(SatAzFromIncidence(incidenceAlongTrack, incidenceAcrossTrack, azimuthScanLine));
        }

        public static double FlipAz(double az)
        {
            while (az < 0) az += 360;
            while (az > 360) az -= 360;
            if (az < 180) az = 180 + az;
            else az -= 180;
            return az;
        }

        public static double TarAzFromIncidenceSign(double incidence)
        {
            // Zero counts as non-positive and gets the second azimuth.
            if (incidence > 0)
                return 280;
            else
                return 100;
        }

        public static double TarAzFromOffNadirSign(double ona)
        {
            if (ona > 0)
                return 260;
            else
                return 80;
        }

        public static double MeanSatElFromIncidence(double mininc, double maxinc)
        {
            return SatElFromIncidence((Math.Abs(mininc) + Math.Abs(maxinc)) / 2);
        }

        public static double MeanOffNadirFromIncidence(double mininc, double maxinc, double h)
        {
            return OffNadirFromIncidence((Math.Abs(mininc) + Math.Abs(maxinc)) / 2, h);
        }

        public static double ResolutionFromOffNadir(double ona, double ifov, double hSat)
        {
            // ona goes straight into Math.Sin and Math.Cos, so it is read as radians here. At ona
            // 0 the result reduces to hSat * ifov. Negative results or results above 9999 become
            // 9999.
            if (ifov == 0) return 0;
            var Rhm = 6367450.0;
            var dire = Math.Sin(ona);
            var Alpha = 1 + hSat / Rhm;
            var ACosTheta = Alpha * Math.Cos(ona);
            var Abasis = Math.Sqrt(Math.Abs(1 - Alpha * Alpha * dire * dire));
            var resemb = Rhm * (ACosTheta / Abasis - 1) * ifov;
            if (resemb < 0 || resemb > 9999)
                return 9999;
            return resemb;
        }
    }
}
