/*
 * Fits planar point-to-point transformations by least squares from matching point pairs. One of
 * four design-matrix builders turns fromPoints into a matrix A, where each point adds an x row
 * using the first half of the unknowns and a y row using the second half. createLgem stacks
 * toPoints in the same interleaved x, y order. CalculateTransformtionParameter picks the builder
 * by type, solves the normal equations, stores the point-based mean residual in
 * MittlereKlaffungPunkt and splits the solution into x and y coefficient arrays. fromPoints and
 * toPoints must be index-aligned and of equal length so that the rows of A and Lg correspond.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QUARONEX.LibGo.Data.Numerics;

public class EstimateTransformationParametersInstance
{
    /// <summary>
    /// fromPoints[i] and toPoints[i] form one pair. The fields hold the caller's arrays, so changes
    /// made to those arrays later affect later calls.
    /// </summary>
    private readonly DVector2[] fromPoints;
    private readonly DVector2[] toPoints;

    public EstimateTransformationParametersInstance(DVector2[] fromPoints, DVector2[] toPoints)
    {
        this.fromPoints = fromPoints;
        this.toPoints = toPoints;
    }

    /// <summary>
    /// StepsOut: 
    /// Erstellt Matrix A für den 1.ten Grad
    /// </summary>
    /// <returns></returns>
    public Matrix<double> createMatrixAforAffineTransformation()
    {
        // Six unknowns with two equations per point need at least three points; with exactly
        // three, the fit is exact.
        if (fromPoints.Length < 3)
        {
            throw new System.Exception("Minimum are 3 homologous points. Can't solve it");
        }

        int rows = 2 * fromPoints.Length;
        int cols = 6;
        Matrix<double> matrix = new DenseMatrix(rows, cols);
        {
            int i = 0;
            foreach (var vec in this.fromPoints)
            {
                // Row i models x' = a0 + a1·x + a2·y and row i+1 models y' = b0 + b1·x + b2·y.
                // Cells that are not set stay zero.
                matrix.At(i, 0, 1);
                matrix.At(i, 1, vec.X);
                matrix.At(i, 2, vec.Y);
                matrix.At(i + 1, 3, 1);
                matrix.At(i + 1, 4, vec.X);
                matrix.At(i + 1, 5, vec.Y);
                i = i + 2;
            }
        }
        return matrix;
    }

    /// <summary>
    /// StepsOut: void
    /// Erstellt Matrix A für Bilineare Transformation
    /// </summary>
    /// <returns></returns>
    public Matrix<double> createMatrixAforBilineareTransformation()
    {
        // Eight unknowns need four points; each row adds the x·y term to the affine terms.
        if (fromPoints.Length < 4)
        {
            throw new System.Exception("Minimum are 4 homologous points. Can't solve it");
        }

        int rows = 2 * fromPoints.Length;
        int cols = 8;

        Matrix<double> matrix = new DenseMatrix(rows, cols);
        {
            int i = 0;
            foreach (var vec in this.fromPoints)
            {
                matrix.At(i, 0, 1);
                matrix.At(i, 1, vec.X);
                matrix.At(i, 2, vec.Y);
                matrix.At(i, 3, vec.X * vec.Y);
                matrix.At(i + 1, 4, 1);
                matrix.At(i + 1, 5, vec.X);
                matrix.At(i + 1, 6, vec.Y);
                matrix.At(i + 1, 7, vec.X * vec.Y);
                i = i + 2;
            }
        }
        return matrix;
    }
    /// <summary>
    /// StepsOut: void
    /// Erstellt Matrix A für TP des 5-Punkt Transformation
    /// </summary>
    /// <returns></returns>
    public Matrix<double> createMatrixAfor5PointTransformation()
    {
        // Ten unknowns need five points; the terms per axis are 1, x, y, xy and x².
        if (fromPoints.Length < 5)
        {
            throw new System.Exception("Minimum are 5 homologous points. Can't solve it");
        }

        int rows = 2 * fromPoints.Length;
        int cols = 10;
        Matrix<double> matrix = new DenseMatrix(rows, cols);
        {
            int i = 0;
            foreach (var vec in this.fromPoints)
            {
                matrix.At(i, 0, 1);
                matrix.At(i, 1, vec.X);
                matrix.At(i, 2, vec.Y);
                matrix.At(i, 3, vec.X * vec.Y);
                matrix.At(i, 4, vec.X * vec.X);
                matrix.At(i + 1, 5, 1);
                matrix.At(i + 1, 6, vec.X);
                matrix.At(i + 1, 7, vec.Y);
                matrix.At(i + 1, 8, vec.X * vec.Y);
                matrix.At(i + 1, 9, vec.X * vec.X);
                i = i + 2;
            }
        }
        return matrix;
    }

    /// <summary>
    /// StepsOut: void
    /// Erstellt Matrix A für 2.ten Grad
    /// </summary>
    /// <returns></returns>
    public Matrix<double> createMatrixAfor2ndDegreePolynomTransformation()
    {
        // Twelve unknowns need six points; the terms per axis are 1, x, y, xy, x² and y².
        if (fromPoints.Length < 6)
        {
            throw new System.Exception("Minimum are 6 homologous points. Can't solve it");
        }

        int rows = 2 * fromPoints.Length;
        int cols = 12;

        Matrix<double> matrix = new DenseMatrix(rows, cols);
        {
            int i = 0;
            foreach (var vec in this.fromPoints)
            {
                matrix.At(i, 0, 1);
                matrix.At(i, 1, vec.X);
                matrix.At(i, 2, vec.Y);
                matrix.At(i, 3, vec.X * vec.Y);
                matrix.At(i, 4, vec.X * vec.X);
                matrix.At(i, 5, vec.Y * vec.Y);
                matrix.At(i + 1, 6, 1);
                matrix.At(i + 1, 7, vec.X);
                matrix.At(i + 1, 8, vec.Y);
                matrix.At(i + 1, 9, vec.X * vec.Y);
                matrix.At(i + 1, 10, vec.X * vec.X);
                matrix.At(i + 1, 11, vec.Y * vec.Y);
                i = i + 2;
            }
        }
        return matrix;
    }

    /// <summary>
    /// StepsOut: TP
    /// erstellt Lg als [m * 1] Matrix
    /// </summary>
    /// <returns></returns>
    public Matrix<double> createLgem()
    {
        // Interleaves x and y of each target point to line up with the row pairs of the design
        // matrices. For example, targets (10, 20) and (30, 40) give [10, 20, 30, 40].
        Matrix<double> matrix = new DenseMatrix(2 * this.toPoints.Length, 1);
        int i = 0;
        foreach (var vec in this.toPoints)
        {
            matrix.At(i, 0, vec.X);
            matrix.At(i + 1, 0, vec.Y);
            i = i + 2;
        }
        return matrix;
    }

    /// <summary>
    /// Point-count checks happen inside the builders, which throw when there are too few points.
    /// Any type other than the four handled ones throws NotSupportedException.
    /// </summary>
    public void CalculateTransformtionParameter(PointCoordTansformType typ, out double[] xpOut, out double[] ypOut)
    {
        Matrix<double> Lg = createLgem();
        Matrix<double> A;
        switch (typ)
        {
            case PointCoordTansformType.Affine:
                {
                    A = createMatrixAforAffineTransformation();
                    break;
                }
            case PointCoordTansformType.Bilinear:
                {
                    A = createMatrixAforBilineareTransformation();
                    break;
                }

            case PointCoordTansformType.FivePointTransform:
                {
                    A = createMatrixAfor5PointTransformation();
                    break;
                }
            case PointCoordTansformType.SixPointTransform:
                {
                    A = createMatrixAfor2ndDegreePolynomTransformation();
                    break;
                }
            default:
                throw new System.NotSupportedException();
        }
        int n = Lg.RowCount;    //Anzahl der Messungen
        int m = A.ColumnCount;  //Anzahl Unbekannter
        // Redundancy. For example, affine with 4 points gives n = 8, m = 6 and r = 2. With exactly
        // the minimum number of points, r is 0 and the division below yields NaN or infinity.
        int uberschuss = n - m; //r=n-m

        // Normal equations Xg = (AᵀA)⁻¹AᵀLg. The point layout must make AᵀA invertible, which
        // duplicate or collinear points can prevent.
        Matrix<double> Xg = A.Transpose().Multiply(A).Inverse().Multiply(A.Transpose().Multiply(Lg));
        // Residuals of the fit, computed as adjusted minus observed, in the units of toPoints.
        Matrix<double> z = A.Multiply(Xg).Subtract(Lg);
        //Klaffung
        double mittlKlaffung = (double)z.Transpose().Multiply(z).ToArray().GetValue(0, 0);
        mittlKlaffung = mittlKlaffung / uberschuss;
        mittlKlaffung = System.Math.Sqrt(mittlKlaffung);
        this.MittlereKlaffungPunkt = System.Math.Sqrt(2) * mittlKlaffung;

        // Unknowns are stored as the x half followed by the y half, so half the column count is
        // the number of coefficients per axis. For example, affine gives xp = [a0, a1, a2] and yp
        // = [b0, b1, b2].
        int anzahlParameter = m / 2;
        double[] xp = new double[anzahlParameter];
        double[] yp = new double[anzahlParameter];

        for (int i = 0; i < anzahlParameter; i++)
        {
            xp[i] = Xg.At(i, 0);
            yp[i] = Xg.At(anzahlParameter + i, 0);
        }
        xpOut = xp;
        ypOut = yp;

    }
    /// <summary>
    /// Set only by CalculateTransformtionParameter. It stays 0 until the first successful call and
    /// is overwritten by each later call.
    /// </summary>
    public double MittlereKlaffungPunkt { get; set; }
}
