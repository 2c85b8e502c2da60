/*
 * Computes dilution-of-precision values for each epoch in a set of propagated satellite points.
 * The public method groups the points by Julian day value and drops satellites that are obstructed
 * under the elevation mask. For every combination of four remaining satellites it calls the
 * private geometry routine, keeping the smallest value of each DOP kind separately. Epochs run in
 * parallel into a concurrent bag and are sorted by time at the end. An epoch with fewer than four
 * visible satellites adds no entry.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers
{
    public static class DOPHelpers
    {
        /// <summary>
        /// Works out GDOP, PDOP, HDOP, VDOP and TDOP for one set of four line-of-sight vectors by
        /// inverting the normal matrix of the geometry matrix. The vertical term is read from index
        /// 2, so the vectors are expected with the third axis pointing up. A zero-length vector
        /// gives 0/0, which fills its row with NaN.
        /// </summary>
        static void calculateDopValues(DVector3 tarToSat1, DVector3 tarToSat2, DVector3 tarToSat3, DVector3 tarToSat4, out double gDop, out double pDop,
            out double hDop, out double vDop, out double tDop)
        {
            double tDopLocal;
            double vDopLocal;
            double hDopLocal;
            double pDopLocal;
            double gDopLocal;

            // Each row holds the unit line-of-sight vector, followed by 1 in the clock column.
            var aS = new DenseMatrix(4, 4);
            aS[0, 0] = tarToSat1.X / tarToSat1.Length();
            aS[0, 1] = tarToSat1.Y / tarToSat1.Length();
            aS[0, 2] = tarToSat1.Z / tarToSat1.Length();
            aS[0, 3] = 1;

            aS[1, 0] = tarToSat2.X / tarToSat2.Length();
            aS[1, 1] = tarToSat2.Y / tarToSat2.Length();
            aS[1, 2] = tarToSat2.Z / tarToSat2.Length();
            aS[1, 3] = 1;

            aS[2, 0] = tarToSat3.X / tarToSat3.Length();
            aS[2, 1] = tarToSat3.Y / tarToSat3.Length();
            aS[2, 2] = tarToSat3.Z / tarToSat3.Length();
            aS[2, 3] = 1;

            aS[3, 0] = tarToSat4.X / tarToSat4.Length();
            aS[3, 1] = tarToSat4.Y / tarToSat4.Length();
            aS[3, 2] = tarToSat4.Z / tarToSat4.Length();
            aS[3, 3] = 1;

            var aSt = aS.Transpose();

            var aSTA = aSt.Multiply(aS);

            // Diagonal entries 0 and 1 feed the horizontal term, entry 2 the vertical term and
            // entry 3 the time term.
            var sVar = aSTA.Inverse();

            tDopLocal = Math.Sqrt(sVar[3, 3]);

            vDopLocal = Math.Sqrt(sVar[2, 2]);

            hDopLocal = Math.Sqrt(sVar[0, 0] + sVar[1, 1]);

            // PDOP is the square root of the first three diagonal entries summed. For a diagonal
            // of 1, 1, 2 and 0.5: HDOP ≈ 1.414, VDOP ≈ 1.414, PDOP = 2, TDOP ≈ 0.707 and GDOP =
            // √4.5 ≈ 2.121.
            pDopLocal = Math.Sqrt(hDopLocal * hDopLocal + vDopLocal * vDopLocal);

            gDopLocal = Math.Sqrt(pDopLocal * pDopLocal + tDopLocal * tDopLocal);

            tDop = tDopLocal;
            vDop = vDopLocal;
            hDop = hDopLocal;
            pDop = pDopLocal;
            gDop = gDopLocal;
        }

        public static List<DopValue> CalculateDopValuesForVisibleSatellites(ProcessInfo processInfo,
            IEnumerable<SopPoint> points, double[] minElevationAngles)
        {
            var unsortedDops = new ConcurrentBag<DopValue>();
            // Points fall into the same epoch only when their JulianDays doubles are exactly
            // equal.
            var popTime = points.GroupBy(p => p.TimeJulian.JulianDays).OrderBy(p => p.Key).ToList();

            // Each finished epoch adds an equal share, so progress reaches 1 once all epochs are
            // done.
            var progressStep = 1 / (double) popTime.Count;

            using var progressBar = processInfo.Pbc?.Create(ResLibGoDataStrings.Computing_DOP_values,
                ProgressStyle.Continuous);

            Parallel.ForEach(popTime, processInfo.CreateParallelOptions(), time =>
            {
                // The minima start at 10, so a value above 10 for every combination is reported as
                // 10.
                var pdop = 10d;
                var tDop = 10d;
                var vDop = 10d;
                var hDop = 10d;
                var gDop = 10d;
                var minPDop = 10d;
                var minTDop = 10d;
                var minVDop = 10d;
                var minHDop = 10d;
                var minGDop = 10d;

                var visSatellites = new List<SopPoint>();

                foreach (var satPos in time)
                {
                    // A null result from the obstruction test counts as not obstructed, so that
                    // satellite is kept as visible.
                    if (!(SatelliteOrbitPropagation.IsObstructed(satPos.TargetAzimuth, satPos.TargetElevation, minElevationAngles) ?? false))
                        visSatellites.Add(satPos);
                }

                if (visSatellites.Count >= 4)
                {
                    // The strictly increasing indices j < k < l < m visit each unordered
                    // four-satellite set once. With 8 visible satellites that is C(8,4) = 70
                    // calls.
                    for (var j = 0; j < visSatellites.Count - 3; j++)
                    {
                        for (var k = j + 1; k < visSatellites.Count - 2; k++)
                        {
                            for (var l = k + 1; l < visSatellites.Count - 1; l++)
                            {
                                for (var m = l + 1; m < visSatellites.Count; m++)
                                {
                                    calculateDopValues(visSatellites[j].TopoHorizonInfo.TargetToSatelliteInTopoHorizonSystem,
                                        visSatellites[k].TopoHorizonInfo.TargetToSatelliteInTopoHorizonSystem,
                                        visSatellites[l].TopoHorizonInfo.TargetToSatelliteInTopoHorizonSystem,
                                        visSatellites[m].TopoHorizonInfo.TargetToSatelliteInTopoHorizonSystem,
                                        out gDop, out pdop, out hDop, out vDop, out tDop);

                                    // The five minima are tracked independently, so they may come
                                    // from different sets. The reported GDOP can therefore differ
                                    // from √(PDOP² + TDOP²).
                                    if (tDop < minTDop)
                                        minTDop = tDop;

                                    if (vDop < minVDop)
                                        minVDop = vDop;

                                    if (hDop < minHDop)
                                        minHDop = hDop;

                                    if (pdop < minPDop)
                                        minPDop = pdop;

                                    if (gDop < minGDop)
                                        minGDop = gDop;
                                }
                            }
                        }
                    }

                    // The epoch time is taken from the first visible satellite, and the count is
                    // the number of visible satellites.
                    unsortedDops.Add(new DopValue(visSatellites[0].Time, visSatellites.Count, minGDop, minPDop, minHDop, minVDop, minTDop));
                }

                processInfo.ThrowIfCancellationRequested();
                progressBar?.IncrementProgress(progressStep);
            });

            // Sorting puts back the time order that parallel insertion into the bag does not keep.
            return unsortedDops.OrderBy(d => d.Time).ToList();
        }
    }
}
