/*
 * Stores a grid of double heights for a map view, padded by a border of cells on every side so
 * that reads and writes slightly outside the visible area still land in the buffer. Assigning Info
 * resizes the grid and clears it. Callers then fill cells through the indexer, sample between
 * cells with GetBilinear, and report each filled source through HeightWasSet, which accumulates
 * the running minimum, maximum, area-weighted mean and smallest cell size.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.Helpers
{
   public class HeightMap
   {
      public const double NoDataHeight = double.MinValue;

      public double MinHeight { get; private set; }
      public double MaxHeight { get; private set; }
      /// <summary>
      /// This is the area-weighted mean built up by HeightWasSet; after Reset both sums are zero,
      /// so it yields NaN until stats are reported.
      /// </summary>
      public double MeanHeight => heightSum / heightCnt;
      public double SmallestCellSize { get; private set; }
      public bool WasHeightSet { get; private set; }

      public int Width { get; private set; }
      public int Height { get; private set; }
      public int Border { get; }

      private double[] buffer;

      private DrawMapInfo info;
      public DrawMapInfo Info
      {
         get { return info; }
         set
         {
            info = value;
            Width = info.Width;
            Height = info.Height;
            // The buffer holds Border extra cells on each side; for example, a 100 x 50 map with
            // Border 32 gives a 164 x 114 buffer.
            internalWidth = Width + 2 * Border;
            internalHeight = Height + 2 * Border;
            // The buffer is reallocated only when its size changes, and Reset clears it either
            // way.
            if (internalWidth * internalHeight != buffer.Length)
            {
               buffer = new double[internalWidth * internalHeight];
            }
            Reset();
         }
      }

      private double heightSum = 0.0;
      private double heightCnt = 0.0;

      public HeightMapStatsMode StatsMode { get; set; }

      private int internalWidth, internalHeight;

      public HeightMap(DrawMapInfo info, HeightMapStatsMode statsMode)
      {
         // The Info setter reads buffer.Length and Border, so both must exist before Info is
         // assigned.
         buffer = new double[1];
         Border = 32;
         Info = info;
         StatsMode = statsMode;
      }

      public void Reset()
      {
         for (int i = 0; i < buffer.Length; i++)
         {
            buffer[i] = NoDataHeight;
         }

         WasHeightSet = false;
         SmallestCellSize = double.MaxValue;
         MinHeight = double.MaxValue;
         MaxHeight = NoDataHeight;
         heightSum = 0.0;
         heightCnt = 0.0;
      }

      public double this[int x, int y]
      {
         get
         {
            adjustIndex(ref x, ref y);
            return buffer[y * internalWidth + x];
         }
         set
         {
            adjustIndex(ref x, ref y);
            buffer[y * internalWidth + x] = value;
         }
      }

      [SafeMultiRef]
      private void adjustIndex(ref int x, ref int y)
      {
         // Coordinates are shifted into the bordered buffer and then clamped, so any index beyond
         // the border reads or writes the nearest edge cell instead of throwing.
         x += Border;
         y += Border;

         if (x < 0) { x = 0; }
         else if (x >= internalWidth) { x = internalWidth - 1; }

         if (y < 0) { y = 0; }
         else if (y >= internalHeight) { y = internalHeight - 1; }
      }

      public double GetBilinear(double X, double Y, double thresh = 0.49)
      {
         // Casting truncates toward zero, so for X >= -1, floorX is the cell right of X and floorX
         // - 1 is the cell left of it; for example, X = 2.3 gives floorX 3, distX 0.7 and invDistX
         // 0.3, so cell 2 gets weight 0.7 and cell 3 gets 0.3.
         int floorX = (int)(X + 1);
         int floorY = (int)(Y + 1);
         double distX = floorX - X;
         double distY = floorY - Y;
         double invDistX = 1.0 - distX;
         double invDistY = 1.0 - distY;

         double result = 0.0;
         double sumWeights = 0.0;

         double noDataVal = info.DoubleNoDataValue;
         if (floorX > Width || floorY > Height || floorX < 0 || floorY < 0)
            return noDataVal;

         double z;
         double weight;

         // Each of the four neighbours counts only if it lies inside the map and is not the
         // no-data value, so a missing cell removes its weight from sumWeights.
         if (floorX > 0 && floorY > 0)
         {
            z = this[floorX - 1, floorY - 1];
            if (z != noDataVal)
            {
               weight = distX * distY;
               result += weight * z;
               sumWeights += weight;
            }
         }

         if (floorX < Width && floorY > 0)
         {
            z = this[floorX, floorY - 1];
            if (z != noDataVal)
            {
               weight = invDistX * distY;
               result += weight * z;
               sumWeights += weight;
            }
         }

         if (floorX > 0 && floorY < Height)
         {
            z = this[floorX - 1, floorY];
            if (z != noDataVal)
            {
               weight = distX * invDistY;
               result += weight * z;
               sumWeights += weight;
            }
         }

         if (floorX < Width && floorY < Height)
         {
            z = this[floorX, floorY];
            if (z != noDataVal)
            {
               weight = invDistX * invDistY;
               result += weight * z;
               sumWeights += weight;
            }
         }

         // If no more than thresh of the weight came from valid cells (default 0.49), the sample
         // is treated as no data; otherwise the weighted sum is renormalised by the weight that
         // remains.
         if (sumWeights <= thresh)
            return noDataVal;

         return result / sumWeights;
      }

      public void HeightWasSet(bool heightSet, double cellSize, double statsCellSize, long pixelCount, BandStats stats)
      {
         // Once any call reports a set height, the flag stays true until Reset.
         WasHeightSet |= heightSet;

         if (cellSize < SmallestCellSize)
            SmallestCellSize = cellSize;

         if (stats is not null)
         {
            // For example, statsCellSize 2, pixelCount 100 and 20 counted no-data pixels give an
            // area of 160, which adds 160 * mean to heightSum and 160 to heightCnt.
            if (stats.noDataValCntIsAccurate)
               pixelCount -= stats.noDataValCnt;

            double area = statsCellSize * pixelCount;
            heightSum += area * stats.mean;
            heightCnt += area;

            if (stats.min < MinHeight)
               MinHeight = stats.min;
            if (stats.max > MaxHeight)
               MaxHeight = stats.max;
         }
      }
   }
}
