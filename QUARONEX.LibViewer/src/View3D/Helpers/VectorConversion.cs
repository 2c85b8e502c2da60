using System.Numerics;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// Vector conversion between <see cref="DVector2"/> /<see cref="DVector3"/> to <see cref="Vector2"/>/<see cref="Vector3"/>.
    /// </summary>
    public static class VectorConversion
    {
        /// <summary>
        /// Converts a <see cref="DVector2"/> to a <see cref="Vector2"/>.
        /// </summary>
        /// <param name="vec">Vector to be converted.</param>
        /// <returns>Converted vector of type <see cref="Vector2"/>.</returns>
        public static Vector2 ToVecF(this in DVector2 vec)
        {
            // The narrowing cast to float drops precision. World coordinates near 2,600,000 keep
            // only about 0.25 units of resolution, so pass local offsets rather than raw world
            // positions.
            return new Vector2((float)vec.X, (float)vec.Y);
        }

        /// <summary>
        /// Converts a <see cref="DVector3"/> to a <see cref="Vector3"/>.
        /// </summary>
        /// <param name="vec">Vector to be converted.</param>
        /// <returns>Converted vector of type <see cref="Vector3"/>.</returns>
        public static Vector3 ToVecF(this in DVector3 vec)
        {
            return new Vector3((float)vec.X, (float)vec.Y, (float)vec.Z);
        }

        /// <summary>
        /// Converts a <see cref="Vector2"/> to a <see cref="DVector2"/>.
        /// </summary>
        /// <param name="vec">Vector to be converted.</param>
        /// <returns>Converted vector of type <see cref="DVector2"/>.</returns>
        public static DVector2 ToVecD(this in Vector2 vec)
        {
            // Widening float to double is exact, but it cannot restore precision already lost.
            return new DVector2(vec.X, vec.Y);
        }

        /// <summary>
        /// Converts a <see cref="Vector3"/> to a <see cref="DVector3"/>.
        /// </summary>
        /// <param name="vec">Vector to be converted.</param>
        /// <returns>Converted vector of type <see cref="DVector3"/>.</returns>
        public static DVector3 ToVecD(this in Vector3 vec)
        {
            return new DVector3(vec.X, vec.Y, vec.Z);
        }
    
        /// <summary>
        /// Converts a <see cref="DBoundingBox"/> to a single precision box (for boxes in local or
        /// model coordinates).
        /// </summary>
        public static Vortice.Mathematics.BoundingBox ToFloat(this in DBoundingBox box)
        {
            return new Vortice.Mathematics.BoundingBox(box.Min.ToVecF(), box.Max.ToVecF());
        }

        /// <summary>
        /// Converts a single precision ray to a <see cref="DRay"/>.
        /// </summary>
        public static DRay ToDouble(this in Vortice.Mathematics.Ray ray)
        {
            return new DRay(ray.Position.ToVecD(), ray.Direction.ToVecD());
        }
    }
}
