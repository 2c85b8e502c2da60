/*
 * Describes a hatch fill by style, foreground and background colour and rotation in degrees, and
 * turns it into a GDI+ fill object. An unrotated hatch becomes a plain hatch brush; any other
 * rotation is painted once into a small tile that a texture brush repeats and turns. Its settings
 * are written to XML after the base class's attributes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class HatchFillBrush : SingleFillBrush
    {
        public readonly HatchStyle HatchStyle;
        public readonly Color ForeColor;
        public readonly Color BackColor;
        public readonly int Rotation;

        private HatchFillBrush(HatchStyle hatchStyle, Color foreColor, Color backColor, int rotation)
        {
            HatchStyle = hatchStyle;
            ForeColor = foreColor;
            BackColor = backColor;
            Rotation = rotation;
        }

        public static HatchFillBrush Create(HatchStyle hatchStyle, Color foreColor, Color backColor, int rotation = 0)
        {
            return new HatchFillBrush(hatchStyle, foreColor, backColor, rotation);
        }

        public override Color GetMainColor()
        {
            return ForeColor;
        }

        /// <summary>
        /// GDI+ hatches cannot turn, so a rotated hatch is painted into an 8 x 8 tile and filled
        /// as a turned texture.
        /// </summary>
        public override GdiSingleFillBrush GetGdiSingleFillBrush(SymbolSettings settings, float transparency)
        {
            // Transparency is applied to both colours before the brush is made, so the rotated
            // tile already carries it.
            var brush = new HatchBrush(HatchStyle, SinglePen.ApplyTransparency(ForeColor, transparency),
                SinglePen.ApplyTransparency(BackColor, transparency));
            // Multiples of 360, including 0, -360 and 720, count as unrotated; 90 or -90 take the
            // tile path. Here the brush is handed on undisposed, whereas the tile path disposes it
            // after painting.
            if (Rotation % 360 == 0)
                return new GdiHatchFillBrush(brush);

            var tile = new Bitmap(8, 8);
            using (brush)
            using (Graphics g = Graphics.FromImage(tile))
                g.FillRectangle(brush, 0, 0, 8, 8);
            return new GdiTextureFillBrush(new TextureBrush(tile, WrapMode.Tile), 1, 1, Rotation);
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, nameof(HatchStyle), HatchStyle);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ForeColor), ForeColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(BackColor), BackColor);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Rotation), Rotation);
        }
}
}
