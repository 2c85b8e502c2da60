using System.Runtime.InteropServices;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Tests;

// 3D vector maths behind bounding boxes, 3D transforms and plane fitting, and the colour
// conversions behind colour ramps and rendered bitmaps.
public class VectorColorTests
{
    [Fact]
    public void CrossAndDot_FollowTheRightHandRule()
    {
        Assert.Equal(DVector3.UnitZ, DVector3.Cross(DVector3.UnitX, DVector3.UnitY));
        var a = new DVector3(1, 2, 3);
        var b = new DVector3(-4, 0.5, 2);
        var c = DVector3.Cross(a, b);
        Assert.Equal(-DVector3.Cross(b, a), c);
        Assert.Equal(0.0, DVector3.Dot(c, a), 12);
        Assert.Equal(0.0, DVector3.Dot(c, b), 12);
        Assert.Equal(3.0, DVector3.Dot(a, b), 12);
    }

    [Fact]
    public void TransformCoordinate_AppliesRowVectorMatrixAndDividesByW()
    {
        // Scale by 2, then move by (10, 20, 30): the translation sits in the fourth row.
        var m = Matrix4X4.CreateScale(2.0) * Matrix4X4.CreateTranslation(new Vector3D<double>(10, 20, 30));
        Span<DVector3> points = stackalloc DVector3[] { new DVector3(1, 2, 3), DVector3.Zero };
        DVector3.TransformCoordinates(points, m, points);
        Assert.Equal(new DVector3(12, 24, 36), points[0]);
        Assert.Equal(new DVector3(10, 20, 30), points[1]);

        // A w of 2 halves every coordinate.
        var projective = Matrix4X4<double>.Identity;
        projective.M44 = 2;
        Assert.Equal(new DVector3(0.5, 1, 1.5), DVector3.TransformCoordinate(new DVector3(1, 2, 3), projective));
    }

    [Fact]
    public void RayIntersectsPlane_GivesDistanceAlongRayOrMiss()
    {
        // Plane z = 5 (normal up, d = -5), hit from below by an upward ray.
        var up = DVector3.UnitZ;
        Assert.True(DVector3.RayIntersectsPlane(new DVector3(3, 4, 0), up, up, -5, out var distance));
        Assert.Equal(5.0, distance, 12);
        // The plane lies behind the ray, and a vertical plane is never hit by a vertical ray.
        Assert.False(DVector3.RayIntersectsPlane(new DVector3(3, 4, 9), up, up, -5, out _));
        Assert.False(DVector3.RayIntersectsPlane(DVector3.Zero, up, DVector3.UnitX, -1, out _));
    }

    [Fact]
    public void ArgbToHsv_RoundTripsAndPlacesHues()
    {
        var magenta = new ARGB(255, 255, 0, 255).ToHSV();
        Assert.Equal(300f, magenta.Hue);
        Assert.Equal(1f, magenta.Saturation);
        var grey = new ARGB(10, 128, 128, 128).ToHSV();
        Assert.Equal(0f, grey.Saturation);
        // Hue 90 lies halfway through the yellow-to-green sector.
        Assert.Equal(new ARGB(255, 128, 255, 0), new AHSV(255, 90, 1, 1).ToRGB());

        // Every channel level in each of the six hue sectors comes back unchanged, alpha too.
        for (int v = 0; v < 256; v += 5)
        {
            foreach (var color in new[] {
                new ARGB(200, 255, (byte)v, 0), new ARGB(200, (byte)v, 255, 0), new ARGB(200, 0, 255, (byte)v),
                new ARGB(200, 0, (byte)v, 255), new ARGB(200, (byte)v, 0, 255), new ARGB(200, 255, 0, (byte)v),
                new ARGB(7, (byte)v, (byte)(v / 2), (byte)(255 - v)) })
            {
                Assert.Equal(color, color.ToHSV().ToRGB());
            }
        }
    }

    [Fact]
    public void Argb_IsLaidOutAsFormat32bppArgbPixel()
    {
        var color = new ARGB(0x80, 0x11, 0x22, 0x33);
        Assert.Equal(unchecked((int)0x80112233), color.ToPackedValue());
        // Little-endian bitmap memory holds blue, green, red, alpha.
        Assert.Equal(new byte[] { 0x33, 0x22, 0x11, 0x80 }, MemoryMarshal.AsBytes(new[] { color }.AsSpan()).ToArray());
        Assert.Equal(System.Drawing.Color.FromArgb(0x80, 0x11, 0x22, 0x33), color.ToColor());
    }
}
