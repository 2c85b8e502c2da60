using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The members <see cref="BaseFeatureLayer{T, TK, TC}" /> and <see cref="DataLayer" /> leave to
    /// the feature table layer.
    /// </summary>
    public partial class FeatureLayer
    {
        /// <summary>
        /// The table can be read again from its source, unless it is being edited.
        /// </summary>
        public override bool AllowReloadData => featureTable != null && !featureTable.Editing && featureTable.CanReloadData;

        public override bool HasAttributeTable => featureTable != null;

        public override bool HasOpenAttributeTable => dockableAttributeTableForm is { IsDisposed: false };

        public override string FilePath => creationInfo?.FilePath;

        /// <summary>
        /// The raw value as text; empty for a null value.
        /// </summary>
        public override string GetFeatureValueString(FeatureRow feature, DataColumn column)
        {
            return feature.IsNull(column) ? string.Empty : System.Convert.ToString(feature[column]);
        }

        /// <summary>
        /// The shown features whose geometry touches the extent (in map coordinates).
        /// </summary>
        protected override IEnumerable<FeatureRow> GetRelevantFeatures(Extent extent)
        {
            return this.Where(row => row.Geometry != null && row.Geometry.HitTest(extent));
        }

        /// <summary>
        /// The shown features within the map extent grown by the symbology's border.
        /// </summary>
        protected override IReadOnlyList<FeatureRow> GetRelevantFeatures(SymbolCacheInstance cacheInstance, DrawMapInfo mapInfo, float dpiFactor, bool cachingAllowed, out bool hasFeatures, out bool useCaching)
        {
            var features = GetRelevantFeatures(GetRelevantExtent(cacheInstance, mapInfo, dpiFactor)).ToList();
            hasFeatures = features.Count > 0;
            useCaching = cachingAllowed && useMapExtentCache;
            return features;
        }

        /// <summary>
        /// Reprojects the table into the map's new spatial reference. A custom transformation is
        /// carried over with its target points transformed into the new reference.
        /// </summary>
        public override void OnSpatRefChanged()
        {
            if (featureTable == null)
                return;
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform forwardTransform = null;
            QUARONEX.LibGo.CoordinateSystems.ICoordTransform backwardTransform = null;
            if (customTransformation is not null)
            {
                customTransformation = customTransformation.CreateCustomTransformationWithTransformedToPoints(Main.SpatialReference);
                forwardTransform = customTransformation.CreateForwardTransform();
                backwardTransform = customTransformation.CreateBackwardTransform();
            }
            using (ProcessInfo.Create(out var procInfo, ResLibGoDataStrings.Loading_Data___))
                featureTable.ChangeDestSpatRef(procInfo, Main.SpatialReference, forwardTransform, backwardTransform);
        }
    }
}
