/*
 * Defines a 3D point part drawn as a built-in shape, with a colour, a roughness and a metallic
 * value on top of the shared 3D settings. Helpers tell whether a shape type is affected by shadows
 * or by size, and GetWithColor copies the part in another colour. XML export writes its own
 * attributes after the base ones, and equality and hashing are extended with its fields.
 */
using System;
using System.Drawing;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A 3D point part drawn as a built-in shape (<see cref="PointType"/>) in one PBR colour.
    /// </summary>
    public sealed class SimplePointSymbol3D : PointSymbol3D
    {
        public readonly PointType PointType;
        public readonly Color Color;
        public readonly float Roughness;
        public readonly float Metallic;

        private SimplePointSymbol3D(Vector3 offset, Vector3 stretch, Vector3 rotation, SizeUnit scaleUnit, float scaleMeter,
            float sizeScene, float sizePixel, float minDistanceMeter, float maxDistanceMeter, bool shading, bool castAndReceiveShadows,
            PointType pointType, Color color, float roughness, float metallic)
            : base(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel, minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows)
        {
            PointType = pointType;
            Color = color;
            Roughness = roughness;
            Metallic = metallic;
        }

        /// <summary>
        /// The castShadow argument sets CastAndReceiveShadows.
        /// </summary>
        public static SimplePointSymbol3D Create(Vector3 offset, Vector3 stretch, Vector3 rotation, SizeUnit scaleUnit, float scaleMeter,
            float sizeScene, float sizePixel, float minDistanceMeter, float maxDistanceMeter, bool shading, bool castShadow,
            PointType pointType, Color color, float roughness, float metallic)
        {
            return new SimplePointSymbol3D(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel,
                minDistanceMeter, maxDistanceMeter, shading, castShadow, pointType, color, roughness, metallic);
        }

        /// <summary>
        /// True for the solid shapes (box, sphere, cylinder, pyramid, cone); the flat ones (cross,
        /// quad, point) are neither shaded nor cast shadows.
        /// </summary>
        public static bool IsPointTypeRelevantForShadows(PointType pointType)
        {
            // Any type not listed, None included, gives false.
            return pointType is PointType.Box or PointType.Sphere or PointType.Cylinder or PointType.Pyramid or PointType.Cone;
        }

        /// <summary>
        /// False only for <see cref="PointType.None"/>, which draws nothing.
        /// </summary>
        public static bool IsPointTypeRelevantForSize(PointType pointType)
        {
            return pointType != PointType.None;
        }

        /// <summary>
        /// A copy in <paramref name="color"/>.
        /// </summary>
        internal SimplePointSymbol3D GetWithColor(Color color)
        {
            // Builds a new part with every other field copied; the original is unchanged because
            // all its fields are readonly.
            return Create(Offset, Stretch, Rotation, ScaleUnit, ScaleMeter, SizeScene, SizePixel, MinDistanceMeter,
                MaxDistanceMeter, Shading, CastAndReceiveShadows, PointType, color, Roughness, Metallic);
        }

        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            // Attribute names come from the field names and must match the names
            // PointSymbol3D.ImportFromXml reads.
            exportSettings.exportAttribute(doc, xmlNode, nameof(PointType), PointType);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Color), Color);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Roughness), Roughness);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Metallic), Metallic);
        }

        public override bool Equals(PointSymbol3D other)
        {
            // The base check already demands the same exact type, so the pattern match only
            // supplies the typed reference needed to compare the four extra fields.
            return base.Equals(other) && other is SimplePointSymbol3D s && PointType == s.PointType &&
                Color == s.Color && Roughness == s.Roughness && Metallic == s.Metallic;
        }

        /// <summary>
        /// Kept alongside the typed override so that object comparisons also reach the full field
        /// check.
        /// </summary>
        public override bool Equals(object obj) => obj is PointSymbol3D other && Equals(other);

        /// <summary>
        /// Roughness and Metallic are left out of the hash; parts that are equal under Equals still
        /// hash alike, because leaving those fields out only makes the hash coarser.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(base.GetHashCode(), PointType, Color);
    }
}
