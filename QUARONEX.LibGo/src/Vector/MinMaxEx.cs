namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Represents a problem with its position.
/// </summary>
public readonly struct ProblemPosition
{
    /// <summary>
    /// Problem.
    /// </summary>
    public readonly GeometryProblem Problem;

    /// <summary>
    /// Position of the problem.
    /// </summary>
    public readonly DVector2 Position;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProblemPosition"/> struct.
    /// </summary>
    /// <param name="problem">Problem.</param>
    /// <param name="position">Position of the problem.</param>
    public ProblemPosition(GeometryProblem problem, DVector2 position)
    {
        // The position is only two-dimensional, so any Z value of the problem place is not kept
        // here.
        Problem = problem;
        Position = position;
    }
}

/// <summary>
/// Represents a minimum and maximum value.
/// </summary>
public readonly struct MinMax
{
    /// <summary>
    /// Minimum value.
    /// </summary>
    public readonly double Min;

    /// <summary>
    /// Maximum value.
    /// </summary>
    public readonly double Max;
        
    /// <summary>
    /// Initializes a new instance of the <see cref="MinMax"/> struct.
    /// </summary>
    /// <param name="min">Minimum value.</param>
    /// <param name="max">Maximum value.</param>
    public MinMax(double min, double max)
    {
        // The order of min and max is not checked, so a caller has to make sure min is not greater
        // than max.
        Min = min;
        Max = max;
    }
}
