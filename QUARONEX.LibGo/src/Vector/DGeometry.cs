using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Xml;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Vector
{
    /// <summary>
    /// A geometry describes the position and shape of a spatial feature.
    /// </summary>
    public abstract class DGeometry
    {
        /// <summary>
        /// A floating-point constant representing the default height for a 3D geometry operation.
        /// </summary>
        public const double DEFAULT_HEIGHT = 0d;

        /// <summary>
        /// Gets the spatial reference system for the geometry.
        /// </summary>
        /// <remarks>
        /// This field holds a reference to an implementation of the ISpatRef interface, which defines the spatial reference system 
        /// used for the geometry. It is typically set when the geometry is created and cannot be modified after that.
        /// </remarks>
        public readonly ISpatRef SpatRef;

        /// <summary>
        /// Indicates whether the geometry is height-aware.
        /// </summary>
        /// <remarks>
        /// This field represents whether the geometry contains a Z value for each point. 
        /// </remarks>
        public readonly bool IsZAware;

        /// <summary>
        /// The spatial reference and Z-awareness are fixed for the life of the instance. Operations
        /// that change them, such as Reproject and CreateAdjusted, return new geometries instead.
        /// </summary>
        protected DGeometry(ISpatRef spatRef, bool zAware)
        {
            SpatRef = spatRef;
            IsZAware = zAware;
        }

        /// <summary>
        /// The coordinate precision for this geometry.
        /// </summary>        
        public CoordinatePrecision Precision
        {
            get
            {
                // When there is no spatial reference, a default "unknown" precision is used, so
                // this property never needs a null check by callers.
                if (SpatRef != null)
                    return SpatRef.CoordinatePrecision;
                else
                    return CoordinatePrecision.DefaultUnknownPrecision;
            }
        }

        /// <summary>
        /// Gets the type of this geometry.
        /// </summary>
        public abstract GeometryType GeoType { get; }

        /// <summary>
        /// Gets the number of points in this geometry's representation.
        /// </summary>
        /// <returns>The number of points in the geometry</returns>
        /// <remarks>
        /// A point is counted every time model vertex occurs in the geometry.
        /// An empty geometry returns 0.
        /// </remarks>
        public abstract int PointCount { get; }

        /// <summary>
        /// The number of geometries in this geometry.
        /// </summary>
        public abstract int GeometryCount { get; }

        /// <summary>
        /// Returns an envelope describing the outer extent of this geometry.
        /// </summary>
        /// <returns>Envelope of the geometry's extent</returns>
        public DEnvelope GetEnvelope()
        {
            // Only Z-aware geometries carry their height range into the envelope. For others,
            // MinHeight and MaxHeight would only give DEFAULT_HEIGHT, so the 2D envelope is used.
            if (IsZAware)
                return new DEnvelope(Extent, MinHeight, MaxHeight, SpatRef);
            else
                return new DEnvelope(Extent, SpatRef);
        }

        /// <summary>
        /// Retrieves the outer extent of this geometry.
        /// </summary>
        public abstract Extent Extent { get; }

        /// <summary>
        /// A series of points inside the area this geometry occupies. 
        /// Intended for placing labels. One point per ring for linear geometries.
        /// </summary>
        public abstract IEnumerable<DVector2> LabelPoints { get; }

        /// <summary>
        /// Enumerates points inside the area this geometry occupies intended for placing labels. One point per ring for polygon geometries.
        /// For multi-part geometries or geometries with holes, further hints are given for correct label position.
        /// </summary>
        /// <param name="onlyOne">Whether to return labels for dense multi-part shapes</param>
        /// <param name="minExtentDiagLenSq">When larger than 0, don't return label points for parts with smaller extent diagonal</param>
        /// <returns>Point as well as outer ring and optionally inner ring</returns>
        public abstract IEnumerable<(DVector2 point, DSinglePolygon ring, DVector2 localDir)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq);

        /// <summary>
        /// Enumerates points inside the area this geometry occupies intended for placing labels. One point per ring for polygon geometries.
        /// For multi-part geometries or geometries with holes, further hints are given for correct label position.
        /// </summary>
        /// <param name="onlyOne">Whether to return labels for dense multi-part shapes</param>
        /// <param name="minExtentDiagLenSq">When larger than 0, don't return label points for parts with smaller extent diagonal</param>
        /// <returns>Point as well as outer ring and optionally inner ring</returns>
        public abstract IEnumerable<(DVector2 point, float angle, DSinglePolygon area, DVector2 localDir)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq);

        public abstract void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel);

        /// <summary>
        /// A series of points, one point for every part of a multi-part geometry.
        /// </summary>
        public abstract IEnumerable<DVector2> OnePointPerPart { get; }

        /// <summary>
        /// Enumerates the geometries that make up this geometry.
        /// </summary>
        /// <remarks>
        /// For single geometries, this method enumerates the geometry itself,
        /// giving no performance benefit over writing a simple loop. For
        /// multi-part geometries, the method enumerates the geometry's parts,
        /// avoiding the copying of the part geometries.
        ///
        /// This method contains an implicit yield statement. Therefore, enumerating
        /// this method will not go through all vertices immediately but only when
        /// the enumeration is advanced. Use yield break within a loop to break
        /// early from a loop if you only need to inspect a subset of geometries.
        /// </remarks>
        public virtual IEnumerable<DGeometry> EnumerateParts()
        {
            // The base case is a single geometry, which yields itself as its only part. Multi-part
            // types override this to yield their parts.
            yield return this;
        }

        /// <summary>
        /// True when the geometry holds more than one part.
        /// </summary>
        public bool IsMultiPart() => GeometryCount > 1;

        /// <summary>
        /// The parts, each as a single-part geometry of this geometry's kind (a polygon part as a
        /// multipolygon, a line as a polyline).
        /// </summary>
        public IEnumerable<DGeometry> ExplodeMultiPart()
        {
            foreach (DGeometry part in EnumerateParts())
            {
                if (part is DSinglePolygon polygon)
                    yield return new DMultiPolygon(polygon);
                else if (part is DLine line && this is DPolyline)
                    yield return new DPolyline(line);
                else
                    yield return part;
            }
        }

        /// <summary>
        /// A sequential series of points describing the engineering extent of this geometry. A point is counted for every 3D-vertex in the geometry representation.
        /// </summary>
        public abstract IEnumerable<DVector2> AllPoints { get; }

        /// <summary>
        /// A sequential series of points describing the engineering extent of this geometry. A point is counted for every 3D-vertex in the geometry representation.
        /// </summary>
        public abstract IEnumerable<DVector3> AllPoints3D { get; }

        public abstract IEnumerable<DPath> EnumeratePaths();

        /// <summary>
        /// Retrieves the bounding box of this geometry taking the pointwise
        /// Z coordinates into account and the general geometry's M coordinate
        /// if height is not applicable.
        /// </summary>
        /// <returns>The bounding box from the outer extent</returns>
        public abstract DBoundingBox GetBoundingBox();

        /// <summary>
        /// Returns the minimal height occuring in the geometry or DEFAULT_HEIGHT
        /// if there is no information about height available.
        /// </summary>        
        public abstract double MinHeight { get; }

        /// <summary>
        /// Returns the maximal height occuring in the geometry or DEFAULT_HEIGHT
        /// if there is no information about height available.
        /// </summary>        
        public abstract double MaxHeight { get; }

        /// <summary>
        /// Returns the minimal value in the Z-coordinate occuring in the geometry or Double.NaN
        /// if there is no information available about Z values.
        /// </summary>
        public abstract double MinZ { get; }

        /// <summary>
        /// Returns the maximal value in the Z-coordinate occuring in the geometry or Double.NaN
        /// if there is no information available about Z values.
        /// </summary>
        public abstract double MaxZ { get; }

        public DGeometry GetValid()
        {
            // This is the same as GetValid with no problem list and unmodifiedIsValid false, so
            // the geometry is repaired rather than rejected when it needs changes.
            return GetValid(null, unmodifiedIsValid: false);
        }

        public DGeometry GetFixed()
        {
            return GetFixed(null);
        }

        /// <summary>
        /// Creates a valid version of this geometry and cancels the operation if the geometry would have to be modified.
        /// </summary>
        /// <param name="unmodifiedIsValid">Whether geometry is accepted not requiring modification</param>
        /// <param name="problems">Positions where this geometry is fixed at</param>
        /// <returns>Valid geometry instance</returns>
        public abstract DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false);

        public abstract void SetIsValid();

        public abstract bool IsValid();

        public abstract bool IsConfirmedValid();

        /// <summary>
        /// Tries to creates a valid representation of this geometry if necessary.
        /// Note that for some geometry types, this may result in a loss of vertices because
        /// some sanity rules cannot be fulfilled otherwise. The geometry type will stay the same.
        /// </summary>
        /// <param name="problems">Positions where this geometry is fixed at</param>
        /// <returns>Valid geometry instance</returns>
        public virtual DGeometry GetFixed(List<ProblemPosition> problems)
        {
            // By default, fixing is the same as validating with modification allowed. Subclasses
            // override this where fixing differs.
            return GetValid(problems, unmodifiedIsValid: false);
        }

        /// <summary>
        /// Reprojects this geometry from its original spatial reference system to a new
        /// one provided as a parameter.
        /// </summary>
        /// <param name="newSpatialReference">Spatial reference system to project to</param>
        /// <returns>New reprojected geometry of same type</returns>
        public virtual DGeometry Reproject(ISpatRef newSpatialReference)
        {
            DGeometry result;

            // An actual transform is built only when the two references differ and a transform
            // between them is possible. Otherwise the geometry is copied with CreateAdjusted,
            // keeping its own Z-awareness, so the caller always gets a new instance tagged with
            // the target reference.
            if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRef, newSpatialReference))
            {
                // The transform is disposable and is disposed as soon as the transformed copy
                // exists. CreateTransformed must therefore not keep a reference to it.
                using (IReprojectionTransform t = SpatRefHelpers.GetReprojectionTransform(SpatRef, newSpatialReference))
                {
                    result = CreateTransformed(t);
                }
            }
            else
                return CreateAdjusted(newSpatialReference, IsZAware);

            return result;
        }

        /// <summary>
        /// Determines if a point is within this geometry.
        /// </summary>
        /// <param name="point">Position to test for intersection</param>
        /// <returns>Non-border intersection or not</returns>
        /// <remarks>
        /// For multi-polygon types, only internal points in the polygons count as intersection (in order to
        /// guarantee exact 1:1 results when searching all polygons).
        /// </remarks>
        public abstract bool IsPointInsideSimple(DVector2 point);

        /// <summary>
        /// Determines for a certain area around a point if it touches this geometry.
        /// </summary>
        /// <param name="point">Position to test for intersection</param>
        /// <param name="tolerance">Radius around the point</param>
        /// <returns>Intersection or now</returns>
        public abstract bool HitTest(DVector2 point, double tolerance);

        /// <summary>
        /// Determines whether the geometry is contained in a certain area.
        /// </summary>
        /// <param name="hitExtent">Area to test for intersection</param>
        /// <returns>Whether intersected or not</returns>
        public abstract bool HitTest(Extent hitExtent);

        /// <summary>
        /// Creates a new geometry instance of the same type from this instance,
        /// adjusting the coordinates to another spatial reference system.
        /// </summary>
        /// <param name="spatRef">Spatial reference to project onto</param>
        /// <param name="zAware">Whether to create a Z-aware geometry</param>
        /// <returns>New adjusted geometry instance</returns>
        public abstract DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware);

        /// <summary>
        /// Creates a transformed version of this geometry using a transform object.
        /// </summary>
        /// <param name="transform">Transform object containing all transformation parameters</param>
        /// <returns>New transformed geometry</returns>
        public abstract DGeometry CreateTransformed(ICoordTransform transform);

        /// <summary>
        /// Creates a transformed version of this geometry using a transform object.
        /// </summary>
        /// <param name="transform">Transform object containing all transformation parameters</param>
        /// <returns>New transformed geometry</returns>
        public abstract DGeometry CreateTransformed3D(ICoordTransform3D transform);

        /// <summary>
        /// Creates a copy of this geometry with evenly distributed points along the segments.
        /// </summary>
        /// <param name="maxDist">Maximal distance between two consecutive points</param>
        /// <returns>New densified geometry instance</returns>
        /// <remarks>
        /// For rings and paths to result in the same result with any winding order,
        /// it is highly recommended to call the GetWindingOrderChecked method on these elements
        /// before using the Densify or Generalize methods.
        /// </remarks>
        public abstract DGeometry CreateDensified(double maxDist);

        /// <summary>
        /// Creates a copy of this geometry with less points along the segments.
        /// </summary>
        /// <param name="tolerance">Maximal distance between the original and its new appearance</param>
        /// <param name="simplifier">Simplification parameters. Set to null for default simplifier</param>
        /// <returns>New generalized geometry instance</returns>
        /// <remarks>
        /// For rings and paths to result in the same result with any winding order,
        /// it is highly recommended to call the GetWindingOrderChecked method on these elements
        /// before using the Densify or Generalize methods.
        /// </remarks>
        public abstract DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier);

        /// <summary>
        /// Creates a copy of this geometry with less points along the segments.
        /// </summary>
        /// <param name="filter">Filtering strategy</param>
        /// <param name="problems">Encountered issues in geometry</param>
        /// <returns>New filtered geometry instance</returns>
        /// <remarks>
        /// For rings and paths to result in the same result with any winding order,
        /// it is highly recommended to call the GetWindingOrderChecked method on these elements
        /// before using the Densify or Generalize methods.
        /// </remarks>
        public abstract DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems);

        /// <summary>
        /// Returns the original instance or a copy with the vertices in reversed order.
        /// </summary>
        /// <remarks>
        /// For rings and paths to result in the same result with any winding order,
        /// it is highly recommended to call the method before using the Densify or Generalize methods.
        /// </remarks>
        public virtual DGeometry GetWindingOrderChecked()
        {
            // Base geometries have no winding order to normalize, so the same instance is returned
            // and no copy is made.
            return this;
        }

        /// <summary>
        /// Determines whether this geometry instance is same as the provided one.
        /// </summary>		
        /// <param name="other">Geometry instance to compare this one to</param>
        /// <returns>this == b</returns>
        public abstract bool IsSame(DGeometry other);

        /// <summary>
        /// Snaps a position to the geometry within a certain radius.
        /// </summary>
        /// <param name="pos">The position to be snapped</param>
        /// <param name="maxSnapDist">The maximal distance a position may travel to snap onto the geometry</param>
        /// <param name="checkLines">Whether to snap onto lines or only vertices</param>
        /// <param name="snapPos">The position after snapping</param>
        /// <param name="snapDist">The distance traveled to the snapped position</param>
        /// <returns>Whether snapping was successful</returns>
        public abstract bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist);

        /// <summary>
        /// Adds all possible snapping locations on this geometry near a search position.
        /// </summary>
        /// <param name="pos">The position to be snapped</param>
        /// <param name="maxSnapDist">The maximal distance a position may travel to snap onto the geometry</param>
        /// <param name="allowLineSnaps">Whether to include line snapping positions</param>
        /// <param name="snapInfo">Optional context for filtering or snapping to geometry</param>
        /// <param name="snapPositions">List to add snapping positions to</param>
        /// <remarks>
        /// Positions are returned in order of their distance to the input position.
        /// </remarks>
        public abstract void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps, bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions);

        /// <summary>
        /// Considering the closed shape as linear, a subsection of the geometry may be described
        /// by two points on this geometry. Returns this subsection or null when not available.
        /// </summary>
        /// <param name="fromSegmentId">Path index of first shape vertex</param>
        /// <param name="fromSegmentFactor">Part of segment from start vertex to end vertex goal to, starting at 0</param>
        /// <param name="toSegmentId">Path index of second shape vertex</param>
        /// <param name="toSegmentFactor">Part of segment from start vertex to end vertex goal to, starting at 0</param>
        /// <param name="handleClosedLineAsRing">Whether a line with the same first and last vertex is to be handled as a ring</param>
        /// <returns>Linear representation of subgeometry</returns>
        /// <remarks>
        /// Closed geometry types without duplicate start/end vertex are handled like rings, linear geometry types are handled
        /// like defined in their to-string representation. Parallel polylines are handled like one continuous linear geometry.
        /// </remarks>
        public abstract DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false);

        /// <summary>
        /// Creates an object with methods to incrementally build up a geometry instance and finish creation when calling its Complete method.
        /// </summary>
        public abstract DGeometryBuilder CreateBuilder();

        protected int GetWkbHeaderSize(WkbStyle style, int srid)
        {
            // Header size in bytes: 1 byte-order flag plus 4 bytes of type code, plus a 4-byte
            // SRID only for EWKB with a positive srid. For example, EWKB with srid 4326 gives 9
            // and plain WKB gives 5. This must match what WriteWkbHeaderBytes emits, or size-based
            // buffer allocation breaks.
            return 1 + 4 + (style == WkbStyle.EWkb && srid > 0 ? 4 : 0);
        }

        protected void WriteWkbHeaderBytes(WriteBuffer writeBuffer, WkbStyle style, int srid, WkbIdentifier type)
        {
            // The first byte records the buffer's byte order, 1 for little endian and 0 for big
            // endian. Readers use it to decode every multi-byte value that follows, so it must be
            // written before anything else.
            writeBuffer.WriteByte((byte)(writeBuffer.IsLittleEndian ? 1 : 0));
            if (style == WkbStyle.EWkb)
            {
                // EWKB keeps the base type code and adds flag bits: the high bit marks Z values,
                // and 0x20000000 marks an embedded SRID. The SRID flag must be set under the same
                // srid > 0 condition that writes the SRID, or readers would misread the following
                // bytes.
                writeBuffer.WriteUInt32((UInt32)type | (IsZAware ? 0x80000000U : 0U) | (srid > 0 ? 0x20000000U : 0U));
                // The SRID comes directly after the type word and only when the flag above is set.
                // GetWkbHeaderSize counts these 4 bytes under the same condition.
                if (srid > 0)
                    writeBuffer.WriteInt32(srid);
            }
            else
            {
                // Plain WKB has no flag bits and marks Z by adding 1000 to the type code. For
                // example, type 3 becomes 1003. No SRID is written in this style, even when srid
                // is positive.
                writeBuffer.WriteUInt32((UInt32)type + (IsZAware ? 1000U : 0U));
            }
        }

        public abstract QUARONEX.LibGo.Vector.Helpers.IAddMissingVertices PrepareMissingVertices();

        public abstract int GetWkbSize(QUARONEX.LibGo.Vector.GeometryConverters.WkbStyle style, int srid);

        public abstract void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid);

        public abstract DPoint ToPoint(bool multiSingleOnly = false, bool throwException = true);

        public abstract DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException = false);

        public abstract DLine ToLine(bool multiSingleOnly, bool throwException);

        public abstract DPolyline ToPolyline(bool multiSingleOnly = false, bool throwException = false);

        public abstract DRing ToRing(bool multiSingleOnly, bool throwException);

        public abstract DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException);

        public abstract DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException = false);

        public abstract DEnvelope ToEnvelope(bool multiSingleOnly = false, bool throwException = true);

        public abstract DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException);

        public abstract DGeometryCollection ToGeometryCollection(bool multiSingleOnly = false, bool throwException = true);

        public static GeometryType GetGeometryType(Type geometryType)
        {
            // Maps a concrete geometry class to its enum value. Note that DMultiPolygon maps to
            // Polygon, not to a multi-specific value. Types not listed give None, and the base
            // class gives Unknown.
            if (geometryType == typeof(DMultiPolygon)) return GeometryType.Polygon;
            if (geometryType == typeof(DSinglePolygon)) return GeometryType.SinglePolygon;
            if (geometryType == typeof(DPolyline)) return GeometryType.Polyline;
            if (geometryType == typeof(DLine)) return GeometryType.Path;
            if (geometryType == typeof(DMultiPoint)) return GeometryType.MultiPoint;
            if (geometryType == typeof(DPoint)) return GeometryType.Point;
            if (geometryType == typeof(DGeometryCollection)) return GeometryType.GeometryCollection;
            if (geometryType == typeof(DGeometry)) return GeometryType.Unknown;
            if (geometryType == typeof(DRing)) return GeometryType.Ring;
            if (geometryType == typeof(DEnvelope)) return GeometryType.Envelope;
            return GeometryType.None;
        }

        /// <summary>
        /// This is the inverse of the Type-to-enum mapping above. Values without a class here, such
        /// as MultiPatch and None, return null.
        /// </summary>
        public static Type GetGeometryType(GeometryType geometryType)
        {
            switch (geometryType)
            {
                case GeometryType.Polygon: return typeof(DMultiPolygon);
                case GeometryType.SinglePolygon: return typeof(DSinglePolygon);
                case GeometryType.Polyline: return typeof(DPolyline);
                case GeometryType.Path: return typeof(DLine);
                case GeometryType.MultiPoint: return typeof(DMultiPoint);
                case GeometryType.Point: return typeof(DPoint);
                case GeometryType.GeometryCollection: return typeof(DGeometryCollection);
                case GeometryType.Unknown: return typeof(DGeometry);
                case GeometryType.Ring: return typeof(DRing);
                case GeometryType.Envelope: return typeof(DEnvelope);
                default: return null;
            }
        }

        /// <summary>
        /// A null geometry gives null, and anything else delegates to the instance method. The
        /// static helpers below follow the same null-passthrough rule.
        /// </summary>
        public static DGeometry GetWindingOrderChecked(DGeometry geo)
        {
            if (geo == null)
                return null;
            else
                return geo.GetWindingOrderChecked();
        }

        /// <summary>
        /// This passes null through. When problems is omitted, repair still runs but positions are
        /// not collected.
        /// </summary>
        public static DGeometry GetValid(DGeometry geo, List<ProblemPosition> problems = null)
        {
            if (geo == null)
                return null;
            else
                return geo.GetValid(problems , unmodifiedIsValid: false);
        }

        public static DGeometry GetFixed(DGeometry geo, List<ProblemPosition> problems)
        {
            if (geo == null)
                return null;
            else
                return geo.GetFixed(problems);
        }

        /// <summary>
        /// Creates a new geometry instance of the same type from this instance,
        /// adjusting the coordinates to another spatial reference system.
        /// </summary>
        /// <param name="spatRef">Spatial reference to project onto</param>
        /// <param name="zAware">Whether to create a Z-aware geometry</param>
        /// <returns>New adjusted geometry instance</returns>
        public static DGeometry CreateAdjusted(DGeometry geo, ISpatRef spatRef, bool zAware)
        {
            if (geo == null)
                return null;
            else
                return geo.CreateAdjusted(spatRef, zAware);
        }

        /// <summary>
        /// Determines whether this geometry instance is same as another one.
        /// </summary>		
        /// <param name="other">Geometry instance to compare this one to</param>
        /// <returns>this == b</returns>
        public static bool AreSame(DGeometry a, DGeometry b)
        {
            // Two nulls count as the same, and null never matches a non-null geometry. A non-null
            // a decides via its own IsSame, which also receives a null b.
            if (a == null)
                return b == null;
            else
                return a.IsSame(b);
        }

        public static DPoint ToPoint(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToPoint(multiSingleOnly, throwException);
        }

        public static DMultiPoint ToMultiPoint(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToMultiPoint(multiSingleOnly, throwException);
        }

        public static DLine ToLine(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToLine(multiSingleOnly, throwException);
        }

        public static DPolyline ToPolyline(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToPolyline(multiSingleOnly, throwException);
        }

        public static DRing ToRing(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToRing(multiSingleOnly, throwException);
        }

        public static DSinglePolygon ToSinglePolygon(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToSinglePolygon(multiSingleOnly, throwException);
        }

        public static DMultiPolygon ToMultiPolygon(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToMultiPolygon(multiSingleOnly, throwException);
        }

        public static DEnvelope ToEnvelope(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToEnvelope(multiSingleOnly, throwException);
        }

        public static DMultiPatch ToMultiPatch(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            if (geo == null)
                return null;
            else
                return geo.ToMultiPatch(multiSingleOnly, throwException);
        }

        public static DGeometryCollection ToGeometryCollection(DGeometry geo, bool multiSingleOnly, bool throwException)
        {
            // Same null passthrough as the other converters, written with the null-conditional
            // operator.
            return geo?.ToGeometryCollection(multiSingleOnly, throwException);
        }

        /// <summary>
        /// Converts to the requested kind. None gives null, Unknown returns the input unchanged,
        /// and any other unlisted value throws. The two flags are passed to the per-type conversion
        /// as they are.
        /// </summary>
        public static DGeometry ToGeometryType(GeometryType geometryType, DGeometry geometry, bool convertMultiSingleOnly, bool throwConvertException)
        {
            if (geometry == null)
                return null;

            switch (geometryType)
            {
                case GeometryType.Polygon:
                    return geometry.ToMultiPolygon(convertMultiSingleOnly, throwConvertException);
                case GeometryType.Polyline: 
                    return geometry.ToPolyline(convertMultiSingleOnly, throwConvertException);
                case GeometryType.Point:
                    return geometry.ToPoint(convertMultiSingleOnly, throwConvertException);
                case GeometryType.MultiPoint:
                    return geometry.ToMultiPoint(convertMultiSingleOnly, throwConvertException);
                case GeometryType.Path:
                    return geometry.ToLine(convertMultiSingleOnly, throwConvertException);
                case GeometryType.Ring:
                    return geometry.ToRing(convertMultiSingleOnly, throwConvertException);
                case GeometryType.SinglePolygon:
                    return geometry.ToSinglePolygon(convertMultiSingleOnly, throwConvertException);
                case GeometryType.MultiPatch:
                    return geometry.ToMultiPatch(convertMultiSingleOnly, throwConvertException);
                case GeometryType.GeometryCollection:
                    return geometry.ToGeometryCollection(convertMultiSingleOnly, throwConvertException);
                case GeometryType.Envelope:
                    return geometry.ToEnvelope(convertMultiSingleOnly, throwConvertException);
                case GeometryType.None:
                    return null;
                case GeometryType.Unknown:
                    return geometry;
                default:
                    throw new Exception("Invalid target Geometry type defined.");
            }
        }

        /// <summary>
        /// Extracts components of a dimension instead of converting the whole shape. The single
        /// kinds first collect the multi form, then reduce it to one element with exceptions off,
        /// so they yield null when that reduction fails. Kinds with no component mapping, such as
        /// Ring, throw.
        /// </summary>
        public static DGeometry GetComponents(GeometryType geometryType, DGeometry geometry)
        {
            if (geometry == null)
                return null;

            switch (geometryType)
            {
                case GeometryType.Polygon:
                    return geometry.GetPolygonComponents();
                case GeometryType.Polyline:
                    return geometry.GetLineComponents();
                case GeometryType.MultiPoint:
                    return geometry.GetPointComponents();
                case GeometryType.Point:
                    // The multi form is collected first, and only a single-element result can be
                    // reduced to one point.
                    DMultiPoint mp = geometry.GetPointComponents();
                    return mp?.ToPoint(multiSingleOnly: true, throwException: false);
                case GeometryType.SinglePolygon:
                    DMultiPolygon mp2 = geometry.GetPolygonComponents();
                    return mp2?.ToSinglePolygon(multiSingleOnly: true, throwException: false);
                case GeometryType.Path:
                    DPolyline x = geometry.GetLineComponents();
                    return x?.ToLine(multiSingleOnly: true, throwException: false);
                case GeometryType.None:
                    return null;
                case GeometryType.Unknown:
                    return geometry;
                default:
                    throw new Exception("Invalid target Geometry type defined.");
            }
        }

        public static DMultiPolygon GetPolygonComponents(DGeometry geo)
        {
            if (geo == null)
                return null;
            else
                return geo.GetPolygonComponents();
        }

        public static DPolyline GetLineComponents(DGeometry geo)
        {
            if (geo == null)
                return null;
            else
                return geo.GetLineComponents();
        }

        public static DMultiPoint GetPointComponents(DGeometry geo)
        {
            if (geo == null)
                return null;
            else
                return geo.GetPointComponents();
        }

        /// <summary>
        /// By default there are no polygon components, so subclasses that have areas override this.
        /// Callers must expect null.
        /// </summary>
        public virtual DMultiPolygon GetPolygonComponents()
        {
            return null;
        }

        /// <summary>
        /// By default there are no line components, so callers must expect null unless a subclass
        /// overrides this.
        /// </summary>
        public virtual DPolyline GetLineComponents()
        {
            return null;
        }

        /// <summary>
        /// By default there are no point components, so callers must expect null unless a subclass
        /// overrides this.
        /// </summary>
        public virtual DMultiPoint GetPointComponents()
        {
            return null;
        }
    }
}
