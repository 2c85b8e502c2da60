/*
 * Computes line-of-sight visibility over terrain rasters, mostly on a sphere of radius 6378137 m.
 * CalculateWithBorder casts rays in pixel space from one observer to every border pixel of the
 * output raster and samples a DEM along them in parallel. It marks a pixel when its target clears
 * the steepest terrain slope met nearer on the ray. CalculateMinElevation finds the greatest
 * elevation angle to the terrain along one azimuth's great circle. EprTransformation and
 * ElevationStepper describe points by an angular distance and a polar angle around a ground
 * direction and walk along one polar direction by repeated rotation; GetExtentIntersections uses
 * them to find the part of such a walk that lies inside an extent.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Data;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public static class ViewShed
{
    /// <summary>
    /// Shifts angle by at most one turn so it lies within 180 degrees of referenceAngle, which lets
    /// angles on both sides of the 0/360 seam be compared. Example: angle 10 with reference 350
    /// gives a difference of 340 &gt; 180, so 370 is returned. An input more than 540 degrees from
    /// the reference is shifted only once.
    /// </summary>
    public static double NormalizeAngle(double angle, double referenceAngle)
    {
        if (referenceAngle - angle > 180)
            angle += 360;
        else if (referenceAngle - angle < -180)
            angle -= 360;
        return angle;
    }

    /// <summary>
    /// Same single-turn shift in radians: a difference above π adds 2π and one below −π subtracts
    /// 2π; a difference of exactly ±π is left unchanged.
    /// </summary>
    public static double NormalizeRadian(double rad, double referenceRad)
    {
        if (referenceRad - rad > Math.PI)
            rad += 2*Math.PI;
        else if (referenceRad - rad < -Math.PI)
            rad -= 2*Math.PI;
        return rad;
    }

    /// <summary>
    /// Result of EprTransformation.ecefToEp: Elevation is the central angle in radians from the
    /// ground direction, and Polar is the angle around that direction, in [0, 2π].
    /// </summary>
    public readonly struct ElevationPolar
    {
        public readonly double Elevation;
        public readonly double Polar;

        public ElevationPolar(double elevation, double polar)
        {
            Elevation = elevation;
            Polar = polar;
        }
    }

    /// <summary>
    /// Orthonormal frame around the unit ground direction: the side vector is perpendicular to both
    /// the z axis and the ground direction, and the north vector lies in the plane of z and the
    /// ground direction, pointing towards z. Radius scales the ground direction to a surface point
    /// inside ElevationStepper.
    /// </summary>
    public class EprTransformation
    {
        public readonly double Radius;
        public readonly DVector3 ViewGroundNormalized;
        public readonly DVector3 SideVectorNormalized;
        public readonly DVector3 NorthVectorNormalized;

        public EprTransformation(double radius, DVector3 viewGroundNormalized)
        {
            Radius = radius;
            ViewGroundNormalized = viewGroundNormalized;
            SideVectorNormalized = (DVector3.Cross(new DVector3(0, 0, 1), viewGroundNormalized)).Normalized();
            NorthVectorNormalized = (DVector3.Cross(viewGroundNormalized, SideVectorNormalized)).Normalized();
        }

        public ElevationPolar ecefToEp(DVector3 ecef)
        {
            var ecefNormalized = ecef.Normalized();
            // Central angle between the ground direction and the point, taken from the dot product
            // of the two unit vectors; a point one degree of arc away gives about 0.01745.
            var elevation = (DVector3.Dot(ViewGroundNormalized, ecefNormalized)).AcosSafe();
            // Normal of the great circle through the point and the ground direction. Its angle to
            // the side vector is the polar angle, and the sign of its north component chooses the
            // half turn, because acos alone only yields 0..π.
            var groundNormalVector = (DVector3.Cross(ecefNormalized, ViewGroundNormalized)).Normalized();
            var pNWAngle = DVector3.Dot(groundNormalVector, NorthVectorNormalized);
            var p = DVector3.Dot(SideVectorNormalized, groundNormalVector).AcosSafe();
            if (pNWAngle > 0)
                p = 2 * Math.PI - p;

            return new ElevationPolar(elevation, p);
        }

        public ElevationStepper CreateStepper(double polar) =>
            new ElevationStepper(this, polar);
        
    }

    /// <summary>
    /// Returns the elevation interval (clipMin, clipMax) along polar direction p in which the
    /// stepped path lies inside extent, or (0, 0) when it never enters or enters beyond clipE. The
    /// path is sampled in stepCount steps between minE and the smaller of maxE and clipE, and is
    /// crossed with extentLine through SplitInfo.
    /// </summary>
    private static (double clipMin, double clipMax) GetExtentIntersections(
        double p, double minE, double maxE,
        EprTransformation eprTrans, in Extent extent,
        DLine extentLine, bool pointInsideExtent, double clipE,
        int stepCount, ICoordTransform gcsToExtentTransform)
    {
        var modifiedClipMaxE = Math.Min(maxE, clipE);
        // Example: minE 0, maxE 0.1, clipE 0.05 and stepCount 100 give a clip maximum of 0.05 and
        // stepE 0.0005.
        var stepE = (modifiedClipMaxE - minE) / stepCount;

        var eStepper = eprTrans.CreateStepper(p);
        var deltaStart = 0;
        DVector2 lastOutsidePos;
        DVector2 lastWGSPos1 = DVector2.Zero, lastWGSPos2 = DVector2.Zero;



        // When the start is outside the extent, walks backwards from minE for up to stepCount
        // steps while the sample stays inside, so the forward walk starts early enough to cross
        // the boundary; deltaStart counts those steps as a negative number.
        if (!pointInsideExtent)
        {
            eStepper.SetElevation(minE, -stepE);
            do
            {
                deltaStart--;
                eStepper.NextStep();
                var wgsPos = EcefTransformation.Wgs84EcefTransformation.FromEcef(eStepper.CurrentPosition.ToDVector()).getVec2();
                var extentCoord = gcsToExtentTransform != null ? gcsToExtentTransform.Transform(wgsPos) : wgsPos; 
                lastOutsidePos = extentCoord;
            } while (deltaStart > -stepCount && extent.isPointInside(lastOutsidePos));
        }

        var intersectionEs = new List<double>();
        var currentEs = new List<double>(stepCount + 3);
        var currentLine = new List<DVector2>(stepCount + 3);

        // Crosses the polyline collected so far with the extent outline and converts each hit back
        // to an elevation. Hits are ordered by segment index and then by fraction s, with s = 1
        // dropped because the next segment reports the same point at s = 0.
        void addIntersections()
        {
            var info = new SplitInfo(new DLine(currentLine.ToImmutableArray(), extentLine.SpatRef));
            SplitInfo.ComputeIntersections(info, new SplitInfo(extentLine), false);

            foreach (var insec in info.Intersections
                         .Where(s => s.s < 1)
                         .Distinct()
                         .OrderBy(s => s.idx)
                         .ThenBy(s => s.s))
            {
                var startE = currentEs[insec.idx];
                var endE = currentEs[insec.idx + 1];
                // Linear interpolation inside the segment: startE 0.01, endE 0.02 and s 0.25 give
                // 0.0125.
                var insecE = startE + (endE - startE) * insec.s;
                // The first hit is kept only below clipE; once a hit is recorded, all later ones
                // are kept.
                if ((intersectionEs.Count > 0) || (insecE < clipE))
                    intersectionEs.Add(insecE);
            }
        }


        eStepper.SetElevation(minE + deltaStart * stepE, stepE);
        // Runs one step past the clip maximum so a boundary crossing inside the last step is still
        // sampled.
        while (eStepper.CurrentE <= modifiedClipMaxE + stepE)
        {
            var wgsPos1 = EcefTransformation.Wgs84EcefTransformation.FromEcef(eStepper.CurrentPosition.ToDVector()).getVec2();
            var pos = gcsToExtentTransform != null ? gcsToExtentTransform.Transform(wgsPos1) : wgsPos1;
            // A longitude jump above 180 degrees between consecutive samples marks a crossing of
            // the antimeridian. The polyline is flushed there, and the samples on either side are
            // recorded as boundary elevations when they lie inside the extent, so no segment spans
            // the whole map.
            if (Math.Abs(wgsPos1.X - lastWGSPos1.X) > 180)
            {
                if (currentEs.Count > 1)
                    addIntersections();

                if (extent.isPointInside(lastWGSPos2))
                    intersectionEs.Add(eStepper.CurrentE);
                if (extent.isPointInside(pos))
                    intersectionEs.Add(eStepper.CurrentE - stepE);
                currentEs = new List<double>();
                currentLine = new List<DVector2>();
            }

            currentEs.Add(eStepper.CurrentE);
            currentLine.Add(gcsToExtentTransform != null ? gcsToExtentTransform.Transform(wgsPos1) : wgsPos1);

            lastWGSPos1 = wgsPos1;
            lastWGSPos2 = pos;
            eStepper.NextStep();
        }

        if (currentEs.Count > 1)
            addIntersections();

        double startPoint;
        double endPoint;
        // A start inside the extent begins at 0. A single hit is where the path leaves; zero or
        // several hits fall back to the clip maximum.
        if (pointInsideExtent)
        {
            startPoint = 0;
            if (intersectionEs.Count == 1)
                endPoint = Math.Min(intersectionEs[intersectionEs.Count - 1], clipE);
            else
                endPoint = modifiedClipMaxE;
        }
        else
        {
            if (intersectionEs.Count == 0)
                return (0d, 0d);
            startPoint = intersectionEs[0];
            if (startPoint > clipE)
                return (0d, 0d);
            // With one hit, or when maxE exceeds clipE, the path is taken to remain inside up to
            // the clip maximum; otherwise the last hit, capped at clipE, ends it.
            if ((intersectionEs.Count == 1) || (maxE > clipE))
                endPoint = modifiedClipMaxE;
            else
                endPoint = Math.Min(intersectionEs[intersectionEs.Count - 1], clipE);
        }

        return (startPoint, endPoint);
    }
    
    /// <summary>
    /// Spreads val over the four pixels around the fractional pixel position, dividing it by each
    /// pixel's squared distance from the position. The weights are not normalized, and 1e-6 keeps
    /// an exact pixel hit finite. Example: x 2.25 and y 3.5 put the distance (0.25, 0.5) to pixel
    /// (2, 3), so that pixel gets val / 0.3125, about 3.2 × val.
    /// </summary>
    private static void fillValue(DVector2 pos, double val, IBandPixels<double> rawPixels)
    {
        var info = rawPixels.Info;
        double x = info.MapToDPixelX(pos.X);
        double y = info.MapToDPixelY(pos.Y);
        int pixelFromX, pixelFromY;
        pixelFromY = (int)Math.Floor(y);
        var pixelToY = pixelFromY + 1;
        var yDif = (float)(pixelToY - y);
        var yDifMax = 1.0F - yDif;
        pixelFromX = (int)Math.Floor(x);
        var pixelToX = pixelFromX + 1;
        var xDif = (float)(pixelToX - x);
        var xDifMax = 1.0F - xDif;

        fillValue(rawPixels, pixelFromX, pixelFromY, val / (xDifMax * xDifMax + yDifMax * yDifMax + 1e-6));
        fillValue(rawPixels, pixelFromX, pixelToY, val / (xDifMax * xDifMax + yDif * yDif + 1e-6));
        fillValue(rawPixels, pixelToX, pixelFromY, val / (xDif * xDif + yDifMax * yDifMax + 1e-6));
        fillValue(rawPixels, pixelToX, pixelToY, val / (xDif * xDif + yDif * yDif + 1e-6));
    }

    private static void fillValue(IBandPixels<double> rawPixels, int x, int y, double val)
    {
        if (rawPixels.IsValidIndex(x, y))
        {
            // Adds into the cell in place through Atomic.Add instead of overwriting it. Indices
            // outside the raster are ignored.
            Atomic.Add(ref rawPixels.GetDangerousRefValueUnsafe(x, y), val);
        }
    }

    private class StepChangePosition
    {
        public StepQuality StepQuality { get; init; }
        public double StartE { get; init; }
    }

    /// <summary>
    /// One ray at polar angle P up to elevation EndE, split into segments that each start at a
    /// StepChangePosition; StepChangePositions is expected in ascending StartE order.
    /// </summary>
    private class ViewshedRay
    {
        public List<StepChangePosition> StepChangePositions = new List<StepChangePosition>();
        public double P { get; init; }
        public double EndE { get; init; }

        /// <summary>
        /// Gives segment stepIndex its end elevation, DEM and angular step. stepIndex must index an
        /// existing entry, and the last segment ends at EndE.
        /// </summary>
        public void GetStep(
            int stepIndex,
            (IBandPixels fullDEM, IBandPixels aoiDEM, IBandPixels lowDEM, IBandPixels<double> weightRaster) pixels,
            double aoiCellsizeM,
            double fullDemCellsizeM,
            double lowDemCellsizeM,
            double oversampling,
            double radiusD,
            out double stepE,
            out double endE,
            out IBandPixels dem)
        {
            var currentStep = StepChangePositions[stepIndex];
            endE = StepChangePositions.Count - 1 > stepIndex
                ? StepChangePositions[stepIndex + 1].StartE
                : EndE;

            double demCellSizeM;
            // AOI and AOIOutside both read the AOI DEM, DEMLow reads the low-resolution DEM, and
            // Full or any other value reads the full DEM.
            switch (currentStep.StepQuality)
            {
                case StepQuality.AOI:
                case StepQuality.AOIOutside:
                    dem = pixels.aoiDEM;
                    demCellSizeM = aoiCellsizeM;
                    break;
                case StepQuality.DEMLow:
                    dem = pixels.lowDEM;
                    demCellSizeM = lowDemCellsizeM;
                    break;
                default:
                    dem = pixels.fullDEM;
                    demCellSizeM = fullDemCellsizeM;
                    break;
            }

            // Cell size in metres over radiusD gives radians per cell, divided by oversampling. It
            // is then rounded up to a power of two, so every step size is a whole multiple of
            // every smaller one. Example: 30 m, radius 6378137 and oversampling 2 give 2.35e-6;
            // log2 is −18.7, ceiling −18, so the step is 2^-18 ≈ 3.81e-6.
            stepE = demCellSizeM / radiusD / oversampling;
            var potent = (int)Math.Ceiling(Math.Log2(stepE));
            stepE = Math.Pow(2, potent);
        }
    }

    /// <summary>
    /// Walks along the great circle that leaves the ground point in polar direction p.
    /// ERotationVector is the rotation axis, and each step rotates the current position about it.
    /// SetElevation must run before NextStep, because it builds the step matrix and the first
    /// position.
    /// </summary>
    public class ElevationStepper
    {
        private readonly EprTransformation eprTrans;

        public double StepE { get; private set; }
        public double CurrentE { get; private set; }
        public readonly Vector3D<double> ERotationVector;
        public Vector3D<double> CurrentPosition { get; private set; }
        public readonly Vector3D<double> ViewGround;

        private Matrix4X4<double> stepMatrix;


        public ElevationStepper(EprTransformation eprTrans, double p)
        {
            this.eprTrans = eprTrans;

            // Turning the side vector by −p about the ground direction gives the axis whose
            // rotations move the point along polar direction p.
            var polarRotationMatrix =
                Matrix4X4.CreateFromAxisAngle(eprTrans.ViewGroundNormalized.ToVec3D(),
                    - p);
            ERotationVector = Vector3D.Transform(eprTrans.SideVectorNormalized.ToVec3D(), polarRotationMatrix);
            ViewGround = eprTrans.ViewGroundNormalized.ToVec3D() * eprTrans.Radius;
        }

        public void SetElevation(double elevation, double stepE)
        {
            CurrentE = elevation;
            StepE = stepE;
            // Rotates the surface point about the axis by −CurrentE to reach the requested
            // elevation directly; the matrix for one step is kept for NextStep.
            var eichelRotationMatrix = Matrix4X4.CreateFromAxisAngle(ERotationVector, - CurrentE);
            CurrentPosition = Vector3D.Transform(ViewGround, eichelRotationMatrix);
            stepMatrix = Matrix4X4.CreateFromAxisAngle(ERotationVector, - StepE);
        }

        /// <summary>
        /// Applies the one-step rotation to the previous position instead of recomputing it from
        /// CurrentE, so rounding accumulates over many steps.
        /// </summary>
        public void NextStep()
        {
            CurrentE += StepE;
            CurrentPosition = Vector3D.Transform(CurrentPosition, stepMatrix);
        }
    }

    /// <summary>
    /// Static, writable presets per quality level. Within this file only a setting's Oversampling
    /// is read, in CalculateWithBorder.
    /// </summary>
    public static Dictionary<ViewshedQuality, ViewshedQualitySetting> ViewshedQualities = new()
    {
        { ViewshedQuality.Fast, new ViewshedQualitySetting(1.2f, 500, 1.7f) },
        { ViewshedQuality.Normal, new ViewshedQualitySetting(2f, 1000, 1.7f) },
        { ViewshedQuality.High, new ViewshedQualitySetting(2.5f, 2000, 1.99f) },
        { ViewshedQuality.Extreme, new ViewshedQualitySetting(3f, 5000, 3f) }
    };
    
    /// <summary>
    /// Picks the DEM and step size of a ray segment in ViewshedRay.GetStep.
    /// </summary>
    private enum StepQuality
    {
        Full = 0,
        AOI = 1,
        AOIOutside = 2,
        DEMLow = 3,
    }

    /// <summary>
    /// Smallest elevation angle (radians above the horizontal plane at the observer) at which a
    /// target in direction azimuthRad (from north, clockwise) clears the terrain of the DSM (in
    /// WGS 84 degrees) within maxDistance metres: the greatest elevation angle to a DSM sample along
    /// that great circle. The observer's up direction is that of its rectangular (earth-centred)
    /// position; the samples start one DSM cell / oversampling apart, and the step doubles after
    /// every segmentPixelCount samples. Outside the DSM or on no-data the samples are skipped.
    /// </summary>
    public static double CalculateMinElevation(double azimuthRad, DVector3 observerRectangular, DVector3 observerLonLatHeight,
        SharedUsageOffer<ManagedRasterLevels> dsm, double maxDistance, int segmentPixelCount, double oversampling)
    {
        // WGS 84 equatorial radius, used as a sphere for the great-circle stepping only; heights
        // go through the ellipsoidal ECEF transformation.
        const double radius = 6378137d;
        var info = dsm.Resource.FullRasterInfo;
        var ecef = EcefTransformation.Wgs84EcefTransformation;
        DVector3 up = observerRectangular.Normalized();
        DVector3 observer = ecef.ToEcef(observerLonLatHeight);
        double lat1 = observerLonLatHeight.Y * Math.PI / 180, lon1 = observerLonLatHeight.X * Math.PI / 180;
        // Sample spacing in metres: the smallest DSM cell in degrees times metres per degree at
        // the observer's latitude, over oversampling.
        double step = info.MinCellSize * observerLonLatHeight.Y.GetMeterDegreeScale().Y / oversampling;
        // Start value returned when no sample is usable, for example when maxDistance is below the
        // first step.
        double maxElevation = -Math.PI / 2;
        using IBandPixels pixels = dsm.Resource.GetFullRaster()[0].GetPixels();
        int count = 0;
        for (double distance = step; distance <= maxDistance; distance += step)
        {
            double d = distance / radius;
            // Spherical destination-point formula: latitude and longitude reached from the
            // observer after angular distance d on bearing azimuthRad.
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(azimuthRad));
            double lon2 = lon1 + Math.Atan2(Math.Sin(azimuthRad) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            DVector2 lonLat = new DVector2(lon2 * 180 / Math.PI, lat2 * 180 / Math.PI);
            if (info.Extent.isPointInside(lonLat))
            {
                DVector2 pixel = info.MapToDPixel(lonLat);
                double height = pixels.GetSafeBilinear(pixel.X, pixel.Y);
                if (height != info.DoubleNoDataValue && !double.IsNaN(height))
                {
                    DVector3 toTarget = (ecef.ToEcef(new DVector3(lonLat.X, lonLat.Y, height)) - observer).Normalized();
                    // Clamping keeps Asin in its domain when rounding pushes the dot product of
                    // the unit vectors past ±1.
                    maxElevation = Math.Max(maxElevation, Math.Asin(Math.Clamp(DVector3.Dot(toTarget, up), -1, 1)));
                }
            }
            // Example: segmentPixelCount 100 and a 10 m step sample up to 1000 m, then 20 m steps
            // to 3000 m, then 40 m. A segmentPixelCount of 0 makes the modulo throw
            // DivideByZeroException.
            if (++count % segmentPixelCount == 0)
                step *= 2;
        }
        return maxElevation;
    }

    /// <summary>
    /// Sum of two horizon arcs on the sphere: acos(R / (R + h)) is the central angle to the horizon
    /// for height h above minHeight, taken for the eye and for the highest terrain, then scaled by
    /// R. Example: height 100 with minHeight and maxHeight 0 gives about 35.7 km. A height below
    /// minHeight gives NaN.
    /// </summary>
    public static double GetMaxViewDistance(double height, double minHeight, double maxHeight) =>
        (Math.Acos((6378137d) / (6378137d + height - minHeight)) + Math.Acos((6378137d) / (6378137d + maxHeight - minHeight))) * 6378137;

    /// <summary>
    /// Line-of-sight viewshed of one observer (its Z is the eye height above sea level) into
    /// viewShedRaster: 1 where a target standing targetHeight above the terrain can be seen, 0
    /// elsewhere. Rays run from the observer through every border pixel of the raster, sampled
    /// 1/oversampling pixel apart; the terrain is read from the DEM and lowered by the earth's
    /// curvature (d² / 2R). A pixel is visible when its target's slope from the eye is not below
    /// the steepest terrain slope nearer on the ray. Terrain outside the raster blocks the view only
    /// within border metres of its extent. Pixels outside the observer's sector (degrees clockwise
    /// from north) or beyond its view distance stay 0. With combine the visible pixels are added to
    /// the raster's values (several observers in one raster); otherwise every pixel is written.
    /// </summary>
    public static void CalculateWithBorder(ProcessInfo processInfo, ViewShedPoint viewShedPoint, double targetHeight,
        SharedUsageOffer<ManagedRasterLevels> dem, DataRaster<byte> viewShedRaster, ViewshedQualitySetting quality,
        double border = 10000, bool combine = true)
    {
        const double radius = 6378137d;
        var info = (RasterInformation)viewShedRaster;
        int width = info.Width, height = info.Height;
        var demInfo = dem.Resource.FullRasterInfo;
        DVector2 observer = viewShedPoint.pos.Vec2;
        if (!SpatRefHelpers.IsEqualOrCannotTransform(viewShedPoint.pos.SpatRef, info.SpatRef))
            using (var toRaster = SpatRefHelpers.GetReprojectionTransform(viewShedPoint.pos.SpatRef, info.SpatRef))
                observer = toRaster.Transform(observer);
        double eyeHeight = viewShedPoint.pos.Z;
        // Observer as a fractional pixel position; pixel centres sit at whole numbers.
        DVector2 o = info.MapToDPixel(observer);

        // Metres per pixel; degrees are scaled at the observer's latitude.
        DVector2 meterScale = info.SpatRef != null && info.SpatRef.IsGeographic() ? SpatRefHelpers.GetMeterDegreeScale(observer.Y) : new DVector2(1, 1);
        double sx = Math.Abs(info.CellSize.X) * meterScale.X, sy = Math.Abs(info.CellSize.Y) * meterScale.Y;
        // Border width converted to pixels per axis: 10000 m with 30 m cells gives about 333.3
        // pixels.
        double bx = border / sx, by = border / sy;
        // Ray step in pixels; oversampling below 1 is treated as 1, and 2 gives half-pixel steps.
        double step = 1d / Math.Max(1f, quality.Oversampling);
        double sectorWidth = viewShedPoint.maxAngle - viewShedPoint.minAngle;

        // Per-pixel result shared by all rays. The index is computed as long so that width ×
        // height cannot overflow int.
        var visible = new byte[(long)width * height];
        // Top and bottom rows, then the side columns without their corners. The guards avoid
        // duplicate targets when the raster is one pixel high or wide. Example: 100 × 50 pixels
        // give 200 + 96 = 296 rays.
        var rayTargets = new List<Index2>(2 * (width + height));
        for (int i = 0; i < width; i++)
        {
            rayTargets.Add(new Index2(i, 0));
            if (height > 1)
                rayTargets.Add(new Index2(i, height - 1));
        }
        for (int j = 1; j < height - 1; j++)
        {
            rayTargets.Add(new Index2(0, j));
            if (width > 1)
                rayTargets.Add(new Index2(width - 1, j));
        }

        using ICoordTransform? toDem = SpatRefHelpers.IsEqualOrCannotTransform(info.SpatRef, demInfo.SpatRef) ? null : SpatRefHelpers.GetReprojectionTransform(info.SpatRef, demInfo.SpatRef);
        using var pb = processInfo.Pbc?.Create(ResLibGoStrings.Creating_ViewShed_Raster, ProgressStyle.Normal);
        int done = 0;
        // Each worker thread gets its own DEM pixel reader and its own transform copy, and these
        // are disposed in the final delegate. Threads only ever write 1 into visible, so
        // concurrent writes to the same pixel agree.
        Parallel.For(0, rayTargets.Count,
            () => (pixels: dem.Resource.GetFullRaster()[0].GetPixels(), transform: toDem?.CreateVersionForOtherThread()),
            (r, state, local) =>
            {
                // Cancelling stops further rays; the check after the loop then throws.
                if (processInfo.Canceled)
                {
                    state.Stop();
                    return local;
                }
                DVector2 dir = new DVector2(rayTargets[r].X, rayTargets[r].Y) - o;
                double length = Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
                // A target at the observer's own pixel centre has no direction, so +x is used.
                if (length < 1e-9)
                    dir = new DVector2(1, 0);
                else
                    dir = new DVector2(dir.X / length, dir.Y / length);
                // Distances along the ray at which it enters and leaves the raster with and
                // without the border.
                if (!rayInterval(o, dir, -0.5 - bx, width - 0.5 + bx, -0.5 - by, height - 0.5 + by, out double borderStart, out _)
                    || !rayInterval(o, dir, -0.5, width - 0.5, -0.5, height - 0.5, out _, out double rasterEnd))
                    return local;
                // Metres per unit of s, which is one pixel length along dir. Example: dir (0.6,
                // 0.8) with 30 m square cells gives 30.
                double metersPerStep = Math.Sqrt(dir.X * sx * dir.X * sx + dir.Y * sy * dir.Y * sy);
                // Azimuth clockwise from north; pixel rows grow southwards.
                double azimuth = (Math.Atan2(dir.X * sx, -dir.Y * sy) * 180 / Math.PI + 360) % 360;
                // The difference from minAngle is wrapped into [0, 360) before the comparison.
                // Example: sector 30..90 accepts azimuth 45 (difference 15 ≤ 60) and rejects
                // azimuth 10 (difference 340).
                bool inSector = sectorWidth >= 360 || ((azimuth - viewShedPoint.minAngle) % 360 + 360) % 360 <= sectorWidth;
                double maxSlope = double.NegativeInfinity;
                // Starts where the ray enters the bordered rectangle, snapped down to a multiple
                // of step, and never at 0, so distance stays positive for the slope divisions. An
                // observer inside the rectangle gives a negative borderStart, which becomes 0.
                for (double s = Math.Max(step, Math.Floor(Math.Max(0, borderStart) / step) * step); s <= rasterEnd; s += step)
                {
                    DVector2 p = new DVector2(o.X + dir.X * s, o.Y + dir.Y * s);
                    double distance = s * metersPerStep;
                    // Distance only grows along the ray, so no later sample can be within view
                    // distance.
                    if (distance > viewShedPoint.maxViewDistance)
                        break;
                    DVector2 mapPos = info.DPixelToMap(p);
                    if (local.transform != null && !local.transform.TryTransform(mapPos, out mapPos))
                        continue;
                    DVector2 demPixel = demInfo.MapToDPixel(mapPos);
                    double terrain = local.pixels.GetSafeBilinear(demPixel.X, demPixel.Y);
                    // No-data and untransformable samples neither mark a pixel nor raise maxSlope.
                    if (terrain == demInfo.DoubleNoDataValue || double.IsNaN(terrain))
                        continue;
                    // Curvature drop d² / 2R plus the eye height turns terrain height into height
                    // relative to the eye; at 10 km the curvature part is about 7.84 m.
                    double drop = distance * distance / (2 * radius) + eyeHeight;
                    int x = (int)Math.Round(p.X), y = (int)Math.Round(p.Y);
                    // Border samples fall outside the raster and only raise maxSlope. A pixel hit
                    // by several samples or rays becomes visible if any of them passes.
                    if (inSector && x >= 0 && y >= 0 && x < width && y < height
                        && (terrain + targetHeight - drop) / distance >= maxSlope)
                        visible[(long)y * width + x] = 1;
                    // Updated after the test, so a sample's own terrain never hides its own
                    // target.
                    maxSlope = Math.Max(maxSlope, (terrain - drop) / distance);
                }
                // Progress is reported once every 256 finished rays.
                if (Interlocked.Increment(ref done) % 256 == 0)
                    pb?.SetProgress((double)done / rayTargets.Count);
                return local;
            },
            local =>
            {
                local.pixels.Dispose();
                local.transform?.Dispose();
            });
        processInfo.ThrowIfCancellationRequested();

        using var target = viewShedRaster[0].GetPixels();
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                byte value = visible[(long)y * width + x];
                // With combine, only visible pixels are written and the raster's other values are
                // kept; without it, every pixel is overwritten with 0 or 1.
                if (!combine || value == 1)
                    target[x, y] = value;
            }
    }

    /// <summary>
    /// The distances along the ray from o in direction dir at which it lies inside the rectangle;
    /// false when it misses the rectangle or lies wholly behind o.
    /// </summary>
    private static bool rayInterval(DVector2 o, DVector2 dir, double minX, double maxX, double minY, double maxY, out double start, out double end)
    {
        // Slab method: each axis narrows the [start, end] parameter range to where the ray lies
        // between that axis's bounds.
        start = double.NegativeInfinity;
        end = double.PositiveInfinity;
        foreach (var (origin, d, min, max) in new[] { (o.X, dir.X, minX, maxX), (o.Y, dir.Y, minY, maxY) })
        {
            // A ray parallel to an axis never crosses that slab, so it either always lies inside
            // it or misses the rectangle.
            if (Math.Abs(d) < 1e-12)
            {
                if (origin < min || origin > max)
                    return false;
                continue;
            }
            double t1 = (min - origin) / d, t2 = (max - origin) / d;
            start = Math.Max(start, Math.Min(t1, t2));
            end = Math.Min(end, Math.Max(t1, t2));
        }
        // A negative start means o lies inside the rectangle. Example: o (5, 5), dir (1, 0) and x
        // bounds −0.5..9.5 give start −5.5 and end 4.5, so the result is true.
        return end >= Math.Max(start, 0);
    }
}
