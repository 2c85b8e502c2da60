/*
 * Defines a 3D surface material whose fields are all readonly, together with the math that lays
 * its textures onto geometry. Materials come only from the Create factories or
 * GetWithAdjustedColor, so changing a value means building a new material. ComputeTexCoords
 * projects and rotates positions, then divides them per axis by a repeat size chosen from the
 * scale fields. ComputeTangents turns tangents by the same angle so that normal maps follow those
 * coordinates. XML export, import and equality all walk one ordered list of values from getValues
 * and valueNames, so these stay in step only while both arrays, the constructor and ImportFromXml
 * name the same fields.
 */
using System;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A PBR surface material of the 3D viewer: albedo, opacity, emissive, occlusion, roughness,
    /// metallic and normal map, each a plain value or a texture file (one channel of it for the
    /// scalar slots) times a factor, and the tiling and rotation of the textures.
    /// </summary>
    public sealed class Material3D : BaseSymbol3D, IXmlExportableResource, IEquatable<Material3D>
    {
        /// <summary>
        /// These three must stay above Default. Static fields are initialised in text order, and
        /// Create(Color, ...) reads them; placed below Default, they would still be default(Color)
        /// when Default is built.
        /// </summary>
        public static readonly Color DefaultAlbedoFactor = Color.White;
        public static readonly Color DefaultEmissiveFactor = Color.White;
        public static readonly Color DefaultEmissiveColor = Color.Black;

        /// <summary>
        /// Light grey and fully opaque. GetWithAdjustedColor falls back to it for a null material,
        /// and ImportFromXml takes every missing attribute from it.
        /// </summary>
        public static readonly Material3D Default = Create(Color.LightGray, "Default", CategoryGeneral);

        /// <summary>
        /// Draws nothing (fully transparent).
        /// </summary>
        public static readonly Material3D Empty = Create(Color.Transparent, "No Material", CategoryGeneral);

        /// <summary>
        /// Marks a symbology whose 3D form is still to be built from its 2D symbols; callers test it
        /// by reference.
        /// </summary>
        public static readonly Material3D Placeholder = Create(Color.LightGray, "Placeholder", CategoryGeneral);

        /// <summary>
        /// Each texture slot holds a file path or null. HasTextures, and through it IsEmpty and
        /// IsSimple, only test these slots for null.
        /// </summary>
        public readonly string AlbedoTexture;
        public readonly Color AlbedoFactor;
        public readonly Color AlbedoColor;
        public readonly string OpacityTexture;
        public readonly TextureChannel OpacityChannel;
        public readonly float OpacityFactor;
        /// <summary>
        /// Kept apart from the alpha of AlbedoColor. The one-colour factories set it from that
        /// alpha, so A = 204 gives 0.8, and IsEmpty counts either one being zero as invisible.
        /// </summary>
        public readonly float Opacity;
        public readonly TextureAlphaMode AlphaMode;
        public readonly float AlphaClipOff;
        public readonly string EmissiveTexture;
        public readonly Color EmissiveFactor;
        public readonly Color EmissiveColor;
        public readonly bool Shading;
        public readonly bool CastAndReceiveShadows;
        public readonly string OcclusionTexture;
        public readonly TextureChannel OcclusionChannel;
        public readonly float OcclusionFactor;
        public readonly string RoughnessTexture;
        public readonly TextureChannel RoughnessChannel;
        public readonly float RoughnessFactor;
        public readonly float Roughness;
        public readonly string MetallicTexture;
        public readonly TextureChannel MetallicChannel;
        public readonly float MetallicFactor;
        public readonly float Metallic;
        public readonly string NormalMapTexture;
        public readonly NormalMapConvention NormalMapConvention;
        public readonly float NormalMapScale;
        /// <summary>
        /// Each axis takes its repeat size from one of three units, chosen in repeatSize and
        /// ComputeTexCoords: a fixed ScaleMeter, the object's extent split into ScaleObject
        /// repeats, or KeepAspectRatio derived from the other axis.
        /// </summary>
        public readonly TextureScaleUnit ScaleUnitX;
        /// <summary>
        /// Also used when the unit is Object but ScaleObject is not positive, and when both axes
        /// are KeepAspectRatio.
        /// </summary>
        public readonly float ScaleMeterX;
        public readonly float ScaleObjectX;
        public readonly TextureScaleUnit ScaleUnitY;
        public readonly float ScaleMeterY;
        public readonly float ScaleObjectY;
        public readonly float Rotation;

        /// <summary>
        /// Stores every value as given, without checks; only Create and GetWithAdjustedColor call
        /// it.
        /// </summary>
        private Material3D(string name, string category, int previewAzimuth, int previewElevation, ImageResource preview, float previewDpiScaling,
            string albedoTexture, Color albedoFactor, Color albedoColor,
            string opacityTexture, TextureChannel opacityChannel, float opacityFactor,
            float opacity, TextureAlphaMode alphaMode, float alphaClipOff,
            string emissiveTexture, Color emissiveFactor, Color emissiveColor,
            bool shading, bool castAndReceiveShadows,
            string occlusionTexture, TextureChannel occlusionChannel, float occlusionFactor,
            string roughnessTexture, TextureChannel roughnessChannel, float roughnessFactor, float roughness,
            string metallicTexture, TextureChannel metallicChannel, float metallicFactor, float metallic,
            string normalMapTexture, NormalMapConvention normalMapConvention, float normalMapScale,
            TextureScaleUnit scaleUnitX, float scaleMeterX, float scaleObjectX,
            TextureScaleUnit scaleUnitY, float scaleMeterY, float scaleObjectY, float rotation)
            : base(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling)
        {
            AlbedoTexture = albedoTexture;
            AlbedoFactor = albedoFactor;
            AlbedoColor = albedoColor;
            OpacityTexture = opacityTexture;
            OpacityChannel = opacityChannel;
            OpacityFactor = opacityFactor;
            Opacity = opacity;
            AlphaMode = alphaMode;
            AlphaClipOff = alphaClipOff;
            EmissiveTexture = emissiveTexture;
            EmissiveFactor = emissiveFactor;
            EmissiveColor = emissiveColor;
            Shading = shading;
            CastAndReceiveShadows = castAndReceiveShadows;
            OcclusionTexture = occlusionTexture;
            OcclusionChannel = occlusionChannel;
            OcclusionFactor = occlusionFactor;
            RoughnessTexture = roughnessTexture;
            RoughnessChannel = roughnessChannel;
            RoughnessFactor = roughnessFactor;
            Roughness = roughness;
            MetallicTexture = metallicTexture;
            MetallicChannel = metallicChannel;
            MetallicFactor = metallicFactor;
            Metallic = metallic;
            NormalMapTexture = normalMapTexture;
            NormalMapConvention = normalMapConvention;
            NormalMapScale = normalMapScale;
            ScaleUnitX = scaleUnitX;
            ScaleMeterX = scaleMeterX;
            ScaleObjectX = scaleObjectX;
            ScaleUnitY = scaleUnitY;
            ScaleMeterY = scaleMeterY;
            ScaleObjectY = scaleObjectY;
            Rotation = rotation;
        }

        /// <summary>
        /// The only public way to build a material with every value set. It passes them unchanged
        /// to the private constructor, and the returned object is never changed afterwards.
        /// </summary>
        public static Material3D Create(string name, string category, int previewAzimuth, int previewElevation, ImageResource preview, float previewDpiScaling,
            string albedoTexture, Color albedoFactor, Color albedoColor,
            string opacityTexture, TextureChannel opacityChannel, float opacityFactor,
            float opacity, TextureAlphaMode alphaMode, float alphaClipOff,
            string emissiveTexture, Color emissiveFactor, Color emissiveColor,
            bool shading, bool castAndReceiveShadows,
            string occlusionTexture, TextureChannel occlusionChannel, float occlusionFactor,
            string roughnessTexture, TextureChannel roughnessChannel, float roughnessFactor, float roughness,
            string metallicTexture, TextureChannel metallicChannel, float metallicFactor, float metallic,
            string normalMapTexture, NormalMapConvention normalMapConvention, float normalMapScale,
            TextureScaleUnit scaleUnitX, float scaleMeterX, float scaleObjectX,
            TextureScaleUnit scaleUnitY, float scaleMeterY, float scaleObjectY, float rotation)
        {
            return new Material3D(name, category, previewAzimuth, previewElevation, preview, previewDpiScaling,
                albedoTexture, albedoFactor, albedoColor, opacityTexture, opacityChannel, opacityFactor,
                opacity, alphaMode, alphaClipOff, emissiveTexture, emissiveFactor, emissiveColor,
                shading, castAndReceiveShadows, occlusionTexture, occlusionChannel, occlusionFactor,
                roughnessTexture, roughnessChannel, roughnessFactor, roughness,
                metallicTexture, metallicChannel, metallicFactor, metallic,
                normalMapTexture, normalMapConvention, normalMapScale,
                scaleUnitX, scaleMeterX, scaleObjectX, scaleUnitY, scaleMeterY, scaleObjectY, rotation);
        }

        /// <summary>
        /// A shaded material of one colour without textures; its alpha gives the opacity.
        /// </summary>
        public static Material3D Create(Color color, string name, string category)
        {
            // Traced for Default: the preview sits at azimuth 30 and elevation 60, opacity is
            // 255/255 = 1, roughness 0.35 and metallic 0. Textures repeat every 10 m in v, with u
            // set by KeepAspectRatio, so a texture twice as wide as high repeats every 20 m in u.
            return Create(name, category, 30, 60, null, 1f,
                null, DefaultAlbedoFactor, color,
                null, TextureChannel.Red, 1f,
                color.A / 255f, TextureAlphaMode.Blend, 0.5f,
                null, DefaultEmissiveFactor, DefaultEmissiveColor,
                true, true,
                null, TextureChannel.Red, 1f,
                null, TextureChannel.Red, 1f, 0.35f,
                null, TextureChannel.Red, 1f, 0f,
                null, NormalMapConvention.DirectX, 1f,
                TextureScaleUnit.KeepAspectRatio, 10f, 1f, TextureScaleUnit.Meter, 10f, 1f, 0f);
        }

        /// <summary>
        /// A copy of <paramref name="material"/> (or of the default) named <paramref name="name"/>
        /// with the albedo colour and opacity of <paramref name="color"/>; the preview is dropped
        /// since it shows the old colour.
        /// </summary>
        public static Material3D GetWithAdjustedColor(Material3D material, string name, Color color)
        {
            // A null material is replaced by Default, so the result is then a plain shaded colour.
            material ??= Default;
            // Textures, factors and tiling are copied. Opacity is reset from the new colour's
            // alpha, replacing whatever opacity the source had, and the preview becomes null with
            // DPI scaling 1.
            return new Material3D(name, material.Category, material.PreviewAzimuth, material.PreviewElevation, null, 1f,
                material.AlbedoTexture, material.AlbedoFactor, color,
                material.OpacityTexture, material.OpacityChannel, material.OpacityFactor,
                color.A / 255f, material.AlphaMode, material.AlphaClipOff,
                material.EmissiveTexture, material.EmissiveFactor, material.EmissiveColor,
                material.Shading, material.CastAndReceiveShadows,
                material.OcclusionTexture, material.OcclusionChannel, material.OcclusionFactor,
                material.RoughnessTexture, material.RoughnessChannel, material.RoughnessFactor, material.Roughness,
                material.MetallicTexture, material.MetallicChannel, material.MetallicFactor, material.Metallic,
                material.NormalMapTexture, material.NormalMapConvention, material.NormalMapScale,
                material.ScaleUnitX, material.ScaleMeterX, material.ScaleObjectX,
                material.ScaleUnitY, material.ScaleMeterY, material.ScaleObjectY, material.Rotation);
        }

        /// <summary>True for a material that draws nothing: no texture and a fully transparent colour.</summary>
        public bool IsEmpty => !HasTextures && (Opacity <= 0f || AlbedoColor.A == 0);

        /// <summary>True for a plain colour material without any texture.</summary>
        public bool IsSimple => !HasTextures;

        /// <summary>
        /// Any non-null path counts, whether or not the file exists.
        /// </summary>
        private bool HasTextures => AlbedoTexture != null || OpacityTexture != null || EmissiveTexture != null
                                    || OcclusionTexture != null || RoughnessTexture != null || MetallicTexture != null
                                    || NormalMapTexture != null;

        /// <summary>
        /// Planar texture coordinates: each position is taken to the plane by <paramref name="toPlane"/>
        /// (in metres), then mapped as in <see cref="ComputeTexCoords(float, float, System.Numerics.Vector2[])"/>.
        /// </summary>
        public void ComputeTexCoords<T>(T[] positions, Func<T, System.Numerics.Vector2> toPlane, float rotationRad, float texRatio, System.Numerics.Vector2[] texCoords)
        {
            // texCoords must hold at least positions.Length entries. Only that many are filled
            // here, but the next step rotates, bounds and scales the whole array, so extra entries
            // would widen the bounds.
            for (int i = 0; i < positions.Length; i++)
                texCoords[i] = toPlane(positions[i]);
            // The plane positions now sit in texCoords, which the overload below changes in place.
            ComputeTexCoords(rotationRad, texRatio, texCoords);
        }

        /// <summary>
        /// Turns coordinates in metres into texture coordinates in place: rotated by
        /// <paramref name="rotationRad"/>, then divided by the size of one texture repeat per axis,
        /// which is ScaleMeter metres, the object's extent divided by ScaleObject, or (KeepAspectRatio)
        /// the other axis' size times the texture's width/height <paramref name="texRatio"/>.
        /// </summary>
        public void ComputeTexCoords(float rotationRad, float texRatio, System.Numerics.Vector2[] texCoords)
        {
            // Sine and cosine are computed once for the whole array; the rotation below is the
            // standard counter-clockwise turn by rotationRad.
            float cos = MathF.Cos(rotationRad), sin = MathF.Sin(rotationRad);
            // The bounds start at the extreme float values so the first rotated point sets both.
            // They are taken after rotation, so the object's extent is measured along the texture
            // axes.
            var min = new System.Numerics.Vector2(float.MaxValue);
            var max = new System.Numerics.Vector2(float.MinValue);
            for (int i = 0; i < texCoords.Length; i++)
            {
                var p = texCoords[i];
                texCoords[i] = new System.Numerics.Vector2(p.X * cos - p.Y * sin, p.X * sin + p.Y * cos);
                min = System.Numerics.Vector2.Min(min, texCoords[i]);
                max = System.Numerics.Vector2.Max(max, texCoords[i]);
            }
            // With no coordinates, the bounds keep their start values and max - min would overflow
            // to negative infinity, so a size of one is used instead.
            var size = texCoords.Length > 0 ? max - min : System.Numerics.Vector2.One;

            // Example: unit Object with ScaleObject 2 on an object 8 m wide gives a repeat of 4 m,
            // so a point 8 m along gets u = 2. Coordinates are not shifted by min, so u need not
            // start at 0.
            float scaleX = repeatSize(ScaleUnitX, ScaleMeterX, ScaleObjectX, size.X);
            float scaleY = repeatSize(ScaleUnitY, ScaleMeterY, ScaleObjectY, size.Y);
            // KeepAspectRatio on one axis only derives that axis from the other: X is Y times
            // texRatio, and Y is X divided by texRatio. A Y repeat of 10 with texRatio 2 gives X
            // 20, and an X repeat of 10 gives Y 5. With KeepAspectRatio on both axes, neither
            // branch runs and both keep ScaleMeter.
            if (ScaleUnitX == TextureScaleUnit.KeepAspectRatio && ScaleUnitY != TextureScaleUnit.KeepAspectRatio)
                scaleX = scaleY * texRatio;
            else if (ScaleUnitY == TextureScaleUnit.KeepAspectRatio && ScaleUnitX != TextureScaleUnit.KeepAspectRatio)
                scaleY = scaleX / texRatio;
            // A repeat size of zero or less, whether from the settings or from an Object-scaled
            // object of zero extent, is replaced by 1. This keeps the division below from blowing
            // up or mirroring the texture.
            var scale = new System.Numerics.Vector2(scaleX > 0 ? scaleX : 1f, scaleY > 0 ? scaleY : 1f);
            // Dividing by the repeat size turns metres into repeats, so whole numbers fall on
            // texture edges.
            for (int i = 0; i < texCoords.Length; i++)
                texCoords[i] /= scale;
        }

        private static float repeatSize(TextureScaleUnit unit, float scaleMeter, float scaleObject, float objectSize)
        {
            // Object mode uses extent / ScaleObject, so ScaleObject repeats span the object: 12 m
            // / 3 = 4 m. Any other unit, or a ScaleObject of zero or less, yields ScaleMeter, and
            // the caller settles KeepAspectRatio.
            return unit == TextureScaleUnit.Object && scaleObject > 0 ? objectSize / scaleObject : scaleMeter;
        }

        /// <summary>
        /// Tangents (direction of increasing u, w = 1) for surfaces with the given normals: the
        /// direction across <paramref name="up"/> in the surface, turned by
        /// <paramref name="rotationRad"/> about the normal, as ComputeTexCoords turns the coordinates.
        /// </summary>
        public void ComputeTangents(System.Numerics.Vector3[] normals, System.Numerics.Vector3 up, float rotationRad, System.Numerics.Vector4[] tangents)
        {
            // normals and tangents must be the same length. Normals should be unit vectors, or the
            // turn below would not keep t at unit length.
            float cos = MathF.Cos(rotationRad), sin = MathF.Sin(rotationRad);
            for (int i = 0; i < normals.Length; i++)
            {
                var n = normals[i];
                // up × n lies in the surface and is level with respect to up. For example, up =
                // UnitZ and a wall facing +X give t = +Y.
                var t = System.Numerics.Vector3.Cross(up, n);
                // On a surface facing along up the cross product vanishes, so UnitY serves as the
                // reference direction instead.
                if (t.LengthSquared() < 1e-12f)
                    t = System.Numerics.Vector3.Cross(System.Numerics.Vector3.UnitY, n);
                t = System.Numerics.Vector3.Normalize(t);
                // Turning back by the texture rotation gives the direction in which u grows.
                t = t * cos + System.Numerics.Vector3.Cross(n, t) * -sin;
                // At zero rotation, t stays the normalized cross product found above.
                tangents[i] = new System.Numerics.Vector4(t, 1f);
            }
        }

        protected override void DrawSimplePreview(Graphics graphics, Rectangle rectangle, float transparency)
        {
            // Only Opacity sets the preview alpha, truncated into 0..255, so 0.5 gives 127.
            // FromArgb keeps the RGB of AlbedoColor and drops that colour's own alpha; textures
            // are not drawn.
            Color color = Color.FromArgb((int)(Math.Clamp(Opacity, 0f, 1f) * 255), AlbedoColor);
            // The extra transparency is applied on top by SinglePen.ApplyTransparency, and the
            // brush is disposed after the single fill.
            using var brush = new SolidBrush(SinglePen.ApplyTransparency(color, transparency));
            graphics.FillRectangle(brush, rectangle);
        }

        #region xml

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // exportBase writes the shared symbol data first. Then comes one attribute per entry
            // of getValues, named from valueNames at the same index.
            XmlDocument doc = xmlNode.OwnerDocument;
            exportBase(exportSettings, xmlNode);
            object[] values = getValues();
            for (int i = 0; i < values.Length; i++)
                exportSettings.exportAttribute(doc, xmlNode, valueNames[i], values[i] is string path ? exportPath(exportSettings, path) : values[i]);
        }

        public static Material3D ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Every local starts from Default, so attributes missing from the node keep Default's
            // values. Texture paths start as null instead.
            Material3D d = Default;
            string name = d.Name, category = d.Category;
            int azimuth = d.PreviewAzimuth, elevation = d.PreviewElevation;
            // Name, category and preview angles go in by ref holding Default's values, so whatever
            // importBase leaves untouched stays at those.
            importBase(importSettings, xmlNode, errorLogger, ref name, ref category, ref azimuth, ref elevation,
                out ImageResource preview, out float previewDpiScaling);
            string albedoTexture = null, opacityTexture = null, emissiveTexture = null, occlusionTexture = null,
                roughnessTexture = null, metallicTexture = null, normalMapTexture = null;
            Color albedoFactor = d.AlbedoFactor, albedoColor = d.AlbedoColor, emissiveFactor = d.EmissiveFactor, emissiveColor = d.EmissiveColor;
            TextureChannel opacityChannel = d.OpacityChannel, occlusionChannel = d.OcclusionChannel, roughnessChannel = d.RoughnessChannel, metallicChannel = d.MetallicChannel;
            float opacityFactor = d.OpacityFactor, opacity = d.Opacity, alphaClipOff = d.AlphaClipOff, occlusionFactor = d.OcclusionFactor,
                roughnessFactor = d.RoughnessFactor, roughness = d.Roughness, metallicFactor = d.MetallicFactor, metallic = d.Metallic,
                normalMapScale = d.NormalMapScale, scaleMeterX = d.ScaleMeterX, scaleObjectX = d.ScaleObjectX,
                scaleMeterY = d.ScaleMeterY, scaleObjectY = d.ScaleObjectY, rotation = d.Rotation;
            TextureAlphaMode alphaMode = d.AlphaMode;
            bool shading = d.Shading, castAndReceiveShadows = d.CastAndReceiveShadows;
            NormalMapConvention normalMapConvention = d.NormalMapConvention;
            TextureScaleUnit scaleUnitX = d.ScaleUnitX, scaleUnitY = d.ScaleUnitY;

            // Attribute names come from nameof of the fields, the same names valueNames gives to
            // export. Renaming a field therefore changes its XML name, and older files would no
            // longer supply that value.
            importSettings.importOptionalAttribute(xmlNode, nameof(AlbedoTexture), ref albedoTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(AlbedoFactor), ref albedoFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(AlbedoColor), ref albedoColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OpacityTexture), ref opacityTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OpacityChannel), ref opacityChannel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OpacityFactor), ref opacityFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Opacity), ref opacity, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(AlphaMode), ref alphaMode, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(AlphaClipOff), ref alphaClipOff, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(EmissiveTexture), ref emissiveTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(EmissiveFactor), ref emissiveFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(EmissiveColor), ref emissiveColor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Shading), ref shading, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(CastAndReceiveShadows), ref castAndReceiveShadows, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OcclusionTexture), ref occlusionTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OcclusionChannel), ref occlusionChannel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(OcclusionFactor), ref occlusionFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(RoughnessTexture), ref roughnessTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(RoughnessChannel), ref roughnessChannel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(RoughnessFactor), ref roughnessFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Roughness), ref roughness, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MetallicTexture), ref metallicTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MetallicChannel), ref metallicChannel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MetallicFactor), ref metallicFactor, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Metallic), ref metallic, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalMapTexture), ref normalMapTexture, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalMapConvention), ref normalMapConvention, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(NormalMapScale), ref normalMapScale, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleUnitX), ref scaleUnitX, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleMeterX), ref scaleMeterX, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleObjectX), ref scaleObjectX, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleUnitY), ref scaleUnitY, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleMeterY), ref scaleMeterY, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleObjectY), ref scaleObjectY, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Rotation), ref rotation, errorLogger);

            // importPath resolves the paths only after all attributes are read. Create always
            // yields a new object, so an imported material is never Default or Placeholder by
            // reference, even when it holds the same values.
            return Create(name, category, azimuth, elevation, preview, previewDpiScaling, importPath(importSettings, albedoTexture), albedoFactor, albedoColor,
                importPath(importSettings, opacityTexture), opacityChannel, opacityFactor, opacity, alphaMode, alphaClipOff,
                importPath(importSettings, emissiveTexture), emissiveFactor, emissiveColor, shading, castAndReceiveShadows,
                importPath(importSettings, occlusionTexture), occlusionChannel, occlusionFactor,
                importPath(importSettings, roughnessTexture), roughnessChannel, roughnessFactor, roughness,
                importPath(importSettings, metallicTexture), metallicChannel, metallicFactor, metallic,
                importPath(importSettings, normalMapTexture), normalMapConvention, normalMapScale,
                scaleUnitX, scaleMeterX, scaleObjectX, scaleUnitY, scaleMeterY, scaleObjectY, rotation);
        }

        /// <summary>
        /// Must list the same fields in the same order as getValues, because export pairs the two
        /// by index. A field added to one must also go into the other, the constructor, Create and
        /// ImportFromXml.
        /// </summary>
        private static readonly string[] valueNames =
        {
            nameof(AlbedoTexture), nameof(AlbedoFactor), nameof(AlbedoColor), nameof(OpacityTexture), nameof(OpacityChannel),
            nameof(OpacityFactor), nameof(Opacity), nameof(AlphaMode), nameof(AlphaClipOff), nameof(EmissiveTexture),
            nameof(EmissiveFactor), nameof(EmissiveColor), nameof(Shading), nameof(CastAndReceiveShadows), nameof(OcclusionTexture),
            nameof(OcclusionChannel), nameof(OcclusionFactor), nameof(RoughnessTexture), nameof(RoughnessChannel), nameof(RoughnessFactor),
            nameof(Roughness), nameof(MetallicTexture), nameof(MetallicChannel), nameof(MetallicFactor), nameof(Metallic),
            nameof(NormalMapTexture), nameof(NormalMapConvention), nameof(NormalMapScale), nameof(ScaleUnitX), nameof(ScaleMeterX),
            nameof(ScaleObjectX), nameof(ScaleUnitY), nameof(ScaleMeterY), nameof(ScaleObjectY), nameof(Rotation),
        };

        /// <summary>
        /// The material's own values in the order of <see cref="valueNames"/>; saved to XML and
        /// compared by <see cref="Equals(Material3D)"/>.
        /// </summary>
        private object[] getValues()
        {
            // Values are boxed so export and Equals can handle them alike. Equals compares them
            // with object.Equals: strings compare ordinally, and Color also compares known-colour
            // names, so Color.White differs from FromArgb(255, 255, 255).
            return new object[]
            {
                AlbedoTexture, AlbedoFactor, AlbedoColor, OpacityTexture, OpacityChannel,
                OpacityFactor, Opacity, AlphaMode, AlphaClipOff, EmissiveTexture,
                EmissiveFactor, EmissiveColor, Shading, CastAndReceiveShadows, OcclusionTexture,
                OcclusionChannel, OcclusionFactor, RoughnessTexture, RoughnessChannel, RoughnessFactor,
                Roughness, MetallicTexture, MetallicChannel, MetallicFactor, Metallic,
                NormalMapTexture, NormalMapConvention, NormalMapScale, ScaleUnitX, ScaleMeterX,
                ScaleObjectX, ScaleUnitY, ScaleMeterY, ScaleObjectY, Rotation,
            };
        }

        #endregion

        #region equality

        /// <summary>
        /// Equal name, category, preview angles and values; the rendered preview is not compared.
        /// </summary>
        public bool Equals(Material3D other)
        {
            // The same instance is equal at once, which also skips building the two value arrays.
            if (ReferenceEquals(this, other))
                return true;
            // baseEquals covers the shared symbol data. Only after it matches are the value arrays
            // built and walked, stopping at the first difference.
            if (other is null || !baseEquals(other))
                return false;
            object[] values = getValues(), otherValues = other.getValues();
            for (int i = 0; i < values.Length; i++)
                if (!Equals(values[i], otherValues[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Any object that is not a Material3D, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj) => obj is Material3D other && Equals(other);

        /// <summary>
        /// Hashes only a few of the compared values. Materials that are equal under Equals agree on
        /// all of them, so the hash stays consistent; materials that differ only elsewhere simply
        /// share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(baseHashCode(), AlbedoTexture, AlbedoColor, Opacity, Roughness, Metallic);

        #endregion
    }
}
