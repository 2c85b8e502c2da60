/*
 * Holds the settings shared by every 3D point part: placement vectors, size in one of several
 * units, drawing distance range and lighting flags. ExportToXml writes them as attributes, with
 * each vector split into three axis attributes by exportVector, and subclasses append their own
 * attributes. ImportFromXml reads the shared values first with defaults. It then uses the
 * "SymbolType" attribute to pick SimplePointSymbol3D or ModelPointSymbol3D and hands everything to
 * that class's Create. Equality compares the exact runtime type and every shared field, and
 * subclasses extend it with their own fields.
 */
using System;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// One part of a <see cref="MultiPointSymbol3D"/>: where it sits relative to the point
    /// (offset, stretch and rotation), how its size is given (meters, scene units or pixels), the
    /// distance range it is drawn in (0 for no limit) and its shading and shadows.
    /// </summary>
    public abstract class PointSymbol3D : IEquatable<PointSymbol3D>
    {
        /// <summary>
        /// Each vector is written as three attributes named after the field plus X, Y or Z, such as
        /// OffsetX.
        /// </summary>
        public readonly Vector3 Offset;
        public readonly Vector3 Stretch;
        public readonly Vector3 Rotation;
        public readonly SizeUnit ScaleUnit;
        public readonly float ScaleMeter;
        public readonly float SizeScene;
        public readonly float SizePixel;
        public readonly float MinDistanceMeter;
        public readonly float MaxDistanceMeter;
        public readonly bool Shading;
        public readonly bool CastAndReceiveShadows;

        /// <summary>
        /// Values are stored as given, with no range checks.
        /// </summary>
        protected PointSymbol3D(Vector3 offset, Vector3 stretch, Vector3 rotation, SizeUnit scaleUnit, float scaleMeter,
            float sizeScene, float sizePixel, float minDistanceMeter, float maxDistanceMeter, bool shading, bool castAndReceiveShadows)
        {
            Offset = offset;
            Stretch = stretch;
            Rotation = rotation;
            ScaleUnit = scaleUnit;
            ScaleMeter = scaleMeter;
            SizeScene = sizeScene;
            SizePixel = sizePixel;
            MinDistanceMeter = minDistanceMeter;
            MaxDistanceMeter = maxDistanceMeter;
            Shading = shading;
            CastAndReceiveShadows = castAndReceiveShadows;
        }

        /// <summary>
        /// Writes the part as attributes of <paramref name="xmlNode"/>, its type in "SymbolType".
        /// </summary>
        internal virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            // The type goes in "SymbolType" here, not in "Type" as for 2D parts; the name must
            // match what ImportFromXml reads.
            exportSettings.exportAttribute(doc, xmlNode, "SymbolType", XmlHelper.GetTypeString(GetType()));
            exportVector(exportSettings, xmlNode, nameof(Offset), Offset);
            exportVector(exportSettings, xmlNode, nameof(Stretch), Stretch);
            exportVector(exportSettings, xmlNode, nameof(Rotation), Rotation);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ScaleUnit), ScaleUnit);
            exportSettings.exportAttribute(doc, xmlNode, nameof(ScaleMeter), ScaleMeter);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SizeScene), SizeScene);
            exportSettings.exportAttribute(doc, xmlNode, nameof(SizePixel), SizePixel);
            exportSettings.exportAttribute(doc, xmlNode, nameof(MinDistanceMeter), MinDistanceMeter);
            exportSettings.exportAttribute(doc, xmlNode, nameof(MaxDistanceMeter), MaxDistanceMeter);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Shading), Shading);
            exportSettings.exportAttribute(doc, xmlNode, nameof(CastAndReceiveShadows), CastAndReceiveShadows);
        }

        /// <summary>
        /// Reads a part written by <see cref="ExportToXml"/>; null (logged) for an unknown type.
        /// </summary>
        internal static PointSymbol3D ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string typeString = null;
            importSettings.importOptionalAttribute(xmlNode, "SymbolType", ref typeString, errorLogger);
            Type type = XmlHelper.GetGlobalType(typeString);

            // Defaults for missing axes: no offset, a stretch of one on every axis, and no
            // rotation.
            Vector3 offset = importVector(importSettings, xmlNode, nameof(Offset), Vector3.Zero, errorLogger);
            Vector3 stretch = importVector(importSettings, xmlNode, nameof(Stretch), Vector3.One, errorLogger);
            Vector3 rotation = importVector(importSettings, xmlNode, nameof(Rotation), Vector3.Zero, errorLogger);
            // Without attributes a part uses the pixel unit with SizePixel 15, ScaleMeter 1 and
            // SizeScene 10, has no distance limits, and has shading and shadows on.
            SizeUnit scaleUnit = SizeUnit.Pixel;
            float scaleMeter = 1, sizeScene = 10, sizePixel = 15, minDistanceMeter = 0, maxDistanceMeter = 0;
            bool shading = true, castAndReceiveShadows = true;
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleUnit), ref scaleUnit, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(ScaleMeter), ref scaleMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizeScene), ref sizeScene, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(SizePixel), ref sizePixel, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MinDistanceMeter), ref minDistanceMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(MaxDistanceMeter), ref maxDistanceMeter, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(Shading), ref shading, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, nameof(CastAndReceiveShadows), ref castAndReceiveShadows, errorLogger);

            // Simple parts default to a red sphere with roughness 0.35 and metallic 0.
            if (type == typeof(SimplePointSymbol3D))
            {
                PointType pointType = PointType.Sphere;
                System.Drawing.Color color = System.Drawing.Color.Red;
                float roughness = 0.35f, metallic = 0;
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol3D.PointType), ref pointType, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol3D.Color), ref color, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol3D.Roughness), ref roughness, errorLogger);
                importSettings.importOptionalAttribute(xmlNode, nameof(SimplePointSymbol3D.Metallic), ref metallic, errorLogger);
                return SimplePointSymbol3D.Create(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel,
                    minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows, pointType, color, roughness, metallic);
            }
            if (type == typeof(ModelPointSymbol3D))
            {
                string modelFilePath = null;
                importSettings.importOptionalAttribute(xmlNode, nameof(ModelPointSymbol3D.ModelFilePath), ref modelFilePath, errorLogger);
                // A non-empty model path is made absolute through the import settings; a missing
                // or empty path is passed on unchanged.
                if (importSettings != null && !string.IsNullOrEmpty(modelFilePath))
                    modelFilePath = importSettings.GetAbsolutePath(modelFilePath);
                return ModelPointSymbol3D.Create(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel,
                    minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows, modelFilePath);
            }
            // Unknown or missing types are logged when a logger is given and return null, so
            // callers must handle a null part.
            errorLogger?.LogError($"Unknown 3D point symbol type '{typeString}'.");
            return null;
        }

        /// <summary>
        /// Writes value as three attributes, the name plus X, Y and Z; importVector reads the same
        /// names back.
        /// </summary>
        private static void exportVector(ExportImportSettings exportSettings, XmlNode xmlNode, string name, Vector3 value)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, name + "X", value.X);
            exportSettings.exportAttribute(doc, xmlNode, name + "Y", value.Y);
            exportSettings.exportAttribute(doc, xmlNode, name + "Z", value.Z);
        }

        /// <summary>
        /// value arrives as a copy of the default, so its fields can be passed by ref and
        /// overwritten one axis at a time. With default Vector3.One and only StretchZ="2" present,
        /// the result is (1, 1, 2).
        /// </summary>
        private static Vector3 importVector(ExportImportSettings importSettings, XmlNode xmlNode, string name, Vector3 value, ImportErrorLogger errorLogger)
        {
            importSettings.importOptionalAttribute(xmlNode, name + "X", ref value.X, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, name + "Y", ref value.Y, errorLogger);
            importSettings.importOptionalAttribute(xmlNode, name + "Z", ref value.Z, errorLogger);
            return value;
        }

        /// <summary>
        /// Two parts are equal only when they are the same instance, or when they have the same
        /// exact runtime type and all shared fields match, so a simple part never equals a model
        /// part. Floats and vectors compare with ==, so a field holding NaN makes two distinct
        /// parts unequal even when both hold it.
        /// </summary>
        public virtual bool Equals(PointSymbol3D other)
        {
            return ReferenceEquals(this, other) || other is not null && GetType() == other.GetType() &&
                Offset == other.Offset && Stretch == other.Stretch && Rotation == other.Rotation &&
                ScaleUnit == other.ScaleUnit && ScaleMeter == other.ScaleMeter && SizeScene == other.SizeScene &&
                SizePixel == other.SizePixel && MinDistanceMeter == other.MinDistanceMeter &&
                MaxDistanceMeter == other.MaxDistanceMeter && Shading == other.Shading &&
                CastAndReceiveShadows == other.CastAndReceiveShadows;
        }

        /// <summary>
        /// Routes through the virtual typed Equals so that subclass fields take part.
        /// </summary>
        public override bool Equals(object obj) => obj is PointSymbol3D other && Equals(other);

        /// <summary>
        /// Only a subset of fields is hashed; this stays consistent with Equals because every
        /// hashed field is also compared there.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(GetType(), Offset, Stretch, Rotation, ScaleUnit, ScaleMeter, SizeScene, SizePixel);
    }
}
