/*
 * Converts vector geometries between the library's D* types and OGR Geometry objects, in both
 * directions. Reading starts at a FromGDAL overload: GetShapeType maps the OGR type to a
 * GeometryType, a switch sends it to a per-type reader, and collections recurse back through
 * FromGDAL. Writing starts at GetGDAL, which switches on GeoType, builds a new OGR Geometry and
 * attaches child geometries with AddGeometryDirectlyAndDispose. The overloads that take a check
 * mode wrap this with MakeValid and dispose the intermediate geometry. The widest FromGDAL can
 * reproject natively in OGR before converting, and then applies the type conversion, the D*-side
 * transform and the spatial-reference adjustment in that order.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using OSGeo.OGR;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Data.GDAL.Vector
{
	/// <summary>
	/// Holds no state; every member is static and each conversion builds new objects.
	/// </summary>
	public static class GDALGeometryConverter
	{
		#region Read OSGeo Line, Ring (2d|3d) from OSGeo Geometry

		/// <summary>
		/// Shared by the line and ring readers, which differ only in the close flag: false for
		/// lines, true for rings. Heights are read only when the caller reports Z.
		/// </summary>
		static void readPathGeometry(
			// get values
			Geometry geo,
			// converting params
			bool close,
			bool zAware,
			// output
			out System.Collections.Immutable.ImmutableArray<DVector2> points,
			out System.Collections.Immutable.ImmutableArray<double> heights)
		{
			if (zAware)
			{
				GDALVectorDataHelpers.getDVector2sAndHeights(geo, close, out points, out heights);
				return;
			}
			// default: 2D !
			points = GDALVectorDataHelpers.getDVector2s(geo, close);
			// A default array, not Empty, so IsDefault marks a 2D path with no heights at all.
			heights = default(System.Collections.Immutable.ImmutableArray<double>);
		}

		#endregion

		#region Assign SpatRef
		/// <summary>
		/// Because of the Conditional attribute, calls to this method are dropped at compile time
		/// unless ASSIGN_OGR_SPATREF is defined where they are made.
		/// </summary>
		[System.Diagnostics.Conditional("ASSIGN_OGR_SPATREF")]
		public static void AssignSpatRef(
			Geometry geo,
			ISpatRef spatRef)
		{
			// A null spatRef leaves the geometry's current spatial reference unchanged.
			if (spatRef != null)
			{
				geo.AssignSpatialReference(GDALSpatRefHelpers.GetOsrSpatialReference(spatRef));
			}
		}

		#endregion

		#region Line
		static DLine LineFromGDAL(OSGeo.OGR.Geometry path, ISpatRef spatRef)
		{
			ImmutableArray<QUARONEX.LibGo.Vector.DVector2> points;
			ImmutableArray<double> heights;
			// Is3D returns an int, so any nonzero value makes the line z-aware; close is false for
			// open lines.
			readPathGeometry(path, false, path.Is3D() != 0, out points, out heights);
			return DLine.Create(points, heights, spatRef);
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DLine to OGR.Geometry
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALLine(QUARONEX.LibGo.Vector.DLine path)
		{
			if (path == null) { return null; }

			// The OGR type comes from the line's own GeoType and Z flag, so a 2D line yields a 2D
			// OGR type; setPoints writes heights only when IsZAware is set.
			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				path.GeoType, path.IsZAware, false));

			GDALVectorDataHelpers.setPoints(
				osGeo, path.Points, path.PointHeights, 0, path.IsZAware);

			return osGeo;
		}

		#endregion

		#region Ring
		static DRing RingFromGDAL(OSGeo.OGR.Geometry ring, ISpatRef spatRef)
		{
			ImmutableArray<QUARONEX.LibGo.Vector.DVector2> points;
			ImmutableArray<double> heights;
			// Same as LineFromGDAL except that close is true.
			readPathGeometry(ring, true, ring.Is3D() != 0, out points, out heights);
			return DRing.Create(points, heights, spatRef);
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DRing to OGR.Geometry
		/// </summary>
		/// <param name="ring"></param>
		/// <returns></returns>
		[return: NotNullIfNotNull(nameof(ring))]
		public static OSGeo.OGR.Geometry GetGDALRing(QUARONEX.LibGo.Vector.DRing ring)
		{
			if (ring == null) { return null; }

			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				ring.GeoType, ring.IsZAware, false));

			GDALVectorDataHelpers.setPoints(
				osGeo, ring.Points, ring.PointHeights, 0, ring.IsZAware);

			return osGeo;
		}
		#endregion

		#region MultiPolygon
		/// <summary>
		/// Each child is read with the two-argument SinglePolygonFromGDAL, which does no
		/// organizing, so organizing runs once over the whole set. Children that return null, such
		/// as polygons with zero rings, are dropped: three children where one has no rings give a
		/// two-polygon result.
		/// </summary>
		static DMultiPolygon MultiPolygonFromGDAL(OSGeo.OGR.Geometry _multiPolygon, ISpatRef spatRef, OrganizePolygonMode organizePolygonMode)
		{
			int sngPolyCnt = _multiPolygon.GetGeometryCount();
			var sngPolies = new IntelligentArrayList<DSinglePolygon>(sngPolyCnt);

			for (int polyNo = 0; polyNo < sngPolyCnt; polyNo++)
			{
				if (SinglePolygonFromGDAL(_multiPolygon.GetGeometryRef(polyNo), spatRef) is { } sngPoly)
				{
					sngPolies.Add(sngPoly);
				}
			}

			var multiPolygon = DMultiPolygon.Create(
				sngPolies.MoveOrCopyToImmutable());
			if (organizePolygonMode != OrganizePolygonMode.Skip)
			{
				multiPolygon = OrganizePolygonHelper.OrganizePolygon(multiPolygon, organizePolygonMode);
			}
			return multiPolygon;
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DMultiPolygon to OGR.Geometry
		/// </summary>
		/// <param name="myPolygon"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALMultiPolygon(DMultiPolygon myPolygon)
		{
			if (myPolygon == null) { return null; }

			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				myPolygon.GeoType, myPolygon.IsZAware, false));

			foreach (var sngpol in myPolygon.Polygons)
			{
				// Each child polygon Geometry is built fresh and is not used again after it is
				// handed over.
				osGeo.AddGeometryDirectlyAndDispose(GetGDALSinglePolygon(sngpol));
			}
			return osGeo;
		}
		#endregion

		#region Polygon
		/// <summary>
		/// Returns DGeometry rather than DSinglePolygon because organizing can produce something
		/// other than exactly one polygon. It returns null when there are no rings or the exterior
		/// ring can't be read. A polygon with a single ring is never organized.
		/// </summary>
		static DGeometry SinglePolygonFromGDAL(OSGeo.OGR.Geometry _polygon, ISpatRef spatRef, OrganizePolygonMode organizePolygonMode)
		{
			var ringCount = _polygon.GetGeometryCount();
			if (ringCount == 0) { return null; }
			// Index 0 is the exterior ring, as in the OGR polygon layout; all later indices are
			// interior rings.
			DRing eRing = RingFromGDAL(_polygon.GetGeometryRef(0), spatRef);
			if (eRing == null) { return null; }
			if (ringCount > 1)
			{
				var iRings = new IntelligentArrayList<DRing>(ringCount - 1);
				for (int i = 1; i < ringCount; i++)
				{ // skip the first one (eRing)
					if (RingFromGDAL(_polygon.GetGeometryRef(i), spatRef) is { } iRing)
					{
						iRings.Add(iRing);
					}
				}
				var sPol = new DSinglePolygon(eRing, iRings.MoveOrCopyToImmutable());
				if (organizePolygonMode != OrganizePolygonMode.Skip)
				{
					var newDGeo = OrganizePolygonHelper.OrganizePolygon(new DMultiPolygon(sPol), organizePolygonMode);
					// If organizing leaves exactly one polygon, it is unwrapped to a
					// DSinglePolygon; zero or several polygons come back as the DMultiPolygon.
					return newDGeo.Polygons.Length == 1 ? newDGeo.Polygons[0] : newDGeo;
				}
				return sPol;
			}
			else
			{
				return new DSinglePolygon(eRing);
			}
		}

		/// <summary>
		/// Same ring reading as the overload above, but with no organizing, so the result is always
		/// a DSinglePolygon or null.
		/// </summary>
		static DSinglePolygon SinglePolygonFromGDAL(OSGeo.OGR.Geometry _polygon, ISpatRef spatRef)
		{
			var ringCount = _polygon.GetGeometryCount();
			if (ringCount == 0) { return null; }
			DRing eRing = RingFromGDAL(_polygon.GetGeometryRef(0), spatRef);
			if (eRing == null) { return null; }
			ImmutableArray<DRing> iRings;
			if (ringCount > 1)
			{
				var iRingsAl = new IntelligentArrayList<DRing>(ringCount - 1);
				for (int i = 1; i < ringCount; i++)
				{ // skip the first one (eRing)
					if (RingFromGDAL(_polygon.GetGeometryRef(i), spatRef) is { } iRing)
					{
						iRingsAl.Add(iRing);
					}
				}
				iRings = iRingsAl.MoveOrCopyToImmutable();
			}
			else
			{
				// Empty rather than default, so InRings can be enumerated without an IsDefault
				// check.
				iRings = ImmutableArray<DRing>.Empty;
			}
			return new DSinglePolygon(eRing, iRings);
		}

		[return: NotNullIfNotNull(nameof(myPolygon))]
		public static OSGeo.OGR.Geometry GetGDALSinglePolygon(QUARONEX.LibGo.Vector.DSinglePolygon myPolygon)
		{
			if (myPolygon == null) { return null; }

			var newGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				myPolygon.GeoType, myPolygon.IsZAware, false));

			// add exterior ring first
			newGeo.AddGeometryDirectlyAndDispose(GetGDALRing(myPolygon.ExRing));
			foreach (QUARONEX.LibGo.Vector.DRing inRing in myPolygon.InRings)
			{
				newGeo.AddGeometryDirectlyAndDispose(GetGDALRing(inRing));
			}
			return newGeo;
		}
		#endregion

		#region Point`
		static DPoint PointFromGDAL(OSGeo.OGR.Geometry geo, ISpatRef spatRef)
		{
			// IsEmpty returns an int; 1 means there are no coordinates to read.
			if (geo.IsEmpty() == 1) { return null; }

			bool is3d = geo.Is3D() != 0;
			// GetPoint always fills z as well; the 2D branch ignores it.
			geo.GetPoint(0, out double x, out double y, out double z);
			DPoint newPt;
			if (is3d)
			{
				newPt = new DPoint(x, y, z, spatRef);
			}
			else
			{
				newPt = new DPoint(x, y, spatRef);
			}
			// null test
			if (newPt.X == double.MinValue ||
				newPt.Y == double.MinValue ||
				double.IsNaN(newPt.X) ||
				double.IsNaN(newPt.Y)) { return null; }
			// This is reached only when X and Y both hold real values. A double.MinValue or NaN on
			// either axis is treated as "no point" and gives null.
			return newPt;
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DPoint to OGR.Geometry
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALPoint(QUARONEX.LibGo.Vector.DPoint point)
		{
			if (point == null) { return null; }

			var newGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				point.GeoType, point.IsZAware, false));

			// AddPoint_2D keeps the OGR point 2D, so its type matches the 2D type chosen above.
			if (point.IsZAware)
			{
				newGeo.AddPoint(point.X, point.Y, point.Z);
			}
			else
			{
				newGeo.AddPoint_2D(point.X, point.Y);
			}
			return newGeo;
		}
		#endregion

		#region Polyline
		static DPolyline PolylineFromGDAL(OSGeo.OGR.Geometry _polyline, ISpatRef spatRef)
		{
			// A child that converts to null is skipped. Zero children still produce a DPolyline,
			// built from an empty array; no null is returned here.
			int count = _polyline.GetGeometryCount();
			var lines = new IntelligentArrayList<DLine>(count);
			for (int i = 0; i < count; i++)
			{
				if (LineFromGDAL(_polyline.GetGeometryRef(i), spatRef) is { } li)
				{
					lines.Add(li);
				}
			}
			return DPolyline.Create(lines.MoveOrCopyToImmutable());
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DPolyline to OGR.Geometry
		/// </summary>
		/// <param name="polyline"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALPolyline(QUARONEX.LibGo.Vector.DPolyline polyline)
		{
			if (polyline == null) { return null; }

			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				polyline.GeoType, polyline.IsZAware, false));

			foreach (QUARONEX.LibGo.Vector.DLine line in polyline.Lines)
			{
				osGeo.AddGeometryDirectlyAndDispose(GetGDALLine(line));
			}
			return osGeo;
		}
		#endregion

		#region MultiPoint
		static DMultiPoint MultiPointFromGDAL(OSGeo.OGR.Geometry _pntCol, ISpatRef spatRef)
		{
			// Z awareness is taken once from the collection, not from each child point. Both
			// builders are sized to the child count and filled by index, so every slot is written
			// exactly once.
			bool is3D = _pntCol.Is3D() != 0;
			ImmutableArrayFixedSizeBuilder<DVector2> xys;
			ImmutableArrayFixedSizeBuilder<double>? zs;
			int pointCount = _pntCol.GetGeometryCount();
			if (is3D)
			{
				xys = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount);
				zs = new ImmutableArrayFixedSizeBuilder<double>(pointCount);
				for (int pointNo = 0; pointNo < pointCount; pointNo++)
				{
					_pntCol.GetGeometryRef(pointNo).GetPoint(0, out double x, out double y, out double z);
					xys[pointNo] = new DVector2(x, y);
					zs[pointNo] = z;
				}
			}
			else
			{
				xys = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount);
				zs = null;
				for (int pointNo = 0; pointNo < pointCount; pointNo++)
				{
					// Only the first vertex of each child is read; z is fetched but discarded in
					// 2D.
					_pntCol.GetGeometryRef(pointNo).GetPoint(0, out double x, out double y, out double z);
					xys[pointNo] = new DVector2(x, y);
				}
			}
			// In 2D, zs is null, so default heights are passed, the same convention
			// readPathGeometry uses.
			return DMultiPoint.Create(xys.MoveToImmutable(), zs?.MoveToImmutable() ?? default, spatRef);
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DMultiPoint to OGR.Geometry
		/// </summary>
		/// <param name="multiPoint"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALMultiPoint(QUARONEX.LibGo.Vector.DMultiPoint multiPoint)
		{
			if (multiPoint == null) { return null; }

			// Each point becomes its own OGR point child whose type has the same Z awareness as
			// the multipoint. In 3D, getV3 pairs the 2D point at that index with its height.
			var is3d = multiPoint.IsZAware;
			// create geo types
			OGRwkbGeometryType innerTypeGDAL = GDALFeatureTableHelpers.GetGeometryType(
				GeometryType.Point, multiPoint.IsZAware, false);
			var multiPointGDAL = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				multiPoint.GeoType, multiPoint.IsZAware, false));
			// repackage QUARONEX.LibGo points as ogr points
			if (is3d)
			{
				for (int pointNo = 0; pointNo < multiPoint.Points.Length; pointNo++)
				{
					var innerPnt = multiPoint.getV3(pointNo);
					var point = new Geometry(innerTypeGDAL);
					point.AddPoint(innerPnt.X, innerPnt.Y, innerPnt.Z);
					multiPointGDAL.AddGeometryDirectlyAndDispose(point);
				}
			}
			else
			{
				for (int pointNo = 0; pointNo < multiPoint.Points.Length; pointNo++)
				{
					var innerPnt = multiPoint.Points[pointNo];
					var point = new Geometry(innerTypeGDAL);
					point.AddPoint_2D(innerPnt.X, innerPnt.Y);
					multiPointGDAL.AddGeometryDirectlyAndDispose(point);
				}
			}
			return multiPointGDAL;
		}
		#endregion

		#region GeometryCollection
		static DGeometryCollection GeometryCollectionFromGDAL(OSGeo.OGR.Geometry _geoCol, ISpatRef spatRef, OrganizePolygonMode organizePolygonMode)
		{
			int cnt = _geoCol.GetGeometryCount();
			// An empty collection gives null, so a parent collection drops it too.
			if (cnt == 0) { return null; }

			var geos = new IntelligentArrayList<DGeometry>(cnt);
			for (int i = 0; i < cnt; i++)
			{
				// Recursion goes through the three-argument FromGDAL, so nested collections and
				// unsupported child types are handled, or throw, exactly as at the top level. A
				// child that converts to null is dropped.
				if (FromGDAL(_geoCol.GetGeometryRef(i), spatRef, organizePolygonMode) is { } geo)
				{
					geos.Add(geo);
				}
			}
			return DGeometryCollection.Create(geos.MoveOrCopyToImmutable());
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DGeometryCollection to OGR.Geometry
		/// </summary>
		/// <param name="geometryCollection"></param>
		/// <returns></returns>
		public static OSGeo.OGR.Geometry GetGDALGeometryCollection(QUARONEX.LibGo.Vector.DGeometryCollection geometryCollection)
		{
			if (geometryCollection == null) { return null; }

			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				geometryCollection.GeoType, geometryCollection.IsZAware, false));

			foreach (QUARONEX.LibGo.Vector.DGeometry g in geometryCollection.Geometries)
			{
				osGeo.AddGeometryDirectlyAndDispose(GetGDAL(g));
			}
			return osGeo;
		}
		#endregion

		/// <summary>
		/// QUARONEX.LibGo.Vector.DEnvelope to OGR.Geometry
		/// </summary>
		/// <param name="envelope"></param>
		public static OSGeo.OGR.Geometry GetGDALEnvelopeGeometry(QUARONEX.LibGo.Vector.DEnvelope envelope)
		{
			if (envelope == null) { return null; }
			// An envelope has no OGR type of its own here, so it goes out as the multipolygon from
			// ToPolygon.
			return GetGDALMultiPolygon(envelope.ToPolygon());
		}

		/// <summary>
		/// Every child contributes only its first vertex, read as a 3D vector regardless of the
		/// geometry's Z flag.
		/// </summary>
		static DMultiPatch MultiPatchFromGDAL(OSGeo.OGR.Geometry geo, ISpatRef spatRef)
		{
			int vertCount = geo.GetGeometryCount();
			var verts = new List<DVector3>(vertCount);
			for (int i = 0; i < vertCount; i++)
			{
				geo.GetGeometryRef(i).GetPoint(0, out double x, out double y, out double z);
				verts.Add(new DVector3(x, y, z));
			}
			return new DMultiPatch(verts.ToImmutableArray(), true, spatRef);
		}

		/// <summary>
		/// QUARONEX.LibGo.Vector.DMultiPatch to OGR.Geometry
		/// </summary>
		/// <param name="multiPatch"></param>
		public static OSGeo.OGR.Geometry GetGDALMultiPatch(QUARONEX.LibGo.Vector.DMultiPatch multiPatch)
		{
			if (multiPatch == null) { return null; }

			// A multipatch is written as a 3D multipoint with one point per vertex. When indices
			// exist, the points follow index order, so indices {0,1,2,0} over three vertices give
			// four points, the first vertex twice.
			var osGeo = new Geometry(GDALFeatureTableHelpers.GetGeometryType(
				GeometryType.MultiPoint, true, false));

			var innerType = GDALFeatureTableHelpers.GetGeometryType(
				GeometryType.Point, true, false);

			// Default indices mean the vertices are written once each, in stored order.
			if (multiPatch.indices.IsNotDefault())
			{
				foreach (var index in multiPatch.indices)
				{
					var vert = multiPatch.verts[index];
					var point = new Geometry(innerType);
					point.AddPoint(vert.X, vert.Y, vert.Z);
					osGeo.AddGeometryDirectlyAndDispose(point);
				}
			}
			else
			{
				foreach (var vert in multiPatch.verts)
				{
					var point = new Geometry(innerType);
					point.AddPoint(vert.X, vert.Y, vert.Z);
					osGeo.AddGeometryDirectlyAndDispose(point);
				}
			}
			return osGeo;
		}

		[return: NotNullIfNotNull(nameof(geo))]
		public static OSGeo.OGR.Geometry GetGDAL(QUARONEX.LibGo.Vector.DGeometry? geo, QUARONEX.LibGo.Vector.GeoOpCheckModeBase geoOpCheckMode)
		{
			// Validation runs only when the InputValidate flag is set and the result is invalid.
			// The original is disposed after MakeValid, so exactly one native geometry is
			// returned. The repaired geometry's type can differ from the source GeoType.
			var geoGDAL = GetGDAL(geo);
			if (geoGDAL != null &&
				geoOpCheckMode.HasFlag(GeoOpCheckModeBase.InputValidate) && !geoGDAL.IsValid())
			{
				var newGeoGDAL = geoGDAL.MakeValid();
				geoGDAL.Dispose();
				geoGDAL = newGeoGDAL;
			}
			return geoGDAL;
		}

		[return: NotNullIfNotNull(nameof(geo))]
		public static OSGeo.OGR.Geometry GetGDAL(QUARONEX.LibGo.Vector.DGeometry geo)
		{
			if (geo == null) { return null; }
			// Each cast assumes GeoType matches the runtime class; any GeometryType without a case
			// throws.
			switch (geo.GeoType)
			{
				case GeometryType.MultiPolygon:
					return GetGDALMultiPolygon((DMultiPolygon)geo);
				case GeometryType.Polyline:
					return GetGDALPolyline((DPolyline)geo);
				case GeometryType.Point:
					return GetGDALPoint((DPoint)geo);
				case GeometryType.Line:
					return GetGDALLine((QUARONEX.LibGo.Vector.DLine)geo);
				case GeometryType.MultiPoint:
					return GetGDALMultiPoint((DMultiPoint)geo);
				case GeometryType.GeometryCollection:
					return GetGDALGeometryCollection((DGeometryCollection)geo);
				case GeometryType.Ring:
					return GetGDALRing((DRing)geo);
				case GeometryType.Envelope:
					return GetGDALEnvelopeGeometry((DEnvelope)geo);
				case GeometryType.MultiPatch:
					return GetGDALMultiPatch((DMultiPatch)geo);
				case GeometryType.SinglePolygon:
					return GetGDALSinglePolygon((DSinglePolygon)geo);
				default:
					throw new Exception($"Geometry Type '{geo.GeoType}' not supported.");
			}
		}

		public static QUARONEX.LibGo.Vector.DGeometry FromGDAL(OSGeo.OGR.Geometry geo,
			QUARONEX.LibGo.Vector.GeoOpCheckModeBase geoOpCheckMode,
			ISpatRef spatRef, OrganizePolygonMode organizePolygonMode)
		{
			OSGeo.OGR.Geometry? geoGDAL = null;
			try
			{
				// The caller's geo is never disposed here. Only a geometry created by MakeValid is
				// disposed, and only after FromGDAL has built its result from it.
				if (geoOpCheckMode.HasFlag(GeoOpCheckModeBase.OutputValidate) && !geo.IsValid())
				{
					geoGDAL = geo.MakeValid();
					geo = geoGDAL;
				}
				return FromGDAL(geo, spatRef, organizePolygonMode);
			}
			finally
			{
				geoGDAL?.Dispose();
			}
		}

		/// <summary>
		/// OGR.Geometry to QUARONEX.LibGo.Vector.DGeometry
		/// </summary>
		public static QUARONEX.LibGo.Vector.DGeometry FromGDAL(OSGeo.OGR.Geometry geo, ISpatRef spatRef, OrganizePolygonMode organizePolygonMode)
		{
			if (geo == null) { return null; }

			// Of the outputs, only typeToUse and isCollectionType are used. A collection-flagged
			// OGR type forces OrganizePolygonMode.Skip for the polygon and collection readers.
			GDALFeatureTableHelpers.GetShapeType(geo.GetGeometryType(),
				out GeometryType typeToUse, out bool is3d, out bool isMulti, out bool isCollectionType);

			// Any GeometryType not listed here, such as MultiPatch or Envelope, falls through to
			// the exception.
			switch (typeToUse)
			{
				case GeometryType.MultiPolygon:
					return MultiPolygonFromGDAL(geo, spatRef, isCollectionType
						? OrganizePolygonMode.Skip
						: organizePolygonMode);
				case GeometryType.SinglePolygon:
					return SinglePolygonFromGDAL(geo, spatRef, isCollectionType
						? OrganizePolygonMode.Skip
						: organizePolygonMode);
				case GeometryType.Polyline:
					return PolylineFromGDAL(geo, spatRef);
				case GeometryType.Line:
					return LineFromGDAL(geo, spatRef);

				// point
				case GeometryType.Point:
					return PointFromGDAL(geo, spatRef);

				case GeometryType.MultiPoint:
					return MultiPointFromGDAL(geo, spatRef);

				case GeometryType.GeometryCollection:
					return GeometryCollectionFromGDAL(geo, spatRef, isCollectionType
						? OrganizePolygonMode.Skip
						: organizePolygonMode);
				case GeometryType.Ring:
					return RingFromGDAL(geo, spatRef);
			}

			throw new Exception("Unsupported GeometryType");
		}

		/// <summary>
		/// Order of steps: an optional native OGR reprojection, then conversion to a D* geometry,
		/// then the optional type conversion, then the D*-side transform if it wasn't applied
		/// natively, then the move to destSpatRef. Only a clone made here is disposed; the caller's
		/// geometry never is.
		/// </summary>
		public static DGeometry? FromGDAL(OSGeo.OGR.Geometry? ogrGeometry,
			ISpatRef? sourceSpatRef,
			ISpatRef? destSpatRef,
			OrganizePolygonMode organizePolygonMode,
			bool canModifyOgrGeometry,
			GeometryType? targetGeometryType,
			bool convertMultiSingleOnly,
			bool throwConvertException,
			ICoordTransform? transform)
		{
			if (ogrGeometry == null) { return null; }
			OSGeo.OGR.Geometry? ogrGeometryClone = null;
			try
			{
				// implement a branch for more performance
				if (transform != null && organizePolygonMode == OrganizePolygonMode.Skip &&
					transform is GDALReprojectionTransform gdalReproTransform)
				{
					// The native path needs a GDALReprojectionTransform and
					// OrganizePolygonMode.Skip, and it is not used when the transform sets a
					// geographic target reference.
					if (!(gdalReproTransform.SetSpatRef &&
						gdalReproTransform.TargetSpatRef != null &&
						gdalReproTransform.TargetSpatRef.IsGeographic()))
					{
						// perform the reprojection directly ! better geometry 
						if (!canModifyOgrGeometry)
						{
							// The clone keeps the caller's geometry unmodified when
							// canModifyOgrGeometry is false; it is disposed in finally.
							ogrGeometryClone = ogrGeometry.Clone();
							ogrGeometry = ogrGeometryClone;
						}
						OSGeo.OSR.CoordinateTransformation gdalTrans = gdalReproTransform.CoordTrans;
						ogrGeometry.Transform(gdalTrans);
						// Nulling transform stops the D*-side transform below from running a
						// second time. The result is tagged with destSpatRef because its
						// coordinates are already in that system.
						transform = null;
						sourceSpatRef = destSpatRef;
					}
				}
				var geo = FromGDAL(ogrGeometry, sourceSpatRef, organizePolygonMode);
				if (targetGeometryType != null)
				{
					// ToGeometryType may return null, which is why the later steps check geo
					// first.
					geo = DGeometry.ToGeometryType(
						 targetGeometryType.Value, geo, convertMultiSingleOnly, throwConvertException);
				}
				if (geo != null && transform != null)
				{
					geo = geo.CreateTransformed(transform);
				}
				// ISpatRef is an interface, so != compares references; an equal but separate
				// instance still leads to CreateAdjusted.
				if (geo != null && destSpatRef != geo.SpatRef)
				{
					geo = geo.CreateAdjusted(destSpatRef, geo.IsZAware);
				}
				return geo;
			}
			finally
			{
				ogrGeometryClone?.Dispose();
			}
		}
	}
}
