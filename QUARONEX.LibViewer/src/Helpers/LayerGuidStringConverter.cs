/*
 * Turns a LayerGuid property value into display text for a property grid by looking up its layer
 * through the manager held by the property's LayerSelectAttribute, and falls back to Unknown or an
 * empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QUARONEX.LibViewer.UITypeEditors;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerGuidStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null or empty GUIDs display as an empty string. A GUID that cannot be resolved to a
            // layer displays as Unknown.
            var connection = value as LayerGuid;
            if ((connection != null) && !LayerGuid.Empty.Equals(connection))
            {
                // The manager to search comes from the LayerSelectAttribute on the edited
                // property. Without that attribute no lookup is tried, so a set GUID shows as
                // Unknown.
                var layerSelectAttribute = context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] as LayerSelectAttribute;
                if (layerSelectAttribute != null)
                {
                    var layer = connection.GetLayer(layerSelectAttribute.Main);
                    if (layer != null)
                    {
                        return layer.Name;
                    }
                }
                return ResLibViewerStrings.Unknown;
            }
            return string.Empty;
        }
    }
}
