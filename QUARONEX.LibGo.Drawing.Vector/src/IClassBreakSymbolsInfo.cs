using QUARONEX.LibGo.Drawing.Vector.UI;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
///   Interface that provides information about classbreak symbols used for the editor UI.
/// </summary>
public interface IClassBreakSymbolsInfo
{
    /// <summary>
    ///   Gets the primary <see cref="SymbologyPart" /> of this info instance.
    /// </summary>
    /// <returns>The primary <see cref="SymbologyPart" />.</returns>
    SymbologyPart GetPrimarySymbologyParts();


    /// <summary>
    ///   Gets the <see cref="SymbologyPart" />s of the classbreak symbols.
    /// </summary>
    /// <returns>The <see cref="SymbologyPart" />s.</returns>
    IEnumerable<SymbologyPart> GetClassBreakSymbologyParts();


    /// <summary>
    ///   Gets the quantile classbreaks for the specified classcount.
    /// </summary>
    /// <param name="classCount">Amount of classes to use.</param>
    /// <returns>The quantile classbreaks.</returns>
    double[] GetQuantileClassBreaks(int classCount);
}
