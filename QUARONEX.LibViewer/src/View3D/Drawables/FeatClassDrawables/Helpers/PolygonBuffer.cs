/*
 * Builds the renderable content for one polygon feature. It reads heights, extrusion, top-material
 * alignment and symbology from the drawable, then splits the geometry into one or more parts, each
 * with its own origin. For each part it builds a polygon mesh, a line buffer and, when the
 * symbology has one, point symbols, all in coordinates local to that origin. It also yields label
 * positions, either spaced along ring outlines or taken as label points of the part geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public class PolygonBuffer : PolyBuffer<DMultiPolygon>
{
    public void Update(DXContent content, PolygonFeatClassDrawable featClassDrawable, GlobalCoordTransform transform, FeatureRow feature, DMultiPolygon geometry)
    {
        // Earlier parts are disposed first, so a repeated Update replaces the content instead of
        // adding to it.
        Dispose();
        featClassDrawable.GetFeatureBaseHeightAndExtrusion(feature, geometry, out UseBaseHeight, out BaseHeight, out OffsetHeight,
            out ExtrusionHeight);
        ExtrusionWidthMeter = 0;
		featClassDrawable.GetTopMaterialAlignment(feature, out bool alignTopMaterial, out float additionalTopMaterialRotation);
		featClassDrawable.GetFeatureSymbology(feature, out Symbology featureSymb, out MultiPointSymbol3DResource pointSymbol, out Vector3 pointColorFacOut, out Vector3 pointColorBias, out LineSymbol3D lineSymb, out DrawSymbolMode drawMode, out LineRadius, out LinesAreTransparent);

        // A single part is used when there is one polygon or when the average number of points per
        // path, by integer division, is below 10. For example, 24 points over 4 paths gives 6, so
        // one part. Otherwise each polygon becomes a part with its own origin.
        if (geometry.Polygons.Length == 1 || geometry.PointCount / geometry.EnumeratePaths().Count() < 10)
        {
            Parts = new PolyBufferPart<DMultiPolygon>[1];
        }
        else
        {
            Parts = new PolyBufferPart<DMultiPolygon>[geometry.Polygons.Length];
        }
        for (var i = 0; i < Parts.Length; i++)
        {
            DMultiPolygon geo;
            if (Parts.Length == 1)
            {
                geo = geometry;
            }
            else
            {
                geo = new DMultiPolygon(geometry.Polygons[i]);
            }
            var polyBufferPart = new PolyBufferPart<DMultiPolygon>();
            // Init sets the part's origin and returns the transforms relative to it, which all the
            // mesh builders below depend on.
            polyBufferPart.Init(this, geo, transform, out OffsetScaleTransform transform2D, out OffsetScaleTransform3D transform3D);
            // The extrusion is converted into local Z; the inverse of the exaggeration turns local
            // heights back into meters for wall texturing.
            var localExtrusionHeight = transform.getLocalFromWorldZLen(ExtrusionHeight);
            var localHeightToMeter = 1 / transform.Exaggeration;
            // A single disposables list is created when none exists and is shared by all parts.
            if (Disposables == null)
            {
	            Disposables = new SimpleDisposablesList();
            }

            // Vertex heights are used exactly when the feature has no base height.
            polyBufferPart.PolyMesh = PolyBufferHelpers.CreatePolygonModelNode(
                polyBufferPart.Origin,
                content,
                Disposables,
                geo,
                !UseBaseHeight,
                transform2D,
                transform3D,
                localExtrusionHeight,
                localHeightToMeter,
                featureSymb,
                alignTopMaterial,
                additionalTopMaterialRotation);

            polyBufferPart.LineMesh = LineBuffer.CreateLineBuffer(
                content,
                polyBufferPart.Origin,
                !UseBaseHeight,
                transform2D,
                transform3D,
                drawMode,
                localExtrusionHeight,
                geo,
                lineSymb,
                LineRadius
            );

            // Point symbols are placed at every vertex of the part.
            if (pointSymbol != null)
            {
	            var vertices = PolyBufferHelpers.CreatePathVertices(!UseBaseHeight, transform2D, transform3D, geo);
                polyBufferPart.PointSymbols = new PointSymbolBuffer(pointSymbol, vertices, pointColorFacOut, pointColorBias, localExtrusionHeight);
            }
            Parts[i] = polyBufferPart;
        }
    }

    /// <summary>
    /// Along lines, labels are spaced along every ring of every part; the spacing is at least a
    /// thousandth of the ring's length, so a ring of length 50000 with labelEvery 10 gets spacing
    /// 50. onlyOne is not used in this branch.
    /// </summary>
    public override IEnumerable<(DVector2 position, int segmentId, double segmentFactor, PolyBufferPart<DMultiPolygon> part, DPath path)> EnumerateLabelPoints(bool onlyOne, bool alongLines, double labelEvery)
    {
        if (alongLines)
        {
	        foreach (var part in Parts)
	        {
		        foreach (var polygon in part.Geometry.Polygons)
		        {
			        var exRing = polygon.ExRing;
			        var labelEveryMeter = Math.Max(labelEvery, exRing.Length / 1000);
					foreach (var segmentPosition in exRing.EnumeratePointsAlongPath(labelEveryMeter, labelEveryMeter))
					{
						yield return (segmentPosition.Position, segmentPosition.SegmentId, segmentPosition.SegmentFactor, part, exRing);
					}

					foreach (var ring in polygon.InRings)
					{
						labelEveryMeter = Math.Max(labelEvery, ring.Length / 1000);
						foreach (var segmentPosition in ring.EnumeratePointsAlongPath(labelEveryMeter, labelEveryMeter))
						{
							yield return (segmentPosition.Position, segmentPosition.SegmentId, segmentPosition.SegmentFactor, part, ring);
						}
					}
				}
			}
		}
		else
		{
			// Otherwise labels come from the part geometry's own label points, and with onlyOne
			// only the part of largest area is used. Segment values of −1 and a null path mark
			// these as not placed along a path.
			var parts = Parts;
			if (onlyOne && Parts.Length > 1)
			{
				parts = [Parts.MaxBy(p => p.Geometry.Area)];
			}
			foreach (var part in parts)
			{
				foreach (var (pos, _, _) in part.Geometry.EnumerateLabelPoints(onlyOne, 0))
				{
					yield return (pos, -1, -1, part, null);
				}
			}
		}
	}
}
