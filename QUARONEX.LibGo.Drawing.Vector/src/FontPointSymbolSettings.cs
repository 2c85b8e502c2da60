/*
 * Holds an editable copy of a font point symbol, such as one a property grid edits. The
 * constructor copies the character, font family, size, color and style out of a FontPointSymbol
 * into fields. Each setter stores a value and calls the base propertiesChanged only when the value
 * actually differs. That call clears the cached symbol and preview and tells the owning
 * MultiPointSymbolSettings. The next GetPointSymbol then calls createPointSymbol, which builds a
 * fresh FontPointSymbol from these fields plus the base hot spot and rotation.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class FontPointSymbolSettings : PointSymbolSettings
    {
        private FontSymbol fontSymbol;
        private float fontSize;
        private Color fontColor;
        private FontStyle fontStyle;

        public FontPointSymbolSettings(MultiPointSymbolSettings multiSettings, FontPointSymbol pointSymbol) :
            base(multiSettings, pointSymbol)
        {
            // Character and family are bundled into one FontSymbol so a single editor can change
            // both; createPointSymbol splits them apart again.
            fontSymbol = new FontSymbol(pointSymbol.Character, pointSymbol.FontFamily);
            fontSize = pointSymbol.FontSize;
            fontColor = pointSymbol.FontColor;
            fontStyle = pointSymbol.FontStyle;
        }

        protected override PointSymbol createPointSymbol()
        {
            return FontPointSymbol.Create(fontSymbol.Character, FontSize,
                FontColor, fontSymbol.FontFamily, FontStyle, HotSpotX, HotSpotY,
                Rotation);
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(FontSymbolEditor), typeof(UITypeEditor))]
        public FontSymbol FontSymbol
        {
            get => fontSymbol;
            set
            {
                // do sample check for null ref, because we use show dialog form
                if (value == null) return;
                // FontSymbol defines no equality of its own, so this is a reference comparison.
                // Assigning a new instance with the same character and family still counts as a
                // change.
                if (fontSymbol != value)
                {
                    fontSymbol = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(1, 101, 0)]
        public float FontSize
        {
            get => fontSize;
            set
            {
                // Sizes below 1 are ignored without notice. For example, 0.5 leaves the size as it
                // was and does not rebuild the symbol.
                if (fontSize != value && value >= 1f)
                {
                    fontSize = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color FontColor
        {
            get => fontColor;
            set
            {
                if (fontColor != value)
                {
                    fontColor = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        public FontStyle FontStyle
        {
            get => fontStyle;
            set
            {
                if (fontStyle != value)
                {
                    fontStyle = value;
                    propertiesChanged();
                }
            }
        }
    }
}
