using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems;

/// <summary>
/// Entry point for spatial references and reprojections. The implementation (e.g. GDAL/OSR) registers its
/// ISpatRefFactory and IReprojectionFactory through Initialize; the factory with the highest priority is used.
/// </summary>
public static class SpatRefHelpers
{
	private static readonly List<ISpatRefFactory> spatRefFactories = new();
	private static readonly List<IReprojectionFactory> reprojectionFactories = new();
	private static ISpatRef gcsWgs84, gcsPseudoMercator, ecef;
	private static string projDataFolderPath;

	public static void Initialize(ISpatRefFactory spatRefFactory, IReprojectionFactory reprojectionFactory)
	{
		lock (spatRefFactories)
		{
			if (spatRefFactory != null && !spatRefFactories.Contains(spatRefFactory))
			{
				spatRefFactories.Add(spatRefFactory);
				spatRefFactories.Sort((a, b) => b.Priority.CompareTo(a.Priority));
			}
			if (reprojectionFactory != null && !reprojectionFactories.Contains(reprojectionFactory))
			{
				reprojectionFactories.Add(reprojectionFactory);
				reprojectionFactories.Sort((a, b) => b.Priority.CompareTo(a.Priority));
			}
		}
	}

	private static ISpatRefFactory SpatRefFactory
	{
		get
		{
			lock (spatRefFactories)
			{
				if (spatRefFactories.Count == 0)
					throw new InvalidOperationException("No spatial reference factory is registered (SpatRefHelpers.Initialize).");
				return spatRefFactories[0];
			}
		}
	}

	private static IReprojectionFactory ReprojectionFactory
	{
		get
		{
			lock (spatRefFactories)
			{
				if (reprojectionFactories.Count == 0)
					throw new InvalidOperationException("No reprojection factory is registered (SpatRefHelpers.Initialize).");
				return reprojectionFactories[0];
			}
		}
	}

	/// <summary>WGS 84 (EPSG:4326).</summary>
	public static ISpatRef GcsWgs84 => gcsWgs84 ??= CreateFromEpsg(4326);

	/// <summary>WGS 84 / Pseudo-Mercator (EPSG:3857).</summary>
	public static ISpatRef GcsPseudoMercator => gcsPseudoMercator ??= CreateFromEpsg(3857);

	/// <summary>WGS 84 earth-centred, earth-fixed (EPSG:4978).</summary>
	public static ISpatRef Ecef => ecef ??= CreateFromEpsg(4978);

	/// <summary>
	/// A blank WKT (e.g. a dataset without a reference system) gives null, as the factories give,
	/// without needing one.
	/// </summary>
	public static ISpatRef CreateFromWkt(string wkt, bool checkToWgs84Units = true)
	{
		if (string.IsNullOrWhiteSpace(wkt))
			return null;
		return SpatRefFactory.CreateFromWkt(wkt, checkToWgs84Units);
	}

	public static ISpatRef CreateFromEpsg(this int epsg, bool checkToWgs84Units = true)
	{
		return SpatRefFactory.CreateFromEpsg(epsg, checkToWgs84Units);
	}

