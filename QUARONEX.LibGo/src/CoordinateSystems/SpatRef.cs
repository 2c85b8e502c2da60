using System;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.CoordinateSystems;

/// <summary>
/// Interface for a Spatial Reference System (SpatRef).
/// According to OGC (http://www.opengeospatial.org/docs/01-009.pdf) a spatial reference
/// is defined by the following components:
/// 1. Axes 2. Datum 3. Coordinate System
///
/// For this interface, we can leave out Datum since we operate in global coordinates only (vertical coordinates);
/// </summary>
public interface ISpatRef
{
	string Name { get; }

	CoordinatePrecision CoordinatePrecision { get; }

	string GetSpatRefString();

	string GetSpatRefWkt();

	int GetUtmZone();

	bool IsGeographic();

	bool IsTransverseMercator();

	bool IsLambertAzimuthalEqualArea();

	bool IsGlobal();

	ISpatRef GetGcs();

	ISpatRef CreateWithGuessedToWgs84(out bool wasAdded);

	ISpatRef CreatePromotedTo3D();

	ISpatRef CreateDemotedTo2D();

	bool TryGetToWgs84(out double[] parameters);

	ISpatRef CreateWithAdjustedToWgs84(double[] parameters);

	ISpatRef CreateWithAdjustedPrecision(CoordinatePrecision precision);

	ISpatRef CreateWithAuthorityCompliantAxisMapping();

	bool TryGetFalseEasting(out double falseEasting);

	bool TryGetFalseNorthing(out double falseNorthing);

	bool TryGetCentralMeridian(out double centralMeridian);

	double GetSemiMajor();

	double GetInvFlattening();

	int GetEPSG();

	double GetLinearUnits();

	string GetLinearUnitsName();

	string GetSpheroidName();

	int[] GetDataAxisToSRSAxisMapping();

	(string Name, OGRAxisOrientation Orientation)[] GetDataAxis();

	bool TryGetAreaOfUse(out Extent areaOfUse);

	bool TryGetAreaOfUse(out Extent areaOfUse, out string areaName);

	bool TryGetValidExtent(out Extent extent);
}

public interface ISpatRefFactory
{
	/// <summary>
	/// Priority of this factory instance. Used if multiple factories are registered.
	/// Higher numbers mean higher priority;
	/// </summary>
	int Priority { get; }

	ISpatRef CreateFromWkt(string wkt, bool checkToWgs84Units = true);

	ISpatRef CreateFromEpsg(int epsg, bool checkToWgs84Units = true);

	bool IsEqualOrCannotTransform(ISpatRef spatRef1, ISpatRef spatRef2);

	bool IsEqual(ISpatRef spatRef1, ISpatRef spatRef2);

	double[] GetApproxGeoTransform(RasterGCPs gcps);
}

/// <summary>
/// The implicit values run from OAO_Other = 0 to OAO_Down = 6. Reordering the members changes any
/// value stored or passed on as a number.
/// </summary>
public enum OGRAxisOrientation
{
	OAO_Other,
	/// <summary>
	/// Positive Y / North / Right Handed Rule (RHR)
	/// </summary>
	OAO_North,
	/// <summary>
	/// Negative Y / Southing
	/// </summary>
	OAO_South,
	/// <summary>
	/// Positive X / Easting / RHR
	/// </summary>
	OAO_East,
	/// <summary>
	/// Negative X / Westing
	/// </summary>
	OAO_West,
	/// <summary>
	/// Positive Z / Up / RHR
	/// </summary>
	OAO_Up,
	/// <summary>
	/// Negative Z / Down
	/// </summary>
	OAO_Down
}

/// <summary>
/// The numbered types are positive, and Automatic and ThinPlateSpline are negative, so a test for
/// &gt; 0 picks out exactly the numbered types.
/// </summary>
public enum PointCoordTansformType
{
	Automatic = -1,
	Rotation = 1,
	OffsetScale = 2,
	Affine = 3,
	Bilinear = 4,
	FivePointTransform = 5,
	SixPointTransform = 6,
	ThinPlateSpline = -2,
	// As many polynomial terms as the points allow (like Automatic), named for the callers that offer it beside the fixed fits.
	All = -3
}

public interface IInterpolator : IDisposable
{
	bool TryGetInterpolated(double X, double Y, out double interpolated);
}
