/*
 * Holds an editable copy of a simple 3D point symbol. It adds point type, color, roughness and
 * metallic to the shared 3D settings in the base class. createPointSymbol passes the base
 * protected fields and these four values to SimplePointSymbol3D.Create. Setters call the base
 * propertiesChanged only on a real change, so the symbol is rebuilt lazily on the next
 * GetPointSymbol.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class SimplePointSymbol3DSettings : PointSymbol3DSettings
    {
        private PointType pointType;
        private Color color;
        private float roughness;
        private float metallic;

        public SimplePointSymbol3DSettings(
            MultiPointSymbol3DSettings multiSymbolSettings, SimplePointSymbol3D pointSymbol) :
            base(multiSymbolSettings, pointSymbol)
        {
            pointType = pointSymbol.PointType;
            color = pointSymbol.Color;
            roughness = pointSymbol.Roughness;
            metallic = pointSymbol.Metallic;
        }

        /// <summary>
        /// The display name is "Simple: " followed by the localized text of the current point type.
        /// </summary>
        public override string SymbolName => "Simple: " + LocalizedEnums.Default.GetText(pointType);

        [PropGrid]
        [Category("Symbology")]
        public PointType PointType
        {
            get => pointType;
            set
            {
                if (pointType != value)
                {
                    pointType = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color Color
        {
            get => color;
            set
            {
                if (color != value)
                {
                    color = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0f, 1f, 2)]
        public float Roughness
        {
            get => roughness;
            set
            {
                // The input goes through ClampZeroOne and is cast to float before the comparison.
                // An input that maps to the stored value therefore causes no rebuild. Metallic
                // works the same way.
                var val = (float) MiscHelpers.ClampZeroOne(value);
                if (roughness != val)
                {
                    roughness = val;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0f, 1f, 2)]
        public float Metallic
        {
            get => metallic;
            set
            {
                var val = (float) MiscHelpers.ClampZeroOne(value);
                if (metallic != val)
                {
                    metallic = val;
                    propertiesChanged();
                }
            }
        }

        #region Implementation

        protected override PointSymbol3D createPointSymbol()
        {
            // Argument order follows the base fields first, then the four values this subclass
            // adds.
            return SimplePointSymbol3D.Create(offset, stretch, rotation,
                scaleUnit, scaleMeter, sizeScene, sizePixel,
                minDistanceMeter, maxDistanceMeter,
                shading, castAndReceiveShadows,
                PointType, color, roughness, metallic);
        }

        #endregion
    }
}
