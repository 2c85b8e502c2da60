using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   Attribute used for determing the available <see cref="SymbolLists" />.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
[SuppressMessage("ReSharper", "VariableHidesOuterVariable")]
public sealed class SymbologyListsAttribute : Attribute, ICombineableAttribute
{
    #region fields
    /// <summary>
    ///   The <see cref="SymbolLists" />.
    /// </summary>
    public SymbolLists SymbolLists;
    #endregion


    #region constructors
    /// <summary>
    ///   Initializes a <see cref="SymbologyListsAttribute" />.
    /// </summary>
    /// <param name="symbolLists">The <see cref="SymbolLists" /> to use by the specific control.</param>
    public SymbologyListsAttribute(SymbolLists symbolLists)
    {
        // A public, writable field, so the lists can be replaced after the attribute is
        // constructed.
        SymbolLists = symbolLists;
    }
    #endregion
}
