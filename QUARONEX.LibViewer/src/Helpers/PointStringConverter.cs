using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// Shows a point in the property grid as its coordinates ("X; Y; Z" in the grid's culture);
    /// no point shows as an empty string. The point itself is picked with the property's editor.
    /// </summary>
    public class PointStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is not DPoint point)
                    return string.Empty;
                var v = point.Vec3;
                return string.Format(culture, "{0:0.###}; {1:0.###}; {2:0.###}", v.X, v.Y, v.Z);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
