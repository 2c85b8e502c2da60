/*
 * Builds and labels the 3D content of one polyline feature. Update asks the line drawable for
 * heights, extrusion width and symbology, then creates one PolyBufferPart per line of the
 * geometry. Each part always gets a line mesh, may also get a buffered or extruded mesh, and may
 * get point symbols at the path vertices. EnumerateLabelPoints yields label positions spaced along
 * every line, or taken from the lines' own label points, optionally from the longest line only.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.SatelliteSceneSearch;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public class PolylineBuffer: PolyBuffer<DLine>
    {
        public void Update(DXContent content, LineFeatClassDrawable featClassDrawable,
                           GlobalCoordTransform transform, FeatureRow feature, DPolyline geometry)
        {
            // Update can run again on the same buffer; Dispose runs first, before Parts and
            // Disposables are replaced.
            Dispose();
            // The out arguments write straight into the inherited fields, so these values are
            // shared by every part built below.
            featClassDrawable.GetFeatureBaseHeightAndExtrusion(feature, geometry, out UseBaseHeight, out BaseHeight,
                                                               out OffsetHeight, out ExtrusionHeight);
            featClassDrawable.GetExtrusionWidth(feature, out ExtrusionWidthMeter);
            featClassDrawable.GetFeatureSymbology(feature, out var symbology, out var drawSymbol, out var sideColor,
                                                  out var topColor,
                                                  out var lineSymbol3D, out var drawSymbolMode, out LineRadius,
                                                  out LinesAreTransparent);
            // One part per line in the geometry; a geometry without lines leaves an empty Parts
            // array.
            Parts = new PolyBufferPart<DLine>[geometry.Lines.Length];
            for (int i = 0; i < Parts.Length; i++)
            {
                DLine line = geometry.Lines[i];
                var part = new PolyBufferPart<DLine>();
                part.Init(this, line, transform, out var worldOffsetTransform,
                          out var worldOffsetTransformMirror);
                // Extrusion height is converted from world Z to a local length once per part and
                // passed to the mesh, the line buffer and the point symbols, so all three agree.
                float localExtrusionH = transform.getLocalFromWorldZLen(ExtrusionHeight);
                // A mesh is only built when there is height to extrude or a positive width to
                // buffer; otherwise the part has only the line mesh.
                if (ExtrusionHeight != 0 || ExtrusionWidthMeter > 0)
                {
                    // Texture mapping for base and top counteracts vertical exaggeration: an
                    // exaggeration of 2 gives 0.5.
                    float baseAndTopTexMapping = 1.0f / transform.Exaggeration;
                    // The list is created only when the first mesh is built, so buffers without
                    // meshes never allocate it.
                    Disposables ??= [];
                    // Half the width is passed, so a 4 m width gives 2 m; the mesh buffers
                    // register their resources in Disposables.
                    part.PolyMesh = PolyBufferHelpers.CreateBufferedPolylineModelNode(
                        in part.Origin,
                        content, Disposables,
                        line,
                        !UseBaseHeight,
                        worldOffsetTransform, worldOffsetTransformMirror,
                        ExtrusionWidthMeter / 2, localExtrusionH, baseAndTopTexMapping, symbology
                    );
                }

                part.LineMesh = LineBuffer.CreateLineBuffer(content, part.Origin, !UseBaseHeight, worldOffsetTransform, worldOffsetTransformMirror,
                                                                  drawSymbolMode, localExtrusionH, line, lineSymbol3D, LineRadius);
                // Point symbols are only built when the symbology returned a symbol to draw.
                if (drawSymbol != null)
                {
                    var verts = PolyBufferHelpers.
                                CreatePathVertices(!UseBaseHeight, worldOffsetTransform, worldOffsetTransformMirror,
                                                   line);
                    part.PointSymbols = new(drawSymbol, verts, sideColor, topColor, localExtrusionH);
                }
                Parts[i] = part;
            }
        }

        public override IEnumerable<(DVector2 position, int segmentId, double segmentFactor,
                                     PolyBufferPart<DLine> part, DPath path)> EnumerateLabelPoints(
                                                     bool onlyOne, bool alongLines, double labelEvery)
        {
            if (alongLines)
            {
                foreach (var part in Parts)
                {
                    DLine line = part.Geometry;
                    // Spacing is at least a thousandth of the line length, so one line yields
                    // about 1000 points at most. For a 50000 length and labelEvery 10, dist is 50.
                    // onlyOne has no effect in this mode.
                    double dist = Math.Max(labelEvery, line.Length / 1000);
                    foreach (var pos in line.EnumeratePointsAlongPath(dist, dist))
                    {
                        yield return (pos.Position, pos.SegmentId, pos.SegmentFactor, part, line);
                    }
                }
            }
            else
            {
                var itParts = Parts;
                // With onlyOne and several lines, only the longest line is searched.
                if (onlyOne && Parts.Length > 1)
                {
                    //lets get the one with the longest path first and also calculate an appropriate element pos
                    itParts = [Parts.MaxBy(p => p.Geometry.Length)];
                }
                foreach (var part in itParts)
                {
                    foreach (var lPos in part.Geometry.EnumerateLabelPoints(onlyOne, 0))
                    {
                        // These points carry no segment data, so −1 is yielded for both segment id
                        // and segment factor.
                        yield return (lPos.Item1, -1, -1, part, part.Geometry);
                    }
                }
            }
        }
    }
}
