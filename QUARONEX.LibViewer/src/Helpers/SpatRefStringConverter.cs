using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Shows a spatial reference in the property grid by its name; none shows as an empty string.
    /// </summary>
    public class SpatRefStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return (value as ISpatRef)?.Name ?? string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
