using QUARONEX.LibGo.Drawing.Vector.UI;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
///   Interface for computing <see cref="UniqueValueSymbols" />.
/// </summary>
public interface IUniqueValueSymbolsComputer
{
    /// <summary>
    ///   Gets the primary <see cref="SymbologyPart" /> of this info instance.
    /// </summary>
    /// <returns>The primary <see cref="SymbologyPart" />.</returns>
    SymbologyPart GetPrimarySymbologyParts();


    /// <summary>
    ///   Gets the <see cref="SymbologyPart" />s of the uniqueValue symbols.
    /// </summary>
    /// <returns>The <see cref="SymbologyPart" />s.</returns>
    IEnumerable<SymbologyPart> GetUniqueValueSymbologyParts();


    /// <summary>
    ///   Computes the uniqueValues as <see cref="UniqueValueSymbols" />.
    /// </summary>
    /// <param name="uniqueValue">the <see cref="UniqueValueSymbols" />.</param>
    /// <param name="modified">
    ///   Returns whether the <see cref="UniqueValueSymbols" /> were adapted (whether the current value was replaced by
    ///   another symbol).
    /// </param>
    /// <param name="determineUnusedSymbols">Whether to determine unused symbols.</param>
    /// <param name="unusedSymbols">If <paramref name="determineUnusedSymbols" /> is true - contains the names of all symbols that are unused <see cref="UniqueValueSymbols" />.</param>
    /// <returns>Returns true if this info instance provides any classbreak information; otherwise false.</returns>
    bool ComputeUniqueValues(UniqueValueSymbols uniqueValue, out bool modified, bool determineUnusedSymbols, out string[]? unusedSymbols);
}
