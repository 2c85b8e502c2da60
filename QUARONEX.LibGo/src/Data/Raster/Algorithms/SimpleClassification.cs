/*
 * Groups the pixels of a multi-band raster into classes with k-means or ISODATA clustering and
 * writes a one-band byte raster of class numbers plus a colour table. Every public method seeds a
 * Clusters set, then repeats passes in which each sample is added to its nearest cluster and every
 * cluster's mean is then recomputed. The plain variants sample the raster on a fixed pixel grid on
 * every pass, while the SC variants collect a fixed-size sample list once and reuse it. Each
 * method finishes by classifying every pixel against the final means. Cluster order defines class
 * numbers: class i+1 in the output raster matches colour entry i+1.
 */
using System;
using System.Collections.Generic;

using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Each entry point reports progress through the optional progress bar from ProcessInfo and checks
/// for cancellation between stages.
/// </summary>
public static class SimpleClassification
{
    /// <summary>
    /// K-means over a grid of pixels taken every sampleInterval pixels in both directions, for a
    /// fixed number of iterations with no early exit.
    /// </summary>
    public static DataRaster CreateKMeansClassifiction(
        ProcessInfo processInfo, DataRaster inputRaster, string filepath,
        int nClasses, int minClassSize, int sampleInterval, int iterations,
        RasterCreationOptions creationOptions,
        out UniqueValueColors uniqueValueColors)
    {
        if (sampleInterval < 1) sampleInterval = 1;
        // Only one pixel per sampleInterval² block is sampled, so the minimum class size in pixels
        // is scaled down to a sample count. For example, an interval of 3 turns 900 pixels into
        // 100 samples.
        minClassSize /= sampleInterval * sampleInterval;
        using (IProgressBar progress = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster,
            ProgressStyle.Continuous))
        {
            // Provides one share for seeding, one per iteration and one for classification, so
            // with 8 iterations each step adds 0.1 and the total reaches 1.
            double incProg = 1.0 / (iterations + 2);
            Clusters clusters = Clusters.CreateRandomClusters(inputRaster, nClasses);
            progress?.IncrementProgress(incProg);
            processInfo.ThrowIfCancellationRequested();
            using (RasterPixels inputPixels = inputRaster.GetPixels())
            {
                for (int i = 0; i < iterations; i++)
                {
                    // The sample pass fills each cluster's accumulators, and ApplyNewMean then
                    // turns them into new means, dropping clusters with fewer samples than
                    // minClassSize.
                    clusters.AddRasterSamples(inputPixels, sampleInterval);
                    clusters.ApplyNewMean(minClassSize);
                    progress?.IncrementProgress(incProg);
                    processInfo.ThrowIfCancellationRequested();
                }
                // Classification uses the full-resolution raster, not just the sampled grid.
                DataRaster retRaster = clusters.CreateClassification(processInfo, inputRaster, filepath, creationOptions);
                progress?.IncrementProgress(incProg);
                // Requested after classification, so the colours follow the same cluster order
                // that produced the class numbers.
                uniqueValueColors = clusters.GetUniqueValueColors();
                return retRaster;
            }
        }
    }

    /// <summary>
    /// Sampling Count Kmeans.
    /// Same as 'CreateKMeansClassifiction()'.
    /// Only differences are the sampling in the beginning and that it is faster.
    /// </summary>
    public static DataRaster CreateKMeansClassifictionSC(
        ProcessInfo processInfo, DataRaster inputRaster, string filepath,
        int nClasses, int minClassSize, int sampleCount, int iterations,
        RasterCreationOptions creationOptions,
        out UniqueValueColors uniqueValueColors)
    {
        int nBands = inputRaster.BandCount;
        double nodata = inputRaster.DoubleNoDataValue;
        using (IProgressBar progress = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster,
            ProgressStyle.Continuous))
        {
            using (RasterPixels inputPixels = inputRaster.GetPixels())
            {
                double incProg = 1 / 3.0;
                // Picks a square grid spacing so the grid holds at most about sampleCount points.
                // For example, 1000×800 pixels with sampleCount 10000 gives sqrt(80) ≈ 8.94, which
                // rounds up to 9 and yields 112×89 = 9968 points. If sampleCount exceeds the pixel
                // count, the spacing becomes 1.
                int step = (int)Math.Ceiling(Math.Sqrt((double)inputRaster.Width * inputRaster.Height / sampleCount));
                List<double[]> samples = new List<double[]>(sampleCount);
                for (int y = 0; y < inputRaster.Height; y += step)
                {
                    for (int x = 0; x < inputRaster.Width; x += step)
                    {
                        bool doAdd = true;
                        double[] pixelVals = new double[nBands];
                        for (int i = 0; i < nBands; i++)
                        {
                            double val = inputPixels[i].GetDouble(x, y);
                            // A pixel is dropped if any of its bands holds the NoData value.
                            if (val == nodata)
                            {
                                doAdd = false;
                                break;
                            }
                            pixelVals[i] = val;
                        }
                        if (doAdd)
                        {
                            samples.Add(pixelVals);
                        }
                    }
                }

                // minClassSize is compared to counts within this sample list without any scaling.
                Clusters clusters = Clusters.CreateClusters(samples, nClasses);
                progress?.IncrementProgress(incProg);
                processInfo.ThrowIfCancellationRequested();
                for (int i = 0; i < iterations; i++)
                {
                    clusters.AddSamples(samples);
                    // Stops early once a pass removes no cluster and leaves every mean unchanged.
                    if (!clusters.ApplyNewMean(minClassSize)) break;
                }
                progress?.IncrementProgress(incProg);
                processInfo.ThrowIfCancellationRequested();
                DataRaster retRaster = clusters.CreateClassification(processInfo, inputRaster, filepath, creationOptions);
                progress?.IncrementProgress(incProg);
                uniqueValueColors = clusters.GetUniqueValueColors();
                return retRaster;
            }
        }
    }

    /// <summary>
    /// ISODATA over a grid of sampled pixels: small clusters are removed and their samples
    /// reassigned, and the cluster count is adjusted by splitting when too few remain.
    /// </summary>
    public static DataRaster CreateIsodataClassifiction(
        ProcessInfo processInfo, DataRaster inputRaster, string filepath,
        int nClasses, int minClassSize, int sampleInterval, int iterations,
        RasterCreationOptions creationOptions,
        out UniqueValueColors uniqueValueColors)
    {
        if (sampleInterval < 1) sampleInterval = 1;
        minClassSize /= sampleInterval * sampleInterval;
        using (IProgressBar progress = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster,
            ProgressStyle.Continuous))
        {
            using (RasterPixels inputPixels = inputRaster.GetPixels())
            {
                double incProg = 1.0 / (iterations + 2);
                Clusters clusters = Clusters.CreateRandomClusters(inputRaster, nClasses);
                progress?.IncrementProgress(incProg);
                processInfo.ThrowIfCancellationRequested();
                for (int i = 0; i < iterations; i++)
                {
                    // The first pass only measures cluster sizes so that undersized clusters can
                    // be removed. The accumulators are then cleared and the samples assigned
                    // again, so that samples from removed clusters reach surviving clusters before
                    // the means are recomputed.
                    clusters.AddRasterSamples(inputPixels, sampleInterval);
                    clusters.RemoveSmallClusters(minClassSize);
                    clusters.ResetNewMean();
                    clusters.AddRasterSamples(inputPixels, sampleInterval);
                    clusters.ApplyNewMean(minClassSize);
                    // SplitWidest needs every cluster's stddev, and the ApplyNewMean just above
                    // has set it.
                    if (clusters.ClusterCount <= nClasses / 2)
                        clusters.SplitWidest();
                    else if (clusters.ClusterCount <= nClasses / 2)
                        clusters.MergeClosest();
                    progress?.IncrementProgress(incProg);
                    processInfo.ThrowIfCancellationRequested();
                }
                DataRaster retRaster = clusters.CreateClassification(processInfo, inputRaster, filepath, creationOptions);
                progress?.IncrementProgress(incProg);
                uniqueValueColors = clusters.GetUniqueValueColors();
                return retRaster;
            }
        }
    }

    /// <summary>
    /// Sampling Count Isodata.
    /// Same as 'CreateIsodataClassifiction()'.
    /// Only differences are the sampling in the beginning and that it is faster.
    /// </summary>
    public static DataRaster CreateIsodataClassifictionSC(
        ProcessInfo processInfo, DataRaster inputRaster, string filepath,
        int nClasses, int minClassSize, int sampleCount, int iterations,
        RasterCreationOptions creationOptions,
        out UniqueValueColors uniqueValueColors)
    {
        int nBands = inputRaster.BandCount;
        double nodata = inputRaster.DoubleNoDataValue;
        using (IProgressBar progress = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster,
            ProgressStyle.Continuous))
        {
            using (RasterPixels inputPixels = inputRaster.GetPixels())
            {
                double incProg = 1 / 3.0;
                int step = (int)Math.Ceiling(Math.Sqrt((double)inputRaster.Width * inputRaster.Height / sampleCount));
                List<double[]> samples = new List<double[]>(sampleCount);
                for (int y = 0; y < inputRaster.Height; y += step)
                {
                    for (int x = 0; x < inputRaster.Width; x += step)
                    {
                        bool doAdd = true;
                        double[] pixelVals = new double[nBands];
                        for (int i = 0; i < nBands; i++)
                        {
                            double val = inputPixels[i].GetDouble(x, y);
                            if (val == nodata)
                            {
                                doAdd = false;
                                break;
                            }
                            pixelVals[i] = val;
                        }
                        if (doAdd)
                        {
                            samples.Add(pixelVals);
                        }
                    }
                }

                Clusters clusters = Clusters.CreateClusters(samples, nClasses);
                progress?.IncrementProgress(incProg);
                processInfo.ThrowIfCancellationRequested();
                // At most one split or merge happens per iteration. For example, with nClasses 6
                // the widest cluster splits when 3 or fewer clusters remain, and the closest pair
                // merges when more than 12 remain.
                for (int i = 0; i < iterations; i++)
                {
                    clusters.AddSamples(samples);
                    clusters.RemoveSmallClusters(minClassSize);
                    clusters.ResetNewMean();
                    clusters.AddSamples(samples);
                    clusters.ApplyNewMean(minClassSize);
                    if (clusters.ClusterCount <= nClasses / 2)
                        clusters.SplitWidest();
                    else if (clusters.ClusterCount > nClasses * 2)
                        clusters.MergeClosest();
                }
                progress?.IncrementProgress(incProg);
                processInfo.ThrowIfCancellationRequested();
                DataRaster retRaster = clusters.CreateClassification(processInfo, inputRaster, filepath, creationOptions);
                progress?.IncrementProgress(incProg);
                uniqueValueColors = clusters.GetUniqueValueColors();
                return retRaster;
            }
        }
    }

    /// <summary>
    /// Holds the working cluster list. A cluster's position in the list, plus one, is its class
    /// number in the output raster and in the colour table.
    /// </summary>
    private class Clusters
    {
        public int ClusterCount => clusters.Count;

        private readonly List<Cluster> clusters = new List<Cluster>();

        /// <summary>
        /// Sorts the initial means by vector length, computed as sqrt of the sum of squares.
        /// Array.Sort(keys, items) reorders the mean array in place alongside the lengths, so class
        /// numbers start in ascending order of brightness. The arrays are held by reference, not
        /// copied.
        /// </summary>
        public Clusters(double[][] mean)
        {
            double[] vals = new double[mean.Length];
            for (int i = 0; i < mean.Length; i++)
            {
                vals[i] = 0;
                for (int j = 0; j < mean[i].Length; j++)
                    vals[i] += mean[i][j] * mean[i][j];
                vals[i] = Math.Sqrt(vals[i]);
            }
            Array.Sort(vals, mean);

            for (int i = 0; i < mean.Length; i++)
                clusters.Add(new Cluster(mean[i]));
        }

        public static Clusters CreateRandomClusters(DataRaster inputRaster, int nClasses)
        {
            double nodata = inputRaster.DoubleNoDataValue;
            int bandCnt = inputRaster.BandCount;
            double[][] mean = new double[nClasses][];
            // The fixed seed makes repeated runs on the same raster choose the same starting
            // means.
            Random r = new Random(11);

            using (RasterPixels inputPixels = inputRaster.GetPixels())
            {
                int cnt = 0;
                // Gives up after 10000 draws. Each band value is read at its own random x,y, and a
                // draw is rejected if any band hits NoData.
                for (int i = 0; cnt < nClasses && i < 10000; i++)
                {
                    bool allSet = true;
                    double[] vals = new double[bandCnt];
                    for (int j = 0; j < bandCnt; j++)
                    {
                        double val = inputPixels[j].GetDouble(r.Next(inputRaster.Width), r.Next(inputRaster.Height));
                        if (val == nodata)
                        {
                            allSet = false;
                            break;
                        }
                        vals[j] = val;
                    }
                    if (allSet)
                    {
                        mean[cnt] = vals;
                        cnt++;
                    }
                }
                if (cnt < nClasses) throw new Exception("Too many NoData Pixels");
                return new Clusters(mean);
            }
        }

        internal static Clusters CreateClusters(List<double[]> samples, int nClasses)
        {
            double[][] initMeans = new double[nClasses][];
            // Draws with replacement from the sample list, so the same sample can seed more than
            // one cluster. The cluster means then share the sample arrays.
            Random r = new Random(11);

            for (int i = 0; i < nClasses; i++)
                initMeans[i] = samples[r.Next(samples.Count)];

            return new Clusters(initMeans);
        }

        /// <summary>
        /// Merges the values into the closest cluster, unless the two closest clusters are nearer to each other;
        /// then these two are merged and the freed cluster takes the values as its mean.
        /// </summary>
        public void AddClusterIfNoFit(double[] vals)
        {
            FindClosest(vals, out Cluster best, out double bestDist);
            Cluster bestS0 = null, bestS1 = null;
            double bestSDist = double.MaxValue;
            for (int i = 0; i < clusters.Count; i++)
            {
                Cluster ci = clusters[i];
                for (int j = i + 1; j < clusters.Count; j++)
                {
                    double dist = GetDist(ci.mean, clusters[j].mean);
                    if (dist < bestSDist)
                    {
                        bestSDist = dist;
                        bestS0 = ci;
                        bestS1 = clusters[j];
                    }
                }
            }
            // The input starts a cluster of its own only if it is farther from its nearest cluster
            // than the closest pair of clusters are from each other.
            if (bestSDist < bestDist)
            {
                bestS0.Merge(bestS1);
                // The freed cluster restarts with weight 1 and the input as its mean. Its
                // accumulators for the current pass are left as they are.
                bestS1.count = 1;
                bestS1.mean = vals;
            }
            else
            {
                best.Merge(new Cluster(vals));
            }
        }

        /// <summary>
        /// Returns the 1-based position of the nearest cluster by Euclidean distance, or 0 if the
        /// list is empty. Because the comparison is strict, equal distances go to the earlier
        /// cluster.
        /// </summary>
        public int FindClosest(double[] vals, out Cluster closestCluster, out double dist)
        {
            dist = double.MaxValue;
            closestCluster = null;
            int i = 0;
            for (int j = 0; j < clusters.Count; j++)
            {
                Cluster c = clusters[j];
                double d = GetDist(vals, c.mean);
                if (d < dist)
                {
                    dist = d;
                    closestCluster = c;
                    i = j + 1;
                }
            }
            return i;
        }

        /// <summary>
        /// Plain Euclidean distance. Its length is taken from mean1, so mean2 must have at least as
        /// many elements.
        /// </summary>
        public static double GetDist(double[] mean1, double[] mean2)
        {
            double d = 0;
            for (int k = 0; k < mean1.Length; k++)
            {
                var diff = mean1[k] - mean2[k];
                d += diff * diff;
            }
            return Math.Sqrt(d);
        }

        public void AddSamples(List<double[]> samples)
        {
            foreach (double[] s in samples)
            {
                Add(s);
            }
        }

        /// <summary>
        /// Walks the grid from 0,0 in steps of sampleInterval and skips any pixel with a NoData
        /// band. Accepted pixels go only into the accumulators, and the means do not change until
        /// ApplyNewMean.
        /// </summary>
        public void AddRasterSamples(RasterPixels inputPixels, int sampleInterval)
        {
            var info = inputPixels.Info;
            double nodata = info.DoubleNoDataValue;
            int bandCnt = info.BandCount;
            for (int y = 0; y < info.Height; y += sampleInterval)
            {
                for (int x = 0; x < info.Width; x += sampleInterval)
                {
                    bool doAdd = true;
                    double[] pixelVals = new double[bandCnt];
                    for (int i = 0; i < bandCnt; i++)
                    {
                        double val = inputPixels[i].GetDouble(x, y);
                        if (val == nodata)
                        {
                            doAdd = false;
                            break;
                        }
                        pixelVals[i] = val;
                    }
                    if (doAdd)
                    {
                        Add(pixelVals);
                    }
                }
            }
        }

        public void Add(double[] vals)
        {
            FindClosest(vals, out Cluster c, out _);
            // With no clusters left, FindClosest yields null and the sample is ignored.
            c?.Add(vals);
        }

        /// <summary>
        /// Judges size by the samples gathered in the current pass (newcount), not by the merge
        /// weight. Removal happens in a second loop because changing the list inside its own
        /// foreach would throw.
        /// </summary>
        public bool RemoveSmallClusters(int minClassSize)
        {
            bool anySmall = false;
            List<Cluster> removers = new List<Cluster>();
            foreach (Cluster c in clusters)
            {
                if (c.newcount < minClassSize)
                {
                    removers.Add(c);
                    anySmall = true;
                }
            }
            foreach (Cluster c in removers)
            {
                clusters.Remove(c);
            }
            return anySmall;
        }

        /// <summary>
        /// Replaces the cluster with the largest stddev vector length by two clusters at mean ±
        /// stddev. For example, mean (10,20) with stddev (2,1) becomes (12,21) and (8,19). The new
        /// clusters are appended at the end, so the class order is no longer sorted by brightness,
        /// and their stddev stays null until the next ApplyNewMean.
        /// </summary>
        public void SplitWidest()
        {
            double bestVar = double.MinValue;
            Cluster best = null;
            foreach (Cluster c in clusters)
            {
                double length2 = c.GetStdDevLen();
                if (bestVar < length2)
                {
                    bestVar = length2;
                    best = c;
                }
            }

            double[] newmean0 = (double[])best.mean.Clone(), newmean1 = (double[])best.mean.Clone();
            for (int i = 0; i < newmean0.Length; i++)
            {
                newmean0[i] += best.stddev[i];
                newmean1[i] -= best.stddev[i];
            }

            clusters.Remove(best);
            clusters.Add(new Cluster(newmean0));
            clusters.Add(new Cluster(newmean1));
        }
        /// <summary>
        /// Searches every pair for the smallest distance between means, folds the second cluster
        /// into the first as a count-weighted mean, and removes the second from the list.
        /// </summary>
        public void MergeClosest()
        {
            Cluster best1 = null, best2 = null;
            double bestSum = double.MaxValue;
            for (int i = 0; i < clusters.Count; i++)
            {
                Cluster ci = clusters[i];
                for (int j = i + 1; j < clusters.Count; j++)
                {
                    double dist = GetDist(ci.mean, clusters[j].mean);
                    if (dist < bestSum)
                    {
                        bestSum = dist;
                        best1 = ci;
                        best2 = clusters[j];
                    }
                }
            }
            best1.Merge(best2);
            clusters.Remove(best2);
        }

        /// <summary>
        /// Returns true if any cluster was removed or any mean moved. The SC k-means loop relies on
        /// this to stop.
        /// </summary>
        public bool ApplyNewMean(int minClassSize)
        {
            bool changes = RemoveSmallClusters(minClassSize);
            foreach (Cluster c in clusters)
            {
                changes |= c.ApplyNewMean();
            }
            return changes;
        }

        public void ResetNewMean()
        {
            foreach (Cluster c in clusters)
            {
                c.ResetNewMean();
            }
        }

        /// <summary>
        /// Creates a single-band byte raster laid out like the input and stores, for each pixel,
        /// the 1-based index of the nearest cluster. Pixels with a NoData band are skipped and keep
        /// whatever the new raster holds. Cancellation is checked after each row.
        /// </summary>
        public DataRaster CreateClassification(
            ProcessInfo processInfo, DataRaster inputRaster, string filepath,
            RasterCreationOptions creationOptions)
        {
            double nodata = inputRaster.DoubleNoDataValue;
            int bandCnt = inputRaster.BandCount;
            DataRaster outputRaster = RasterCreator.CreateRaster(filepath,
                new RasterInformation(inputRaster, RasterPixelType.PT_UCHAR, 0, 1), creationOptions);
            try
            {
                using (IBandPixels outputPixels = outputRaster[0].GetPixels())
                using (RasterPixels inputPixels = inputRaster.GetPixels())
                {
                    for (int y = 0; y < inputRaster.Height; y++)
                    {
                        for (int x = 0; x < inputRaster.Width; x++)
                        {
                            bool fillPixel = true;
                            double[] vals = new double[bandCnt];
                            for (int i = 0; i < bandCnt; i++)
                            {
                                double val = inputPixels[i].GetDouble(x, y);
                                if (val == nodata)
                                {
                                    fillPixel = false;
                                    break;
                                }
                                vals[i] = val;
                            }
                            if (fillPixel)
                            {
                                outputPixels.SetByte(x, y, (byte)FindClosest(vals, out _, out _));
                            }
                        }
                        processInfo.ThrowIfCancellationRequested();
                    }
                }
            }
            catch
            {
                try
                {
                    outputRaster.Discard();
                    FS.DeleteRasterFiles(filepath);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex, "Exception while cleanup.");
                }
                throw;
            }
            return outputRaster;
        }

        public UniqueValueColors GetUniqueValueColors()
        {
            UniqueValueColors col = new UniqueValueColors();
            for (int i = 0; i < clusters.Count; i++)
            {
                Cluster c = clusters[i];
                ARGB argb = new ARGB { Alpha = byte.MaxValue };
                // One band gives a grey colour, and two bands give red from band 0 with green and
                // blue from band 1. Three or more bands give red, green and blue from bands 0 to
                // 2. Each mean is cast straight to byte, so the colours only match the pixel
                // values if those lie in 0–255.
                argb.Red = argb.Green = argb.Blue = (byte)c.mean[0];
                if (c.mean.Length > 1) argb.Green = argb.Blue = (byte)c.mean[1];
                if (c.mean.Length > 2) argb.Blue = (byte)c.mean[2];
                col.Add(i + 1, new ColorWithName(argb, (i + 1).ToString()));
            }
            return col;
        }
    }

    /// <summary>
    /// mean and stddev are the current estimates. newmean and newstddev gather the sum and the sum
    /// of squares for the pass in progress, while newcount counts that pass's samples. count is a
    /// separate weight used only when merging.
    /// </summary>
    private class Cluster
    {
        public double[] mean, stddev, newmean, newstddev;
        public long newcount = 0;
        public long count = 1;

        public Cluster(double[] mean)
        {
            this.mean = mean;
            newmean = new double[mean.Length];
            newstddev = new double[mean.Length];
        }

        /// <summary>
        /// Turns the sums into a mean and a standard deviation, sqrt(E[x²] − mean²). For example,
        /// the samples 2 and 4 give a sum of 6, a sum of squares of 20 and a count of 2, so mean 3
        /// and sqrt(10 − 9) = 1.
        /// </summary>
        public bool ApplyNewMean()
        {
            bool anyChange = false;
            for (int i = 0; i < newmean.Length; i++)
            {
                newmean[i] /= newcount;
                newstddev[i] = MiscHelpers.SqrtSafe(newstddev[i] / newcount - newmean[i] * newmean[i]);
                anyChange |= newmean[i] != mean[i];
            }
            mean = newmean;
            stddev = newstddev;
            // Fresh arrays are required because mean and stddev now point at the old accumulators.
            // Reusing those arrays would let the next pass's sums overwrite the current mean.
            ResetNewMean();
            return anyChange;
        }

        public void ResetNewMean()
        {
            newmean = new double[newmean.Length];
            newstddev = new double[newmean.Length];
            newcount = 0;
        }

        public void Add(double[] vals)
        {
            newcount++;
            for (int i = 0; i < newmean.Length; i++)
            {
                newmean[i] += vals[i];
                newstddev[i] += vals[i] * vals[i];
            }
        }

        /// <summary>
        /// Count-weighted average written into this cluster's own mean array. For example, mean 10
        /// with count 1 merged with mean 20 with count 3 gives (10 + 60) / 4 = 17.5 and count 4.
        /// </summary>
        public void Merge(Cluster cluster)
        {
            for (int i = 0; i < mean.Length; i++)
            {
                mean[i] = (mean[i] * count + cluster.mean[i] * cluster.count) / (count + cluster.count);
            }
            count += cluster.count;
        }

        /// <summary>
        /// Length of the stddev vector, used by SplitWidest to find the widest cluster. stddev must
        /// already have been set by ApplyNewMean.
        /// </summary>
        internal double GetStdDevLen()
        {
            double d = 0;
            for (int k = 0; k < stddev.Length; k++)
            {
                d += stddev[k] * stddev[k];
            }
            return Math.Sqrt(d);
        }
    }
}
