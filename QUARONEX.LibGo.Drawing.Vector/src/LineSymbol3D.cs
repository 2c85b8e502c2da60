/*
 * Holds one immutable 3D line style: style, colour, PBR roughness and metallic values, size and
 * lighting flags are readonly fields, and the base class holds the name, category and preview
 * settings. New variants come only from Create, and a recoloured copy drops its rendered preview.
 * XML export writes the base attributes through exportBase and then one attribute per own field.
 * Import seeds locals from Default, reads the base through importBase, reads its own attributes
 * and builds a new instance.
 */
using System;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// How the 3D viewer draws lines: as a simple line, a flat strip or a tube of the given colour
    /// and size, with PBR roughness and metallic values.
    /// </summary>
    public sealed class LineSymbol3D : BaseSymbol3D, IXmlExportableResource, IEquatable<LineSymbol3D>
    {
        public static readonly LineSymbol3D Default = Create(Color.Black, "Default", CategoryGeneral);

        /// <summary>
        /// Draws nothing (<see cref="IsEmpty"/>).
        /// </summary>
        public static readonly LineSymbol3D Empty = Create("No Line", CategoryGeneral, 30, 30, null, 1f,
            LineSymbol3DStyle.Simple, Color.Transparent, 0, 0, SizeUnit.Pixel, 0, 0, false, false);

        /// <summary>
        /// A black line one pixel wide, drawn where a line has no 3D symbol.
        /// </summary>
        public static readonly LineSymbol3D PixelLine = Create("Pixel Line", CategoryGeneral, 30, 30, null, 1f,
            LineSymbol3DStyle.PixelLine, Color.Black, 1, 0, SizeUnit.Pixel, 1, 1, false, false);

        /// <summary>
        /// In DrawSimplePreview, Tube is the only style that gets a thick stroke.
        /// </summary>
        public readonly LineSymbol3DStyle Style;
        public readonly Color Color;
        public readonly float Roughness;
        public readonly float Metallic;
        /// <summary>
        /// Stored alongside both SizeMeter and SizeScene; the presets give the two sizes the same
        /// value.
        /// </summary>
        public readonly SizeUnit SizeUnit;
        public readonly float SizeMeter;
        public readonly float SizeScene;
        public readonly bool Shading;
        public readonly bool CastAndReceiveShadows;

        /// <summary>
        /// Private, so every instance comes through Create, and its readonly fields let Default,
        /// Empty and PixelLine be shared.
        /// </summary>
        private LineSymbol3D(string name, string category, int previewAzimuth, int previewElevation,
            ImageResource preview, float previewDpiScaling, LineSymbol3DStyle style, Color color, float roughness,
            float metallic, SizeUnit sizeUnit, float sizeMeter, float sizeScene, bool shading, bool castAndReceiveShadows)
            : base(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling)
        {
            Style = style;
            Color = color;
            Roughness = roughness;
            Metallic = metallic;
            SizeUnit = sizeUnit;
            SizeMeter = sizeMeter;
            SizeScene = sizeScene;
            Shading = shading;
            CastAndReceiveShadows = castAndReceiveShadows;
        }

        /// <summary>
        /// Takes every value explicitly with no defaults; the presets pass a null preview and a DPI
        /// scaling of 1.
        /// </summary>
        public static LineSymbol3D Create(string name, string category, int previewAzimuth, int previewElevation,
            ImageResource preview, float previewDpiScaling, LineSymbol3DStyle style, Color color, float roughness,
            float metallic, SizeUnit sizeUnit, float sizeMeter, float sizeScene, bool shading, bool castAndReceiveShadows)
        {
            return new LineSymbol3D(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling, style,
                color, roughness, metallic, sizeUnit, sizeMeter, sizeScene, shading, castAndReceiveShadows);
        }

        /// <summary>
        /// A simple shaded line of the given colour, two pixels wide.
        /// </summary>
        public static LineSymbol3D Create(Color color, string name, string category)
        {
            // Unlike Labeling's three-argument Create, the colour comes first here, then the name
            // and category.
            return Create(name, category, 30, 30, null, 1f, LineSymbol3DStyle.Simple, color, 1, 0,
                SizeUnit.Pixel, 2, 2, true, true);
        }

        /// <summary>
        /// True for a symbol that draws nothing (fully transparent).
        /// </summary>
        public bool IsEmpty => Color.A == 0;

        /// <summary>
        /// A copy of <paramref name="symbol"/> (or of the default) named <paramref name="name"/> in
        /// <paramref name="color"/>; the preview is dropped since it shows the old colour.
        /// </summary>
        public static LineSymbol3D GetWithAdjustedColor(LineSymbol3D symbol, string name, Color color)
        {
            // With a null symbol the copy takes Default's category, angles, style and sizes.
            symbol ??= Default;
            // The preview angles are kept, but the preview image resets to null and its scaling to
            // 1.
            return Create(name, symbol.Category, symbol.PreviewAzimuth, symbol.PreviewElevation, null, 1f, symbol.Style,
                color, symbol.Roughness, symbol.Metallic, symbol.SizeUnit, symbol.SizeMeter, symbol.SizeScene,
                symbol.Shading, symbol.CastAndReceiveShadows);
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            // The base attributes are written first onto the same node, and this class's own
            // attributes follow.
            exportBase(exportSettings, xmlNode);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Style), Style);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Color), Color);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Roughness), Roughness);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Metallic), Metallic);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SizeUnit), SizeUnit);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SizeMeter), SizeMeter);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SizeScene), SizeScene);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Shading), Shading);
            exportSettings.exportAttribute(doc, xmlNode, nameof(CastAndReceiveShadows), CastAndReceiveShadows);
        }

        public static LineSymbol3D ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Default supplies the starting values, so any attribute the import leaves unset keeps
            // Default's value.
            LineSymbol3D d = Default;
            string name = d.Name, category = d.Category;
            int azimuth = d.PreviewAzimuth, elevation = d.PreviewElevation;
            // Fills the name, category and angles by ref and returns the preview and its scaling
            // through out, before the own attributes are read.
            importBase(importSettings, xmlNode, errorLogger, ref name, ref category, ref azimuth, ref elevation,
                out ImageResource preview, out float previewDpiScaling);
            LineSymbol3DStyle style = d.Style;
            Color color = d.Color;
            float roughness = d.Roughness, metallic = d.Metallic, sizeMeter = d.SizeMeter, sizeScene = d.SizeScene;
            SizeUnit sizeUnit = d.SizeUnit;
            bool shading = d.Shading, castAndReceiveShadows = d.CastAndReceiveShadows;
            importSettings.importOptionalAttribute(xmlNode, nameof(Style), ref style, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Color), ref color, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Roughness), ref roughness, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Metallic), ref metallic, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeUnit), ref sizeUnit, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeMeter), ref sizeMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeScene), ref sizeScene, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Shading), ref shading, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(CastAndReceiveShadows), ref castAndReceiveShadows, errorLogger);
            // The imported preview is kept here, unlike in GetWithAdjustedColor.
            return Create(name, category, azimuth, elevation, preview, previewDpiScaling, style, color, roughness, metallic, sizeUnit,
                sizeMeter, sizeScene, shading, castAndReceiveShadows);
        }

        /// <summary>
        /// Equal name, category, preview angles and values; the rendered preview is not compared.
        /// </summary>
        public bool Equals(LineSymbol3D other)
        {
            // The base part is compared through baseEquals, and the floats are compared exactly.
            return ReferenceEquals(this, other) || other is not null && baseEquals(other) && Style == other.Style &&
                Color == other.Color && Roughness == other.Roughness && Metallic == other.Metallic &&
                SizeUnit == other.SizeUnit && SizeMeter == other.SizeMeter && SizeScene == other.SizeScene &&
                Shading == other.Shading && CastAndReceiveShadows == other.CastAndReceiveShadows;
        }

        public override bool Equals(object obj) => obj is LineSymbol3D other && Equals(other);

        /// <summary>
        /// Leaves out Roughness, Metallic, Shading and CastAndReceiveShadows, so equal symbols
        /// always hash alike, but symbols that differ only in those values share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(baseHashCode(), Style, Color, SizeUnit, SizeMeter, SizeScene);

        protected override void DrawSimplePreview(Graphics graphics, Rectangle rectangle, float transparency)
        {
            // An empty symbol leaves the preview rectangle untouched.
            if (IsEmpty)
                return;
            // A tube is drawn a quarter of the rectangle's height thick (8 px for a 32 px tall
            // rectangle); every other style is drawn 2 px thick, whatever its size.
            float width = Style == LineSymbol3DStyle.Tube ? rectangle.Height / 4f : 2f;
            // The colour is faded by the transparency before drawing, and the pen is disposed when
            // the method ends.
            using var pen = new Pen(SinglePen.ApplyTransparency(Color, transparency), width);
            float y = rectangle.Top + rectangle.Height / 2f;
            // Draws a horizontal line at mid-height, inset 4 px on each side; for a rectangle at x
            // 0 and 100 wide it runs from 4 to 96.
            graphics.DrawLine(pen, rectangle.Left + 4f, y, rectangle.Right - 4f, y);
        }
    }
}
