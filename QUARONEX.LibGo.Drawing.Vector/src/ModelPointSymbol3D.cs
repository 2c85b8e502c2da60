/*
 * Describes a 3D point symbol that shows a model loaded from a file, adding only the file path to
 * what PointSymbol3D already holds. That path takes part in XML export, equality and hashing. A
 * settable static hook lets the viewer supply a memory estimate for each model file.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A 3D point part drawn as a model read from a file (glTF, GLB, Collada, PLY).
    /// </summary>
    public sealed class ModelPointSymbol3D : PointSymbol3D
    {
        /// <summary>
        /// Set by the 3D viewer: estimates the memory a model file needs, by kind of data.
        /// </summary>
        public static Func<string, Dictionary<string, long>> EstimateModelSizeFunc;

        /// <summary>
        /// Compared with ordinal string equality, so two spellings of the same file count as
        /// different symbols.
        /// </summary>
        public readonly string ModelFilePath;

        private ModelPointSymbol3D(Vector3 offset, Vector3 stretch, Vector3 rotation, SizeUnit scaleUnit, float scaleMeter,
            float sizeScene, float sizePixel, float minDistanceMeter, float maxDistanceMeter, bool shading, bool castAndReceiveShadows,
            string modelFilePath)
            : base(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel, minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows)
        {
            ModelFilePath = modelFilePath;
        }

        public static ModelPointSymbol3D Create(Vector3 offset, Vector3 stretch, Vector3 rotation, SizeUnit scaleUnit, float scaleMeter,
            float sizeScene, float sizePixel, float minDistanceMeter, float maxDistanceMeter, bool shading, bool castAndReceiveShadows,
            string modelFilePath)
        {
            return new ModelPointSymbol3D(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel,
                minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows, modelFilePath);
        }

        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            // When settings exist, the path is written relative to them through GetRelativePath;
            // otherwise the stored path is written as is.
            exportSettings.exportAttribute(xmlNode.OwnerDocument, xmlNode, nameof(ModelFilePath),
                exportSettings == null ? ModelFilePath : exportSettings.GetRelativePath(ModelFilePath));
        }

        public override bool Equals(PointSymbol3D other)
        {
            // base.Equals alone could match another kind of PointSymbol3D with the same placement,
            // so the type test and path comparison are needed as well.
            return base.Equals(other) && other is ModelPointSymbol3D m && ModelFilePath == m.ModelFilePath;
        }

        public override bool Equals(object obj) => obj is PointSymbol3D other && Equals(other);

        /// <summary>
        /// Hashes the same path that Equals compares, so equal symbols get equal hashes.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(base.GetHashCode(), ModelFilePath);
    }
}
