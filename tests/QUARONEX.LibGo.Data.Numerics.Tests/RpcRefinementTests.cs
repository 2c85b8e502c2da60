/*
 * Checks RPC refinement. A synthetic RPC covers a 1000 × 1000 image near 48°N 11°E. Ground points
 * are given image positions moved by a known shift. A bias correction must recover that shift and
 * apply it to the transform, while an affine correction with too few points must leave the
 * transform unchanged. The static constructor maps the native gdal library and sets up the spatial
 * reference factories before any RpcTransform is built.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class RpcRefinementTests
{
    static RpcRefinementTests()
    {
        // RpcTransform works in WGS 84, which comes from GDAL (Debian's libgdal32, mapped as in the GDAL tests).
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (Assembly assembly, string name) =>
            NativeLibrary.TryLoad(name == "gdal" ? "libgdal.so.32" : name, out var handle) ? handle : IntPtr.Zero;
        SpatRefHelpers.Initialize(new GDALSpatRefFactory(1000), new GDALReprojectionFactory(1000));
    }

    // A 1000 x 1000 image over 0.1 x 0.1 degrees: sample grows with longitude, line with falling latitude.
    private static RpcTransform CreateRpc()
    {
        // These values give sample = 500 + 500·(lon − 11)/0.05 and line = 500 + 500·(−(lat −
        // 48)/0.05 + 0.01·(h − 500)/500). Numerator index 1 is longitude, 2 latitude and 3 height,
        // and denominator index 0 makes each denominator 1.
        var rpc = new RpcParameters
        {
            LAT_OFF = 48, LAT_SCALE = 0.05, LONG_OFF = 11, LONG_SCALE = 0.05, HEIGHT_OFF = 500, HEIGHT_SCALE = 500,
            LINE_OFF = 500, LINE_SCALE = 500, SAMP_OFF = 500, SAMP_SCALE = 500,
        };
        rpc.LINE_NUM_COEFF[2] = -1;
        rpc.LINE_NUM_COEFF[3] = 0.01;
        rpc.LINE_DEN_COEFF[0] = 1;
        rpc.SAMP_NUM_COEFF[1] = 1;
        rpc.SAMP_DEN_COEFF[0] = 1;
        return new RpcTransform(new RasterInformation(1000, 1000, RasterPixelType.PT_UCHAR, null, 1), rpc);
    }

    // Ground points whose measured image positions are 3 lines down and 2 samples left of where the RPC puts them.
    private static List<GroundControlPoint> ShiftedGcps(RpcTransform rpc, int count)
    {
        // Five ground points with heights from 400 to 600, all inside the image's area.
        DVector3[] ground = [new(10.96, 47.96, 400), new(11.04, 47.97, 600), new(11.03, 48.04, 450), new(10.97, 48.03, 550), new(11.0, 48.0, 500)];
        return ground.Take(count).Select((g, i) =>
        {
            // Takes the RPC's own image position and records it 2 samples lower and 3 lines higher
            // as the measured position.
            rpc.transformToFileCoord(g.X, g.Y, g.Z, out double sample, out double line);
            return new GroundControlPoint(i, new DVector2(sample - 2, line + 3), g);
        }).ToList();
    }

    [Fact]
    public void BiasRefinementRecoversImageShift()
    {
        NumericsInitializer.InitializeDefault();
        var rpc = CreateRpc();

        // Bias estimates only a constant offset per image axis from the five GCPs.
        var result = RpcTransformHelpers.ComputeRefinement(rpc, 11, 1000, 1000, RpcRefinementCorrectionType.Bias, ShiftedGcps(rpc, 5));

        Assert.True(result.blockAdjustmentCompleted);
        // A0 carries the line offset (+3) and B0 the sample offset (−2).
        Assert.Equal(3, result.A0, 0.01);
        Assert.Equal(-2, result.B0, 0.01);
        rpc.transformToFileCoord(11.0, 48.0, 500, out double sample, out double line);
        Assert.Equal(498, sample, 0.01);
        Assert.Equal(503, line, 0.01);
    }

    [Fact]
    public void AffineRefinementWithTooFewPointsLeavesRpcUnchanged()
    {
        var rpc = CreateRpc();

        // Three GCPs are fewer than this affine correction accepts.
        var result = new RpcRefinement(rpc, 11, 1000, 1000, RpcRefinementCorrectionType.Affine).SetAffTrsParameters(ShiftedGcps(rpc, 3));

        Assert.False(result.blockAdjustmentCompleted);
        Assert.Equal(0, rpc.rpcParameters.A0);
        Assert.Equal(0, rpc.rpcParameters.B0);
    }
}
