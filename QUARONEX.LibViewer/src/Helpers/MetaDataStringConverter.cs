using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Shows metadata in the property grid in its short form; none shows as an empty string.
    /// </summary>
    public class MetaDataStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return (value as IMetaDataProvider)?.GetShortString() ?? string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
