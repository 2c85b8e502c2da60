using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// An <see cref="IStringProvider"/> that asks a delegate for its text each time, so a column
/// header follows the current UI language.
/// </summary>
public class StringProvider : IStringProvider
{
    public delegate string getStringDel();

    private readonly getStringDel getString;

    public StringProvider(getStringDel getString)
    {
        this.getString = getString;
    }

    public override string ToString() => getString();
}
