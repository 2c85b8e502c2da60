/*
 * Turns a feature layer's line features into polyline buffers for the 3D view and supplies each
 * feature's extrusion width. PrepareFeatureEntryGeneration caches the layer's width expression in
 * a field, and GetExtrusionWidth reads that field later, so preparation must run before widths are
 * queried. ColumnChangeAffectsBuffer reports when an attribute edit makes the buffers stale
 * through that expression.
 */
namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;

public class LineFeatClassDrawable : BaseLinePolyFeatClassDrawable<
    Helpers.PolylineBuffer, LibGo.Vector.DLine>
{
    /// <summary>
    /// Resolved width expression; null unless the width mode is AttributeValues, and set only by
    /// PrepareFeatureEntryGeneration.
    /// </summary>
    protected LibViewer.Helpers.Expressions.GenericFieldCalculatorExpression<QUARONEX.LibGo.Data.Feature.FeatureRow, QUARONEX.LibGo.Data.Feature.FeatureRow, System.Data.DataColumn> extrusionWidthExpression;

    public LineFeatClassDrawable(View3DSession session, Layer.FeatureLayer featureLayer, LibGo.Vector.Extent aoiExtent)
        : base(session, featureLayer, aoiExtent)
    {
    }

    /// <summary>
    /// Lines are always drawn when neither height nor width extrusion is active; otherwise the
    /// layer's own line mode decides.
    /// </summary>
    public override Enums.DrawSymbolMode DrawLines =>
        featureLayer.ZValueModeExtrusion != Enums.ExtrusionHeightMode.Off ||
        featureLayer.ExtrusionWidthMode != Enums.ExtrusionWidthMode.Off
            ? featureLayer.DrawLinesMode
            : Enums.DrawSymbolMode.On;

    protected override bool ColumnChangeAffectsBuffer(LibGo.Collections.UniqueList<System.Data.DataColumn> columns)
    {
        if (base.ColumnChangeAffectsBuffer(columns))
            return true;

        // Only attribute-driven widths depend on columns, and a null column list counts as
        // affecting the buffer.
        if (featureLayer.ExtrusionWidthMode == Enums.ExtrusionWidthMode.AttributeValues)
        {
            if (featureLayer.extrusionWidthExpression != null &&
                (columns == null || featureLayer.extrusionWidthExpression.ReferencesColumn(columns)))
                return true;
        }

        return false;
    }

    protected override void PrepareFeatureEntryGeneration(ref bool expressionError)
    {
        base.PrepareFeatureEntryGeneration(ref expressionError);

        // Any other mode clears the cached expression, so one resolved under an earlier mode is
        // not reused.
        if (featureLayer.ExtrusionWidthMode == Enums.ExtrusionWidthMode.AttributeValues)
            extrusionWidthExpression = featureLayer.extrusionWidthExpression.GetExpression(ref expressionError);
        else
            extrusionWidthExpression = null;
    }

    protected override void UpdateBuffer(Helpers.PolylineBuffer buffer, LibGo.Data.Feature.FeatureRow feature)
    {
        // The geometry is cast to DPolyline, so a feature whose non-null geometry has another type
        // throws here.
        buffer.Update(session.Content, this, session.Transform, feature, (LibGo.Vector.DPolyline)feature.Geometry);
    }

    public void GetExtrusionWidth(LibGo.Data.Feature.FeatureRow feature, out float extrusionWidthMeter)
    {
        if (featureLayer.ExtrusionWidthMode == Enums.ExtrusionWidthMode.AttributeValues)
        {
            // An expression that is missing or was not resolved falls back to the layer's default
            // width.
            if (extrusionWidthExpression != null)
            {
                extrusionWidthMeter = extrusionWidthExpression.GetValueAsFloat(feature);
                // A NaN result is also replaced by the default, so a feature never gets a NaN
                // width.
                if (Double.IsNaN(extrusionWidthMeter))
                    extrusionWidthMeter = (float)featureLayer.DefaultExtrusionWidth;
            }
            else
                extrusionWidthMeter = (float)featureLayer.DefaultExtrusionWidth;
        }
        else
        {
            // Defaults mode gives every feature the layer default; Off or any other mode gives 0,
            // meaning no width extrusion.
            if (featureLayer.ExtrusionWidthMode == Enums.ExtrusionWidthMode.Defaults)
                extrusionWidthMeter = (float)featureLayer.DefaultExtrusionWidth;
            else
                extrusionWidthMeter = 0.0f;
        }
    }
}
