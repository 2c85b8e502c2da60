/*
 * Holds one immutable label style: every setting is a readonly field set once through Create, so a
 * recoloured or imported labeling is always a new instance, and the shared Default and NoLabeling
 * are never altered. Drawing goes through a GdiLabeling obtained per DPI from GetGdiLabeling. The
 * previews either place the sample text at the rectangle's centre as on the map, or fill a
 * contrasting background and rebuild at a lower DPI when the text is too big. XML export writes
 * each field as an attribute. Import starts from Default's values and rebuilds the labeling
 * through Create.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// How labels are written: font and colour, where the text sits relative to the label point
    /// (<see cref="Alignment"/> names the point's place on the text box, plus an offset in pixels at
    /// 96 DPI), the alignment of the lines, an optional box with border and handle, an optional halo
    /// and a rotation in degrees.
    /// </summary>
    public sealed class Labeling : BaseSymbolWithNameAndCategory, IXmlExportableResource, IEquatable<Labeling>
    {
        /// <summary>
        /// Built with the three-argument Create, so it is black 9 pt text with BottomLeft
        /// alignment, a 4 px offset and a white halo 2 wide. GetWithAdjustedColor falls back to it
        /// for a null labeling, and ImportFromXml uses it as the source of its starting values.
        /// </summary>
        public static readonly Labeling Default = Create("Default", CategoryGeneral, Color.Black);

        /// <summary>
        /// Writes nothing (<see cref="IsEmpty"/>).
        /// </summary>
        public static readonly Labeling NoLabeling = Create("No Label", CategoryGeneral, new Font(FontFamily.GenericSansSerif, 9f),
            Color.Transparent, ContentAlignment.MiddleCenter, 0, 0, TextAlignment.Auto, false, Color.Transparent,
            Color.Transparent, false, false, Color.Transparent, 0, 0);

        /// <summary>
        /// Text shown by the previews.
        /// </summary>
        private const string PreviewText = "Label";

        /// <summary>
        /// Never null after construction, because the constructor replaces a null font, so Equals
        /// can call Font.Equals without a check.
        /// </summary>
        public readonly Font Font;
        /// <summary>
        /// Its alpha alone decides IsEmpty: with alpha 0 nothing is drawn, whatever the box, halo
        /// or handle settings say.
        /// </summary>
        public readonly Color FontColor;
        public readonly ContentAlignment Alignment;
        /// <summary>
        /// Along with OffsetY, moves the text away from the label point; the default style uses
        /// OffsetX 4 and OffsetY 0.
        /// </summary>
        public readonly float OffsetX;
        public readonly float OffsetY;
        public readonly TextAlignment TextAlignment;
        public readonly bool UseBox;
        public readonly Color BoxColor;
        public readonly Color BoxBorderColor;
        public readonly bool UseHandle;
        public readonly bool UseHalo;
        public readonly Color HaloColor;
        public readonly float HaloWidth;
        public readonly float Rotation;

        /// <summary>
        /// Private, so every instance comes through Create, and with all fields readonly an
        /// instance can be shared freely once built.
        /// </summary>
        private Labeling(string name, string category, Font font, Color fontColor, ContentAlignment alignment, float offsetX,
            float offsetY, TextAlignment textAlignment, bool useBox, Color boxColor, Color boxBorderColor, bool useHandle,
            bool useHalo, Color haloColor, float haloWidth, float rotation) : base(name, category)
        {
            // A null font becomes a fresh 9 pt generic sans-serif font, the same one the presets
            // use.
            Font = font ?? new Font(FontFamily.GenericSansSerif, 9f);
            FontColor = fontColor;
            Alignment = alignment;
            OffsetX = offsetX;
            OffsetY = offsetY;
            TextAlignment = textAlignment;
            UseBox = useBox;
            BoxColor = boxColor;
            BoxBorderColor = boxBorderColor;
            UseHandle = useHandle;
            UseHalo = useHalo;
            HaloColor = haloColor;
            HaloWidth = haloWidth;
            Rotation = rotation;
        }

        /// <summary>
        /// The optional parameters leave out the box, handle and halo and set rotation to 0;
        /// default(Color) is Color.Empty, whose alpha is 0, so box and halo colours left out are
        /// transparent.
        /// </summary>
        public static Labeling Create(string name, string category, Font font, Color fontColor, ContentAlignment alignment,
            float offsetX, float offsetY, TextAlignment textAlignment, bool useBox = false, Color boxColor = default, Color boxBorderColor = default,
            bool useHandle = false, bool useHalo = false, Color haloColor = default, float haloWidth = 0, float rotation = 0)
        {
            return new Labeling(name, category, font, fontColor, alignment, offsetX, offsetY, textAlignment, useBox, boxColor,
                boxBorderColor, useHandle, useHalo, haloColor, haloWidth, rotation);
        }

        /// <summary>
        /// 9 pt sans-serif text in <paramref name="color"/> to the upper right of the point, with a
        /// white halo.
        /// </summary>
        public static Labeling Create(string name, string category, Color color)
        {
            // The box colours (white fill, black border) are stored even though UseBox is false,
            // so a copy that turns the box on has colours to use.
            return Create(name, category, new Font(FontFamily.GenericSansSerif, 9f), color, ContentAlignment.BottomLeft, 4, 0,
                TextAlignment.Auto, false, Color.White, Color.Black, false, true, Color.White, 2, 0);
        }

        /// <summary>
        /// True for a labeling whose text is fully transparent.
        /// </summary>
        public bool IsEmpty => FontColor.A == 0;

        /// <summary>
        /// A copy of <paramref name="labeling"/> (or of the default) named <paramref name="name"/>
        /// with the text in <paramref name="color"/>.
        /// </summary>
        public static Labeling GetWithAdjustedColor(Labeling labeling, string name, Color color)
        {
            // With a null labeling the copy takes Default's category, font and placement, and only
            // the name and colour come from the arguments.
            labeling ??= Default;
            // A colour with alpha 0 makes the copy empty, so it draws nothing.
            return Create(name, labeling.Category, labeling.Font, color, labeling.Alignment, labeling.OffsetX, labeling.OffsetY,
                labeling.TextAlignment, labeling.UseBox, labeling.BoxColor, labeling.BoxBorderColor, labeling.UseHandle,
                labeling.UseHalo, labeling.HaloColor, labeling.HaloWidth, labeling.Rotation);
        }

        /// <summary>
        /// The GDI+ labeling at the settings' DPI; <see cref="GdiLabeling.Empty"/> for an empty labeling.
        /// </summary>
        public GdiLabeling GetGdiLabeling(SymbolSettings settings, float transparency)
        {
            // An empty labeling never builds a GdiLabeling; the transparency is passed on
            // unchanged otherwise.
            return IsEmpty ? GdiLabeling.Empty : new GdiLabeling(this, settings.DPI, transparency);
        }

        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            // Keeps the background and antialiasing on, so lists and icons get the filled, centred
            // and fitted sample.
            DrawPreview(cacheInstance, graphics, rectangle, dpi, transparency, true, true);
        }

        /// <summary>
        /// The preview without transparency, as the property grid editor draws it.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi,
            bool drawBackground, bool withAntialiasing)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, 0f, drawBackground, withAntialiasing);
        }

        /// <summary>
        /// Writes a sample text. With <paramref name="drawBackground"/> (lists and icons) the
        /// rectangle is filled in a colour that sets the text off, and the text is centred and made
        /// smaller until it fits; else it is placed as on the map, with the rectangle's centre as
        /// label point.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency,
            bool drawBackground, bool withAntialiasing)
        {
            // Returns before touching the graphics, so an empty labeling leaves the rectangle
            // unpainted, background included.
            if (IsEmpty)
                return;
            // This runs before Save, so the preview mode stays on the graphics after Restore in
            // the finally block.
            if (withAntialiasing)
                Symbology.SetPreviewMode(graphics);
            GdiLabeling gdiLabeling = GetGdiLabeling(new SymbolSettings(cacheInstance, dpi), transparency);
            // The rectangle's centre as a float point; for a rectangle at (10, 20) sized 50 by 30
            // this gives (35, 35).
            float x = rectangle.X + rectangle.Width / 2f, y = rectangle.Y + rectangle.Height / 2f;
            // The saved state is restored in the finally block, which undoes the clip even on the
            // early return below.
            GraphicsState state = graphics.Save();
            try
            {
                // Clipping keeps map-style placement, which can push the text off centre, from
                // drawing outside the preview rectangle.
                graphics.IntersectClip(rectangle);
                if (!drawBackground)
                {
                    gdiLabeling.DrawLabel(graphics, x, y, PreviewText);
                    return;
                }
                // Light text gets a dim grey background and dark text a white one; white text has
                // brightness 1 and so gets grey, while black has 0 and gets white.
                Color background = FontColor.GetBrightness() > 0.6f ? Color.DimGray : Color.White;
                using (var brush = new SolidBrush(background))
                    graphics.FillRectangle(brush, rectangle);
                // The sample is measured once at the requested DPI to decide whether it must
                // shrink.
                SizeF size = gdiLabeling.MeasureString(PreviewText, true);
                if (size.Width > rectangle.Width || size.Height > rectangle.Height)
                {
                    // The smaller of the two ratios makes both sides fit. Example: a sample of 60
                    // by 15 in a 40 by 20 rectangle gives min(0.667, 1.333) = 0.667, so the
                    // labeling is rebuilt at two thirds of the DPI. This happens in one step, with
                    // no further measuring.
                    float factor = Math.Min(rectangle.Width / size.Width, rectangle.Height / size.Height);
                    gdiLabeling = GetGdiLabeling(new SymbolSettings(cacheInstance, dpi * factor), transparency);
                }
                // Passes MiddleCenter in place of the labeling's own alignment, so the sample is
                // centred on the rectangle's middle instead of being offset from it.
                gdiLabeling.DrawLabel(graphics, x, y, PreviewText, ContentAlignment.MiddleCenter, 0, true);
            }
            finally
            {
                graphics.Restore(state);
            }
        }

        public override string ToString()
        {
            // Falls back to the base text when the name is null or empty.
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }

        #region xml

        /// <summary>
        /// Each field becomes an attribute named after it by nameof, so renaming a field renames
        /// its attribute; ImportFromXml reads the same names.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            // The name goes under the literal "SymbolName", not nameof(Name); ImportFromXml reads
            // that same literal.
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Font), Font);
            exportSettings.exportAttribute(doc, xmlNode, nameof(FontColor), FontColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Alignment), Alignment);
            exportSettings.exportAttribute(doc, xmlNode, nameof(OffsetX), OffsetX);
            exportSettings.exportAttribute(doc, xmlNode, nameof(OffsetY), OffsetY);
            exportSettings.exportAttribute(doc, xmlNode, nameof(TextAlignment), TextAlignment);
            exportSettings.exportAttribute(doc, xmlNode, nameof(UseBox), UseBox);
            exportSettings.exportAttribute(doc, xmlNode, nameof(BoxColor), BoxColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(BoxBorderColor), BoxBorderColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(UseHandle), UseHandle);
            exportSettings.exportAttribute(doc, xmlNode, nameof(UseHalo), UseHalo);
            exportSettings.exportAttribute(doc, xmlNode, nameof(HaloColor), HaloColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(HaloWidth), HaloWidth);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Rotation), Rotation);
        }

        public static Labeling ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Each local starts at Default's value and is passed by ref below, so any attribute
            // the import leaves unset keeps Default's value.
            Labeling d = Default;
            string name = d.Name, category = d.Category;
            Font font = d.Font;
            Color fontColor = d.FontColor, boxColor = d.BoxColor, boxBorderColor = d.BoxBorderColor, haloColor = d.HaloColor;
            ContentAlignment alignment = d.Alignment;
            float offsetX = d.OffsetX, offsetY = d.OffsetY, haloWidth = d.HaloWidth, rotation = d.Rotation;
            TextAlignment textAlignment = d.TextAlignment;
            bool useBox = d.UseBox, useHandle = d.UseHandle, useHalo = d.UseHalo;
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Font), ref font, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(FontColor), ref fontColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Alignment), ref alignment, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetX), ref offsetX, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetY), ref offsetY, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(TextAlignment), ref textAlignment, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(UseBox), ref useBox, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(BoxColor), ref boxColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(BoxBorderColor), ref boxBorderColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(UseHandle), ref useHandle, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(UseHalo), ref useHalo, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(HaloColor), ref haloColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(HaloWidth), ref haloWidth, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Rotation), ref rotation, errorLogger);
            // If the imported font is null, the constructor still supplies the 9 pt fallback, so
            // the result always has a font.
            return Create(name, category, font, fontColor, alignment, offsetX, offsetY, textAlignment, useBox, boxColor,
                boxBorderColor, useHandle, useHalo, haloColor, haloWidth, rotation);
        }

        #endregion

        #region equality

        public bool Equals(Labeling other)
        {
            // Compares every stored value, with the floats compared exactly; the same instance is
            // equal at once, and null is never equal.
            return ReferenceEquals(this, other) || other is not null && Name == other.Name && Category == other.Category &&
                Font.Equals(other.Font) && FontColor == other.FontColor && Alignment == other.Alignment &&
                OffsetX == other.OffsetX && OffsetY == other.OffsetY && TextAlignment == other.TextAlignment &&
                UseBox == other.UseBox && BoxColor == other.BoxColor && BoxBorderColor == other.BoxBorderColor &&
                UseHandle == other.UseHandle && UseHalo == other.UseHalo && HaloColor == other.HaloColor &&
                HaloWidth == other.HaloWidth && Rotation == other.Rotation;
        }

        public override bool Equals(object obj) => obj is Labeling other && Equals(other);

        /// <summary>
        /// Hashes only a subset of what Equals compares, so equal labelings always hash alike,
        /// while labelings that differ only in offsets, box or halo colours share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Name, Category, Font, FontColor, Alignment, UseBox, UseHalo, Rotation);

        #endregion
    }
}
