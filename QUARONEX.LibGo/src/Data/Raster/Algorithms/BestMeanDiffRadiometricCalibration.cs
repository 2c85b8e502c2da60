/*
 * Estimates one additive offset per band that maps image pixel values onto reference values.
 * AddSample stores each pixel/reference pair and accumulates the reference-minus-pixel sum per
 * band. ProcessSamples must then be called to set Diff: it takes the mean offset, ranks the
 * samples by their error under that offset, and averages the offset again over only the best
 * fraction, which drops outlying pairs. Calibrate, GetValueAdjustments and
 * GetBandTransferFunctions all read the resulting Diff.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public class BestMeanDiffRadiometricCalibration : IRadiometricCalibrations
    {
        private readonly List<double>[] pixelVals;
        private readonly List<double>[] referencePixelVals;
        private readonly double[] diffSum;

        public int BandCount { get; }
        /// <summary>
        /// Taken from band 0; AddSample appends to every band, so all bands hold the same count.
        /// </summary>
        public int SampleCount => this.pixelVals[0].Count;

        public BestMeanDiffRadiometricCalibration(int bandCount, int approxSampleCount)
        {
            this.BandCount = bandCount;
            this.Diff = new double[bandCount];
            this.diffSum = new double[bandCount];
            this.pixelVals = new List<double>[bandCount];
            this.referencePixelVals = new List<double>[bandCount];
            for (int i = 0; i < bandCount; i++)
            {
                // Reserves 1.5 times the expected count, so 1000 expected samples reserve 1500 per
                // band.
                this.pixelVals[i] = new List<double>((int)(approxSampleCount * 1.5));
                this.referencePixelVals[i] = new List<double>((int)(approxSampleCount * 1.5));
            }
        }
        public double[] Diff { get; }

        public void AddSample(double[] pixelVal, double[] referencePixelVal)
        {
            for (int b = 0; b < BandCount; b++)
            {
                var v = pixelVal[b];
                var r = referencePixelVal[b];
                this.pixelVals[b].Add(v);
                this.referencePixelVals[b].Add(r);
                // Running sum of reference minus pixel; divided by the sample count, it gives the
                // mean offset.
                this.diffSum[b] += r - v;
            }
        }

        /// <summary>
        /// sampleFactor is the fraction of best samples kept. For example, 100 samples with 0.3
        /// keep the 30 with the smallest error. A factor of 0 gives keptCount 0 and a NaN offset. With no
        /// samples, Diff stays zero.
        /// </summary>
        public void ProcessSamples(ProcessInfo processInfo, double sampleFactor)
        {
            if (this.SampleCount == 0)
            {
                return;
            }
            for (int b = 0; b < BandCount; b++)
            {
                int c = this.SampleCount;
                // Calibrate uses this provisional mean, so the errors below are measured against
                // it.
                this.Diff[b] = this.diffSum[b] / c;
                double[] bestDiffs = new double[c];
                DVector2[] l = new DVector2[c];

                List<double> bpix = this.pixelVals[b];
                List<double> bref = this.referencePixelVals[b];

                for (int i = 0; i < c; i++)
                {
                    var v = bpix[i];
                    var r = bref[i];
                    l[i] = new DVector2(v, r);
                    bestDiffs[i] = Math.Abs(this.Calibrate(b, v) - r);
                }


                // Sorts the pairs in l by their error, smallest first. For example, offsets 1, 2,
                // 3 and 10 have mean 4 and errors 3, 2, 1 and 6; with sampleFactor 0.5, the two
                // best, offsets 3 and 2, give Diff 2.5.
                Array.Sort(bestDiffs, l);

                int keptCount = (int)Math.Ceiling(bestDiffs.Length * sampleFactor);
                this.diffSum[b] = 0;
                for (int i = 0; i < keptCount; i++)
                {
                    this.diffSum[b] += l[i].Y - l[i].X;
                }
                this.Diff[b] = this.diffSum[b] / keptCount;
            }
        }
        public double Calibrate(int band, double pixelVal)
        {
            return pixelVal + Diff[band];
        }

        public IValueAdjustment[] GetValueAdjustments()
        {
            // Builds one adjustment per band from 1 and that band's offset.
            return this.Diff.Select(p => (IValueAdjustment)new ScaleOffset(1, p)).ToArray();
        }

        public BandTransferFunction[] GetBandTransferFunctions(double targetMin, double targetMax)
        {
            // Maps the raw value targetMin - p to 0 and targetMax - p to 1; these are the raw
            // values whose calibrated value is targetMin or targetMax.
            return this.Diff.Select(p => new BandTransferFunction(new DVector2(targetMin - p, 0), new DVector2(targetMax - p, 1))).ToArray();
        }
    }


}
