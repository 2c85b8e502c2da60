using QUARONEX.LibGo.Helpers;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Vector
{
	public static class DBoundingBoxExtensions
	{
		/// <summary>
		/// Extend the DBoundingBox to include another DBoundingBox by element wise min/max
		/// </summary>
		[UnsafeMultiRef]
		public static void Include(ref this DBoundingBox _this, in DBoundingBox bbox)
		{
			// Including the two corners covers the whole box, because they hold its per-axis
			// extremes. An empty bbox is not skipped here; Union does that.
			_this.Include(in bbox.Min);
			_this.Include(in bbox.Max);
		}

		/// <summary>
		/// Extend the DBoundingBox to include all points of a 3D DVector3[]
		/// </summary>
		public static void Include(ref this DBoundingBox _this, DVector3[] vecs)
		{
			foreach (var v in vecs)
			{
				_this.Include(in v);
			}
		}

		/// <summary>
		/// Extend the DBoundingBox to include all points of a 2D DVector2[]
		/// </summary>
		public static void Include(ref this DBoundingBox _this, DVector2[] vecs)
		{
			foreach (var v in vecs)
			{
				_this.Include(in v);
			}
		}

		/// <summary>
		/// Extend the DBoundingBox to include a DVector3
		/// </summary>
		public static void Include(ref this DBoundingBox _this, in DVector3 pos)
		{
			if (pos.X < _this.Min.X) _this.Min.X = pos.X;
			if (pos.X > _this.Max.X) _this.Max.X = pos.X;
			if (pos.Y < _this.Min.Y) _this.Min.Y = pos.Y;
			if (pos.Y > _this.Max.Y) _this.Max.Y = pos.Y;
			if (pos.Z < _this.Min.Z) _this.Min.Z = pos.Z;
			if (pos.Z > _this.Max.Z) _this.Max.Z = pos.Z;
		}

		/// <summary>
		/// Expand the maximum of the DBoundingBox by a value in each dimension where the box is flat
		/// </summary>
		public static DBoundingBox FlatExpanded(in this DBoundingBox bbox, double expand)
		{
			// Only Max moves, so a flat axis grows on its positive side. For example, Z from 5 to
			// 5 with expand 1 becomes 5 to 6.
			var max = bbox.Max;
			if (bbox.Min.X == bbox.Max.X)
			{
				max.X += expand;
			}
			if (bbox.Min.Y == bbox.Max.Y)
			{
				max.Y += expand;
			}
			if (bbox.Min.Z == bbox.Max.Z)
			{
				max.Z += expand;
			}
			return new DBoundingBox(bbox.Min, max);
		}

		/// <summary>
		/// Scale the DBoundingBox element wise with the components of DVector3
		/// </summary>
		public static DBoundingBox Scaled(in this DBoundingBox bbox, in DVector3 vec)
		{
			var min = DVector3.Scale(bbox.Min, vec);
			var max = DVector3.Scale(bbox.Max, vec);
			return new DBoundingBox(min, max);
		}

		/// <summary>
		/// Expand the DBoundingBox by size.X, size.Y and size.Z on each side of the matching axis
		/// </summary>
		public static void Expand(ref this DBoundingBox _this, in DVector3 size)
		{
			_this.Min -= size;
			_this.Max += size;
		}

		/// <summary>
		/// Expand the DBoundingBox with a value of length in all directions
		/// </summary>
		public static void Expand(ref this DBoundingBox _this, double length)
		{
			// A negative length shrinks the box on every side.
			_this.Min.X -= length;
			_this.Max.X += length;
			_this.Min.Y -= length;
			_this.Max.Y += length;
			_this.Min.Z -= length;
			_this.Max.Z += length;
		}

		/// <summary>
		/// Extend the DBoundingBox with 2d point
		/// </summary>
		public static void Include(ref this DBoundingBox _this, in DVector2 pos)
		{
			// The Z bounds are left unchanged.
			if (pos.X < _this.Min.X) _this.Min.X = pos.X;
			if (pos.X > _this.Max.X) _this.Max.X = pos.X;
			if (pos.Y < _this.Min.Y) _this.Min.Y = pos.Y;
			if (pos.Y > _this.Max.Y) _this.Max.Y = pos.Y;
		}

		public static void setExtent(ref this DBoundingBox _this, in Extent extent)
		{
			// The Z bounds are left unchanged.
			_this.Min.X = extent.Min.X;
			_this.Min.Y = extent.Min.Y;
			_this.Max.X = extent.Max.X;
			_this.Max.Y = extent.Max.Y;
		}

		/// <summary>
		/// Extend the current DBoundingBox by another DBoundingBox, ignoring empty boxes
		/// </summary>
		[SafeMultiRef]
		public static void Union(ref this DBoundingBox _this, in DBoundingBox bbox)
		{
			if (!bbox.isEmpty)
			{
				// An empty target is replaced by a copy of bbox, so its inverted bounds never
				// enter the result.
				if (_this.isEmpty)
				{
					_this = bbox;
					return;
				}

				_this.Include(in bbox);
			}
		}
	}
}
