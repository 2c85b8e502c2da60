/*
 * Interpolates a camera path across a series of flight points, looked up either by time or by a
 * fractional point index, and returns position, yaw, pitch and field of view. The constructor
 * copies the points into one time array and six parallel channel arrays. These arrays keep a spare
 * slot before the points and two after them, which InitSentinels fills. dataVec2 and dataVec3FoV
 * hold the same channel arrays, so a lookup computes only the channels it needs. Time lookups
 * share the cached segment index timeIdx, and field of view given in pixels is recomputed into the
 * field-of-view channel whenever a different target height is requested.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Numerics;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.Helpers;

public partial class FlightLineInterpolation
{
    /// <summary>
    /// Pairs each point's pixel field of view with the field-of-view channel itself:
    /// resultingFieldOfView is data[5], not a copy, so a recompute writes straight into the
    /// interpolation input. Zero entries belong to points with a fixed field of view and are
    /// skipped.
    /// </summary>
    private class PixelFieldOfViewData
    {
        public int viewTargetHeight;
        public readonly double[] pixelFieldOfView;
        public readonly double[] resultingFieldOfView;

        public PixelFieldOfViewData(int viewTargetHeight, double[] resultingFieldOfViewData)
        {
            this.viewTargetHeight = viewTargetHeight;
            pixelFieldOfView = new double[resultingFieldOfViewData.Length];
            this.resultingFieldOfView = resultingFieldOfViewData;
        }

        /// <summary>
        /// Recomputes only when the height differs from the one last used, so repeated calls at the
        /// same height cost a single comparison.
        /// </summary>
        public void CheckFieldOfView(int viewTargetHeight)
        {
            if (viewTargetHeight != this.viewTargetHeight)
            {
                this.viewTargetHeight = viewTargetHeight;
                for (int i = 0; i < pixelFieldOfView.Length; i++)
                {
                    if (pixelFieldOfView[i] != 0)
                    {
                        resultingFieldOfView[i] = ViewSettings.GetFieldOfView(pixelFieldOfView[i], this.viewTargetHeight);
                    }
                }
            }
        }
    }

    public readonly int NumberOfPoints;
    public readonly double TotalFlightTime;
    public readonly bool LinearInterpolation;
    private readonly double[] time;
    private readonly double[][] data;
    private readonly double[][] dataVec2; //should be redundant, but just making sure that the arrays are not garbled accidentally
    private readonly double[][] dataVec3FoV; //should be redundant, but just making sure that the arrays are not garbled accidentally
    /// <summary>
    /// Segment index that each time-based Interpolate call reuses and advances. The copy
    /// constructor leaves it at zero.
    /// </summary>
    private int timeIdx;
    private readonly double[] result;
    private readonly double[] resultVec2; //should be redundant, but just making sure that the arrays are not garbled accidentally
    private readonly double[] resultVec3FoV; //should be redundant, but just making sure that the arrays are not garbled accidentally
    private readonly Interpolation interpolation;
    private readonly PixelFieldOfViewData? pixelFieldOfViewData;

    /// <summary>
    /// Shifts yaw by whole turns until it is the equivalent closest to lastYaw, so interpolating
    /// between headings never takes the long way round. After 350, a yaw of 10 becomes 370; after
    /// 10, a yaw of 350 becomes -10.
    /// </summary>
    public static double GetMatchingYaw(double lastYaw, double yaw)
    {
        while (Math.Abs(lastYaw - (yaw - 360)) < Math.Abs(lastYaw - yaw))
        {
            yaw = yaw - 360;
        }
        while (Math.Abs(lastYaw - (yaw + 360)) < Math.Abs(lastYaw - yaw))
        {
            yaw = yaw + 360;
        }
        return yaw;
    }

    /// <summary>
    /// Shares the time and channel arrays and the pixel field-of-view data with other, but gets its
    /// own interpolation object, result buffers and segment index, so both objects can be queried
    /// independently. A height change seen by either one still rewrites the shared field-of-view
    /// channel.
    /// </summary>
    public FlightLineInterpolation(FlightLineInterpolation other)
    {
        NumberOfPoints = other.NumberOfPoints;
        TotalFlightTime = other.TotalFlightTime;
        LinearInterpolation = other.LinearInterpolation;
        interpolation = CreateInterpolation();
        
        time = other.time;
        data = other.data;
        dataVec2 = other.dataVec2;
        dataVec3FoV = other.dataVec3FoV;
        result = new double[data.Length];
        resultVec2 = new double[2];
        resultVec3FoV = new double[4];

        pixelFieldOfViewData = other.pixelFieldOfViewData;
    }

    Interpolation CreateInterpolation()
    {
        return LinearInterpolation ? new LinearInterpolation() : new HermiteInterpolation();
    }

    /// <summary>
    /// Points go into slots 1 to n of arrays sized n + 3, leaving slot 0 and the last two slots for
    /// InitSentinels, so TotalFlightTime is the last point's time. Yaw is unwrapped point by point
    /// with GetMatchingYaw starting from 0, so a first yaw of 350 is stored as -10.
    /// </summary>
    public FlightLineInterpolation(FlightPoint[] points, bool linearInterpolation)
    {
        // Pixel fields of view are converted at this height first. GetVector3ForTime and the
        // look-vector GetDataForTime recompute them for other heights.
        const int viewTargetHeight = 1080;

        NumberOfPoints = points.Length;
        LinearInterpolation = linearInterpolation;

        int numDefinedValues = 6; // following values are defined in FlightPoint:  X, Y, Z, Yaw, Pitch, FieldOfView
        int numPoints = points.Length + 3;
        interpolation = CreateInterpolation();

        // create interpolation points
        time = new double[numPoints];
		data = new double[numDefinedValues][];
        for (int i = 0; i < numDefinedValues; i++)
        {
            data[i] = new double[numPoints];
        }
        dataVec2 = new double[][] { data[0], data[1] }; //should be redundant, but just making sure that the arrays are not garbled accidentally
        dataVec3FoV = new double[][] { data[0], data[1], data[2], data[5] };

			double yaw = 0;
        int j = 1;
        foreach (FlightPoint fp in points)
        {
            time[j] = fp.Time;
            data[0][j] = fp.Position.X;
            data[1][j] = fp.Position.Y;
            data[2][j] = fp.Position.Z;
            yaw = GetMatchingYaw(yaw, fp.Yaw);
            data[3][j] = yaw;
            data[4][j] = fp.Pitch;
            double fieldOfView;
            if (fp.UsePixelFieldOfView)
            {
                // Created at the first pixel-based point, so earlier points keep zero in the pixel
                // array.
                pixelFieldOfViewData ??= new PixelFieldOfViewData(viewTargetHeight, data[5]);
                pixelFieldOfViewData.pixelFieldOfView[j] = fp.PixelFieldOfView;
                fieldOfView = ViewSettings.GetFieldOfView(fp.PixelFieldOfView, viewTargetHeight);
            }
            else
            {
                fieldOfView = fp.FieldOfView;
            }
            data[5][j] = fieldOfView;
            j++;
        }
        TotalFlightTime = time[points.Length];

        interpolation.InitSentinels(time, data);

        // The pixel array's sentinel slots copy the nearest real point: slot 0 takes slot 1, and
        // slots n+1 and n+2 take slot n. A later recompute at another height then refills those
        // end slots of the channel from the edge points.
        if (pixelFieldOfViewData != null)
        {
            double[] pixelFieldOfViewArray = pixelFieldOfViewData.pixelFieldOfView;
            int lastI = pixelFieldOfViewArray.Length - 2;
            pixelFieldOfViewArray[0] = pixelFieldOfViewArray[1];
            pixelFieldOfViewArray[lastI] = pixelFieldOfViewArray[lastI + 1] = pixelFieldOfViewArray[lastI - 1];
        }

        result = new double[data.Length];
        resultVec2 = new double[2];
        resultVec3FoV = new double[4];
    }

    public DVector2 GetVector2ForGlobalAmount(double globalAmount)
    {
        // The integer part picks the segment, which is passed to Interpolate as segment + 2, and
        // the fraction is the position within it. For example, 2.25 calls Interpolate with 4 and
        // 0.25.
        int segment = (int)globalAmount;
        double localAmount = globalAmount - segment;
        interpolation.Interpolate(segment + 2, localAmount, time, dataVec2, resultVec2);
        return new DVector2(resultVec2[0], resultVec2[1]);
    }

    public DVector3 GetVector3ForGlobalAmount(double globalAmount)
    {
        try
        {
            int segment = (int)globalAmount;
            double localAmount = globalAmount - segment;
            interpolation.Interpolate(segment + 2, localAmount, time, dataVec3FoV, resultVec3FoV);
            return new DVector3(resultVec3FoV[0], resultVec3FoV[1], resultVec3FoV[2]);
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
            throw;
        }
    }

    public DVector2 GetVector2ForTime(double t)
    {
        interpolation.Interpolate(t, time, dataVec2, resultVec2, ref timeIdx, out _);
        return new DVector2(resultVec2[0], resultVec2[1]);
    }

    public DVector3 GetVector3ForTime(double t, int viewTargetHeight, out double fieldOfView)
    {
        // The field-of-view channel is read in place from data[5], so it must be refreshed for
        // this height before interpolating.
        if (pixelFieldOfViewData != null)
        {
            pixelFieldOfViewData.CheckFieldOfView(viewTargetHeight);
        }
        interpolation.Interpolate(t, time, dataVec3FoV, resultVec3FoV, ref timeIdx, out _);
        fieldOfView = resultVec3FoV[3];
        return new DVector3(resultVec3FoV[0], resultVec3FoV[1], resultVec3FoV[2]);
    }

    [UnsafeMultiRef]
    public void GetDataForTime(double flightTime, bool absoluteYaw, bool absolutePitch, GlobalCoordTransform transform, int viewTargetHeight, ref Vector3 vLookPrevious, out DVector3 position, out Vector3 vLook, out Vector3 vRight, out double fieldOfView)
    {
        if (pixelFieldOfViewData != null)
        {
            pixelFieldOfViewData.CheckFieldOfView(viewTargetHeight);
        }
        double yaw, pitch;
        // With both angles absolute, the flight direction is ignored and the previous look vector
        // is the base. Otherwise the segment direction is used, with its horizontal part folded
        // onto +Y when yaw is absolute, or its vertical part dropped when pitch is absolute.
        if (absoluteYaw && absolutePitch)
        {
            GetDataForTime(flightTime, out position, out yaw, out pitch, out fieldOfView);
            vLook = vLookPrevious;
        }
        else
        {
            GetDataForTime(flightTime, out position, out yaw, out pitch, out DVector3 lookVector, out fieldOfView);
            if (absoluteYaw)
            {
                lookVector.Y = lookVector.getVec2().Length();
                lookVector.X = 0;
            }
            else if (absolutePitch)
            {
                lookVector.Z = 0;
            }
            // The vector is moved into the local frame and negated. A zero vector, as at
            // coincident points, falls back to the previous one; otherwise the normalized result
            // replaces vLookPrevious for later calls.
            vLook = -transform.getLocalFromWorldVector(lookVector);
            if (vLook == Vector3.Zero)
            {
                //continue using vLookPrevious
                vLook = vLookPrevious;
            }
            else
            {
                vLook = vLook.NormalizedSafe();
                vLookPrevious = vLook;
            }
        }
        float yawRad = (float)yaw.DegreeToRadian();
        double pitchRad = pitch.DegreeToRadian();
        // Pitch is scaled for vertical exaggeration through its tangent, so 45 degrees with an
        // exaggeration of 2 becomes atan(2), about 63.4 degrees. The ±89.9 clamp in the overload
        // below keeps the tangent finite.
        pitchRad = Math.Atan(Math.Tan(pitchRad) * transform.Exaggeration);
        var mTotalYaw = Matrix4x4.CreateFromAxisAngle(new Vector3(0, 0, 1), -yawRad);
        vLook = Vector3.TransformNormal(vLook, mTotalYaw);
        // A near-vertical look vector makes its cross product with the up axis degenerate, so the
        // X axis is used as the right vector instead.
        if (Math.Abs(vLook.Z).IsNearOne())
        {
            vRight = new Vector3(1, 0, 0);
        }
        else
        {
            Vector3 cross = Vector3.Cross(new Vector3(0, 0, 1), vLook);
            vRight = cross.NormalizedSafe();
        }
        // Pitch is applied last, as a rotation about the right vector, so it tilts the look
        // direction that has already been yawed.
        mTotalYaw = Matrix4x4.CreateFromAxisAngle(vRight, (float)pitchRad);
        vLook = Vector3.TransformNormal(vLook, mTotalYaw);
    }

    public void GetDataForTime(double t, out DVector3 position, out double yaw, out double pitch, out double fieldOfView)
    {
        interpolation.Interpolate(t, time, data, result, ref timeIdx, out _);
        position = new DVector3(result[0], result[1], result[2]);
        yaw = result[3];
        pitch = result[4];
        // Clamped just short of straight up or down, so the look direction never becomes vertical.
        if (pitch < -89.9) pitch = -89.9;
        else if (pitch > 89.9) pitch = 89.9;
        fieldOfView = result[5];
    }

    /// <summary>
    /// As above; lookVector is the flight direction of the segment holding t, from its first to its
    /// second point (zero where they coincide, as at the ends).
    /// </summary>
    public void GetDataForTime(double t, out DVector3 position, out double yaw, out double pitch, out DVector3 lookVector, out double fieldOfView)
    {
        GetDataForTime(t, out position, out yaw, out pitch, out fieldOfView);
        // Reads the timeIdx that the preceding lookup has just updated.
        lookVector = new DVector3(data[0][timeIdx] - data[0][timeIdx - 1], data[1][timeIdx] - data[1][timeIdx - 1], data[2][timeIdx] - data[2][timeIdx - 1]);
    }
}
