/*
 * Mutable triangle mesh: a vertex list, an optional index list with three entries per triangle,
 * and a cached bounding box, volume and per-vertex triangle membership. Each mutator clears only
 * the caches its change can affect. BuildMultiPatch hands the lists and any remaining caches to
 * DMultiPatch, and the static computeIndices derives indices and membership.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DMultiPatchBuilder : DGeometryBuilder
	{
		/// <summary>
		/// verts is never null. indices is null when the mesh is not indexed, and UseIndices reads
		/// and toggles that state.
		/// </summary>
		private IntelligentArrayList<DVector3> verts;
		private IntelligentArrayList<int> indices;

		public void AddVertex(DVector3 v)
		{
			verts.Add(v);

			CachedInTriangles = null;
			CachedWorldBox    = null;
			CachedVolume      = null;
		}

		public void AddIndex(int idx)
		{
			indices.Add(idx);

			// The bounding box is kept, since it depends only on vertex positions.
			CachedInTriangles = null;
			CachedVolume      = null;
		}

		/// <summary>
		/// With indices, moving a vertex keeps the triangle membership valid because indices are
		/// unchanged; without them equal vertices are merged, so the membership is dropped.
		/// </summary>
		public void SetVertex(int i, DVector3 v)
		{
			verts[i] = v;

			if (indices == null) CachedInTriangles = null;
			CachedWorldBox = null;
			CachedVolume   = null;
		}

		public void SetIndex(int i, int idx)
		{
			indices[i] = idx;

			CachedInTriangles = null;
			CachedVolume      = null;
		}

		public void RemoveVertexAt(int i)
		{
			verts.RemoveAt(i);

			CachedInTriangles = null;
			CachedWorldBox    = null;
			CachedVolume      = null;
		}

		public void RemoveIndexAt(int i)
		{
			indices.RemoveAt(i);

			CachedInTriangles = null;
			CachedVolume      = null;
		}

		public DVector3 GetVertex(int i)
		{
			return verts[i];
		}

		public int GetIndex(int i)
		{
			return indices[i];
		}

		public int VertexCount => verts.Count;

		public int IndexCount => indices.Count;

		public Cached<DBoundingBox> CachedWorldBox { get; private set; }

		public Cached<int[][]> CachedInTriangles { get; private set; }

		public Cached<double> CachedVolume { get; private set; }

		public bool UseIndices
		{
			get => indices != null;
			set
			{
				// Enabling keeps an existing index list; disabling throws away all indices.
				if (value)
				{
					if (indices == null) indices = new IntelligentArrayList<int>();
				}
				else
				{
					indices = null;
				}

				CachedInTriangles = null;
				CachedVolume      = null;
			}
		}

		/// <summary>
		/// Only written into the built multipatch when it holds at least one entry.
		/// </summary>
		public IntelligentArrayList<int> AdditionalOIDs = new IntelligentArrayList<int>();

		public bool MultiPointMode = true;

		public DMultiPatchBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			verts = new IntelligentArrayList<DVector3>();
		}

		protected override void spatRefChanged()
		{
		}

		protected override void zAwareChanged()
		{
		}

		public DMultiPatchBuilder(DMultiPatch multiPatch) : base(multiPatch.SpatRef, multiPatch.IsZAware)
		{
			verts = new IntelligentArrayList<DVector3>(multiPatch.verts);
			// A default index array in the source means the mesh is not indexed, so indices stays
			// null.
			if (multiPatch.indices.IsNotDefault()) indices = new IntelligentArrayList<int>(multiPatch.indices);

			if (multiPatch.AdditionalOIDs.IsNotDefault())
				AdditionalOIDs = new IntelligentArrayList<int>(multiPatch.AdditionalOIDs);

			MultiPointMode = multiPatch.MultiPointMode;

			// Caches are carried over and passed on unchanged by BuildMultiPatch until a mutator
			// clears them.
			CachedWorldBox   = multiPatch.CachedWorldBox;
			CachedInTriangles = multiPatch.CachedInTriangles;
			CachedVolume      = multiPatch.CachedVolume;
		}

		public DMultiPatch BuildMultiPatch()
		{
			// An indexed mesh must have both vertices and indices, or neither. The fully empty
			// case falls through and builds to null.
			if (indices != null)
			{
				if (indices.Count == 0 && verts.Count != 0)
					throw new Exception(
						"MultiPatch is defined to use indices but does have any indices defined.");

				if (indices.Count != 0 && verts.Count == 0)
					throw new Exception("MultiPatch has indices but no vertices defined.");
			}

			if (verts.Count == 0) return null;

			// Default immutable arrays stand for no additional OIDs and no indices in the built
			// object.
			var additionalOidsImmutable = default(ImmutableArray<int>);
			if (AdditionalOIDs.Count > 0) additionalOidsImmutable = AdditionalOIDs.MoveOrCopyToImmutable();

			var indicesImmutable = default(ImmutableArray<int>);
			if (indices != null) indicesImmutable = indices.MoveOrCopyToImmutable();

			return new DMultiPatch(verts.MoveOrCopyToImmutable(), indicesImmutable, additionalOidsImmutable,
				MultiPointMode, SpatRef, CachedWorldBox, CachedVolume, CachedInTriangles);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildMultiPatch();
		}

		[SafeMultiRef]
		public static void computeIndices(ref ImmutableArray<DVector3> _verts, ref ImmutableArray<int> _indices,
			out int[][] _inTriangles)
		{
			// Membership lists are indexed by vertex and hold the numbers of the triangles that
			// use that vertex.
			List<List<int>> vertIdxInTriangles;

			if (_indices.IsDefault)
			{
				// Unindexed input is read as consecutive triples, and leftover vertices after the
				// last full triple are dropped. Equal vertices are merged through the dictionary.
				// For example, triangles A,B,C and B,D,C give vertices A,B,C,D, indices
				// 0,1,2,1,3,2 and membership A:[0], B:[0,1], C:[0,1], D:[1].
				var numTris        = _verts.Length / 3;
				var newVerts       = new List<DVector3>();
				var newIndices     = new List<int>();
				var vertsInTriangles = new List<List<int>>();

				var mapping = new Dictionary<DVector3, int>();

				DVector3 curVert;
				int      vi;
				for (var i = 0; i < numTris; i++)
				for (var j = 0; j < 3; j++)
				{
					curVert = _verts[3 * i + j];
					if (!mapping.TryGetValue(curVert, out vi))
					{
						vi = newVerts.Count;
						newVerts.Add(curVert);
						mapping.Add(curVert, vi);
						vertsInTriangles.Add(new List<int>());
					}

					newIndices.Add(vi);
					// A vertex repeated within one triangle records that triangle once per
					// occurrence.
					vertsInTriangles[vi].Add(i);
				}

				_verts   = newVerts.ToImmutableArray();
				_indices = newIndices.ToImmutableArray();
				vertIdxInTriangles = vertsInTriangles;
			}
			else
			{
				// Indexed input keeps the vertices as they are. Every index must be below the
				// vertex count, and indices past the last full triple are ignored.
				var numVerts = _verts.Length;

				vertIdxInTriangles = new List<List<int>>(numVerts);
				for (var i = 0; i < numVerts; i++) vertIdxInTriangles.Add(new List<int>());

				var numTris = _indices.Length / 3;
				for (var i = 0; i < numTris; i++)
				for (var j = 0; j < 3; j++)
				{
					var vi = _indices[3 * i + j];
					vertIdxInTriangles[vi].Add(i);
				}
			}

			_inTriangles = new int[vertIdxInTriangles.Count][];
			for (var i = 0; i < _inTriangles.Length; i++) _inTriangles[i] = vertIdxInTriangles[i].ToArray();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			// Only XY moves, so the box and volume are cleared while triangle membership stays
			// valid. Each vertex keeps its Z.
			CachedWorldBox = null;
			CachedVolume   = null;

			for (var i = 0; i < verts.Count; i++)
			{
				var v = verts[i];
				v.setVec2(transform.Transform(v.getVec2()));
				verts[i] = v;
			}
		}

		#region property override

		public override GeometryType GeoType => GeometryType.MultiPatch;

		#endregion

		private readonly struct VertDist
		{
			public readonly int    vIdx;
			public readonly double dist;

			public VertDist(int vIdx, double dist)
			{
				this.vIdx = vIdx;
				this.dist = dist;
			}
		}
	}
}
