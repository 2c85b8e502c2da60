using System;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

/// <summary>
/// A dialog that edits one part of a symbology (<see cref="Part"/>): it reports each applied
/// symbol to the registered handlers, and holds the chosen symbol when closed.
/// </summary>
public abstract class ChangeSymbolForm : Form
{
    public abstract SymbologyPart Part { get; }

    public abstract BaseSymbol CurrentBaseSymbol { get; }

    private Action<SymbologyPart, BaseSymbol> baseHandlers;

    /// <summary>
    /// <paramref name="handler"/> is called with the part and the symbol each time one is applied.
    /// </summary>
    public void RegisterHandler(Action<SymbologyPart, BaseSymbol> handler)
    {
        baseHandlers += handler;
    }

    protected void OnSymbolChanged(BaseSymbol symbol)
    {
        baseHandlers?.Invoke(Part, symbol);
    }
}

/// <summary>
/// A <see cref="ChangeSymbolForm"/> for symbols of type <typeparamref name="T"/>.
/// </summary>
public abstract class ChangeSymbolForm<T> : ChangeSymbolForm where T : BaseSymbol
{
    public abstract T CurrentSymbol { get; }

    public override BaseSymbol CurrentBaseSymbol => CurrentSymbol;

    private Action<SymbologyPart, T> handlers;

    public void RegisterHandler(Action<SymbologyPart, T> handler)
    {
        handlers += handler;
    }

    protected void OnSymbolChanged(T symbol)
    {
        handlers?.Invoke(Part, symbol);
        base.OnSymbolChanged(symbol);
    }
}
