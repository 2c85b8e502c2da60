using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers;

/// <summary>
/// One raster of a raster catalog: the virtual raster it reads, whether the catalog draws it, and
/// its extent polygon in the spatial reference of the viewer the catalog layer is in.
/// </summary>
public abstract class RasterCatalogItem : IManagedRasterLevelsItem, IDisposable
{
	public readonly VirtualRasterItem RasterItem;

	/// <summary>
	/// The catalog layer the item belongs to; set by Init, null before.
	/// </summary>
	public BaseRasterCatalogLayer? CatalogLayer { get; private set; }

	/// <summary>
	/// Only active items are drawn by the catalog.
	/// </summary>
	public bool IsActive { get; set; }

	private DMultiPolygon? projectedExtentPolygon;
	private ISpatRef? projectedTo;

	protected RasterCatalogItem(VirtualRasterItem rasterItem)
	{
		RasterItem = rasterItem;
	}

	public void Init(BaseRasterCatalogLayer catalogLayer)
	{
		CatalogLayer = catalogLayer;
		projectedExtentPolygon = null;
	}

	public string Name
	{
		get => RasterItem.Name;
		set => RasterItem.Name = value;
	}

	public string FilePath => RasterItem.FilePath;

	public RasterInformation RasterInfo => RasterItem.RasterInfo;

	/// <summary>
	/// The extent polygon of the raster in the viewer's spatial reference; projected again when
	/// that reference changes.
	/// </summary>
	public DMultiPolygon ProjectedExtentPolygon
	{
		get
		{
			ISpatRef? target = CatalogLayer?.Main.SpatialReference;
			if (projectedExtentPolygon == null || !ReferenceEquals(projectedTo, target))
			{
				DMultiPolygon polygon = RasterInfo.GetExtentPolygon();
				projectedExtentPolygon = target != null ? polygon.To<DMultiPolygon>(target) : polygon;
				projectedTo = target;
			}
			return projectedExtentPolygon;
		}
	}

	public Extent ProjectedExtent => ProjectedExtentPolygon.Extent;

	public SharedUsage<ManagedRasterLevels> GetSharedUsage() => RasterItem.GetRasterUsage();

	public ValueAdjustments? ValueAdjustments => RasterItem.ValueAdjustments;

	/// <summary>
	/// Pixel type and bands are those the catalog layer draws.
	/// </summary>
	public RasterPixelType TargetPixelType => CatalogLayer!.TargetPixelType;

	public ReadOnlySpan<int> GetUsedBands() => CatalogLayer!.GetUsedBands();

	/// <summary>
	/// From the raster's spatial reference into the viewer's; null where the two are equal or one
	/// is missing.
	/// </summary>
	public ICoordTransform? FwTransform => GetTransform(RasterInfo.SpatRef, CatalogLayer?.Main.SpatialReference);

	public ICoordTransform? BwTransform => GetTransform(CatalogLayer?.Main.SpatialReference, RasterInfo.SpatRef);

	private static ICoordTransform? GetTransform(ISpatRef? from, ISpatRef? to)
	{
		if (from == null || to == null || from.IsEqualOrCannotTransform(to)) return null;
		return from.GetReprojectionTransform(to);
	}

	/// <summary>
	/// Hands the item's value adjustments on to the raster item.
	/// </summary>
	public abstract void SetValueAdjustments();

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Unloads the raster data the item holds in the catalog cache.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
			RasterItem.Unload();
	}
}
