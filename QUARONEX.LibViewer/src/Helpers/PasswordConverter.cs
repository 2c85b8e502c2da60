using System;
using System.ComponentModel;
using System.Globalization;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Shows a stored password in the property grid as a mask of fixed length, so neither the
    /// (encrypted) text nor its length is shown; no password shows as an empty string. A password
    /// is entered through the property's editor only.
    /// </summary>
    public class PasswordConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return string.IsNullOrEmpty(value as string) ? string.Empty : "********";
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
