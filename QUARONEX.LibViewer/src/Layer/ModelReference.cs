using System;
using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The model reference of a layer
    /// </summary>
    public class ModelReference
    {
        /// <summary>
        /// Is the layer has a georeference
        /// </summary>
        public readonly bool HasGeoreference;
        /// <summary>
        /// The georeference of the layer in WGS84
        /// </summary>
        public readonly DPoint Location;
        /// <summary>
        /// Height conversion if he layer has a georeference
        /// </summary>
        public readonly HeightConversion HeightConversion;
        /// <summary>
        /// Placed relative to ground
        /// </summary>
        public readonly bool RelativeToGround;
        /// <summary>
        /// Placed relative to ground. Ground height value.
        /// </summary>
        public readonly double GroundHeight;
        /// <summary>
        /// Model scaling
        /// </summary>
        public readonly DVector3 Scaling;
        /// <summary>
        /// Model heading
        /// </summary>
        public readonly double Heading;
        /// <summary>
        /// Model tilt
        /// </summary>
        public readonly double Tilt;
        /// <summary>
        /// Model roll
        /// </summary>
        public readonly double Roll;

        /// <summary>
        /// The spatRef of the model / gltf data. Typically EPSG:4979
        /// </summary>
        public readonly ISpatRef ModelSpatRef;

        /// <summary>
        /// Returns the inverse of the Model.InherentModelMatrix property
        /// </summary>
        /// <param name="upAxis"></param>
        public static Matrix4x4 GetInverseInherentModelMatrix(ModelUpAxis upAxis)
        {
            // The Y-up rotation is Z by 180° combined with X by -90°. For X-up it is Y by -90°.
            // Any other axis needs no rotation.
            if (upAxis == ModelUpAxis.Y)
            {
                return
                    Matrix4x4.CreateRotationZ(MathF.PI) *
                    Matrix4x4.CreateRotationX(-MathF.PI / 2.0f);
            }
            if (upAxis == ModelUpAxis.X)
            {
                return Matrix4x4.CreateRotationY(-MathF.PI / 2.0f);
            }
            return Matrix4x4.Identity;
        }

        private static int signEx(float val)
        {
            // Zero counts as positive, so a zero scale axis keeps sign +1 and never collapses the
            // sign matrix by itself.
            return val < 0 ? -1 : 1; 
        }

        private static bool IsRounded(double val, int decimals)
        {
            // True only when the value already has at most the given number of decimal places.
            return Math.Round(val, decimals) == val;
        }

        /// <summary>
        /// adjusts Scaling, Heading, Tilt and Roll (if necessary) for old projects built in the environment.
        /// </summary>
        /// <param name="actualModelUpAxis"></param>
        /// <param name="scaling"></param>
        /// <param name="heading"></param>
        /// <param name="tilt"></param>
        /// <param name="roll"></param>
        [SafeMultiRef]
        public static void AdjustModelAnglesAndScalingForOldProjects(ModelUpAxis actualModelUpAxis, ref DVector3 scaling, ref double heading, ref double tilt, ref double roll)
        {
            int decimals = 2;
            // The rounded state is taken from the input values before conversion. Values that were
            // saved with two decimals are returned with two decimals, so the float error from the
            // conversion does not show up in the stored values.
            bool scalingIsRounded = IsRounded(scaling.X, decimals) && IsRounded(scaling.Y, decimals) && IsRounded(scaling.Z, decimals);
            bool anglesAreRounded = IsRounded(heading, decimals) && IsRounded(tilt, decimals) && IsRounded(roll, decimals);
            Vector3 vec3 = new Vector3((float)scaling.X, (float)scaling.Y, (float)scaling.Z);

            // The angles are negated here and negated again when converted back, so the stored
            // sign convention is kept. The float precision of Matrix4x4 limits how exactly the
            // values can be restored.
            float headingRad = -(float)GeometryHelpers.DegreeToRadian(heading);
            float tiltRad = -(float)GeometryHelpers.DegreeToRadian(tilt);
            float rollRad = -(float)GeometryHelpers.DegreeToRadian(roll);

            Matrix4x4 unadjustedMatrix =
                Matrix4x4.CreateRotationY(rollRad) *
                Matrix4x4.CreateRotationX(tiltRad) *
                Matrix4x4.CreateRotationZ(headingRad);
            // Applies the inverse of the inherent up-axis rotation to the old heading/tilt/roll
            // matrix. The orientation is re-expressed this way because Model.InherentModelMatrix
            // is applied separately.
            Matrix4x4 unadjustedMatrixWithoutScaling = GetInverseInherentModelMatrix(actualModelUpAxis) * unadjustedMatrix;

            // Only the signs of the scale are applied here, so Decompose works on a pure rotation
            // and mirroring. The flip it needs to keep a proper rotation then shows up in the sign
            // of adjScale.
            Matrix4x4 unadjustedMatrixSignEx = unadjustedMatrixWithoutScaling * Matrix4x4.CreateScale(signEx(vec3.X), signEx(vec3.Y), signEx(vec3.Z));
            // The same matrix with the full scale applied. The length of each row gives the
            // magnitude of the adjusted axis scale, while the sign comes from the signs-only
            // decomposition.
            Matrix4x4 unadjustedMatrixPositiveScale = unadjustedMatrixWithoutScaling * Matrix4x4.CreateScale(vec3);

            if (Matrix4x4.Decompose(unadjustedMatrixSignEx, out var adjScale, out var adjRot, out var _))
            {
                Matrix4x4 matAdjRot = Matrix4x4.CreateFromQuaternion(adjRot);
                MatrixDecomposeAngles(matAdjRot, out headingRad, out tiltRad, out rollRad);

                DVector3 adjScaling = new DVector3();
                // Example: a scale of (2, 1, 1) on Y-up puts a length of 2 in the row that the
                // inherent rotation maps to the model's X axis, so that axis is the one that ends
                // up with scale 2.
                adjScaling.X = signEx(adjScale.X) * new DVector3(unadjustedMatrixPositiveScale.M11, unadjustedMatrixPositiveScale.M12, unadjustedMatrixPositiveScale.M13).Length();
                adjScaling.Y = signEx(adjScale.Y) * new DVector3(unadjustedMatrixPositiveScale.M21, unadjustedMatrixPositiveScale.M22, unadjustedMatrixPositiveScale.M23).Length();
                adjScaling.Z = signEx(adjScale.Z) * new DVector3(unadjustedMatrixPositiveScale.M31, unadjustedMatrixPositiveScale.M32, unadjustedMatrixPositiveScale.M33).Length();

                heading = GeometryHelpers.RadianToDegree(-headingRad);
                tilt = GeometryHelpers.RadianToDegree(-tiltRad);
                roll = GeometryHelpers.RadianToDegree(-rollRad);

                if (anglesAreRounded)
                {
                    heading = Math.Round(heading, decimals);
                    tilt = Math.Round(tilt, decimals);
                    roll = Math.Round(roll, decimals);
                }

                scaling = adjScaling;
                if (scalingIsRounded)
                {
                    scaling.X = Math.Round(scaling.X, decimals);
                    scaling.Y = Math.Round(scaling.Y, decimals);
                    scaling.Z = Math.Round(scaling.Z, decimals);
                }
            }
            else
            {
                // When Decompose fails, the ref values are left exactly as they were passed in.
                GlobalLog.LogWarning(LoggingStackTrace.Create(), "Could not convert Model Angles and Scaling");
            }
        }

        /// <summary>
        /// Decomposes a rotation matrix to heading, tilt and roll
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="headingRad"></param>
        /// <param name="tiltRad"></param>
        /// <param name="rollRad"></param>
        public static void MatrixDecomposeAngles(in Matrix4x4 mat, out float headingRad, out float tiltRad, out float rollRad)
        {
            // Reads the tilt from M23 and then, while cos(tilt) stays above 0.01, reads heading
            // and roll from row 2 and column 3. Asin yields a tilt in [-90°, 90°], so tilt is
            // never reported outside that range.
            tiltRad = -(float)Math.Asin(-mat.M23);
            if (Math.Cos(tiltRad) > 0.01)
            {
                headingRad = -(float)Math.Atan2(mat.M21, mat.M22);
                rollRad = -(float)Math.Atan2(mat.M13, mat.M33);
            }
            else
            {
                // Near ±90° tilt, heading and roll rotate about the same axis and cannot be
                // separated, so heading is fixed at 0 and the whole remaining rotation goes into
                // roll.
                headingRad = 0.0f;
                rollRad = -(float)Math.Atan2(-mat.M31, mat.M11);
            }
        }

        /// <summary>
        /// Creates a default model refenrence without georeference
        /// </summary>
        public ModelReference()
        {
            HasGeoreference = false;
            // Without a georeference, the location is the origin with no spatRef. ModelSpatRef
            // stays null and heading, tilt and roll are 0.
            Location = new DPoint(0.0, 0.0, 0.0, null);
            Scaling = new DVector3(1.0, 1.0, 1.0);
        }

        /// <summary>
        /// Creates a model refenrence with the given georeference and model / gltf spatRef. 
        /// </summary>
        /// <param name="location"></param>
        /// <param name="heightConversion"></param>
        /// <param name="relativeToGround"></param>
        /// <param name="groundHeight"></param>
        /// <param name="scaling"></param>
        /// <param name="heading"></param>
        /// <param name="tilt"></param>
        /// <param name="roll"></param>
        /// <param name="origSpatRef">spatRef of the model / gltf data. Typically EPSG:4979</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ModelReference(DPoint location, HeightConversion heightConversion, bool relativeToGround, double groundHeight, DVector3 scaling, double heading, double tilt, double roll, ISpatRef origSpatRef = null)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            HasGeoreference = true;
            // When no model spatRef is given, the location's spatRef is used, so the meridian
            // rotation is measured against the location's own system.
            ModelSpatRef = origSpatRef ?? location.SpatRef;
            Location = location;
            HeightConversion = heightConversion;
            RelativeToGround = relativeToGround;
            GroundHeight = groundHeight;
            Scaling = scaling;
            Heading = heading;
            Tilt = tilt;
            Roll = roll;
        }

        /// <summary>
        /// Gets the adjusted location for ellipsoidal, geoidal, and relative to ground
        /// </summary>
        public DVector3 GetAdjustedLocation()
        {
            DVector3 v = Location.Vec3;
            // A ground-relative placement adds GroundHeight and skips the geoid conversion
            // entirely.
            if (RelativeToGround)
            {
                v.Z = v.Z + GroundHeight;
            }
            else
            {
                if (HeightConversion == HeightConversion.ToEllipsoidal)
                {
                    try
                    {
                        // If the conversion fails, the error is logged and the unconverted
                        // location is returned, so a bad geoid lookup does not stop the model from
                        // being placed.
                        v = GeoidHelpers.GeoidToEllipsoid(new DPoint(v, Location.SpatRef)).Vec3;
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                }
                else if (HeightConversion == HeightConversion.ToGeoidal)
                {
                    try
                    {
                        v = GeoidHelpers.EllipsoidToGeoid(new DPoint(v, Location.SpatRef)).Vec3;
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                }
            }
            return v;
        }

        /// <summary>
        /// Adjusts the model rotation for heading (meridian). Tilt and perpendicular stay unchanged.
        /// </summary>
        public void GetAdjustedRotation(out double heading, out double tilt, out double roll)
        {
            heading = Heading;
            tilt = Tilt;
            roll = Roll;
            try
            {
                // Only the heading is corrected for the meridian. If that fails, the stored
                // heading is returned unchanged.
                heading += SpatRefHelpers.GetMeridianRotation(Location, ModelSpatRef);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }
}
