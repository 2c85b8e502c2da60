using System.ComponentModel;
using System.Globalization;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

/// <summary>
///   A type converter that shows a pen's dash pattern or compound array (<see cref="float" />[])
///   in the property grid as its values, e.g. "5; 2.5"; editing is done by the array's editor.
/// </summary>
public class PenFloatArrayConverter : TypeConverter
{
    /// <inherits />
    public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        // Null or an empty array (the pen draws solid / as one line) displays as an empty string.
        if (value is float[] array)
        {
            return string.Join("; ", array.Select(v => v.ToString(culture ?? CultureInfo.CurrentCulture)));
        }

        return string.Empty;
    }
}
