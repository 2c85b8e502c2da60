using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    /// <summary>
    /// Lets an index extent option be typed in the property grid as its text ("minX minY maxX
    /// maxY", as AppIndexExtent reads and writes it); empty text gives no extent.
    /// </summary>
    public class AppIndexExtentConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
                return string.IsNullOrWhiteSpace(text) ? null : new AppIndexExtent(text.Trim());
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value?.ToString() ?? string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
