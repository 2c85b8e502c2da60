using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// How the 3D viewer draws points: one or more parts (<see cref="PointSymbol3D"/>) drawn
    /// together, the first part at the bottom.
    /// </summary>
    public sealed class MultiPointSymbol3D : BaseSymbol3D, IXmlExportableResource, IEquatable<MultiPointSymbol3D>
    {
        public static readonly MultiPointSymbol3D Default = Create("Default", CategoryGeneral, 30, 30,
            SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit.Pixel, 1, 10, 15, 0, 0, true, true,
                PointType.Sphere, Color.Red, 0.35f, 0f));

        /// <summary>
        /// Draws nothing (<see cref="IsEmpty"/>).
        /// </summary>
        public static readonly MultiPointSymbol3D Empty = Create("No Symbol", CategoryGeneral, 30, 30);

        private readonly PointSymbol3D[] symbols;

        private MultiPointSymbol3D(string name, string category, int previewAzimuth, int previewElevation,
            ImageResource preview, float previewDpiScaling, PointSymbol3D[] symbols)
            : base(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling)
        {
            this.symbols = symbols;
        }

        public static MultiPointSymbol3D Create(string name, string category, int previewAzimuth, int previewElevation,
            ImageResource preview, float previewDpiScaling, IEnumerable<PointSymbol3D> symbols)
        {
            return new MultiPointSymbol3D(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling,
                symbols == null ? Array.Empty<PointSymbol3D>() : symbols.Where(s => s != null).ToArray());
        }

        public static MultiPointSymbol3D Create(string name, string category, int previewAzimuth, int previewElevation,
            params PointSymbol3D[] symbols)
        {
            return Create(name, category, previewAzimuth, previewElevation, null, 1f, symbols);
        }

        public int SymbolCount => symbols.Length;

        public PointSymbol3D this[int index] => symbols[index];

        /// <summary>
        /// True for a symbol without parts, which draws nothing.
        /// </summary>
        public bool IsEmpty => symbols.Length == 0;

        /// <summary>
        /// A copy of <paramref name="symbol"/> (or of the default) named <paramref name="name"/> whose
        /// simple parts are drawn in <paramref name="color"/>: with <paramref name="colorUpside"/>
        /// only the uppermost simple part (drawn last), else all of them. Model parts keep their
        /// look; the preview is dropped since it shows the old colour.
        /// </summary>
        public static MultiPointSymbol3D GetWithAdjustedColor(MultiPointSymbol3D symbol, string name, Color color, bool colorUpside)
        {
            symbol ??= Default;
            var result = (PointSymbol3D[])symbol.symbols.Clone();
            for (int i = result.Length - 1; i >= 0; i--)
            {
                if (result[i] is SimplePointSymbol3D simple)
                {
                    result[i] = simple.GetWithColor(color);
                    if (colorUpside)
                        break;
                }
            }
            return new MultiPointSymbol3D(name, symbol.Category, symbol.PreviewAzimuth, symbol.PreviewElevation, null, 1f, result);
        }

        /// <summary>
        /// Draws a circle in the colour of the uppermost simple part.
        /// </summary>
        protected override void DrawSimplePreview(Graphics graphics, Rectangle rectangle, float transparency)
        {
            SimplePointSymbol3D simple = symbols.OfType<SimplePointSymbol3D>().LastOrDefault();
            if (simple == null || simple.PointType == PointType.None)
                return;
            int size = Math.Min(rectangle.Width, rectangle.Height) / 2;
            using var brush = new SolidBrush(SinglePen.ApplyTransparency(simple.Color, transparency));
            graphics.FillEllipse(brush, rectangle.Left + (rectangle.Width - size) / 2, rectangle.Top + (rectangle.Height - size) / 2, size, size);
        }

        #region xml

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            exportBase(exportSettings, xmlNode);
            foreach (PointSymbol3D symbol in symbols)
                symbol.ExportToXml(exportSettings, XmlHelper.createNode(xmlNode.OwnerDocument, xmlNode, "PointSymbol"));
        }

        public static MultiPointSymbol3D ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = null, category = null;
            int azimuth = 30, elevation = 30;
            importBase(importSettings, xmlNode, errorLogger, ref name, ref category, ref azimuth, ref elevation,
                out ImageResource preview, out float previewDpiScaling);
            var parts = new List<PointSymbol3D>();
            foreach (XmlNode node in xmlNode.GetChildNodes("PointSymbol"))
                parts.Add(PointSymbol3D.ImportFromXml(importSettings, node, errorLogger));
            return Create(name, category, azimuth, elevation, preview, previewDpiScaling, parts);
        }

        /// <summary>
        /// Reads a symbol from the XML text of its node, as <see cref="ExportToXml"/> writes it.
        /// </summary>
        public static MultiPointSymbol3D ImportFromXmlString(string xml)
        {
            XmlDocument doc = XmlHelper.LoadFromXml(xml);
            return ImportFromXml(new ExportImportSettings(null), doc.DocumentElement, null);
        }

        #endregion

        #region equality

        /// <summary>
        /// Equal name, category, preview angles and parts; the rendered preview is not compared.
        /// </summary>
        public bool Equals(MultiPointSymbol3D other)
        {
            return ReferenceEquals(this, other) || other is not null && baseEquals(other) && symbols.SequenceEqual(other.symbols);
        }

        public override bool Equals(object obj) => obj is MultiPointSymbol3D other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(baseHashCode(), symbols.Length);

        #endregion
    }
}
