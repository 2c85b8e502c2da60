/*
 * Wraps each feature row of a point layer in a PointFeatureEntry for the base point drawable,
 * passing this drawable, null and the session transform.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    public class PointFeatClassDrawable: BasePointFeatClassDrawable<PointFeatureEntry>
    {
        public PointFeatClassDrawable(View3DSession session, FeatureLayer featureLayer, LibGo.Vector.Extent aoiExtent) : base(session, featureLayer, aoiExtent)
        {
        }


        public override IEnumerable<PointFeatureEntry> EnumerateFeatures(IEnumerable<FeatureRow> features)
        {
            // Lazy iteration: entries are created only as the caller enumerates, and a fresh entry
            // is made on every enumeration.
            foreach (FeatureRow feature in features)
                yield return new PointFeatureEntry(feature, this, null, session.Transform);
        }
    }
}
