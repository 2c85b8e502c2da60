/*
 * Wraps a GDI+ LinearGradientBrush as one fill of the vector symbol model. Drawing gets that same
 * brush, and XML export writes the gradient's geometry, end colours, wrap mode and transform.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Fills with a given GDI+ linear gradient, placed in device coordinates.
    /// </summary>
    public sealed class LinearGradientFillBrush : SingleFillBrush
    {
        /// <summary>
        /// The constructor stores the caller's object itself. Later changes to that GDI+ brush
        /// therefore show up in both drawing and export.
        /// </summary>
        public readonly LinearGradientBrush Brush;

        private LinearGradientFillBrush(LinearGradientBrush brush)
        {
            Brush = brush;
        }

        public static LinearGradientFillBrush Create(LinearGradientBrush brush)
        {
            return new LinearGradientFillBrush(brush);
        }

        public override Color GetMainColor()
        {
            // The first of the two end colours stands for the whole gradient wherever a single
            // colour is asked for.
            return Brush.LinearColors[0];
        }

        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            // Neither the settings nor the transparency is used here; the drawing brush is built
            // around this same gradient.
            return new GdiLinearGradientFillBrush(Brush);
        }
    
        /// <summary>
        /// Writes the gradient's rectangle, end colours, wrap mode and transform.
        /// </summary>
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            RectangleF r = Brush.Rectangle;
            exportSettings.exportAttribute(doc, xmlNode, "Rectangle", SimpleSinglePen.FloatsToString(new[] { r.X, r.Y, r.Width, r.Height }));
            exportSettings.exportAttribute(doc, xmlNode, "Color1", Brush.LinearColors[0]);
            exportSettings.exportAttribute(doc, xmlNode, "Color2", Brush.LinearColors[1]);
            exportSettings.exportAttribute(doc, xmlNode, "WrapMode", Brush.WrapMode);
            using Matrix transform = Brush.Transform;
            exportSettings.exportAttribute(doc, xmlNode, "Transform", SimpleSinglePen.FloatsToString(transform.Elements));
        }
}
}
