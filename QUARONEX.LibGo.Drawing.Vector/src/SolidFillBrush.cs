/*
 * Fills with one colour faded by the transparency percentage through SinglePen.ApplyTransparency;
 * that colour is also the main colour and the only attribute written besides Type.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class SolidFillBrush : SingleFillBrush
    {
        public readonly Color Color;

        private SolidFillBrush(Color color)
        {
            Color = color;
        }

        public static SolidFillBrush Create(Color color)
        {
            return new SolidFillBrush(color);
        }

        public override Color GetMainColor()
        {
            return Color;
        }

        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            // A new SolidBrush is made on every call, so it always reflects the transparency
            // passed in.
            return new GdiSolidFillBrush(new SolidBrush(SinglePen.ApplyTransparency(Color, transparency)));
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, nameof(Color), Color);
        }
}
}
