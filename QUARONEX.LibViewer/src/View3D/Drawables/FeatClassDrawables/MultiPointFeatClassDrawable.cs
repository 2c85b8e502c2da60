/*
 * Produces one draw entry for each feature whose geometry is a multipoint, and it does so lazily
 * while the sequence is enumerated. When the z-buffer expression is enabled, each entry takes its
 * height from the layer's z-buffer value. Otherwise the height is NaN, so the points keep their
 * own z.
 */
namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;

public class MultiPointFeatClassDrawable : BasePointFeatClassDrawable<MultiPointFeatureEntry>
{
    public MultiPointFeatClassDrawable(View3DSession session, Layer.FeatureLayer featureLayer, LibGo.Vector.Extent aoiExtent)
        : base(session, featureLayer, aoiExtent)
    {
    }

    public override IEnumerable<MultiPointFeatureEntry> EnumerateFeatures(IEnumerable<LibGo.Data.Feature.FeatureRow> features)
    {
        foreach (var feature in features)
        {
            // The as cast yields null for any other geometry type, and GenerateFeatureEntries then
            // skips that feature without error.
            var sP = feature.Geometry as LibGo.Vector.DMultiPoint;

            if (featureLayer.UseZBufferExpression)
            {
                double zBufferValue;
                // The value is evaluated once per feature, so all points of one feature share a
                // single height.
                featureLayer.GetZBufferValue(feature, out zBufferValue);
                foreach (var entry in GenerateFeatureEntries(feature, sP, zBufferValue))
                    yield return entry;
            }
            else
            {
                // Omitting the height passes NaN, which keeps the points' own z values.
                foreach (var entry in GenerateFeatureEntries(feature, sP))
                    yield return entry;
            }
        }
    }

    /// <summary>
    /// The entry of one feature's multipoint at the given height (NaN: the points' own z); none for
    /// a feature without a multipoint.
    /// </summary>
    private IEnumerable<MultiPointFeatureEntry> GenerateFeatureEntries(LibGo.Data.Feature.FeatureRow feature, LibGo.Vector.DMultiPoint multiPoint, double height = double.NaN)
    {
        if (multiPoint != null)
            yield return new MultiPointFeatureEntry(feature, multiPoint, height);
    }
}
