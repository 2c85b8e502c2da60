/*
 * Holds an immutable set of 3D label settings, identified by name and category, and offers three
 * ready-made sets plus a copy with a new border colour. DrawPreview sketches a label built from
 * these settings, with a given point symbol as icon and a labeling for the text. Every setting
 * except name and category lives in one array built by getValues and paired by index with
 * valueNames: export writes that array, Equals compares it, and ImportFromXml reads the same names
 * back into a new instance that starts from Default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// How the 3D viewer places labels: what is shown (icon, text or both), how far above the point
    /// (in meters, pixels or scene units) and to which side, how large (with limits of the drawn
    /// size in pixels), in which distance range (0 for no limit), and the board, border and handle
    /// drawn behind and under the text.
    /// </summary>
    public sealed class LabelPlacement3D : BaseSymbolWithNameAndCategory, IXmlExportableResource, IEquatable<LabelPlacement3D>
    {
        /// <summary>
        /// Static fields start in textual order, so these three are built before valueNames is
        /// assigned; Create and the constructor must not read valueNames.
        /// </summary>
        public static readonly LabelPlacement3D Default = Create("Default", CategoryGeneral, LabelType.IconAndText);

        /// <summary>
        /// Same settings as Default, showing only the text.
        /// </summary>
        public static readonly LabelPlacement3D DefaultTextOnly = Create("Text Only", CategoryGeneral, LabelType.Text);

        /// <summary>
        /// Shows no label.
        /// </summary>
        public static readonly LabelPlacement3D Empty = Create("No Label", CategoryGeneral, LabelType.None);

        /// <summary>
        /// GetOffsetSign reads only the offset that OffsetUnit selects, while DrawPreview always
        /// uses OffsetPixel.
        /// </summary>
        public readonly LabelType Type;
        public readonly SizeUnit OffsetUnit;
        public readonly float OffsetMeter;
        public readonly float OffsetPixel;
        public readonly float OffsetScene;
        public readonly HorizontalAlignment Alignment;
        public readonly LabelMonitorAlignment MonitorAligned;
        /// <summary>
        /// SizePixelFactor scales the dpi handed to the labeling in DrawPreview; the other size
        /// fields and the distance limits are only stored, exported and compared here.
        /// </summary>
        public readonly SizeUnit SizeUnit;
        public readonly float SizeMeterFactor;
        public readonly float SizePixelFactor;
        public readonly float SizeSceneFactor;
        public readonly RestrictLabelSizeFlags RestrictSize;
        public readonly float MinPixelFactor;
        public readonly float MaxPixelFactor;
        public readonly float MinDistanceMeter;
        public readonly float MaxDistanceMeter;
        public readonly bool ShowBoard;
        public readonly Color BorderColor;
        public readonly Color BgColor;
        public readonly bool ShowHandle;
        public readonly bool DepthTest;

        /// <summary>
        /// Private so every instance comes from a Create overload; every field is set once here and
        /// never changes.
        /// </summary>
        private LabelPlacement3D(string name, string category, LabelType type, SizeUnit offsetUnit, float offsetMeter,
            float offsetPixel, float offsetScene, HorizontalAlignment alignment, LabelMonitorAlignment monitorAligned,
            SizeUnit sizeUnit, float sizeMeterFactor, float sizePixelFactor, float sizeSceneFactor,
            RestrictLabelSizeFlags restrictSize, float minPixelFactor, float maxPixelFactor, float minDistanceMeter,
            float maxDistanceMeter, bool showBoard, Color borderColor, Color bgColor, bool showHandle, bool depthTest)
            : base(name, category)
        {
            Type = type;
            OffsetUnit = offsetUnit;
            OffsetMeter = offsetMeter;
            OffsetPixel = offsetPixel;
            OffsetScene = offsetScene;
            Alignment = alignment;
            MonitorAligned = monitorAligned;
            SizeUnit = sizeUnit;
            SizeMeterFactor = sizeMeterFactor;
            SizePixelFactor = sizePixelFactor;
            SizeSceneFactor = sizeSceneFactor;
            RestrictSize = restrictSize;
            MinPixelFactor = minPixelFactor;
            MaxPixelFactor = maxPixelFactor;
            MinDistanceMeter = minDistanceMeter;
            MaxDistanceMeter = maxDistanceMeter;
            ShowBoard = showBoard;
            BorderColor = borderColor;
            BgColor = bgColor;
            ShowHandle = showHandle;
            DepthTest = depthTest;
        }

        /// <summary>
        /// Takes every setting explicitly; the short overload, GetWithAdjustedColor and
        /// ImportFromXml all end here.
        /// </summary>
        public static LabelPlacement3D Create(string name, string category, LabelType type, SizeUnit offsetUnit, float offsetMeter,
            float offsetPixel, float offsetScene, HorizontalAlignment alignment, LabelMonitorAlignment monitorAligned,
            SizeUnit sizeUnit, float sizeMeterFactor, float sizePixelFactor, float sizeSceneFactor,
            RestrictLabelSizeFlags restrictSize, float minPixelFactor, float maxPixelFactor, float minDistanceMeter,
            float maxDistanceMeter, bool showBoard, Color borderColor, Color bgColor, bool showHandle, bool depthTest)
        {
            return new LabelPlacement3D(name, category, type, offsetUnit, offsetMeter, offsetPixel, offsetScene, alignment,
                monitorAligned, sizeUnit, sizeMeterFactor, sizePixelFactor, sizeSceneFactor, restrictSize, minPixelFactor,
                maxPixelFactor, minDistanceMeter, maxDistanceMeter, showBoard, borderColor, bgColor, showHandle, depthTest);
        }

        /// <summary>
        /// The defaults of the settings editor: 15 pixels above and to the right of the point, at
        /// the label's own size, on a white board with a black border and handle.
        /// </summary>
        private static LabelPlacement3D Create(string name, string category, LabelType type)
        {
            // Only name, category and type vary among the sets built here. The meter and scene
            // offsets (40 and 10) and size factors (2 and 0.5) are stored too, though both units
            // are Pixel.
            return Create(name, category, type, SizeUnit.Pixel, 40f, 15f, 10f, HorizontalAlignment.Right,
                LabelMonitorAlignment.Automatic, SizeUnit.Pixel, 2f, 1f, 0.5f, RestrictLabelSizeFlags.None, 0.1f, 2f, 0, 0,
                true, Color.Black, Color.White, true, true);
        }

        /// <summary>
        /// A copy of <paramref name="placement"/> (or of the default) named <paramref name="name"/>
        /// whose border and handle are drawn in <paramref name="color"/>.
        /// </summary>
        public static LabelPlacement3D GetWithAdjustedColor(LabelPlacement3D placement, string name, Color color)
        {
            // A null placement falls back to Default; everything but the name and BorderColor is
            // copied, the category included.
            placement ??= Default;
            return Create(name, placement.Category, placement.Type, placement.OffsetUnit, placement.OffsetMeter,
                placement.OffsetPixel, placement.OffsetScene, placement.Alignment, placement.MonitorAligned, placement.SizeUnit,
                placement.SizeMeterFactor, placement.SizePixelFactor, placement.SizeSceneFactor, placement.RestrictSize,
                placement.MinPixelFactor, placement.MaxPixelFactor, placement.MinDistanceMeter, placement.MaxDistanceMeter,
                placement.ShowBoard, color, placement.BgColor, placement.ShowHandle, placement.DepthTest);
        }

        /// <summary>
        /// Previews with the icon centred and scaled and with the default point symbol and
        /// labeling.
        /// </summary>
        public override void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency)
        {
            DrawPreview(cacheInstance, graphics, rectangle, dpi, transparency, true, MultiPointSymbol.Default, Labeling.Default);
        }

        /// <summary>
        /// Sketches the label as the 3D viewer shows it: the icon (<paramref name="pointSymbol"/>) at
        /// the point and the text (<paramref name="labeling"/>) on its board, raised by the pixel
        /// offset to the aligned side, with the handle down to the point.
        /// </summary>
        public void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle rectangle, float dpi, float transparency,
            bool centerAndScale, MultiPointSymbol pointSymbol, Labeling labeling)
        {
            // A placement that shows nothing draws nothing, not even the preview mode setup.
            if (Type == LabelType.None)
                return;
            Symbology.SetPreviewMode(graphics);
            // Pixel values are meant for 96 DPI: at 144 DPI factor is 1.5.
            float factor = dpi / 96f;
            // The point sits at the horizontal centre, three quarters of the way down, leaving
            // room above for the raised label.
            var point = new PointF(rectangle.X + rectangle.Width / 2f, rectangle.Y + rectangle.Height * 0.75f);
            // The type pattern binds before &&, so the icon needs both a matching type and a point
            // symbol; the text likewise needs a non-null, non-empty labeling.
            bool showIcon = Type is LabelType.Icon or LabelType.IconAndText && pointSymbol != null;
            bool showText = Type is LabelType.Text or LabelType.IconAndText or LabelType.VariableText or LabelType.Shaded or LabelType.AtLine or LabelType.AtPolygon or LabelType.Above or LabelType.Center && labeling != null && !labeling.IsEmpty;

            // Example: OffsetPixel 15 at 144 DPI gives 22.5, but in a 40 pixel high rectangle it
            // is capped at 20. A negative OffsetPixel moves the label below the point.
            float offset = Math.Min(OffsetPixel * factor, rectangle.Height / 2f);
            // Left and Right move the label sideways by the same amount as it rises; Center and
            // any other alignment keep it straight above.
            float side = Alignment switch { HorizontalAlignment.Left => -1, HorizontalAlignment.Right => 1, _ => 0 };
            var labelPoint = new PointF(point.X + side * offset, point.Y - offset);

            if (showText)
            {
                // Passing dpi times SizePixelFactor scales the text: a factor of 2 measures and
                // draws it at double size.
                GdiLabeling gdiLabeling = labeling.GetGdiLabeling(new SymbolSettings(cacheInstance, dpi * SizePixelFactor), transparency);
                SizeF size = gdiLabeling.MeasureString(labeling.Name, false);
                // The board ends at labelPoint for Left, starts there for Right and is centred on
                // it otherwise; its bottom edge is always at labelPoint.Y.
                float x = side < 0 ? labelPoint.X - size.Width : side > 0 ? labelPoint.X : labelPoint.X - size.Width / 2f;
                var board = new RectangleF(x, labelPoint.Y - size.Height, size.Width, size.Height);
                // One pen of width factor draws both the handle and the board border, so both take
                // BorderColor.
                using var borderPen = new Pen(SinglePen.ApplyTransparency(BorderColor, transparency), factor);
                // The handle is drawn first so the board and text cover its upper end.
                if (ShowHandle)
                    graphics.DrawLine(borderPen, point, labelPoint);
                if (ShowBoard)
                {
                    using var bgBrush = new SolidBrush(SinglePen.ApplyTransparency(BgColor, transparency));
                    graphics.FillRectangle(bgBrush, board);
                    graphics.DrawRectangle(borderPen, board.X, board.Y, board.Width, board.Height);
                }
                // The text is centred on the board and drawn after its fill.
                gdiLabeling.DrawLabel(graphics, board.X + board.Width / 2f, board.Y + board.Height / 2f, labeling.Name,
                    ContentAlignment.MiddleCenter, 0, true);
            }
            // The icon goes last, over any handle or board, centred on the point and no larger
            // than 24 pixels at 96 DPI or half the rectangle's height.
            if (showIcon)
            {
                int iconSize = (int)(Math.Min(rectangle.Height / 2f, 24 * factor));
                var iconRect = new Rectangle((int)(point.X - iconSize / 2f), (int)(point.Y - iconSize / 2f), iconSize, iconSize);
                pointSymbol.DrawPreview(cacheInstance, graphics, iconRect, dpi, transparency, centerAndScale);
            }
        }

        /// <summary>
        /// The sign of the offset in its unit: 1 above, -1 below, 0 without offset.
        /// </summary>
        public int GetOffsetSign()
        {
            // Meter and Scene pick their own offset, every other unit the pixel offset: OffsetUnit
            // Meter with OffsetMeter -5 gives -1 whatever OffsetPixel holds.
            return Math.Sign(OffsetUnit switch
            {
                SizeUnit.Meter => OffsetMeter,
                SizeUnit.Scene => OffsetScene,
                _ => OffsetPixel
            });
        }

        public override string ToString()
        {
            // Falls back to the base text when the name is null or empty.
            return string.IsNullOrEmpty(Name) ? base.ToString() : Name;
        }

        #region xml

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            // The name goes under SymbolName rather than Name; ImportFromXml reads the same
            // attribute.
            exportSettings.exportAttribute(doc, xmlNode, "SymbolName", Name);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Category), Category);
            object[] values = getValues();
            // valueNames[i] labels values[i], so both arrays must list the same settings in the
            // same order; a setting added to getValues alone throws IndexOutOfRangeException here,
            // and a shifted order exports values under the wrong names.
            for (int i = 0; i < values.Length; i++)
                exportSettings.exportAttribute(doc, xmlNode, valueNames[i], values[i]);
        }

        public static LabelPlacement3D ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Every local starts at Default's value and changes only through the ref reads below,
            // so whatever a read leaves unchanged keeps the Default setting, the name "Default"
            // included.
            LabelPlacement3D d = Default;
            string name = d.Name, category = d.Category;
            LabelType type = d.Type;
            SizeUnit offsetUnit = d.OffsetUnit, sizeUnit = d.SizeUnit;
            float offsetMeter = d.OffsetMeter, offsetPixel = d.OffsetPixel, offsetScene = d.OffsetScene,
                sizeMeterFactor = d.SizeMeterFactor, sizePixelFactor = d.SizePixelFactor, sizeSceneFactor = d.SizeSceneFactor,
                minPixelFactor = d.MinPixelFactor, maxPixelFactor = d.MaxPixelFactor, minDistanceMeter = d.MinDistanceMeter,
                maxDistanceMeter = d.MaxDistanceMeter;
            HorizontalAlignment alignment = d.Alignment;
            LabelMonitorAlignment monitorAligned = d.MonitorAligned;
            RestrictLabelSizeFlags restrictSize = d.RestrictSize;
            bool showBoard = d.ShowBoard, showHandle = d.ShowHandle, depthTest = d.DepthTest;
            Color borderColor = d.BorderColor, bgColor = d.BgColor;
            // Reads go by attribute name, so their order here need not match valueNames.
            importSettings.importOptionalAttribute(xmlNode, "SymbolName", ref name, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Category), ref category, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Type), ref type, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetUnit), ref offsetUnit, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetMeter), ref offsetMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetPixel), ref offsetPixel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OffsetScene), ref offsetScene, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Alignment), ref alignment, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MonitorAligned), ref monitorAligned, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeUnit), ref sizeUnit, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeMeterFactor), ref sizeMeterFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizePixelFactor), ref sizePixelFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeSceneFactor), ref sizeSceneFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(RestrictSize), ref restrictSize, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MinPixelFactor), ref minPixelFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MaxPixelFactor), ref maxPixelFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MinDistanceMeter), ref minDistanceMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MaxDistanceMeter), ref maxDistanceMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ShowBoard), ref showBoard, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(BorderColor), ref borderColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(BgColor), ref bgColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ShowHandle), ref showHandle, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(DepthTest), ref depthTest, errorLogger);
            return Create(name, category, type, offsetUnit, offsetMeter, offsetPixel, offsetScene, alignment, monitorAligned,
                sizeUnit, sizeMeterFactor, sizePixelFactor, sizeSceneFactor, restrictSize, minPixelFactor, maxPixelFactor,
                minDistanceMeter, maxDistanceMeter, showBoard, borderColor, bgColor, showHandle, depthTest);
        }

        /// <summary>
        /// Must stay in step with getValues, entry for entry.
        /// </summary>
        private static readonly string[] valueNames =
        {
            nameof(Type), nameof(OffsetUnit), nameof(OffsetMeter), nameof(OffsetPixel), nameof(OffsetScene), nameof(Alignment),
            nameof(MonitorAligned), nameof(SizeUnit), nameof(SizeMeterFactor), nameof(SizePixelFactor), nameof(SizeSceneFactor),
            nameof(RestrictSize), nameof(MinPixelFactor), nameof(MaxPixelFactor), nameof(MinDistanceMeter), nameof(MaxDistanceMeter),
            nameof(ShowBoard), nameof(BorderColor), nameof(BgColor), nameof(ShowHandle), nameof(DepthTest),
        };

        /// <summary>
        /// The placement's values in the order of <see cref="valueNames"/>; saved to XML and compared
        /// by <see cref="Equals(LabelPlacement3D)"/>.
        /// </summary>
        private object[] getValues()
        {
            // A new array is built on each call, boxing every value.
            return new object[]
            {
                Type, OffsetUnit, OffsetMeter, OffsetPixel, OffsetScene, Alignment,
                MonitorAligned, SizeUnit, SizeMeterFactor, SizePixelFactor, SizeSceneFactor,
                RestrictSize, MinPixelFactor, MaxPixelFactor, MinDistanceMeter, MaxDistanceMeter,
                ShowBoard, BorderColor, BgColor, ShowHandle, DepthTest,
            };
        }

        #endregion

        #region equality

        public bool Equals(LabelPlacement3D other)
        {
            // The same reference is equal at once; otherwise null, a different name or a different
            // category fails before any values are boxed.
            if (ReferenceEquals(this, other))
                return true;
            if (other is null || Name != other.Name || Category != other.Category)
                return false;
            object[] values = getValues(), otherValues = other.getValues();
            // object.Equals compares the boxed values, so floats compare by value and colours by
            // Color.Equals, which also tells a named colour from an unnamed one of the same ARGB.
            for (int i = 0; i < values.Length; i++)
                if (!Equals(values[i], otherValues[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Any object that is not a LabelPlacement3D, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj) => obj is LabelPlacement3D other && Equals(other);

        /// <summary>
        /// Hashes only some of the compared fields; since Equals checks all of them, equal
        /// placements still get equal hashes.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Name, Category, Type, OffsetUnit, Alignment, SizeUnit, BorderColor);

        #endregion
    }
}
