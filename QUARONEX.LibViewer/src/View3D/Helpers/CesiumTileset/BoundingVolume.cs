/*
 * Holds one tile bounding volume in the three array forms a tileset JSON can carry: an oriented
 * box, a geographic region or a sphere. It turns that volume into an oriented bounding box or a
 * center point for the viewer. The array setters fix the element count on deserialization, and the
 * ShouldSerialize methods keep unset forms out of the written JSON. GetBoundingBox and GetCenter
 * choose the form in the same order (box first, then sphere, then region) and throw when none is
 * set. SetBoundingBox goes the other way and writes a box array from an existing oriented box.
 */
using glTF2Loader.Shared;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Exceptions;
using System;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.CesiumTileset
{
    public class BoundingVolume
    {
        /// <summary>
        /// Twelve values: the center in elements 0 to 2, then three half-axis vectors in 3 to 5, 6
        /// to 8 and 9 to 11, as read by GetBoundingBox and written by SetBoundingBox.
        /// </summary>
        private double[] m_box;
        [JsonConverter(typeof(ArrayConverter))]
        [JsonProperty("box")]
        public double[] Box
        {
            get { return m_box; }
            set
            {
                // Any length other than exactly 12 throws, and a null value is not accepted
                // either, since reading its Length throws before the field is set.
                if (value.Length < 12) throw new ArgumentException("Array not long enough");
                if (value.Length > 12) throw new ArgumentException("Array too long");
                m_box = value;
            }
        }

        /// <summary>
        /// Six values: elements 0 and 1 are the minimum and 2 and 3 the maximum of the two
        /// horizontal geographic coordinates, while 4 and 5 are the minimum and maximum height.
        /// </summary>
        private double[] m_region;
        [JsonConverter(typeof(ArrayConverter))]
        [JsonProperty("region")]
        public double[] Region
        {
            get { return m_region; }
            set
            {
                if (value.Length < 6) throw new ArgumentException("Array not long enough");
                if (value.Length > 6) throw new ArgumentException("Array too long");
                m_region = value;
            }
        }

        /// <summary>
        /// Four values: the center in elements 0 to 2 and the radius in element 3.
        /// </summary>
        private double[] m_sphere;
        [JsonConverter(typeof(ArrayConverter))]
        [JsonProperty("sphere")]
        public double[] Sphere
        {
            get { return m_sphere; }
            set
            {
                if (value.Length < 4) throw new ArgumentException("Array not long enough");
                if (value.Length > 4) throw new ArgumentException("Array too long");
                m_sphere = value;
            }
        }

        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize plus the property name before writing that
        /// property, so each form is written only when its array is set.
        /// </summary>
        public bool ShouldSerializeBox()
        {
            return m_box != null;
        }

        public bool ShouldSerializeRegion()
        {
            return m_region != null;
        }

        public bool ShouldSerializeSphere()
        {
            return m_sphere != null;
        }

        public DOrientedBoundingBox GetBoundingBox(BoxedDInstanceMatrix nodeToRootTransform)
        {
            DOrientedBoundingBox box;

            // Box and sphere are in the tile's local frame and so take the node-to-root transform;
            // a region is geographic and is placed by the WGS84-to-ECEF conversion instead,
            // without that transform.
            if (m_box != null || m_sphere != null)
            {
                if (m_box != null)
                {
                    var center = new DVector3(m_box[0], m_box[1], m_box[2]);
                    var a = new DVector3(m_box[3], m_box[4], m_box[5]);
                    var b = new DVector3(m_box[6], m_box[7], m_box[8]);
                    var c = new DVector3(m_box[9], m_box[10], m_box[11]);
                    box = DOrientedBoundingBox.Create(ref center, ref a, ref b, ref c);
                }
                else
                {
                    var center = new DVector3(m_sphere[0], m_sphere[1], m_sphere[2]);
                    var radius = m_sphere[3];
                    // A sphere becomes an axis-aligned box around its center, with the radius
                    // passed for all three axes.
                    box = DOrientedBoundingBox.CreateAABB(ref center, radius, radius, radius);
                }
                // A null transform leaves the box in the tile's own frame.
                if (nodeToRootTransform != null)
                {
                    box = box.Transformed(nodeToRootTransform);
                }
            }
            else if (m_region != null)
            {
                var coordTrans = EcefTransformation.Wgs84EcefTransformation.ToEcefTransform;

                // Extremes start inverted so the first converted corner sets both min and max.
                DVector3 min = new DVector3(double.MaxValue);
                DVector3 max = new DVector3(double.MinValue);

                var minWgs84 = new DVector3( m_region[0], m_region[1], m_region[4]);
                var maxWgs84 = new DVector3(m_region[2], m_region[3], m_region[5]);
                var wgs84Box = new DBoundingBox(ref minWgs84, ref maxWgs84);
                // All eight corners are converted because a box in geographic coordinates is
                // curved in ECEF, and its extremes there need not lie at the two given corners;
                // the result is the axis-aligned ECEF box around the converted corners.
                Span<DVector3> wgs84Corners = stackalloc DVector3[8];
                wgs84Box.getCorners(ref wgs84Corners);

                foreach( var corner in wgs84Corners)
                {
                    // A corner whose conversion fails is left out of the extremes.
                    if( coordTrans.TryTransform3D(corner, out var p))
                    {
                        min = DVector3.Min(ref min, ref p);
                        max = DVector3.Max(ref max, ref p);
                    }
                }

                box = new DBoundingBox(ref min, ref max).ToOBB();
            }
            else
            {
                throw new Exception("No BoundingVolume defined");
            }

            return box;
        }

        public DVector3 GetCenter(BoxedDInstanceMatrix nodeToRootTransform)
        {
            DVector3 center;

            // Same precedence as GetBoundingBox, so both methods read the same form when several
            // arrays are set.
            if (m_box != null || m_sphere != null)
            {
                // Already given in "elevation" space

                if (m_box != null)
                {
                    center = new DVector3(m_box[0], m_box[1], m_box[2]);
                }
                else
                {
                    center = new DVector3(m_sphere[0], m_sphere[1], m_sphere[2]);
                }

                if (nodeToRootTransform != null)
                {
                    center = nodeToRootTransform.Transform3D(center);
                }
            }
            else if (m_region != null)
            {
                var coordTrans = EcefTransformation.Wgs84EcefTransformation.ToEcefTransform;

                    // The center is taken midway in geographic coordinates and then converted,
                    // which need not match the center of the ECEF box that GetBoundingBox builds
                    // for the same region.
                    var minWgs84 = new DVector3(m_region[0], m_region[1], m_region[4]);
                var maxWgs84 = new DVector3(m_region[2], m_region[3], m_region[5]);
                    var wgs84Box = new DBoundingBox(ref minWgs84, ref maxWgs84);
                center = wgs84Box.getCenter();
                // Returns right away, so the node-to-root transform is not applied to a region
                // center.
                return coordTrans.Transform3D(center);
            }
            else
            {
                throw new Exception("No BoundingVolume defined");
            }

            return center;
        }

        /// <summary>
        /// Writes the field directly, skipping the setter check; region and sphere arrays are left
        /// as they are, but the box takes precedence in GetBoundingBox and GetCenter.
        /// </summary>
        public void SetBoundingBox(in DOrientedBoundingBox bbox)
        {
            /* center,
             * xAxis half-length, yAxis half-length, zAxis half-length]
             * The vector from the origin to the center of the box followed by three half-axes that define the size and orientation of the box.
             * The 3x3 transformation matrix is deﬁned by the rows, by starting with xAxis then yAxis then zAxis.
             */

            var box = new double[12];
            box[0] = bbox.Center.X;
            box[1] = bbox.Center.Y;
            box[2] = bbox.Center.Z;
            // Each half-axis is the direction vector scaled by its half-length, e.g. VectorA (1,
            // 0, 0) with HalfLengthA 2 gives (2, 0, 0).
            box[3] = bbox.HalfLengthA * bbox.VectorA.X;
            box[4] = bbox.HalfLengthA * bbox.VectorA.Y;
            box[5] = bbox.HalfLengthA * bbox.VectorA.Z;
            box[6] = bbox.HalfLengthB * bbox.VectorB.X;
            box[7] = bbox.HalfLengthB * bbox.VectorB.Y;
            box[8] = bbox.HalfLengthB * bbox.VectorB.Z;
            box[9] = bbox.HalfLengthC * bbox.VectorC.X;
            box[10] = bbox.HalfLengthC * bbox.VectorC.Y;
            box[11] = bbox.HalfLengthC * bbox.VectorC.Z;

            m_box = box;
        }
    }
}
