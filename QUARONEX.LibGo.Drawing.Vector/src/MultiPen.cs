using System;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A line symbol made of pens drawn one over the other, the first pen at the bottom.
    /// </summary>
    public sealed class MultiPen : BaseSymbolWithNameAndCategory, IXmlExportableResource
    {
        public static readonly MultiPen Default = CreateSimplePen("Default", CategoryGeneral, Color.Black, 1);
        public static readonly MultiPen NoLine = Create("No Line", CategoryGeneral);

        private readonly SinglePen[] pens;

        /// <summary>
        /// The widest pen's width at 96 DPI; 0 without pens.
        /// </summary>
        public readonly float Width;

        private MultiPen(string name, string category, SinglePen[] pens) : base(name, category)
        {
            this.pens = pens;
            foreach (SinglePen pen in pens)
                Width = Math.Max(Width, pen.Width);
        }

        public static MultiPen Create(string name, string category, params SinglePen[] pens)
        {
            return new MultiPen(name, category, pens ?? Array.Empty<SinglePen>());
        }

        public static MultiPen CreateSimplePen(string name, string category, Color color, float width = 1)
        {
            return Create(name, category, SimpleSinglePen.Create(color, width));
        }

        public int PenCount => pens.Length;

        public SinglePen this[int index] => pens[index];

        /// <summary>
        /// The colour of the top pen; transparent without pens.
        /// </summary>
        public Color GetMainColor()
        {
            return pens.Length == 0 ? Color.Transparent : pens[pens.Length - 1].Color;
        }

        /// <summary>
        /// A copy of <paramref name="pen"/> (or of the default pen) named <paramref name="name"/>
        /// whose simple pens are drawn in <paramref name="color"/>.
        /// </summary>
        public static MultiPen GetWithAdjustedColor(MultiPen pen, string name, Color color)
        {
            pen ??= Default;
            var result = new SinglePen[pen.pens.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = pen.pens[i] is SimpleSinglePen s
                    ? SimpleSinglePen.Create(color, s.Width, s.DashStyle, s.DashPattern, s.DashOffset, s.Alignment,
                        s.CompoundArray, s.StartCap, s.EndCap, s.DashCap)
                    : pen.pens[i];
            }
            return Create(name, pen.Category, result);
        }

        public GdiMultiPen GetGdiMultiPen(SymbolSettings settings, float transparency)
        {
            var gdiPens = new GdiSinglePen[pens.Length];
            float patternLength = 0;
            for (int i = 0; i < pens.Length; i++)
            {
                gdiPens[i] = pens[i].GetGdiSinglePen(settings, transparency);
                patternLength = Math.Max(patternLength, pens[i].PatternLength);
            }
            float dpiFactor = settings.DPI / 96f;
            return new GdiMultiPen(gdiPens, Width * dpiFactor, patternLength * dpiFactor);
        }

        /// <summary>
        /// Draws a horizontal line through the middle of the rectangle with all pens.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            Symbology.SetPreviewMode(graphics);
            GdiMultiPen pen = GetGdiMultiPen(new SymbolSettings(cacheInstance, dpi), transparency);
            float y = rectangle.Top + rectangle.Height / 2f;
            pen.DrawLine(graphics, null, rectangle.Left + 4f, y, rectangle.Right - 4f, y);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }
    
        /// <summary>
        /// Writes name and category as attributes and each pen as a "Pen" child, bottom pen first.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            foreach (SinglePen pen in pens)
                pen.ExportToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, "Pen"));
        }

        /// <summary>
        /// Reads what <see cref="ExportToXml"/> wrote; pens of an unknown type are left out (logged).
        /// </summary>
        public static MultiPen ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = null, category = null;
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            var result = new List<SinglePen>();
            foreach (XmlNode node in xmlNode.GetChildNodes("Pen"))
            {
                SinglePen pen = SinglePen.ImportFromXml(importSettings, node, errorLogger);
                if (pen != null)
                    result.Add(pen);
            }
            return Create(name, category, result.ToArray());
        }
}
}
