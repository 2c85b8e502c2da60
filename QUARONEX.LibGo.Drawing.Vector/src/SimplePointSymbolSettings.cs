/*
 * Holds an editable copy of a simple point symbol: shape type, width, height, vertex count, fill
 * brush and outline pen. Setters reject or replace invalid input instead of throwing. Positive
 * sizes and at least 3 vertices are required. Null brush or pen are mapped to "no fill" and "no
 * line" values. Each real change calls the base propertiesChanged. createPointSymbol then passes
 * these values, together with the base hot spot and rotation, to SimplePointSymbol.Create.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class SimplePointSymbolSettings : PointSymbolSettings
    {
        private SimplePointSymbolType symbolType;
        private float symbolWidth;
        private float symbolHeight;
        private int vertexCount;

        /// <summary>
        /// These defaults are replaced in the constructor by the source symbol's brush and pen.
        /// </summary>
        private FillBrush fillBrush = Vector.FillBrush.Default;
        private MultiPen linePen = MultiPen.Default;

        public SimplePointSymbolSettings(MultiPointSymbolSettings multiSettings, SimplePointSymbol pointSymbol) :
            base(multiSettings, pointSymbol)
        {
            symbolType = pointSymbol.SymbolType;
            symbolWidth = pointSymbol.SymbolWidth;
            symbolHeight = pointSymbol.SymbolHeight;
            fillBrush = pointSymbol.FillBrush;
            linePen = pointSymbol.LinePen;
            vertexCount = pointSymbol.VertexCount;
        }

        protected override PointSymbol createPointSymbol()
        {
            return SimplePointSymbol.Create(SymbolType, SymbolWidth, SymbolHeight,
                VertexCount, FillBrush, LinePen, HotSpotX, HotSpotY, Rotation);
        }

        [PropGrid]
        [Category("Symbology")]
        public SimplePointSymbolType SymbolType
        {
            get => symbolType;
            set
            {
                if (symbolType != value)
                {
                    symbolType = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(1, 100, 0)]
        public float SymbolWidth
        {
            get => symbolWidth;
            set
            {
                // Zero or negative widths are ignored; the height setter below follows the same
                // rule.
                if (symbolWidth != value && value > 0)
                {
                    symbolWidth = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(1, 100, 0)]
        public float SymbolHeight
        {
            get => symbolHeight;
            set
            {
                if (symbolHeight != value && value > 0)
                {
                    symbolHeight = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(3, 12, 0)]
        public int VertexCount
        {
            get => vertexCount;
            set
            {
                // Fewer than 3 vertices is ignored. For example, 2 leaves the count unchanged.
                // Values above the editor's 12 are still accepted.
                if (vertexCount != value && value > 2)
                {
                    vertexCount = value;
                    propertiesChanged();
                }
            }
        }

        #region Fill and Line

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(FillBrushEditor), typeof(UITypeEditor))]
        public FillBrush FillBrush
        {
            get => fillBrush;
            set
            {
                // Null is turned into the Hollow brush rather than ignored, so clearing the brush
                // in the editor removes the fill.
                if (value == null)
                    value = Vector.FillBrush.Hollow;
                if (fillBrush != value)
                {
                    fillBrush = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(MultiPenEditor), typeof(UITypeEditor))]
        public MultiPen LinePen
        {
            get => linePen;
            set
            {
                // Null is turned into MultiPen.NoLine, so clearing the pen removes the outline.
                if (value == null)
                    value = MultiPen.NoLine;
                if (linePen != value)
                {
                    linePen = value;
                    propertiesChanged();
                }
            }
        }

        #endregion
    }
}
