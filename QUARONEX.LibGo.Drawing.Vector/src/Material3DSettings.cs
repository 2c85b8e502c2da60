/*
 * Holds an editable copy of a Material3D's values for a property grid and turns them back into a
 * Material3D when asked. The constructor copies every value from the given material, or from
 * Material3D.Default when it is null. It then stops the two scale units from both being
 * KeepAspectRatio, picks a Material3DStyle from which texture paths are filled, and lets
 * setMaterialStyle reset the fields that style does not use. Each setter stores a new value only
 * when it differs from the old one, then calls propertiesChanged. That call drops the cached
 * material and, on the first change, marks the name with a trailing '*'. GetMaterial returns the
 * cached material, rebuilding it through Material3D.Create after any change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Callers edit this object and read the result through GetMaterial; the object is not a
    /// Material3D itself.
    /// </summary>
    public sealed class Material3DSettings
    {
        /// <summary>
        /// True from construction until the first change. A direct Name assignment clears it
        /// without appending '*', while any other change goes through propertiesChanged, which
        /// appends the '*'.
        /// </summary>
        private bool isOrigName;
        /// <summary>
        /// A Name assignment turns null into an empty string, but the constructor copies the
        /// material's name as is, so this can still be null before the first assignment.
        /// </summary>
        private string name;
        private string category;
        /// <summary>
        /// The preview angles are copied from and passed back to the material unchanged, and their
        /// setters do no range check.
        /// </summary>
        private int previewAzimuth;
        private int previewElevation;

        /// <summary>
        /// Kept consistent with the other fields only through setMaterialStyle, which clears the
        /// fields the chosen style does not use.
        /// </summary>
        private Material3DStyle materialStyle;

        private string albedoTexture;
        private Color albedoFactor;

        /// <summary>
        /// Unlike albedoFactor, setMaterialStyle never resets this value, so it survives a switch
        /// to the Color style.
        /// </summary>
        private Color albedoColor;

        private string opacityTexture;
        private TextureChannel opacityChannel;
        private float opacityFactor;

        /// <summary>
        /// This plain opacity value is kept by setMaterialStyle, while the opacity texture, channel
        /// and factor are cleared for every style except ComplexMaterial.
        /// </summary>
        private float opacity;
        private TextureAlphaMode alphaMode;
        private float alphaClipOff;

        private string emissiveTexture;
        private Color emissiveFactor;

        private Color emissiveColor;

        private bool shading;

        /// <summary>
        /// Becomes true once any setter changes a value or Name gets a different name. Nothing sets
        /// it back to false.
        /// </summary>
        public bool WasChanged => !isOrigName;

        public string Name
        {
            set
            {
                // Null and empty both become string.Empty, so clearing an already empty name is
                // not counted as a change.
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;

                if (name != value)
                {
                    // Clearing isOrigName before propertiesChanged makes it skip the '*' suffix,
                    // so a name the user typed is kept exactly as entered.
                    isOrigName = false;
                    this.name = value;
                    propertiesChanged();
                }
            }
            get => this.name;
        }

        public string Category
        {
            set
            {
                // Category uses the same null-to-empty rule. A change here still stars the name on
                // the first edit, e.g. "Brick" becomes "Brick*".
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;

                if (category != value)
                {
                    this.category = value;
                    propertiesChanged();
                }
            }
            get => this.category;
        }

        public int PreviewAzimuth
        {
            set
            {
                if (previewAzimuth != value)
                {
                    previewAzimuth = value;
                    propertiesChanged();
                }
            }
            get => this.previewAzimuth;
        }

        public int PreviewElevation
        {
            set
            {
                if (previewElevation != value)
                {
                    previewElevation = value;
                    propertiesChanged();
                }
            }
            get => this.previewElevation;
        }

        /// <summary>
        /// Stores the style and resets the fields it does not use, without calling
        /// propertiesChanged, so the constructor can use it without marking the settings as
        /// changed. Color clears the albedo texture, albedo factor and texture placement. Color and
        /// BaseTexture both clear the opacity, emissive, occlusion, roughness, metallic and
        /// normal-map texture settings. ComplexMaterial resets nothing, so switching back to it
        /// does not restore values that were cleared.
        /// </summary>
        private void setMaterialStyle(Material3DStyle style)
        {
            materialStyle = style;
            if (materialStyle != Material3DStyle.ComplexMaterial)
            {
                if (materialStyle == Material3DStyle.Color)
                {
                    albedoTexture = null;
                    albedoFactor = Material3D.DefaultAlbedoFactor;
                    // These placement defaults put only X on KeepAspectRatio and Y on Meter, which
                    // keeps the rule that both axes never use KeepAspectRatio.
                    scaleUnitX = TextureScaleUnit.KeepAspectRatio;
                    scaleMeterX = 10f;
                    scaleObjectX = 1f;
                    scaleUnitY = TextureScaleUnit.Meter;
                    scaleMeterY = 10f;
                    scaleObjectY = 1f;
                    rotation = 0f;
                }

                // Only texture-driven values plus alpha mode and clip value are reset here. Scalar
                // values such as opacity, emissiveColor, roughness and metallic keep what they
                // had.
                opacityTexture = null;
                opacityChannel = TextureChannel.Red;
                opacityFactor = 1f;
                alphaMode = TextureAlphaMode.Blend;
                alphaClipOff = 0.5f;
                emissiveTexture = null;
                emissiveFactor = Material3D.DefaultEmissiveFactor;
                occlusionTexture = null;
                occlusionChannel = TextureChannel.Red;
                occlusionFactor = 1f;
                roughnessTexture = null;
                roughnessChannel = TextureChannel.Red;
                roughnessFactor = 1f;
                metallicTexture = null;
                metallicChannel = TextureChannel.Red;
                metallicFactor = 1f;
                normalMapTexture = null;
                normalMapConvention = NormalMapConvention.DirectX;
                normalMapScale = 1f;
            }
        }

        [PropGrid]
        public Material3DStyle Material3DStyle
        {
            set
            {
                // Selecting the current style again does nothing. Selecting Color or BaseTexture
                // discards the related texture settings at once, before propertiesChanged clears
                // the cache.
                if (materialStyle != value)
                {
                    setMaterialStyle(value);
                    propertiesChanged();
                }
            }
            get => materialStyle;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string AlbedoTexture
        {
            set
            {
                // String inequality here is ordinal and case-sensitive, so "a.png" replaced by
                // "A.PNG" counts as a change.
                if (albedoTexture != value)
                {
                    albedoTexture = value;
                    propertiesChanged();
                }
            }
            get => albedoTexture;
        }

        [PropGrid]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [ColorPickerMode(false)]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color AlbedoFactor
        {
            set
            {
                // Color equality also compares the named-color state, so a named color and an
                // unnamed color with the same ARGB value count as different and trigger
                // propertiesChanged.
                if (albedoFactor != value)
                {
                    albedoFactor = value;
                    propertiesChanged();
                }
            }
            get => albedoFactor;
        }

        [PropGrid]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [ColorPickerMode(false)]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color AlbedoColor
        {
            set
            {
                if (albedoColor != value)
                {
                    albedoColor = value;
                    propertiesChanged();
                }
            }
            get => albedoColor;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string OpacityTexture
        {
            set
            {
                if (opacityTexture != value)
                {
                    opacityTexture = value;
                    propertiesChanged();
                }
            }
            get => opacityTexture;
        }

        [PropGrid]
        public TextureChannel OpacityChannel
        {
            set
            {
                if (opacityChannel != value)
                {
                    opacityChannel = value;
                    propertiesChanged();
                }
            }
            get => opacityChannel;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float OpacityFactor
        {
            set
            {
                // The value is stored as given, without clamping; only a different value triggers
                // propertiesChanged.
                if (opacityFactor != value)
                {
                    opacityFactor = value;
                    propertiesChanged();
                }
            }
            get => opacityFactor;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float Opacity
        {
            set
            {
                if (opacity != value)
                {
                    opacity = value;
                    propertiesChanged();
                }
            }
            get => opacity;
        }

        [PropGrid]
        public TextureAlphaMode AlphaMode
        {
            set
            {
                if (alphaMode != value)
                {
                    alphaMode = value;
                    propertiesChanged();
                }
            }
            get => alphaMode;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float AlphaClipOff
        {
            set
            {
                if (alphaClipOff != value)
                {
                    alphaClipOff = value;
                    propertiesChanged();
                }
            }
            get => alphaClipOff;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string EmissiveTexture
        {
            set
            {
                if (emissiveTexture != value)
                {
                    emissiveTexture = value;
                    propertiesChanged();
                }
            }
            get => emissiveTexture;
        }

        [PropGrid]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [ColorPickerMode(false)]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color EmissiveFactor
        {
            set
            {
                if (emissiveFactor != value)
                {
                    emissiveFactor = value;
                    propertiesChanged();
                }
            }
            get => emissiveFactor;
        }

        [PropGrid]
        [Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
        [ColorPickerMode(false)]
        [TypeConverter(typeof(ColorPickerConverter))]
        public Color EmissiveColor
        {
            set
            {
                if (emissiveColor != value)
                {
                    emissiveColor = value;
                    propertiesChanged();
                }
            }
            get => emissiveColor;
        }

        [PropGrid]
        public bool Shading
        {
            set
            {
                if (shading != value)
                {
                    shading = value;
                    propertiesChanged();
                }
            }
            get => shading;
        }

        private bool castAndReceiveShadows;

        /// <summary>
        /// Browsable(false) hides this from the property grid, yet the value is still copied in by
        /// the constructor and passed to Material3D.Create.
        /// </summary>
        [PropGrid, Browsable(false)]
        public bool CastAndReceiveShadows
        {
            set
            {
                if (castAndReceiveShadows != value)
                {
                    castAndReceiveShadows = value;
                    propertiesChanged();
                }
            }
            get => castAndReceiveShadows;
        }

        private string occlusionTexture;
        private TextureChannel occlusionChannel;
        private float occlusionFactor;
        private string roughnessTexture;
        private TextureChannel roughnessChannel;
        private float roughnessFactor;

        private float roughness;
        private string metallicTexture;
        private TextureChannel metallicChannel;
        private float metallicFactor;

        private float metallic;
        private string normalMapTexture;
        private NormalMapConvention normalMapConvention;
        private float normalMapScale;
        /// <summary>
        /// scaleUnitX and scaleUnitY are never both KeepAspectRatio: the constructor and both unit
        /// setters move the other axis to Object when that would happen.
        /// </summary>
        private TextureScaleUnit scaleUnitX;
        private float scaleMeterX;
        private float scaleObjectX;
        private TextureScaleUnit scaleUnitY;
        private float scaleMeterY;
        private float scaleObjectY;
        private float rotation;

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string OcclusionTexture
        {
            set
            {
                if (occlusionTexture != value)
                {
                    occlusionTexture = value;
                    propertiesChanged();
                }
            }
            get => occlusionTexture;
        }

        [PropGrid]
        public TextureChannel OcclusionChannel
        {
            set
            {
                if (occlusionChannel != value)
                {
                    occlusionChannel = value;
                    propertiesChanged();
                }
            }
            get => occlusionChannel;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float OcclusionFactor
        {
            set
            {
                if (occlusionFactor != value)
                {
                    occlusionFactor = value;
                    propertiesChanged();
                }
            }
            get => occlusionFactor;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string RoughnessTexture
        {
            set
            {
                if (roughnessTexture != value)
                {
                    roughnessTexture = value;
                    propertiesChanged();
                }
            }
            get => roughnessTexture;
        }

        [PropGrid]
        public TextureChannel RoughnessChannel
        {
            set
            {
                if (roughnessChannel != value)
                {
                    roughnessChannel = value;
                    propertiesChanged();
                }
            }
            get => roughnessChannel;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float RoughnessFactor
        {
            set
            {
                if (roughnessFactor != value)
                {
                    roughnessFactor = value;
                    propertiesChanged();
                }
            }
            get => roughnessFactor;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float Roughness
        {
            set
            {
                if (roughness != value)
                {
                    roughness = value;
                    propertiesChanged();
                }
            }
            get => roughness;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string MetallicTexture
        {
            set
            {
                if (metallicTexture != value)
                {
                    metallicTexture = value;
                    propertiesChanged();
                }
            }
            get => metallicTexture;
        }

        [PropGrid]
        public TextureChannel MetallicChannel
        {
            set
            {
                if (metallicChannel != value)
                {
                    metallicChannel = value;
                    propertiesChanged();
                }
            }
            get => metallicChannel;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float MetallicFactor
        {
            set
            {
                if (metallicFactor != value)
                {
                    metallicFactor = value;
                    propertiesChanged();
                }
            }
            get => metallicFactor;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float Metallic
        {
            set
            {
                if (metallic != value)
                {
                    metallic = value;
                    propertiesChanged();
                }
            }
            get => metallic;
        }

        [PropGrid]
        [Editor(typeof(TextureFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        public string NormalMapTexture
        {
            set
            {
                if (normalMapTexture != value)
                {
                    normalMapTexture = value;
                    propertiesChanged();
                }
            }
            get => normalMapTexture;
        }

        [PropGrid]
        public NormalMapConvention NormalMapConvention
        {
            set
            {
                if (normalMapConvention != value)
                {
                    normalMapConvention = value;
                    propertiesChanged();
                }
            }
            get => normalMapConvention;
        }

        [PropGrid]
        [NumberEditorInfo(0, 1, 2)]
        public float NormalMapScale
        {
            set
            {
                if (normalMapScale != value)
                {
                    normalMapScale = value;
                    propertiesChanged();
                }
            }
            get => normalMapScale;
        }

        [PropGrid]
        public TextureScaleUnit ScaleUnitX
        {
            set
            {
                if (scaleUnitX != value)
                {
                    // If Y already uses KeepAspectRatio, Y is moved to Object first. For example,
                    // with X on Meter and Y on KeepAspectRatio, setting X to KeepAspectRatio
                    // leaves X on KeepAspectRatio and Y on Object.
                    if (value == TextureScaleUnit.KeepAspectRatio && scaleUnitY == TextureScaleUnit.KeepAspectRatio)
                        scaleUnitY = TextureScaleUnit.Object;
                    scaleUnitX = value;
                    propertiesChanged();
                }
            }
            get => scaleUnitX;
        }

        [PropGrid]
        public float ScaleMeterX
        {
            set
            {
                if (scaleMeterX != value)
                {
                    scaleMeterX = value;
                    propertiesChanged();
                }
            }
            get => scaleMeterX;
        }

        [PropGrid]
        public float ScaleObjectX
        {
            set
            {
                if (scaleObjectX != value)
                {
                    scaleObjectX = value;
                    propertiesChanged();
                }
            }
            get => scaleObjectX;
        }

        [PropGrid]
        public TextureScaleUnit ScaleUnitY
        {
            set
            {
                if (scaleUnitY != value)
                {
                    // Mirror of the ScaleUnitX rule: here the X axis is the one moved to Object.
                    if (value == TextureScaleUnit.KeepAspectRatio && scaleUnitX == TextureScaleUnit.KeepAspectRatio)
                        scaleUnitX = TextureScaleUnit.Object;
                    scaleUnitY = value;
                    propertiesChanged();
                }
            }
            get => scaleUnitY;
        }

        [PropGrid]
        public float ScaleMeterY
        {
            set
            {
                if (scaleMeterY != value)
                {
                    scaleMeterY = value;
                    propertiesChanged();
                }
            }
            get => scaleMeterY;
        }

        [PropGrid]
        public float ScaleObjectY
        {
            set
            {
                if (scaleObjectY != value)
                {
                    scaleObjectY = value;
                    propertiesChanged();
                }
            }
            get => scaleObjectY;
        }


        [PropGrid]
        [NumberEditorInfo(0, 360, 0)]
        public float Rotation
        {
            set
            {
                // The angle is not wrapped, so 370 is stored as 370, not 10.
                if (rotation != value)
                {
                    rotation = value;
                    propertiesChanged();
                }
            }
            get => rotation;
        }

        /// <summary>
        /// Values are written straight into the fields rather than through the setters, so building
        /// the settings leaves WasChanged false and the name without '*'.
        /// </summary>
        public Material3DSettings(Material3D material)
        {
            if (material == null)
                material = Material3D.Default;

            name = material.Name;
            isOrigName = true;
            category = material.Category;
            previewAzimuth = material.PreviewAzimuth;
            previewElevation = material.PreviewElevation;

            albedoTexture = material.AlbedoTexture;
            albedoFactor = material.AlbedoFactor;

            albedoColor = material.AlbedoColor;

            opacityTexture = material.OpacityTexture;
            opacityChannel = material.OpacityChannel;
            opacityFactor = material.OpacityFactor;

            opacity = material.Opacity;
            alphaMode = material.AlphaMode;
            alphaClipOff = material.AlphaClipOff;

            emissiveTexture = material.EmissiveTexture;
            emissiveFactor = material.EmissiveFactor;

            emissiveColor = material.EmissiveColor;

            shading = material.Shading;
            castAndReceiveShadows = material.CastAndReceiveShadows;
            occlusionTexture = material.OcclusionTexture;
            occlusionChannel = material.OcclusionChannel;
            occlusionFactor = material.OcclusionFactor;
            roughnessTexture = material.RoughnessTexture;
            roughnessChannel = material.RoughnessChannel;
            roughnessFactor = material.RoughnessFactor;

            roughness = material.Roughness;
            metallicTexture = material.MetallicTexture;
            metallicChannel = material.MetallicChannel;
            metallicFactor = material.MetallicFactor;

            metallic = material.Metallic;
            normalMapTexture = material.NormalMapTexture;
            normalMapConvention = material.NormalMapConvention;
            normalMapScale = material.NormalMapScale;
            scaleUnitX = material.ScaleUnitX;
            scaleMeterX = material.ScaleMeterX;

            scaleObjectX = material.ScaleObjectX;
            scaleUnitY = material.ScaleUnitY;
            scaleMeterY = material.ScaleMeterY;
            scaleObjectY = material.ScaleObjectY;
            rotation = material.Rotation;

            // A source material with both units on KeepAspectRatio is normalized by moving Y to
            // Object, matching the setter rule.
            if (scaleUnitX == TextureScaleUnit.KeepAspectRatio && scaleUnitY == TextureScaleUnit.KeepAspectRatio)
                scaleUnitY = TextureScaleUnit.Object;

            // The style is inferred from which texture paths are filled. None gives Color, and
            // only an albedo texture gives BaseTexture. Any opacity, emissive, occlusion,
            // roughness, metallic or normal-map texture gives ComplexMaterial, whether or not
            // albedo is set.
            var hasAlbedoTexture = !string.IsNullOrEmpty(AlbedoTexture);
            var hasOpacityTexture = !string.IsNullOrEmpty(OpacityTexture);
            var hasEmissiveTexture = !string.IsNullOrEmpty(EmissiveTexture);
            var hasOcclusionTexture = !string.IsNullOrEmpty(OcclusionTexture);
            var hasRoughnessTexture = !string.IsNullOrEmpty(RoughnessTexture);
            var hasMetallicTexture = !string.IsNullOrEmpty(MetallicTexture);
            var hasNormalMapTexture = !string.IsNullOrEmpty(NormalMapTexture);
            var hasComplexMaterialTexture = hasOpacityTexture || hasEmissiveTexture || hasOcclusionTexture || hasRoughnessTexture || hasMetallicTexture || hasNormalMapTexture;
            Material3DStyle materialStyle = Material3DStyle.Color;
            if (hasAlbedoTexture || hasComplexMaterialTexture)
            {
                if (hasComplexMaterialTexture)
                    materialStyle = Material3DStyle.ComplexMaterial;
                else
                    materialStyle = Material3DStyle.BaseTexture;
            }

            // For Color or BaseTexture this call resets unused fields, yet cachedMaterial is set
            // to the source afterwards. GetMaterial therefore returns the source material itself
            // until the first edit clears the cache.
            setMaterialStyle(materialStyle);
            cachedMaterial = material;
        }

        /// <summary>
        /// Null whenever a change has happened since the last GetMaterial; otherwise it holds the
        /// material to return.
        /// </summary>
        private Material3D cachedMaterial;
        public Material3D GetMaterial()
        {
            // A new Material3D is built from the current fields only when the cache is empty, so
            // repeated calls without edits return the same instance.
            if (cachedMaterial == null)
                cachedMaterial = Material3D.Create(name, category, previewAzimuth, previewElevation, null, 1,
                    this.albedoTexture, albedoFactor, albedoColor,
                    opacityTexture, opacityChannel, opacityFactor,
                    opacity, alphaMode, alphaClipOff,
                    emissiveTexture, emissiveFactor, emissiveColor,
                    shading, castAndReceiveShadows, occlusionTexture, occlusionChannel, occlusionFactor, roughnessTexture, roughnessChannel, roughnessFactor, roughness,
                    metallicTexture, metallicChannel, metallicFactor, metallic, normalMapTexture, normalMapConvention, normalMapScale,
                    scaleUnitX, scaleMeterX, scaleObjectX, scaleUnitY, scaleMeterY, scaleObjectY, rotation);

            return cachedMaterial;
        }
        
        /// <summary>
        /// This method is public, so other code can invalidate the cache as well. It always clears
        /// cachedMaterial. Only on the first change does it append '*' to a non-empty name that
        /// does not already end in '*' ("Brick" becomes "Brick*", while "Brick*" stays as is); it
        /// then clears isOrigName so later changes leave the name alone.
        /// </summary>
        public void propertiesChanged()
        {
            cachedMaterial = null;
            if (isOrigName)
            {
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*'))
                    name = name + '*';
                isOrigName = false;
            }
        }
    }
}
