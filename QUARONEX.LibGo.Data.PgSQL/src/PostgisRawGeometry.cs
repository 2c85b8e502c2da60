using System;

namespace QUARONEX.LibGo.Data.PgSQL
{
    /// <summary>
    /// postgis geometry.
    /// </summary>
    public sealed class PostgisRawGeometry : IEquatable<PostgisRawGeometry>
    {
        /// <summary>
        /// Gets PostGIS Extended Well Known Binary (EWKB)
        /// </summary>
        public Byte[] EWkb { get; }

        /// <summary>
        /// Gets WKB byte order
        /// </summary>
        public Byte ByteOrder => EWkb[0];

        /// <summary>
        /// Gets if geometry has a spatial reference identifier (SRID).
        /// </summary>
        public Boolean HasSRID => ((ByteOrder == 0 ? EWkb[1] : EWkb[4]) & 32) != 0;

        /// <summary>
        /// Gets spatial reference identifier number (SRID).
        /// </summary>
        public UInt32 SRID
        {
            get
            {
                // A missing SRID also reports 0, so use HasSRID to tell it apart from a stored 0.
                if (!HasSRID) return 0;
                // Any nonzero byte order is read as little-endian, with the SRID in bytes 5 to 8,
                // low byte first. For example, E6 10 00 00 gives 0x10E6 = 4326.
                if (ByteOrder != 0) return (UInt32)(EWkb[5] | (EWkb[6] << 8) | (EWkb[7] << 16) | (EWkb[8] << 24));
                // Big-endian (byte order 0) puts the most significant SRID byte at index 5.
                return (UInt32)(EWkb[8] | (EWkb[7] << 8) | (EWkb[6] << 16) | (EWkb[5] << 24));
            }
        }

        /// <summary>
        /// Creates the new instance of <see cref="PostgisRawGeometry"/>.
        /// </summary>
        /// <param name="ewkb">postgis geometry EWKB data</param>
        public PostgisRawGeometry(Byte[] ewkb) => EWkb = ewkb;

        /// <summary>
        /// Compares other <see cref="PostgisRawGeometry"/>.
        /// </summary>
        /// <param name="other">The <see cref="PostgisRawGeometry"/> to compare this instance to.</param>
        public Boolean Equals(PostgisRawGeometry other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other) || EWkb == other.EWkb) return true;
            // Checking the length first keeps the loop index within other.EWkb.
            if (EWkb.Length != other.EWkb.Length) return false;
            for (Int32 i = 0; i < EWkb.Length; i++)
                if (EWkb[i] != other.EWkb[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Compares other <see cref="PostgisRawGeometry"/>.
        /// </summary>
        /// <param name="obj">The <see cref="PostgisRawGeometry"/> to compare this instance to.</param>
        public override Boolean Equals(Object obj) => Equals(obj as PostgisRawGeometry);

        /// <summary>
        /// Checks if two instance are equal.
        /// </summary>
        /// <param name="x">first <see cref="PostgisRawGeometry"/></param>
        /// <param name="y">second <see cref="PostgisRawGeometry"/></param>
        public static Boolean operator ==(PostgisRawGeometry x, PostgisRawGeometry y)
        {
            // Handles a null left operand, so x.Equals is never called on null.
            if (ReferenceEquals(x, null)) return ReferenceEquals(y, null);
            return x.Equals(y);
        }

        /// <summary>
        /// Checks if two instance are different.
        /// </summary>
        /// <param name="x">first <see cref="PostgisRawGeometry"/></param>
        /// <param name="y">second <see cref="PostgisRawGeometry"/></param>
        public static Boolean operator !=(PostgisRawGeometry x, PostgisRawGeometry y) => !(x == y);

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        public override Int32 GetHashCode()
        {
            unchecked
            {
                Int32 hash = 266370105;
                hash ^= EWkb.Length.GetHashCode();
                // Shifting by i % 24 keeps each byte within 31 bits. Bytes 24 positions apart
                // share a shift and can cancel out. Equal arrays always hash equally, which
                // matches Equals.
                for (Int32 i = 0; i < EWkb.Length; i++) hash ^= EWkb[i] << (i % 24);
                return hash;
            }
        }

        /// <summary>
        /// Convert object to string representation.
        /// </summary>
        public override String ToString() => $"Geom(SRID[{SRID}],EWKB[{EWkb.Length}])";
    }
}
