using QUARONEX.LibGo.Vector;
using M = System.Math;

namespace QUARONEX.LibGo.CoordinateSystems;

// Transform members of the polynomial and simple transforms. The polynomial coefficients act on
// coordinates relative to fromOffset in the order of PointCoordTransform.PolynomialExponents
// (1, x, y, xy, x², y²); the result is relative to toOffset.

public sealed partial class ThreePointCoordTransform
{
	public DVector2 Transform(DVector2 vec)
	{
		double x = vec.X - fromOffset.X, y = vec.Y - fromOffset.Y;
		return new DVector2(toOffset.X + xp0 + xp1 * x + xp2 * y,
			toOffset.Y + yp0 + yp1 * x + yp2 * y);
	}
}

public sealed partial class FourPointCoordTransform
{
	public DVector2 Transform(DVector2 vec)
	{
		double x = vec.X - fromOffset.X, y = vec.Y - fromOffset.Y;
		return new DVector2(toOffset.X + xp0 + xp1 * x + xp2 * y + xp3 * x * y,
			toOffset.Y + yp0 + yp1 * x + yp2 * y + yp3 * x * y);
	}
}

public sealed partial class FivePointCoordTransform
{
	public DVector2 Transform(DVector2 vec)
	{
		double x = vec.X - fromOffset.X, y = vec.Y - fromOffset.Y;
		return new DVector2(toOffset.X + xp0 + xp1 * x + xp2 * y + xp3 * x * y + xp4 * x * x,
			toOffset.Y + yp0 + yp1 * x + yp2 * y + yp3 * x * y + yp4 * x * x);
	}
}

public sealed partial class SixPointCoordTransform
{
	public DVector2 Transform(DVector2 vec)
	{
		transform(vec.X, vec.Y, out double x, out double y);
		return new DVector2(x, y);
	}
}

public sealed partial class InverseFourPointCoordTransform
{
	/// <summary>
	/// Solves the bilinear x = xp0 + xp1·u + xp2·v + xp3·u·v (y alike) for (u, v): v is the root of
	/// A·v² + F2·v + F1 = 0 chosen by Fac1, u follows from the x equation.
	/// </summary>
	public DVector2 Transform(DVector2 vec)
	{
		double px = vec.X - fromOffset.X, py = vec.Y - fromOffset.Y;
		double f1 = C1 + (yp[1] * px - xp[1] * py);
		double f2 = B1 + (yp[3] * px - xp[3] * py);
		double v = A == 0 ? -f1 / f2 : (-f2 + Fac1 * M.Sqrt(f2 * f2 - 4d * A * f1)) / (2d * A);
		double u = (px - xp[0] - xp[2] * v) / (xp[1] + xp[3] * v);
		return new DVector2(toOffset.X + u, toOffset.Y + v);
	}
}

public sealed partial class OffsetTransform
{
	public DVector2 Transform(DVector2 vec) => new DVector2(vec.X + Offset.X, vec.Y + Offset.Y);

	public bool TryTransform(DVector2 inVec, out DVector2 outVec)
	{
		outVec = Transform(inVec);
		return true;
	}
}

public sealed partial class OffsetScaleTransform
{
	/// <summary>Adds the offset first, then scales (offset -origin, scale to local units).</summary>
	public DVector2 Transform(DVector2 vec) => new DVector2((vec.X + Offset.X) * Scale.X, (vec.Y + Offset.Y) * Scale.Y);

	public bool TryTransform(DVector2 inVec, out DVector2 outVec)
	{
		outVec = Transform(inVec);
		return true;
	}
}

public sealed partial class SimpleMoveTransform
{
	public DVector2 Transform(DVector2 vec) => new DVector2(vec.X + dif.X, vec.Y + dif.Y);

	public bool TryTransform(DVector2 inVec, out DVector2 outVec)
	{
		outVec = Transform(inVec);
		return true;
	}
}

public sealed partial class OffsetScaleTransform3D
{
	/// <summary>Adds the offset first, then scales (offset -origin, scale to local units).</summary>
	public DVector3 Transform3D(DVector3 vec)
		=> new DVector3((vec.X + offset.X) * scale.X, (vec.Y + offset.Y) * scale.Y, (vec.Z + offset.Z) * scale.Z);

	public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
	{
		outVec = Transform3D(inVec);
		return true;
	}
}

public sealed partial class IterativeCoordTransform
{
	/// <summary>
	/// Starts with the approximate forward transform and corrects the guess until the backward
	/// transform of it lands within the tolerance of <paramref name="inVec"/>. Fails when the backward
	/// transform fails, the iterations run out, or (failOnDegredation) the error grows.
	/// </summary>
	public bool TryTransform(DVector2 inVec, out DVector2 outVec)
	{
		if (!approxFw.TryTransform(inVec, out DVector2 guess))
		{
			outVec = default;
			return false;
		}
		DVector2 approxOfIn = guess;
		double lastErrSq = double.MaxValue;
		for (int i = 0; i < maxIterations; i++)
		{
			if (!bw.TryTransform(guess, out DVector2 back))
				break;
			double dx = inVec.X - back.X, dy = inVec.Y - back.Y;
			double errSq = dx * dx + dy * dy;
			if (errSq <= toleranceSq)
			{
				outVec = guess;
				return true;
			}
			if (errSq > lastErrSq && failOnDegredation)
				break;
			lastErrSq = errSq;
			if (!approxFw.TryTransform(back, out DVector2 approxOfBack))
				break;
			guess = new DVector2(guess.X + approxOfIn.X - approxOfBack.X, guess.Y + approxOfIn.Y - approxOfBack.Y);
		}
		outVec = guess;
		return false;
	}
}
