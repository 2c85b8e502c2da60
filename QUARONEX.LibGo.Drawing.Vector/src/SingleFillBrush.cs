/*
 * Base for single fill layers and the one place where any of them is read back from XML. Each
 * subclass builds a GDI+ fill through GetGdiSingleFillBrush, which DrawPreview uses to paint a
 * sample rectangle. Export starts with the Type attribute written here, and subclasses add their
 * own attributes under the same names the importer reads. ImportFromXml reads Type, resolves it to
 * a class and reads the attributes that class needs. It then calls that class's Create factory.
 * Attributes that are absent keep the defaults set just before each read.
 */
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One layer of a <see cref="FillBrush"/>.
    /// </summary>
    public abstract class SingleFillBrush : BaseSymbol
    {
        /// <summary>
        /// Builds a drawable GDI+ fill for the given settings; transparency is a percentage that
        /// fades the result.
        /// </summary>
        public abstract GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency);

        /// <summary>
        /// Each subclass picks one representative colour; the texture brush returns gray unless it
        /// replaces colours.
        /// </summary>
        public abstract Color GetMainColor();

        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            GdiSingleFillBrush brush = GetGdiSingleFillBrush(new SymbolSettings(cacheInstance, dpi), transparency);
            // Moving the rendering origin to the rectangle's corner makes tiled or hatched fills
            // start at the preview's top-left rather than at the graphics origin.
            brush.SetRenderingOrigin(graphics, rectangle.X, rectangle.Y);
            brush.FillRectangle(graphics, rectangle);
        }
    
        /// <summary>
        /// Writes the brush as attributes of <paramref name="xmlNode"/>, its type in "Type".
        /// </summary>
        internal virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, "Type", XmlHelper.GetTypeString(GetType()));
        }

        /// <summary>
        /// Reads a brush written by <see cref="ExportToXml"/>; null (logged) for an unknown type.
        /// </summary>
        internal static SingleFillBrush ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string typeString = null;
            // Type selects the branch below; a value that matches none of them ends in the logged
            // error at the bottom.
            importSettings.importOptionalAttribute(xmlNode, "Type", ref typeString, errorLogger);
            Type type = XmlHelper.GetGlobalType(typeString);
            WrapMode wrapMode = WrapMode.Tile;
            int rotation = 0;
            // WrapMode and Rotation are read once for every type. The solid brush ignores both,
            // the hatch brush uses only the rotation, and the gradient uses only the wrap mode.
            importSettings.importOptionalAttribute(xmlNode, "WrapMode", ref wrapMode, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, "Rotation", ref rotation, errorLogger);
            if (type == typeof(SolidFillBrush))
            {
                Color color = Color.LightGray;
                importSettings.importOptionalAttribute(xmlNode, nameof(SolidFillBrush.Color), ref color, errorLogger);
                return SolidFillBrush.Create(color);
            }
            if (type == typeof(HatchFillBrush))
            {
                HatchStyle hatchStyle = HatchStyle.Horizontal;
                Color foreColor = Color.Black, backColor = Color.Transparent;
                importSettings.importOptionalAttribute(xmlNode, nameof(HatchFillBrush.HatchStyle), ref hatchStyle, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(HatchFillBrush.ForeColor), ref foreColor, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(HatchFillBrush.BackColor), ref backColor, errorLogger);
                return HatchFillBrush.Create(hatchStyle, foreColor, backColor, rotation);
            }
            if (type == typeof(TextureFillBrush))
            {
                // The image is read under the name Image, the same name
                // TextureFillBrush.ExportToXml writes it with.
                ImageResource image = ImageResource.ImportFromXml(importSettings, xmlNode, nameof(TextureFillBrush.Image), errorLogger);
                // 96 is the default resolution; GetGdiSingleFillBrush treats zero or less as no
                // scaling.
                float imageDpi = 96;
                bool replaceColors = false;
                Color replaceColor1 = Color.Black, newColor1 = Color.Black, replaceColor2 = Color.White, newColor2 = Color.White;
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.ImageDPI), ref imageDpi, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.ReplaceColors), ref replaceColors, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.ReplaceColor1), ref replaceColor1, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.NewColor1), ref newColor1, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.ReplaceColor2), ref replaceColor2, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(TextureFillBrush.NewColor2), ref newColor2, errorLogger);
                return TextureFillBrush.Create(image, wrapMode, imageDpi, replaceColors, replaceColor1, newColor1, replaceColor2, newColor2, rotation);
            }
            if (type == typeof(PointSymbolTextureFillBrush))
            {
                MultiPointSymbol pointSymbol = null;
                // The point symbol is stored as a child element, not an attribute; without that
                // child the brush is created with a null symbol.
                XmlNode symbolNode = xmlNode.SelectSingleNode(nameof(PointSymbolTextureFillBrush.PointSymbol));
                if (symbolNode != null)
                    pointSymbol = XmlHelper.ImportResourceFromXml(importSettings, symbolNode, errorLogger, MultiPointSymbol.ImportFromXml);
                float margin = 0;
                Color backColor = Color.Transparent;
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolTextureFillBrush.Margin), ref margin, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolTextureFillBrush.BackColor), ref backColor, errorLogger);
                return PointSymbolTextureFillBrush.Create(pointSymbol, wrapMode, margin, backColor, rotation);
            }
            if (type == typeof(LinearGradientFillBrush))
            {
                // The gradient is stored as raw GDI+ geometry in the space-separated form of
                // SimpleSinglePen.FloatsToString. Rectangle holds four floats (x, y, width,
                // height) and Transform holds the six matrix elements. Without Rectangle the unit
                // square 0 0 1 1 is used, and without Transform the brush keeps its default
                // matrix.
                string rectangle = null, transform = null;
                Color color1 = Color.Black, color2 = Color.White;
                importSettings.importOptionalAttribute(xmlNode, "Rectangle", ref rectangle, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, "Color1", ref color1, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, "Color2", ref color2, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, "Transform", ref transform, errorLogger);
                float[] r = SimpleSinglePen.StringToFloats(rectangle);
                // The angle 0 makes the gradient run horizontally from Color1 to Color2 across the
                // rectangle; any rotation or skew comes from the stored transform.
                var brush = new LinearGradientBrush(r == null ? new RectangleF(0, 0, 1, 1) : new RectangleF(r[0], r[1], r[2], r[3]), color1, color2, 0f);
                brush.WrapMode = wrapMode;
                float[] m = SimpleSinglePen.StringToFloats(transform);
                if (m != null)
                    brush.Transform = new Matrix(m[0], m[1], m[2], m[3], m[4], m[5]);
                return LinearGradientFillBrush.Create(brush);
            }
            // The error is logged only when a logger is given; callers get null either way and
            // must handle it.
            errorLogger?.LogError($"Unknown fill brush type '{typeString}'.");
            return null;
        }
}
}
