/*
 * Renders a hillshade from a height map. For each pixel of the requested index extent,
 * NormalComputor supplies a normal and PixelShader turns it into a colour under the light
 * settings; pixels without a normal get the default ColorValue. Shading contrast serves as the
 * normal computor's exaggeration, and the normal step is derived once in the constructor.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers;
using System;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed class ShadedMapRender : BaseRasterRender
    {
        private readonly HeightMap heightMap;
        private readonly int normalStep;
        private readonly LightSettings lightSettings;
        private readonly NormalComputor normalComputor;
        private readonly PixelShader pixelShader;

        public override bool IsAlphaPremultiplied => true;
        public override bool SupportsMultiThreading => true;

        public ShadedMapRender(RasterInformation targetInfo, HeightMap heightMap, LightSettings lightSettings)
            : base(heightMap.Info)
        {
            this.heightMap = heightMap;
            this.lightSettings = lightSettings;

            // With fromDate, the light angles are set for the centre of the target extent, before
            // the shader is created from these settings.
            if (this.lightSettings.fromDate)
            {
                this.lightSettings.SetAnglesForDate(new DPoint(targetInfo.Extent.Center, targetInfo.SpatRef));
            }

            // The normal step is one DEM cell measured in target pixels (DEM cell size over target
            // pixel size), at least 1. It is capped at the height map border, so neighbour reads
            // stay within the stored data.
            normalStep = Math.Min(heightMap.Border, Math.Max(1, (int)(this.heightMap.SmallestCellSize / targetInfo.CellSize.X)));
            normalComputor = new NormalComputor(this.heightMap, normalStep, this.lightSettings.shadingContrast);

            pixelShader = new PixelShader(this.lightSettings);
        }

        protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, out bool hasTransparentPixels)
        {
            hasTransparentPixels = true;
            // Both bounds of indexExtent are inclusive. Each pixel is written at its offset from
            // the extent start, and x and y are used as height map cell indices since the raster
            // information passed to the base is the height map's.
            for (var y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
            {
                for (var x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
                {
                    var c = GetColor(x, y);
                    span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, c.ToARGB());
                }
            }
        }

        private ColorValue GetColor(int x, int y)
        {
            if (normalComputor.TryGetNormal(x, y, out var N))
            {
                return pixelShader.ShadePixel(N);
            }
            else
            {
                return default;
            }
        }
    }
}
