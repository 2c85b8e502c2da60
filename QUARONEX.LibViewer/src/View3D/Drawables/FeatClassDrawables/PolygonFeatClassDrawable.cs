/*
 * Draws polygon features as buffers built from each row's multipolygon, and adds top-material
 * rotation to the line and polygon base. PrepareFeatureEntryGeneration fetches the layer's
 * rotation expression into a field, which GetTopMaterialAlignment then evaluates for each feature.
 * ColumnChangeAffectsBuffer decides whether edited columns force a buffer rebuild, and it also
 * counts the columns that the rotation expression reads.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.Helpers.Expressions;
using System.Data;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    public class PolygonFeatClassDrawable: BaseLinePolyFeatClassDrawable<PolygonBuffer, DMultiPolygon>
    {
        protected GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn> topMaterialRotationExpression;


        public PolygonFeatClassDrawable(View3DSession session, FeatureLayer featureLayer, Extent aoiExtent): base(session, featureLayer, aoiExtent)
        {
        }


        /// <summary>
        /// A null column list counts as all columns changed, so a rebuild is needed whenever
        /// attribute-driven rotation is on and an expression exists.
        /// </summary>
        protected override bool ColumnChangeAffectsBuffer(UniqueList<DataColumn> columns)
        {
            bool changeAffectsBuffer = base.ColumnChangeAffectsBuffer(columns);

            if (!changeAffectsBuffer)
            {
                var alignTopMaterialMode = featureLayer.AlignTopMaterialMode;
                if (alignTopMaterialMode == AlignTopMaterialMode.AttributeValues || alignTopMaterialMode == AlignTopMaterialMode.FirstSegmentAndAttribute)
                    changeAffectsBuffer = featureLayer.topMaterialRotationExpression != null
                        && (columns is null || featureLayer.topMaterialRotationExpression.ReferencesColumn(columns));
            }

            return changeAffectsBuffer;
        }

        protected override void PrepareFeatureEntryGeneration(ref bool expressionError)
        {
            base.PrepareFeatureEntryGeneration(ref expressionError);

            // This must run before GetTopMaterialAlignment; if the field stays null, that method
            // uses zero rotation.
            topMaterialRotationExpression = featureLayer.topMaterialRotationExpression.GetExpression(ref expressionError);
        }

        protected override void UpdateBuffer(PolygonBuffer buffer, FeatureRow feature)
        {
            // The cast requires every row of this class to hold a DMultiPolygon geometry.
            buffer.Update(session.Content, this, session.Transform, feature, (DMultiPolygon)feature.Geometry);
        }

        public void GetTopMaterialAlignment(FeatureRow feature, out bool alignTopMaterialToFirstSegement, out float additionalTopMaterialRotation)
        {
            var alignTopMaterialMode = featureLayer.AlignTopMaterialMode;
            alignTopMaterialToFirstSegement = alignTopMaterialMode == AlignTopMaterialMode.FirstSegment || alignTopMaterialMode == AlignTopMaterialMode.FirstSegmentAndAttribute;

            // Example: FirstSegmentAndAttribute gives alignment true plus the expression value,
            // while FirstSegment gives true and rotation 0.
            if ((alignTopMaterialMode == AlignTopMaterialMode.AttributeValues || alignTopMaterialMode == AlignTopMaterialMode.FirstSegmentAndAttribute) && topMaterialRotationExpression != null)
            {
                additionalTopMaterialRotation = topMaterialRotationExpression.GetValueAsFloat(feature);

                // A NaN becomes zero, the same as when no expression applies.
                if (float.IsNaN(additionalTopMaterialRotation))
                    additionalTopMaterialRotation = 0.0f;
            }
            else
                additionalTopMaterialRotation = 0.0f;
        }
    }
}
