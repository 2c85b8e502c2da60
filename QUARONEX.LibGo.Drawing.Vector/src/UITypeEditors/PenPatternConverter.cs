using System.ComponentModel;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   A type converter to convert <see cref="System.Boolean[,]" /> arrays to and from string
/// </summary>
public class PenPatternConverter : TypeConverter
{
    #region Methods

    #region public
    /// <inherits />
    public override object ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType)
    {
        // The grid shows only the pattern's dimensions, for example "[4,8]" for a bool[4,8], never
        // its cells.
        if (value is bool[,] pattern)
        {
            return ResLibGoStrings.Pattern + " [" + pattern.GetLength(0) + "," + pattern.GetLength(1) + "]";
        }

        // Any other value, including null, displays as an empty string, whatever the destination
        // type.
        return string.Empty;
    }
    #endregion
    #endregion
}
