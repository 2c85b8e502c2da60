/*
 * Refines the correction terms A0, AL, AS, B0, BL and BS of an RPC image model by least squares
 * over ground control points, as either a two-term bias or a six-term affine correction.
 * SetAffTrsParameters calls blockAdjustment repeatedly. Each call builds one equation system in
 * which every GCP gives two image observations and three object observations, and the correction
 * terms enter as weighted pseudo-observations of their prior values. Each pass linearizes, solves
 * and writes the new object coordinates into the GCPs and the new terms into RpcRefinementResult
 * and RpcParameters, then tests normalized residuals. A flagged GCP or the terms are down-weighted
 * and the pass restarts; if no pass completes, the original six terms are put back on the
 * transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.CoordinateSystems;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
namespace QUARONEX.LibGo.Data.Numerics
{
    /// <summary>
    /// Keeps state between calls: RpcRefinementResult holds the priors and sigmas that seed the
    /// next adjustment pass, and the transform's correction terms are edited in place.
    /// </summary>
    public class RpcRefinement
    {
        /// <summary>
        /// Projects GCP object coordinates to image coordinates and supplies the normalization used
        /// for the partial derivatives. Its rpcParameters are saved and, on failure, restored by
        /// SetAffTrsParameters.
        /// </summary>
        RpcTransform rpcTransform;
        /// <summary>
        /// Optional: every write goes through ?., so a null log only turns off the trace.
        /// </summary>
        TextWriter log;
        /// <summary>
        /// Bias gives two correction unknowns (A0, B0) and affine gives six. Every size and index
        /// offset of the parameter block depends on this choice.
        /// </summary>
        RpcRefinementCorrectionType typeOfCorrection;
        
        /// <summary>
        /// Taken from the transform at construction. setImageOffset writes each iteration's term
        /// estimates into it.
        /// </summary>
        public RpcParameters RpcParameters { get; }
        /// <summary>
        /// Serves as both input and output: its current terms and sigmas become the prior
        /// pseudo-observations and starting values of the next adjustment pass.
        /// </summary>
        public RpcRefinementResult RpcRefinementResult { get; private set; }
                
        public RpcRefinement(RpcTransform rpcTransform, double pixelSize, double stddevA0, double stddevB0, 
                             RpcRefinementCorrectionType typeOfCorrection, TextWriter log = null)
        {
            this.rpcTransform = rpcTransform;
            RpcParameters = rpcTransform.rpcParameters;
            this.log = log;
            this.typeOfCorrection = typeOfCorrection;
            // Priors are in pixels: for example, stddevA0 = 3 with pixelSize = 0.5 gives 6. A
            // sigma of 10000 on AL, AS, BL and BS gives those priors almost no weight, so in
            // affine mode the GCPs settle them. Bias mode never reads these four sigmas.
            RpcRefinementResult = new RpcRefinementResult()
            {
                STDDEV_A0 = stddevA0 / pixelSize, STDDEV_B0 = stddevB0 / pixelSize, //in pixel
                STDDEV_AL = 10000.0, STDDEV_AS = 10000.0, STDDEV_BL = 10000.0, STDDEV_BS = 10000.0
            };
        }

        /// <summary>
        /// Runs the adjustment with gross-error elimination and returns the shared result object.
        /// thresholdMaxNV bounds the normalized residuals and maxIterations caps the linearization
        /// steps per pass. thresholdMaxDeltaX is a ground length that blockAdjustment converts to
        /// degrees with radius 6378137.
        /// </summary>
        public RpcRefinementResult SetAffTrsParameters(List<GroundControlPoint> listGroundControlPoints, 
                                                       double thresholdMaxNV = 4.0, int maxIterations = 10, 
                                                       double thresholdMaxDeltaX = 0.001)
        {
            // Snapshot of the six terms, so that a failed refinement leaves the transform's terms
            // as they were.
            double oldA0 = rpcTransform.rpcParameters.A0;
            double oldAL = rpcTransform.rpcParameters.AL;
            double oldAS = rpcTransform.rpcParameters.AS;
            double oldB0 = rpcTransform.rpcParameters.B0;
            double oldBL = rpcTransform.rpcParameters.BL;
            double oldBS = rpcTransform.rpcParameters.BS;

            // Each pass either finishes (true) or marks one gross error and asks for a rerun
            // (false). The GCP count bounds the reruns; for example, 5 GCPs allow at most 5
            // passes.
            for (int i = 0; i < listGroundControlPoints.Count; i++)
            {
                if (blockAdjustment(listGroundControlPoints, thresholdMaxNV, maxIterations, thresholdMaxDeltaX))
                {
                    break;
                }
            }

            // Also taken when the loop ran out of passes. With an empty list, blockAdjustment
            // never runs and the flag keeps whatever value it had. Only the six terms are
            // restored; GCP ObjectCoords keep what the last pass left.
            if (!RpcRefinementResult.blockAdjustmentCompleted)
            {
                rpcTransform.rpcParameters.A0 = oldA0;
                rpcTransform.rpcParameters.AL = oldAL;
                rpcTransform.rpcParameters.AS = oldAS;
                rpcTransform.rpcParameters.B0 = oldB0;
                rpcTransform.rpcParameters.BL = oldBL;
                rpcTransform.rpcParameters.BS = oldBS;
            }
            return RpcRefinementResult;
        }

        /// <summary>
        /// One full adjustment pass. Returns true to stop the caller's loop (success, too few GCPs
        /// or no convergence) and false only after marking a gross error. blockAdjustmentCompleted
        /// tells success apart from the other true cases.
        /// </summary>
        bool blockAdjustment(List<GroundControlPoint> listGcp, double thresholdMaxNV, int maxIterations, double thresholdMaxDeltaX)
        {
            // a) Gleichungs- und Unbekanntensystem
            int n1 = listGcp.Count * 2;
            // n1 counts image rows, n2 object rows and n5 correction-term pseudo-observation rows.
            // Rows are ordered image, object, terms everywhere in this class.
            int n2 = listGcp.Count * 3;
            int n5 = 2;
            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                n5 = 6;
            }

            // Example with 5 GCPs in affine mode: n = 10 + 15 + 6 = 31, u = 15 + 6 = 21, r = 10.
            // Because n5 equals u2, the redundancy is always 2 per GCP, and unused GCPs count too
            // because they stay in the system.
            int n = n1 + n2 + n5;
            int u1 = n2;
            int u2 = 2;
            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                u2 = 6;
            }
            int u = u1 + u2; //es m?ssen nicht alle Bildkoordinaten verzerrt werden
            int r = n - u;
            // Placeholder until the first iteration computes the real value. It is left as is when
            // the too-few-GCP exit is taken.
            RpcRefinementResult.m0aposteriori = 1000.0;

            log?.WriteLine("***************************************************");
            log?.WriteLine("RPC Refinement - Single Image Adjustment with GCPs.");
            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                log?.WriteLine("correction type: bias correction");
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                log?.WriteLine("correction type: affine correction");
            }
            log?.WriteLine("n: " + n.ToString());
            log?.WriteLine("u: " + u.ToString());
            log?.WriteLine("redundanz: " + r.ToString());
            log?.WriteLine("--------GCPs---------");
            log?.WriteLine("GCPs count: " + listGcp.Count.ToString());
            // Unused GCPs stay in listGcp and in n and u; they are only down-weighted through
            // their large sigmas.
            int gcpUsed = listGcp.FindAll(s => s.Used).Count;
            log?.WriteLine("GCPs used: " + gcpUsed.ToString());
            int gcpRemoved = listGcp.FindAll(s => !s.Used).Count;
            log?.WriteLine("GCPs removed: " + gcpRemoved.ToString());
            foreach (var gcp in listGcp)
            {
                log?.WriteLine("PointID: " + gcp.PointID.ToString());
                log?.WriteLine("x: " + gcp.ImageCoords.X.ToString() + " (" + gcp.ImageCoordsStddev.X.ToString() + ")");
                log?.WriteLine("y: " + gcp.ImageCoords.Y.ToString() + " (" + gcp.ImageCoordsStddev.Y.ToString() + ")");
                // Horizontal sigmas are stored in degrees. 111319.49079327357 equals 6378137 * pi
                // / 180, so these log lines print them as ground lengths on the same radius the
                // convergence test uses.
                log?.WriteLine("X: " + gcp.ObjectCoordsStart.X.ToString() + " (" + (gcp.ObjectCoordsStddev.X * 111319.49079327357).ToString() + ")");
                log?.WriteLine("Y: " + gcp.ObjectCoordsStart.Y.ToString() + " (" + (gcp.ObjectCoordsStddev.Y * 111319.49079327357).ToString() + ")");
                log?.WriteLine("Z: " + gcp.ObjectCoordsStart.Z.ToString() + " (" + gcp.ObjectCoordsStddev.Z.ToString() + ")");
            }
            log?.WriteLine("--------Image---------");
            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                log?.WriteLine("A0: " + RpcRefinementResult.A0.ToString() + " (" + RpcRefinementResult.STDDEV_A0.ToString() + ")");
                log?.WriteLine("B0: " + RpcRefinementResult.B0.ToString() + " (" + RpcRefinementResult.STDDEV_B0.ToString() + ")");
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                log?.WriteLine("A0: " + RpcRefinementResult.A0.ToString() + " (" + RpcRefinementResult.STDDEV_A0.ToString() + ")");
                log?.WriteLine("AL: " + RpcRefinementResult.AL.ToString() + " (" + RpcRefinementResult.STDDEV_AL.ToString() + ")");
                log?.WriteLine("AS: " + RpcRefinementResult.AS.ToString() + " (" + RpcRefinementResult.STDDEV_AS.ToString() + ")");
                log?.WriteLine("B0: " + RpcRefinementResult.B0.ToString() + " (" + RpcRefinementResult.STDDEV_B0.ToString() + ")");
                log?.WriteLine("BL: " + RpcRefinementResult.BL.ToString() + " (" + RpcRefinementResult.STDDEV_BL.ToString() + ")");
                log?.WriteLine("BS: " + RpcRefinementResult.BS.ToString() + " (" + RpcRefinementResult.STDDEV_BS.ToString() + ")");
            }


            // Affine mode needs at least four used GCPs. This exit returns true, so the caller
            // stops retrying and restores the old terms.
            if (typeOfCorrection == RpcRefinementCorrectionType.Affine && gcpUsed < 4)
            {
                log?.WriteLine("!!!!!!!!!!Not enough GCPs for affine correction!!!!!!!!!!!!!");
                log?.WriteLine("!!!!!!!!!!RPC Refinement NOT completed!!!!!!!!!!!!!");
                log?.WriteLine("***************************************************");
                RpcRefinementResult.blockAdjustmentCompleted = false;
                return true;
            }
            // b) Ausgleichung nach Vermittelnde mit Bedingungen
            Matrix<double> A = new DenseMatrix(n, u);
            Matrix<double> Aneu = new DenseMatrix(n, u);
            Matrix<double> lger = new DenseMatrix(n, 1);
            Matrix<double> lgerNeu = new DenseMatrix(n, 1);
            Matrix<double> X0 = new DenseMatrix(u, 1);
            Matrix<double> vyx = new DenseMatrix(u, 1);
            Matrix<double> N = new DenseMatrix(u, u);
            Matrix<double> vNeu = new DenseMatrix(n, 1);
            Matrix<double> dN;
            // Holds the sigmas of all u unknowns from the latest iteration. The correction-term
            // sigmas are read from row u1 onward.
            Matrix<double> stdDevUnknowns = null;
            List<double> deltaX = new List<double>();

            Matrix<double> l;
            Matrix<double> Cll;
            List<int> lId;
            // l, Cll and lId are built once per pass from the GCPs' current ObjectCoords and the
            // result's current terms and sigmas, so they stay fixed across iterations. lId maps
            // each row of l to its PointID, or to 9999 for term rows.
            createLgemAndCll(n, listGcp, out l, out Cll, out lId);
            // Cll has only diagonal entries, so every observation is treated as independent of the
            // others.
            Matrix<double> Qll = AdjustmentHelpers.createQll(1, Cll);
            Matrix<double> P = AdjustmentHelpers.createP(Qll);

            log?.WriteLine("Max iterations: " + maxIterations.ToString());
            for (int iteration = 0; iteration < maxIterations; iteration++)
            {
                //Iteration
                log?.WriteLine("Iteration: " + (iteration + 1).ToString());
                // ba) Apost
                createMatrixAandBeobachtungsvektorGerechnet(A, lger, X0, n1, n2, listGcp);
                dN = AdjustmentHelpers.createDeltaL(l, lger);
                N = AdjustmentHelpers.createInverse(AdjustmentHelpers.createMatrixN(A, P));
                var rs = AdjustmentHelpers.createRechteSeite(A, P, dN, n);
                // Solves the normal equations with the inverted N. deltaXMatrix has one entry per
                // unknown, in X0 order.
                var deltaXMatrix = AdjustmentHelpers.createVectorDeltaX(N, rs);
                vyx = AdjustmentHelpers.createX(X0, deltaXMatrix);
                // Writes the new estimates into the GCPs and the terms, so both the re-evaluation
                // below and the next iteration start from them.
                setNewApproximateValues(vyx, listGcp);
                // bb) Apri
                createMatrixAneuAndBeobachtungsvektorGerechnetNeu(Aneu, lgerNeu, n1, n2, listGcp);
                vNeu = AdjustmentHelpers.createVectorV(lgerNeu, l);
                RpcRefinementResult.m0aposteriori = AdjustmentHelpers.calculateM0aposteriori(vNeu, P, r);
                log?.WriteLine("m0aposteriori: " + RpcRefinementResult.m0aposteriori.ToString());
                stdDevUnknowns = AdjustmentHelpers.calculateStdDevUnknowns(N, RpcRefinementResult.m0aposteriori);
                // A failed check is only logged and does not stop the iteration.
                if (!AdjustmentHelpers.kontrolleAtPv(AdjustmentHelpers.calculateAtPv(Aneu, P, vNeu), stdDevUnknowns))
                {
                    log?.WriteLine("Atpv:    false");
                }

                deltaX.Add(AdjustmentHelpers.maximumAbs(deltaXMatrix));
                // Converges when the largest absolute correction over all unknowns, including the
                // pixel-valued terms, drops below thresholdMaxDeltaX in degrees. For example,
                // 0.001 / 6378137 * 180 / pi is about 9.0e-9.
                if (Math.Abs(deltaX[iteration]) < thresholdMaxDeltaX / 6378137.0 * 180.0 / Math.PI)
                {
                    break;
                }
                else
                {
                    // Reaching maxIterations without convergence ends the whole refinement with
                    // true, so no rerun is tried.
                    if (iteration == (maxIterations - 1))
                    {
                        log?.WriteLine("!!!!!!!!!!RPC Refinement NOT completed!!!!!!!!!!!!!");
                        log?.WriteLine("***************************************************");
                        RpcRefinementResult.blockAdjustmentCompleted = false;
                        return true;
                    }
                }
            }
            // Uses A and N from the last iteration and vNeu from the updated values. Column 0
            // holds one normalized residual per observation row, in the same order as lId.
            Matrix<double> analyse = AdjustmentHelpers.netzAnalyse(A, N, P, Qll, vNeu, u, n, r, 1, log);

            // d) Data Snooping Detektion der gr?bsten Fehler nach Baarda
            log?.WriteLine("Automatic Gross Error Detection: Data Snooping with Normierten Verbesserungen.");
            log?.WriteLine("Threshold maxNV = " + thresholdMaxNV.ToString());
            log?.WriteLine("max NV:" + analyse.Column(0).AbsoluteMaximum().ToString());

            // Row index of the largest normalized residual above the threshold, or -1 when none
            // exceeds it.
            int max = this.max(analyse, thresholdMaxNV);
            if (max != -1)
            {
                // gcp mit dem Gross Errors auf unused setzen
                foreach (var gcp in listGcp)
                {
                    // Every one of a GCP's five rows carries its PointID, so this finds the owning
                    // point whichever row was flagged.
                    if (gcp.PointID == lId[max])
                    {
                        gcp.Used = false;
                        // Down-weights instead of deleting: 10000 pixels on the image, and
                        // 0.08983152841195215 degrees horizontally, which times 111319.49079327357
                        // is also about 10000.
                        gcp.ImageCoordsStddev.X = 10000.0;
                        gcp.ImageCoordsStddev.Y = 10000.0;
                        gcp.ObjectCoordsStddev.X = 0.08983152841195215;
                        gcp.ObjectCoordsStddev.Y = 0.08983152841195215;
                        gcp.ObjectCoordsStddev.Z = 10000.0;
                        log?.WriteLine("Gross Error in GCP: " + lId[max].ToString());
                    }
                    // Every GCP, flagged or not, returns to its start coordinates, so the next
                    // pass builds l and X0 from the same starting point.
                    gcp.ObjectCoords.Y = gcp.ObjectCoordsStart.Y;
                    gcp.ObjectCoords.X = gcp.ObjectCoordsStart.X;
                    gcp.ObjectCoords.Z = gcp.ObjectCoordsStart.Z;
                }

                //Test, ob der groesste NV im Bild vermutet wird
                if (lId[max] == 9999)
                {
                    RpcRefinementResult.STDDEV_A0 = 10000.000000;
                    RpcRefinementResult.STDDEV_AL = 10000.000000;
                    RpcRefinementResult.STDDEV_AS = 10000.000000;
                    RpcRefinementResult.STDDEV_B0 = 10000.000000;
                    RpcRefinementResult.STDDEV_BL = 10000.000000;
                    RpcRefinementResult.STDDEV_BS = 10000.000000;
                    log?.WriteLine("Gross Error in Image");
                }
                // The terms in the result are zeroed, so the next pass starts its priors and
                // starting values at zero.
                RpcRefinementResult.A0 = 0.000000;
                RpcRefinementResult.AL = 0.000000;
                RpcRefinementResult.AS = 0.000000;
                RpcRefinementResult.B0 = 0.000000;
                RpcRefinementResult.BL = 0.000000;
                RpcRefinementResult.BS = 0.000000;
                RpcRefinementResult.blockAdjustmentCompleted = false;
                // false tells SetAffTrsParameters to run another pass with the changed weights.
                return false;
            }

            RpcRefinementResult.blockAdjustmentCompleted = true;
            log?.WriteLine("---------- RPC Refinement completed. --------------");
            log?.WriteLine("m0 aposteriori: " + RpcRefinementResult.m0aposteriori.ToString());
            // gcpUsed and gcpRemoved were counted at the start of this pass; a pass that reaches
            // here flagged nothing new.
            log?.WriteLine("GCPs used: " + gcpUsed.ToString());
            log?.WriteLine("GCPs removed: " + gcpRemoved.ToString());
            log?.WriteLine("max NV:" + analyse.Column(0).AbsoluteMaximum().ToString());

            // e) Ergebnisse
            int index = u1;
            //Image

            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                // Term sigmas follow the 3 * count object unknowns; for 5 GCPs in affine mode they
                // are rows 15 to 20. The term values were already stored by setImageOffset in the
                // last iteration.
                RpcRefinementResult.STDDEV_A0 = stdDevUnknowns.At(index, 0);
                RpcRefinementResult.STDDEV_B0 = stdDevUnknowns.At(index + 1, 0);
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                RpcRefinementResult.STDDEV_A0 = stdDevUnknowns.At(index, 0);
                RpcRefinementResult.STDDEV_AL = stdDevUnknowns.At(index + 1, 0);
                RpcRefinementResult.STDDEV_AS = stdDevUnknowns.At(index + 2, 0);
                RpcRefinementResult.STDDEV_B0 = stdDevUnknowns.At(index + 3, 0);
                RpcRefinementResult.STDDEV_BL = stdDevUnknowns.At(index + 4, 0);
                RpcRefinementResult.STDDEV_BS = stdDevUnknowns.At(index + 5, 0);
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                log?.WriteLine("---- Estimated bias parameter. ----");
                log?.WriteLine("A0: " + RpcRefinementResult.A0.ToString());
                log?.WriteLine("B0: " + RpcRefinementResult.B0.ToString());
                log?.WriteLine("STDDEV_A0: " + RpcRefinementResult.STDDEV_A0.ToString());
                log?.WriteLine("STDDEV_B0: " + RpcRefinementResult.STDDEV_B0.ToString());
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                log?.WriteLine("---- Estimated affine parameter. ----");
                log?.WriteLine("A0: " + RpcRefinementResult.A0.ToString());
                log?.WriteLine("AL: " + RpcRefinementResult.AL.ToString());
                log?.WriteLine("AS: " + RpcRefinementResult.AS.ToString());
                log?.WriteLine("B0: " + RpcRefinementResult.B0.ToString());
                log?.WriteLine("BL: " + RpcRefinementResult.BL.ToString());
                log?.WriteLine("BS: " + RpcRefinementResult.BS.ToString());
                log?.WriteLine("STDDEV_A0: " + RpcRefinementResult.STDDEV_A0.ToString());
                log?.WriteLine("STDDEV_AL: " + RpcRefinementResult.STDDEV_AL.ToString());
                log?.WriteLine("STDDEV_AS: " + RpcRefinementResult.STDDEV_AS.ToString());
                log?.WriteLine("STDDEV_B0: " + RpcRefinementResult.STDDEV_B0.ToString());
                log?.WriteLine("STDDEV_BL: " + RpcRefinementResult.STDDEV_BL.ToString());
                log?.WriteLine("STDDEV_BS: " + RpcRefinementResult.STDDEV_BS.ToString());
            }
            log?.WriteLine("---------- RPC Refinement completed. --------------");
            log?.WriteLine("***************************************************");

            return true;
        }

        /// <summary>
        /// Scans column 0 for the largest value strictly above schrankeNV; for example, [1.2, 5.0,
        /// 4.5] with 4 gives 1. Values are compared with their sign, and on a tie the earlier row
        /// wins.
        /// </summary>
        int max(Matrix<double> vector, double schrankeNV)
        {
            double mx = schrankeNV;
            int maxIndex = -1;
            for (int i = 0; i < vector.RowCount; i++)
            {
                if (vector.At(i, 0) > mx)
                {
                    mx = vector.At(i, 0);
                    maxIndex = i;
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Both setters read the same solution vector: setGcp takes the first 3 * count entries and
        /// setImageOffset takes the rest.
        /// </summary>
        void setNewApproximateValues(Matrix<double> X, List<GroundControlPoint> listGcp)
        {

            setGcp(X, listGcp);
            setImageOffset(X, listGcp.Count);
        }

        /// <summary>
        /// Terms sit right after the object unknowns at index 3 * countGcp, in the order A0, AL,
        /// AS, B0, BL, BS (bias mode has only A0, B0). They go both to RpcParameters and to
        /// RpcRefinementResult, which supplies the term rows of lger and X0 next iteration.
        /// </summary>
        void setImageOffset(Matrix<double> vecX, int countGcp)
        {
            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                RpcParameters.A0 = vecX.At(3 * countGcp, 0);
                RpcParameters.B0 = vecX.At(3 * countGcp + 1, 0);
                RpcRefinementResult.A0 = vecX.At(3 * countGcp, 0);
                RpcRefinementResult.B0 = vecX.At(3 * countGcp + 1, 0);
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                RpcParameters.A0 = vecX.At(3 * countGcp, 0);
                RpcParameters.AL = vecX.At(3 * countGcp + 1, 0);
                RpcParameters.AS = vecX.At(3 * countGcp + 2, 0);
                RpcParameters.B0 = vecX.At(3 * countGcp + 3, 0);
                RpcParameters.BL = vecX.At(3 * countGcp + 4, 0);
                RpcParameters.BS = vecX.At(3 * countGcp + 5, 0);
                RpcRefinementResult.A0 = vecX.At(3 * countGcp, 0);
                RpcRefinementResult.AL = vecX.At(3 * countGcp + 1, 0);
                RpcRefinementResult.AS = vecX.At(3 * countGcp + 2, 0);
                RpcRefinementResult.B0 = vecX.At(3 * countGcp + 3, 0);
                RpcRefinementResult.BL = vecX.At(3 * countGcp + 4, 0);
                RpcRefinementResult.BS = vecX.At(3 * countGcp + 5, 0);
            }

        }

        /// <summary>
        /// Unknowns are stored per GCP as Y, X, Z, the same order used for A's columns, X0 and the
        /// object rows of l and lger. Changing one of these orders means changing all of them.
        /// </summary>
        void setGcp(Matrix<double> vecX, List<GroundControlPoint> listGcp)
        {
            int index = 0;
            foreach (var gcp in listGcp)
            {
                gcp.ObjectCoords.Y = vecX.At(3 * index, 0); //Lz
                gcp.ObjectCoords.X = vecX.At(3 * index + 1, 0); //Bz
                gcp.ObjectCoords.Z = vecX.At(3 * index + 2, 0); //Hoehe
                index += 1;
            }
        }

        /// <summary>
        /// Builds the same structure as createMatrixAandBeobachtungsvektorGerechnet at the updated
        /// values, but leaves X0 untouched.
        /// </summary>
        void createMatrixAneuAndBeobachtungsvektorGerechnetNeu(Matrix<double> Aneu, Matrix<double> lgerNeu, int n1, int n2, List<GroundControlPoint> listGcp)
        {
            //fill Matrix A22 and vector lger22 Pos 11
            // rpcTransform fills image coordinates in lger --> image coords of stuetzpunkt in lger
            fillMatrixAforA22(Aneu, lgerNeu, listGcp);

            // R?nderung der linken untere Ecke:
            //fill Matrix A23 Pos 21
            fillMatrixAforA23(Aneu, listGcp);

            //fill Matrix A Pos 31 and vector lger mit Lz, Bz, Hoehe
            //n1 = startindex for objectpoints in lger
            fillMatrixAneuforMeasuringPoints(Aneu, lgerNeu, n1, listGcp);

            //fill Matrix A53 und B53 Pos 32
            int initialOffsetOfPhotoIndex = n1 + n2; //indexIn
            fillMatrixAneuforA53(Aneu, lgerNeu, initialOffsetOfPhotoIndex, listGcp.Count);
        }

        /// <summary>
        /// Fills A in blocks. Rows 0..n1-1 are image equations, rows n1..n1+n2-1 object identities,
        /// and rows from n1+n2 term identities. Columns 0..3*count-1 are object unknowns and the
        /// rest are the terms.
        /// </summary>
        void createMatrixAandBeobachtungsvektorGerechnet(Matrix<double> A, Matrix<double> lger, Matrix<double> X0, int n1, int n2, List<GroundControlPoint> listGcp)
        {
            //fill Matrix A22 and vector lger22 Pos 11
            // rpcTransform fills image coordinates in lger --> image coords of stuetzpunkt in lger
            fillMatrixAforA22(A, lger, listGcp);

            // R?nderung der linken untere Ecke:
            //fill Matrix A23 Pos 21
            fillMatrixAforA23(A, listGcp);

            //fill Matrix A Pos 31 and vector lger mit Lz, Bz, Hoehe
            //n1 = startindex for objectpoints in lger
            //X0 mit  Lz, Bz, Hoehe
            fillMatrixAforMeasuringPoints(A, lger, n1, X0, listGcp);

            //fill Matrix A53 und B53 Pos 32
            int initialOffsetOfPhotoIndex = n1 + n2; //indexIn
            fillMatrixAforA53(A, lger, initialOffsetOfPhotoIndex, X0, listGcp.Count);

        }

        /// <summary>
        /// Identity block that ties each term's pseudo-observation row to its unknown column. lger
        /// and X0 both get the current term value, so the misclosure of these rows measures how far
        /// the estimate has moved from this pass's prior in l.
        /// </summary>
        void fillMatrixAforA53(Matrix<double> A, Matrix<double> lger, int initialOffsetOfPhotoIndex, Matrix<double> X0, int countGcp)
        {
            int objectIndex = countGcp * 3;
            int k = initialOffsetOfPhotoIndex; //wo fange ich im vektor an

            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                X0.At(objectIndex, 0, RpcRefinementResult.A0);
                X0.At(objectIndex + 1, 0, RpcRefinementResult.B0);

                lger.At(k, 0, RpcRefinementResult.A0);
                lger.At(k + 1, 0, RpcRefinementResult.B0);

                A.At(k, objectIndex, 1);
                A.At(k + 1, objectIndex + 1, 1);
            }
            //affinen Parameter werden mitbestimmt
            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                X0.At(objectIndex++, 0, RpcRefinementResult.A0);
                X0.At(objectIndex++, 0, RpcRefinementResult.AL);
                X0.At(objectIndex++, 0, RpcRefinementResult.AS);
                X0.At(objectIndex++, 0, RpcRefinementResult.B0);
                X0.At(objectIndex++, 0, RpcRefinementResult.BL);
                X0.At(objectIndex++, 0, RpcRefinementResult.BS);

                lger.At(k++, 0, RpcRefinementResult.A0);
                lger.At(k++, 0, RpcRefinementResult.AL);
                lger.At(k++, 0, RpcRefinementResult.AS);
                lger.At(k++, 0, RpcRefinementResult.B0);
                lger.At(k++, 0, RpcRefinementResult.BL);
                lger.At(k++, 0, RpcRefinementResult.BS);

                // Rewinds both counters after the post-increments, so the identity entries land on
                // the six rows and columns just written.
                objectIndex -= 6;
                k -= 6;
                A.At(k, objectIndex, 1);
                A.At(k + 1, objectIndex + 1, 1);
                A.At(k + 2, objectIndex + 2, 1);
                A.At(k + 3, objectIndex + 3, 1);
                A.At(k + 4, objectIndex + 4, 1);
                A.At(k + 5, objectIndex + 5, 1);
            }
        }

        /// <summary>
        /// Same rows and identity entries as fillMatrixAforA53, without touching X0, for the
        /// re-evaluation.
        /// </summary>
        void fillMatrixAneuforA53(Matrix<double> A, Matrix<double> lger, int initialOffsetOfPhotoIndex, int countGcp)
        {
            int objectIndex = countGcp * 3;
            int k = initialOffsetOfPhotoIndex; //wo fange ich im vektor an

            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                lger.At(k, 0, RpcRefinementResult.A0);
                lger.At(k + 1, 0, RpcRefinementResult.B0);

                A.At(k, objectIndex, 1);
                A.At(k + 1, objectIndex + 1, 1);
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {
                lger.At(k++, 0, RpcRefinementResult.A0);
                lger.At(k++, 0, RpcRefinementResult.AL);
                lger.At(k++, 0, RpcRefinementResult.AS);
                lger.At(k++, 0, RpcRefinementResult.B0);
                lger.At(k++, 0, RpcRefinementResult.BL);
                lger.At(k++, 0, RpcRefinementResult.BS);

                k -= 6;
                A.At(k, objectIndex, 1);
                A.At(k + 1, objectIndex + 1, 1);
                A.At(k + 2, objectIndex + 2, 1);
                A.At(k + 3, objectIndex + 3, 1);
                A.At(k + 4, objectIndex + 4, 1);
                A.At(k + 5, objectIndex + 5, 1);
            }
        }

        /// <summary>
        /// For each GCP, projects its current object coordinates into lger and fills its 2 x 3
        /// block with both image functions' derivatives, evaluated at the normalized coordinates.
        /// GCP k uses rows 2k and 2k+1 and columns 3k to 3k+2.
        /// </summary>
        void fillMatrixAforA22(Matrix<double> A, Matrix<double> lger, List<GroundControlPoint> listGcp)
        {
            int ai = 0; //start A index
            int al = 0; //start column index
            //wenn GCPs verwendet werden, d.h. obs Liste gef?llt ist, dann wird A gef?llt
            EstimateRpcTransformExtentInstance e = new EstimateRpcTransformExtentInstance(rpcTransform);
            foreach (var gcp in listGcp)
            {
                double vbz, vlz;
                rpcTransform.transformToFileCoord(gcp.ObjectCoords.X, gcp.ObjectCoords.Y, gcp.ObjectCoords.Z, out vlz, out vbz);
                // Row 2k gets the last output of transformToFileCoord and is compared with
                // ImageCoords.Y in l. Row 2k+1 gets the other output and is compared with
                // ImageCoords.X.
                lger.At(ai, 0, vbz);
                lger.At(ai + 1, 0, vlz);
                // 1. Normierungen
                double vphi = rpcTransform.normLatitude(gcp.ObjectCoords.Y);
                double vlambda = rpcTransform.normLongitude(gcp.ObjectCoords.X);
                double vheight = rpcTransform.normHeight(gcp.ObjectCoords.Z);

                // Berechnung der partiellen Ableitungen
                A.At(ai, al, e.dFlidPhi(vphi, vlambda, vheight));
                A.At(ai, al + 1, e.dFlidLambda(vphi, vlambda, vheight));
                A.At(ai, al + 2, e.dFlidHeight(vphi, vlambda, vheight));
                A.At(ai + 1, al, e.dFsidPhi(vphi, vlambda, vheight));
                A.At(ai + 1, al + 1, e.dFsidLambda(vphi, vlambda, vheight));
                A.At(ai + 1, al + 2, e.dFsidHeight(vphi, vlambda, vheight));

                ai += 2;
                al += 3;
            }
        }

        /// <summary>
        /// Links each image row to the term columns after the object unknowns: bias puts 1 for A0
        /// on row 2k and 1 for B0 on row 2k+1. Affine also adds the image coordinates as
        /// coefficients; a point at Y=100, X=200 gives row 2k the entries 1, 100, 200 under A0, AL,
        /// AS.
        /// </summary>
        void fillMatrixAforA23(Matrix<double> A, List<GroundControlPoint> listGcp)
        {

            int ai = 0;
            foreach (var gcp in listGcp)
            {
                if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
                {
                    A.At(ai, listGcp.Count * 3, 1); //j indize werden nur von der Anzahl der GCPs bestimmt
                    A.At(ai + 1, (listGcp.Count * 3) + 1, 1);
                }
                //affine Korrektur
                if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
                {
                    A.At(ai, listGcp.Count * 3, 1); // for A0
                    A.At(ai, listGcp.Count * 3 + 1, gcp.ImageCoords.Y); // for AL
                    A.At(ai, listGcp.Count * 3 + 2, gcp.ImageCoords.X); // for AS
                    A.At(ai + 1, listGcp.Count * 3 + 3, 1); // for B0
                    A.At(ai + 1, listGcp.Count * 3 + 4, gcp.ImageCoords.Y); // for BL
                    A.At(ai + 1, listGcp.Count * 3 + 5, gcp.ImageCoords.X); // for BS
                }
                ai += 2;
            }
        }

        /// <summary>
        /// Object observations are identity rows: row n1 + 3k + j maps to unknown 3k + j. lger and
        /// X0 both get the GCP's current coordinate, in Y, X, Z order.
        /// </summary>
        void fillMatrixAforMeasuringPoints(Matrix<double> A, Matrix<double> lger, int indexIn, Matrix<double> X0, List<GroundControlPoint> listGcp)
        {
            int startMeasuringPoints = indexIn; // n1 Indize for measuring points
            int unknownsIndex = 0; //Indize for unknowns, wo fange ich im A bzw Unknowns vektor an

            //!!!gcp werden in die Matrizen eingef?gt!!!
            foreach (var gcp in listGcp)
            {
                lger.At(startMeasuringPoints, 0, gcp.ObjectCoords.Y);
                lger.At(startMeasuringPoints + 1, 0, gcp.ObjectCoords.X);
                lger.At(startMeasuringPoints + 2, 0, gcp.ObjectCoords.Z);

                X0.At(unknownsIndex, 0, gcp.ObjectCoords.Y);
                X0.At(unknownsIndex + 1, 0, gcp.ObjectCoords.X);
                X0.At(unknownsIndex + 2, 0, gcp.ObjectCoords.Z);

                A.At(startMeasuringPoints, unknownsIndex, 1);
                A.At(startMeasuringPoints + 1, unknownsIndex + 1, 1);
                A.At(startMeasuringPoints + 2, unknownsIndex + 2, 1);
                startMeasuringPoints += 3;
                unknownsIndex += 3;
            }
        }

        /// <summary>
        /// Same as fillMatrixAforMeasuringPoints, but without X0.
        /// </summary>
        void fillMatrixAneuforMeasuringPoints(Matrix<double> A, Matrix<double> lger, int indexIn, List<GroundControlPoint> listGcp)
        {
            int startMeasuringPoints = indexIn;
            int j = 0;

            //!!!gcp werden in die Matrizen eingef?gt!!!
            foreach (var gcp in listGcp)
            {
                lger.At(startMeasuringPoints, 0, gcp.ObjectCoords.Y);
                lger.At(startMeasuringPoints + 1, 0, gcp.ObjectCoords.X);
                lger.At(startMeasuringPoints + 2, 0, gcp.ObjectCoords.Z);

                A.At(startMeasuringPoints, j, 1);
                A.At(startMeasuringPoints + 1, j + 1, 1);
                A.At(startMeasuringPoints + 2, j + 2, 1);
                startMeasuringPoints += 3;
                j += 3;
            }
        }

        /// <summary>
        /// Builds the fixed observation vector l, its diagonal covariance Cll and the
        /// row-to-PointID list lId in the row order A uses. That is two image rows per GCP (Y then
        /// X), three object rows per GCP (Y, X, Z), then the term priors.
        /// </summary>
        void createLgemAndCll(int n, List<GroundControlPoint> listGcp, out Matrix<double> lOut, out Matrix<double> CllOut, out List<int> lIdOut)
        {
            Matrix<double> l = new DenseMatrix(n, 1);
            Matrix<double> Cll = new DenseMatrix(n, n);
            List<int> lId = new List<int>();

            int i = 0;

            //1. GCPs
            foreach (var gcp in listGcp)
            {
                l.At(i, 0, gcp.ImageCoords.Y); //zuerst wird Zeilenwert (y) in den L-Vektor geschrieben.
                lId.Add(gcp.PointID);
                // Variances are sigmas squared; for example, an image sigma of 0.5 px gives 0.25.
                Cll.At(i, i, gcp.ImageCoordsStddev.Y * gcp.ImageCoordsStddev.Y);
                i += 1;
                l.At(i, 0, gcp.ImageCoords.X);
                lId.Add(gcp.PointID);
                Cll.At(i, i, gcp.ImageCoordsStddev.X * gcp.ImageCoordsStddev.X);
                i += 1;
            }

            foreach (var gcp in listGcp)
            {
                // Object rows use the current ObjectCoords, not ObjectCoordsStart.
                l.At(i, 0, gcp.ObjectCoords.Y);
                lId.Add(gcp.PointID);
                Cll.At(i, i, gcp.ObjectCoordsStddev.Y * gcp.ObjectCoordsStddev.Y);
                i += 1;
                l.At(i, 0, gcp.ObjectCoords.X);
                lId.Add(gcp.PointID);
                Cll.At(i, i, gcp.ObjectCoordsStddev.X * gcp.ObjectCoordsStddev.X);
                i += 1;
                l.At(i, 0, gcp.ObjectCoords.Z);
                lId.Add(gcp.PointID);
                Cll.At(i, i, gcp.ObjectCoordsStddev.Z * gcp.ObjectCoordsStddev.Z);
                i += 1;
            }

            // Term rows carry 9999 instead of a PointID, so the gross-error step can tell them
            // apart from GCP rows. In bias mode the last increment is left out because i is not
            // read again.
            if (typeOfCorrection == RpcRefinementCorrectionType.Bias)
            {
                l.At(i, 0, RpcRefinementResult.A0);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_A0 * RpcRefinementResult.STDDEV_A0);
                i += 1;
                l.At(i, 0, RpcRefinementResult.B0);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_B0 * RpcRefinementResult.STDDEV_B0);
            }

            if (typeOfCorrection == RpcRefinementCorrectionType.Affine)
            {

                l.At(i, 0, RpcRefinementResult.A0);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_A0 * RpcRefinementResult.STDDEV_A0);
                i += 1;
                l.At(i, 0, RpcRefinementResult.AL);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_AL * RpcRefinementResult.STDDEV_AL);
                i += 1;
                l.At(i, 0, RpcRefinementResult.AS);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_AS * RpcRefinementResult.STDDEV_AS);
                i += 1;

                l.At(i, 0, RpcRefinementResult.B0);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_B0 * RpcRefinementResult.STDDEV_B0);
                i += 1;
                l.At(i, 0, RpcRefinementResult.BL);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_BL * RpcRefinementResult.STDDEV_BL);
                i += 1;
                l.At(i, 0, RpcRefinementResult.BS);
                lId.Add(9999);
                Cll.At(i, i, RpcRefinementResult.STDDEV_BS * RpcRefinementResult.STDDEV_BS);
            }

            lOut = l;
            CllOut = Cll;
            lIdOut = lId;
        }
    }
}
