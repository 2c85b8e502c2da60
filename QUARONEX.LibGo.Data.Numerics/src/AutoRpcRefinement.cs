/*
 * Runs an iterative linearised least-squares adjustment with MathNet matrices. It refines tie
 * point Phi, Lambda and Height together with per-photo image offsets a0 and b0. The observations
 * are image line and sample measurements, tie point heights and offset pseudo-observations.
 * ComputeAutoRpcRefinement sizes the problem, builds an instance, runs Compute and then
 * printProtokoll. Each blockAdjustment rebuilds l and Cll from the current standard deviations. It
 * then alternates DesignMatrix, the normal equations and setNewParameter until the largest update
 * is small. Finally it runs NetAnalyse and writes the statistics onto the caller's TiePoint,
 * ImagePoint and Photo objects. Every row and column index depends on the same fixed walk order
 * over listPhoto, ListTiePoints and tpList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Collections;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// Holds the adjustment state between calls. Matrices from the last blockAdjustment stay in
    /// public fields. The photo, tie point and image point objects are kept by reference and
    /// changed in place, so callers see the refined coordinates, statistics and TPOUT marks on
    /// their own objects.
    /// </summary>
    public class AutoRpcRefinement
    {
        /// <summary>
        /// n sizes every row dimension and u every column dimension. They must equal the rows
        /// filled by createLgemAndCll and the columns written by the fillMatrixAfor methods, or the
        /// matrix writes go out of range or leave unused rows.
        /// </summary>
        public int n;
        public int u;
        /// <summary>
        /// Recounted from zero in createLgemAndCll on every blockAdjustment. It counts observations
        /// whose standard deviation is exactly 10000, and this class only writes it to the log.
        /// </summary>
        public int observationsOut = 0;
        private bool removeGrossErrorAutomatically = false;
        /// <summary>
        /// Only blockAdjustment sets this to true, when the last allowed iteration passes without
        /// meeting the stop test. Only the automatic branch of Compute can clear it again.
        /// </summary>
        public bool maxIterationReached = false;
        /// <summary>
        /// This and listMaximumAtPv are recreated at the start of each blockAdjustment and get one
        /// entry per iteration together. After Compute they therefore describe only the last
        /// adjustment, which is what printProtokoll lists.
        /// </summary>
        public List<double> listMaximumDeltaX;
        public List<double> listMaximumAtPv;

        /// <summary>
        /// Start rows of the three blocks in l, set by createLgemAndCll. For example, 10 paired
        /// image points and 4 tie points give 0, 20 and 24, and the offset block then runs from 24
        /// to n - 1.
        /// </summary>
        private int imagePointOfTpStartIndex;
        private int heightOfTpStartIndex;
        private int offsetOfPhotoStartIndex;

        /// <summary>
        /// Filled by DesignMatrix from the parameters in force before each update. After the loop
        /// it holds the last iteration's values, which NetAnalyse uses together with Qxx.
        /// </summary>
        public Matrix<double> A;
        /// <summary>
        /// Built once per blockAdjustment from Qll and kept fixed over all iterations, so weight
        /// changes only take effect in the next blockAdjustment.
        /// </summary>
        public Matrix<double> P;
        /// <summary>
        /// Replaced in every iteration by the inverse of the normal matrix. SetAposterioriAccuracy
        /// reads its tie point block and offset block after the loop.
        /// </summary>
        public Matrix<double> Qxx;
        /// <summary>
        /// These four are assigned through the out parameters of NetAnalyse. Each has one row per
        /// observation in id_l order, and the setInfoNetAnalyse methods copy them onto the points
        /// and photos.
        /// </summary>
        public Matrix<double> R;
        public Matrix<double> NV;
        public Matrix<double> GF;
        public Matrix<double> GRZW;
        /// <summary>
        /// Never null after the constructor, which falls back to TextWriter.Null. printProtokoll
        /// closes it.
        /// </summary>
        private TextWriter log;
        /// <summary>
        /// These field initialisers are replaced by the constructor arguments, so they only matter
        /// if other code reads the fields before construction ends.
        /// </summary>
        private AutoRpcRefinementConfig rpcConfig = new AutoRpcRefinementConfig();
        private SortedBindingList<Photo> listPhoto = new SortedBindingList<Photo>();
        private List<TiePoint> tpList = new List<TiePoint>();
        private List<ImagePoint> imagePointList = new List<ImagePoint>();

        /// <summary>
        /// Defaults only. The constructor overwrites all three from the AutoRpcRefinementConfig.
        /// </summary>
        private int maxIteration = 20;
        private double stopIteration = 0.001;

        private double thresholdGrossError = 4.13;

        /// <summary>
        /// Set back to 1 at the start of every blockAdjustment. It feeds Qll and the NV
        /// computation.
        /// </summary>
        public double m0apriori = 1;
        /// <summary>
        /// 999 is the value before the first net analysis. It is overwritten in every iteration,
        /// and m0apost_or_ce90_tooBig compares it with the configured maximum.
        /// </summary>
        public double m0aposteriori = 999;
        /// <summary>
        /// maxNV is the largest value in NV. maxNV_2 is the largest over the image point and height
        /// rows only. Both keep 999 until a blockAdjustment reaches the net analysis.
        /// </summary>
        public double maxNV = 999;
        public double maxNV_2 = 999;
        /// <summary>
        /// Row in l whose point or photo offset gets downweighted when automatic removal is on. A
        /// value of -1 matches no row, so nothing is removed.
        /// </summary>
        public int positionMaxNV = -1;
        /// <summary>
        /// id_l has one text per row of l in block order. The setInfoNetAnalyse methods find the
        /// owner of each row by comparing against these texts. id_X0 has one text per row of X0,
        /// with tie points first.
        /// </summary>
        public List<string> id_l = new List<string>();
        public List<string> id_l_ip_tp = new List<string>();
        private List<string> id_l_imageRefinementParameter = new List<string>();
        private List<string> id_l_height_tp = new List<string>();
        public List<string> id_X0 = new List<string>();

        /// <summary>
        /// Stores the inputs by reference and reads the iteration and threshold settings from the
        /// config. It logs the counts and only warns when redundancy is not positive, so the
        /// adjustment still runs in that case. The last step restores all start values.
        /// </summary>
        public AutoRpcRefinement(SortedBindingList<Photo> listPhotoIn, List<TiePoint> tpListIn, List<ImagePoint> imagePointListIn, int n, int u, AutoRpcRefinementConfig rpcConfig, bool removeGrossErrorAutoIn, TextWriter log = null)
        {
            this.rpcConfig = rpcConfig;
            this.listPhoto = listPhotoIn;
            this.tpList = tpListIn;
            this.imagePointList = imagePointListIn;
            this.n = n;
            this.u = u;

            this.maxIteration = rpcConfig.MaxIterations;
            this.stopIteration = rpcConfig.ThresholdMaxDeltaX;
            this.thresholdGrossError = rpcConfig.ThresholdMaxNV;

            this.removeGrossErrorAutomatically = removeGrossErrorAutoIn;
            // Assigns both the parameter and the field, so the logging below and all later methods
            // use the same writer.
            this.log = log = log ?? TextWriter.Null;
            log.WriteLine("**********************************************************************");
            log.WriteLine("Computation");

            // For example, 30 observations and 18 unknowns give a redundancy of 12.
            int redundanz = n - u;
            log.WriteLine("observations = " + n);
            log.WriteLine("unknowns = " + u);
            log.WriteLine("redundancy = " + redundanz);
            if (redundanz <= 0)
            {
                log.WriteLine("!!!!!!!!! Redundancy <= 0, no adjustment possible.");
            }

            this.resetParameter();
        }

        /// <summary>
        /// Static entry point. It derives n and u from the list sizes and runs Compute, then
        /// printProtokoll. Because printProtokoll closes the writer, the returned instance can no
        /// longer log anything.
        /// </summary>
        public static AutoRpcRefinement ComputeAutoRpcRefinement(SortedBindingList<Photo> listPhotoIn, List<TiePoint> tpListIn, List<ImagePoint> imagePointListIn, AutoRpcRefinementConfig rpcConfig, bool removeGrossErrorAutoIn, TextWriter log = null)
        {
            int numberOfImagesPoints = imagePointListIn.Count;
            int numberOfTP = tpListIn.Count;
            int numberOfUnknownsImageParameter = listPhotoIn.Count * 2;

            // Each image point gives two observations (line and sample). Each tie point adds one
            // height observation. Each photo adds two offset pseudo-observations. For example, 10
            // image points, 4 tie points and 3 photos give 20 + 4 + 6 = 30 observations.
            int numberOfObservations = 2 * numberOfImagesPoints + numberOfTP + numberOfUnknownsImageParameter;

            // Each tie point has three unknowns (Phi, Lambda, Height), plus two offsets per photo.
            // For example, 4 tie points and 3 photos give 12 + 6 = 18 unknowns and a redundancy of
            // 12. This count assumes every photo uses RefinementMethod 0. Method 1 photos get six
            // design columns, which this count does not cover.
            int numberOfUnknowns = 3 * numberOfTP + numberOfUnknownsImageParameter;

            // The constructor resets every tie point and method 0 photo to its start values before
            // Compute begins.
            AutoRpcRefinement autoRpcRefinement = new AutoRpcRefinement(listPhotoIn, tpListIn, imagePointListIn, numberOfObservations, numberOfUnknowns, rpcConfig, removeGrossErrorAutoIn, log);
            autoRpcRefinement.Compute();
            autoRpcRefinement.printProtokoll();

            return autoRpcRefinement;
        }

        /// <summary>
        /// Without automatic removal this runs one blockAdjustment. With it, each pass after the
        /// first reuses the 10000 standard deviations set by the previous net analysis, so one more
        /// point or offset is downweighted per pass.
        /// </summary>
        public void Compute()
        {
            if (!this.removeGrossErrorAutomatically)
            {
                this.blockAdjustment(n, u, log, this.thresholdGrossError, this.maxIteration, this.stopIteration);
            }

            if (this.removeGrossErrorAutomatically)
            {
                this.blockAdjustment(n, u, log, this.thresholdGrossError, this.maxIteration, this.stopIteration);
                // Evaluated once after the first adjustment, so that the loop condition below has
                // a current value on its first test.
                bool m0apost_or_ce90_toobigIn = m0apost_or_ce90_tooBig(this.rpcConfig.ThresholdMaxM0aposteriori, this.rpcConfig.ThresholdMaxCE90nadir);
                // Bounds the outer loop to two passes per tie point. For example, 4 tie points
                // allow at most 8 extra adjustments.
                int NumberOfIterations = 0;
                // Operator precedence makes this (enough active points && iteration budget &&
                // maxNV above threshold) || (iteration budget && m0/CE90 too big && maxNV_2 > 2.5).
                // The second branch ignores the point-count guard, but it also stops once the
                // iteration budget runs out.
                while ((this.tpList.Where(p => p.TYPE != "TPOUT").Count() >= 3) && (NumberOfIterations < 2 * this.tpList.Count) && (this.maxNV > this.thresholdGrossError) || (NumberOfIterations < 2 * this.tpList.Count && m0apost_or_ce90_toobigIn && this.maxNV_2 > 2.5))
                {
                    // Each pass starts again from the current parameter values, because
                    // blockAdjustment does not reset them, and it recomputes Cll from the changed
                    // standard deviations.
                    this.blockAdjustment(this.n, this.u, this.log, this.thresholdGrossError, this.maxIteration, this.stopIteration);
                    m0apost_or_ce90_toobigIn = this.m0apost_or_ce90_tooBig(this.rpcConfig.ThresholdMaxM0aposteriori, this.rpcConfig.ThresholdMaxCE90nadir);
                    NumberOfIterations++;
                }
                // This keeps the flag only if an inner adjustment hit its iteration limit and the
                // outer loop stopped because its budget ran out or fewer than three active points
                // remained. If the outer loop ended normally, the flag is cleared.
                this.maxIterationReached = this.maxIterationReached && (NumberOfIterations == (2 * this.tpList.Count) || this.tpList.Where(p => p.TYPE != "TPOUT").Count() < 3);
            }
        }

        /// <summary>
        /// One full adjustment with the current weights. It fills l and Cll, iterates linearisation
        /// and solution until the largest update drops below the threshold, then runs the net
        /// analysis and writes the results back. The parameters n, u and log shadow the fields with
        /// the same names.
        /// </summary>
        private void blockAdjustment(int n, int u, TextWriter log, double thresholdMaxNV, int maxIterations, double thresholdMaxDeltaX)
        {
            int redundanz = n - u;
            // m0apriori is forced to 1 before Qll is built, so Qll is always derived with the same
            // a priori scale.
            this.m0apriori = 1;

            log.WriteLine("max iteration: " + maxIterations);
            log.WriteLine("threshold max deltaX: " + thresholdMaxDeltaX);
            log.WriteLine("threshold max NV: " + thresholdMaxNV);
            log.WriteLine("remove gross error automatically: " + this.removeGrossErrorAutomatically);

            // All matrices are new zero matrices on every call. Entries the fill methods never
            // touch therefore stay zero, and nothing carries over from an earlier adjustment.
            A = new DenseMatrix(n, u);
            Matrix<double> Aneu = new DenseMatrix(n, u);
            Matrix<double> lger = new DenseMatrix(n, 1);
            Matrix<double> lgerNeu = new DenseMatrix(n, 1);
            Matrix<double> X0 = new DenseMatrix(u, 1);
            Matrix<double> l = new DenseMatrix(n, 1);
            Matrix<double> b = new DenseMatrix(u, 1);
            Matrix<double> RightSite = new DenseMatrix(u, 1);
            Matrix<double> Qll = new DenseMatrix(n, n);
            this.P = new DenseMatrix(n, n);
            this.Qxx = new DenseMatrix(u, u);
            Matrix<double> VneuX = new DenseMatrix(n, 1);
            Matrix<double> XneuWert = new DenseMatrix(u, 1);

            this.listMaximumDeltaX = new List<double>();
            this.listMaximumAtPv = new List<double>();

            log.WriteLine("fill observation vector l and observation covariance matrix Cll");

            Matrix<double> lgem;
            Matrix<double> Cll;
            List<int> ids;
            // This runs again on every blockAdjustment, so any standard deviations raised to 10000
            // by earlier removals go into Cll and reduce those observations' weight in P.
            this.createLgemAndCll(n, out lgem, out Cll, out ids);
            log.WriteLine("observationsOut:" + this.observationsOut);
            // Qll and P are computed once here and reused in every iteration. Only A, the computed
            // observations and the parameters change inside the loop.
            Qll = AdjustmentHelpers.createQll(this.m0apriori, Cll);
            this.P = AdjustmentHelpers.createP(Qll);

            log.WriteLine("start iteration");
            for (int iteration = 0; iteration < maxIterations; iteration++)
            {
                log.WriteLine("iteration: " + iteration);
                log.WriteLine("create designmatrix A, lger, X0");
                // A is refilled with the current parameters each iteration, and X0 is taken from
                // the parameters before setNewParameter updates them. The order matters:
                // DesignMatrix must run before setNewParameter.
                this.DesignMatrix(A, lger, X0);
                // The misclosure vector is built from the measured values lgem and the values lger
                // computed from the current parameters.
                l = AdjustmentHelpers.createDeltaL(lgem, lger);
                // Normal equations: N from A and P, and Qxx as its inverse. The right side comes
                // from A, P and l, and b comes from Qxx and the right side. The new parameter
                // vector is then built from X0 and b.
                var N = AdjustmentHelpers.createMatrixN(A, P);
                this.Qxx = AdjustmentHelpers.createInverse(N);
                RightSite = AdjustmentHelpers.createRechteSeite(A, P, l, n);
                b = AdjustmentHelpers.createVectorDeltaX(this.Qxx, RightSite);
                XneuWert = AdjustmentHelpers.createX(X0, b);

                log.WriteLine("set new parameter: X (tp, gcp, image-refinement)");
                this.setNewParameter(XneuWert);

                log.WriteLine("create designmatrix Anew, lgerNew");
                // Passing newFill=true means X0 and the id lists are left alone. Only Aneu and the
                // computed observations are rebuilt with the updated parameters, so the residuals
                // reflect the new solution.
                this.DesignMatrixNew(Aneu, lgerNeu, X0);
                // Residuals come from the observations recomputed with the updated parameters and
                // from the measured values. This makes m0aposteriori and the net analysis refer to
                // the new solution.
                VneuX = AdjustmentHelpers.createVectorV(lgerNeu, lgem);

                // The fixed redundancy n - u is used here, even when some observations have been
                // downweighted to 10000.
                this.m0aposteriori = AdjustmentHelpers.calculateM0aposteriori(VneuX, this.P, redundanz);
                log.WriteLine("m0 a posteriori:" + this.m0aposteriori);

                var C = AdjustmentHelpers.calculateStdDevUnknowns(this.Qxx, this.m0aposteriori);
                var AtPv = AdjustmentHelpers.calculateAtPv(Aneu, this.P, VneuX);
                // This is a consistency check. After convergence, A^T P v should be close to zero,
                // and any deviation is only logged.
                if (!(AdjustmentHelpers.kontrolleAtPv(AtPv, C)))
                {
                    log.WriteLine("Kontrolle Atpv != 0" + AdjustmentHelpers.kontrolleAtPv(AtPv, C));
                }


                // Entries are added before the stop test, so listMaximumDeltaX[iteration] below
                // always refers to this iteration's update.
                this.listMaximumDeltaX.Add(AdjustmentHelpers.maximumAbs(b));
                this.listMaximumAtPv.Add(AdjustmentHelpers.maximumAbs(AdjustmentHelpers.calculateAtPv(Aneu, this.P, VneuX)));

                // Stopping test on the largest unknown update. The threshold is in metres, but the
                // unknowns are geographic degrees, so it is turned into degrees with the
                // equatorial radius 6378137 m. For example, 0.001 m / 6378137 * 180 / pi is about
                // 8.98e-9 degrees. The same value is used for the image offsets, which makes the
                // test strict for them.
                if (Math.Abs(this.listMaximumDeltaX[iteration]) < thresholdMaxDeltaX / 6378137.0 * 180.0 / Math.PI)
                {
                    log.WriteLine("threshold max deltaX: " + thresholdMaxDeltaX + " reached, at iteration " + (iteration + 1));
                    break;
                }

                // On the last allowed iteration the method returns before the net analysis. maxNV,
                // positionMaxNV, the residual fields and the a posteriori accuracies then keep
                // whatever the previous blockAdjustment left.
                if (iteration == maxIterations - 1)
                {
                    log.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!max iteration reached!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                    this.maxIterationReached = true;
                    return;
                }

            }// end for iteration

            log.WriteLine("Start Net-Analyse - Gross Error Detection");

            Matrix<double> MLq;
            // The out arguments assign the public fields R, NV, GF and GRZW directly. NetAnalyse
            // receives A from before the last update and VneuX from after it.
            this.NetAnalyse(A, this.Qxx, this.P, Qll, VneuX, redundanz, this.m0apriori, this.m0aposteriori, thresholdMaxNV, out R, out NV, out GF, out GRZW, out MLq, log);

            // NV2 holds only the image point and height rows, that is, everything before the photo
            // offset block. maxNV_2 is therefore the largest normalised residual while ignoring
            // the offset pseudo-observations.
            var NV2 = new DenseMatrix(offsetOfPhotoStartIndex, 1);
            // The loop runs up to offsetOfPhotoStartIndex, so max(NV2) needs at least one image
            // point or tie point row.
            for (int i = 0; i < offsetOfPhotoStartIndex; i++)
            {
                NV2.At(i, 0, NV.At(i, 0));
            }
            int position2 = max(NV2);
            this.maxNV_2 = NV2.At(position2, 0);

            // max picks the largest signed value. A large negative NV is therefore never chosen
            // here.
            this.positionMaxNV = max(NV);
            this.maxNV = NV.At(this.positionMaxNV, 0);
            log.WriteLine("maxNV: " + this.maxNV);
            log.WriteLine("position maxNV: " + this.positionMaxNV);
            log.WriteLine("maxNV_2(ohne RPC): " + this.maxNV_2);
            log.WriteLine("position maxNV_2(ohne RPC): " + position2);

            // If no residual exceeds the gross error threshold but m0 or CE90 is still too big,
            // the largest non-offset residual above 2.5 is marked for removal instead. A value of
            // -1 means nothing is removed.
            if (this.maxNV <= this.thresholdGrossError)
            {
                // Cleared first so that no row is flagged when maxNV passes the threshold test and
                // m0 and CE90 are acceptable.
                this.positionMaxNV = -1;
                if (this.m0apost_or_ce90_tooBig(this.rpcConfig.ThresholdMaxM0aposteriori, this.rpcConfig.ThresholdMaxCE90nadir) && this.maxNV_2 > 2.5)
                {
                    this.positionMaxNV = position2;
                }
            }
            log.WriteLine("position maxNV_final: " + this.positionMaxNV);

            // These calls must run after positionMaxNV is final. They use it to downweight the
            // flagged observation, and that takes effect in the next blockAdjustment.
            this.setInfoNetAnalyseImagePointTP(VneuX, R, NV, GF, GRZW, MLq);
            this.setInfoNetAnalyseHeightTP(VneuX, R, NV, GF, GRZW, MLq);
            this.setInfoNetAnalyseImageRefinementParameter(VneuX, R, NV, GF, GRZW, MLq);

            // The redundancy is n - u, which is fixed. A value of zero still reaches here, and
            // SetAposterioriAccuracy handles that case separately for photos.
            if (redundanz >= 0)
            {
                this.SetAposterioriAccuracy(this.Qxx, redundanz, this.m0aposteriori);
            }

        }

        /// <summary>
        /// Builds the measured vector l and a diagonal Cll, with variance equal to standard
        /// deviation squared and all off-diagonal terms zero. It also sets the block start indices
        /// and rebuilds the id lists. The id lists are cleared first so that repeated adjustments
        /// do not append a second copy.
        /// </summary>
        private void createLgemAndCll(int n, out Matrix<double> lOut, out Matrix<double> CllOut, out List<int> lIdOut)
        {
            var l = new DenseMatrix(n, 1);
            var Cll = new DenseMatrix(n, n);
            List<int> lId = new List<int>();
            this.id_l.Clear();
            this.id_l_ip_tp.Clear();
            this.id_l_height_tp.Clear();
            this.id_l_imageRefinementParameter.Clear();
            // Reset here because the fill methods below count the 10000 entries again from
            // scratch.
            this.observationsOut = 0;

            // l is laid out in this fixed block order: image points of tie points, then tie point
            // heights, then photo offsets. The returned start indices are used later by
            // DesignMatrix and the net analysis, so the order here must match
            // fillMatrixAforA11/A41/A53.
            this.imagePointOfTpStartIndex = 0;
            // Each fill method returns the next free row. That row becomes the start of the next
            // block, so the blocks follow each other without gaps.
            this.heightOfTpStartIndex = fillImagePointsOfTiePoints(listPhoto, Cll, l, this.imagePointOfTpStartIndex, id_l_ip_tp);
            this.offsetOfPhotoStartIndex = fillHeightOfTiePoints(tpList, Cll, l, this.heightOfTpStartIndex, id_l_height_tp);
            this.fillOffsetOfPhoto(listPhoto, Cll, l, this.offsetOfPhotoStartIndex, id_l_imageRefinementParameter);
            this.id_l.AddRange(this.id_l_ip_tp);
            this.id_l.AddRange(this.id_l_height_tp);
            this.id_l.AddRange(this.id_l_imageRefinementParameter);

            lOut = l;
            CllOut = Cll;
            lIdOut = lId;
        }

        /// <summary>
        /// Walks each photo, then its tie points, then the pairs of each tie point. It writes two
        /// rows, Y then X, for every pair whose photo is the current photo. The total row count
        /// must equal twice the image point count used to size n.
        /// </summary>
        private int fillImagePointsOfTiePoints(SortedBindingList<Photo> photoList, Matrix<double> matrixCll, Matrix<double> l, int beginIndex, List<string> idBildpunkteTp)
        {
            int actualIndex = beginIndex;
            foreach (var photo in photoList)
            {
                foreach (var tp in photo.ListTiePoints)
                {
                    foreach (var ippTpPair in tp.getPairList())
                    {
                        if (ippTpPair.getPhoto().Equals(photo))
                        {
                            var ip = ippTpPair.getImagePoint();
                            // INDEX_IN_L records the row of the Y observation. The X observation
                            // sits in the next row, and the report relies on INDEX_IN_L + 1 for
                            // it.
                            ip.INDEX_IN_L = actualIndex;
                            idBildpunkteTp.Add(tp.Point_ID + " Y  " + photo.PhotoID);
                            idBildpunkteTp.Add(tp.Point_ID + " X  " + photo.PhotoID);

                            l.At(actualIndex, 0, ip.Y_START);
                            // Variance from standard deviation. For example, 0.5 pixel gives 0.25
                            // on the diagonal, and 10000 gives 1e8, which makes the weight in P
                            // almost zero.
                            matrixCll.At(actualIndex, actualIndex, (ip.Y_STDDEV * ip.Y_STDDEV));
                            actualIndex++;
                            // A standard deviation of 10000 marks an observation that was taken
                            // out as a gross error. It stays in l but is counted here, and its
                            // weight becomes almost zero.
                            if (ip.Y_STDDEV == 10000)
                            {
                                observationsOut++;
                            }

                            l.At(actualIndex, 0, ip.X_START);
                            matrixCll.At(actualIndex, actualIndex, (ip.X_STDDEV * ip.X_STDDEV));
                            actualIndex++;
                            if (ip.X_STDDEV == 10000)
                            {
                                observationsOut++;
                            }
                        }
                    }
                }
            }
            return actualIndex;
        }

        /// <summary>
        /// Writes one height row per tie point in tpList order, including points already marked
        /// TPOUT. Their 10000 standard deviation only lowers their weight.
        /// </summary>
        private int fillHeightOfTiePoints(List<TiePoint> tpList, Matrix<double> matrixCll, Matrix<double> l, int heightOfTpStartIndex, List<string> idList)
        {
            int actualIndex = heightOfTpStartIndex;
            foreach (var tp in tpList)
            {
                idList.Add(tp.Point_ID + " H");
                // INDEX_IN_L here is the height row. printProtokoll prints it as the point's
                // running number.
                tp.INDEX_IN_L = actualIndex;
                l.At(actualIndex, 0, tp.Height_Start);
                matrixCll.At(actualIndex, actualIndex, (tp.Height_Stddev * tp.Height_Stddev));
                actualIndex++;
                if (tp.Height_Stddev == 10000)
                {
                    observationsOut++;
                }
            }
            return actualIndex;
        }

        /// <summary>
        /// Every photo gets its a0 and b0 rows here, whatever its RefinementMethod, because the
        /// loop does not check that property.
        /// </summary>
        private int fillOffsetOfPhoto(SortedBindingList<Photo> photoList, Matrix<double> matrixCll, Matrix<double> l, int offsetOfPhotoStartIndex, List<string> idList)
        {
            int actualIndex = offsetOfPhotoStartIndex;
            foreach (var photo in photoList)
            {
                idList.Add(photo.PhotoID + " a0");
                idList.Add(photo.PhotoID + " b0");
                // INDEX_IN_L points to the a0 row, and b0 is always in the following row.
                photo.INDEX_IN_L = actualIndex;
                l.At(actualIndex, 0, photo.A0_START);
                matrixCll.At(actualIndex, actualIndex, (photo.A0_STDDEV * photo.A0_STDDEV));
                actualIndex++;
                if (photo.A0_STDDEV == 10000)
                {
                    observationsOut++;
                }

                l.At(actualIndex, 0, photo.B0_START);
                matrixCll.At(actualIndex, actualIndex, (photo.B0_STDDEV * photo.B0_STDDEV));
                actualIndex++;
                if (photo.B0_STDDEV == 10000)
                {
                    observationsOut++;
                }
            }
            return actualIndex;
        }

        /// <summary>
        /// Rebuilds A, lger and X0 from the current parameters. X0 and id_X0 are laid out with the
        /// tie point block first and then the image block, matching the columns of A. A is not
        /// cleared, but each call writes the same positions again.
        /// </summary>
        private void DesignMatrix(Matrix<double> matrixA, Matrix<double> lger, Matrix<double> X0)
        {
            this.id_X0.Clear();
            var id0TP = new List<string>();
            var id0BILD = new List<string>();
            this.fillMatrixAforA11(matrixA, lger);
            this.fillMatrixAforA13(matrixA);
            this.fillMatrixAforA53(matrixA, lger, X0, id0BILD);
            this.fillMatrixAforA41(matrixA, lger, X0, id0TP);
            // id0TP is added before id0BILD even though the image fill runs first. This keeps
            // id_X0 in the same order as the rows of X0.
            this.id_X0.AddRange(id0TP);
            this.id_X0.AddRange(id0BILD);
        }

        /// <summary>
        /// Same fill as DesignMatrix but with newFill set to true. X0 and id_X0 stay as they were
        /// before the update, and the id lists built here are discarded.
        /// </summary>
        private void DesignMatrixNew(Matrix<double> Aneu, Matrix<double> lgerNeu, Matrix<double> X0)
        {
            var id0TP = new List<string>();
            var id0BILD = new List<string>();
            this.fillMatrixAforA11(Aneu, lgerNeu);
            this.fillMatrixAforA13(Aneu);
            this.fillMatrixAforA53(Aneu, lgerNeu, X0, id0BILD, true);
            this.fillMatrixAforA41(Aneu, lgerNeu, X0, id0TP, true);

        }

        /// <summary>
        /// For every image point row pair, this projects the tie point's current Lambda, Phi and
        /// Height through the photo's RPC into lger. It also writes the six partial derivatives
        /// into that tie point's three columns. A transform is built per photo on every call, so it
        /// always uses the photo's current RPC.
        /// </summary>
        private void fillMatrixAforA11(Matrix<double> A, Matrix<double> lger)
        {
            int rowNr = this.imagePointOfTpStartIndex;

            foreach (Photo photo in this.listPhoto)
            {
                var rpcTransform = new RpcTransform(new RasterInformation(1, 1, RasterPixelType.PT_FLOAT, null, 1), photo.RPC);
                EstimateRpcTransformExtentInstance rpcTransformExtentInstance = new EstimateRpcTransformExtentInstance(rpcTransform);
                foreach (TiePoint tp in photo.ListTiePoints)
                {
                    double sampleOfImagepoint, lineOfImagepoint;
                    // The call takes Lambda, Phi and Height and returns sample first, then line.
                    rpcTransform.transformToFileCoord(tp.Lambda, tp.Phi, tp.Height, out sampleOfImagepoint, out lineOfImagepoint);
                    // Row rowNr holds the line and row rowNr + 1 holds the sample, which matches
                    // the Y-then-X order in fillImagePointsOfTiePoints.
                    lger.At(rowNr, 0, lineOfImagepoint);
                    lger.At(rowNr + 1, 0, sampleOfImagepoint);

                    // Normalisiert: Wertebereich von -1 bis 1
                    var normPhi = rpcTransform.normLatitude(tp.Phi);
                    var normLambda = rpcTransform.normLongitude(tp.Lambda);
                    var normHeight = rpcTransform.normHeight(tp.Height);

                    // Tie point j owns columns 3j..3j+2 in the order Phi, Lambda, Height, the same
                    // order used for X0 in fillMatrixAforA41. For example, the tie point at index
                    // 2 uses columns 6, 7 and 8.
                    for (int j = 0; j < this.tpList.Count; j++)
                    {
                        // Matches by Point_ID. If the same Point_ID occurs more than once in
                        // tpList, every matching column triple gets the same derivatives.
                        if (tp.Point_ID.Equals(this.tpList[j].Point_ID))
                        {
                            A.At(rowNr, j * 3, rpcTransformExtentInstance.dFlidPhi(normPhi, normLambda, normHeight));
                            A.At(rowNr, j * 3 + 1, rpcTransformExtentInstance.dFlidLambda(normPhi, normLambda, normHeight));
                            A.At(rowNr, j * 3 + 2, rpcTransformExtentInstance.dFlidHeight(normPhi, normLambda, normHeight));

                            A.At(rowNr + 1, j * 3, rpcTransformExtentInstance.dFsidPhi(normPhi, normLambda, normHeight));
                            A.At(rowNr + 1, j * 3 + 1, rpcTransformExtentInstance.dFsidLambda(normPhi, normLambda, normHeight));
                            A.At(rowNr + 1, j * 3 + 2, rpcTransformExtentInstance.dFsidHeight(normPhi, normLambda, normHeight));
                        }

                    }

                    // This must advance exactly as fillImagePointsOfTiePoints does. Both walk
                    // listPhoto and then ListTiePoints, two rows per point.
                    rowNr += 2;
                }
            }
        }

        /// <summary>
        /// Writes the image parameter part of each image point row pair. Rows advance in the same
        /// photo and tie point order as fillMatrixAforA11, and the columns are found from the
        /// photo's position in listPhoto.
        /// </summary>
        private void fillMatrixAforA13(Matrix<double> A)
        {
            int rowNr = this.imagePointOfTpStartIndex;
            // Image parameter columns come after all 3 * tpCount tie point columns.
            int columnStart = this.tpList.Count * 3;

            foreach (Photo photo in this.listPhoto)
            {
                foreach (var tp in photo.ListTiePoints)
                {
                    for (int j = 0; j < this.listPhoto.Count; j++)
                    {
                        if (photo.PhotoID.Equals(this.listPhoto[j].PhotoID))
                        {
                            // Offset of photo j inside the image block, counted from earlier
                            // photos only. For example, earlier methods [0, 0] give column 4.
                            var columnNr = this.calculateColumnPositionInMatrixA(j);

                            // Method 1 uses six columns: line and sample each get a constant term
                            // plus terms that scale with the image Y and X.
                            if (photo.RefinementMethod == 1)
                            {
                                A.At(rowNr, columnStart + columnNr, 1);
                                // Uses the image point of this tie point on this photo, so the
                                // coefficients are the measured pixel coordinates rather than
                                // projected ones.
                                A.At(rowNr, columnStart + columnNr + 1, tp.getImagePoint(photo).Coord.Y);
                                A.At(rowNr, columnStart + columnNr + 2, tp.getImagePoint(photo).Coord.X);
                                A.At(rowNr + 1, columnStart + columnNr + 3, 1);
                                A.At(rowNr + 1, columnStart + columnNr + 4, tp.getImagePoint(photo).Coord.Y);
                                A.At(rowNr + 1, columnStart + columnNr + 5, tp.getImagePoint(photo).Coord.X);
                            }

                            // Method 0 uses two columns: a line offset a0 and a sample offset b0.
                            if (photo.RefinementMethod == 0)
                            {
                                A.At(rowNr, columnStart + columnNr, 1);
                                A.At(rowNr + 1, columnStart + columnNr + 1, 1);
                            }
                        }
                    }

                    rowNr += 2;
                }
            }
        }

        /// <summary>
        /// Fills the offset pseudo-observation rows. Despite its name, ARowNr serves as the first
        /// column of the image block here, while lgerRowNr runs through the offset rows of l. With
        /// newFill false it also writes the current a0 and b0 into X0 and records each photo's X0
        /// row.
        /// </summary>
        private void fillMatrixAforA53(Matrix<double> A, Matrix<double> lger, Matrix<double> X0, List<string> idVectorXnullBild, bool newFill = false)
        {
            int X0RowNr = this.tpList.Count * 3;
            int ARowNr = this.tpList.Count * 3;
            int lgerRowNr = this.offsetOfPhotoStartIndex;
            foreach (Photo photo in listPhoto)
            {
                if (!newFill)
                {
                    if (photo.RefinementMethod == 0)
                    {
                        X0.At(X0RowNr, 0, photo.A0);
                        X0.At(X0RowNr + 1, 0, photo.B0);
                        idVectorXnullBild.Add(photo.PhotoID + " a0");
                        idVectorXnullBild.Add(photo.PhotoID + " b0");
                        photo.INDEX_IN_X = X0RowNr;
                    }

                }

                if (photo.RefinementMethod == 0)
                {
                    // The computed value is the current estimate, so each pseudo-observation
                    // compares the start value in l with the current a0 or b0.
                    lger.At(lgerRowNr, 0, photo.A0);
                    lger.At(lgerRowNr + 1, 0, photo.B0);
                }

                for (int j = 0; j < this.listPhoto.Count; j++)
                {
                    if (photo.PhotoID.Equals(this.listPhoto[j].PhotoID))
                    {
                        var columnNr = this.calculateColumnPositionInMatrixA(j);

                        if (photo.RefinementMethod == 0)
                        {
                            // A unit coefficient ties each offset row directly to its own a0 or b0
                            // column.
                            A.At(lgerRowNr, ARowNr + columnNr, 1);
                            A.At(lgerRowNr + 1, ARowNr + columnNr + 1, 1);
                        }
                    }
                }

                // Only method 0 photos take offset rows and X0 entries. This stays consistent with
                // setImage and SetAposterioriAccuracy, which also advance only for method 0.
                if (photo.RefinementMethod == 0)
                {
                    lgerRowNr += 2;
                    X0RowNr += 2;
                }
            }
        }

        /// <summary>
        /// Fills the tie point height rows and, when newFill is false, X0 and the id texts for all
        /// tie points. X0 rows follow tpList order at three rows per point.
        /// </summary>
        private void fillMatrixAforA41(Matrix<double> A, Matrix<double> lger, Matrix<double> X0, List<string> idVectorXnullTP, bool newFill = false)
        {
            int X0RowNr = 0;
            int lgerRowNr = this.heightOfTpStartIndex;
            foreach (TiePoint tp in this.tpList)
            {
                if (!newFill)
                {
                    X0.At(X0RowNr, 0, tp.Phi);
                    X0.At(X0RowNr + 1, 0, tp.Lambda);
                    X0.At(X0RowNr + 2, 0, tp.Height);
                    idVectorXnullTP.Add(tp.Point_ID + " Phi");
                    idVectorXnullTP.Add(tp.Point_ID + " Lambda");
                    idVectorXnullTP.Add(tp.Point_ID + " H");
                    tp.INDEX_IN_X = X0RowNr;
                }

                // The computed height is the current Height unknown, which the height row compares
                // against Height_Start in l.
                lger.At(lgerRowNr, 0, tp.Height);

                for (int i = 0; i < this.tpList.Count; i++)
                {
                    if (tp.Point_ID.Equals(this.tpList[i].Point_ID))
                    {
                        // A height observation depends only on that tie point's Height unknown, at
                        // column 3i + 2.
                        A.At(lgerRowNr, 3 * i + 2, 1);
                    }
                }
                // One row per tie point in l but three rows in X0, so the two counters advance at
                // different rates.
                lgerRowNr++;
                X0RowNr += 3;
            }
        }

        /// <summary>
        /// This returns the first image parameter column, relative to the image block, for photo k:
        /// two columns for each earlier method 0 photo and six for each earlier method 1 photo. For
        /// example, with earlier methods [0, 1, 0], the result is 2 + 6 + 2 = 10.
        /// </summary>
        private int calculateColumnPositionInMatrixA(int k)
        {
            int photosWithRPC = 0;
            int photosWithoutRPC = 0;

            // Only photos before k count, and photos whose method is neither 0 nor 1 add no
            // columns.
            for (int i = 0; i < k; i++)
            {
                if (this.listPhoto[i].RefinementMethod == 1)
                {
                    photosWithRPC++;
                }
                if (this.listPhoto[i].RefinementMethod == 0)
                {
                    photosWithoutRPC++;
                }
            }

            int columnNr = 0;
            columnNr = columnNr + photosWithoutRPC * 2 + photosWithRPC * 6;

            return columnNr;
        }

        /// <summary>
        /// Tie points must be set first only in the sense of layout: setTp reads rows 0 to 3t - 1,
        /// and setImage reads from 3t on.
        /// </summary>
        private void setNewParameter(Matrix<double> X)
        {
            this.setTp(X);
            this.setImage(X);
        }

        /// <summary>
        /// Tie point i takes rows 3i, 3i + 1 and 3i + 2. This relies on tpList keeping the order it
        /// had when X0 was filled.
        /// </summary>
        private void setTp(Matrix<double> vecX)
        {
            int i = 0;
            foreach (TiePoint tp in tpList)
            {
                tp.Phi = vecX.At(3 * i, 0);
                tp.Lambda = vecX.At(3 * i + 1, 0);
                tp.Height = vecX.At(3 * i + 2, 0);
                i++;
            }

        }

        /// <summary>
        /// Method 1 photos are skipped and take no rows, so their parameters are never updated by
        /// this method.
        /// </summary>
        private void setImage(Matrix<double> vecX)
        {
            int start = tpList.Count * 3;

            foreach (Photo photo in listPhoto)
            {
                if (photo.RefinementMethod == 0)
                {
                    photo.A0 = vecX.At(start, 0);
                    photo.B0 = vecX.At(start + 1, 0);
                }

                // The index moves forward only for method 0 photos, matching the layout of X0 in
                // fillMatrixAforA53.
                if (photo.RefinementMethod == 0)
                {
                    start += 2;
                }
            }
        }

        /// <summary>
        /// The constructor calls this, so every run starts from the _Start values rather than from
        /// results left by an earlier run.
        /// </summary>
        private void resetParameter()
        {
            this.resetTp();
            this.resetImage();
        }

        /// <summary>
        /// Restores the start coordinates so the first DesignMatrix linearises at the input values.
        /// </summary>
        private void resetTp()
        {
            foreach (TiePoint tp in this.tpList)
            {
                tp.Phi = tp.Phi_Start;
                tp.Lambda = tp.Lambda_Start;
                tp.Height = tp.Height_Start;
            }
        }

        /// <summary>
        /// Method 1 photos are left as they are. Method 0 photos get their start offsets back.
        /// </summary>
        private void resetImage()
        {
            foreach (Photo photo in this.listPhoto)
            {
                if (photo.RefinementMethod == 0)
                {
                    photo.A0 = photo.A0_START;
                    photo.B0 = photo.B0_START;
                    // Method 0 photos get small non-zero values for these fields. They are not
                    // estimated here.
                    photo.AL = 1.0E-12;
                    photo.AS = 1.0E-12;
                    photo.BL = 1.0E-12;
                    photo.BS = 1.0E-12;
                }
            }
        }

        /// <summary>
        /// Derives the net analysis values. Qlqlq comes from A and Qxx, and Mlq from Qlqlq scaled
        /// by m0aposteriori. QVV comes from Qll and Qlqlq, and R from QVV and P. NV uses QVV, V and
        /// m0apriori, GF uses V and R, and GRZW uses R, Qll and m0apriori. The Qxx, P and A
        /// parameters shadow the fields of the same names.
        /// </summary>
        private void NetAnalyse(Matrix<double> A, Matrix<double> Qxx, Matrix<double> P, Matrix<double> Qll, Matrix<double> V, double redundanz, double m0apriori, double m0aposteriori, double thresholdNV, out Matrix<double> R, out Matrix<double> NV, out Matrix<double> GF, out Matrix<double> GRZW, out Matrix<double> Mlq, TextWriter log = null)
        {
            Matrix<double> Qlqlq = AdjustmentHelpers.createQlqlq(A, Qxx);
            Matrix<double> Mlq1 = AdjustmentHelpers.StandardDeviationErrorFromCovarianceMatrix(AdjustmentHelpers.createMatrixClqlq(Qlqlq, m0aposteriori));

            // This and the next R computation write their trace checks to the log and do not stop
            // the adjustment.
            AdjustmentHelpers.kontrolleSpurQlqlqPnurElementeDiag(Qlqlq, P, u, n, log);
            Matrix<double> QVV = AdjustmentHelpers.createMatrixQvv(Qll, Qlqlq);

            Matrix<double> ROut = AdjustmentHelpers.kontrolleSpurQvvPnurElementeDiag(QVV, P, n, redundanz, log);

            Matrix<double> NVOut = AdjustmentHelpers.calculateNormierteVerbesserungen(QVV, V, m0apriori, n);

            Matrix<double> GFOut = AdjustmentHelpers.calculateVermutlicherGroberFehler(V, ROut);

            // 4.13 is the fixed quantile used for the limits of non-detectable errors. It does not
            // depend on the configured ThresholdMaxNV.
            double quantilNormalverteilung = 4.13;

            Matrix<double> GRZWOut = AdjustmentHelpers.calculateGrenzwertNichtErkennbarerBeobachtungsfehler(ROut, Qll, m0apriori, quantilNormalverteilung);

            Mlq = Mlq1;
            R = ROut;
            NV = NVOut;
            GF = GFOut;
            GRZW = GRZWOut;
        }

        /// <summary>
        /// For each row of the image point block, this searches every photo, tie point and pair for
        /// the owner whose id text equals id_l at that row. It then copies residual, R, NV, GF,
        /// GRZW and the a posteriori deviation into the image point's Y or X fields.
        /// </summary>
        private void setInfoNetAnalyseImagePointTP(Matrix<double> v, Matrix<double> R, Matrix<double> NV, Matrix<double> GF,
        Matrix<double> GRZW, Matrix<double> Mlq)
        {
            // For each row in the image point block, this searches all pairs by id string, so the
            // cost grows with rows times pairs. The id text must match the format built in
            // fillImagePointsOfTiePoints exactly.
            for (int i = 0; i < this.heightOfTpStartIndex; i++)
            {
                foreach (Photo photo in listPhoto)
                {
                    foreach (TiePoint tp in photo.ListTiePoints)
                    {
                        foreach (PhotoImagePointPair ippTpPair in tp.getPairList())
                        {
                            if (ippTpPair.getPhoto().Equals(photo))
                            {
                                var ip = ippTpPair.getImagePoint();

                                // The id text has two spaces between the point and the photo id.
                                // This must match fillImagePointsOfTiePoints character for
                                // character, or the row gets no owner and its values are dropped.
                                if (this.id_l[i].Equals(tp.Point_ID + " Y  " + photo.PhotoID))
                                {
                                    ip.V_Y = v.At(i, 0);
                                    ip.R_Y = R.At(i, 0);
                                    ip.NV_Y = NV.At(i, 0);
                                    ip.GF_Y = GF.At(i, 0);
                                    ip.GRZW_Y = GRZW.At(i, 0);
                                    ip.Y_STDDEV_APOST = Mlq.At(i, 0);
                                    if (this.removeGrossErrorAutomatically && i == this.positionMaxNV)
                                    {
                                        // A single flagged coordinate removes the whole point. The
                                        // tie point and all of its image points get standard
                                        // deviation 10000 and type TPOUT.
                                        this.changePointTypeToTpOut(ip.POINT_ID);
                                    }
                                }
                                if (this.id_l[i].Equals(tp.Point_ID + " X  " + photo.PhotoID))
                                {
                                    ip.V_X = v.At(i, 0);
                                    ip.R_X = R.At(i, 0);
                                    ip.NV_X = NV.At(i, 0);
                                    ip.GF_X = GF.At(i, 0);
                                    ip.GRZW_X = GRZW.At(i, 0);
                                    ip.X_STDDEV_APOST = Mlq.At(i, 0);
                                    if (this.removeGrossErrorAutomatically && i == this.positionMaxNV)
                                    {
                                        this.changePointTypeToTpOut(ip.POINT_ID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the point in tpList and every ImagePoint in imagePointList with that POINT_ID.
        /// Their standard deviations become 10000, and the next createLgemAndCll gives them
        /// variance 1e8 and counts them in observationsOut.
        /// </summary>
        private void changePointTypeToTpOut(string pointId)
        {
            foreach (TiePoint tp in this.tpList)
            {
                if (tp.Point_ID.Equals(pointId))
                {
                    tp.TYPE = "TPOUT";
                    // Only the height deviation is changed. The coordinates themselves stay in the
                    // adjustment with their current values.
                    tp.Height_Stddev = 10000;

                }
            }

            foreach (ImagePoint ip in this.imagePointList)
            {
                if (ip.POINT_ID.Equals(pointId))
                {
                    ip.TYPE = "TPOUT";
                    ip.X_STDDEV = 10000;
                    ip.Y_STDDEV = 10000;
                }
            }
        }


        /// <summary>
        /// Copies the height block statistics onto each tie point by matching id texts. Unlike
        /// image points, no a posteriori deviation from Mlq is stored for heights.
        /// </summary>
        private void setInfoNetAnalyseHeightTP(Matrix<double> V, Matrix<double> R, Matrix<double> NV, Matrix<double> GF,
        Matrix<double> GRZW, Matrix<double> Mlq)
        {
            for (int i = this.heightOfTpStartIndex; i < this.offsetOfPhotoStartIndex; i++)
            {
                foreach (TiePoint tp in this.tpList)
                {
                    if (this.id_l[i].Equals(tp.Point_ID + " H"))
                    {
                        tp.HEIGHT_V = V.At(i, 0);
                        tp.HEIGHT_R = R.At(i, 0);
                        tp.HEIGHT_NV = NV.At(i, 0);
                        tp.HEIGHT_GF = GF.At(i, 0);
                        tp.HEIGHT_GRZW = GRZW.At(i, 0);

                        // A flagged height row removes the whole tie point, in the same way as a
                        // flagged image coordinate.
                        if (this.removeGrossErrorAutomatically && i == this.positionMaxNV)
                        {
                            this.changePointTypeToTpOut(tp.Point_ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the offset block from offsetOfPhotoStartIndex to the last row. It stores R, NV, GF
        /// and GRZW on each photo's RPC_REF and the residual on its RPC.
        /// </summary>
        private void setInfoNetAnalyseImageRefinementParameter(Matrix<double> V, Matrix<double> R, Matrix<double> NV, Matrix<double> GF,
        Matrix<double> GRZW, Matrix<double> Mlq)
        {
            for (int i = this.offsetOfPhotoStartIndex; i < V.RowCount; i++)
            {
                foreach (Photo photo in this.listPhoto)
                {
                    if (this.id_l[i].Equals(photo.PhotoID + " a0"))
                    {
                        // This stores the residual, not the estimate, in photo.RPC.A0. The report
                        // prints it as V.
                        photo.RPC.A0 = V.At(i, 0);
                        photo.RPC_REF.A0_R = R.At(i, 0);
                        photo.RPC_REF.A0_NV = NV.At(i, 0);
                        photo.RPC_REF.A0_GF = GF.At(i, 0);
                        photo.RPC_REF.A0_GRZW = GRZW.At(i, 0);
                        if (this.removeGrossErrorAutomatically && i == this.positionMaxNV)
                        {
                            // This downweights the offset through the metre value. The next
                            // createLgemAndCll reads A0_STDDEV, so the effect depends on how Photo
                            // derives one from the other.
                            photo.A0_STDDEV_In_Meter = 10000;
                        }
                    }
                    if (this.id_l[i].Equals(photo.PhotoID + " b0"))
                    {
                        photo.RPC.B0 = V.At(i, 0);
                        photo.RPC_REF.B0_R = R.At(i, 0);
                        photo.RPC_REF.B0_NV = NV.At(i, 0);
                        photo.RPC_REF.B0_GF = GF.At(i, 0);
                        photo.RPC_REF.B0_GRZW = GRZW.At(i, 0);
                        if (this.removeGrossErrorAutomatically && i == this.positionMaxNV)
                        {
                            photo.B0_STDDEV_In_Meter = 10000;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns Qxx into a posteriori standard deviations as m0apost times the square root of each
        /// diagonal entry. For example, m0apost 1.2 and a diagonal of 4e-10 give 1.2 * 2e-5 =
        /// 2.4e-5, in degrees for Phi and Lambda. It also builds the 90 percent ellipses for tie
        /// points and method 0 photos.
        /// </summary>
        private void SetAposterioriAccuracy(Matrix<double> Qxx, double redundanz, double m0apost)
        {
            if (this.tpList.Count != 0)
            {
                // Replaced on the next line by the submatrix, so only its size matters for
                // readers.
                Matrix<double> QxxTie = new DenseMatrix(3 * this.tpList.Count, 3 * this.tpList.Count);
                // This is the tie point block of Qxx, 3 x 3 per point. The ellipse uses the
                // Phi/Lambda variances and their covariance.
                QxxTie = Qxx.SubMatrix(0, 3 * this.tpList.Count, 0, 3 * this.tpList.Count);
                int anzPositionTie = 0;
                foreach (TiePoint tp in this.tpList)
                {
                    tp.PHI_STDDEV_APOST = (m0apost * Math.Sqrt(Qxx.At(anzPositionTie, anzPositionTie)));
                    tp.LAMBDA_STDDEV_APOST = (m0apost * Math.Sqrt(Qxx.At(anzPositionTie + 1, anzPositionTie + 1)));
                    tp.HEIGHT_STDDEV_APOST = (m0apost * Math.Sqrt(Qxx.At(anzPositionTie + 2, anzPositionTie + 2)));
                    // The confidence ellipse depends on the redundancy through the scaling table
                    // in calculateEmpiricalConfidenceEllipse90.
                    tp.ellipse90 = this.calculateEmpiricalConfidenceEllipse90(this.calculateErrorEllipse(QxxTie.At(anzPositionTie, anzPositionTie), QxxTie.At(anzPositionTie + 1, anzPositionTie + 1), QxxTie.At(anzPositionTie, anzPositionTie + 1), m0apost), redundanz);
                    anzPositionTie += 3;
                }
            }

            if (this.listPhoto.Count != 0)
            {
                // Method 0 photos are counted to size the image block, which holds two rows each
                // from 3 * tpCount onward.
                int photoRPCCount = 0;
                foreach (Photo item in this.listPhoto)
                {
                    if (item.RefinementMethod == 0)
                        photoRPCCount++;
                }
                // Without method 0 photos there is no offset block, so the image accuracies are
                // skipped.
                if (photoRPCCount == 0)
                    return;
                Matrix<double> QxxImg = new DenseMatrix(2 * photoRPCCount, 2 * photoRPCCount);
                int RPCanz = 2 * photoRPCCount;
                // Takes the block of Qxx that starts after all tie point rows, with two rows per
                // method 0 photo, in the order setImage uses.
                QxxImg = Qxx.SubMatrix(3 * this.tpList.Count, RPCanz, 3 * this.tpList.Count, RPCanz);
                int anzPositionRPC = 0;
                foreach (Photo photo in this.listPhoto)
                {
                    if (photo.RefinementMethod == 0)
                    {
                        // anzPositionRPC advances only for method 0 photos, the same way X0RowNr
                        // does in fillMatrixAforA53.
                        photo.RPC_REF.A0_STDDEV_APOST = (m0apost * Math.Sqrt(QxxImg.At(anzPositionRPC, anzPositionRPC)));
                        photo.RPC_REF.B0_STDDEV_APOST = (m0apost * Math.Sqrt(QxxImg.At(anzPositionRPC + 1, anzPositionRPC + 1)));
                        photo.ellipse90 = calculateEmpiricalConfidenceEllipse90(calculateErrorEllipseForImage(QxxImg.At(anzPositionRPC, anzPositionRPC), QxxImg.At(anzPositionRPC + 1, anzPositionRPC + 1),
                        QxxImg.At(anzPositionRPC, anzPositionRPC + 1), photo.PixelSize, m0apost), redundanz);
                        // The plain error ellipse is stored as well as the scaled 90 percent one,
                        // and both use the same cofactor entries and pixel size.
                        photo.ellipseError=calculateErrorEllipseForImage(QxxImg.At(anzPositionRPC, anzPositionRPC), QxxImg.At(anzPositionRPC + 1, anzPositionRPC + 1),
                        QxxImg.At(anzPositionRPC, anzPositionRPC + 1), photo.PixelSize, m0apost);
                        
                        // With zero redundancy there is no empirical ellipse, because the factor
                        // stays 0. Both semi-axes are replaced with the CE90 computed from the a
                        // priori offset standard deviations.
                        if (redundanz == 0)
                        {
                            // Both axes get the same value, so the zero redundancy ellipse is a
                            // circle with no meaningful azimuth change.
                            photo.ellipse90.SemiMajorAxis = AdjustmentHelpers.CircularError90(photo.A0_STDDEV_In_Meter, photo.B0_STDDEV_In_Meter);
                            photo.ellipse90.SemiMinorAxis = AdjustmentHelpers.CircularError90(photo.A0_STDDEV_In_Meter, photo.B0_STDDEV_In_Meter);
                        }
                        anzPositionRPC += 2;
                    }
                }
            }
        }

        /// <summary>
        /// This returns the row index of the largest value, not of the largest absolute value. Ties
        /// keep the first index. The matrix must have at least one row.
        /// </summary>
        private int max(Matrix<double> matrix)
        {
            double maximum = matrix.At(0, 0);
            int i_max = 0;
            // The search starts at row 1 because row 0 already holds the starting maximum.
            for (int i = 1; i < matrix.RowCount; i++)
            {
                if (matrix.At(i, 0) > maximum)
                {
                    maximum = matrix.At(i, 0);
                    i_max = i;
                }
            }
            return i_max;
        }

        /// <summary>
        /// Builds an error ellipse from the 2x2 cofactor block of an image offset and scales both
        /// axes by pixelSize. For example, qXX 4, qYY 1, qXY 0 and m0 1 give w = 3. The axes are
        /// sqrt(0.5 * 8) = 2 and sqrt(0.5 * 2) = 1, times pixelSize, and the azimuth is 0.
        /// </summary>
        private Ellipse calculateErrorEllipseForImage(double qXX, double qYY, double qXY, double pixelSize, double m0aposteriori)
        {
            var ellipseOut = new Ellipse();

            // This is the standard error ellipse from a 2x2 cofactor block. The semi-axes are m0 *
            // sqrt((qXX + qYY +/- w) / 2), where w = sqrt((qXX - qYY)^2 + 4qXY^2).
            double expression = Math.Sqrt((qXX - qYY) * (qXX - qYY) + 4 * (qXY * qXY));


            //pixel
            double kl = Math.Sqrt(0.5 * m0aposteriori * m0aposteriori * (qXX + qYY + expression)) * pixelSize;
            double ks = Math.Sqrt(0.5 * m0aposteriori * m0aposteriori * (qXX + qYY - expression)) * pixelSize;
            double radiant;

            double term1 = qXX - qYY;

            // Atan2 gives the half angle of the principal axis in radians, which is then turned
            // into degrees.
            radiant = 0.5 * Math.Atan2(2 * qXY, term1);
            radiant = radiant * 180 / Math.PI;
            // For image ellipses the angle is negated and then wrapped into [0, 360).
            radiant = -radiant;

            if (radiant < 0.0)
                radiant = radiant + 360.0;

            ellipseOut.SemiMajorAxis = kl;
            ellipseOut.SemiMinorAxis = ks;
            ellipseOut.AzimuthOfSemiMajorAxis = radiant;
            return ellipseOut;
        }
        /// <summary>
        /// Same ellipse for Phi and Lambda cofactors. Both axes are converted from degrees to
        /// metres with the equatorial radius, so 1e-5 degrees becomes about 1.113 m. Unlike the
        /// image version, the angle is not negated.
        /// </summary>
        private Ellipse calculateErrorEllipse(double qXX, double qYY, double qXY, double m0aposteriori)
        {
            var ellipseOut = new Ellipse();

            double expression = Math.Sqrt((qXX - qYY) * (qXX - qYY) + 4 * (qXY * qXY));


            double ka = Math.Sqrt(0.5 * m0aposteriori * m0aposteriori * (qXX + qYY + expression));
            double kb = Math.Sqrt(0.5 * m0aposteriori * m0aposteriori * (qXX + qYY - expression));

            double radiant;

            double term1 = qXX - qYY;
            radiant = 0.5 * Math.Atan2(2 * qXY, term1);
            radiant = radiant * 180 / Math.PI;

            // Only negative angles are wrapped. Atan2 halves stay within (-90, 90], so the result
            // lies in [0, 90] or (270, 360).
            if (radiant < 0.0)
                radiant = radiant + 360.0;
            //meter
            ellipseOut.SemiMajorAxis = ka * 6378137.0 * Math.PI / 180.0;
            ellipseOut.SemiMinorAxis = kb * 6378137.0 * Math.PI / 180.0;
            ellipseOut.AzimuthOfSemiMajorAxis = radiant;
            return ellipseOut;
        }

        /// <summary>
        /// The factor is chosen from the redundancy, and each axis is scaled by sqrt(2 * factor).
        /// For example, a redundancy of 2 gives sqrt(18), about 4.24. A redundancy of 0 gives a
        /// factor of 0, so the axes become 0.
        /// </summary>
        private Ellipse calculateEmpiricalConfidenceEllipse90(Ellipse ellipse, double redundanz)
        {
            var ellipseOut = new Ellipse();
            double factor = 0.0;

            // Values are compared exactly. Redundancies below 1, which includes 0, leave the
            // factor at 0.
            if (redundanz == 1)
                factor = 8.526;

            if (redundanz == 2)
                factor = 9.000;

            if ((redundanz == 3) || (redundanz == 4))
                factor = 9.2025;

            if ((redundanz == 5) || (redundanz == 6))
                factor = 9.3095;

            if (redundanz >= 7 && redundanz <= 20)
                factor = 9.3950;

            if (redundanz >= 21)
                factor = 9.4800;

            ellipseOut.SemiMajorAxis = Math.Sqrt(2.0 * factor * (ellipse.SemiMajorAxis * ellipse.SemiMajorAxis));
            ellipseOut.SemiMinorAxis = Math.Sqrt(2.0 * factor * (ellipse.SemiMinorAxis * ellipse.SemiMinorAxis));
            ellipseOut.AzimuthOfSemiMajorAxis = ellipse.AzimuthOfSemiMajorAxis;
            return ellipseOut;
        }
        /// <summary>
        /// Scales both axes by the same constant and keeps the azimuth, with no dependence on
        /// redundancy.
        /// </summary>
        private Ellipse calculateTheoreticalConfidencEllipse90(Ellipse ellipse)
        {
            var ellipseOut = new Ellipse();
            double factor = 4.610;

            // This uses a fixed factor of 4.61, so each axis is scaled by about 2.147 regardless
            // of redundancy.
            ellipseOut.SemiMajorAxis = Math.Sqrt(factor * (ellipse.SemiMajorAxis * ellipse.SemiMajorAxis));
            ellipseOut.SemiMinorAxis = Math.Sqrt(factor * (ellipse.SemiMinorAxis * ellipse.SemiMinorAxis));
            ellipseOut.AzimuthOfSemiMajorAxis = ellipse.AzimuthOfSemiMajorAxis;
            return ellipseOut;
        }

        /// <summary>
        /// Writes the report from the values that Compute left on the objects and in the fields, so
        /// it must run after Compute. Section 1 lists start values, section 2 the per-observation
        /// statistics, and section 3 the adjusted coordinates and image parameters.
        /// </summary>
        public void printProtokoll()
        {
            TextWriter log = this.log;
            List<TiePoint> tpList = this.tpList;

            log.WriteLine("Date: " + System.DateTime.Now.ToString());
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("1. EINGABEDATEN ");
            log.WriteLine();
            log.WriteLine();

            log.WriteLine("1.1 NAEHERUNGSKOORDINATEN DER NEUPUNKTE UND KOORDINATEN DER FESTPUNKTE");
            log.WriteLine();
            String LFDNr = string.Format("{0,6}", "LFD.NR");
            String PUNKTNUMMER = string.Format("{0,50}", "PUNKTNUMMER");
            String Lon = string.Format("{0,18}", "Lon [deg]");
            String Lat = string.Format("{0,18}", "Lat [deg]");
            String Height = string.Format("{0,15}", "Height [m]");
            String Sigma = string.Format("{0,15}", "sigma +-[m]");
            String Sigma2 = string.Format("{0,15}", "sigma +-[m]");
            String Sigma3 = string.Format("{0,15}", "sigma +-[m]");
            log.WriteLine(LFDNr + PUNKTNUMMER + Lon + Lat + Height + Sigma + Sigma2 + Sigma3);
            log.WriteLine();
            foreach (var tp in tpList)
            {
                // The running number shown is INDEX_IN_L, the tie point's height row in l, not a
                // plain counter.
                LFDNr = string.Format("{0,6}", tp.INDEX_IN_L);
                PUNKTNUMMER = string.Format("{0,50}", tp.Point_ID);
                Lon = string.Format("{0,18}", tp.Lambda_Start.ToString("0.000000000", CultureInfo.InvariantCulture));
                Lat = string.Format("{0,18}", tp.Phi_Start.ToString("0.000000000", CultureInfo.InvariantCulture));
                Height = string.Format("{0,15}", tp.Height_Start.ToString("0.000", CultureInfo.InvariantCulture));
                Sigma = string.Format("{0,15}", "--------");
                Sigma2 = string.Format("{0,15}", "--------");
                // Only the height has an a priori deviation, so the longitude and latitude sigma
                // columns are filled with dashes.
                Sigma3 = string.Format("{0,15}", tp.Height_Stddev.ToString("0.000", CultureInfo.InvariantCulture));
                log.WriteLine(LFDNr + PUNKTNUMMER + Lon + Lat + Height + Sigma + Sigma2 + Sigma3);
            }
            log.WriteLine();
            log.WriteLine();

            log.WriteLine("1.2 NAEHERUNGSWERTE DER BILDPARAMETER");
            log.WriteLine();
            LFDNr = string.Format("{0,6}", "LFD.NR");
            String BildID = string.Format("{0,50}", "Bild_ID");
            String Parameter = string.Format("{0,18}", "Parameter");
            Sigma = string.Format("{0,23}", "sigma +-    ");
            log.WriteLine(LFDNr + BildID + Parameter + Sigma);
            log.WriteLine();
            foreach (var photo in this.listPhoto)
            {
                if (photo.RefinementMethod == 0)
                {
                    LFDNr = string.Format("{0,6}", photo.INDEX_IN_L);
                    BildID = string.Format("{0,50}", photo.PhotoID + " A0");
                    Parameter = string.Format("{0,18}", photo.A0_START_IN_METER.ToString("0.00000000", CultureInfo.InvariantCulture));
                    // This section prints the metre values of the start offsets and their
                    // deviations, while section 2.4 prints the pixel values.
                    Sigma = string.Format("{0,23}", (photo.A0_STDDEV_In_Meter.ToString("0.00000000", CultureInfo.InvariantCulture) + " [m]"));
                    log.WriteLine(LFDNr + BildID + Parameter + Sigma);

                    LFDNr = string.Format("{0,6}", (photo.INDEX_IN_L + 1));
                    BildID = string.Format("{0,50}", (photo.PhotoID + " B0"));
                    Parameter = string.Format("{0,18}", photo.B0_START_IN_METER.ToString("0.00000000", CultureInfo.InvariantCulture));
                    Sigma = string.Format("{0,23}", (photo.B0_STDDEV_In_Meter.ToString("0.00000000", CultureInfo.InvariantCulture) + " [m]"));
                    log.WriteLine(LFDNr + BildID + Parameter + Sigma);
                }
                log.WriteLine();
            }
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("Bild und Objektdaten");
            log.WriteLine();
            log.WriteLine("Anzahl der Bilder\t\t: " + listPhoto.Count);
            log.WriteLine("Anzahl der Bildpunkte\t\t: " + imagePointList.Count);
            // Both lines print the tie point count, because every tie point also carries a height
            // observation.
            log.WriteLine("Anzahl der Objektpunkte\t\t: " + tpList.Count);
            log.WriteLine("Anzahl der Verknuepfungspunkte (Höhenpasspunkte)\t: " + tpList.Count);
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("Iterationen");
            log.WriteLine();
            log.WriteLine("Iteration\tMaxDeltaX\tMaxAtPv");
            log.WriteLine();
            // Iterations are numbered from 1, so entry i - 1 of each list belongs to printed
            // iteration i.
            for (int i = 1; i < (this.listMaximumDeltaX.Count + 1); i++)
            {
                log.WriteLine(i + "\t\t" + this.listMaximumDeltaX[i - 1].ToString("0.0##e+00", CultureInfo.InvariantCulture) + "\t" + this.listMaximumAtPv[i - 1].ToString("0.0##e+00", CultureInfo.InvariantCulture));
            }
            log.WriteLine();
            // The stopping threshold is shown in both metres and the equivalent degrees, using the
            // same conversion as the stop test.
            log.WriteLine("Abbruchkriterium MaxDeltaX kleiner als :" + this.stopIteration + "[m] entspricht " + (this.stopIteration / 6378137.0 * 180.0 / Math.PI).ToString("0.0##e+00", CultureInfo.InvariantCulture) + "[grad]");
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("Daten der Ausgleichung");
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("Anzahl der Beobachtungen\t:" + this.n);
            log.WriteLine("Anzahl der Unbekannten\t\t:" + this.u);
            // Printed from n and u, so it matches the redundancy used in the adjustment.
            log.WriteLine("Redundanz\t\t\t:" + (this.n - this.u));
            log.WriteLine("m0 apriori\t\t\t:" + this.m0apriori.ToString("0.00000", CultureInfo.InvariantCulture));
            log.WriteLine("m0 aposteriori\t\t\t:" + this.m0aposteriori.ToString("0.00000", CultureInfo.InvariantCulture));
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("2. ANALYSE DER BEOBACHTUNGEN  ");
            log.WriteLine();
            log.WriteLine();
            log.WriteLine("B\t= BEOBACHTUNG");
            log.WriteLine("V\t= VERBESSERUNG");
            log.WriteLine("MFapri\t= MITTLERER BEOBACHTUNGSFEHLER VOR DER AUSGLEICHUNG");
            log.WriteLine("MFapost\t= MITTLERER BEOBACHTUNGSFEHLER NACH DER AUSGLEICHUNG");
            log.WriteLine("EV\t= REDUNDANZANTEIL, RELATIVER EINFLUSS AUF DIE VERBESSERUNG");
            log.WriteLine("GF\t= VERMUTLICHE GROESSE EINES GROBEN BEOBACHTUNGSFEHLERS");
            log.WriteLine("NV\t= NORMIERTE VERBESSERUNG (SUCHE GROBER FEHLER)");
            log.WriteLine("GRZW\t= GRENZWERT FUER NICHT ERKENNBARE BEOBACHTUNGSFEHLER (innere Zuverlaessigkeit)");
            log.WriteLine("**\t= GROBER FEHLER WIRD VERMUTET");
            log.WriteLine("***\t= GROBER FEHLER SEHR WAHRSCHEINLICH");


            log.WriteLine();
            log.WriteLine();

            log.WriteLine("2.1 BILDKOORDINATEN ");
            log.WriteLine();

            LFDNr = string.Format("{0,6}", "LFD.NR");
            PUNKTNUMMER = string.Format("{0,50}", "Punkt_ID");
            BildID = string.Format("{0,50}", "Bild_ID");
            String B = string.Format("{0,18}", "B [p]");
            String MFapri = string.Format("{0,18}", "MFapri [p]");
            String MFapost = string.Format("{0,18}", "MFapost [p]");
            String V = string.Format("{0,18}", "V [p]");
            String EV = string.Format("{0,8}", "EV");
            String KONTR = string.Format("{0,15}", "KONTROLLIERT");
            String ZweiEn = string.Format("{0,12}", "NV");
            String VK = string.Format("{0,5}", " ");
            String GF = string.Format("{0,15}", "GF [p]");
            String GF2 = string.Format("{0,15}", "GRZW [p]");
            log.WriteLine(LFDNr + PUNKTNUMMER + BildID + B + MFapri + MFapost + V + EV + KONTR + ZweiEn + VK + GF + GF2);
            log.WriteLine();

            // Uses the same photo, tie point and pair walk as fillImagePointsOfTiePoints, so rows
            // appear in l order and INDEX_IN_L + 1 is always the X row.
            foreach (var photo in this.listPhoto)
            {
                foreach (var tp in photo.ListTiePoints)
                {
                    foreach (var ippTpPair in tp.getPairList())
                    {
                        if (ippTpPair.getPhoto().Equals(photo))
                        {
                            var ip = ippTpPair.getImagePoint();

                            LFDNr = string.Format("{0,6}", ip.INDEX_IN_L);
                            PUNKTNUMMER = string.Format("{0,50}", ip.POINT_ID + " Y");
                            BildID = string.Format("{0,50}", ip.PHOTO_ID);
                            B = string.Format("{0,18}", ip.Y_START.ToString("0.0000", CultureInfo.InvariantCulture));
                            MFapri = string.Format("{0,18}", ip.Y_STDDEV.ToString("0.000", CultureInfo.InvariantCulture));
                            MFapost = string.Format("{0,18}", ip.Y_STDDEV_APOST.ToString("0.000", CultureInfo.InvariantCulture));
                            V = string.Format("{0,18}", ip.V_Y.ToString("0.000", CultureInfo.InvariantCulture));
                            // R is printed as a percentage, for example 0.25 becomes 25.0, and the
                            // same value picks the category text.
                            EV = string.Format("{0,8}", (ip.R_Y * 100).ToString("0.0", CultureInfo.InvariantCulture));
                            KONTR = string.Format("{0,15}", getKontrolliertheit(ip.R_Y));
                            ZweiEn = string.Format("{0,12}", ip.NV_Y.ToString("0.00", CultureInfo.InvariantCulture));
                            VK = string.Format("{0,5}", bildeVertrauenskategorie(ip.NV_Y));
                            GF = string.Format("{0,15}", ip.GF_Y.ToString("0.000", CultureInfo.InvariantCulture));
                            GF2 = string.Format("{0,15}", ip.GRZW_Y.ToString("0.000", CultureInfo.InvariantCulture));

                            log.WriteLine(LFDNr + PUNKTNUMMER + BildID + B + MFapri + MFapost + V + EV + KONTR + ZweiEn + VK + GF + GF2);

                            LFDNr = string.Format("{0,6}", (ip.INDEX_IN_L + 1));
                            PUNKTNUMMER = string.Format("{0,50}", ip.POINT_ID + " X");
                            BildID = string.Format("{0,50}", ip.PHOTO_ID);
                            B = string.Format("{0,18}", ip.X_START.ToString("0.0000", CultureInfo.InvariantCulture));
                            MFapri = string.Format("{0,18}", ip.X_STDDEV.ToString("0.000", CultureInfo.InvariantCulture));
                            MFapost = string.Format("{0,18}", ip.X_STDDEV_APOST.ToString("0.000", CultureInfo.InvariantCulture));
                            V = string.Format("{0,18}", ip.V_X.ToString("0.000", CultureInfo.InvariantCulture));
                            EV = string.Format("{0,8}", (ip.R_X * 100).ToString("0.0", CultureInfo.InvariantCulture));
                            KONTR = string.Format("{0,15}", getKontrolliertheit(ip.R_X));
                            ZweiEn = string.Format("{0,12}", ip.NV_X.ToString("0.00", CultureInfo.InvariantCulture));
                            VK = string.Format("{0,5}", bildeVertrauenskategorie(ip.NV_X));
                            GF = string.Format("{0,15}", ip.GF_X.ToString("0.000", CultureInfo.InvariantCulture));
                            GF2 = string.Format("{0,15}", ip.GRZW_X.ToString("0.000", CultureInfo.InvariantCulture));

                            log.WriteLine(LFDNr + PUNKTNUMMER + BildID + B + MFapri + MFapost + V + EV + KONTR + ZweiEn + VK + GF + GF2);
                        }

                    }

                }
            }

            log.WriteLine();

            // Prints whatever INDEX_IN_L and statistics the reference points' image points hold.
            // This class writes those fields only for image points reached through tie point
            // pairs.
            foreach (var photo in this.listPhoto)
            {
                foreach (var rp in photo.ListReferencePoints)
                {
                    var ip = rp.ImagePoint;

                    LFDNr = string.Format("{0,6}", ip.INDEX_IN_L);
                    PUNKTNUMMER = string.Format("{0,50}", ip.POINT_ID + " Y");
                    BildID = string.Format("{0,50}", ip.PHOTO_ID);
                    B = string.Format("{0,18}", ip.Y_START.ToString("0.0000", CultureInfo.InvariantCulture));
                    MFapri = string.Format("{0,18}", ip.Y_STDDEV.ToString("0.000", CultureInfo.InvariantCulture));
                    MFapost = string.Format("{0,18}", ip.Y_STDDEV_APOST.ToString("0.000", CultureInfo.InvariantCulture));
                    V = string.Format("{0,18}", ip.V_Y.ToString("0.000", CultureInfo.InvariantCulture));
                    EV = string.Format("{0,8}", (ip.R_Y * 100).ToString("0.0", CultureInfo.InvariantCulture));
                    KONTR = string.Format("{0,15}", getKontrolliertheit(ip.R_Y));
                    ZweiEn = string.Format("{0,12}", ip.NV_Y.ToString("0.00", CultureInfo.InvariantCulture));
                    VK = string.Format("{0,5}", bildeVertrauenskategorie(ip.NV_Y));
                    GF = string.Format("{0,15}", ip.GF_Y.ToString("0.000", CultureInfo.InvariantCulture));
                    GF2 = string.Format("{0,15}", ip.GRZW_Y.ToString("0.000", CultureInfo.InvariantCulture));

                    log.WriteLine(LFDNr + PUNKTNUMMER + BildID + B + MFapri + MFapost + V + EV + KONTR + ZweiEn + VK + GF + GF2);

                    LFDNr = string.Format("{0,6}", (ip.INDEX_IN_L + 1));
                    PUNKTNUMMER = string.Format("{0,50}", ip.POINT_ID + " X");
                    BildID = string.Format("{0,50}", ip.PHOTO_ID);
                    B = string.Format("{0,18}", ip.X_START.ToString("0.0000", CultureInfo.InvariantCulture));
                    MFapri = string.Format("{0,18}", ip.X_STDDEV.ToString("0.000", CultureInfo.InvariantCulture));
                    MFapost = string.Format("{0,18}", ip.X_STDDEV_APOST.ToString("0.000", CultureInfo.InvariantCulture));
                    V = string.Format("{0,18}", ip.V_X.ToString("0.000", CultureInfo.InvariantCulture));
                    EV = string.Format("{0,8}", (ip.R_X * 100).ToString("0.0", CultureInfo.InvariantCulture));
                    KONTR = string.Format("{0,15}", getKontrolliertheit(ip.R_X));
                    ZweiEn = string.Format("{0,12}", ip.NV_X.ToString("0.00", CultureInfo.InvariantCulture));
                    VK = string.Format("{0,5}", bildeVertrauenskategorie(ip.NV_X));
                    GF = string.Format("{0,15}", ip.GF_X.ToString("0.000", CultureInfo.InvariantCulture));
                    GF2 = string.Format("{0,15}", ip.GRZW_X.ToString("0.000", CultureInfo.InvariantCulture));

                    log.WriteLine(LFDNr + PUNKTNUMMER + BildID + B + MFapri + MFapost + V + EV + KONTR + ZweiEn + VK + GF + GF2);
                }

            }

            log.WriteLine();
            log.WriteLine();
            // Section 2.2 writes only its header, and no rows follow it.
            log.WriteLine("2.2 VOLL-PASSPUNKTE ");
            log.WriteLine();

            LFDNr = string.Format("{0,6}", "LFD.NR");
            PUNKTNUMMER = string.Format("{0,50}", "Punkt_ID");
            B = string.Format("{0,18}", "B [m]");
            MFapri = string.Format("{0,18}", "MFapri [m]");
            V = string.Format("{0,18}", "V [m]");
            EV = string.Format("{0,8}", "EV");
            KONTR = string.Format("{0,15}", "KONTROLLIERT");
            ZweiEn = string.Format("{0,12}", "NV");
            VK = string.Format("{0,5}", " ");
            GF = string.Format("{0,15}", "GF [m]");
            GF2 = string.Format("{0,15}", "GRZW [m]");
            log.WriteLine(LFDNr + PUNKTNUMMER + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);
            log.WriteLine();

            log.WriteLine();
            log.WriteLine();
            log.WriteLine("2.3 HOEHEN-PASSPUNKTE ");
            log.WriteLine();

            LFDNr = string.Format("{0,6}", "LFD.NR");
            PUNKTNUMMER = string.Format("{0,50}", "Punkt_ID");
            B = string.Format("{0,18}", "B [m]");
            MFapri = string.Format("{0,18}", "MFapri [m]");
            V = string.Format("{0,18}", "V [p]");
            EV = string.Format("{0,8}", "EV");
            KONTR = string.Format("{0,15}", "KONTROLLIERT");
            ZweiEn = string.Format("{0,12}", "NV");
            VK = string.Format("{0,5}", " ");
            GF = string.Format("{0,15}", "GF [m]");
            GF2 = string.Format("{0,15}", "GRZW [m]");
            log.WriteLine(LFDNr + PUNKTNUMMER + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);
            log.WriteLine();

            // One row per tie point in tpList order. TPOUT points are listed too, with their 10000
            // a priori deviation.
            foreach (TiePoint tp in tpList)
            {
                LFDNr = string.Format("{0,6}", tp.INDEX_IN_L);
                PUNKTNUMMER = string.Format("{0,50}", tp.Point_ID + " H");
                B = string.Format("{0,18}", tp.Height_Start.ToString("0.000000", CultureInfo.InvariantCulture));
                MFapri = string.Format("{0,18}", tp.Height_Stddev.ToString("0.000000", CultureInfo.InvariantCulture));
                V = string.Format("{0,18}", tp.HEIGHT_V.ToString("0.000", CultureInfo.InvariantCulture));
                EV = string.Format("{0,8}", (tp.HEIGHT_R * 100).ToString("0.0", CultureInfo.InvariantCulture));
                KONTR = string.Format("{0,15}", getKontrolliertheit(tp.HEIGHT_R));
                ZweiEn = string.Format("{0,12}", tp.HEIGHT_NV.ToString("0.00", CultureInfo.InvariantCulture));
                VK = string.Format("{0,5}", bildeVertrauenskategorie(tp.HEIGHT_NV));
                GF = string.Format("{0,15}", tp.HEIGHT_GF.ToString("0.000", CultureInfo.InvariantCulture));
                GF2 = string.Format("{0,15}", tp.HEIGHT_GRZW.ToString("0.000", CultureInfo.InvariantCulture));

                log.WriteLine(LFDNr + PUNKTNUMMER + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);
            }

            log.WriteLine();
            log.WriteLine();
            log.WriteLine("2.4 BILD_PARAMETER");
            log.WriteLine();

            LFDNr = string.Format("{0,6}", "LFD.NR");
            BildID = string.Format("{0,50}", "Bild_ID");
            B = string.Format("{0,18}", "B [pixel]");
            MFapri = string.Format("{0,18}", "MFapri [p]");
            V = string.Format("{0,18}", "V [p]");
            EV = string.Format("{0,8}", "EV");
            KONTR = string.Format("{0,15}", "KONTROLLIERT");
            ZweiEn = string.Format("{0,12}", "NV");
            VK = string.Format("{0,5}", " ");
            GF = string.Format("{0,15}", "GF [p]");
            GF2 = string.Format("{0,15}", "GRZW [p]");
            log.WriteLine(LFDNr + BildID + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);
            log.WriteLine();
            // Only method 0 photos are listed. A blank line is still written for every photo,
            // including method 1 ones.
            foreach (var photo in this.listPhoto)
            {
                if (photo.RefinementMethod == 0)
                {
                    LFDNr = string.Format("{0,6}", photo.INDEX_IN_L);
                    BildID = string.Format("{0,50}", photo.PhotoID + " A0");
                    B = string.Format("{0,18}", photo.A0_START.ToString("0.000000", CultureInfo.InvariantCulture));
                    MFapri = string.Format("{0,18}", photo.A0_STDDEV.ToString("0.000000", CultureInfo.InvariantCulture));
                    V = string.Format("{0,18}", photo.RPC.A0.ToString("0.000", CultureInfo.InvariantCulture));
                    EV = string.Format("{0,8}", (photo.RPC_REF.A0_R * 100).ToString("0.0", CultureInfo.InvariantCulture));
                    KONTR = string.Format("{0,15}", getKontrolliertheit(photo.RPC_REF.A0_R));
                    ZweiEn = string.Format("{0,12}", photo.RPC_REF.A0_NV.ToString("0.00", CultureInfo.InvariantCulture));
                    VK = string.Format("{0,5}", bildeVertrauenskategorie(photo.RPC_REF.A0_NV));
                    GF = string.Format("{0,15}", photo.RPC_REF.A0_GF.ToString("0.000", CultureInfo.InvariantCulture));
                    GF2 = string.Format("{0,15}", photo.RPC_REF.A0_GRZW.ToString("0.000", CultureInfo.InvariantCulture));

                    log.WriteLine(LFDNr + BildID + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);

                    LFDNr = string.Format("{0,6}", (photo.INDEX_IN_L + 1));
                    BildID = string.Format("{0,50}", photo.PhotoID + " B0");
                    B = string.Format("{0,18}", photo.B0_START.ToString("0.000000", CultureInfo.InvariantCulture));
                    MFapri = string.Format("{0,18}", photo.B0_STDDEV.ToString("0.000000", CultureInfo.InvariantCulture));
                    V = string.Format("{0,18}", photo.RPC.B0.ToString("0.000", CultureInfo.InvariantCulture));
                    EV = string.Format("{0,8}", (photo.RPC_REF.B0_R * 100).ToString("0.0", CultureInfo.InvariantCulture));
                    KONTR = string.Format("{0,15}", getKontrolliertheit(photo.RPC_REF.B0_R));
                    ZweiEn = string.Format("{0,12}", photo.RPC_REF.B0_NV.ToString("0.00", CultureInfo.InvariantCulture));
                    VK = string.Format("{0,5}", bildeVertrauenskategorie(photo.RPC_REF.B0_NV));
                    GF = string.Format("{0,15}", photo.RPC_REF.B0_GF.ToString("0.000", CultureInfo.InvariantCulture));
                    GF2 = string.Format("{0,15}", photo.RPC_REF.B0_GRZW.ToString("0.000", CultureInfo.InvariantCulture));

                    log.WriteLine(LFDNr + BildID + B + MFapri + V + EV + KONTR + ZweiEn + VK + GF + GF2);
                }
                log.WriteLine();
            }

            log.WriteLine();
            log.WriteLine();

            log.WriteLine("3. ERGEBNISSE DER AUSGLEICHUNG");
            log.WriteLine();
            log.WriteLine("3.1 NEUPUNKTKOORDINATEN UND FESTPUNKTKOORDINATEN");
            log.WriteLine();
            LFDNr = string.Format("{0,6}", "LFD.NR");
            PUNKTNUMMER = string.Format("{0,50}", "PUNKTNUMMER");
            Lon = string.Format("{0,18}", "Lon [deg]");
            Lat = string.Format("{0,18}", "Lat [deg]");
            Height = string.Format("{0,15}", "Height [m]");
            Sigma = string.Format("{0,15}", "sigma [m]");
            Sigma2 = string.Format("{0,15}", "sigma [m]");
            Sigma3 = string.Format("{0,15}", "sigma [m]");
            log.WriteLine(LFDNr + PUNKTNUMMER + Lon + Lat + Height + Sigma + Sigma2 + Sigma3);
            log.WriteLine();
            // Prints the adjusted coordinates. The first sigma column is longitude, the second
            // latitude, the third the height deviation from SetAposterioriAccuracy.
            foreach (TiePoint tp in tpList)
            {
                LFDNr = string.Format("{0,6}", tp.INDEX_IN_L);
                PUNKTNUMMER = string.Format("{0,50}", tp.Point_ID);
                Lon = string.Format("{0,18}", tp.Lambda.ToString("0.000000000", CultureInfo.InvariantCulture));
                Lat = string.Format("{0,18}", tp.Phi.ToString("0.000000000", CultureInfo.InvariantCulture));
                Height = string.Format("{0,15}", tp.Height.ToString("0.000", CultureInfo.InvariantCulture));
                Sigma = string.Format("{0,15}", "+- " + tp.LAMBDA_STDDEV_APOST_METER.ToString("0.000", CultureInfo.InvariantCulture));
                Sigma2 = string.Format("{0,15}", "+- " + tp.PHI_STDDEV_APOST_METER.ToString("0.000", CultureInfo.InvariantCulture));
                Sigma3 = string.Format("{0,15}", "+- " + tp.HEIGHT_STDDEV_APOST.ToString("0.000", CultureInfo.InvariantCulture));
                log.WriteLine(LFDNr + PUNKTNUMMER + Lon + Lat + Height + Sigma + Sigma2 + Sigma3);
            }

            log.WriteLine();
            log.WriteLine();
            log.WriteLine("3.2 BILDPARAMETER");
            log.WriteLine();
            LFDNr = string.Format("{0,6}", "LFD.NR");
            BildID = string.Format("{0,50}", "Bild_ID");
            Parameter = string.Format("{0,18}", "Parameter");
            Sigma = string.Format("{0,23}", "sigma +-        ");
            log.WriteLine(LFDNr + BildID + Parameter + Sigma);
            log.WriteLine();
            foreach (var photo in this.listPhoto)
            {
                if (photo.RefinementMethod == 0)
                {
                    LFDNr = string.Format("{0,6}", photo.INDEX_IN_L);
                    BildID = string.Format("{0,50}", photo.PhotoID + " A0");
                    // This prints the estimated offset itself, from photo.A0, with its a
                    // posteriori deviation in pixels.
                    Parameter = string.Format("{0,18}", photo.A0.ToString("0.00000000", CultureInfo.InvariantCulture));
                    Sigma = string.Format("{0,23}", (photo.RPC_REF.A0_STDDEV_APOST.ToString("0.00000000", CultureInfo.InvariantCulture) + " [pixel]"));
                    log.WriteLine(LFDNr + BildID + Parameter + Sigma);
                    LFDNr = string.Format("{0,6}", (photo.INDEX_IN_L + 1));
                    BildID = string.Format("{0,50}", (photo.PhotoID + " B0"));
                    Parameter = string.Format("{0,18}", photo.B0.ToString("0.00000000", CultureInfo.InvariantCulture));
                    Sigma = string.Format("{0,23}", (photo.RPC_REF.B0_STDDEV_APOST.ToString("0.00000000", CultureInfo.InvariantCulture) + " [pixel]"));
                    log.WriteLine(LFDNr + BildID + Parameter + Sigma);
                }
                log.WriteLine();
            }
            // The report closes and disposes the shared writer. Nothing can write to the log after
            // this, including another Compute.
            log.Close();
            log.Dispose();
        }

        /// <summary>
        /// The redundancy share is turned into a percentage for the category. For example, r = 0.25
        /// gives 25, which is "normal". Anything above 99.99 counts as "voll".
        /// </summary>
        private string getKontrolliertheit(double wert)
        {
            wert = wert * 100;
            String rs = null;
            // Upper bounds are inclusive. For example, r = 0.01 gives exactly 1, which is
            // "---NICHT", and r = 0.10 gives 10, which is "schlecht".
            if (wert <= 1)
            {
                rs = "---NICHT";
            }
            else if ((wert > 1) && (wert <= 10))
            {
                rs = "schlecht";
            }
            else if ((wert > 10) && (wert <= 40))
            {
                rs = "  normal";
            }
            else if ((wert > 40) && (wert <= 99.99))
            {
                rs = "     gut";
            }
            else
            {
                rs = "    voll";
            }

            return rs;
        }

        /// <summary>
        /// NV &lt;= 2.5 gets no mark, NV in (2.5, 4] gets "**", and anything higher gets "***".
        /// These limits are fixed, separate from the configured threshold.
        /// </summary>
        private string bildeVertrauenskategorie(double NV)
        {
            string vk = "";
            // NV is compared signed, so a large negative value gets no mark.
            if (NV <= 2.5)
            {
                vk = "";
            }
            else if (NV > 2.5 && NV <= 4)
            {
                vk = "**";
            }
            else
            {
                vk = "***";
            }

            return vk;
        }

        /// <summary>
        /// Only nadir photos count toward the CE90 maximum. If there are none, ce90max stays -1,
        /// and only m0 can trigger the result.
        /// </summary>
        private bool m0apost_or_ce90_tooBig(double th_m0, double th_ce90)
        {
            // Non-nadir photos are ignored even when their CE90 is larger, and either condition
            // alone is enough to return true.
            double ce90max = -1.0;
            foreach (var photo in this.listPhoto)
            {
                if (photo.isNadir == 1)
                {
                    if (photo.CE_90_APOST_IN_METER > ce90max)
                        ce90max = photo.CE_90_APOST_IN_METER;
                }
            }
            bool m0apost_or_ce90_toobig = false;
            if (ce90max > th_ce90 || this.m0aposteriori > th_m0)
                m0apost_or_ce90_toobig = true;
            return m0apost_or_ce90_toobig;
        }
    }
}
