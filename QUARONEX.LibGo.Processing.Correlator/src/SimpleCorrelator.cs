/*
 * Sets up a correlation between a check raster and a reference raster. It converts search sizes
 * given in meters into pixel counts, derives the size of the plane used around each sample and
 * creates one correlate worker from the supplied provider. getFloatRaster copies a window of a
 * band into a temporary single-band float raster, and getPointFields defines the nullable double
 * columns of the output points. Dispose releases the worker only.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Indices;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class SimpleCorrelator : IDisposable
    {
        private DataRaster checkRaster;
        private DataRaster refRaster;
        /// <summary>
        /// Holds the reference raster as passed in; refRaster starts as the same instance.
        /// </summary>
        private DataRaster origRefRaster;

        private string outputdirectory;
        private string outputName;

        private double xUnitConversion = 1.0;
        private double yUnitConversion = 1.0;

        private readonly int searchsizex;
        private readonly int searchsizey;
        private readonly int filtersize;

        private int sampleCount;
        private int maxNoDataPixels;
        private readonly double maxNoData;
        private double minRange;
        private double maxShiftDiff;
        private bool useOverlapExtent;
        private int resampleRefRasterThreadCount;

        private int planesizex;
        private int planesizey;
        private Extent planeExtent;

        private RasterCreationOptions creationOptions;
        private readonly CorrelateKernelWorker worker;

        public SimpleCorrelator(DataRaster checkRaster,
            DataRaster refRaster,
            string outputdirectory,
            string outputName,
            double searchsizexmeter,
            double searchsizeymeter,
            int filtersize,
            int sampleCount,
            double maxShiftDiff,
            double maxNoData,
            double minRange,
            bool useOverlapExtent,
            int resampleRefRasterThreadCount,
            RasterCreationOptions creationOptions,
            CorrelateKernelWorkerProvider workerProvider)
        {
            this.outputdirectory = FileHelpers.FolderNameWithFinalBSlash(outputdirectory);
            this.outputName = outputName;
            this.creationOptions = creationOptions;

            this.checkRaster = checkRaster;
            this.refRaster = refRaster;
            this.origRefRaster = refRaster;

            // Cosine of the check raster's center latitude times the circumference of a 6370 km
            // circle, in meters; divided by 360 below it becomes meters per degree along x.
            double radians = Math.Cos(checkRaster.Extent.Center.Y * Math.PI / 180) * 6370 * 2 * Math.PI * 1000;
            // For projected or missing references both factors stay 1, so the meter values are
            // taken as map units.
            if (checkRaster.SpatRef != null && checkRaster.SpatRef.IsGeographic())
            {
                this.xUnitConversion = radians / 360;
                this.yUnitConversion = 111177.47335203878;
            }

            // Rounded to the nearest pixel with a floor of 10; e.g. 100 m at a cell size of 0.5
            // map units gives 200.5, truncated to 200.
            this.searchsizex = Math.Max((int)(searchsizexmeter / this.xUnitConversion / checkRaster.CellSize.X + 0.5), 10);
            this.searchsizey = Math.Max((int)(searchsizeymeter / this.yUnitConversion / checkRaster.CellSize.X + 0.5), 10);

            this.filtersize = filtersize;

            this.sampleCount = sampleCount;
            this.maxNoData = maxNoData;
            // The fraction becomes a pixel count over the filter window, e.g. 0.25 with filtersize
            // 11 gives 30 of 121 pixels.
            this.maxNoDataPixels = (int)(maxNoData * filtersize * filtersize);
            this.minRange = minRange;
            this.maxShiftDiff = maxShiftDiff;
            this.useOverlapExtent = useOverlapExtent;
            this.resampleRefRasterThreadCount = resampleRefRasterThreadCount;

            // Search radius in pixels: one and a half filter widths plus half the search size,
            // both rounded up; filtersize 11 and searchsizex 40 give 17 + 20 = 37.
            int correlateSearchSizeX = (int)Math.Ceiling(filtersize * 1.5) + (int)Math.Ceiling(searchsizex / 2.0);
            int correlateSearchSizeY = (int)Math.Ceiling(filtersize * 1.5) + (int)Math.Ceiling(searchsizey / 2.0);
            // Odd size centered on the sample, e.g. a radius of 37 becomes 75 pixels.
            this.planesizex = correlateSearchSizeX * 2 + 1;
            this.planesizey = correlateSearchSizeY * 2 + 1;
            // The extent starts at the origin and spans planesize - 1 cells per axis, e.g. 74
            // cells for 75 pixels.
            this.planeExtent = new Extent(0, 0, (planesizex - 1) * checkRaster.CellSize.X, (planesizey - 1) * checkRaster.CellSize.Y);

            // The worker gets the pixel search sizes and the no-data fraction, not
            // maxNoDataPixels.
            this.worker = workerProvider.CreateWorker(this.filtersize, this.searchsizex, this.searchsizey, this.maxNoData);
        }

        private List<DataColumn> getPointFields()
        {
            List<DataColumn> fields = new List<DataColumn>()
            {
                DataTableHelpers.CreateColumn( "ShiftX", typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "ShiftY", typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "MapPosX",typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "MapPosY",typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "FilePosX", typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "FilePosY", typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "bestK", typeof(double), isNullable: true),
                DataTableHelpers.CreateColumn( "ShiftDiff", typeof(double), isNullable: true),
            };
            return fields;
        }

        /// <summary>
        /// The new raster has the window's width and height, its origin at the window's map
        /// minimum, and the band's no-data value, cell size and spatial reference, so it lies where
        /// the source window does.
        /// </summary>
        private DataRaster<float, SimpleBandData<float>> getFloatRaster(IBand band, IndexExtent ie)
        {
            Extent ieExtent = band.Info.getExtent(ie);
            var newRaster = RasterCreator.CreateTmpRaster<float, SimpleBandData<float>>(
                new RasterInformation(
                    ie.Width,
                    ie.Height,
                    RasterPixelType.PT_FLOAT,
                    band.Info.NullableNoDataValue,
                    1,
                    ieExtent.Min,
                    band.Info.CellSize,
                    band.Info.SpatRef
                )
            );
            // Copies window ie of the band into the new raster, starting at pixel 0,0.
            newRaster[0].InsertData(
                ProcessInfo.NoDialog,
                band,
                true,
                Index2.Zero,
                ie,
                false
            );
            return newRaster;
        }

        public void Dispose()
        {
            // Only the worker is released; the rasters passed to the constructor are not disposed
            // here.
            worker.Dispose();
        }
    }
}
