/*
 * Describes a raster's grid and pixel format and converts between pixel and map coordinates. The
 * grid is fixed at construction: Origin is the minimum (lower-left) map corner, CellSize the step
 * per pixel, and pixel rows are counted from the top, so every Y conversion flips through Height.
 * Each constructor fills the readonly fields, then derives BytesPerPixel and Extent from them and
 * finally validates the no-data value against PixelType. State that changes after construction is
 * the no-data pair (hasNoDataVal with doubleNoDataVal) and the lazily built extent polygon. Static
 * helpers check pixel-type values and plan pyramid levels, whose infos GetLevelRasterInfo builds
 * through the same constructors.
 */
using System;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

// ReSharper disable once CheckNamespace
namespace QUARONEX.LibGo.Raster
{
    public partial class RasterInformation
    {
        /// <summary>
        /// The width of the raster in pixels.
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// The height of the raster in pixels.
        /// </summary>
        public readonly int Height;

        /// <summary>
        /// The pixel type.
        /// </summary>
        public readonly RasterPixelType PixelType;

        public readonly int BandCount;
        /// <summary>
        /// Bytes for one pixel across all bands: the per-band size RasterHelpers.GetBytesPerPixel
        /// gives for PixelType, times BandCount. Every constructor recomputes it instead of copying
        /// it, so it follows a changed PixelType or band count.
        /// </summary>
        public readonly int BytesPerPixel;

        /// <summary>
        /// The origin coordinate
        /// </summary>
        public readonly DVector2 Origin;

        /// <summary>
        /// The cell size
        /// </summary>
        public readonly DVector2 CellSize;

        /// <summary>
        /// Skew, Gcps and RpcParameters are set only by constructors that take them or copy them
        /// from another RasterInformation; the rest leave them at their default.
        /// </summary>
        public readonly RasterSkew Skew;
        public readonly RasterGCPs Gcps;
        public readonly RpcParameters RpcParameters;

        /// <summary>
        /// The extent of the raster in map coordinate system.
        /// </summary>
        public readonly Extent Extent;

        /// <summary>
        /// The decription of the coordinate system.
        /// </summary>
        public readonly ISpatRef SpatRef;

        /// <summary>
        /// Holds double.MinValue whenever hasNoDataVal is false; the two fields change together
        /// through setNoDataValInternal or setNoDataValInternalUnchecked.
        /// </summary>
        private double doubleNoDataVal=double.MinValue;

        public Index2 Size
        {
            get { return new Index2(Width, Height); }
        }

        public long TotalSizeInBytes
        {
            // The long cast comes before the multiplications, so the product does not overflow
            // int: 4 bytes per pixel at 40000 x 40000 gives 6,400,000,000, beyond int.MaxValue.
            get { return BytesPerPixel*(long) Width*Height; }
        }

        public double TotalSizeInMB
        {
            // Binary megabytes rounded to two decimals: 3,145,728 bytes give 3.0, 1,000,000 bytes
            // give 0.95.
            get { return Math.Round(TotalSizeInBytes/1024.0/1024.0, 2); }
        }

        public double MinCellSize
        {
            get { return Math.Min(CellSize.X, CellSize.Y); }
        }

        public bool HasQuadraticCellSize
        {
            // Exact double comparison with no tolerance; cell sizes that differ only by rounding
            // count as non-square.
            get { return CellSize.X==CellSize.Y; }
        }

        public double? NullableNoDataValue
        {
            // Null when no no-data value is set; the copy constructors pass this to initNoDataVal
            // so the value is checked again against the new PixelType.
            get { return hasNoDataVal ? doubleNoDataVal : null; }
        }

        public bool HasNoDataVal
        {
            get { return hasNoDataVal; }
        }

        public double DoubleNoDataValue
        {
            get { return doubleNoDataVal; }
        }

        /// <summary>
        /// Returns true only when the stored state actually changed. A value the pixel type cannot
        /// hold makes setNoDataValInternal throw before it assigns anything, so the warning is
        /// logged, false is returned and the previous no-data value stays. Passing null clears it.
        /// Constructors do not call this virtual method and go through initNoDataVal instead.
        /// </summary>
        public virtual bool SetNoDataVal(double? newNoDataVal)
        {
            try
            {
                return setNoDataValInternal(newNoDataVal);
            }
            catch(Exception ex)
            {
                GlobalLog.LogWarning(ex);
                return false;
            }
        }



