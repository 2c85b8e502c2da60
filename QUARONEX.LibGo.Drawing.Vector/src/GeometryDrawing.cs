/*
 * Renders vector geometries onto a GDI+ Graphics, using a DrawMapInfo for the map-to-pixel mapping
 * and a GdiSymbology for point symbols, line pens and fill brushes. Draw checks the geometry type
 * and calls the matching draw method, and compound types loop over their parts through the simpler
 * methods. Most draw methods first test against the visible extent widened by the symbol's size,
 * and line and ring outlines are handed the widened full extent for clipping. Helpers convert
 * points and rings between map and pixel space, where a null DrawMapInfo means only a Y flip, and
 * build GDI regions and clipped geometry sequences.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Immutable;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDI;
using System.Collections;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public static partial class GeometryDrawing
    {
        /// <summary>
        /// Ratio threshold for EnumerateClippedPathsIfBeneficial: a path is clipped only when its
        /// extent diagonal is more than this many times the clip extent diagonal. For example, a
        /// path diagonal of 1000 against a clip diagonal of 100 gives 10, so the path is clipped; a
        /// diagonal of 400 gives 4, so the path passes whole.
        /// </summary>
        const double clipLinesToExtent = 5;

        /// <summary>
        /// Each case casts to the concrete type that matches GeoType, so GeoType and the runtime
        /// type must agree or the cast throws. Types with no case are ignored without drawing
        /// anything.
        /// </summary>
        public static void Draw(DGeometry geo, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            switch (geo.GeoType)
            {
                case GeometryType.Point:
                    DrawPoint((DPoint)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.MultiPatch:
                    DrawMultiPatch((DMultiPatch)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.MultiPoint:
                    DrawMultiPoint((DMultiPoint)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.Polyline:
                    DrawPolyline((DPolyline)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.MultiPolygon:
                    DrawMultiPolygon((DMultiPolygon)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.SinglePolygon:
                    DrawSinglePolygon((DSinglePolygon)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.Line:
                    DrawLine((DLine)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.Ring:
                    DrawRing((DRing)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.Envelope:
                    DrawEnvelope((DEnvelope)geo, graphics, mapInfo, symb);
                    break;
                case GeometryType.GeometryCollection:
                    DrawGeometryCollection((DGeometryCollection)geo, graphics, mapInfo, symb);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Each member goes back through Draw, so nested collections recurse, and all members share
        /// one Graphics and one symbology.
        /// </summary>
        static void DrawGeometryCollection(DGeometryCollection geometryCollection, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            foreach (var dGeometry in geometryCollection.Geometries)
            {
                Draw(dGeometry, graphics, mapInfo, symb);
            }
        }

        /// <summary>
        /// Widens the chosen extent by MaxPointSymbolBorder cells on every side, so a point just
        /// outside the map whose symbol still reaches into view is not culled. For example, a
        /// border of 10 and a cell size of 2 grow each side by 20 map units. Without a point symbol
        /// the extent is returned as taken from mapInfo.
        /// </summary>
        public static Extent GetPointSymbolAdjustedExtent(DrawMapInfo mapInfo, GdiSymbology symb, bool useFullExtent)
        {
            var extent = useFullExtent ? mapInfo.FullExtent : mapInfo.Extent;
            if (symb.PointSymbol != null)
            {
                DVector2 cellSize = mapInfo.CellSize;
                double maxPointSymbolBorder = symb.PointSymbol.MaxPointSymbolBorder;
                extent.Min.X -= maxPointSymbolBorder * cellSize.X;
                extent.Max.X += maxPointSymbolBorder * cellSize.X;
                extent.Min.Y -= maxPointSymbolBorder * cellSize.Y;
                extent.Max.Y += maxPointSymbolBorder * cellSize.Y;
            }
            return extent;
        }

        /// <summary>
        /// Both extents grow by the same margin of dx cells, with dx = (int)(1.5 + pen width). For
        /// example, width 3 gives (int)4.5 = 4 cells, and width 0.4 gives 1 cell. If LinePen equals
        /// GdiMultiPen.Empty, both outputs are the map's extents unchanged.
        /// </summary>
        public static void GetLineSymbolAdjustedExtent(DrawMapInfo mapInfo, GdiSymbology symb, out Extent adjustedExtent,
            out Extent adjustedFullExtent)
        {
            adjustedExtent = mapInfo.Extent;
            adjustedFullExtent = mapInfo.FullExtent;
            if (symb.LinePen != GdiMultiPen.Empty)
            {
                DVector2 cellSize = mapInfo.CellSize;
                var dx = (int)(1.5f + symb.LinePen.Width); //this formula is prone to errors !
                adjustedExtent.Min.X -= dx * cellSize.X;
                adjustedExtent.Max.X += dx * cellSize.X;
                adjustedExtent.Min.Y -= dx * cellSize.Y;
                adjustedExtent.Max.Y += dx * cellSize.Y;
                adjustedFullExtent.Min.X -= dx * cellSize.X;
                adjustedFullExtent.Max.X += dx * cellSize.X;
                adjustedFullExtent.Min.Y -= dx * cellSize.Y;
                adjustedFullExtent.Max.Y += dx * cellSize.Y;
            }
        }

        /// <summary>
        /// The point is tested against the visible extent, widened for the symbol, rather than the
        /// full extent. Only points that pass are converted to fractional pixel coordinates and
        /// drawn. Without a point symbol nothing is drawn.
        /// </summary>
        public static void DrawPoint(DPoint point, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            if (symb.PointSymbol != null)
            {
                if (GetPointSymbolAdjustedExtent(mapInfo, symb, false).isPointInside(point.X, point.Y))
                {
                    double dPixelX;
                    double dPixelY;
                    mapInfo.MapToDPixel(point.X, point.Y, out dPixelX, out dPixelY);
                    symb.PointSymbol.DrawSymbol(graphics, (float)dPixelX, (float)dPixelY);
                }
            }
        }
        
        public static void DrawPoint(DVector2 point, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            if (symb.PointSymbol != null)
            {
                if (GetPointSymbolAdjustedExtent(mapInfo, symb, false).isPointInside(point.X, point.Y))
                {
                    double dPixelX;
                    double dPixelY;
                    mapInfo.MapToDPixel(point.X, point.Y, out dPixelX, out dPixelY);
                    symb.PointSymbol.DrawSymbol(graphics, (float)dPixelX, (float)dPixelY);
                }
            }
        }
        
        /// <summary>
        /// Forwards the point's Vec2 to the DVector2 overload below, so both point types share one
        /// rotation path.
        /// </summary>
        public static void DrawPoint(DPoint point, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb, float rotation)
        {
            DrawPoint(point.Vec2, graphics, mapInfo, symb, rotation);
        }

        public static void DrawPoint(DVector2 point, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb, float rotation)
        {
            if (symb.PointSymbol != null)
            {
                if (GetPointSymbolAdjustedExtent(mapInfo, symb, false).isPointInside(point.X, point.Y))
                {
                    double dPixelX;
                    double dPixelY;
                    mapInfo.MapToDPixel(point.X, point.Y, out dPixelX, out dPixelY);
                    // A rotation of exactly 0 uses the overload without rotation, and any other
                    // value passes the angle on.
                    if (rotation == 0)
                        symb.PointSymbol.DrawSymbol(graphics, (float)dPixelX, (float)dPixelY);
                    else
                        symb.PointSymbol.DrawSymbol(graphics, (float)dPixelX, (float)dPixelY, rotation);
                }
            }
        }

        // ReSharper disable once UnusedMember.Global
        public static Rectangle GetRectangle(Extent extent, DrawMapInfo mapInfo)
        {
            // The rectangle's top-left corner pairs Min.X with Max.Y. Width and height are the
            // pixel differences to the opposite corner, so they are positive only when pixel Y
            // grows as map Y falls.
            var x = mapInfo.MapToPixelX(extent.Min.X);
            var y = mapInfo.MapToPixelY(extent.Max.Y);
            var w = mapInfo.MapToPixelX(extent.Max.X);
            var h = mapInfo.MapToPixelY(extent.Min.Y);
            return new Rectangle(x, y, w - x, h - y);
        }

        /// <summary>
        /// The line is culled against the widened visible extent, then drawn open with no
        /// precomputed pixel points, using the widened full extent for clipping.
        /// </summary>
        public static void DrawLine(DLine line, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            GetLineSymbolAdjustedExtent(mapInfo, symb, out var mapWin, out Extent fullMapWin);
            Extent lineExtent = line.Extent;
            if (Extent.Intersects(ref mapWin, ref lineExtent))
                drawPathClippedIfBeneficial(false, line, null, fullMapWin, graphics, mapInfo, symb);
        }

        /// <summary>
        /// Same as DrawLine, except the ring is passed as closed so its outline is drawn as a
        /// closed figure.
        /// </summary>
        public static void DrawRing(DRing ring, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            GetLineSymbolAdjustedExtent(mapInfo, symb, out var mapWin, out Extent fullMapWin);
            Extent ringExtent = ring.Extent;
            if (Extent.Intersects(ref mapWin, ref ringExtent))
                drawPathClippedIfBeneficial(true, ring, null, fullMapWin, graphics, mapInfo, symb);
        }

        /// <summary>
        /// Clips a path to the extent and draws each piece with the line pen. The pen's pattern
        /// length is given in pixels. When the pattern is set and cells are not square, the path
        /// and the clip extent are first moved into pixel space. mapInfo is then cleared, so the
        /// pen takes the coordinates as pixels and the pattern length stays in pixels.
        /// </summary>
        static void drawPathClipped(bool closed, DPath path, Extent adjustedFullExtent, Graphics graphics,
            DrawMapInfo mapInfo, GdiSymbology symb)
        {
            double patLength = symb.LinePen.PatternLength;
            if (patLength > 0 && !mapInfo.HasQuadraticCellSize)
            {
                var mapPixTransform = new OffsetScaleTransform(
                    new DVector2(-mapInfo.Origin.X - 0.5 * mapInfo.CellSize.X, -mapInfo.Extent.Max.Y + 0.5 * mapInfo.CellSize.Y),
                    new DVector2(1.0 / mapInfo.CellSize.X, 1.0 / mapInfo.CellSize.Y));
                path = (DPath)path.CreateTransformed(mapPixTransform);
                var dExtFMin = mapPixTransform.Transform(adjustedFullExtent.Min);
                var dExtFMax = mapPixTransform.Transform(adjustedFullExtent.Max);
                adjustedFullExtent = new Extent(ref dExtFMin, ref dExtFMax);
                mapInfo = null;
            }
            else
                patLength *= mapInfo.CellSize.X;
            // Clipping can cut a ring into open pieces. A piece is drawn closed only if the
            // request was closed and the piece is still a DRing.
            foreach (var clippedPath in path.EnumerateClippedPaths(adjustedFullExtent, patLength))
                symb.LinePen.DrawPath(graphics, mapInfo, closed && clippedPath is DRing, clippedPath, null);
        }

        /// <summary>
        /// With five or more polygons, one bounding-box test can skip all of them at once. Smaller
        /// sets go straight to DrawSinglePolygon, which tests each polygon itself.
        /// </summary>
        public static void DrawMultiPolygon(DMultiPolygon polygon, Graphics graphics, DrawMapInfo mapInfo,
            GdiSymbology symb)
        {
            if (polygon.Polygons.Length >= 5)
            {
                GetLineSymbolAdjustedExtent(mapInfo, symb, out Extent adjustedExtent, out _);
                Extent polygonExtent = polygon.Extent;
                if (!Extent.Intersects(ref adjustedExtent, ref polygonExtent))
                    return;
            }
            foreach (var singlePolygon in polygon.Polygons)
                DrawSinglePolygon(singlePolygon, graphics, mapInfo, symb);
        }

        /// <summary>
        /// Fills the polygon and then outlines its rings, in one of two ways: a GDI Region when the
        /// settings prefer vector graphics, or a row-by-row scanline fill otherwise. Either way,
        /// nothing is drawn unless the polygon's extent meets the widened visible extent.
        /// </summary>
        public static void DrawSinglePolygon(DSinglePolygon exRing, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            GetLineSymbolAdjustedExtent(mapInfo, symb, out var mapWin, out Extent fullMapWin);
            Extent extent = exRing.Extent;
            if (Extent.Intersects(ref mapWin, ref extent))
            {
                // Vector mode builds one Region from the exterior ring minus the interior rings
                // and fills it once. It then outlines each ring that went into the region.
                if (symb.CurrentSettings.Flags.PreferVectorGraphics && symb.IsFilled)
                {
                    int x1, y1, x2, y2;
                    mapInfo.MapToPixel(extent.Min, out x1, out y1);
                    mapInfo.MapToPixel(extent.Max, out x2, out y2);
                    // After the swaps, x1,y1 is the smaller pixel corner. The brush origin is set
                    // there so that fill patterns are anchored to the polygon and not to the
                    // window.
                    MiscHelpers.SwapIfNec(ref x1, ref x2);
                    MiscHelpers.SwapIfNec(ref y1, ref y2);
                    symb.FillBrush.SetRenderingOrigin(graphics, x1, y1);
                    // Capacity covers the exterior ring plus every interior ring. Each ring's
                    // pixel points are kept and passed to the outline call, so the same conversion
                    // is not repeated.
                    var rings = new List<Tuple<DRing, PointF[]>>(exRing.InRings.Length + 1);
                    var pixTransRing = getPixelCoordinates(exRing.ExRing.Points, mapInfo);
                    rings.Add(new Tuple<DRing, PointF[]>(exRing.ExRing, pixTransRing));
                    var path = new GraphicsPath();
                    path.AddPolygon(pixTransRing);
                    var region = new Region(path);
                    // The region is built from the path, so the path can be disposed at once, and
                    // the same is done after each Exclude below.
                    path.Dispose();
                    foreach (var ring in exRing.InRings)
                    {
                        var ringExtent = ring.Extent;
                        // Interior rings outside the window are neither cut out of the region nor
                        // outlined.
                        if (Extent.Intersects(ref mapWin, ref ringExtent))
                        {
                            pixTransRing = getPixelCoordinates(ring.Points, mapInfo);
                            rings.Add(new Tuple<DRing, PointF[]>(ring, pixTransRing));
                            path = new GraphicsPath();
                            path.AddPolygon(pixTransRing);
                            region.Exclude(path);
                            path.Dispose();
                        }
                    }
                    // Fill comes before the outlines so that the outlines are drawn on top. The
                    // region is disposed only after both steps.
                    symb.FillBrush.FillRegion(graphics, region);
                    foreach (var tuple in rings)
                        drawPathClippedIfBeneficial(true, tuple.Item1, tuple.Item2, fullMapWin, graphics, mapInfo, symb);
                    region.Dispose();
                }
                else
                {
                    // Scanline mode: for each pixel row, find where the polygon's edges cross that
                    // row and fill the spans between pairs of crossings.
                    if (symb.IsFilled)
                    {
                        int mapPixRightX = mapInfo.Width; //egal ob über Borders hinaus gezeichnet wird, das ist eh pissegal...
                        int mapPixRightY = mapInfo.Height; //weils eh maskiert ist!
                        int mapPixX1, mapPixY1;
                        int mapPixX2, mapPixY2;
                        mapInfo.MapToPixel(extent.Min, out mapPixX1, out mapPixY1);
                        mapInfo.MapToPixel(extent.Max, out mapPixX2, out mapPixY2);
                        MiscHelpers.SwapIfNec(ref mapPixX1, ref mapPixX2);
                        MiscHelpers.SwapIfNec(ref mapPixY1, ref mapPixY2);
                        // The brush origin is set before clamping, so the pattern stays anchored
                        // at the polygon's real corner even when that corner is off-screen.
                        symb.FillBrush.SetRenderingOrigin(graphics, mapPixX1, mapPixY1);
                        // The scan range is clamped to the bitmap, from 0 to Width-1 and from 0 to
                        // Height-1.
                        if (mapPixX1 < 0)
                            mapPixX1 = 0;
                        if (mapPixY1 < 0)
                            mapPixY1 = 0;
                        if (mapPixX2 >= mapPixRightX)
                            mapPixX2 = mapPixRightX - 1;
                        if (mapPixY2 >= mapPixRightY)
                            mapPixY2 = mapPixRightY - 1;

                        // A polygon lying wholly beyond one side leaves an inverted range after
                        // clamping, and the fill is then skipped.
                        if (mapPixX2 - mapPixX1 >= 0 && mapPixY2 - mapPixY1 >= 0)
                        {
                            //calc polygon's intersections at horizontal lines and fill everything between pairs
                            var cuts = new List<double>(2);
                            for (int py = mapPixY1; py <= mapPixY2; py++)
                            {
                                cuts.Clear();
                                // Each pixel row py is turned back into a map Y, and the polygon
                                // reports the X values where its edges cross that Y.
                                var my = mapInfo.PixelToMapY(py);
                                var cutCount = exRing.getCutsAtY(ref cuts,
                                    my); //no cuts of horizontal lines with the polygon => we ignore this case
                                if (cutCount > 0)
                                {
                                    // After sorting, the cuts are joined in pairs. For example,
                                    // cuts 2, 8, 4, 6 become 2–4 and 6–8, which leaves a gap
                                    // between 4 and 6. With an odd count the last cut has no
                                    // partner and is left out.
                                    cuts.Sort();
                                    //nun paarweise verbinden: 0->1, 2->3, 4->5, ...
                                    for (int i = 1; i < cutCount; i += 2)
                                    {
                                        // Snaps a map X to a pixel edge at a half-integer. For
                                        // example, 10.3 gives Round(10.8) - 0.5 = 10.5, and 9.9
                                        // gives Round(10.4) - 0.5 = 9.5.
                                        var pixRight_min_1 = (float) (Math.Round(mapInfo.MapToDPixelX(cuts[i]) + 0.5) - 0.5);
                                        // A span whose right edge lies left of the bitmap is
                                        // skipped.
                                        if (pixRight_min_1 > -0.5)
                                        {
                                            var pixLeft = (float) (Math.Round(mapInfo.MapToDPixelX(cuts[i - 1]) + 0.5) - 0.5);
                                            // Cuts are sorted, so once a left edge lies past the
                                            // right border, every later span does too, and the
                                            // loop stops.
                                            if (pixLeft > mapPixRightX)
                                                break;
                                            if (pixLeft < -0.5)
                                                pixLeft = -0.5f;
                                            if (pixRight_min_1 > mapPixRightX)
                                                pixRight_min_1 = mapPixRightX;
                                            // The rectangle runs from py - 0.5 with height 1, so
                                            // it covers exactly pixel row py.
                                            symb.FillBrush.FillRectangle(graphics, pixLeft, py -0.5f, pixRight_min_1 - pixLeft, 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Outlines come after the fill. The exterior ring needs no further window test
                    // because the polygon extent has already passed one, while each interior ring
                    // is tested on its own.
                    drawPathClippedIfBeneficial(true, exRing.ExRing, null, fullMapWin, graphics, mapInfo, symb);
                    if (exRing.InRings.Length > 0)
                    {
                        foreach (var in_ring in exRing.InRings)
                        {
                            var inRingExtent = in_ring.Extent;
                            if (Extent.Intersects(ref mapWin, ref inRingExtent))
                                drawPathClippedIfBeneficial(true, in_ring, null, fullMapWin, graphics, mapInfo, symb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same five-part threshold as DrawMultiPolygon. Below it, each DrawLine does its
        /// own culling.
        /// </summary>
        public static void DrawPolyline(DPolyline polyline, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            if (polyline.Lines.Length >= 5) //heavy optimization...
            {
                GetLineSymbolAdjustedExtent(mapInfo, symb, out Extent adjustedExtent, out _);
                Extent polylineExtent = polyline.Extent;
                if (!Extent.Intersects(ref adjustedExtent, ref polylineExtent))
                    return;
            }

            foreach (var line in polyline.Lines)
                DrawLine(line, graphics, mapInfo, symb);
        }

        public static void DrawMultiPatch(DMultiPatch multiPatch, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            // Only the widened visible extent is used for culling; the full extent is discarded.
            GetLineSymbolAdjustedExtent(mapInfo, symb, out var mapWin, out Extent _); //ignore opt extent for hugely complicated geometries (i dont want to rasterize a shader into the bitmap at symbol borders...)
            Extent multiPatchExtent = multiPatch.Extent;
            if (Extent.Intersects(ref mapWin, ref multiPatchExtent))
            {
                #region draw multipatch as it is - or not
                int vertcount = multiPatch.verts.Length;
                var multiPatchVertices = multiPatch.verts;
                var multiPatchIndices = multiPatch.indices;

                // A default (uninitialized) index array means the vertices are read as plain
                // triangles, three consecutive vertices each. Otherwise each group of three
                // indices picks one triangle's corners.
                if (multiPatchIndices.IsDefault)
                {
                    for (int i = 0; i < vertcount; i += 3)
                    {
                        DrawTriangle(
                            multiPatchVertices[i + 0],
                            multiPatchVertices[i + 1],
                            multiPatchVertices[i + 2],
                            graphics, mapInfo, symb);
                    }
                }
                else
                {
                    for (int i = 0; i < multiPatchIndices.Length; i += 3)
                    {
                        DrawTriangle(
                            multiPatchVertices[multiPatchIndices[i + 0]],
                            multiPatchVertices[multiPatchIndices[i + 1]],
                            multiPatchVertices[multiPatchIndices[i + 2]],
                            graphics, mapInfo, symb);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Draws a triangle from X and Y only; Z is ignored. The fourth point repeats the first to
        /// close the figure. The brush origin is the first vertex truncated to whole pixels, then
        /// the fill is drawn, then the pen outlines the same points.
        /// </summary>
        public static void DrawTriangle(DVector3 a, DVector3 b, DVector3 c, Graphics graphics, DrawMapInfo mapInfo, GdiSymbology symb)
        {
            var points = new PointF[4];
            points[0] = new PointF((float)mapInfo.MapToDPixelX(a.X), (float)mapInfo.MapToDPixelY(a.Y));
            points[1] = new PointF((float)mapInfo.MapToDPixelX(b.X), (float)mapInfo.MapToDPixelY(b.Y));
            points[2] = new PointF((float)mapInfo.MapToDPixelX(c.X), (float)mapInfo.MapToDPixelY(c.Y));
            points[3] = points[0];
            if (symb.IsFilled)
            {
                var x = (int)points[0].X;
                var y = (int)points[0].Y;
                symb.FillBrush.SetRenderingOrigin(graphics, x, y);
                symb.FillBrush.FillPolygon(graphics, points);
            }
            symb.LinePen.DrawRing(graphics, mapInfo, points);
        }

        /// <summary>
        /// With mapInfo the point maps to fractional pixels. Without it, the point is taken as
        /// pixels with Y negated, for example (3, 4) becomes (3, -4).
        /// </summary>
        public static PointF getPixelCoordinate(DVector2 pnt, DrawMapInfo mapInfo)
        {
            if (mapInfo != null)
                return new PointF((float)mapInfo.MapToDPixelX(pnt.X), (float)mapInfo.MapToDPixelY(pnt.Y));
            return new PointF((float)pnt.X, (float)-pnt.Y);
        }

        /// <summary>
        /// Inverse of getPixelCoordinate: with no mapInfo, (3, -4) comes back as (3, 4).
        /// </summary>
        public static DVector2 getMapCoordinate(PointF pnt, DrawMapInfo mapInfo)
        {
            if (mapInfo != null)
                return new DVector2(mapInfo.DPixelToMapX(pnt.X), mapInfo.DPixelToMapY(pnt.Y));
            return new DVector2(pnt.X, -pnt.Y);
        }

        public static DVector2 getMapCoordinate(Point pnt, DrawMapInfo mapInfo)
        {
            if (mapInfo != null)
                return new DVector2(mapInfo.DPixelToMapX(pnt.X), mapInfo.DPixelToMapY(pnt.Y));
            return new DVector2(pnt.X, -pnt.Y);
        }
        
        /// <summary>
        /// Batch form of getPixelCoordinate that returns a new array of the same length. The
        /// mapInfo check is done once, outside the loop.
        /// </summary>
        public static PointF[] getPixelCoordinates(ImmutableArray<DVector2> pnts, DrawMapInfo mapInfo)
        {
            var pts = new PointF[pnts.Length];
            if (mapInfo != null)
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    var p = pnts[i];
                    pts[i] =
                        new PointF((float)mapInfo.MapToDPixelX(p.X), (float)mapInfo.MapToDPixelY(p.Y));
                }
            }
            else
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    var p = pnts[i];
                    pts[i] =
                        new PointF((float)p.X, (float)-p.Y);
                }
            }
            return pts;
        }

        /// <summary>
        /// For MapInfo==null, this only flips the Y axis.
        /// </summary>
        /// <returns>Never returns null. </returns>
        public static DPath getMapCoordinates(bool closed, PointF[] transformedPoints, DrawMapInfo mapInfo)
        {
            // Inverse of getPixelCoordinates. The result is a DRing when closed and a DLine
            // otherwise. It carries the map's SpatRef, or null when there is no mapInfo.
            var pnts = new ImmutableArrayFixedSizeBuilder<DVector2>(transformedPoints.Length);
            ISpatRef spatRef;
            if (mapInfo != null)
            {
                spatRef = mapInfo.SpatRef;
                for (int i = 0; i < pnts.Length; i++)
                {
                    var p = transformedPoints[i];
                    pnts[i] = mapInfo.DPixelToMap(p.X, p.Y);
                }
            }
            else
            {
                spatRef = null;
                for (int i = 0; i < pnts.Length; i++)
                {
                    var p = transformedPoints[i];
                    pnts[i] = new DVector2(p.X, -p.Y);
                }
            }
            return closed ? new DRing(pnts.MoveToImmutable(), spatRef) : new DLine(pnts.MoveToImmutable(), spatRef);
        }

        /// <summary>
        /// Starts from the first polygon's region and unions in each of the others. An empty
        /// Polygons array makes the first index throw.
        /// </summary>
        public static Region getRegion(DMultiPolygon multiPolygon, DrawMapInfo mapInfo)
        {
            var r = getRegion(multiPolygon.Polygons[0], mapInfo);
            for (int i = 1; i < multiPolygon.Polygons.Length; i++)
                r.Union(getRegion(multiPolygon.Polygons[i], mapInfo));
            return r;
        }

        /// <summary>
        /// The region is the exterior ring minus every interior ring. Unlike DrawSinglePolygon,
        /// interior rings here are not tested against any extent.
        /// </summary>
        public static Region getRegion(DSinglePolygon singlePolygon, DrawMapInfo mapInfo)
        {
            var r = new Region(getRing(singlePolygon.ExRing, mapInfo));
            foreach (var ring in singlePolygon.InRings)
                r.Exclude(getRing(ring, mapInfo));
            return r;
        }

        /// <summary>
        /// Returns a new GraphicsPath holding the ring in pixel space. The caller owns it.
        /// </summary>
        public static GraphicsPath getRing(DRing ring, DrawMapInfo mapInfo)
        {
            var p = new GraphicsPath();
            p.AddPolygon(getPixelCoordinates(ring.Points, mapInfo));
            return p;
        }

        /// <summary>
        /// Clips the geometry to this extent. May return partial duplicates of points lying on the extent's border.
        /// </summary>
        /// <remarks>Does not perform any tests on the geometry type. If the geometry is a polygon, the result must not necessarily be closed any more.</remarks>
        public static IEnumerable<DGeometry> EnumerateClippedGeometry(DGeometry geometry, Extent clipExtent, double patternLength)
        {
            // Polylines are split line by line into clipped pieces. A single polygon comes out
            // whole, or not at all, depending on its exterior ring. Any other type is returned
            // unchanged.
            var isComplex = false;
            var pline = geometry as DPolyline;
            if (pline != null)
            {
                isComplex = true;
                foreach (var line in pline.Lines)
                    foreach (var clippedPath in line.EnumerateClippedPaths(clipExtent, patternLength))
                        yield return clippedPath;
            }
            else
            {
                var poly = geometry as DSinglePolygon;
                if (poly != null)
                {
                    isComplex = true;
                    // With a pattern length of 0 the polygon is always returned. Otherwise it is
                    // returned only if clipping its exterior ring yields at least one piece, and
                    // Count() runs that clipping in full just to check.
                    if (patternLength == 0 || poly.ExRing
                            .EnumerateClippedPaths(clipExtent, patternLength)
                            .Count() > 0)
                    {
                        yield return poly;
                    }
                }
            }

            // isComplex is set only for the two handled types. A polygon that has been dropped
            // still does not fall through to be returned here.
            if (!isComplex)
                yield return geometry;
        }

        public static IEnumerable<DPath> EnumerateClippedPathsIfBeneficial(DPath path, Extent clipExtent, double patternLength)
        {
            // Clips only when the path is far larger than the clip extent, as set by
            // clipLinesToExtent, and otherwise wraps the path as a one-item sequence. A zero clip
            // diagonal gives an infinite ratio and so clips, while both diagonals being zero gives
            // NaN and returns the path unchanged.
            if (path.Extent.Diag.Length()/clipExtent.Diag.Length() > clipLinesToExtent)
                return path.EnumerateClippedPaths(clipExtent, patternLength);
            return path.FromSingleItem();
        }
    }
}
