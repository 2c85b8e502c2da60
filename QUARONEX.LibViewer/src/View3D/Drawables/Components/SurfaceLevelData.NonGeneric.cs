/*
 * Holds one resolution level of a SurfaceDrawable: its data raster, level raster information,
 * offset into that raster and tile grid counts. The static Create method builds the generic
 * subclass that matches the raster's runtime pixel and band data types, and that subclass supplies
 * CreateSurfaceTile. Neighbouring levels are found by index in the surface's Levels array.
 * Disposal releases the raster only when this level was given ownership of it.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibViewer.View3D.Drawables.Components;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract class SurfaceLevelData : IDisposable
    {

        protected readonly View3DSession session;
        public readonly SurfaceDrawable Surface;

        public readonly int Level;
        public readonly float Resolution;
        public readonly RasterInformation LevelInfo;

        public readonly int TileCntX;
        public readonly int TileCntY;

        public ISurfaceTileProvider Tiles;

        public readonly DataRaster DataRaster;
        public readonly bool DisposeRaster;

        public readonly int DataOffsetX;
        public readonly int DataOffsetY;


        public abstract SurfaceTile CreateSurfaceTile(int x, int y);




        public static SurfaceLevelData Create(View3DSession session, SurfaceDrawable surface, DataRaster raster, bool disposeRaster, int lvl, float resolution, RasterInformation levelInfo, Index2 levelDataOffset, int tileCntX, int tileCntY)
        {
            // The raster's runtime pixel type and band data type are passed to Generics.Call along
            // with the helper bound to placeholder types, so the level is built as the generic
            // subclass matching the raster.
            return (SurfaceLevelData)Generics.Call<View3DSession, SurfaceDrawable, int, float, RasterInformation, Index2, int, int, DataRaster, bool, SurfaceLevelData>(
                createGenHelper<DummyNumber, DummyBandData<DummyNumber>>, session, surface, lvl, resolution, levelInfo, levelDataOffset, tileCntX, tileCntY, raster, disposeRaster, new Type[] { raster.GetPixelType(), raster.GetBandDataType() });
        }

        private static SurfaceLevelData createGenHelper<TPixelType, TBandData>(View3DSession session, SurfaceDrawable surface, int lvl, float resolution, RasterInformation levelInfo, Index2 levelDataOffset, int tileCntX, int tileCntY, DataRaster raster, bool disposeRaster) where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
        {
            // The cast throws InvalidCastException if the raster is not a DataRaster with exactly
            // these type arguments.
            return new SurfaceLevelData<TPixelType, TBandData>(session, surface, lvl, resolution, levelInfo,
                levelDataOffset, tileCntX, tileCntY, (DataRaster<TPixelType, TBandData>)raster, disposeRaster);
        }

        /// <summary>
        /// Levels are indexed by Level, so the last entry is the top level; ParentLevelData steps
        /// up one index and SubLevelData steps down one, and each returns null past the ends of the
        /// array.
        /// </summary>
        public bool IsTopLevel => Level == Surface.Levels.Length - 1;
        public SurfaceLevelData ParentLevelData
        {
            get
            {
                var l = Level + 1;
                if (l >= Surface.Levels.Length) return null;
                return Surface.Levels[l];
            }
        }
        public SurfaceLevelData SubLevelData
        {
            get
            {
                var l = Level - 1;
                if (l < 0) return null;
                return Surface.Levels[l];
            }
        }




        protected SurfaceLevelData(View3DSession session, SurfaceDrawable surface, int lvl, float resolution, RasterInformation levelInfo, Index2 levelDataOffset, int tileCntX, int tileCntY, DataRaster raster, bool disposeRaster)
        {
            this.session = session;
            this.Surface = surface;

            this.Level = lvl;
            this.Resolution = resolution;
            this.LevelInfo = levelInfo;

            this.DataRaster = raster;
            this.DisposeRaster = disposeRaster;
            this.DataOffsetX = levelDataOffset.X;
            this.DataOffsetY = levelDataOffset.Y;
            this.TileCntX = tileCntX;
            this.TileCntY = tileCntY;


            // Compute subdivision counts
            if (TileCntX == -1 || TileCntY == -1)
            {
                // A count of -1 in either direction recomputes both counts from the level size.
                // Tiles span 240 cells and share edge samples, so n tiles cover 240*n+1 samples.
                // For example, width 481 gives 480/240 = 2 with no increment, while width 482
                // gives 2, then 481 < 482 raises it to 3.
                TileCntX = (levelInfo.Width - 1) / 240;
                TileCntY = (levelInfo.Height - 1) / 240;

                if (240 * TileCntX + 1 < levelInfo.Width)
                    TileCntX++;
                if (240 * TileCntY + 1 < levelInfo.Height)
                    TileCntY++;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                // The raster is disposed only when disposeRaster was true at construction;
                // otherwise it is left for the caller to release.
                if (DisposeRaster)
                    DataRaster.Dispose();

            }
        }
    }
}
