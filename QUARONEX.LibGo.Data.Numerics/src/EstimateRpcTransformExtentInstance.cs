/*
 * Estimates the geographic corner coordinates of a raster described by an RPC model by inverting
 * the model numerically. GetCorners seeds each of the four image corners with the
 * longitude/latitude box given by the RPC offsets plus or minus the scales. ApproximatePoint then
 * refines each seed with eight Gauss-Newton steps: it projects the ground point through the
 * transform, compares the result with the target pixel and corrects latitude and longitude. The
 * Jacobian for each step comes from createMatrixA, which combines the quotient-rule vector of
 * calculatePartialDerivates with the monomial vector vectorU and its derivative vectors. GetExtent
 * wraps the refined corners in an Extent.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics;

/// <summary>
/// The instance holds only readonly references, and each GetCorners call builds fresh ground
/// points, so repeated calls start from the same seeds.
/// </summary>
public class EstimateRpcTransformExtentInstance
{
    private readonly QUARONEX.LibGo.Data.CoordinateSystems.RpcTransform rpcTransform;
    private readonly QUARONEX.LibGo.CoordinateSystems.RpcParameters rpcParameters;
    public EstimateRpcTransformExtentInstance(QUARONEX.LibGo.Data.CoordinateSystems.RpcTransform rpcTransform)
    {
        this.rpcTransform = rpcTransform;
        // Stored so that the derivative methods can read the coefficient arrays and scales
        // directly, while GetCorners and createMatrixA go through rpcTransform.rpcParameters.
        this.rpcParameters = rpcTransform.rpcParameters;
    }
    /// <summary>
    ///  Berechnet die noch "echte" Position, aus einer Position die im geodätischen Koordinatensystem verschoben ist
    /// </summary>
    /// <param name="cornerPoint"></param>
    private void ApproximatePoint(GroundControlPoint cornerPoint)
    {
        // The loop always runs all eight corrections; there is no convergence test, so the steps
        // continue even after the change has become negligible.
        int nrOfIterations = 8;

        // Target observation vector: row 0 is the line (image Y) and row 1 the sample (image X).
        // This order must match the rows of matrixLs and of createMatrixA.
        Matrix<double> matrixL = new DenseMatrix(2, 1);
        matrixL.At(0, 0, cornerPoint.ImageCoords.Y);
        matrixL.At(1, 0, cornerPoint.ImageCoords.X);

        for (int i = 0; i < nrOfIterations; i++)
        {
            // Projects the current ground estimate (X longitude, Y latitude, Z height) to pixel
            // coordinates. Z keeps the height set when the point was built, because only X and Y
            // are corrected.
            rpcTransform.transformToFileCoord(cornerPoint.ObjectCoords.X,
            cornerPoint.ObjectCoords.Y, cornerPoint.ObjectCoords.Z, out double x, out double y);

            Matrix<double> matrixLs = new DenseMatrix(2, 1);
            matrixLs.At(0, 0, y);
            matrixLs.At(1, 0, x);

            // Jacobian at the current estimate: rows are line and sample, columns are latitude and
            // longitude, in pixels per coordinate unit.
            Matrix<double> matrixA = createMatrixA(cornerPoint.ObjectCoords.X, cornerPoint.ObjectCoords.Y);

            // Residual between the target pixel and the projected pixel; it drives the correction
            // and shrinks as the estimate approaches the target.
            Matrix<double> matrixLDiff = matrixL.Subtract(matrixLs);

            // Normal-equation form (AᵀA)⁻¹AᵀΔl. With a square 2×2 A this is the same step as A⁻¹Δl
            // whenever A is invertible.
            Matrix<double> matrix1 = matrixA.Transpose().Multiply(matrixA).Inverse();
            Matrix<double> matrix3 = matrixA.Transpose().Multiply(matrixLDiff);

            // Unknown vector in the same order as the columns of A: latitude first, longitude
            // second.
            DenseMatrix matrix2 = new DenseMatrix(2, 1);
            matrix2.At(0, 0, cornerPoint.ObjectCoords.Y);
            matrix2.At(1, 0, cornerPoint.ObjectCoords.X);

            Matrix<double> matrix4 = matrix1.Multiply(matrix3);

            // Example: the line is 3 pixels short, d line / d lat is 1500 pixels per unit, and A
            // is diagonal. The latitude then moves by 3 / 1500 = 0.002.
            Matrix<double> matrix5 = matrix2.Add(matrix4);

            // Writes back into the caller's ground point, so the next iteration and GetCorners
            // both read the updated position.
            cornerPoint.ObjectCoords.Y = matrix5.At(0, 0);
            cornerPoint.ObjectCoords.X = matrix5.At(1, 0);
        }
    }
    /// <summary>
    /// Berechnet die geographischen Eckkoordinaten des Rasters, ausgehend von den Offsets und Skalierungen der RPC-Parameter
    /// </summary>
    public DVector2[] GetCorners()
    {
        // Seed corners lie on the edges of the RPC box: offset ± scale in longitude (X) and
        // latitude (Y), which the RPC normalisation maps to -1 and +1. Index 0 is west/south, 1
        // east/south, 2 east/north and 3 west/north.
        DVector2[] points_LatLongHoch1_LatLongHoch0 = new DVector2[4];
        points_LatLongHoch1_LatLongHoch0[0] = new DVector2(-rpcTransform.rpcParameters.LONG_SCALE + rpcTransform.rpcParameters.LONG_OFF, -rpcTransform.rpcParameters.LAT_SCALE + rpcTransform.rpcParameters.LAT_OFF);
        points_LatLongHoch1_LatLongHoch0[1] = new DVector2(rpcTransform.rpcParameters.LONG_SCALE + rpcTransform.rpcParameters.LONG_OFF, -rpcTransform.rpcParameters.LAT_SCALE + rpcTransform.rpcParameters.LAT_OFF);
        points_LatLongHoch1_LatLongHoch0[2] = new DVector2(rpcTransform.rpcParameters.LONG_SCALE + rpcTransform.rpcParameters.LONG_OFF, rpcTransform.rpcParameters.LAT_SCALE + rpcTransform.rpcParameters.LAT_OFF);
        points_LatLongHoch1_LatLongHoch0[3] = new DVector2(-rpcTransform.rpcParameters.LONG_SCALE + rpcTransform.rpcParameters.LONG_OFF, rpcTransform.rpcParameters.LAT_SCALE + rpcTransform.rpcParameters.LAT_OFF);

        List<GroundControlPoint> groundPoints = new List<GroundControlPoint>();
        // Each seed is paired with the outer edge of a corner pixel (-0.5 and size - 0.5), so the
        // result bounds the whole raster. p0 is last row, first column and takes the south-west
        // seed; p1 takes south-east, p2 (first row, last column) north-east and p3 (first row,
        // first column) north-west. Every corner gets the height HEIGHT_OFF.
        GroundControlPoint p0 = new GroundControlPoint(0, new QUARONEX.LibGo.Vector.DVector2(-0.5, rpcTransform.rasterInfo.Height - 0.5), new QUARONEX.LibGo.Vector.DVector3(ref points_LatLongHoch1_LatLongHoch0[0], rpcTransform.rpcParameters.HEIGHT_OFF), 0.1, 0.1, 1, 1, 1);
        GroundControlPoint p1 = new GroundControlPoint(1, new QUARONEX.LibGo.Vector.DVector2(rpcTransform.rasterInfo.Width - 0.5, rpcTransform.rasterInfo.Height - 0.5), new QUARONEX.LibGo.Vector.DVector3(ref points_LatLongHoch1_LatLongHoch0[1], rpcTransform.rpcParameters.HEIGHT_OFF), 0.1, 0.1, 1, 1, 1);
        GroundControlPoint p2 = new GroundControlPoint(2, new QUARONEX.LibGo.Vector.DVector2(rpcTransform.rasterInfo.Width - 0.5, -0.5), new QUARONEX.LibGo.Vector.DVector3(ref points_LatLongHoch1_LatLongHoch0[2], rpcTransform.rpcParameters.HEIGHT_OFF), 0.1, 0.1, 1, 1, 1);
        GroundControlPoint p3 = new GroundControlPoint(3, new QUARONEX.LibGo.Vector.DVector2(-0.5, -0.5), new QUARONEX.LibGo.Vector.DVector3(ref points_LatLongHoch1_LatLongHoch0[3], rpcTransform.rpcParameters.HEIGHT_OFF), 0.1, 0.1, 1, 1, 1);
        groundPoints.Add(p0);
        groundPoints.Add(p1);
        groundPoints.Add(p2);
        groundPoints.Add(p3);

        // List order equals array order, so array index i receives the refined corner of seed i;
        // the seed array is reused as the output.
        int i = 0;
        foreach (GroundControlPoint p in groundPoints)
        {
            ApproximatePoint(p);
            // The output keeps the (longitude, latitude) layout of the seeds and drops the height.
            points_LatLongHoch1_LatLongHoch0[i] = new DVector2(p.ObjectCoords.X, p.ObjectCoords.Y);
            i++;
        }
        return points_LatLongHoch1_LatLongHoch0;
    }

    /// <summary>
    /// Geographic extent (longitude, latitude) of the corners from GetCorners.
    /// </summary>
    public Extent GetExtent()
    {
        // Each call reruns the full corner iteration; nothing is stored between calls.
        return new Extent(GetCorners());
    }

    /// <summary>
    /// Builds the 2×2 Jacobian of (line, sample) with respect to (latitude, longitude) at the given
    /// point, where X is longitude and Y is latitude. Height is fixed at the normalised HEIGHT_OFF,
    /// matching the height the corner points carry.
    /// </summary>
    private Matrix<double> createMatrixA(double X, double Y)
    {
        DenseMatrix matrix = new DenseMatrix(2, 2);
        double P = rpcTransform.normLatitude(Y);
        double L = rpcTransform.normLongitude(X);
        double H = rpcTransform.normHeight(rpcTransform.rpcParameters.HEIGHT_OFF);
        matrix.At(0, 0, dFlidPhi(P, L, H));
        matrix.At(0, 1, dFlidLambda(P, L, H));
        matrix.At(1, 0, dFsidPhi(P, L, H));
        matrix.At(1, 1, dFsidLambda(P, L, H));

        return matrix;
    }
    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normLatitude(P)
    /// d linenorm / d Latitidue(phi)
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFlidPhi(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.LINE_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.LINE_DEN_COEFF);
        var u = vectorU(P, L, H);
        var pvec = vectorUnachP(P, L, H);
        // Chain rule: the dot product gives d(normalised line)/dP. Dividing by LAT_SCALE converts
        // it to per unit of latitude, and multiplying by LINE_SCALE converts normalised line to
        // pixels. Example at P = L = H = 0 with denominator terms d0 = 1 and d2 = 0: the result is
        // LINE_NUM_COEFF[2] · LINE_SCALE / LAT_SCALE.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.LAT_SCALE;
        ergebnis *= this.rpcParameters.LINE_SCALE;
        return ergebnis;
    }
    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normLinegitude(lambda)
    /// d linenorm / d Longitude(lambda)
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFlidLambda(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.LINE_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.LINE_DEN_COEFF);
        var u = vectorU(P, L, H);
        var pvec = vectorUnachL(P, L, H);
        // Same scheme as dFlidPhi, with the longitude derivative vector and LONG_SCALE.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.LONG_SCALE;
        ergebnis *= this.rpcParameters.LINE_SCALE;
        return ergebnis;
    }

    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normHeight
    /// d linenorm / d Height
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFlidHeight(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.LINE_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.LINE_DEN_COEFF);
        var u = vectorU(P, L, H);
        var pvec = vectorUnachH(P, L, H);
        // Same scheme as dFlidPhi, with the height derivative vector and HEIGHT_SCALE.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.HEIGHT_SCALE;
        ergebnis *= this.rpcParameters.LINE_SCALE;
        return ergebnis;
    }
    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normLatitude(P)
    /// d samplenorm / d Latitidue(phi)
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFsidPhi(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.SAMP_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.SAMP_DEN_COEFF);
        var pvec = vectorUnachP(P, L, H);
        var u = vectorU(P, L, H);
        // Sample counterpart of dFlidPhi: the sample coefficients and SAMP_SCALE replace the line
        // ones. Building pvec before u has no effect on the result.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.LAT_SCALE;
        ergebnis *= this.rpcParameters.SAMP_SCALE;
        return ergebnis;
    }
    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normLongitude(lambda)
    /// d samplenorm / d Longitude(lambda)
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFsidLambda(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.SAMP_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.SAMP_DEN_COEFF);
        var u = vectorU(P, L, H);
        var pvec = vectorUnachL(P, L, H);
        // Sample counterpart of dFlidLambda, scaled by SAMP_SCALE / LONG_SCALE.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.LONG_SCALE;
        ergebnis *= this.rpcParameters.SAMP_SCALE;
        return ergebnis;
    }

    /// <summary>
    /// Aufstellungsvorschrift für die  partiellen Ableitung nach normHeight
    /// d samplenorm / d Height
    /// http://geotiff.maptools.org/rpc_prop.html
    /// Abschnitt: RATIONAL POLYNOMIAL EQUATION
    /// </summary>
    /// <param name="P"></param>
    /// <param name="L"></param>
    /// <param name="H"></param>
    /// <returns></returns>
    public double dFsidHeight(double P, double L, double H)
    {
        DenseVector c = new DenseVector(this.rpcParameters.SAMP_NUM_COEFF);
        Vector<double> d = new DenseVector(this.rpcParameters.SAMP_DEN_COEFF);
        var u = vectorU(P, L, H);
        var pvec = vectorUnachH(P, L, H);
        // Sample counterpart of dFlidHeight, scaled by SAMP_SCALE / HEIGHT_SCALE.
        double ergebnis = calculatePartialDerivates(c, d, u).DotProduct(pvec);
        ergebnis /= this.rpcParameters.HEIGHT_SCALE;
        ergebnis *= this.rpcParameters.SAMP_SCALE;
        return ergebnis;
    }

    /// <summary>
    /// w(u)=(c*(d*u)-d*(c*u))/(d*u)^2
    /// </summary>
    /// <param name="c"></param>
    /// <param name="d"></param>
    /// <param name="u"></param>
    /// <returns></returns>
    public static Vector<double> calculatePartialDerivates(Vector<double> c, Vector<double> d, Vector<double> u)
    {
        // Quotient rule in vector form: for f = (c·u)/(d·u), the derivative along any variable is
        // this result dotted with that variable's derivative of u. This first step scales c by
        // d·u.
        Vector<double> CvektorSkalar = DenseVector.Create(c.Count, x => d.DotProduct(u));
        Vector<double> CVectorSkalarHadamard = c.PointwiseMultiply(CvektorSkalar);

        // Second step: d scaled by c·u, which is subtracted from the first term.
        CvektorSkalar = DenseVector.Create(d.Count, x => c.DotProduct(u));

        Vector<double> CVektorHadamard = d.PointwiseMultiply(CvektorSkalar);

        // The length is fixed at 20, so c and d must each hold 20 coefficients, the length of
        // vectorU. If d·u is zero, the factor is infinite and the result is not finite.
        CvektorSkalar = DenseVector.Create(20, x => (1 / (d.DotProduct(u) * d.DotProduct(u))));

        Vector<double> result = CVectorSkalarHadamard.Subtract(CVektorHadamard).PointwiseMultiply(CvektorSkalar);

        return result;
    }
    /// <summary>
    /// vektor (P)
    /// </summary>
    /// <returns></returns>
    public static Vector<double> vectorUnachP(double P, double L, double H)
    {
        // Entry i is the derivative with respect to P of term i of vectorU. For example, term 12
        // is L·P², so entry 12 is 2LP; terms without P give 0.
        DenseVector dVec = new DenseVector(20);
        dVec.At(0, 0.0);
        dVec.At(1, 0.0);
        dVec.At(2, 1.0);
        dVec.At(3, 0.0);
        dVec.At(4, L);
        dVec.At(5, 0.0);
        dVec.At(6, H);
        dVec.At(7, 0.0);
        dVec.At(8, 2 * P);
        dVec.At(9, 0.0);
        dVec.At(10, L * H);
        dVec.At(11, 0.0);
        dVec.At(12, 2 * L * P);
        dVec.At(13, 0.0);
        dVec.At(14, L * L);
        dVec.At(15, 3 * P * P);
        dVec.At(16, H * H);
        dVec.At(17, 0.0);
        dVec.At(18, 2 * P * H);
        dVec.At(19, 0.0);

        return dVec;
    }

    /// <summary>
    /// vektor (L)
    /// </summary>
    /// <returns></returns>
    public static Vector<double> vectorUnachL(double P, double L, double H)
    {
        // Entry i is the derivative with respect to L of term i of vectorU. For example, term 11
        // is L³, giving 3L², and term 14 is L²P, giving 2LP.
        DenseVector dVec = new DenseVector(20);
        dVec.At(0, 0.0);
        dVec.At(1, 1.0);
        dVec.At(2, 0.0);
        dVec.At(3, 0.0);
        dVec.At(4, P);
        dVec.At(5, H);
        dVec.At(6, 0.0);
        dVec.At(7, 2 * L);
        dVec.At(8, 0.0);
        dVec.At(9, 0.0);
        dVec.At(10, P * H);
        dVec.At(11, 3 * L * L);
        dVec.At(12, P * P);
        dVec.At(13, H * H);
        dVec.At(14, 2 * L * P);
        dVec.At(15, 0.0);
        dVec.At(16, 0.0);
        dVec.At(17, 2 * L * H);
        dVec.At(18, 0.0);
        dVec.At(19, 0.0);

        return dVec;
    }
    /// <summary>
    /// Vektor (H)
    /// </summary>
    /// <returns></returns>
    public static Vector<double> vectorUnachH(double P, double L, double H)
    {
        // Entry i is the derivative with respect to H of term i of vectorU. For example, term 19
        // is H³, giving 3H², and term 16 is PH², giving 2PH.
        DenseVector dVec = new DenseVector(20);
        dVec.At(0, 0.0);
        dVec.At(1, 0.0);
        dVec.At(2, 0.0);
        dVec.At(3, 1.0);
        dVec.At(4, 0.0);
        dVec.At(5, L);
        dVec.At(6, P);
        dVec.At(7, 0.0);
        dVec.At(8, 0.0);
        dVec.At(9, 2 * H);
        dVec.At(10, P * L);
        dVec.At(11, 0.0);
        dVec.At(12, 0.0);
        dVec.At(13, 2 * L * H);
        dVec.At(14, 0.0);
        dVec.At(15, 0.0);
        dVec.At(16, 2 * P * H);
        dVec.At(17, L * L);
        dVec.At(18, P * P);
        dVec.At(19, 3 * H * H);
        return dVec;
    }

    /// <summary>
    /// Vektor (u)
    /// </summary>
    /// <returns></returns>
    public static Vector<double> vectorU(double P, double L, double H)
    {
        // Fixes the order of the 20 RPC terms that every coefficient array and derivative vector
        // follows: 1, L, P, H, LP, LH, PH, L², P², H², PLH, L³, LP², LH², L²P, P³, PH², L²H, P²H,
        // H³.
        DenseVector dVec = new DenseVector(20);
        dVec.At(0, 1);
        dVec.At(1, L);
        dVec.At(2, P);
        dVec.At(3, H);
        dVec.At(4, L * P);
        dVec.At(5, L * H);
        dVec.At(6, P * H);
        dVec.At(7, L * L);
        dVec.At(8, P * P);
        dVec.At(9, H * H);
        dVec.At(10, P * L * H);
        dVec.At(11, L * L * L);
        dVec.At(12, L * P * P);
        dVec.At(13, L * H * H);
        dVec.At(14, L * L * P);
        dVec.At(15, P * P * P);
        dVec.At(16, P * H * H);
        dVec.At(17, L * L * H);
        dVec.At(18, P * P * H);
        dVec.At(19, H * H * H);
        return dVec;
    }
}
