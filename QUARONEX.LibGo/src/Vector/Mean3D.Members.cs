namespace QUARONEX.LibGo.Vector;

public readonly partial struct Mean3D
{
    /// <summary>
    /// The mean of both, each weighted by the number of positions it represents.
    /// </summary>
    public static Mean3D Merge(Mean3D left, Mean3D right)
    {
        int count = left.Count + right.Count;
        return new Mean3D(new DVector3(
            (left.Position.X * left.Count + right.Position.X * right.Count) / count,
            (left.Position.Y * left.Count + right.Position.Y * right.Count) / count,
            (left.Position.Z * left.Count + right.Position.Z * right.Count) / count), count);
    }

    public readonly partial struct CheckMerge2D
    {
        /// <inheritdoc/>
        public bool CanBeMerged(Mean3D left, Mean3D right)
        {
            double dx = left.Position.X - right.Position.X, dy = left.Position.Y - right.Position.Y;
            return dx * dx + dy * dy <= ToleranceSq;
        }
    }

    public readonly partial struct CheckMerge3D
    {
        /// <summary>
        /// The Z difference, times <see cref="ZFactor"/>, counts in the distance like X and Y.
        /// </summary>
        public bool CanBeMerged(Mean3D left, Mean3D right)
        {
            double dx = left.Position.X - right.Position.X, dy = left.Position.Y - right.Position.Y;
            double dz = (left.Position.Z - right.Position.Z) * ZFactor;
            return dx * dx + dy * dy + dz * dz <= ToleranceSq;
        }
    }
}
