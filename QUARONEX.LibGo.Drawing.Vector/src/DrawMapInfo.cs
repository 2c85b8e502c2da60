/*
 * Extends raster grid information with what vector drawing needs: a full map extent, a DPI and a
 * map scale derived from them. Each constructor first fills the base raster information, then sets
 * FullExtent and DPI, and last computes MapScale, which reads CellSize, SpatRef and DPI.
 * GetPartDrawMapInfo cuts a window out of the grid by cell index and builds a new instance with
 * the same cell size, reference, full extent and DPI.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector;
/// <summary>
/// Implements the extentions needed for producing vector graphics, and avoids duplication of information
/// by having a drawmapinfo object. 
/// </summary>
public partial class DrawMapInfo : RasterInformation, IEquatable<DrawMapInfo>
{
    /// <summary>
    /// Extent of the whole map; constructors that take no full extent use the instance's own Extent
    /// instead.
    /// </summary>
    public readonly Extent FullExtent;
    public readonly double MapScale;
    public readonly float DPI;
    /// <summary>
    /// Indicates if the DrawMapInfo.CellSize should be changed to match the FullExtent if there is a width/height discrepency.
    /// </summary>
    public readonly bool AllowAreaOfViewStretch = true;

    public DrawMapInfo(DrawMapInfo drawMapInfo) : base(drawMapInfo)
    {
        FullExtent = drawMapInfo.FullExtent;
        DPI = drawMapInfo.DPI;
        MapScale = drawMapInfo.MapScale;
    }

    public DrawMapInfo(RasterInformation rasterInfo, float dpi) : base(rasterInfo)
    {
        this.FullExtent = this.Extent;
        DPI = dpi;
        // DPI must be assigned before this call because getMapScale reads it; in the other
        // constructors it would otherwise still be 0.
        MapScale = this.getMapScale();
    }

    public DrawMapInfo(RasterInformation rasterInfo, Extent fullExtent, float dpi) : base(rasterInfo)
    {
        this.FullExtent = fullExtent;
        DPI = dpi;
        MapScale = this.getMapScale();
    }

    public DrawMapInfo(RasterInformation rasterInfo, Extent fullExtent, float dpi, bool allowAreaOfViewStretch) : base(rasterInfo)
    {
        this.FullExtent = fullExtent;
        DPI = dpi;
        this.MapScale = this.getMapScale();
        this.AllowAreaOfViewStretch = allowAreaOfViewStretch;
    }

    public DrawMapInfo(int width,
        int height,
        DVector2 origin,
        DVector2 cellSize,
        ISpatRef spatRef, float dpi) : base(width, height, RasterPixelType.PT_DOUBLE, null, 4, origin, cellSize, spatRef)
    {
        FullExtent = this.Extent;
        DPI = dpi;
        MapScale = this.getMapScale();
    }

    public DrawMapInfo(int width,
        int height,
        DVector2 origin,
        DVector2 cellSize,
        ISpatRef spatRef,
        Extent fullExtent,
        float dpi) : base(width, height, RasterPixelType.PT_DOUBLE, null, 4, origin, cellSize, spatRef)
    {
        FullExtent = fullExtent;
        DPI = dpi;
        MapScale = this.getMapScale();
    }

    public DrawMapInfo(Extent extent, int width, int height, ISpatRef spatRef, Extent fullExtent, float dpi) :
        base(width, height, RasterPixelType.PT_DOUBLE, null, 4, extent, spatRef)
    { 
        FullExtent = fullExtent;
        DPI = dpi;
        MapScale = this.getMapScale();
    }

    /// <summary>
    /// The scale grows linearly with CellSize.X and with DPI/96, and a geographic reference uses a
    /// larger factor. For a projected reference with CellSize.X 2 and DPI 192: 2 * 3780 * 192 / 96
    /// = 15120.
    /// </summary>
    private double getMapScale()
    {
        if ((SpatRef is not null) && SpatRef.IsGeographic())
        {
            return this.CellSize.X * 4.20263251e+08 * DPI / 96d;
        }

        return CellSize.X * 3780d * DPI / 96d;
    }

    public DrawMapInfo GetPartDrawMapInfo(IndexExtent indexExtent)
    {
        var origin = Origin;

        // The part starts Start.X cells to the right of the parent's origin.
        origin.X += indexExtent.Start.X * CellSize.X;
        // Rows are indexed from the top, so Y moves by the number of rows below the part's last
        // row: Height 100 and End.Y 9 give a shift of 90 cells.
        origin.Y += (Height - indexExtent.End.Y - 1) * CellSize.Y;

        // Because the parent's CellSize, SpatRef and DPI are passed, the part's MapScale equals
        // the parent's.
        return new DrawMapInfo(indexExtent.Width,
            indexExtent.Height,
            origin,
            CellSize,
            SpatRef,
            FullExtent,
            DPI);
    }

    #region Object Overrides
    public override bool Equals(object obj) => obj is DrawMapInfo drawMapInfo && this.Equals(drawMapInfo);
    #endregion
}
