namespace QUARONEX.LibGo.Drawing;

/// <summary>
/// Attribute to mark properties that should have a specific <see cref="IUniqueValueColorsComputer"/> implementation for handling unique value colors
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class UniqueValueColorsComputerAttribute : Attribute
{
    /// <summary>
    /// Holds the computer instance given to the attribute constructor.
    /// </summary>
    public readonly IUniqueValueColorsComputer Computer;

    public UniqueValueColorsComputerAttribute(IUniqueValueColorsComputer computer)
    {
        Computer = computer;
    }
}
