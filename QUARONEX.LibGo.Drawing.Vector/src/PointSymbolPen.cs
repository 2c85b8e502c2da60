/*
 * Builds a pen that stamps a multi-part point symbol along a line. Create swaps a null symbol for
 * MultiPointSymbol.Default. GetGdiSinglePen converts the stored 96-DPI lengths to the target DPI
 * and hands them, with the GDI+ form of the symbol, to GdiPointSymbolPen. ExportToXml writes the
 * base pen's data, then the symbol as a child element and the remaining settings as attributes.
 */
using System.Drawing;
using QUARONEX.LibGo.Vector.Helpers;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A pen that places a point symbol along the line every <see cref="PointSymbolDistance"/>
    /// pixels (at 96 DPI).
    /// </summary>
    public sealed class PointSymbolPen : SinglePen
    {
        public readonly MultiPointSymbol PointSymbol;
        public readonly float PointSymbolDistance;
        public readonly float PointSymbolOffset;
        public readonly bool AnchorStart;
        public readonly bool AnchorEnd;
        public readonly PathDirectionComputationMode RotateSymbolMode;
        public readonly bool ClipLine;
        public readonly float ClipBorder;

        /// <summary>
        /// The base pen is given the symbol's main colour and size before the body runs, so
        /// pointSymbol must not be null here; Create guarantees that.
        /// </summary>
        private PointSymbolPen(MultiPointSymbol pointSymbol, float pointSymbolDistance, float pointSymbolOffset,
            bool anchorStart, bool anchorEnd, PathDirectionComputationMode rotateSymbolMode, bool clipLine, float clipBorder)
            : base(pointSymbol.GetMainColor(), pointSymbol.SymbolSize, pointSymbolDistance)
        {
            PointSymbol = pointSymbol;
            PointSymbolDistance = pointSymbolDistance;
            PointSymbolOffset = pointSymbolOffset;
            AnchorStart = anchorStart;
            AnchorEnd = anchorEnd;
            RotateSymbolMode = rotateSymbolMode;
            ClipLine = clipLine;
            ClipBorder = clipBorder;
        }

        public static PointSymbolPen Create(MultiPointSymbol pointSymbol, float pointSymbolDistance, float pointSymbolOffset,
            bool anchorStart, bool anchorEnd, PathDirectionComputationMode rotateSymbolMode, bool clipLine, float clipBorder)
        {
            return new PointSymbolPen(pointSymbol ?? MultiPointSymbol.Default, pointSymbolDistance, pointSymbolOffset,
                anchorStart, anchorEnd, rotateSymbolMode, clipLine, clipBorder);
        }

        public override GdiSinglePen GetGdiSinglePen(SymbolSettings settings, float transparency)
        {
            // Only lengths are scaled: at 144 DPI the factor is 1.5, so a distance of 20 becomes
            // 30 pixels and a clip border of 4 becomes 6. Flags and the rotation mode pass through
            // unchanged.
            float dpiFactor = settings.DPI / 96f;
            return new GdiPointSymbolPen(PointSymbol.GetGdiMultiPointSymbol(settings, transparency),
                PointSymbolDistance * dpiFactor, PointSymbolOffset * dpiFactor, AnchorStart, AnchorEnd,
                RotateSymbolMode, ClipLine, ClipBorder * dpiFactor);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // The base pen writes its own data first; the symbol then goes into a child element
            // named PointSymbol.
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            XmlHelper.ExportResourceToXml(exportSettings, XmlHelper.createNode(doc, xmlNode, nameof(PointSymbol)), PointSymbol);
            exportSettings.exportAttribute(doc, xmlNode, nameof(PointSymbolDistance), PointSymbolDistance);
            exportSettings.exportAttribute(doc, xmlNode, nameof(PointSymbolOffset), PointSymbolOffset);
            exportSettings.exportAttribute(doc, xmlNode, nameof(AnchorStart), AnchorStart);
            exportSettings.exportAttribute(doc, xmlNode, nameof(AnchorEnd), AnchorEnd);
            exportSettings.exportAttribute(doc, xmlNode, nameof(RotateSymbolMode), RotateSymbolMode);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ClipLine), ClipLine);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ClipBorder), ClipBorder);
        }
}
}
