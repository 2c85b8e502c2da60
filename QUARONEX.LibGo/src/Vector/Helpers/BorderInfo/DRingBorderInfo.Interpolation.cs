namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public partial class DRingBorderInfo
{
    /// <summary>
    /// Adds the border values weighted by inverse squared distance to <paramref name="pos"/>: each border group
    /// with its pixel count as weight, or, without groups, the mean of the border with the border pixel count.
    /// </summary>
    public void addInterpolatedValueAt(double[] vals, ref double wSum, DVector2 pos)
    {
        if (borderPixels is null || borderValues is null || borderGroupsPixelCount is null)
        {
            if (borderPixelCount <= 0)
                return;
            for (int i = 0; i < vals.Length; i++)
                vals[i] += borderPixelCount * MeanOfBorder[i];
            wSum += borderPixelCount;
            return;
        }
        for (int g = 0; g < borderPixels.Length; g++)
        {
            double w = borderGroupsPixelCount[g] / Math.Max((borderPixels[g] - pos).LengthSq(), 1e-12);
            double[] groupValues = borderValues[g];
            for (int i = 0; i < vals.Length; i++)
                vals[i] += w * groupValues[i];
            wSum += w;
        }
    }

    public void addInterpolatedValueAt(ref double val, ref double wSum, DVector2 pos)
    {
        double[] vals = new double[1];
        addInterpolatedValueAt(vals, ref wSum, pos);
        val += vals[0];
    }
}
