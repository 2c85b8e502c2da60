/*
 * Base class for one stroke of a line symbol. It holds colour, width and pattern length at 96 DPI
 * and turns itself into a GDI+ drawing pen through GetGdiSinglePen. DrawPreview draws a sample
 * stroke with that pen, and ApplyTransparency is shared with the fill brushes to fade colours.
 * Export is split so that each subclass appends its own attributes after the Type written here.
 * ImportFromXml is the single reader for all pen kinds: it resolves Type, reads the attributes
 * shared by normal pens once and passes them to the matching Create factory.
 */
using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One layer of a <see cref="MultiPen"/>. Width and pattern length are given at 96 DPI.
    /// </summary>
    public abstract class SinglePen : BaseSymbol
    {
        public readonly Color Color;
        public readonly float Width;
        /// <summary>
        /// Length of one dash repeat in 96 DPI units; SimpleSinglePen sets 0 for a solid line.
        /// </summary>
        public readonly float PatternLength;

        protected SinglePen(Color color, float width, float patternLength)
        {
            this.Color = color;
            this.Width = width;
            this.PatternLength = patternLength;
        }

        public abstract GdiSinglePen GetGdiSinglePen(SymbolSettings settings, float transparency);

        /// <summary>
        /// Draws a horizontal line through the middle of the rectangle.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            Symbology.SetPreviewMode(graphics);
            GdiSinglePen pen = GetGdiSinglePen(new SymbolSettings(cacheInstance, dpi), transparency);
            // The sample runs across the vertical centre, inset 4 pixels at each end. Example: a
            // rectangle at 0,0 sized 40×20 gives a line from (4,10) to (36,10).
            float y = rectangle.Top + rectangle.Height / 2f;
            // path, points and oldClip are passed by reference as DrawPath requires; the preview
            // keeps none of them afterwards.
            DPath path = null;
            PointF[] points = { new PointF(rectangle.Left + 4, y), new PointF(rectangle.Right - 4, y) };
            Cached<Region> oldClip = null;
            pen.DrawPath(graphics, null, false, ref path, ref points, ref oldClip);
        }

        /// <summary>
        /// Returns the colour with its alpha reduced by the transparency in percent.
        /// </summary>
        internal static Color ApplyTransparency(Color color, float transparency)
        {
            // Transparency is a percentage taken off the existing alpha: alpha 200 at 25 gives
            // (int)(200 × 75 / 100) = 150. A transparency of 0 keeps the colour and 100 gives
            // alpha 0. The cast truncates, so alpha 255 at 50 gives 127.
            return Color.FromArgb((int)(color.A * (100f - transparency) / 100f), color);
        }
    
        /// <summary>
        /// Writes the pen as attributes of <paramref name="xmlNode"/>, its type in "Type".
        /// </summary>
        internal virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // Subclasses call this first and then add their own attributes to the same node.
            exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, "Type", XmlHelper.GetTypeString(GetType()));
        }

        /// <summary>
        /// Reads a pen written by <see cref="ExportToXml"/>; null (logged) for an unknown type.
        /// </summary>
        internal static SinglePen ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string typeString = null;
            importSettings.importOptionalAttribute(xmlNode, "Type", ref typeString, errorLogger);
            Type type = XmlHelper.GetGlobalType(typeString);
            // PointSymbolPen is handled before the shared attributes are read, because it is built
            // from a point symbol and spacing values rather than from colour and width.
            if (type == typeof(PointSymbolPen))
            {
                MultiPointSymbol pointSymbol = null;
                XmlNode symbolNode = xmlNode.SelectSingleNode(nameof(PointSymbolPen.PointSymbol));
                // Without a PointSymbol child the pen is created with a null symbol.
                if (symbolNode != null)
                    pointSymbol = XmlHelper.ImportResourceFromXml(importSettings, symbolNode, errorLogger, MultiPointSymbol.ImportFromXml);
                // Defaults for absent attributes: a symbol every 20 units, with no offset,
                // anchoring, clipping or rotation.
                float distance = 20, offset = 0, clipBorder = 0;
                bool anchorStart = false, anchorEnd = false, clipLine = false;
                PathDirectionComputationMode rotateSymbolMode = PathDirectionComputationMode.None;
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.PointSymbolDistance), ref distance, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.PointSymbolOffset), ref offset, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.AnchorStart), ref anchorStart, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.AnchorEnd), ref anchorEnd, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.RotateSymbolMode), ref rotateSymbolMode, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.ClipLine), ref clipLine, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(PointSymbolPen.ClipBorder), ref clipBorder, errorLogger);
                return PointSymbolPen.Create(pointSymbol, distance, offset, anchorStart, anchorEnd, rotateSymbolMode, clipLine, clipBorder);
            }

            // Colour, width, alignment and caps are read once and shared by the remaining pen
            // kinds; their names must stay in step with SimpleSinglePen.ExportToXml.
            Color color = Color.Black;
            float width = 1;
            PenAlignment alignment = PenAlignment.Center;
            LineCap startCap = LineCap.Flat, endCap = LineCap.Flat;
            importSettings.importOptionalAttribute(xmlNode, nameof(Color), ref color, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Width), ref width, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalSinglePen.Alignment), ref alignment, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalSinglePen.StartCap), ref startCap, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalSinglePen.EndCap), ref endCap, errorLogger);
            if (type == typeof(SimpleSinglePen))
            {
                DashStyle dashStyle = DashStyle.Solid;
                DashCap dashCap = DashCap.Flat;
                float dashOffset = 0;
                string dashPattern = null, compoundArray = null;
                importSettings.importOptionalAttribute(xmlNode, nameof(SimpleSinglePen.DashStyle), ref dashStyle, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimpleSinglePen.DashPattern), ref dashPattern, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimpleSinglePen.DashOffset), ref dashOffset, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimpleSinglePen.CompoundArray), ref compoundArray, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimpleSinglePen.DashCap), ref dashCap, errorLogger);
                // The float arrays are parsed here, and Create also turns custom or anchor-mask
                // caps read from the file into flat ones.
                return SimpleSinglePen.Create(color, width, dashStyle, SimpleSinglePen.StringToFloats(dashPattern), dashOffset,
                    alignment, SimpleSinglePen.StringToFloats(compoundArray), startCap, endCap, dashCap);
            }
            if (type == typeof(PatternPen))
            {
                string pattern = null;
                importSettings.importOptionalAttribute(xmlNode, nameof(PatternPen.LinePattern), ref pattern, errorLogger);
                // The stored line pattern text is decoded by PatternPen.StringToPattern before the
                // pen is built.
                return PatternPen.Create(color, width, alignment, startCap, endCap, PatternPen.StringToPattern(pattern));
            }
            // Any type not matched above logs an error when a logger is given and returns null.
            errorLogger?.LogError($"Unknown pen type '{typeString}'.");
            return null;
        }
}
}
