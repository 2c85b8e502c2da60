/*
 * Represents a 3D triangle mesh as a vertex array plus an optional index array. When indices are
 * present, every three indices form one triangle; when indices are default, every three
 * consecutive vertices form one. CreatePlane turns a row-major grid of heights into such a mesh
 * and can drop no-data cells and compact the vertices. Instances are immutable: filter, adjust and
 * transform operations return the same instance when nothing changes, or a new one sharing the
 * index array. A lazily cached world bounding box drives the extent, height, hit-test and label
 * queries, while conversions expose the triangles as points or per-triangle polygons.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;


namespace QUARONEX.LibGo.Vector {
	public sealed partial class DMultiPatch : DGeometry {

		public enum StructureType { Plane = 0, Cube = 1, Sphere = 2 };

		public static bool DefaultMultiPointMode;

		/// <summary>
		/// Never default or empty, because every constructor throws otherwise.
		/// </summary>
		public readonly ImmutableArray<DVector3> verts;
		/// <summary>
		/// May be default, meaning consecutive triples of verts are the triangles; an explicit
		/// empty array is rejected by the constructors. Consumers read Length / 3 faces, so any
		/// leftover indices are ignored.
		/// </summary>
		public readonly ImmutableArray<int> indices;
		/// <summary>
		/// The initializer is overwritten by every constructor, so the value always comes from the
		/// caller.
		/// </summary>
		public readonly bool MultiPointMode = true;
		/// <summary>
		/// Left default by the first two constructors and carried unchanged into filtered, adjusted
		/// and transformed copies.
		/// </summary>
		public readonly ImmutableArray<int> AdditionalOIDs;

		private Cached<int[][]> cachedInTriangles;
		/// <summary>
		/// Null until WorldBox first computes it. Transformed copies start with null so the box is
		/// rebuilt from the new coordinates.
		/// </summary>
		public Cached<DBoundingBox> CachedWorldBox { get; private set; }
		public Cached<int[][]> CachedInTriangles { get { return cachedInTriangles; } }
		/// <summary>
		/// Only passed through in this code: adjusted copies keep it and transformed copies reset
		/// it to null.
		/// </summary>
		public Cached<double> CachedVolume { get; private set; }


		/// <summary>
		/// Triangulates a grid stored row by row, with slices vertices per row and stacks rows, so
		/// vertex (column j, row i) sits at j + i*slices. Each cell has corners i1 (j,i), i2
		/// (j+1,i), i3 (j,i+1) and i4 (j+1,i+1), and splits into triangles (i1,i2,i3) and
		/// (i2,i4,i3). For example, slices 3 and stacks 2 give two cells with indices 0,1,3, 1,4,3,
		/// 1,2,4, 2,5,4. With a noDataValue, verts is replaced through the ref parameter by only
		/// the vertices some triangle uses.
		/// </summary>
		private static ImmutableArray<int> createPlaneIndices(int slices, int stacks, double? noDataValue, ref ImmutableArray<DVector3> verts) {
			if (noDataValue != null) {
				ImmutableArray<DVector3> arr = verts;
				int n = arr.Length;
				// Maps an input vertex index to its position in the compacted list. The value -1
				// means not yet copied, which lets addVert detect first use.
				int[] vIdx = new int[n];
				for (int i = 0; i < n; i++) vIdx[i] = -1;
				IntelligentArrayList<DVector3> verts2 = new IntelligentArrayList<DVector3>(arr.Length);
				IntelligentArrayList<int> indices = new IntelligentArrayList<int>(6 * (slices - 1) * (stacks - 1));

				// Z is compared with == against the no-data value, so only exact matches count as
				// missing.
				double cmpVal = noDataValue.Value;
				for (int i = 0; i < stacks - 1; i++) {
					for (int j = 0; j < slices - 1; j++) {
						int i1 = j + i * slices;
						int i2 = (j + 1) + i * slices;
						int i3 = j + (i + 1) * slices;
						int i4 = (j + 1) + (i + 1) * slices;

						// When the top-right corner i2 is missing, the cell is split along the
						// other diagonal, and triangle (i1,i4,i3) is kept if its three corners are
						// valid.
						if (arr[i2].Z == cmpVal) {
							if (arr[i1].Z != cmpVal && arr[i3].Z != cmpVal && arr[i4].Z != cmpVal) {
								addVert(i1, arr, vIdx, verts2, indices);
								addVert(i4, arr, vIdx, verts2, indices);
								addVert(i3, arr, vIdx, verts2, indices);
							}
						}
						else if (arr[i3].Z == cmpVal) {
							// Here i2 is valid but the bottom-left corner i3 is missing, so the
							// remaining triangle is (i1,i2,i4).
							if (arr[i1].Z != cmpVal && arr[i2].Z != cmpVal && arr[i4].Z != cmpVal) {
								addVert(i1, arr, vIdx, verts2, indices);
								addVert(i2, arr, vIdx, verts2, indices);
								addVert(i4, arr, vIdx, verts2, indices);
							}
						}
						else {
							// Both i2 and i3 are valid here, so each standard triangle survives
							// when its own third corner, i1 or i4, is valid. A cell with one
							// missing corner thus keeps one triangle, and a cell with two or more
							// missing corners keeps none.
							if (arr[i1].Z != cmpVal) {
								addVert(i1, arr, vIdx, verts2, indices);
								addVert(i2, arr, vIdx, verts2, indices);
								addVert(i3, arr, vIdx, verts2, indices);
							}
							if (arr[i4].Z != cmpVal) {
								addVert(i2, arr, vIdx, verts2, indices);
								addVert(i4, arr, vIdx, verts2, indices);
								addVert(i3, arr, vIdx, verts2, indices);
							}
						}
					}
				}
				// If every cell was dropped, both lists are empty, and the constructor called from
				// CreatePlane then throws for the empty vertex array.
				verts = verts2.MoveOrCopyToImmutable();
				return indices.MoveOrCopyToImmutable();
			}
			else {
				// Without a no-data value, every vertex is kept and each cell always yields both
				// triangles in the standard split.
				IntelligentArrayList<int> indices = new IntelligentArrayList<int>(6 * (slices - 1) * (stacks - 1));
				for (int i = 0; i < stacks - 1; i++) {
					for (int j = 0; j < slices - 1; j++) {
						indices.Add(j + i * slices);
						indices.Add((j + 1) + i * slices);
						indices.Add(j + (i + 1) * slices);
						indices.Add((j + 1) + i * slices);
						indices.Add((j + 1) + (i + 1) * slices);
						indices.Add(j + (i + 1) * slices);
					}
				}
				return indices.MoveOrCopyToImmutable();
			}
		}

		public override DGeometry CreateFiltered(IVertexFilter filter, List<ProblemPosition> problems) {
			return this.CreateFilteredMultiPatch(filter, problems);
		}

		/// <summary>
		/// Works copy-on-write. The builder is created only when CheckVertex first returns true; at
		/// that point the earlier vertices are copied in, and later unchanged vertices are copied
		/// one by one. A returned vector replaces only XY, and Z is kept. If CheckVertex never
		/// returns true, the same instance comes back. Otherwise the result shares indices and
		/// AdditionalOIDs but none of the caches.
		/// </summary>
		public DMultiPatch CreateFilteredMultiPatch(IVertexFilter filter, List<ProblemPosition> problems) {
			ImmutableArrayFixedSizeBuilder<DVector3> arrVerts = null;

			for (int i = 0; i < verts.Length; i++) {
				if (filter.CheckVertex(verts[i].getVec2(), out DVector2 vec, problems)) {
					if (arrVerts == null) {
						arrVerts = new ImmutableArrayFixedSizeBuilder<DVector3>(verts.Length);
						for (int j = 0; j < i; j++) arrVerts[j] = verts[j];
					}
					arrVerts[i] = new DVector3(vec, verts[i].Z);
				}
				else if (arrVerts != null) {
					arrVerts[i] = verts[i];
				}
			}

			if (arrVerts != null) return new DMultiPatch(arrVerts.MoveToImmutable(), indices, this.AdditionalOIDs, this.MultiPointMode, SpatRef);
			return this;
		}

		/// <summary>
		/// Appends the compacted index of input vertex idx, copying the vertex into verts on first
		/// use so shared corners are stored once. For example, the first use of idx 4 with 2
		/// vertices already copied stores 2 in vIdx[4] and adds 2; later uses just add 2.
		/// </summary>
		static void addVert(int idx, ImmutableArray<DVector3> arr, int[] vIdx, IntelligentArrayList<DVector3> verts, IntelligentArrayList<int> indices) {
			int i = vIdx[idx];
			if (i == -1) {
				i = verts.Count;
				vIdx[idx] = i;
				verts.Add(arr[idx]);
			}
			indices.Add(i);
		}

		/// <summary>
		/// verts is a by-value parameter, so the compaction in createPlaneIndices replaces only
		/// this local before it reaches the constructor. The no-data path reads every grid index,
		/// so verts needs at least slices*stacks entries.
		/// </summary>
		public static DMultiPatch CreatePlane(ImmutableArray<DVector3> verts, int slices, int stacks, double? noDataValue, bool multiPointMode, ISpatRef spatRef) {
			ImmutableArray<int> indices = createPlaneIndices(slices, stacks, noDataValue, ref verts);
			return new DMultiPatch(verts, indices, multiPointMode, spatRef);
		}

		/// <summary>
		/// Leaves indices default, so the mesh is read as consecutive vertex triples.
		/// </summary>
		public DMultiPatch(ImmutableArray<DVector3> verts, bool multiPointMode, ISpatRef spatRef) : base(spatRef, true) {
			if (verts.IsDefaultOrEmpty) throw new Exception("Cannot create empty MultiPatch.");

			this.verts = verts;
			MultiPointMode = multiPointMode;
		}

		public DMultiPatch(ImmutableArray<DVector3> verts, ImmutableArray<int> indices, bool multiPointMode, ISpatRef spatRef) : base(spatRef, true) {
			if (verts.IsDefaultOrEmpty) throw new Exception("Cannot create empty MultiPatch.");
			// A default indices array is accepted and means unindexed triples; only an explicit
			// empty array is rejected.
			if (indices.IsNotDefault() && indices.Length == 0) throw new Exception("Cannot create empty MultiPatch.");

			this.verts = verts;
			this.indices = indices;
			MultiPointMode = multiPointMode;
		}

		public DMultiPatch(ImmutableArray<DVector3> verts, ImmutableArray<int> indices, ImmutableArray<int> additionalOIDs, bool multiPointMode, ISpatRef spatRef) : base(spatRef, true) {
			if (verts.IsDefaultOrEmpty) throw new Exception("Cannot create empty MultiPatch.");
			if (indices.IsNotDefault() && indices.Length == 0) throw new Exception("Cannot create empty MultiPatch.");

			this.verts = verts;
			this.indices = indices;
			this.AdditionalOIDs = additionalOIDs;
			MultiPointMode = multiPointMode;
		}

		/// <summary>
		/// Lets copies reuse caches whose values still hold. Any cache may be null; WorldBox
		/// refills the box cache on demand.
		/// </summary>
		public DMultiPatch(ImmutableArray<DVector3> verts, ImmutableArray<int> indices, ImmutableArray<int> additionalOIDs,
								bool multiPointMode, ISpatRef spatRef,
								Cached<DBoundingBox> cachedWorldBox, Cached<double> cachedVolume, Cached<int[][]> cachedInTriangles) : base(spatRef, true) {
			if (verts.IsDefaultOrEmpty) throw new Exception("Cannot create empty MultiPatch.");
			if (indices.IsNotDefault() && indices.Length == 0) throw new Exception("Cannot create empty MultiPatch.");

			this.verts = verts;
			this.indices = indices;
			this.AdditionalOIDs = additionalOIDs;
			MultiPointMode = multiPointMode;

			this.CachedWorldBox = cachedWorldBox;
			this.CachedVolume = cachedVolume;
			this.cachedInTriangles = cachedInTriangles;
		}

		/// <summary>
		/// Meshes are not checked, so validity queries always succeed, SetIsValid does nothing and
		/// GetValid returns the instance itself.
		/// </summary>
		public override bool IsValid() {
			return true;
		}

		public override bool IsConfirmedValid() {
			return true;
		}

		public override void SetIsValid() {
		}
		public override DGeometry GetValid(List<ProblemPosition> problems, bool unmodifiedIsValid = false) {
			return this.GetValidMultiPatch(problems);
		}
		public DMultiPatch GetValidMultiPatch(List<ProblemPosition> problems) {
			return this;
		}

		/// <summary>
		/// Derived from the lazily cached 3D box, so the first call scans all vertices.
		/// </summary>
		public override Extent Extent { get { return WorldBox.getExtent(); } }
		public override IEnumerable<DVector2> OnePointPerPart {
			get {
				// The constructors guarantee at least one vertex, so First has an element to
				// return.
				yield return verts.First().getVec2();
			}
		}

		public override IEnumerable<DVector2> AllPoints {
			get {
				foreach (DVector3 v in verts) yield return v.getVec2();
			}
		}
		public override IEnumerable<DVector3> AllPoints3D { get { return verts; } }
		/// <summary>
		/// A mesh exposes no paths, so this enumeration is empty.
		/// </summary>
		public override IEnumerable<DPath> EnumeratePaths() { yield break; }

		/// <summary>
		/// All label variants return the 2D extent center, which can fall outside the triangles
		/// when the footprint is not convex.
		/// </summary>
		public override IEnumerable<DVector2> LabelPoints {
			get {
				if (verts.Length > 0) yield return Extent.Center;
			}
		}

		public override IEnumerable<(DVector2, DSinglePolygon, DVector2)> EnumerateLabelPoints(bool onlyOne, double minExtentDiagLenSq) {
			if (verts.Length > 0) yield return (Extent.Center, null, default);
		}

		public override IEnumerable<(DVector2, float, DSinglePolygon, DVector2)> EnumerateRotatedLabelPoints(bool onlyOne, double minExtentDiagLenSq) {
			if (verts.Length > 0) yield return (Extent.Center, 0f, null, default);
		}

		public override void AddLabelParts(List<LabelGeometryPart> parts, bool onlyOneLabel) {
			if (verts.Length > 0) parts.Add(new LabelGeometryPart(new DPoint(Extent.Center, SpatRef), GeometryType.Point, true));
		}

		/// <summary>
		/// Because verts is never empty after construction, these return the Z range of the world
		/// box.
		/// </summary>
		public override double MinHeight {
			get {
				if (verts.Length > 0) return WorldBox.Min.Z; else return double.MaxValue;
			}
		}
		public override double MaxHeight {
			get {
				if (verts.Length > 0) return WorldBox.Max.Z; else return double.MinValue;
			}
		}
		public override double MinZ { get { return WorldBox.Min.Z; } }
		public override double MaxZ { get { return WorldBox.Max.Z; } }

		public override DBoundingBox GetBoundingBox() {
			return WorldBox;
		}

		public DBoundingBox WorldBox {
			get {
				if (CachedWorldBox == null) CachedWorldBox = new Cached<DBoundingBox>(DBoundingBox.computeBBox(verts));
				return CachedWorldBox.Value;
			}
		}

		public override GeometryType GeoType { get { return GeometryType.MultiPatch; } }
		public override int PointCount { get { return verts.Length; } }
		public override int GeometryCount { get { return 1; } }

		/// <summary>
		/// Point and hit tests use only the 2D extent, not the triangles, so a point in a gap of
		/// the mesh still counts as inside.
		/// </summary>
		public override bool IsPointInsideSimple(DVector2 point) { return Extent.isPointInside(point); }

		public override bool HitTest(DVector2 point, double tolerance) {
			return Extent.isPointInsideWithTolerance(point, tolerance);
		}

		public override bool HitTest(Extent hitExtent) {
			return Extent.Intersects(Extent, hitExtent);
		}

		/// <summary>
		/// Projects each triangle to XY as a closed four-point ring, with the first point repeated,
		/// and unions all rings into the 2D footprint. Face count uses integer division, so with 7
		/// indices only 2 triangles are read.
		/// </summary>
		public DMultiPolygon getBorderPolygon(bool zAware) {
			int faceCount;
			if (indices.IsNotDefault()) faceCount = indices.Length / 3; else faceCount = verts.Length / 3;

			List<DSinglePolygon> polys = new List<DSinglePolygon>(faceCount);
			for (int i = 0; i < faceCount; i++) {
				DVector3 p1, p2, p3;
				if (indices.IsNotDefault()) {
					p1 = verts[indices[3 * i]];
					p2 = verts[indices[(3 * i) + 1]];
					p3 = verts[indices[(3 * i) + 2]];
				}
				else {
					p1 = verts[3 * i];
					p2 = verts[(3 * i) + 1];
					p3 = verts[(3 * i) + 2];
				}
				ImmutableArrayFixedSizeBuilder<DVector2> vertBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(4);
				vertBuilder[0] = p1.getVec2();
				vertBuilder[1] = p2.getVec2();
				vertBuilder[2] = p3.getVec2();
				vertBuilder[3] = vertBuilder[0];
				polys.Add(new DSinglePolygon(vertBuilder.MoveToImmutable(), SpatRef));
			}

			return GeometryOperator.ComputeUnionCascaded(polys, GeoOpCheckMode.DefaultValidateOnly);
		}

		public override DGeometry CreateAdjusted(ISpatRef spatRef, bool zAware) {
			return this.CreateAdjustedMultiPatch(spatRef, zAware);
		}

		public DMultiPatch CreateAdjustedMultiPatch(ISpatRef spatRef, bool zAware) {
			// Coordinates do not change here, so a new instance reuses all three caches; the same
			// instance is returned when neither spatial reference nor Z-awareness differs.
			if (spatRef == SpatRef && zAware == IsZAware) return this;
			return new DMultiPatch(verts, indices, AdditionalOIDs, MultiPointMode, spatRef, CachedWorldBox, CachedVolume, cachedInTriangles);
		}

		public override DGeometry CreateTransformed(ICoordTransform transform) {
			return this.CreateTransformedMultiPath(transform);
		}

		/// <summary>
		/// Transforms only XY and keeps each Z. When the transform sets a geographic target and no
		/// refX is given, refX becomes the transformed X of the source extent center, and each
		/// transformed X is passed to CheckGeographicX with it. The result keeps indices,
		/// AdditionalOIDs and the triangle cache, but resets box and volume caches to null because
		/// the coordinates moved.
		/// </summary>
		public DMultiPatch CreateTransformedMultiPath(ICoordTransform transform, double refX = double.NaN) {
			if (transform == null) return this;

			ISpatRef spatRef = SpatRef;
			if (transform.SetSpatRef) {
				if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic()) {
					refX = transform.Transform(Extent.Center).X;
				}

				spatRef = transform.TargetSpatRef;
			}

			int vpCnt = verts.Length;
			ImmutableArrayFixedSizeBuilder<DVector3> vertBuilder = new ImmutableArrayFixedSizeBuilder<DVector3>(vpCnt);

			if (double.IsNaN(refX)) {
				for (int i = 0; i < vpCnt; i++) {
					DVector3 v = verts[i];
					v.setVec2(transform.Transform(v.getVec2()));
					vertBuilder[i] = v;
				}
			}
			else {
				for (int i = 0; i < vpCnt; i++) {
					DVector3 v = verts[i];
					v.setVec2(transform.Transform(v.getVec2()));
					v.X.CheckGeographicX(refX);
					vertBuilder[i] = v;
				}
			}

			return new DMultiPatch(vertBuilder.MoveToImmutable(), indices, AdditionalOIDs, MultiPointMode, spatRef, null, null, cachedInTriangles);
		}


		public override DGeometry CreateTransformed3D(ICoordTransform3D transform) {
			return this.CreateTransformed3DMultiPath(transform);
		}

		/// <summary>
		/// Follows the same flow as the 2D version, but Transform3D maps whole vertices, so Z may
		/// change too. The extent center used for refX is lifted to Z 0 first.
		/// </summary>
		public DMultiPatch CreateTransformed3DMultiPath(ICoordTransform3D transform, double refX = double.NaN) {
			if (transform == null) return this;

			ISpatRef spatRef = SpatRef;
			if (transform.SetSpatRef) {
				if (double.IsNaN(refX) && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic()) {
					refX = transform.Transform3D(new DVector3(Extent.Center, 0)).X;
				}

				spatRef = transform.TargetSpatRef;
			}

			int vpCnt = verts.Length;

			ImmutableArrayFixedSizeBuilder<DVector3> vertBuilder = new ImmutableArrayFixedSizeBuilder<DVector3>(vpCnt);

			if (double.IsNaN(refX)) {
				for (int i = 0; i < vpCnt; i++) {
					vertBuilder[i] = transform.Transform3D(verts[i]);
				}
			}
			else {
				for (int i = 0; i < vpCnt; i++) {
					DVector3 v = transform.Transform3D(verts[i]);
					v.X.CheckGeographicX(refX);
					vertBuilder[i] = v;
				}
			}

			return new DMultiPatch(vertBuilder.MoveToImmutable(), indices, AdditionalOIDs, MultiPointMode, spatRef, null, null, cachedInTriangles);
		}

		/// <summary>
		/// Densifying and generalizing return the mesh unchanged, and snapping always reports no
		/// snap.
		/// </summary>
		public override DGeometry CreateDensified(double maxDist) {
			return this;
		}

		public override DGeometry CreateGeneralized(double tolerance, IGeometrySimplifier simplifier) {
			return this;
		}

		public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist) {
			snapPos = default;
			snapDist = -1;
			return false;
		}

		public override void AddSnapPositions(DVector2 pos, double maxSnapDist, bool allowLineSnaps,
			bool allowTracing, ISnapInfo snapInfo, List<SnapPosition> snapPositions) {

		}

		public override DLine TryGetLineFromTo(int fromSegmentId, double fromSegmentFactor, int toSegmentId, double toSegmentFactor, bool handleClosedLineAsRing = false) {
			return null;
		}

		public DMultiPatchBuilder CreateMultiPatchBuilder() {
			return new DMultiPatchBuilder(this);
		}

		public override DGeometryBuilder CreateBuilder() {
			return this.CreateMultiPatchBuilder();
		}

		public override IAddMissingVertices PrepareMissingVertices() {
			return new DummyMissingVertices(this);
		}


		/// <summary>
		/// WKB output is not available for meshes: both the size query and the writer throw.
		/// </summary>
		public override int GetWkbSize(WkbStyle style, int srid) {
			throw new NotSupportedException();
		}

		public override void WriteWkbBytes(WriteBuffer writeBuffer, WkbStyle style, int srid) {
			throw new NotSupportedException();
		}

		public override DPoint ToPoint(bool multiSingleOnly, bool throwException) {
			if (throwException) throw new Exception("Cannot convert Polyline to Point.");
			return null;
		}
		/// <summary>
		/// Returns every vertex as a point and drops the triangle structure. Z values are carried
		/// only when the geometry is Z-aware; otherwise values is a default array.
		/// </summary>
		public override DMultiPoint ToMultiPoint(bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) throw new Exception("Cannot convert MultiPatch to MultiPoint (Only MultiSingle Conversion was allowed).");
				return null;
			}

			IntelligentArrayList<DVector2> verts2 = new IntelligentArrayList<DVector2>(verts.Length);
			foreach (DVector3 v in verts) verts2.Add(v.getVec2());
			ImmutableArray<DVector2> verts2Imm = verts2.MoveOrCopyToImmutable();

			ImmutableArray<double> values;
			if (IsZAware) {
				IntelligentArrayList<double> values2 = new IntelligentArrayList<double>(verts2.Count);
				foreach (DVector3 v in verts) values2.Add(v.Z);
				values = values2.MoveOrCopyToImmutable();
			}
			else {
				values = new ImmutableArray<double>();
			}

			return new DMultiPoint(verts2Imm, values, SpatRef);
		}
		public override DLine ToLine(bool multiSingleOnly, bool throwException) {
			if (throwException) throw new Exception("Cannot convert MultiPatch to Line.");
			return null;
		}
		public override DPolyline ToPolyline(bool multiSingleOnly, bool throwException) {
			if (throwException) throw new Exception("Cannot convert MultiPatch to Polyline.");
			return null;
		}
		public override DRing ToRing(bool multiSingleOnly, bool throwException) {
			if (throwException) throw new Exception("Cannot convert MultiPatch to Ring.");
			return null;
		}

		public override DSinglePolygon ToSinglePolygon(bool multiSingleOnly, bool throwException) {
			if (throwException) throw new Exception("Cannot convert MultiPatch to SinglePolygon.");
			return null;
		}

		/// <summary>
		/// Builds one polygon per triangle, each a closed ring with a Z value per vertex, reading
		/// triangles through indices or consecutive triples as getBorderPolygon does. When
		/// multiSingleOnly is set and throwException is false, the conversion still proceeds rather
		/// than returning null.
		/// </summary>
		public override DMultiPolygon ToMultiPolygon(bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) throw new Exception("Cannot convert MultiPatch to MultiPolygon.");
			}

			int faceCount;
			if (indices.IsNotDefault()) faceCount = indices.Length / 3; else faceCount = verts.Length / 3;

			ImmutableArrayFixedSizeBuilder<DSinglePolygon> polys = new ImmutableArrayFixedSizeBuilder<DSinglePolygon>(faceCount);
			for (int i = 0; i < faceCount; i++) {
				DVector3 p1, p2, p3;
				if (indices.IsNotDefault()) {
					p1 = verts[indices[3 * i]];
					p2 = verts[indices[(3 * i) + 1]];
					p3 = verts[indices[(3 * i) + 2]];
				}
				else {
					p1 = verts[3 * i];
					p2 = verts[(3 * i) + 1];
					p3 = verts[(3 * i) + 2];
				}
				ImmutableArrayFixedSizeBuilder<DVector2> vertBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(4);
				vertBuilder[0] = p1.getVec2();
				vertBuilder[1] = p2.getVec2();
				vertBuilder[2] = p3.getVec2();
				vertBuilder[3] = vertBuilder[0];

				ImmutableArrayFixedSizeBuilder<double> valueBuilder = new ImmutableArrayFixedSizeBuilder<double>(4);
				valueBuilder[0] = p1.Z;
				valueBuilder[1] = p2.Z;
				valueBuilder[2] = p3.Z;
				valueBuilder[3] = valueBuilder[0];

				polys[i] = new DSinglePolygon(new DRing(vertBuilder.MoveToImmutable(), valueBuilder.MoveToImmutable(), SpatRef));
			}

			return DMultiPolygon.Create(polys.MoveToImmutable(), SpatRef, true);
		}

		/// <summary>
		/// Returns the envelope from GetEnvelope, but only when multiSingleOnly is false.
		/// </summary>
		public override DEnvelope ToEnvelope(bool multiSingleOnly, bool throwException) {
			if (multiSingleOnly) {
				if (throwException) throw new Exception("Cannot convert MultiPatch to Envelope (Only MultiSingle Conversion was allowed).");
				return null;
			}
			return GetEnvelope();
		}

		public override DMultiPatch ToMultiPatch(bool multiSingleOnly, bool throwException) {
			return this;
		}

		public override DGeometryCollection ToGeometryCollection(bool multiSingleOnly, bool throwException) {
			return new DGeometryCollection(this);
		}

		public override bool IsSame(DGeometry other) {
			// other is cast with as, so a geometry that is not a mesh reaches IsSameMultiPatch as
			// null.
			return this.IsSameMultiPatch(other as DMultiPatch);
		}





	}
}
