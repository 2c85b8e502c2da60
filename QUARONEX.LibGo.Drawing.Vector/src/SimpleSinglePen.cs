/*
 * Describes a line drawn with one GDI+ pen and builds that pen on request. The Create factories
 * replace caps that cannot be stored with flat ones and pass everything to the private
 * constructor. That constructor also derives the pattern length that the base class keeps.
 * GetGdiSinglePen turns the 96 DPI description into a real Pen for the target DPI and
 * transparency. ExportToXml writes the attributes that SinglePen.ImportFromXml reads back, and
 * FloatsToString and StringToFloats carry float arrays both ways, also for the gradient brush
 * import.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System;
using System.Globalization;
using System.Linq;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A pen drawn with one GDI+ pen.
    /// </summary>
    public sealed class SimpleSinglePen : NormalSinglePen
    {
        public readonly DashStyle DashStyle;
        /// <summary>
        /// Dash and gap lengths in multiples of the pen width, used only when DashStyle is Custom;
        /// may be null.
        /// </summary>
        public readonly float[] DashPattern;
        public readonly float DashOffset;
        /// <summary>
        /// Passed to GDI+ only when it holds more than one value; otherwise the pen draws a single
        /// stroke.
        /// </summary>
        public readonly float[] CompoundArray;
        public readonly DashCap DashCap;

        /// <summary>
        /// The base constructor runs before the fields are set, so the pattern length is computed
        /// from the raw arguments.
        /// </summary>
        private SimpleSinglePen(Color color, float width, DashStyle dashStyle, float[] dashPattern, float dashOffset,
            PenAlignment alignment, float[] compoundArray, LineCap startCap, LineCap endCap, DashCap dashCap)
            : base(color, width, getPatternLength(width, dashStyle, dashPattern), alignment, startCap, endCap)
        {
            DashStyle = dashStyle;
            DashPattern = dashPattern;
            DashOffset = dashOffset;
            CompoundArray = compoundArray;
            DashCap = dashCap;
        }

        /// <summary>
        /// Custom and anchor-mask caps are turned into flat ones here, so every pen built through
        /// this method can be written to XML and read back.
        /// </summary>
        public static SimpleSinglePen Create(Color color, float width = 1, DashStyle dashStyle = DashStyle.Solid,
            float[] dashPattern = null, float dashOffset = 0, PenAlignment alignment = PenAlignment.Center,
            float[] compoundArray = null, LineCap startCap = LineCap.Flat, LineCap endCap = LineCap.Flat,
            DashCap dashCap = DashCap.Flat)
        {
            return new SimpleSinglePen(color, width, dashStyle, dashPattern, dashOffset, alignment, compoundArray,
                GetValidLineCap(startCap), GetValidLineCap(endCap), dashCap);
        }

        /// <summary>
        /// A dashed pen whose dash pattern is given directly.
        /// </summary>
        public static SimpleSinglePen Create(Color color, float width, float[] dashPattern)
        {
            // Choosing Custom makes GetGdiSinglePen use dashPattern; a null or empty pattern draws
            // a solid line.
            return Create(color, width, DashStyle.Custom, dashPattern);
        }

        /// <summary>
        /// Custom caps and the anchor mask cannot be stored, so they become flat caps.
        /// </summary>
        public static LineCap GetValidLineCap(LineCap lineCap)
        {
            return lineCap == LineCap.Custom || lineCap == LineCap.AnchorMask ? LineCap.Flat : lineCap;
        }

        /// <summary>
        /// Length of one repeat of the dash pattern at 96 DPI; 0 for a solid line.
        /// </summary>
        private static float getPatternLength(float width, DashStyle dashStyle, float[] dashPattern)
        {
            // Built-in styles use fixed dash and gap ratios. Example: DashDot at width 2 sums
            // 3+1+1+1 = 6 and returns 12. A Custom pattern that is null gives 0, the same as
            // Solid.
            float[] pattern;
            switch (dashStyle)
            {
                case DashStyle.Dash: pattern = new float[] { 3, 1 }; break;
                case DashStyle.Dot: pattern = new float[] { 1, 1 }; break;
                case DashStyle.DashDot: pattern = new float[] { 3, 1, 1, 1 }; break;
                case DashStyle.DashDotDot: pattern = new float[] { 3, 1, 1, 1, 1, 1 }; break;
                case DashStyle.Custom: pattern = dashPattern; break;
                default: return 0;
            }

            float length = 0;
            if (pattern != null)
                foreach (float p in pattern)
                    length += p;
            return length * width;
        }

        public override GdiSinglePen GetGdiSinglePen(SymbolSettings settings, float transparency)
        {
            // The width is rescaled from 96 DPI to the target DPI: width 1.5 at 144 DPI gives a
            // 2.25 pixel pen.
            var pen = new Pen(ApplyTransparency(Color, transparency), Width * settings.DPI / 96f)
            {
                Alignment = Alignment,
                StartCap = StartCap,
                EndCap = EndCap,
                DashCap = DashCap,
            };
            // Assigning DashPattern switches a GDI+ pen to the custom dash style by itself, so
            // Custom is never assigned directly; with no pattern the pen stays solid.
            if (DashStyle == DashStyle.Custom)
            {
                if (DashPattern != null && DashPattern.Length > 0)
                    pen.DashPattern = DashPattern;
            }
            else
            {
                pen.DashStyle = DashStyle;
            }
            // A dash offset has no effect on a solid line, so it is only set when dashing.
            if (DashStyle != DashStyle.Solid)
                pen.DashOffset = DashOffset;
            if (CompoundArray != null && CompoundArray.Length > 1)
                pen.CompoundArray = CompoundArray;
            return new GdiSimplePen(pen);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // The attribute names come from nameof and must match the names
            // SinglePen.ImportFromXml reads; renaming a field changes the stored name.
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, nameof(Color), Color);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Width), Width);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Alignment), Alignment);
            exportSettings.exportAttribute(doc, xmlNode, nameof(StartCap), StartCap);
            exportSettings.exportAttribute(doc, xmlNode, nameof(EndCap), EndCap);
            exportSettings.exportAttribute(doc, xmlNode, nameof(DashStyle), DashStyle);
            exportSettings.exportAttribute(doc, xmlNode, nameof(DashPattern), FloatsToString(DashPattern));
            exportSettings.exportAttribute(doc, xmlNode, nameof(DashOffset), DashOffset);
            exportSettings.exportAttribute(doc, xmlNode, nameof(CompoundArray), FloatsToString(CompoundArray));
            exportSettings.exportAttribute(doc, xmlNode, nameof(DashCap), DashCap);
        }

        /// <summary>
        /// The values separated by spaces, in the invariant culture; null for no array.
        /// </summary>
        internal static string FloatsToString(float[] values)
        {
            // The round-trip format "R" keeps every float exact when read back. The space
            // separator and the invariant culture keep decimal commas out of the text. Example:
            // {3, 1.5} becomes "3 1.5".
            return values == null ? null : string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Reads what <see cref="FloatsToString"/> wrote; null for an empty text.
        /// </summary>
        internal static float[] StringToFloats(string text)
        {
            // Repeated spaces are dropped by RemoveEmptyEntries; a token that is not a number
            // makes float.Parse throw.
            return string.IsNullOrEmpty(text) ? null :
                text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }
}
}
