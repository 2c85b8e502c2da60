using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems;

public sealed partial class PointCoordTransform
{
    /// <summary>
    /// Polynomial through the coefficients in the order of <see cref="PolynomialExponents"/>, on coordinates
    /// relative to fromOffset; the result is relative to toOffset.
    /// </summary>
    public DVector2 Transform(DVector2 vec)
    {
        double x = vec.X - fromOffset.X, y = vec.Y - fromOffset.Y;
        double outX = toOffset.X, outY = toOffset.Y;
        for (int j = 0; j < xp.Length; j++)
        {
            Index2 e = PolynomialExponents[j];
            double term = PowInt(x, e.X) * PowInt(y, e.Y);
            outX += xp[j] * term;
            outY += yp[j] * term;
        }
        return new DVector2(outX, outY);
    }

    /// <summary>
    /// Fits a transform from the point pairs (from the to-points to the from-points when <paramref name="reversed"/>).
    /// One pair gives a shift, two a per-axis scale and shift; otherwise a polynomial with the number of terms of the
    /// type (Affine 3, Bilinear 4, FivePointTransform 5, SixPointTransform 6; Automatic: as many as pairs, at most 6),
    /// exact for as many pairs as terms and least squares for more. ThinPlateSpline goes to
    /// <see cref="ThinPlateSplineHelpers"/>. <paramref name="isApprox"/> tells that a reversed fit is not the exact
    /// inverse of the forward one (all fits beyond shift, scale and affine).
    /// </summary>
    private static ICoordTransform CreateInternal(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType type, bool reversed, out bool isApprox)
    {
        if (type == PointCoordTansformType.ThinPlateSpline)
        {
            isApprox = false;
            return ThinPlateSplineHelpers.CreateThinPlateSplineTransform(fromPoints, toPoints, reversed);
        }
        if (reversed)
            MiscHelpers.Swap(ref fromPoints, ref toPoints);
        int n = Math.Min(fromPoints.Length, toPoints.Length);
        if (n == 0)
            throw new ArgumentException("At least one point pair is needed.");
        if (n == 1 && type <= PointCoordTansformType.OffsetScale)
        {
            isApprox = false;
            return new OffsetTransform(toPoints[0] - fromPoints[0]);
        }
        if (n == 2 && type <= PointCoordTansformType.OffsetScale)
        {
            isApprox = false;
            DVector2 df = fromPoints[1] - fromPoints[0], dt = toPoints[1] - toPoints[0];
            var scale = new DVector2(df.X != 0 ? dt.X / df.X : 1, df.Y != 0 ? dt.Y / df.Y : 1);
            return new OffsetScaleTransform(new DVector2(toPoints[0].X / scale.X - fromPoints[0].X, toPoints[0].Y / scale.Y - fromPoints[0].Y), scale);
        }
        int terms = type > 0 ? Math.Max((int)type, 3) : Math.Min(n, 6);
        if (n < terms)
            throw new ArgumentException($"{terms} point pairs are needed for {type}, {n} given.");
        isApprox = reversed && terms > 3;

        DVector2 fromOffset = fromPoints[0], toOffset = toPoints[0];
        double[,] eqX = new double[terms, terms + 1], eqY = new double[terms, terms + 1];
        var row = new double[terms];
        for (int i = 0; i < n; i++)
        {
            double x = fromPoints[i].X - fromOffset.X, y = fromPoints[i].Y - fromOffset.Y;
            double tx = toPoints[i].X - toOffset.X, ty = toPoints[i].Y - toOffset.Y;
            for (int j = 0; j < terms; j++)
                row[j] = PowInt(x, PolynomialExponents[j].X) * PowInt(y, PolynomialExponents[j].Y);
            // Normal equations: for as many pairs as terms they give the exact fit.
            for (int j = 0; j < terms; j++)
            {
                for (int k = 0; k < terms; k++)
                {
                    eqX[j, k] += row[j] * row[k];
                    eqY[j, k] += row[j] * row[k];
                }
                eqX[j, terms] += row[j] * tx;
                eqY[j, terms] += row[j] * ty;
            }
        }
        double[] xp = SolveLinearEquation(eqX), yp = SolveLinearEquation(eqY);
        return terms switch
        {
            3 => new ThreePointCoordTransform(fromOffset, toOffset, xp, yp),
            4 => new FourPointCoordTransform(fromOffset, toOffset, xp, yp),
            5 => new FivePointCoordTransform(fromOffset, toOffset, xp, yp),
            6 => new SixPointCoordTransform(fromOffset, toOffset, xp, yp),
            _ => new PointCoordTransform(fromOffset, toOffset, xp, yp),
        };
    }
}