        public RasterInformation(int Width,
            int Height,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount,
            DVector2 Origin,
            DVector2 CellSize,
            ISpatRef SpatRef)
        {
            this.Width=Width;
            this.Height=Height;
            this.PixelType=PixelType;
            this.BandCount=BandCount;
            this.BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            this.Origin=Origin;
            this.CellSize=CellSize;
            this.SpatRef=SpatRef;
            // computeExtent reads Width, Height, Origin and CellSize, so it must follow their
            // assignment; initNoDataVal validates against PixelType, so it comes last. The other
            // constructors keep the same order.
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        public RasterInformation(int Width,
            int Height,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount,
            DVector2 Origin,
            DVector2 CellSize,
            RasterSkew Skew,
            ISpatRef SpatRef)
        {
            this.Width=Width;
            this.Height=Height;
            this.PixelType=PixelType;
            this.BandCount=BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            this.Origin=Origin;
            this.CellSize=CellSize;
            this.Skew=Skew;
            this.SpatRef=SpatRef;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        public RasterInformation(int Width,
            int Height,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount,
            DVector2 Origin,
            DVector2 CellSize,
            RasterSkew Skew,
            RpcParameters RpcParameters,
            ISpatRef SpatRef)
        {
            this.Width=Width;
            this.Height=Height;
            this.PixelType=PixelType;
            this.BandCount=BandCount;
            this.BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            this.Origin=Origin;
            this.CellSize=CellSize;
            this.Skew=Skew;
            this.RpcParameters=RpcParameters;
            this.SpatRef=SpatRef;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        public RasterInformation(int Width,
            int Height,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount,
            DVector2 Origin,
            DVector2 CellSize,
            RasterSkew Skew,
            RasterGCPs Gcps,
            RpcParameters RpcParameters,
            ISpatRef SpatRef)
        {
            this.Width=Width;
            this.Height=Height;
            this.PixelType=PixelType;
            this.BandCount=BandCount;
            this.BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            this.Origin=Origin;
            this.CellSize=CellSize;
            this.Skew=Skew;
            this.Gcps=Gcps;
            this.RpcParameters=RpcParameters;
            this.SpatRef=SpatRef;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        /// <summary>
        /// Grid without georeference: origin (0,0) and unit cells give an Extent of (0,0) to
        /// (Width,Height), and SpatRef stays null.
        /// </summary>
        public RasterInformation(int Width,
            int Height,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount)
        {
            this.Width=Width;
            this.Height=Height;
            this.PixelType=PixelType;
            this.BandCount=BandCount;
            this.BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Origin=new DVector2(0, 0);
            CellSize=new DVector2(1, 1);
            SpatRef=null;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        /// <summary>
        /// Copies the grid and format; Skew and Gcps are the same objects as in other, not copies.
        /// The extent polygon cache is not carried over and is rebuilt on first request.
        /// </summary>
        public RasterInformation(RasterInformation other)
        {
            Width=other.Width;
            Height=other.Height;
            PixelType=other.PixelType;
            BandCount=other.BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=other.SpatRef;
            Extent=computeExtent();
            initNoDataVal(other.NullableNoDataValue);
        }

        /// <summary>
        /// Same grid numbers with a different SpatRef; nothing is reprojected, Origin, CellSize and
        /// Extent keep their values.
        /// </summary>
        public RasterInformation(RasterInformation other, ISpatRef newSpatRef)
        {
            Width=other.Width;
            Height=other.Height;
            PixelType=other.PixelType;
            BandCount=other.BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=newSpatRef;
            Extent=computeExtent();
            initNoDataVal(other.NullableNoDataValue);
        }

        /// <summary>
        /// Only the band count changes, and with it BytesPerPixel.
        /// </summary>
        public RasterInformation(RasterInformation other, int bandCount)
        {
            Width=other.Width;
            Height=other.Height;
            PixelType=other.PixelType;
            BandCount=bandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=other.SpatRef;
            Extent=computeExtent();
            initNoDataVal(other.NullableNoDataValue);
        }

        /// <summary>
        /// The inherited no-data value is checked against the new pixel type: 0.5 carried from
        /// PT_DOUBLE to PT_UCHAR rounds to 1, fails the check, is logged by initNoDataVal and
        /// dropped, so the new info has no no-data value.
        /// </summary>
        public RasterInformation(RasterInformation other, RasterPixelType PixelType)
        {
            Width=other.Width;
            Height=other.Height;
            this.PixelType=PixelType;
            BandCount=other.BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=other.SpatRef;
            Extent=computeExtent();
            initNoDataVal(other.NullableNoDataValue);
        }

        /// <summary>
        /// Keeps grid, skew, GCPs, RPC parameters and spatial reference of other but takes pixel
        /// type, band count and no-data value from the arguments.
        /// </summary>
        public RasterInformation(RasterInformation other,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount)
        {
            Width=other.Width;
            Height=other.Height;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=other.SpatRef;

            this.PixelType=PixelType;
            this.BandCount=BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(this.PixelType)*this.BandCount;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        public RasterInformation(RasterInformation other,
            RasterPixelType PixelType,
            double? noDataVal,
            int BandCount,
            ISpatRef spatRef)
        {
            Width=other.Width;
            Height=other.Height;
            Origin=other.Origin;
            CellSize=other.CellSize;
            Skew=other.Skew;
            Gcps=other.Gcps;
            RpcParameters=other.RpcParameters;
            SpatRef=spatRef;

            this.PixelType=PixelType;
            this.BandCount=BandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(this.PixelType)*this.BandCount;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        /// <summary>
        /// Derives the grid from a map extent: Origin is its minimum corner and the cell size
        /// divides it evenly, e.g. an extent 100 wide and 50 high at 200 x 100 pixels gives 0.5 x
        /// 0.5 cells. Recomputing Extent then gives back the passed extent up to rounding.
        /// </summary>
        public RasterInformation(int width,
            int height,
            RasterPixelType pixelType,
            double? noDataVal,
            int bandCount,
            Extent extent,
            ISpatRef spatRef)
        {
            Width=width;
            Height=height;
            Origin=extent.Min;
            CellSize=new DVector2(extent.Width/width, extent.Height/height);
            SpatRef=spatRef;
            PixelType=pixelType;
            BandCount=bandCount;
            BytesPerPixel=RasterHelpers.GetBytesPerPixel(PixelType)*BandCount;
            Extent=computeExtent();
            initNoDataVal(noDataVal);
        }

        /// <summary>
        /// Unwritten pixels read as assumedMaxValue (it is the no-data value), e.g. a distance raster starting at a distance larger than any.
        /// </summary>
        public RasterInformation(int width, int height, RasterPixelType pixelType, double assumedMaxValue, int bandCount, Extent extent, ISpatRef spatRef)
            : this(width, height, pixelType, (double?)assumedMaxValue, bandCount, extent, spatRef)
        {
        }

        /// <summary>
        /// True once a valid no-data value is stored; the field starts false, so a null argument to
        /// initNoDataVal means no no-data value.
        /// </summary>
        private bool hasNoDataVal;
        /// <summary>
        /// Built on the first call of GetExtentPolygon and reused afterwards; Extent and SpatRef
        /// are readonly, so it does not go stale.
        /// </summary>
        private DMultiPolygon extentPolygon;

        /// <summary>
        /// Construction does not fail on a bad no-data value: null leaves the initial state, and a
        /// value the pixel type cannot hold is logged and replaced by no no-data value.
        /// </summary>
        private void initNoDataVal(double? noDataVal)
        {
            if(noDataVal==null) return;

            try
            {
                setNoDataValInternal(noDataVal);
            }
            catch(Exception e)
            {
                GlobalLog.LogWarning(e);
                try
                {
                    setNoDataValInternal(null);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Stores noDataVal only when converting it to the pixel type leaves it unchanged: for
        /// PT_FLOAT, 0.1 turns into 0.10000000149011612 and is rejected with an exception, while
        /// -9999 passes; for PT_UCHAR, 3.2 becomes 3 and throws. Returns true when the stored state
        /// changed and false when it was already the same; null clears the value.
        /// </summary>
        protected bool setNoDataValInternal(double? noDataVal)
        {
            if(noDataVal!=null)
            {
                double d = noDataVal.Value;
                double validValue = getValidValue(noDataVal.Value);

                // NaN is never equal to itself, so a NaN input needs its own check; GetValidValue
                // also returns NaN when the conversion throws, which then fails unless the input
                // was NaN as well.
                if(d==validValue|| (double.IsNaN(d) && double.IsNaN(validValue)))
                {
                    // Counts as a change when nothing was set, when exactly one of the old and new
                    // values is NaN, or when both are numbers and differ; two NaNs count as the
                    // same value.
                    if(!hasNoDataVal|| double.IsNaN(validValue)!=double.IsNaN(doubleNoDataVal)|| !double.IsNaN(validValue)&&validValue!=doubleNoDataVal)
                    {
                        hasNoDataVal=true;
                        doubleNoDataVal=validValue;
                        return true;
                    }
                }
                else
                {
                    throw new Exception("Not a valid NoDataValue for this PixelType");
                }

                return false;
            }
            else
            {
                if(hasNoDataVal)
                {
                    hasNoDataVal=false;
                    doubleNoDataVal=double.MinValue;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Sets both fields as given, without the pixel-type check or change detection; callers
        /// keep the pairing of doubleNoDataVal with hasNoDataVal themselves.
        /// </summary>
        protected void setNoDataValInternalUnchecked(bool hasNoDataVal, double doubleNoDataVal)
        {
            this.hasNoDataVal=hasNoDataVal;
            this.doubleNoDataVal=doubleNoDataVal;
        }

        /// <summary>
        /// Axis-aligned extent from Origin as minimum corner, Width*CellSize.X to the right and
        /// Height*CellSize.Y upwards; Skew is not taken into account.
        /// </summary>
        private Extent computeExtent()
        {
            return new Extent(Origin.X, Origin.Y, Origin.X+Width*CellSize.X, Origin.Y+Height*CellSize.Y);
        }

        protected double getValidValue(double val)
        {
            return RasterInformation.GetValidValue(PixelType, val);
        }

        /// <summary>
        /// Map extent of a pixel window, null meaning the whole raster. X grows from the left edge
        /// by Start.X cells; Y starts at the bottom edge of the window's last row End.Y: with
        /// Height 100, CellSize.Y 2, Origin.Y 0 and rows 10 to 19, the minimum Y is (100-19-1)*2 =
        /// 160.
        /// </summary>
        public Extent getExtent(IndexExtent? indexExtent)
        {
            if(indexExtent==null) return Extent;

            IndexExtent idx = indexExtent.Value;
            DVector2 minCorner = Origin;
            minCorner.X+=idx.Start.X*CellSize.X;
            //top/bottom is flipped
            minCorner.Y+=(Height-idx.End.Y-1)*CellSize.Y;

            return new Extent(minCorner.X, minCorner.Y, minCorner.X+idx.Width*CellSize.X, minCorner.Y+idx.Height*CellSize.Y);
        }

        /// <summary>
        /// End indices are inclusive: a 10 x 5 raster gives (0,0) to (9,4).
        /// </summary>
        public IndexExtent getFullIndexExtent()
        {
            return new IndexExtent(0, 0, Width-1, Height-1);
        }

        /// <summary>
        /// Pixel bounds covering the part of extent that lies on the raster, with inclusive ends as
        /// in getFullIndexExtent.
        /// </summary>
        public void getRelevantPixelRange(Extent extent, out int minX, out int minY, out int maxX, out int maxY)
        {
            Extent innerRasterExtent = Extent;
            // Moving the raster extent in by half a cell keeps the corners away from the outer
            // edges: on the right edge floor gives Width and on the bottom edge MapToPixelY gives
            // Height, both outside the grid.
            innerRasterExtent.Expand(-CellSize.X/2, -CellSize.Y/2, false);

            extent=Extent.Intersect(extent, innerRasterExtent);

            // The minimum map corner is bottom-left, so it yields the largest row; the maximum
            // corner yields the smallest row.
            MapToPixel(extent.Min, out minX, out maxY);
            MapToPixel(extent.Max, out maxX, out minY);
        }

        public IndexExtent getRelevantPixelRange(Extent extent)
        {
            Extent innerRasterExtent = Extent;
            innerRasterExtent.Expand(-CellSize.X/2, -CellSize.Y/2, false);

            extent=Extent.Intersect(extent, innerRasterExtent);

            int xNullableMin, yNullableMin, xNullableMax, yNullableMax;

            MapToPixel(extent.Min, out xNullableMin, out yNullableMax);
            MapToPixel(extent.Max, out xNullableMax, out yNullableMin);

            return new IndexExtent(xNullableMin, yNullableMin, xNullableMax, yNullableMax);
        }

        /// <summary>
        /// The PixelToMap overloads give the map position of the centre of integer pixel (x, y);
        /// the DVector2 overload treats its input as fractional pixel coordinates through
        /// DPixelToMapX/Y.
        /// </summary>
        public void PixelToMap(int x, int y, out double X, out double Y)
        {
            X=PixelToMapX(x);
            Y=PixelToMapY(y);
        }

        public void PixelToMap(Index2 idx, out double X, out double Y)
        {
            X=PixelToMapX(idx.X);
            Y=PixelToMapY(idx.Y);
        }

        public DVector2 PixelToMap(int x, int y)
        {
            return new DVector2(PixelToMapX(x), PixelToMapY(y));
        }

        public DVector2 PixelToMap(Index2 idx)
        {
            return new DVector2(PixelToMapX(idx.X), PixelToMapY(idx.Y));
        }

        public DVector2 PixelToMap(DVector2 idx)
        {
            return new DVector2(DPixelToMapX(idx.X), DPixelToMapY(idx.Y));
        }


        public void MapToDPixel(double X, double Y, out double x, out double y)
        {
            x=MapToDPixelX(X);
            y=MapToDPixelY(Y);
        }

        public void MapToPixel(double X, double Y, out int x, out int y)
        {
            x=MapToPixelX(X);
            y=MapToPixelY(Y);
        }

        public void MapToPixel(DVector2 vec, out int x, out int y)
        {
            x=MapToPixelX(vec.X);
            y=MapToPixelY(vec.Y);
        }

        public Index2 MapToPixel(double X, double Y)
        {
            return new Index2(MapToPixelX(X), MapToPixelY(Y));
        }

        public Index2 MapToPixel(DVector2 vec)
        {
            return new Index2(MapToPixelX(vec.X), MapToPixelY(vec.Y));
        }

        public DVector2 MapToDPixel(DVector2 vec)
        {
            return new DVector2(MapToDPixelX(vec.X), MapToDPixelY(vec.Y));
        }

        public double PixelToMapX(int x)
        {
            // Pixel centre: with Origin.X 100 and CellSize.X 2, pixel 0 maps to 101 and pixel 3 to
            // 107.
            return Origin.X+(x+0.5)*CellSize.X;
        }

        public double PixelToMapY(int y)
        {
            // Row 0 is the top row: with Height 10, Origin.Y 0 and CellSize.Y 1, row 0 maps to 9.5
            // and row 9 to 0.5.
            return Origin.Y+(Height-0.5-y)*CellSize.Y;
        }

        public double DPixelToMapX(double x)
        {
            // Fractional form of PixelToMapX with integers at pixel centres; MapToDPixelX undoes
            // it.
            return Origin.X+(x+0.5)*CellSize.X;
        }

        public double DPixelToMapY(double y)
        {
            return Origin.Y+(Height-0.5-y)*CellSize.Y;
        }

        public DVector2 DPixelToMap(DVector2 pixelCoord)
        {
            return new DVector2(DPixelToMapX(pixelCoord.X), DPixelToMapY(pixelCoord.Y));
        }

        public DVector2 DPixelToMap(double x, double y)
        {
            return new DVector2(DPixelToMapX(x), DPixelToMapY(y));
        }

        public void DPixelToMap(double x, double y, out double mx, out double my)
        {
            mx=DPixelToMapX(x);
            my=DPixelToMapY(y);
        }

        public int MapToPixelX(double X)
        {
            // Floor assigns a point on a left cell edge to the pixel right of it: with Origin.X 0
            // and CellSize.X 1, X 2.0 and 2.7 both give 2, and X -0.1 gives -1.
            return (int) Math.Floor((X-Origin.X)/CellSize.X);
        }

        public int MapToPixelY(double Y)
        {
            // Ceiling, subtracted from Height, gives the row counted from the top: with Height 10,
            // Origin.Y 0 and CellSize.Y 1, Y 1.7 and 2.0 both give row 8, and Y 0 gives 10, one
            // past the last row.
            return Height-(int) Math.Ceiling((Y-Origin.Y)/CellSize.Y);
        }

        public double MapToDPixelX(double X)
        {
            // Inverse of DPixelToMapX: map X 101 with Origin.X 100 and CellSize.X 2 gives 0.
            return (X-Origin.X)/CellSize.X-0.5;
        }

        public double MapToDPixelY(double Y)
        {
            // Inverse of DPixelToMapY: with Height 10, Origin.Y 0 and CellSize.Y 1, Y 9.5 gives 0.
            return Height-0.5-(Y-Origin.Y)/CellSize.Y;
        }

        /// <summary>
        /// Raster coordinates with pixel i spanning [i, i+1), so a cast to int gives the pixel.
        /// </summary>
        public DVector2 MapToRasterf(DVector2 vec)
        {
            // Unlike MapToDPixel, no half-pixel shift: with Height 10, Origin.Y 0 and CellSize.Y
            // 1, Y 8.3 gives 1.7, which lies in row 1 as MapToPixelY also finds.
            return new DVector2((vec.X-Origin.X)/CellSize.X, Height-(vec.Y-Origin.Y)/CellSize.Y);
        }

        /// <summary>
        /// The extent as a polygon in SpatRef, made once.
        /// </summary>
        public DMultiPolygon GetExtentPolygon()
        {
            // ??= assigns only when the cache is null, so later calls return the same instance.
            return extentPolygon ??= new DMultiPolygon(Extent, SpatRef);
        }

        /// <summary>
        /// Each GCP's FileCoordinate is taken as a fractional pixel position and passed through
        /// PixelToMap to form the first control set; its MapCoordinate, reduced by getVec2, forms
        /// the second. PointCoordTransform.CreateForwardAndBackward gets the sets in that order and
        /// fills fwTransform and bwTransform, which appear in swapped order in this method's out
        /// parameters. Gcps must be set, since constructors without a GCP argument leave it null.
        /// </summary>
        public void GetGCPsTransforms(PointCoordTansformType pointCoordTansformType,
            out ICoordTransform bwTransform,
            out ICoordTransform fwTransform)
        {
            DVector2[] control1 = new DVector2[Gcps.Count];
            DVector2[] control2 = new DVector2[Gcps.Count];

            for(int i = 0; i<control1.Length; i++)
            {
                control1[i]=PixelToMap(Gcps.Gcps[i].FileCoordinate);
                control2[i]=Gcps.Gcps[i].MapCoordinate.getVec2();
            }

            PointCoordTransform.CreateForwardAndBackward(control1, control2, false, pointCoordTansformType, out fwTransform, out bwTransform);
        }

        public bool IsInside(int X, int Y)
        {
            // X > -1 is X >= 0 for integers; valid indices run from 0 to Width-1 and 0 to
            // Height-1.
            return X>-1&&Y>-1&&X<Width&&Y<Height;
        }

        public bool IsInside(Index2 idx)
        {
            return idx.X>-1&&idx.Y>-1&&idx.X<Width&&idx.Y<Height;
        }

        public void ClampIndexExtent(ref IndexExtent indexExtent)
        {
            // Only pulls Start up to 0 and End down to the last index; a Start beyond the grid or
            // an End below 0 is left as it is.
            if(indexExtent.Start.X<0) indexExtent.Start.X=0;
            if(indexExtent.Start.Y<0) indexExtent.Start.Y=0;
            if(indexExtent.End.X>=Width) indexExtent.End.X=Width-1;
            if(indexExtent.End.Y>=Height) indexExtent.End.Y=Height-1;
        }

        public void ClampIndexExtentButLeave1Border(ref IndexExtent indexExtent)
        {
            // Clamps to one index outside the grid on each side, -1 and Width or Height, so a
            // one-pixel border around the raster stays in the extent.
            if(indexExtent.Start.X<0) indexExtent.Start.X=-1;
            if(indexExtent.Start.Y<0) indexExtent.Start.Y=-1;
            if(indexExtent.End.X>=Width) indexExtent.End.X=Width;
            if(indexExtent.End.Y>=Height) indexExtent.End.Y=Height;
        }

        /// <summary>
        /// Clamps each of the four indices into the grid on its own and returns false if any had to
        /// move; start and end are not reordered, so startX greater than endX stays that way.
        /// </summary>
        [SafeMultiRef]
        public bool checkIndex(ref int startX, ref int endX, ref int startY, ref int endY)
        {
            bool ret = true;
            if(startX<0)
            {
                ret=false;
                startX=0;
            }

            if(startX>Width-1)
            {
                ret=false;
                startX=Width-1;
            }

            if(startY<0)
            {
                ret=false;
                startY=0;
            }

            if(startY>Height-1)
            {
                ret=false;
                startY=Height-1;
            }

            if(endX<0)
            {
                ret=false;
                endX=0;
            }

            if(endX>Width-1)
            {
                ret=false;
                endX=Width-1;
            }

            if(endY<0)
            {
                ret=false;
                endY=0;
            }

            if(endY>Height-1)
            {
                ret=false;
                endY=Height-1;
            }

            return ret;
        }

        /// <summary>
        /// Every pixel type not listed, including the 1, 2 and 4 bit types, counts as integer.
        /// </summary>
        public static bool IsIntegerPixelType(RasterPixelType pixelType)
        {
            switch(pixelType)
            {
                case RasterPixelType.PT_UNKNOWN:
                    return false;
                case RasterPixelType.PT_FLOAT:
                    return false;
                case RasterPixelType.PT_DOUBLE:
                    return false;
                case RasterPixelType.PT_HALF:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// PT_LONG maps to the 32-bit int, and the sub-byte types PT_U1, PT_U2 and PT_U4 share byte
        /// with PT_UCHAR; PT_UNKNOWN and any other value throw.
        /// </summary>
        public static Type GetPixelType(RasterPixelType pixelType)
        {
            switch(pixelType)
            {
                case RasterPixelType.PT_FLOAT: return typeof(float);
                case RasterPixelType.PT_DOUBLE: return typeof(double);
                case RasterPixelType.PT_LONG: return typeof(int);
                case RasterPixelType.PT_ULONG: return typeof(uint);
                case RasterPixelType.PT_Int64: return typeof(long);
                case RasterPixelType.PT_UInt64: return typeof(ulong);
                case RasterPixelType.PT_SHORT: return typeof(short);
                case RasterPixelType.PT_USHORT: return typeof(ushort);
                case RasterPixelType.PT_CHAR: return typeof(sbyte);
                case RasterPixelType.PT_U1:
                case RasterPixelType.PT_U2:
                case RasterPixelType.PT_U4:
                case RasterPixelType.PT_UCHAR: return typeof(byte);
                case RasterPixelType.PT_HALF: return typeof(Half);
                default:
                    throw new Exception("Unsupported PixelType");
            }
        }

        /// <summary>
        /// Rounds val to the nearest value the pixel type can store; setNoDataValInternal compares
        /// the result with the input to decide whether a no-data value is valid. Any exception in
        /// the conversion returns NaN.
        /// </summary>
        public static double GetValidValue(RasterPixelType pixelType, double val)
        {
            try
            {
                switch(pixelType)
                {
                    case RasterPixelType.PT_DOUBLE:
                        return val;
                    case RasterPixelType.PT_FLOAT:
                        return (float) val;
                    case RasterPixelType.PT_LONG:
                        return Helpers.Round.Int(val);
                    case RasterPixelType.PT_ULONG:
                        // Unsigned types add 0.5 and truncate, rounding halves up for non-negative
                        // input: 2.5 becomes 3, 2.4 becomes 2.
                        return (uint) (val+0.5);
                    case RasterPixelType.PT_Int64:
                        return Helpers.Round.Long(val);
                    case RasterPixelType.PT_UInt64:
                        return (ulong) (val+0.5);
                    case RasterPixelType.PT_SHORT:
                        return Helpers.Round.Short(val);
                    case RasterPixelType.PT_USHORT:
                        return (ushort) (val+0.5);
                    case RasterPixelType.PT_CHAR:
                        return Helpers.Round.SByte(val);
                    case RasterPixelType.PT_U1:
                        // Sub-byte types are capped at their largest value after rounding: PT_U2
                        // turns 7 into 3.
                        return Math.Min((byte) (val+0.5), (byte) 1);
                    case RasterPixelType.PT_U2:
                        return Math.Min((byte) (val+0.5), (byte) 3);
                    case RasterPixelType.PT_U4:
                        return Math.Min((byte) (val+0.5), (byte) 15);
                    case RasterPixelType.PT_UCHAR:
                        return (byte) (val+0.5);
                    case RasterPixelType.PT_HALF:
                        // Passing through Half keeps only Half precision, so values Half cannot
                        // represent exactly come back changed.
                        return (double) (Half) val;
                    default:
                        // PT_UNKNOWN and unlisted types pass the value through unchanged.
                        return val;
                }
            }
            catch
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Get the number of Pyramids Level there can be based on the image and internal block sizes
        /// </summary>
        /// <param name="width">The image width</param>
        /// <param name="height">The image height</param>
        /// <param name="blockSizeX">The internal x block size</param>
        /// <param name="blockSizeY">The internal y block size</param>
        public static int GetMaxPyramidLevel(int width, int height, int blockSizeX, int blockSizeY)
        {
            // A raster smaller than one block in either direction gets no pyramid levels.
            if(width<blockSizeX||height<blockSizeY)
            {
                return 0;
            }
            else
            {
                int levels = 0;
                // Each level halves the size, rounding up; the level at which either side first
                // drops below its block size, or both reach 1, is still counted. Example: 1000 x
                // 800 with 256 x 256 blocks gives 500 x 400 at level 1 and 250 x 200 at level 2,
                // so 2 is returned. At most 29 levels are counted.
                for(int level = 1; level<30; level++)
                {
                    levels++;
                    int divWidth = (int) Math.Ceiling(width/(double) (1<<(level)));
                    int divHeight = (int) Math.Ceiling(height/(double) (1<<(level)));

                    if(divWidth<blockSizeX||divHeight<blockSizeY||(divWidth==1&&divHeight==1))
                        break;
                }

                return levels;
            }
        }

        /// <summary>
        /// Most negative level whose enlarged size still fits in an int, using long integer
        /// division: int.MaxValue / 1,000,000 is 2147, Log2 gives about 11.07, the cast truncates
        /// to 11, so -11 is returned, and 1,000,000 * 2^11 = 2,048,000,000 stays below
        /// int.MaxValue.
        /// </summary>
        public static int GetMinPyramidLevel(int width, int height)
        {
            long heavierSize = Math.Max(width, height);
            int Pyramidlevel = -(int) Math.Log2(int.MaxValue/heavierSize);
            return Pyramidlevel;
        }

        /// <summary>
        /// Full size divided by 2^newLevelIdx, rounded up: 1001 at level 2 gives 251; a negative
        /// index enlarges, e.g. 1000 at level -1 gives 2000.
        /// </summary>
        public static void GetLevelSize(int fullWidth, int fullHeight, int newLevelIdx, out int newWidth, out int newHeight)
        {
            newWidth= (int) Math.Ceiling(fullWidth/Math.Pow(2, newLevelIdx));
            newHeight=(int) Math.Ceiling(fullHeight/Math.Pow(2, newLevelIdx));
        }

        /// <summary>
        /// Information of pyramid level newLevelIdx of a raster: the size of GetLevelSize, cells
        /// 2^newLevelIdx times as large, and the same upper-left corner.
        /// </summary>
        public static RasterInformation GetLevelRasterInfo(RasterInformation fullInfo, int newLevelIdx)
        {
            GetLevelSize(fullInfo.Width, fullInfo.Height, newLevelIdx, out int newWidth, out int newHeight);
            var factor = Math.Pow(2, newLevelIdx);
            var cellSize = new DVector2(fullInfo.CellSize.X * factor, fullInfo.CellSize.Y * factor);
            // Keeps the left edge and the top edge Extent.Max.Y, where row 0 lies; rounding up the
            // height can push the bottom below the full raster: height 1001 at cell size 1 and
            // level 2 gives 251 rows of 4, covering 1004, so the new origin lies 3 units lower.
            // Skew, GCPs and RPC parameters are not passed to the level info.
            var origin = new DVector2(fullInfo.Extent.Min.X, fullInfo.Extent.Max.Y - newHeight * cellSize.Y);
            return new RasterInformation(newWidth, newHeight, fullInfo.PixelType, fullInfo.NullableNoDataValue, fullInfo.BandCount,
                origin, cellSize, fullInfo.SpatRef);
        }

        /// <summary>
        /// Affine transforms between the raster's own (unskewed) extent and the map positions its
        /// Skew gives the pixels (map = Corner + column * ColumnStep + row * RowStep): first map to
        /// raster, then raster to map.
        /// </summary>
        public void GetSkewTransforms(out ICoordTransform mapToRaster, out ICoordTransform rasterToMap)
        {
            // Three corners of the extent (top-left, top-right, bottom-left) are paired with the
            // skewed positions of the same corners, which fixes an affine transform. Skew must be
            // set; constructors that take no skew leave it null.
            DVector2[] rasterPoints = [new(Extent.Min.X, Extent.Max.Y), new(Extent.Max.X, Extent.Max.Y), new(Extent.Min.X, Extent.Min.Y)];
            DVector2[] mapPoints = [Skew.Corner, Skew.Corner + Width * Skew.ColumnStep, Skew.Corner + Height * Skew.RowStep];
            rasterToMap = PointCoordTransform.Create(rasterPoints, mapPoints, PointCoordTansformType.Affine);
            mapToRaster = PointCoordTransform.Create(mapPoints, rasterPoints, PointCoordTansformType.Affine);
        }

        /// <summary>
        /// Same grid (size, origin, cell size), pixel type, band count, no-data value and spatial
        /// reference, and the same skew, GCPs and RPC objects.
        /// </summary>
        public static bool IsEqual(RasterInformation a, RasterInformation b)
        {
            // The reference check comes first, so the same instance, and two nulls, are equal
            // without reading any field.
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            return a.Width == b.Width && a.Height == b.Height && a.PixelType == b.PixelType && a.BandCount == b.BandCount
                && a.NullableNoDataValue == b.NullableNoDataValue && a.Origin == b.Origin && a.CellSize == b.CellSize
                && a.Skew == b.Skew && a.Gcps == b.Gcps && a.RpcParameters == b.RpcParameters
                && SpatRefHelpers.IsEqual(a.SpatRef, b.SpatRef);
        }

        /// <summary>
        /// Number of doublings (positive) or halvings (negative) of the source cell size until its
        /// range of X and Y sizes overlaps the target's. Example: source 1 and target 3 gives 1, 2,
        /// 4, so 2; source 5 and target 1 gives 5, 2.5, 1.25, 0.625, so -3.
        /// </summary>
        public static int DetermineLevelOffset(DVector2 targetCellSize, DVector2 sourceCellSize)
        {
            int levelOffset = 0;

            double cellSizeTargetMin = Math.Min(targetCellSize.X, targetCellSize.Y);
            double cellSizeTargetMax = Math.Max(targetCellSize.X, targetCellSize.Y);
            double cellSizeSourceMin = Math.Min(sourceCellSize.X, sourceCellSize.Y);
            double cellSizeSourceMax = Math.Max(sourceCellSize.X, sourceCellSize.Y);

            while(cellSizeSourceMax<cellSizeTargetMin)
            {
                levelOffset++;

                cellSizeSourceMin*=2;
                cellSizeSourceMax*=2;

                // After more than 20 steps the search gives up, logs a warning and returns 0
                // instead of an offset; a zero source cell size, which never grows, ends here.
                if(levelOffset>20)
                {
                    GlobalLog.LogWarning("Could not determine LevelOffset.");
                    return 0;
                }
            }

            while(cellSizeSourceMin>cellSizeTargetMax)
            {
                levelOffset--;

                cellSizeSourceMin/=2;
                cellSizeSourceMax/=2;

                if(levelOffset<-20)
                {
                    GlobalLog.LogWarning("Could not determine LevelOffset.");
                    return 0;
                }
            }

            return levelOffset;
        }
    }
}
