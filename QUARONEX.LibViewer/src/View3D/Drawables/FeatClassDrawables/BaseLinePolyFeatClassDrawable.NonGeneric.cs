/*
 * Shared base for 3D drawables of line and polygon feature layers. The constructor sets up a label
 * cache from the layer's label, priority and symbology functions, admitting only features where
 * IsValid returns true. Symbology changes and property edits both rebuild that cache.
 * GetAdjustedBoundingBox converts a world box into local coordinates around the view origin and
 * grows it by the layer's symbol size.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using System.Numerics;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    /// <summary>
    /// Base for drawables which are based on vector data.
    /// </summary>
    public abstract class BaseLinePolyFeatClassDrawable : BaseFeatClassDrawable
    {
        /// <summary>
        /// Created once in the constructor and rebuilt in place through recreateLabelCache, so
        /// subclasses can keep their reference to it.
        /// </summary>
        protected DictLabelCache<FeatureRow> dictLabelCache;  

        protected BaseLinePolyFeatClassDrawable(View3DSession session, Layer.FeatureLayer featureLayer, Extent aoiExtent) : base(session, featureLayer, aoiExtent)
        {
            // Create Cache with Features which should be displayed as label,
            //  a function returning the display string, the priority and symbolization
            dictLabelCache = new DictLabelCache<FeatureRow>(session.Content, featureLayer.GetFeatureLabel, featureLayer.GetFeature3DLabelPriority,
                featureLayer.getSymbology, f => f.IsValid());
        }

        public override void SymbologyChanged()
        {
            recreateLabelCache();
        }

        /// <summary>
        /// The spec is not inspected; every property edit rebuilds the whole label cache.
        /// </summary>
        public override void PropValueEdited(QUARONEX.LibGo.PropertyBag.PropBag.APropSpec spec)
        {
            recreateLabelCache();
        }

        protected void recreateLabelCache()
        {
            dictLabelCache.ReCreate();
        }

        /// <summary>
        /// A sizeFactor of zero or less returns the local box unchanged, with size 0 and a zero
        /// offset. Example: meter unit, SizeMeter 2, sizeFactor 1.5 gives size 3, and the box is
        /// expanded by (3,3,3).
        /// </summary>
        public BoundingBox GetAdjustedBoundingBox(ViewSettings activeView, DBoundingBox wbbox, float sizeFactor, out float size, out Vector3 offset)
        {
            BoundingBox bbox = session.Transform.getLocalFromWorld(activeView.vOrigin, wbbox);
            if (sizeFactor > 0f)
            {
                if (featureLayer.SizeUnit == SizeUnit.Meter)
                {
                    size = featureLayer.SizeMeter;
                }
                else if (featureLayer.SizeUnit == SizeUnit.Scene)
                {
                    // A scene-relative size scales with the loaded extent's longest side, in
                    // thousandths.
                    size = featureLayer.SizeScene * session.Transform.LoadedLocalExtentMaxLenThousands;
                }
                else
                {
                    // pixel
                    size = featureLayer.SizePixel * activeView.GetToPixelFactor(bbox);
                }
                size *= sizeFactor;
                offset = new Vector3(size, size, size);
                bbox = bbox.Expanded(ref offset);
            }
            else
            {
                size = 0f;
                offset = new Vector3(0f, 0f, 0f);
            }

            return bbox;
        }
    }
}
