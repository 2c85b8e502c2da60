using QUARONEX.LibGo.Drawing.Vector.UI;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
///   Interface for classes that are used as parameter in the events of the <see cref="EditSymbologyHelper" />.
/// </summary>
public interface IWaitingForSymbologyChange
{
    /// <summary>
    ///   Gets called by the helper if it has been changed by the user.
    /// </summary>
    /// <param name="helper">Contains the changed <see cref="EditSymbologyHelper" />.</param>
    void SymbolsChanged(EditSymbologyHelper helper);
}
