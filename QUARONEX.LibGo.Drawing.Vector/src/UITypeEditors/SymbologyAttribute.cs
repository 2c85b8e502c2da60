using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Attribute for defining the Symbology that is used for previewing symbols in proper aspect ratio / units.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
[SuppressMessage("ReSharper", "VariableHidesOuterVariable")]
public sealed class SymbologyAttribute : Attribute
{
    #region fields
    /// <summary>
    ///   The Symbology
    /// </summary>
    public readonly Symbology Symbology;
    #endregion


    #region constructors
    /// <summary>
    ///   Initializes a <see cref="SymbologyAttribute" />.
    /// </summary>
    /// <param name="symbology">The Symbology to use by the specific control.</param>
    public SymbologyAttribute(Symbology symbology)
    {
        // Stored as a readonly field, so the symbology is fixed once the attribute is built.
        Symbology = symbology;
    }
    #endregion
}
