/*
 * Holds an editable copy of a LineSymbol3D's values and hands back a LineSymbol3D built from them.
 * The constructor copies every field from the source symbol and keeps that symbol as the cache.
 * Each setter ignores an unchanged value; otherwise it stores the new value and calls
 * propertiesChanged, which clears the cache and, on the first change only, updates the name.
 * GetLineSymbol then rebuilds the symbol lazily through LineSymbol3D.Create and reuses it until
 * the next change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using QUARONEX.LibGo;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Editable copy of a LineSymbol3D. Any change drops the cached symbol and marks the name with
    /// a trailing "*" to show it differs from the source.
    /// </summary>
    public sealed class LineSymbol3DSettings
    {
        #region properties

        /// <summary>
        /// True after the first change of any property, not only the name, since propertiesChanged
        /// clears isOrigName.
        /// </summary>
        public bool WasChanged => !isOrigName;

        public string Name
        {
            get => name;
            set
            {
                // Null is normalised to empty so the comparison below treats null and empty as the
                // same.
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                // Strings compare by value here, so assigning the current name again does nothing:
                // the cache stays valid and WasChanged does not flip.
                if (name != value)
                {
                    // Cleared before propertiesChanged so a user-typed name is not suffixed with
                    // "*".
                    isOrigName = false;
                    name = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// Unlike Name, a first change here reaches propertiesChanged while isOrigName is still
        /// true, so the name gains the suffix; e.g. name "Pipe", Category set to "Roads" leaves
        /// Name as "Pipe*".
        /// </summary>
        public string Category
        {
            get => category;
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                if (category != value)
                {
                    category = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// Any int is stored as given; there is no range check on azimuth or elevation.
        /// </summary>
        public int PreviewAzimuth
        {
            get => previewAzimuth;
            set
            {
                if (previewAzimuth != value)
                {
                    previewAzimuth = value;
                    propertiesChanged();
                }
            }
        }

        public int PreviewElevation
        {
            get => previewElevation;
            set
            {
                if (previewElevation != value)
                {
                    previewElevation = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        public LineSymbol3DStyle Line3DStyle
        {
            get => style;
            set
            {
                if (style != value)
                {
                    style = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color Line3DColor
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

        [PropGridAttribute]
        public SizeUnit Line3DSizeUnit
        {
            get => sizeUnit;
            set
            {
                if (sizeUnit != value)
                {
                    sizeUnit = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// Both meter and scene sizes are kept and passed to Create whatever Line3DSizeUnit is, so
        /// switching the unit does not lose the other size. The float comparison is exact, and zero
        /// or negative values are stored unchanged.
        /// </summary>
        [PropGridAttribute]
        public float Line3DSizeMeter
        {
            get => sizeMeter;
            set
            {
                if (sizeMeter != value)
                {
                    sizeMeter = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        public float Line3DSizeScene
        {
            get => sizeScene;
            set
            {
                if (sizeScene != value)
                {
                    sizeScene = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        public bool Shading
        {
            get => shading;
            set
            {
                if (shading != value)
                {
                    shading = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// The 0..1 range is only declared by the attribute; the setter does not clamp, so code
        /// that assigns directly can store values outside it.
        /// </summary>
        [PropGridAttribute]
        [NumberEditorInfo(min: 0, max: 1, decimals: 2)]
        public float Roughness
        {
            get => roughness;
            set
            {
                if (roughness != value)
                {
                    roughness = value;
                    propertiesChanged();
                }
            }
        }

        [PropGridAttribute]
        [NumberEditorInfo(min: 0, max: 1, decimals: 2)]
        public float Metallic
        {
            get => metallic;
            set
            {
                if (metallic != value)
                {
                    metallic = value;
                    propertiesChanged();
                }
            }
        }

        /// <summary>
        /// Hidden from a standard property grid by Browsable(false), but still copied from the
        /// source and passed to Create.
        /// </summary>
        [PropGridAttribute]
        [Browsable(false)]
        public bool CastAndReceiveShadows
        {
            get => castAndReceiveShadows;
            set
            {
                if (castAndReceiveShadows != value)
                {
                    castAndReceiveShadows = value;
                    propertiesChanged();
                }
            }
        }

        #endregion


        #region fields

        /// <summary>
        /// True only from construction until the first change; both the Name setter and
        /// propertiesChanged clear it, and nothing sets it back.
        /// </summary>
        private bool isOrigName;
        private string name;
        private string category;
        private int previewAzimuth;
        private int previewElevation;
        private LineSymbol3DStyle style;
        private Color color;
        private SizeUnit sizeUnit;
        /// <summary>
        /// These initializers, like those for shading and castAndReceiveShadows, are always
        /// overwritten, because the only constructor assigns every field from the source symbol.
        /// </summary>
        private float sizeMeter = 1;
        private float sizeScene = 1;
        private float roughness;
        private float metallic;
        private bool shading = true;
        private bool castAndReceiveShadows = true;

        /// <summary>
        /// Null means the settings changed since the last build and GetLineSymbol must create a new
        /// symbol.
        /// </summary>
        private LineSymbol3D cachedSymbol;

        #endregion

        #region ctor

        /// <summary>
        /// A null symbol falls back to LineSymbol3D.Default. The source symbol is kept as the cache
        /// until the first change.
        /// </summary>
        public LineSymbol3DSettings(LineSymbol3D lineSymbol)
        {
            if (lineSymbol == null)
                lineSymbol = LineSymbol3D.Default;

            name = lineSymbol.Name;
            isOrigName = true;
            this.category = lineSymbol.Category;
            this.previewAzimuth = lineSymbol.PreviewAzimuth;
            this.previewElevation = lineSymbol.PreviewElevation;

            style = lineSymbol.Style;
            color = lineSymbol.Color;
            roughness = lineSymbol.Roughness;
            metallic = lineSymbol.Metallic;
            sizeUnit = lineSymbol.SizeUnit;
            sizeMeter = lineSymbol.SizeMeter;
            sizeScene = lineSymbol.SizeScene;
            shading = lineSymbol.Shading;
            castAndReceiveShadows = lineSymbol.CastAndReceiveShadows;

            // The cache is the source instance itself, so GetLineSymbol returns the very object
            // passed in, or LineSymbol3D.Default, until something changes.
            cachedSymbol = lineSymbol;
        }

        #endregion

        #region methods

        public LineSymbol3D GetLineSymbol()
        {
            // The fifth and sixth arguments are fixed at null and 1f and come from no setting;
            // every other argument comes from the fields.
            if (cachedSymbol == null)
                cachedSymbol = LineSymbol3D.Create(name,
                    category,
                    previewAzimuth,
                    previewElevation,
                    null,
                    1f,
                    style,
                    color,
                    roughness,
                    metallic,
                    sizeUnit,
                    sizeMeter,
                    sizeScene,
                    shading,
                    castAndReceiveShadows);

            // Repeated calls with no change in between return the same instance.
            return cachedSymbol;
        }

        /// <summary>
        /// The "*" suffix is added once, on the first change; it is skipped for an empty name or
        /// one already ending in "*", e.g. "Pipe" becomes "Pipe*", and later edits leave it as is.
        /// </summary>
        public void propertiesChanged()
        {
            // The cache is cleared on every change, not only the first; the name handling below
            // runs just once.
            cachedSymbol = null;
            if (isOrigName)
            {
                // An empty name gets no suffix, yet isOrigName is still cleared, so WasChanged
                // becomes true for it as well.
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*'))
                    name += "*";
                isOrigName = false;
            }
        }

        #endregion
    }
}
