/*
 * Turns delimited text files of X, Y and one or more Z columns into a float raster. ReadFile
 * parses the points and Z values into parallel lists and tracks their bounding box. From that box
 * it derives raster size, cell size and the lower-left corner, either from a fixed cell size or
 * from a pixels-per-point ratio. process then creates the raster and a temporary weight raster. It
 * spreads each Z value bilinearly over the four nearest cells as a weighted running average. Zcols
 * must be set before either method runs, since both index by it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using System.Globalization;
using System.Linq;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public class XYZParser
    {
        public string OutputFile { get; private set; }

        public const Int16 DEFAULT_NO_DATA_VAL = -32768;

        public XYZParser()
        {
            // Defaults: comma-separated fields, parsed with the invariant culture.
            this.Sep = new char[] { ',' };
            this.Culture = CultureInfo.InvariantCulture;
            this.StartLineNum = -1;
            this.NoDataString = DEFAULT_NO_DATA_VAL.ToString(CultureInfo.InvariantCulture);
            this.constantCellSize = 1d;
            this.cellSizeRatio = 1d;
        }

        public char[] Sep;

        public CultureInfo Culture;

        /// <summary>
        /// Zero-based field indices after splitting. Each Zcols entry becomes one output band, in
        /// order.
        /// </summary>
        public int Xcol = 0;

        public int Ycol = 0;

        public int[] Zcols = null;

        public string[] columnNames;

        /// <summary>
        /// Number of header lines skipped before parsing. The default of -1 skips none.
        /// </summary>
        public int StartLineNum = -1;

        public ISpatRef spatRef = null;

        public string NoDataString;

        public bool useConstantCellSize = false;

        public double constantCellSize = 1d;

        /// <summary>
        /// Output pixels per input point when useConstantCellSize is false.
        /// </summary>
        public double cellSizeRatio = 1d;

        public void process(ProcessInfo processInfo, List<DVector2> list, List<float>[] vlist, RasterInformation rasterInfo, string filePath, RasterCreationOptions creationOptions)
        {
            using (IProgressBar pb = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Continuous))
            {
                using (DataRaster raster = RasterCreator.CreateRaster(filePath, rasterInfo, creationOptions))
                {
                    // One weight band per Z column. It holds the weight accumulated so far at each
                    // cell, which fillValue needs in order to average.
                    using (DataRaster weights = RasterCreator.CreateTmpRaster(new RasterInformation(raster, RasterPixelType.PT_FLOAT, noDataVal: 0d, BandCount: this.Zcols.Length), null))
                    {
                        float val;
                        int count = list.Count;
                        float progInc = (100f / count) / Zcols.Length;
                        for (int bci = 0; bci < Zcols.Length; bci++)
                        {
                            using (var rasterPixels = raster[bci].GetPixels())
                            {
                                using (var weightsPixels = weights[bci].GetPixels())
                                {
                                    for (int i = 0; i < count; i++)
                                    {
                                        val = vlist[bci][i];
                                        // The sentinel -32768 marks a missing Z value from
                                        // ReadFile, and such points are skipped for that band
                                        // only.
                                        if (val != -32768f)
                                        {
                                            fillValue(list[i], val, rasterPixels, weightsPixels);
                                            // Progress and cancellation are checked only when i is
                                            // a multiple of 100 and that point's value was valid.
                                            if (i % 100 == 0)
                                            {
                                                if (pb != null)
                                                    pb.IncrementProgress(progInc);
                                                processInfo.ThrowIfCancellationRequested();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        OutputFile = raster.FilePath;
                    }
                }
            }
        }

        public RasterInformation ReadFile(string xyzFilePath, out List<DVector2> list, out List<float>[] vlist)
        {
            // read line by line
            char[] sep = Sep;
            list = new List<DVector2>();
            DVector2 tmp = new DVector2();
            string[] split;
            // initialize lower left corner, cell sizes and raster size
            double minX = Double.MaxValue;
            double maxX = -Double.MaxValue;
            double minY = Double.MaxValue;
            double maxY = -Double.MaxValue;

            vlist = new List<float>[Zcols.Length];
            for (int i = 0; i < Zcols.Length; i++)
            {
                vlist[i] = new List<float>();
            }
            using (IStreamHandler tx = FS.OpenFile(xyzFilePath))
            {
                using (StreamReader reader = new StreamReader(tx.Stream))
                {
                    // After the header, every line is parsed independently.
                    for (int i = 0; i < StartLineNum; i++)
                        reader.ReadLine();
                    int maxusedColIdx = Math.Max(Xcol, Ycol);
                    for (int i = 0; i < Zcols.Length; i++)
                        maxusedColIdx = Math.Max(maxusedColIdx, Zcols[i]);
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        split = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                        // Lines with too few fields for the highest used column index are skipped
                        // without a message.
                        if (split.Length > maxusedColIdx)
                        {
                            try
                            {
                                tmp.X = Double.Parse(split[Xcol], Culture);
                                tmp.Y = Double.Parse(split[Ycol], Culture);
                                if (tmp.X < minX) minX = tmp.X;
                                if (tmp.X > maxX) maxX = tmp.X;
                                if (tmp.Y < minY) minY = tmp.Y;
                                if (tmp.Y > maxY) maxY = tmp.Y;
                                // The point is added before its Z values. Each Z parse failure is
                                // caught and replaced by the sentinel, so every vlist entry stays
                                // the same length as list.
                                list.Add(tmp);
                                for (int si = 0; si < Zcols.Length; si++)
                                {
                                    // The match is an exact string comparison. A value that fails
                                    // to parse falls back to the same sentinel.
                                    if (split[Zcols[si]] == NoDataString)
                                        vlist[si].Add(XYZParser.DEFAULT_NO_DATA_VAL);
                                    else
                                    {
                                        try
                                        {
                                            vlist[si].Add(Single.Parse(split[Zcols[si]], Culture));
                                        }
                                        catch (FormatException)
                                        {
                                            vlist[si].Add(XYZParser.DEFAULT_NO_DATA_VAL);
                                        }
                                    }
                                }
                            }
                            catch (FormatException)
                            {
                                // An unparsable X or Y drops the whole line, leaving list and
                                // vlist unchanged.
                                Trace.WriteLine("ERROR on Parsing: Line:" + line);
                            }
                        }
                    }
                }
            }
            double rangeX = maxX - minX;
            double rangeY = maxY - minY;

            int width,height;
            double cellSizeX,cellSizeY;

            if (useConstantCellSize)
            {
                // The +1 makes room for the points at both ends. Example: range 10 and cell size 2
                // give 5 + 1 = 6 columns.
                width = (int)Math.Ceiling(rangeX / constantCellSize) + 1;
                height = (int)Math.Ceiling(rangeY / constantCellSize) + 1;
                cellSizeX = cellSizeY = constantCellSize;

            }
            else
            {
                // Pixel count follows the number of points, and the width-to-height split follows
                // the aspect of the bounding box. Example: 1000 points, ratio 1, ranges 200 and 50
                // give width ⌊√4000⌋ = 63 and height 1000/63 = 15.
                int totalPixelCount = (int)(cellSizeRatio * list.Count);
                width = (int)Math.Sqrt(rangeX / rangeY * totalPixelCount);
                height = totalPixelCount / width;
                // Each range grows by one point spacing. The larger resulting cell size is used in
                // both axes so the cells are square. Continuing the example: 203.23/63 ≈ 3.23 and
                // 53.57/15 ≈ 3.57 give a cell size of 3.57.
                rangeX += rangeX * 1d / (width - 1);
                rangeY += rangeY * 1d / (height - 1);
                cellSizeX = cellSizeY = Math.Max(rangeX / width, rangeY / height);
            }
            // Placing the corner half a cell below the minima puts minX and minY in the middle of
            // the first column and row.
            DVector2 lowerLeft = new DVector2(minX - 0.5d * cellSizeX, minY - 0.5d * cellSizeY);
            DVector2 cellsize = new DVector2(cellSizeX, cellSizeY);

            double noDataValOut;
            // The output no-data value comes from NoDataString when it parses, and otherwise falls
            // back to -32768.
            if (!double.TryParse(this.NoDataString, NumberStyles.Any, Culture, out noDataValOut))
                noDataValOut = XYZParser.DEFAULT_NO_DATA_VAL;

            return new RasterInformation(width, height, RasterPixelType.PT_FLOAT, noDataValOut, Zcols.Length, lowerLeft, cellsize, spatRef);
        }

        public static void fillValue(DVector2 pos, float val, IBandPixels rawPixels, IBandPixels weightPixels)
        {
            RasterInformation info = rawPixels.Info;
            double X = info.MapToDPixelX(pos.X);
            double Y = info.MapToDPixelY(pos.Y);
            // Bilinear weights. Example: Y = 3.25 gives rows 3 and 4 with weights 0.75 and 0.25.
            // On the last row or column the neighbour index is clamped, so both corners fall on
            // the same cell.
            int y00 = (int)Y;
            int y01 = Math.Min(y00 + 1, info.Height - 1);
            float wy0 = (float)(y01 - Y);
            float wy1 = 1f - wy0;
            int x00 = (int)X;
            int x11 = Math.Min(x00 + 1, info.Width - 1);
            float wx0 = (float)(x11 - X);
            float wx1 = 1f - wx0;
            fillValue(rawPixels, weightPixels, x00, y00, val, wx0 * wy0);
            fillValue(rawPixels, weightPixels, x00, y01, val, wx0 * wy1);
            fillValue(rawPixels, weightPixels, x11, y00, val, wx1 * wy0);
            fillValue(rawPixels, weightPixels, x11, y01, val, wx1 * wy1);
        }

        public static void fillValue(IBandPixels raw, IBandPixels weights, int x, int y, float val, float weight)
        {
            // Zero or negative weights are skipped, which also avoids dividing by a zero total.
            // While a cell's weight is still 0, its existing raw value drops out of the average.
            // Example: a cell at 10 with weight 1 that receives 20 with weight 1 becomes 15 with
            // weight 2.
            if (weight > 0f)
            {
                float oldWeight = weights.GetFloat(x, y);
                float newWeight = oldWeight + weight;
                raw.SetFloat(x, y, (raw.GetFloat(x, y) * oldWeight + weight * val) / newWeight);
                weights.SetFloat(x, y, newWeight);
            }
        }
    }
}