	/// <summary>
	/// Reads the definition from the file if <paramref name="fileOrString"/> names one, else takes it as the
	/// definition itself ("EPSG:n" or WKT).
	/// </summary>
	public static ISpatRef CreateFromFileOrString(string fileOrString)
	{
		if (string.IsNullOrWhiteSpace(fileOrString))
			return null;
		string text = File.Exists(fileOrString) ? File.ReadAllText(fileOrString) : fileOrString;
		text = text.Trim();
		if (text.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase) && int.TryParse(text.Substring(5), out int epsg))
			return CreateFromEpsg(epsg);
		return CreateFromWkt(text);
	}

	public static bool IsEqual(this ISpatRef a, ISpatRef b)
	{
		if (ReferenceEquals(a, b))
			return true;
		if (a == null || b == null)
			return false;
		return SpatRefFactory.IsEqual(a, b);
	}

	public static bool IsEqualOrCannotTransform(this ISpatRef a, ISpatRef b)
	{
		if (ReferenceEquals(a, b) || a == null || b == null)
			return true;
		return SpatRefFactory.IsEqualOrCannotTransform(a, b);
	}

	public static double[] GetApproxGeoTransform(RasterGCPs gcps)
	{
		return SpatRefFactory.GetApproxGeoTransform(gcps);
	}

	public static IReprojectionTransform GetReprojectionTransform(this ISpatRef fromSR, ISpatRef toSR)
	{
		return ReprojectionFactory.GetReprojectionTransform(fromSR, toSR);
	}

	public static IReprojectionTransform GetReprojectionTransform(this ISpatRef fromSR, ISpatRef toSR, string options, bool reverse, Extent areaOfInterestLatLon)
	{
		return ReprojectionFactory.GetReprojectionTransform(fromSR, toSR, options, reverse, areaOfInterestLatLon);
	}

	/// <summary>
	/// Null when both are the same, or when no transform between them can be created.
	/// </summary>
	public static IReprojectionTransform GetReprojectionTransformIfNeededAndPossible(this ISpatRef fromSR, ISpatRef toSR)
	{
		return GetReprojectionTransformIfNeededAndPossible(fromSR, toSR, out _);
	}

	public static IReprojectionTransform GetReprojectionTransformIfNeededAndPossible(this ISpatRef fromSR, ISpatRef toSR, out bool isNotNeeded)
	{
		if (ReferenceEquals(fromSR, toSR))
		{
			isNotNeeded = true;
			return null;
		}
		if (fromSR == null || toSR == null)
		{
			isNotNeeded = false;
			return null;
		}
		return ReprojectionFactory.GetReprojectionTransformIfNeededAndPossible(fromSR, toSR, out isNotNeeded);
	}

	public static string GetSpatRefWkt(ISpatRef spatRef) => spatRef?.GetSpatRefWkt();

	public static string GetSpatRefString(ISpatRef spatRef) => spatRef?.GetSpatRefString();

	public static string GetProjDataFolderPath() => projDataFolderPath;

	public static void SetProjDataFolderPath(string path)
	{
		projDataFolderPath = path;
	}

	/// <summary>
	/// Metres per degree of longitude (X) and of latitude (Y) at the given latitude on the WGS 84 ellipsoid.
	/// </summary>
	public static DVector2 GetMeterDegreeScale(this double latitude)
	{
		const double a = EllipsoidalMeasurements.SemiMajor;
		const double e2 = 0.00669437999014;
		double phi = latitude * Math.PI / 180.0;
		double s = Math.Sin(phi);
		double w = Math.Sqrt(1.0 - e2 * s * s);
		double perLon = Math.PI / 180.0 * a * Math.Cos(phi) / w;
		double perLat = Math.PI / 180.0 * a * (1.0 - e2) / (w * w * w);
		return new DVector2(perLon, perLat);
	}

	/// <summary>
	/// The UTM zone (1..60) of a WGS 84 longitude/latitude; <paramref name="isNorth"/> tells the hemisphere.
	/// </summary>
	public static int GetDefaultUtmZone(this DVector2 lonLat, out bool isNorth)
	{
		isNorth = lonLat.Y >= 0;
		double lon = lonLat.X;
		if (double.IsNaN(lon) || double.IsInfinity(lon))
			throw new ArgumentOutOfRangeException(nameof(lonLat));
		lon = ((lon + 180.0) % 360.0 + 360.0) % 360.0;
		return Math.Min(60, (int)(lon / 6.0) + 1);
	}

	/// <summary>
	/// The WGS 84 / UTM spatial reference (EPSG 326zz north, 327zz south) of a WGS 84 longitude/latitude.
	/// </summary>
	public static ISpatRef GetDefaultUtmZone(this DVector2 lonLat)
	{
		int zone = GetDefaultUtmZone(lonLat, out bool isNorth);
		return CreateFromEpsg((isNorth ? 32600 : 32700) + zone);
	}

	/// <summary>
	/// Angle in degrees between grid north and geographic north at the point (positive when grid north lies
	/// east of geographic north), found by moving a little north in WGS 84 and projecting back.
	/// </summary>
	public static double GetMeridianConvergence(DPoint point)
	{
		if (point?.SpatRef == null || point.SpatRef.IsGeographic())
			return 0;
		using IReprojectionTransform toWgs = GetReprojectionTransform(point.SpatRef, GcsWgs84);
		using IReprojectionTransform fromWgs = GetReprojectionTransform(GcsWgs84, point.SpatRef);
		DVector2 pos = new DVector2(point.X, point.Y);
		DVector2 lonLat = toWgs.Transform(pos);
		DVector2 north = fromWgs.Transform(new DVector2(lonLat.X, lonLat.Y + 1e-4));
		DVector2 dir = north - pos;
		return Math.Atan2(dir.X, dir.Y) * 180.0 / Math.PI * -1.0;
	}

	/// <summary>
	/// Degrees to add to a heading given in modelSpatRef to get it in the location's spatial reference:
	/// the meridian convergence at the location in its own reference minus that in modelSpatRef.
	/// </summary>
	public static double GetMeridianRotation(DPoint location, ISpatRef modelSpatRef)
	{
		double rotation = GetMeridianConvergence(location);
		if (modelSpatRef != null && location?.SpatRef != null && !modelSpatRef.IsGeographic())
		{
			using IReprojectionTransform toModel = GetReprojectionTransform(location.SpatRef, modelSpatRef);
			rotation -= GetMeridianConvergence(new DPoint(location.CreateTransformedPoint(toModel).Vec3, modelSpatRef));
		}
		return rotation;
	}

	/// <summary>
	/// The metric length of the geometry as text with its unit; empty when it has none.
	/// </summary>
	public static string GetMetricLengthString(this DGeometry geometry, MetricLengthUnit unit = MetricLengthUnit.Automatic, bool zAware = true)
	{
		return GetMetricMeasures(geometry, out _, out double? lengthM, zAware) && lengthM.HasValue ? GetMetricLengthString(lengthM.Value, unit) : string.Empty;
	}

	/// <summary>
	/// A length in metres as text, in kilometres from 1000 m on when the unit is automatic.
	/// </summary>
	public static string GetMetricLengthString(double meters, MetricLengthUnit unit = MetricLengthUnit.Automatic)
	{
		return unit == MetricLengthUnit.Kilometer || unit == MetricLengthUnit.Automatic && Math.Abs(meters) >= 1000
			? UnitHelpers.GetLengthString(meters, UnitLengthAbbr.km) + " km"
			: UnitHelpers.GetLengthString(meters, UnitLengthAbbr.m) + " m";
	}

	/// <summary>
	/// The metric area of the geometry as text with its unit (automatic: m², ha from 1 ha, km² from
	/// 1 km²); empty when it has none.
	/// </summary>
	public static string GetMetricAreaString(this DGeometry geometry, MetricAreaUnit unit = MetricAreaUnit.Automatic)
	{
		if (!GetMetricMeasures(geometry, out double? areaM2, out _) || !areaM2.HasValue)
			return string.Empty;
		UnitAreaAbbr abbr = unit switch
		{
			MetricAreaUnit.SqareMeter => UnitAreaAbbr.m2,
			MetricAreaUnit.Hectare => UnitAreaAbbr.ha,
			MetricAreaUnit.SqareKilometer => UnitAreaAbbr.km2,
			_ => Math.Abs(areaM2.Value) >= 1e6 ? UnitAreaAbbr.km2 : Math.Abs(areaM2.Value) >= 1e4 ? UnitAreaAbbr.ha : UnitAreaAbbr.m2,
		};
		return UnitHelpers.GetAreaString(areaM2.Value, abbr) + (abbr == UnitAreaAbbr.m2 ? " m²" : abbr == UnitAreaAbbr.ha ? " ha" : " km²");
	}

	/// <summary>
	/// The metric area and length of the geometry as text with their units, the area first; either
	/// is left out when the geometry has none.
	/// </summary>
	public static string GetMetricMeasureString(this DGeometry geometry, MetricLengthUnit lengthUnit, MetricAreaUnit areaUnit)
	{
		string area = geometry.GetMetricAreaString(areaUnit), length = geometry.GetMetricLengthString(lengthUnit);
		return area.Length == 0 ? length : length.Length == 0 ? area : area + ", " + length;
	}

	/// <summary>
	/// The geodesic length in metres along the line's vertices on the WGS 84 ellipsoid; 0 when the
	/// line has no spatial reference or cannot be brought to WGS 84.
	/// </summary>
	public static double GetGreatCircleDistance(DLine line)
	{
		if (line.SpatRef == null)
			return 0;
		ICoordTransform transform = IsEqualOrCannotTransform(line.SpatRef, GcsWgs84) ? null : GetReprojectionTransform(line.SpatRef, GcsWgs84);
		try
		{
			if (transform == null && !line.SpatRef.IsGeographic())
				return 0;
			double distance = 0;
			DVector2 previous = default;
			for (int i = 0; i < line.Points.Length; i++)
			{
				DVector2 point = line.Points[i];
				if (transform != null && !transform.TryTransform(point, out point))
					return 0;
				if (i > 0)
					distance += EllipsoidalMeasurements.ComputeDistance(previous, point);
				previous = point;
			}
			return distance;
		}
		finally
		{
			transform?.Dispose();
		}
	}

	public static bool GetMetricMeasures(this DGeometry geometry, out double? areaM2, out double? lengthM)
	{
		return GetMetricMeasures(geometry, out areaM2, out lengthM, false, true, out _);
	}

	public static bool GetMetricMeasures(this DGeometry geometry, out double? areaM2, out double? lengthM, bool zAware)
	{
		return GetMetricMeasures(geometry, out areaM2, out lengthM, zAware, true, out _);
	}

	/// <summary>
	/// Planar area and length in metres (2D; zAware is not used for the planar measures): a geographic
	/// geometry is measured in the UTM zone of its centre, a projected one in its own linear units. False when the geometry holds neither area nor length or
	/// cannot be brought into a metric system.
	/// </summary>
	public static bool GetMetricMeasures(DGeometry geometry, out double? areaM2, out double? lengthM, bool zAware,
		bool handleMultiPartsSeparately, out UsedMeasureSpatRefs usedSpatialReferences)
	{
		areaM2 = null;
		lengthM = null;
		usedSpatialReferences = new UsedMeasureSpatRefs();
		if (geometry == null)
			return false;

		double unitScale = 1.0;
		DGeometry measured = geometry;
		ISpatRef spatRef = geometry.SpatRef;
		if (spatRef != null && spatRef.IsGeographic())
		{
			using IReprojectionTransform toWgs = GetReprojectionTransformIfNeededAndPossible(spatRef, GcsWgs84, out bool notNeeded);
			if (toWgs == null && !notNeeded)
				return false;
			DVector2 center = geometry.Extent.Center;
			if (toWgs != null)
				center = toWgs.Transform(center);
			ISpatRef utm = GetDefaultUtmZone(center);
			using IReprojectionTransform toUtm = GetReprojectionTransform(spatRef, utm);
			measured = geometry.CreateTransformed(toUtm);
			usedSpatialReferences.Add(utm);
		}
		else
		{
			if (spatRef != null)
				unitScale = spatRef.GetLinearUnits();
			usedSpatialReferences.Add(spatRef);
		}

		double area = 0, length = 0;
		bool hasArea = false, hasLength = false;
		foreach (DGeometry part in measured.EnumerateParts())
		{
			switch (part)
			{
				case DMultiPolygon mp:
					area += mp.Area;
					hasArea = true;
					foreach (DPath path in mp.EnumeratePaths())
						length += path.Length;
					hasLength = true;
					break;
				case DSinglePolygon sp:
					area += sp.Area;
					hasArea = true;
					foreach (DPath path in sp.EnumeratePaths())
						length += path.Length;
					hasLength = true;
					break;
				case DEnvelope env:
					area += env.Extent.Area;
					length += 2 * (env.Extent.Width + env.Extent.Height);
					hasArea = hasLength = true;
					break;
				case DPoint:
				case DMultiPoint:
					break;
				default:
					foreach (DPath path in part.EnumeratePaths())
					{
						length += path.Length;
						hasLength = true;
					}
					break;
			}
		}
		if (hasArea)
			areaM2 = area * unitScale * unitScale;
		if (hasLength)
			lengthM = length * unitScale;
		return hasArea || hasLength;
	}

	/// <summary>
	/// Direction from 'from' to 'to' in degrees clockwise from geographic north (0 to 360, due east
	/// gives 90): the grid azimuth plus the meridian convergence at 'from'.
	/// </summary>
	public static double GetAngleToGeographicNorth(DVector2 from, DVector2 to, ISpatRef spatRef)
	{
		double angle = QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.GetAzimuth(to - from) + GetMeridianConvergence(new DPoint(from, spatRef));
		return (angle % 360 + 360) % 360;
	}
}
