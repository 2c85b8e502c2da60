using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A polygon fill made of brushes painted one over the other, the first at the bottom. A fill
    /// without brushes (<see cref="Hollow"/>) leaves polygons unfilled.
    /// </summary>
    public sealed class FillBrush : BaseSymbolWithNameAndCategory, IXmlExportableResource
    {
        public static readonly FillBrush Hollow = Create("Hollow", CategoryGeneral);
        public static readonly FillBrush Default = CreateSolid("Default", CategoryGeneral, Color.LightGray);

        private readonly SingleFillBrush[] brushes;

        private FillBrush(string name, string category, SingleFillBrush[] brushes) : base(name, category)
        {
            this.brushes = brushes;
        }

        public static FillBrush Create(string name, string category, params SingleFillBrush[] brushes)
        {
            return new FillBrush(name, category, brushes ?? Array.Empty<SingleFillBrush>());
        }

        public static FillBrush CreateSolid(string name, string category, Color color)
        {
            return Create(name, category, SolidFillBrush.Create(color));
        }

        public static FillBrush CreateHatch(string name, string category, HatchStyle hatchStyle, Color foreColor, Color backColor)
        {
            return Create(name, category, HatchFillBrush.Create(hatchStyle, foreColor, backColor));
        }

        public int BrushCount => brushes.Length;

        public SingleFillBrush this[int index] => brushes[index];

        /// <summary>
        /// The colour of the top brush; transparent for a hollow fill.
        /// </summary>
        public Color GetMainColor()
        {
            return brushes.Length == 0 ? Color.Transparent : brushes[brushes.Length - 1].GetMainColor();
        }

        /// <summary>
        /// A copy of <paramref name="fillBrush"/> (or of the default fill) named
        /// <paramref name="name"/> whose solid and hatch brushes are drawn in <paramref name="color"/>.
        /// </summary>
        public static FillBrush GetWithAdjustedColor(FillBrush fillBrush, string name, Color color)
        {
            fillBrush ??= Default;
            var result = new SingleFillBrush[fillBrush.brushes.Length];
            for (int i = 0; i < result.Length; i++)
            {
                SingleFillBrush b = fillBrush.brushes[i];
                if (b is SolidFillBrush)
                    b = SolidFillBrush.Create(color);
                else if (b is HatchFillBrush hatch)
                    b = HatchFillBrush.Create(hatch.HatchStyle, color, hatch.BackColor, hatch.Rotation);
                result[i] = b;
            }
            return Create(name, fillBrush.Category, result);
        }

        /// <summary>
        /// The GDI+ fill at the settings' DPI; null for a hollow fill.
        /// </summary>
        public GdiFillBrush GetGdiBrush(SymbolSettings settings, float transparency)
        {
            if (brushes.Length == 0)
                return null;
            if (brushes.Length == 1)
                return brushes[0].GetGdiSingleFillBrush(settings, transparency);
            var gdiBrushes = new GdiSingleFillBrush[brushes.Length];
            for (int i = 0; i < brushes.Length; i++)
                gdiBrushes[i] = brushes[i].GetGdiSingleFillBrush(settings, transparency);
            return new GdiMultiFillBrush(gdiBrushes);
        }

        /// <summary>
        /// The preview without transparency, as the property grid editor draws it.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, 0f);
        }

        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            GdiFillBrush brush = GetGdiBrush(new SymbolSettings(cacheInstance, dpi), transparency);
            if (brush == null)
                return;
            brush.SetRenderingOrigin(graphics, rectangle.X, rectangle.Y);
            brush.FillRectangle(graphics, rectangle);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }
    
        /// <summary>
        /// Writes name and category as attributes and each brush as a "Brush" child, bottom brush first.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            foreach (SingleFillBrush brush in brushes)
                brush.ExportToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, "Brush"));
        }

        /// <summary>
        /// Reads what <see cref="ExportToXml"/> wrote; brushes of an unknown type are left out (logged).
        /// </summary>
        public static FillBrush ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = null, category = null;
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            var result = new List<SingleFillBrush>();
            foreach (XmlNode node in xmlNode.GetChildNodes("Brush"))
            {
                SingleFillBrush brush = SingleFillBrush.ImportFromXml(importSettings, node, errorLogger);
                if (brush != null)
                    result.Add(brush);
            }
            return Create(name, category, result.ToArray());
        }
}
}
