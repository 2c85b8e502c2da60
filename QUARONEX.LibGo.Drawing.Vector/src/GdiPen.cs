/*
 * Draws vector geometry with GDI+ using two kinds of pen. GdiSimplePen strokes pixel coordinates
 * directly. GdiPointSymbolPen places point symbols along a path or at its ends, can rotate them to
 * follow the path, and can cut their areas out of the clip. Every pen method shares by-reference
 * caches with its caller: the map-space path, its pixel coordinates, and the clip saved before the
 * first exclusion. Whichever pen needs one of these first fills it in. Point symbols come from
 * font glyphs or images, prepared once for DPI and transparency, and GdiMultiPointSymbol stacks
 * several of them around one anchor and measures how far they reach under any rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Base for pens that draw one geometry. path, transformedPoints and oldClip are passed by
    /// reference so that a value computed by one pen is reused by the next pen drawing the same
    /// shape; null means not yet computed.
    /// </summary>
    public abstract class GdiSinglePen
    {
        public abstract void DrawPath(Graphics graphics, DrawMapInfo mapInfo, bool closed, ref DPath path, 
            ref PointF[] transformedPoints, ref Cached<Region> oldClip);
        public abstract void DrawRectangle(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip);
        public abstract void DrawEllipse(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip);
        public abstract void DrawLine(Graphics graphics, DrawMapInfo mapInfo, int x1, int y1, int x2, int y2, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip);
        public abstract void DrawLine(Graphics graphics, DrawMapInfo mapInfo, float x1, float y1, float x2, float y2, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip);
    }

    /// <summary>
    /// Strokes with one GDI+ pen; of the shared caches, only DrawPath reads or fills
    /// transformedPoints.
    /// </summary>
    public sealed class GdiSimplePen : GdiSinglePen
    {
        public readonly Pen Pen;
        public GdiSimplePen(Pen pen)
        {
            Pen = pen;
        }

        /// <summary>
        /// Converts the map path to pixels only if no earlier pen has done so, storing the result
        /// back through the ref so later pens skip the conversion; fewer than two points draws
        /// nothing.
        /// </summary>
        public override void DrawPath(Graphics graphics, DrawMapInfo mapInfo, bool closed, ref DPath path, 
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            try
            {
                if (transformedPoints == null)
                {
                    transformedPoints = GeometryDrawing.getPixelCoordinates(path.Points, mapInfo);
                }
                if (transformedPoints != null && transformedPoints.Length > 1)
                {
                    if (closed)
                    {
                        graphics.DrawPolygon(Pen, transformedPoints);
                    }
                    else
                    {
                        graphics.DrawLines(Pen, transformedPoints);
                    }
                }
            }
            catch
            {
                // When drawing throws and both caps are anchor or custom caps (LineCap values
                // above NoAnchor), the shape is drawn twice with a clone: first with only the
                // start cap replaced by Round, then with only the end cap replaced, so each draw
                // keeps just one original cap. Any other failure is rethrown.
                if (transformedPoints != null
                    && Pen.StartCap > LineCap.NoAnchor && Pen.EndCap > LineCap.NoAnchor)
                {
                    // The clone leaves the shared Pen unchanged and is disposed after both passes.
                    using (Pen clone = (Pen)Pen.Clone())
                    {
                        clone.StartCap = LineCap.Round;

                        if (closed)
                        {
                            graphics.DrawPolygon(clone, transformedPoints);
                        }
                        else
                        {
                            graphics.DrawLines(clone, transformedPoints);
                        }

                        clone.StartCap = Pen.StartCap;
                        clone.EndCap = LineCap.Round;
                        if (closed)
                        {
                            graphics.DrawPolygon(clone, transformedPoints);
                        }
                        else
                        {
                            graphics.DrawLines(clone, transformedPoints);
                        }
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Draws the pixel rectangle directly; path and the other caches are neither read nor
        /// filled.
        /// </summary>
        public override void DrawRectangle(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            graphics.DrawRectangle(Pen, x, y, w, h);
        }

        public override void DrawEllipse(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            graphics.DrawEllipse(Pen, x, y, w, h);
        }

        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, int x1, int y1, int x2, int y2, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            graphics.DrawLine(Pen, x1, y1, x2, y2);
        }

        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, float x1, float y1, float x2, float y2, 
            ref DPath path, ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            graphics.DrawLine(Pen, x1, y1, x2, y2);
        }
    }

    public sealed partial class GdiPointSymbolPen : GdiSinglePen
    {
        public readonly GdiMultiPointSymbol PointSymbol;
        /// <summary>
        /// Spacing and start offset in pixels; DrawPath multiplies them by the cell size to step
        /// along the path in map units.
        /// </summary>
        public readonly float PointSymbolDistance;
        public readonly float PointSymbolOffset;

        /// <summary>
        /// When either flag is set, symbols go only at the chosen end points and the spacing values
        /// are not used.
        /// </summary>
        public readonly bool AnchorStart;
        public readonly bool AnchorEnd;

        /// <summary>
        /// Selects the direction computer in DrawPath; a mode matched by none of its branches
        /// leaves symbols unrotated.
        /// </summary>
        public readonly PathDirectionComputationMode RotateSymbolMode;


        /// <summary>
        /// With ClipLine the symbols are drawn and their rectangles, widened by ClipBorder pixels
        /// on each side, are then removed from the clip.
        /// </summary>
        public readonly bool ClipLine;
        public readonly float ClipBorder;

        /// <summary>
        /// Farthest reach of the symbol from its anchor in pixels, zero without a symbol; it widens
        /// the visible extent and is the length given to the advanced direction computer.
        /// </summary>
        private readonly float width;
        public GdiPointSymbolPen(GdiMultiPointSymbol pointSymbol, float pointSymbolDistance, float pointSymbolOffset, bool anchorStart, bool anchorEnd, PathDirectionComputationMode rotateSymbolMode, bool clipLine, float clipBorder)
        {
            PointSymbol = pointSymbol;
            PointSymbolDistance = pointSymbolDistance;
            PointSymbolOffset = pointSymbolOffset;
            AnchorStart = anchorStart;
            AnchorEnd = anchorEnd;
            RotateSymbolMode = rotateSymbolMode;
            ClipLine = clipLine;
            ClipBorder = clipBorder;

            width = PointSymbol?.MaxPointSymbolBorder ?? 0;
        }

        /// <summary>
        /// Works in map units: picks the visible extent, a direction computer and the positions to
        /// mark, then either draws each symbol through DrawPoint or, with ClipLine, draws them and
        /// collects their outlines for a clip exclusion.
        /// </summary>
        public override void DrawPath(Graphics graphics, DrawMapInfo mapInfo, bool closed, ref DPath path,
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            if (PointSymbol == null)
            {
                return;
            }

            double cellSizeX = 0;
            Extent extent = default;
            // Without map info there is no extent to test, so every position is drawn and one unit
            // counts as one pixel.
            bool ignoreExtent = true;
            DPath usedPath = path;
            bool pathNeedUpdate = true;

            if (mapInfo != null)
            {
                extent = mapInfo.Extent;
                ignoreExtent = false;

                // With non-square cells a pixel length converts differently along X and Y. So the
                // extent and path are shifted by the origin and half a cell and scaled by the
                // inverse cell sizes into index coordinates, where one unit is one cell in both
                // axes.
                if (!mapInfo.HasQuadraticCellSize)
                {
                    OffsetScaleTransform transform = new OffsetScaleTransform(new DVector2( 
                            -mapInfo.Origin.X-0.5*mapInfo.CellSize.X, -mapInfo.Extent.Max.Y+0.5*mapInfo.CellSize.Y),
                        new DVector2(1/mapInfo.CellSize.X, 1/mapInfo.CellSize.Y));
                    DVector2 min = transform.Transform(extent.Min);
                    DVector2 max = transform.Transform(extent.Max);
                    extent = new Extent(ref min, ref max);

                    usedPath = (DPath)usedPath?.CreateTransformed(transform);
                    // Clearing mapInfo makes every later GeometryDrawing call here receive null
                    // map info; pathNeedUpdate stays false so the caller's path is never replaced
                    // by index coordinates.
                    mapInfo = null;
                    pathNeedUpdate = false;

                    cellSizeX = 1; // No cell adjustment required because we are in index coordinate system!
                }
                else
                {
                    cellSizeX = mapInfo.CellSize.X;
                }

                // Widens the extent by the symbol reach in map units, so a symbol anchored just
                // outside the view whose body reaches into it is still drawn; e.g. a reach of 13
                // px at 0.5 units per cell expands it by 6.5.
                extent.Expand(width*cellSizeX);
            }
            else
            {
                cellSizeX = 1;
            }

            // The advanced computer receives the symbol reach in map units; the upright modes wrap
            // a simple or advanced computer.
            IDirectionComputer directionComputer = null;
            if (RotateSymbolMode == PathDirectionComputationMode.Advanced)
            {
                directionComputer = new AdvancedDirectionComputer(width * cellSizeX);
            }
            else if (RotateSymbolMode == PathDirectionComputationMode.Simple)
            {
                directionComputer = new SimpleDirectionComputer();
            }
            else if (RotateSymbolMode == PathDirectionComputationMode.AdvancedUpright)
            {
                directionComputer = new UprightDirectionComputer(new AdvancedDirectionComputer(width * cellSizeX));
            }
            else if (RotateSymbolMode == PathDirectionComputationMode.SimpleUpright)
            {
                directionComputer = new UprightDirectionComputer(new SimpleDirectionComputer());
            }

            // Reached when no map path is available: it is rebuilt from the cached pixel points
            // and, outside the index-coordinate case, stored back so later pens reuse it.
            if (usedPath == null)
            {
                // Transform to map coordinate system (symbols will be rotated afterwards)
                usedPath = GeometryDrawing.getMapCoordinates(closed, transformedPoints, mapInfo);

                if (pathNeedUpdate)
                {
                    path = usedPath;
                }
            }

            IEnumerable<SegmentPosition> pathEnumerator;
            if (AnchorStart || AnchorEnd)
            {
                // Only draw symbol at end nodes:
                List<SegmentPosition> anchors = new List<SegmentPosition>(2);

                if (AnchorStart)
                {
                    // The start anchor lies at factor 0 of the first segment.
                    anchors.Add(new SegmentPosition() { Position = usedPath.StartPoint, SegmentFactor = 0, SegmentId = 0 });
                }

                if (AnchorEnd)
                {
                    // The last segment of an n-point path has index n - 2 (0 for a two-point
                    // line), and the end point lies at its factor 1.
                    anchors.Add(new SegmentPosition() { Position = usedPath.EndPoint, SegmentFactor = 1, SegmentId = usedPath.PointCount - 2 });
                }

                pathEnumerator = anchors;
            }
            else
            {
                // Pixel offset and spacing become map units; e.g. a spacing of 20 px with a cell
                // size of 2 puts a symbol every 40 units.
                pathEnumerator = usedPath.EnumeratePointsAlongPath(PointSymbolOffset * cellSizeX, PointSymbolDistance * cellSizeX);
            }

            if (ClipLine)
            {
                // We don't want to design the polyline if symbols are present!
                GraphicsPath usedPointGraphicsPath = null;

                // The combined symbol rectangle at the origin, grown by ClipBorder on every side,
                // is the area each symbol cuts from the clip.
                RectangleF pointRect = PointSymbol.GetDrawRect(0, 0);
                pointRect.X -= ClipBorder;
                pointRect.Y -= ClipBorder;
                pointRect.Width += 2 * ClipBorder;
                pointRect.Height += 2 * ClipBorder;
                // One buffer serves every position. All five entries are rewritten each time, so
                // the previous rotation does not carry over, and the fifth repeats the first to
                // close the polygon.
                PointF[] gdiTmpPoints = new PointF[5];
                foreach (SegmentPosition pathSegment in pathEnumerator)
                {
                    SegmentPosition pos = pathSegment;
                    if (ignoreExtent || extent.isPointInside(ref pos.Position))
                    {
                        PointF pixel = GeometryDrawing.getPixelCoordinate(pos.Position, mapInfo);
                        gdiTmpPoints[0] = new PointF(pixel.X + pointRect.X, pixel.Y + pointRect.Y);
                        gdiTmpPoints[1] = new PointF(pixel.X + pointRect.X + pointRect.Width, pixel.Y + pointRect.Y);
                        gdiTmpPoints[2] = new PointF(pixel.X + pointRect.X + pointRect.Width, pixel.Y + pointRect.Y + pointRect.Height);
                        gdiTmpPoints[3] = new PointF(pixel.X + pointRect.X, pixel.Y + pointRect.Y + pointRect.Height);
                        gdiTmpPoints[4] = gdiTmpPoints[0];

                        float rotation = 0;
                        if (directionComputer != null)
                        {
                            // The azimuth of the computed direction plus 270 degrees is the GDI+
                            // rotation. Rotation stays 0 only without a direction computer, which
                            // takes the unrotated draw below.
                            rotation = 270 + (float)GeometryHelpers.GetAzimuth(
                                directionComputer.ComputeDirection(usedPath, pos.SegmentId, pos.Position));
                        }

                        if (rotation == 0)
                        {
                            PointSymbol.DrawSymbol(graphics, pixel.X, pixel.Y);
                        }
                        else
                        {
                            PointSymbol.DrawSymbol(graphics, pixel.X, pixel.Y, rotation);

                            // transform gdiTmpPoints:
                            Matrix matrix = new Matrix();
                            // Rotates the clip rectangle about the same anchor by the same angle
                            // as the symbol, so the excluded area matches what was drawn.
                            matrix.RotateAt(rotation, new PointF(pixel.X, pixel.Y));
                            matrix.TransformPoints(gdiTmpPoints);
                        }

                        if (usedPointGraphicsPath == null)
                        {
                            // Winding fill makes overlapping rectangles of neighbouring symbols
                            // form one union instead of cancelling where they overlap.
                            usedPointGraphicsPath = new GraphicsPath(FillMode.Winding);
                        }
                        usedPointGraphicsPath.AddPolygon(gdiTmpPoints);
                    }
                }
                if (usedPointGraphicsPath != null)
                {
                    // Only the clip from before the first exclusion is saved; later pens sharing
                    // oldClip keep that value, so the caller can restore the original clip once.
                    if (oldClip == null)
                    {
                        oldClip = new Cached<Region>(graphics.Clip);
                    }

                    // The exclusion comes after the symbols are drawn, so it leaves them intact
                    // and only keeps later drawing on this Graphics out of the symbol areas.
                    graphics.ExcludeClip(new Region(usedPointGraphicsPath));
                }
            }
            else
            {
                foreach (SegmentPosition pathSegment in pathEnumerator)
                {
                    DrawPoint(graphics, mapInfo, ignoreExtent, extent, usedPath, pathSegment.Position, pathSegment.SegmentId, directionComputer);
                }
            }
        }

        /// <summary>
        /// Draws one symbol if its position lies inside the extent, converting and rotating it as
        /// the clipped branch of DrawPath does, but without collecting an outline.
        /// </summary>
        private void DrawPoint(Graphics graphics, DrawMapInfo mapInfo, 
            bool ignoreExtent, Extent extent, DPath usedPath, DVector2 position, int segId, IDirectionComputer directionComputer)
        {
            if (ignoreExtent || extent.isPointInside(ref position))
            {
                float rotation = 0;

                PointF pixel = GeometryDrawing.getPixelCoordinate(position, mapInfo);

                if (directionComputer != null)
                {
                    rotation = 270 + (float)GeometryHelpers.GetAzimuth(
                        directionComputer.ComputeDirection(usedPath, segId, position));
                }

                if (rotation == 0)
                {
                    PointSymbol.DrawSymbol(graphics, pixel.X, pixel.Y);
                }
                else
                {
                    PointSymbol.DrawSymbol(graphics, pixel.X, pixel.Y, rotation);
                }
            }
        }

        public override void DrawRectangle(Graphics graphics, DrawMapInfo mapInfo, int x, int y, int w, int h, ref DPath path, 
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            // Only when the caller has no path, builds a closed ring from the pixel rectangle's
            // corners converted to map coordinates, with the first corner repeated as the fifth
            // point; it is written back through the ref for later pens.
            if (path == null)
            {
                ImmutableArrayFixedSizeBuilder<DVector2> points = new ImmutableArrayFixedSizeBuilder<DVector2>(5);
                points[0] = GeometryDrawing.getMapCoordinate(new Point(x, y), mapInfo);
                points[1] = GeometryDrawing.getMapCoordinate(new Point(x+w, y), mapInfo);
                points[2] = GeometryDrawing.getMapCoordinate(new Point(x+w, y+h), mapInfo);
                points[3] = GeometryDrawing.getMapCoordinate(new Point(x, y+h), mapInfo);
                points[4] = points[0];
                path = new DRing(points.MoveToImmutable(), mapInfo?.SpatRef);
            }

            DrawPath(graphics, mapInfo, true, ref path, ref transformedPoints, ref oldClip);
        }

        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, int x1, int y1, int x2, int y2, ref DPath path,
            ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            if (path == null)
            {
                // A two-point map line from the pixel end points, created only when no path was
                // passed in.
                path = new DLine(System.Collections.Immutable.ImmutableArray.Create(
                    GeometryDrawing.getMapCoordinate(new Point(x1, y1), mapInfo),
                    GeometryDrawing.getMapCoordinate(new Point(x2, y2), mapInfo)
                ), mapInfo?.SpatRef);
            }

            DrawPath(graphics, mapInfo, false, ref path, ref transformedPoints, ref oldClip);
        }

        public override void DrawLine(Graphics graphics, DrawMapInfo mapInfo, float x1, float y1, float x2, float y2, ref DPath path,
             ref PointF[] transformedPoints, ref Cached<Region> oldClip)
        {
            if (path == null)
            {
                path = new DLine(System.Collections.Immutable.ImmutableArray.Create(
                    GeometryDrawing.getMapCoordinate(new PointF(x1, y1), mapInfo),
                    GeometryDrawing.getMapCoordinate(new PointF(x2, y2), mapInfo)
                ), mapInfo?.SpatRef);
            }

            DrawPath(graphics, mapInfo, false, ref path, ref transformedPoints, ref oldClip);
        }
    }

    /// <summary>
    /// Base for one symbol drawn at an anchor pixel. GetDrawRect returns the pixel area it covers
    /// when drawn at (x, y), which is used for clipping and for the group bounds.
    /// </summary>
    public abstract class GdiPointSymbol
    {
        public abstract void DrawSymbol(Graphics graphics, float x, float y);

        public abstract RectangleF GetDrawRect(float x, float y);
    }

    public sealed class GdiFontPointSymbol : GdiPointSymbol
    {
        public readonly Brush Brush;
        public readonly float OffsetX;
        public readonly float OffsetY;

	    private readonly GraphicsPath graphicsPath;
        private readonly RectangleF bounds;

        public GdiFontPointSymbol(FontPointSymbol pointSymbol, SymbolSettings settings, float transparency)
        {
		    // Converts the point size to pixels at the target DPI; e.g. 12 pt at 96 DPI gives 16
		    // px.
		    float fontSize = pointSymbol.FontSize * settings.DPI / 72.0f; 
            // transparency is a percentage; e.g. 25 gives 0.75, scaling a font alpha of 255 to
            // 191.
            float alpha = (100f - transparency) / 100.0f;

            Brush = new SolidBrush(Color.FromArgb((int)(alpha * pointSymbol.FontColor.A), pointSymbol.FontColor));
		    
			// GraphicsPath: bessere Kontrolle über Zeichengröße
			graphicsPath = new GraphicsPath(FillMode.Winding);
						
			// The glyph is added as an outline at the origin so its ink bounds can be measured and
			// filled exactly, rather than a text layout box.
			graphicsPath.AddString(pointSymbol.Character.ToString(),pointSymbol.FontFamily.FontFamily, (int)pointSymbol.FontStyle, fontSize, new PointF(0, 0), StringFormat.GenericDefault);
			// The bounds may start away from the origin because of side bearing and ascent;
			// DrawSymbol cancels that shift.
			bounds = graphicsPath.GetBounds();

			// HotSpotX is a fraction of the width from the left, HotSpotY a fraction of the height
			// from the bottom; e.g. bounds 10 by 20 with hotspot (0.5, 0.5) give offsets (5, 10),
			// centring the glyph on the anchor.
			OffsetX = pointSymbol.HotSpotX * bounds.Width;
			OffsetY = (1.0f - pointSymbol.HotSpotY) * bounds.Height;

		}

		public override void DrawSymbol(Graphics graphics, float x, float y)
		{
			// Save the matrix state
			Matrix state = graphics.Transform;
			try
			{
			    // Subtracting bounds.X and bounds.Y puts the ink box's top-left corner at (x -
			    // OffsetX, y - OffsetY). The translation is prepended, so it also holds inside the
			    // rotation set up by GdiMultiPointSymbol.
			    graphics.TranslateTransform(x - bounds.X - OffsetX, y - bounds.Y - OffsetY);
			
				graphics.FillPath(Brush, graphicsPath);
			}
			finally
			{
				// Reset the matrix
				graphics.Transform = state;
			}
		}

		public override RectangleF GetDrawRect(float x, float y)
		{
			// Matches the ink box placed by DrawSymbol.
			return new RectangleF(x - OffsetX, y - OffsetY, bounds.Width, bounds.Height);
		}
	}

    /// <summary>
    /// Draws the character as text in a pixel-sized font, positioned by the measured string size
    /// instead of glyph outline bounds.
    /// </summary>
    public sealed class GdiFontPointSymbolOld : GdiPointSymbol
    {
        public readonly string String;
        public readonly Font Font;
        public readonly Brush Brush;
        public readonly float OffsetX;
        public readonly float OffsetY;

        private readonly float sizeX;
        private readonly float sizeY;

        public GdiFontPointSymbolOld(FontPointSymbol pointSymbol, SymbolSettings settings, float transparency)
        {
            float fontSize = pointSymbol.FontSize * settings.DPI / 72f;

            String = pointSymbol.Character.ToString();
            Font = new Font(pointSymbol.FontFamily.FontFamily, fontSize, pointSymbol.FontStyle, GraphicsUnit.Pixel);

            float alpha = (100f - transparency) / 100.0f;
            Brush = new SolidBrush(Color.FromArgb((int)(alpha * pointSymbol.FontColor.A), pointSymbol.FontColor));

            // The measured layout size serves both for the hotspot offsets and as the draw
            // rectangle.
            SizeF size = GdiStringMeasurer.MeasureString(String, Font);

            OffsetX = pointSymbol.HotSpotX * size.Width;
            OffsetY = (1.0f - pointSymbol.HotSpotY) * size.Height;

            sizeX = size.Width;
            sizeY = size.Height;
        }

        public override void DrawSymbol(Graphics graphics, float x, float y)
        {
            graphics.DrawString(String, Font, Brush, x - OffsetX, y - OffsetY);
        }

        public override RectangleF GetDrawRect(float x, float y)
        {
            return new RectangleF(x - OffsetX, y - OffsetY, sizeX, sizeY);
        }
    }

    public abstract class GdiImagePointSymbol : GdiPointSymbol
    {
        /// <summary>
        /// Prepares an image symbol once. Bitmaps are converted, resampled to the DPI-scaled size
        /// and given their transparency in advance when needed. Other image types keep their source
        /// and get transparency at draw time.
        /// </summary>
        public static GdiImagePointSymbol Create(ImagePointSymbol pointSymbol, SymbolSettings settings, float transparency)
        {
            Image image = pointSymbol.Image.Image;
            GraphicsUnit srcUnit = GraphicsUnit.Pixel;

            // The source bounds start half a pixel earlier so whole edge pixels are sampled when
            // pixel centres lie on integer coordinates.
            RectangleF imageRect = image.GetBounds(ref srcUnit);
            imageRect.X -= 0.5f;
            imageRect.Y -= 0.5f;
            RectangleF srcRect = imageRect;

            Image drawBitmap;

            // Symbol sizes are given at 96 DPI; e.g. width 20 at 144 DPI becomes ceil(1.5 * 20) =
            // 30 px.
            float DPI_Scale = settings.DPI / 96.0f;

            int sizeX = (int)Math.Ceiling(DPI_Scale * pointSymbol.Width);
            int sizeY = (int)Math.Ceiling(DPI_Scale * pointSymbol.Height);
            // Offsets put the hotspot on the anchor, with HotSpotY counted from the bottom, plus
            // half a pixel; e.g. size 30 with HotSpotX 0.5 gives -14.5.
            float offsetX = -pointSymbol.HotSpotX * sizeX + 0.5f;
            float offsetY = -(1.0f - pointSymbol.HotSpotY) * sizeY + 0.5f;

            // Tue Transparency:
            float opacity = (100f - transparency) / 100.0f;
            if (image is Bitmap originalBitmap)
            {
                // Resamples only when the target size differs from the image, the target has fewer
                // than 65536 pixels (255 by 256 qualifies, 256 by 256 does not), and settings
                // allow it.
                bool needResize = (pointSymbol.Image.Width != sizeX || pointSymbol.Image.Height != sizeY)
                    && sizeX * sizeY < 65536  && !settings.Flags.DoNotResampleSymbolImages;
                bool useStreamWorkAround = false;

                const System.Drawing.Imaging.PixelFormat opacityPixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppPArgb;
                System.Drawing.Imaging.PixelFormat symbolPixelFormat;

                // True for every pixel format except the two opaque RGB ones.
                bool hasNewFileAlpha = image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb
                                       && image.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                
                // Fully opaque at native size: the image is used as is when resampling is
                // disabled, otherwise converted to premultiplied 32-bit ARGB, and the helper
                // reports whether the stream workaround applies.
                if (opacity == 1 && !needResize)
                {
                    symbolPixelFormat = opacityPixelFormat;
                    if (settings.Flags.DoNotResampleSymbolImages)
                    {
                        drawBitmap = image;
                    }
                    else
                    {
                        drawBitmap =
                            Data.GDI.BitmapHelpers.ConvertToPixelFormat(image,
                                symbolPixelFormat, out useStreamWorkAround);
                    }
                }
                else
                {
                    // transparency requires recreation anyway, therefore always use 32 bit format:
                    if (opacity != 1)
                    {
                        hasNewFileAlpha = true;
                        symbolPixelFormat = opacityPixelFormat;
                    }
                    else
                    {
                        symbolPixelFormat = opacityPixelFormat;
                    }

                    if (needResize)
                    {
                        // The new bitmap takes the target size when resizing and the image size
                        // otherwise; the -0.5 origin matches the half-pixel source shift.
                        imageRect = new RectangleF(-0.5f, -0.5f, sizeX, sizeY);
                    }
                    else
                    {
                        imageRect = new RectangleF(-0.5f, -0.5f, pointSymbol.Image.Width, pointSymbol.Image.Height);
                    }

                    // Just recreate in 32 bit mode if transparency not 100%:
                    useStreamWorkAround = true;

                    // From here imageRect describes the prepared bitmap and becomes the source
                    // rectangle for later draws.
                    drawBitmap = new Bitmap((int)imageRect.Width, (int)imageRect.Height, symbolPixelFormat);
                    using (var g = Graphics.FromImage(drawBitmap))
                    {
                         g.PixelOffsetMode = PixelOffsetMode.None;
                         g.InterpolationMode = InterpolationMode.Bilinear;

                        if (opacity != 1)
                        {
                            // Identity except the alpha entry, which multiplies each pixel's alpha
                            // by opacity.
                            float[][] colorMatrixElements = {
                                new[] {1f, 0f, 0f, 0f, 0},
                                new[] {0f, 1f, 0f, 0f, 0},
                                new[] {0f, 0f, 1f, 0f, 0},
                                new[] {0f, 0f, 0f, opacity, 0},
                                new[] {0f, 0f, 0f, 0f, 1f},
                            };
                            ColorMatrix matrix = new ColorMatrix(colorMatrixElements);
                            var attributes = new ImageAttributes();
                            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Default);
                            // GDI+ takes three destination points: upper-left, upper-right and
                            // lower-left.
                            PointF[] points = new PointF[3];
                            points[0] = imageRect.Location;
                            points[1] = points[0];
                            points[1].X += imageRect.Width;
                            points[2] = points[0];
                            points[2].Y += imageRect.Height;
                            g.DrawImage(image, points, srcRect, srcUnit, attributes);
                        }
                        else
                        {
                            g.DrawImage(image, imageRect, srcRect, srcUnit);
                        }   
                    }
                    srcUnit = GraphicsUnit.Pixel;
                }

                // Replaces the bitmap with a stream-backed copy and disposes the intermediate one.
                // In the branch that reuses the source image the flag stays false, so that image
                // is not disposed here.
                if (useStreamWorkAround && settings.Flags.UseBitmapStreamWorkAround)
                {
                    // GDI+ has many issues with transparency and timestamps: http://support.microsoft.com/kb/831419/en-us
                    // 1. Clone the Image object, which creates a new time stamp
                    // 2. Create a new Bitmap object from the new Image object
                    // 3. Dispose the old Image clone
                    var drawBitmapClone = Data.GDI.BitmapHelpers.CreateBitmapWithStreamFromImage(drawBitmap, 
                        hasNewFileAlpha);
                    drawBitmap.Dispose();
                    drawBitmap = drawBitmapClone;
                }

                return new SimpleGdiImagePointSymbol(drawBitmap, imageRect, srcUnit, offsetX, offsetY, sizeX, sizeY);
            }
            else
            {
                // Non-bitmap images are kept unchanged, so opacity is applied by a color matrix on
                // every draw.
                if (opacity != 1.0)
                {
                    return new TransparentGdiImagePointSymbol(image, imageRect, srcUnit, offsetX, offsetY, sizeX, sizeY, opacity);
                }
                else
                {
                    return new SimpleGdiImagePointSymbol(image, imageRect, srcUnit, offsetX, offsetY, sizeX, sizeY);
                }
            }
        }

        /// <summary>
        /// The image to draw, either the source or a prepared copy; imageRect is its source
        /// rectangle in srcUnit.
        /// </summary>
        public readonly Image Bitmap;
        protected readonly RectangleF imageRect;
        protected readonly GraphicsUnit srcUnit;
        public readonly float OffsetX;
        public readonly float OffsetY;

        protected readonly int sizeX;
        protected readonly int sizeY;

        protected GdiImagePointSymbol(Image bitmap, RectangleF imageRect, GraphicsUnit srcUnit, float offsetX, float offsetY, int sizeX, int sizeY)
        {
            Bitmap = bitmap;
            this.imageRect = imageRect;
            this.srcUnit = srcUnit;
            OffsetX = offsetX;
            OffsetY = offsetY;

            this.sizeX = sizeX;
            this.sizeY = sizeY;
        }

        /// <summary>
        /// Snaps the top-left corner to a whole pixel minus half a pixel, matching the half-pixel
        /// source shift, and uses the DPI-scaled size, so fractional anchors land on whole pixels.
        /// </summary>
        public sealed override RectangleF GetDrawRect(float x, float y)
        {
            return new RectangleF(-0.5f + Helpers.Round.Int(OffsetX + x), -0.5f + Helpers.Round.Int(OffsetY + y), 
                sizeX, sizeY);
        }
    }

    public sealed class SimpleGdiImagePointSymbol : GdiImagePointSymbol
    {
        public SimpleGdiImagePointSymbol(Image bitmap, RectangleF imageRect, GraphicsUnit srcUnit, float offsetX, float offsetY, int sizeX, int sizeY)
            : base(bitmap, imageRect, srcUnit, offsetX, offsetY, sizeX, sizeY)
        {
        }

        public override void DrawSymbol(Graphics graphics, float x, float y)
        {
            // Bilinear interpolation is set on the caller's Graphics and left in place.
            graphics.InterpolationMode = InterpolationMode.Bilinear;
            RectangleF rect = GetDrawRect(x, y);
            // Scales the source rectangle into the snapped destination rectangle.
            graphics.DrawImage(Bitmap, rect, imageRect, srcUnit);
        }
    }

    public sealed class TransparentGdiImagePointSymbol : GdiImagePointSymbol
    {
        private readonly System.Drawing.Imaging.ImageAttributes iaAlphaBlend;

        /// <summary>
        /// Reused by every draw; each call rewrites all three points.
        /// </summary>
        private readonly PointF[] points = new PointF[3];

        public TransparentGdiImagePointSymbol(Image bitmap, RectangleF imageRect, GraphicsUnit srcUnit, float offsetX, float offsetY, int sizeX, int sizeY, float alpha)
            : base(bitmap, imageRect, srcUnit, offsetX, offsetY, sizeX, sizeY)
        {
            float[][] colorMatrixElements = {
                                               new float[] {1,  0,  0,  0, 0},
                                               new float[] {0,  1,  0,  0, 0},
                                               new float[] {0,  0,  1,  0, 0},
                                               new float[] {0,  0,  0, alpha, 0},
                                               new float[] {0, 0, 0, 0, 1}
                                            };

            System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix(colorMatrixElements);
            iaAlphaBlend = new System.Drawing.Imaging.ImageAttributes();
            iaAlphaBlend.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Default);
        }

        public override void DrawSymbol(Graphics graphics, float x, float y)
        {
            graphics.InterpolationMode = InterpolationMode.Bilinear;
            // The same snapped corner as GetDrawRect, given as the three destination points that
            // DrawImage needs when image attributes are passed.
            points[0] = new PointF(-0.5f + Helpers.Round.Int(OffsetX + x), -0.5f + Helpers.Round.Int(OffsetY + y));
            points[1] = points[0];
            points[1].X += sizeX;
            points[2] = points[0];
            points[2].Y += sizeY;
            graphics.DrawImage(Bitmap, points, imageRect, srcUnit, iaAlphaBlend);
        }
    }


    /// <summary>
    /// Symbols sharing one anchor, drawn in array order so later members paint over earlier ones.
    /// </summary>
    public sealed class GdiMultiPointSymbol : IEnumerable<GdiPointSymbol>
    {
        private readonly GdiPointSymbol[] pointSymbols;

        /// <summary>
        /// Union of all members' rectangles at anchor (0, 0).
        /// </summary>
        public readonly RectangleF DrawRect;

        /// <summary>
        /// Pixel radius around the anchor that contains the whole group under any rotation.
        /// </summary>
        public readonly int MaxPointSymbolBorder;

        internal GdiMultiPointSymbol(params GdiPointSymbol[] pointSymbols)
        {
            this.pointSymbols = pointSymbols;
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            foreach (GdiPointSymbol pointSymbol in this.pointSymbols)
            {
                RectangleF rect = pointSymbol.GetDrawRect(0,0);

                minX = Math.Min(minX, rect.X);
                minY = Math.Min(minY, rect.Y);

                maxX = Math.Max(maxX, rect.X + rect.Width);
                maxY = Math.Max(maxY, rect.Y + rect.Height);
            }

            DrawRect = new RectangleF(minX, minY, maxX - minX, maxY - minY);

            // Takes the distance from the anchor to each of the four corners, since a rotated
            // group sweeps a circle reaching its farthest corner; e.g. DrawRect (-10, -5, 20, 10)
            // has all corners about 11.18 away, giving 12 + 1 = 13.
            DVector2 point = new DVector2(DrawRect.X, DrawRect.Y);
            double length = point.Length();

            point.X += DrawRect.Width;

            length = System.Math.Max(length, point.Length());

            point.Y += DrawRect.Height;

            length = System.Math.Max(length, point.Length());

            point.X = DrawRect.X;

            length = System.Math.Max(length, point.Length());

            MaxPointSymbolBorder = (int) System.Math.Ceiling(length)+1;
        }

        public IEnumerator<GdiPointSymbol> GetEnumerator()
        {
            foreach (GdiPointSymbol pointSymbol in pointSymbols)
            {
                yield return pointSymbol;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void DrawSymbol(Graphics graphics, float x, float y)
        {
            foreach (GdiPointSymbol pointSymbol in pointSymbols)
            {
                pointSymbol.DrawSymbol(graphics, x, y);
            }
        }

        /// <summary>
        /// Rotates in degrees about the anchor by translating there first and drawing each member
        /// at the origin; the previous transform is restored even if a member throws.
        /// </summary>
        public void DrawSymbol(Graphics graphics, float x, float y, float rotation)
        {
            Matrix state = graphics.Transform;
            try
            {
                graphics.TranslateTransform(x, y);
                graphics.RotateTransform(rotation);

                foreach (GdiPointSymbol pointSymbol in pointSymbols)
                {
                    pointSymbol.DrawSymbol(graphics, 0, 0);
                }
            }
            finally
            {
                // Reset the matrix
                graphics.Transform = state;
            }
        }

        /// <summary>
        /// RectangleF is a value type, so offsetting the copy leaves DrawRect unchanged.
        /// </summary>
        public RectangleF GetDrawRect(float x, float y)
        {
            RectangleF baseRect = DrawRect;
            baseRect.Offset(x, y);
            return baseRect;
        }
    }
}
