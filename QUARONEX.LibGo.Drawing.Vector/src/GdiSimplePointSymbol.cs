/*
 * Turns a SimplePointSymbol description into a drawable GDI+ symbol, with the Create factory
 * choosing a circle, rectangle, regular polygon or cross subclass by symbol type. The shared
 * constructor scales sizes by DPI, builds the brush and pen, rounds sizes down to even integers
 * and precomputes offsets that put the hot spot on the drawing point. GetDrawRect and every
 * DrawSymbol round the point plus those offsets to the same integer origin, so the reported
 * rectangle lines up with the drawn pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public abstract class GdiSimplePointSymbol : GdiPointSymbol
    {
        public static GdiSimplePointSymbol Create(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
        {
            // Any other symbol type throws, so a new enum value also needs a subclass and a case
            // here.
            switch (pointSymbol.SymbolType)
            {
                case SimplePointSymbolType.Circle:
                    return new GdiCirclePointSymbol(pointSymbol, settings, transparency);
                case SimplePointSymbolType.Rectangle:
                    return new GdiRectanglePointSymbol(pointSymbol, settings, transparency);
                case SimplePointSymbolType.RegularPolygon:
                    return new GdiRegularPolygonPointSymbol(pointSymbol, settings, transparency);
                case SimplePointSymbolType.Cross:
                    return new GdiCrossPointSymbol(pointSymbol, settings, transparency);
                default:
                    throw new System.Exception("SimplePointSymbolType not implemented");
            }
        }

        public readonly SimplePointSymbolType SymbolType;
        public readonly int VertexCount;
        public readonly float SymbolWidth;
        public readonly float SymbolHeight;
        public readonly GdiFillBrush FillBrush;
        public readonly GdiMultiPen LinePen;
        public readonly float HotSpotX;
        public readonly float HotSpotY;
        public readonly int SymbolWidthInt;
        public readonly int SymbolHeightInt;
        public readonly float OffsetX;
        public readonly float OffsetY;
        /// <summary>
        /// Half the pen width, never below 0.5, used to pad the symbol box on each side so the
        /// outline's outer half falls inside the reported rectangle.
        /// </summary>
        private readonly float halfLineWidth;

        protected GdiSimplePointSymbol(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
        {
            // Sizes are scaled relative to 96 DPI; for example, DPI 144 gives a factor of 1.5.
            float dpiFactor = settings.DPI / 96f;

            SymbolType = pointSymbol.SymbolType;
            SymbolWidth = pointSymbol.SymbolWidth * dpiFactor;
            SymbolHeight = pointSymbol.SymbolHeight * dpiFactor;
            FillBrush = pointSymbol.FillBrush.GetGdiBrush(settings, transparency);
            LinePen = pointSymbol.LinePen.GetGdiMultiPen(settings, transparency);
            halfLineWidth = Math.Max(0.5f, LinePen.Width / 2);
            VertexCount = pointSymbol.VertexCount;
            HotSpotX = pointSymbol.HotSpotX;
            HotSpotY = pointSymbol.HotSpotY;
            // The cast binds before the division, so this truncates to an even number: width 7.5
            // gives (int)7.5 = 7, 7/2 = 3, 3*2 = 6.
            SymbolWidthInt = (int)SymbolWidth / 2 * 2;
            SymbolHeightInt = (int)SymbolHeight / 2 * 2;
            //Offsets are negated when calculating center. Likewise for hot spots.
            OffsetX = halfLineWidth - (pointSymbol.HotSpotX * (SymbolWidthInt + 2F * halfLineWidth));
            // Y uses 1 - HotSpotY, so the hot spot is measured from the bottom: HotSpotY 0 gives
            // -(SymbolHeightInt + halfLineWidth), and the padded box's bottom edge lands on y.
            OffsetY = halfLineWidth - ((1F - pointSymbol.HotSpotY) * (SymbolHeightInt + 2F * halfLineWidth));
        }

        public override System.Drawing.RectangleF GetDrawRect(float x, float y)
        {
            //Must ensure rectange is even to avoid misalignment with anti-aliasing. Test with Portable Maps application or Immersive Map.
            int origin_x = Round.Int(x + OffsetX);
            int origin_y = Round.Int(y + OffsetY);
            // The even-sized shape at the rounded origin, grown by halfLineWidth on every side.
            return new System.Drawing.RectangleF(origin_x - halfLineWidth, origin_y - halfLineWidth, SymbolWidthInt + 2F * halfLineWidth, SymbolHeightInt + 2F * halfLineWidth);
        }

        private sealed class GdiCirclePointSymbol : GdiSimplePointSymbol
        {
            public GdiCirclePointSymbol(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
                : base(pointSymbol, settings, transparency)
            { }

            public override void DrawSymbol(System.Drawing.Graphics graphics, float x, float y)
            {
                //Must ensure rectange is even to avoid misalignment with anti-aliasing. Test with Portable Maps application or Immersive Map.
                int origin_x = Round.Int(x + OffsetX);
                int origin_y = Round.Int(y + OffsetY);

                // A null brush means outline only, and a pen width of 0 skips the outline.
                if (FillBrush != null)
                {
                    FillBrush.SetRenderingOrigin(graphics, origin_x, origin_y);
                    // The fill reaches half a unit past the outline's path on every side and is
                    // painted first, so the stroke lies over its edge.
                    FillBrush.FillEllipse(graphics, origin_x - 0.5f, origin_y - 0.5f, SymbolWidthInt + 1, SymbolHeightInt + 1);
                }
                if (LinePen.Width > 0)
                {
                    LinePen.DrawEllipse(graphics, null, origin_x, origin_y, SymbolWidthInt, SymbolHeightInt);
                }
            }
        }

        private sealed class GdiRectanglePointSymbol : GdiSimplePointSymbol
        {
            public GdiRectanglePointSymbol(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
                : base(pointSymbol, settings, transparency)
            { }

            public override void DrawSymbol(System.Drawing.Graphics graphics, float x, float y)
            {
                //Must ensure rectange is even to avoid misalignment with anti-aliasing. Test with Portable Maps application or Immersive Map.
                int origin_x = Round.Int(x + OffsetX);
                int origin_y = Round.Int(y + OffsetY);

                if (FillBrush != null)
                {
                    FillBrush.SetRenderingOrigin(graphics, origin_x, origin_y);
                    // Same half-unit fill margin as the circle, with the outline drawn over it
                    // afterwards.
                    FillBrush.FillRectangle(graphics, origin_x - 0.5f, origin_y - 0.5f, SymbolWidthInt + 1, SymbolHeightInt + 1);
                }
                if (LinePen.Width > 0)
                {
                    LinePen.DrawRectangle(graphics, null, origin_x, origin_y, SymbolWidthInt, SymbolHeightInt);
                }
            }
        }

        private sealed class GdiRegularPolygonPointSymbol : GdiSimplePointSymbol
        {
            public GdiRegularPolygonPointSymbol(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
                : base(pointSymbol, settings, transparency)
            { }

            public override void DrawSymbol(System.Drawing.Graphics graphics, float x, float y)
            {
                //Must ensure rectange is even to avoid misalignment with anti-aliasing. Test with Portable Maps application or Immersive Map.
                int origin_x = Round.Int(x + OffsetX);
                int origin_y = Round.Int(y + OffsetY);

                // Both centre coordinates and the radius are taken from half of SymbolWidthInt.
                var center = new PointF(origin_x + (SymbolWidthInt / 2f), origin_y + (SymbolWidthInt / 2F));
                PointF[] verts = CalculateVertices(this.VertexCount, SymbolWidthInt / 2f, 0, center);

                if (FillBrush != null)
                {
                    FillBrush.SetRenderingOrigin(graphics, origin_x, origin_y);
                    FillBrush.FillPolygon(graphics, verts);
                }
                if (LinePen.Width > 0)
                {
                    // The vertex array repeats its first point at the end, so the ring passed here
                    // is closed.
                    LinePen.DrawRing(graphics, null, verts);
                }
            }

            private PointF DegreesToXY(float degrees, float radius, PointF origin)
            {
                PointF xy_point = new PointF();

                // The sine of the negated angle is used because screen y grows downward, so rising
                // angles turn counterclockwise on screen, and 0 degrees lies straight right of the
                // origin.
                double radians = degrees * Math.PI / 180.0;
                xy_point.X = (float)Math.Cos(radians) * radius + origin.X;
                xy_point.Y = (float)Math.Sin(-radians) * radius + origin.Y;

                return xy_point;
            }

            private System.Drawing.PointF[] CalculateVertices(int sides, float radius, int startingAngle, System.Drawing.PointF center)
            {
                var vertices_polar = new List<PointF>();

                // Example: 4 sides give 90-degree steps at 0, 90, 180 and 270, which are the
                // right, top, left and bottom points of a diamond, plus the repeated first point.
                float increm = 360.0f / sides;
                float start = startingAngle;
                for (double i = startingAngle; i < startingAngle + 360.0; i += increm)
                {
                    vertices_polar.Add(DegreesToXY(start, radius, center));
                    start += increm;
                }
                vertices_polar.Add(vertices_polar[0]); //closed loop

                return vertices_polar.ToArray();
            }
        }

        private sealed class GdiCrossPointSymbol : GdiSimplePointSymbol
        {
            public GdiCrossPointSymbol(SimplePointSymbol pointSymbol, SymbolSettings settings, float transparency)
                : base(pointSymbol, settings, transparency)
            {
            }

            public override void DrawSymbol(System.Drawing.Graphics graphics, float x, float y)
            {
                // A cross is never filled, so FillBrush is ignored here and nothing is drawn when
                // the pen width is 0.
                if (LinePen.Width > 0)
                {
                    //Must ensure rectange is even to avoid misalignment with anti-aliasing. Test with Portable Maps application or Immersive Map.
                    int origin_x = Round.Int(x + OffsetX);
                    int origin_y = Round.Int(y + OffsetY);

                    // Horizontal arm first, then the vertical one, both through the middle; the
                    // sizes are even, so halving them is exact.
                    LinePen.DrawLine(graphics, null, origin_x, origin_y + (SymbolHeightInt / 2), origin_x + SymbolWidthInt, origin_y + (SymbolHeightInt / 2));
                    LinePen.DrawLine(graphics, null, origin_x + (SymbolWidthInt / 2), origin_y, origin_x + (SymbolWidthInt / 2), origin_y + SymbolHeightInt);
                }
            }


        }
    }
}
