/*
 * Base class for editable copies of 3D point symbols. Create picks the subclass from the runtime
 * type of the symbol. The constructor copies the shared offset, stretch, rotation, scale,
 * visibility distances and shading flags into protected fields. Subclasses read those fields in
 * createPointSymbol to build a new symbol. GetPointSymbol returns a cached symbol: at first the
 * source symbol, and after any setter changes a value, a rebuilt one. propertiesChanged also tells
 * the owning MultiPointSymbol3DSettings. Unlike the 2D settings, no preview bitmap is kept here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public abstract class PointSymbol3DSettings
    {
        /// <summary>
        /// May be null; propertiesChanged uses a null-conditional call for that case.
        /// </summary>
        private readonly MultiPointSymbol3DSettings multiSymbolSettings;

        private PointSymbol3D cachedSymbol;

        /// <summary>
        /// These are protected so subclass createPointSymbol methods can pass them straight to
        /// their factories.
        /// </summary>
        protected Vector3 offset;
        protected Vector3 stretch;
        protected Vector3 rotation;
        protected SizeUnit scaleUnit;
        protected float scaleMeter;
        protected float sizeScene;
        protected float sizePixel;
        protected float minDistanceMeter;
        protected float maxDistanceMeter;
        protected bool shading;
        protected bool castAndReceiveShadows;

        public abstract string SymbolName { get; }

        protected abstract PointSymbol3D createPointSymbol();

        #region Constructor

        public static PointSymbol3DSettings Create(
            MultiPointSymbol3DSettings multiPointSymbolSettings, PointSymbol3D pointSymbol)
        {
            // Simple and model symbols are recognised; any other symbol type yields null.
            if (pointSymbol is SimplePointSymbol3D simpleSymbol)
                return new SimplePointSymbol3DSettings(multiPointSymbolSettings, simpleSymbol);

            if (pointSymbol is ModelPointSymbol3D modelSymbol)
                return new ModelPointSymbol3DSettings(multiPointSymbolSettings, modelSymbol);

            return null;
        }

        protected PointSymbol3DSettings(MultiPointSymbol3DSettings multiSymbolSettings,
            PointSymbol3D pointSymbol)
        {
            this.multiSymbolSettings = multiSymbolSettings;
            offset = pointSymbol.Offset;
            stretch = pointSymbol.Stretch;
            rotation = pointSymbol.Rotation;
            scaleUnit = pointSymbol.ScaleUnit;
            scaleMeter = pointSymbol.ScaleMeter;
            sizeScene = pointSymbol.SizeScene;
            sizePixel = pointSymbol.SizePixel;
            minDistanceMeter = pointSymbol.MinDistanceMeter;
            maxDistanceMeter = pointSymbol.MaxDistanceMeter;
            shading = pointSymbol.Shading;
            castAndReceiveShadows = pointSymbol.CastAndReceiveShadows;
            // Seeding the cache lets GetPointSymbol return the original symbol until the first
            // edit.
            cachedSymbol = pointSymbol;
        }

        #endregion

        protected void propertiesChanged()
        {
            cachedSymbol = null;
            // Passes the change up so the owner drops its own cached composite.
            multiSymbolSettings?.propertiesChanged();
        }

        public PointSymbol3D GetPointSymbol()
        {
            // Built lazily, so several edits in a row cause only one rebuild, on the next read.
            if (cachedSymbol == null)
                cachedSymbol = createPointSymbol();

            return cachedSymbol;
        }

        #region Symbology

        #region Symbology>Position

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-100, 100, 2)]
        public float OffsetX
        {
            get => offset.X;
            set
            {
                // offset is a Vector3 field, so assigning its X component changes the stored value
                // in place. The same applies to stretch and rotation below.
                if (offset.X != value)
                {
                    offset.X = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-100, 100, 2)]
        public float OffsetY
        {
            get => offset.Y;
            set
            {
                if (offset.Y != value)
                {
                    offset.Y = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-100, 100, 2)]
        public float OffsetZ
        {
            get => offset.Z;
            set
            {
                if (offset.Z != value)
                {
                    offset.Z = value;
                    propertiesChanged();
                }
            }
        }

        #endregion

        #region Symbology>Size

        /// <summary>
        /// The setter stores any value, including negative or zero stretch; only the editor
        /// suggests -10 to 10.
        /// </summary>
        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-10, 10, 2)]
        public float StretchX
        {
            get => stretch.X;
            set
            {
                if (stretch.X != value)
                {
                    stretch.X = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-10, 10, 2)]
        public float StretchY
        {
            get => stretch.Y;
            set
            {
                if (stretch.Y != value)
                {
                    stretch.Y = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-10, 10, 2)]
        public float StretchZ
        {
            get => stretch.Z;
            set
            {
                if (stretch.Z != value)
                {
                    stretch.Z = value;
                    propertiesChanged();
                }
            }
        }

        #endregion

        #region Symbology>Rotation

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(0, 360, 0)]
        public float Heading
        {
            // Heading is stored in rotation.Z, Tilt in rotation.X and Roll in rotation.Y.
            get => rotation.Z;
            set
            {
                // The angle is not wrapped. For example, 370 is stored as 370.
                if (rotation.Z != value)
                {
                    rotation.Z = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-180, 180, 2)]
        public float Tilt
        {
            get => rotation.X;
            set
            {
                if (rotation.X != value)
                {
                    rotation.X = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [Category("Symbology")]
        [NumberEditorInfo(-180, 180, 0)]
        public float Roll
        {
            get => rotation.Y;
            set
            {
                if (rotation.Y != value)
                {
                    rotation.Y = value;
                    propertiesChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Unlike the members above, this property and the ones after it have no Category
        /// attribute.
        /// </summary>
        [PropGrid]
        public SizeUnit ScaleUnit
        {
            get => scaleUnit;
            set
            {
                if (scaleUnit != value)
                {
                    scaleUnit = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0.01, 100f, 2)]
        public float ScaleMeter
        {
            get => scaleMeter;
            set
            {
                // ignore zero or negative values
                if (value <= 0)
                    return;

                if (scaleMeter != value)
                {
                    scaleMeter = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0.01, 100f, 2)]
        public float SizeScene
        {
            get => sizeScene;
            set
            {
                // ignore zero or negative values
                if (value <= 0)
                    return;

                if (sizeScene != value)
                {
                    sizeScene = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0.01, 100f, 2)]
        public float SizePixel
        {
            get => sizePixel;
            set
            {
                // ignore zero or negative values
                if (value <= 0)
                    return;

                if (sizePixel != value)
                {
                    sizePixel = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0, 1000f, 2)]
        public float MinDistanceMeter
        {
            get => minDistanceMeter;
            set
            {
                // Negative distances are clamped rather than ignored. For example, -5 becomes 0,
                // which still counts as a change if the current value is not 0.
                if (value < 0) // negative values not allowed
                    value = 0;

                if (minDistanceMeter != value)
                {
                    minDistanceMeter = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
        [NumberEditorInfo(0, 1000f, 2)]
        public float MaxDistanceMeter
        {
            get => maxDistanceMeter;
            set
            {
                if (value < 0) // negative values not allowed
                    value = 0;

                // No ordering between the minimum and maximum distance is enforced here; each one
                // is checked only against zero.
                if (maxDistanceMeter != value)
                {
                    maxDistanceMeter = value;
                    propertiesChanged();
                }
            }
        }

        [PropGrid]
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
        /// Browsable(false) hides the property from the property grid; code can still set it.
        /// </summary>
        [PropGrid]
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
    }
}
