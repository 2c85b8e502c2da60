/*
 * Makes red-cyan anaglyph pixels from a source raster and a height map, both wider than the target
 * by twice maxPixelShift. GetColor turns the height under a pixel into a horizontal shift, clamps
 * it, and samples the same source row on both sides of the pixel. Red comes from a grey mix of the
 * left sample, green and blue from the right one.
 */
using System;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.Helpers;
using Index2 = QUARONEX.LibGo.Indices.Index2;

namespace QUARONEX.LibViewer.Rendering
{

    public sealed partial class AnaglyphMapRender : BaseRasterRender
    {
        /// <summary>
        /// Half the extra width of the height map over the target: a 1040-wide map for a 1000-wide
        /// target gives 20, and target column fx then reads map and source column fx + 20.
        /// </summary>
        private readonly int maxPixelShift;

        private readonly HeightMap heightMap;
        private readonly unsafe byte* ptr;
        private readonly int stride;
        private readonly double basePixelShift;
        private readonly double focusHeight;
        private readonly double shiftstep;
        private readonly double maxShift;
        private readonly double minShift;

        public override bool IsAlphaPremultiplied { get; }

        public override bool SupportsMultiThreading => true;



        public unsafe AnaglyphMapRender(
                RasterInformation targetInfo,
                HeightMap heightMap,
                double basePixelShift,
                byte* ptr,
                int stride,
                bool isAlphaPremultiplied)
                : base(targetInfo)
        {

            this.heightMap = heightMap;
            this.basePixelShift = basePixelShift;

            this.ptr = ptr;
            this.stride = stride;

            focusHeight = heightMap.MaxHeight;
            // With focus at the maximum height this reduces to basePixelShift over the height
            // range; e.g. heights 100 to 300 and a base shift of 10 give 0.05 pixel per metre. A
            // flat map gets no shift.
            double heightRange = Math.Max(focusHeight - heightMap.MinHeight, heightMap.MaxHeight - focusHeight);
            shiftstep = heightRange > 0 ? basePixelShift / heightRange : 0;
            maxPixelShift = (heightMap.Width - targetInfo.Width) / 2;

            // Shifts are clamped to one pixel inside the margin, so with maxPixelShift 20 they
            // stay within -19 to 19.
            maxShift = maxPixelShift - 1;
            minShift = -maxPixelShift + 1;

            IsAlphaPremultiplied = isAlphaPremultiplied;

        }



        private unsafe ARGB GetColor(int fx, int fy)
        {
            double shift;
            double height = heightMap[fx + maxPixelShift, fy];
            // Cells holding double.MinValue or exactly 0 are left unshifted.
            if (height != double.MinValue && height != 0)
            {
                // Since the focus is the maximum height, shifts are zero or negative: at 0.05 per
                // metre, height 200 against focus 300 gives -5, so the left sample moves 5 columns
                // right and the right sample 5 columns left.
                shift = (height - focusHeight) * shiftstep;

                if (shift < minShift)
                    shift = minShift;
                else if (shift > maxShift)
                    shift = maxShift;
            }
            else
                shift = 0;

            ColorValue lv = ColorValue.getLinear(ptr, fy * stride, ((fx + maxPixelShift) - shift));
            ColorValue rv = ColorValue.getLinear(ptr, fy * stride, ((fx + maxPixelShift) + shift));

            ARGB c;
            c.Red = (byte)(0.3 * lv.Red + 0.4 * lv.Green + 0.3 * lv.Blue);
            c.Green = (byte)(0.25 * rv.Red + 0.75 * rv.Green);
            c.Blue = (byte)(0.25 * rv.Red + 0.75 * rv.Blue);
            c.Alpha = 255;

            return c;

        }
    }
}
