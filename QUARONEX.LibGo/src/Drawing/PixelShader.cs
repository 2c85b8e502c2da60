using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing;

public sealed class PixelShader
{
    private readonly DVector3 V, L;

    private readonly double ambient;
    private readonly double specular;
    private readonly double shininess;

    /// <summary>
    /// The view vector is fixed to (0, 0, -1); only the light angles and material terms come from
    /// the settings.
    /// </summary>
    public PixelShader(LightSettings settings)
        : this(settings.azimuth, settings.elevation, new(0, 0, -1), settings.ambient, settings.specular, settings.shininess)
    {
    }

    public PixelShader(double azimuth, double altitude, DVector3 V, double ambient, double specular, double shininess)
    {
        this.V = V;
        this.ambient = ambient;
        // Specular is stored pre-scaled by 255, so a setting of 0.2 is kept as 51.
        this.specular = 255 * specular;
        this.shininess = shininess;

        // Light direction comes from altitude and azimuth at length 1.
        L = GeometryHelpers.AnglesToVector3(1, altitude, azimuth);
        L.Normalize();

        this.V.Normalize();
    }

    /// <summary>
    /// The shade of a surface with the unit normal N as a premultiplied overlay: black with the
    /// alpha the light misses (ambient plus diffuse light), plus the white Phong highlight seen
    /// along the view vector.
    /// </summary>
    public ColorValue ShadePixel(DVector3 N)
    {
        double diffuse = Math.Max(0, DVector3.Dot(N, L));
        double light = ambient + (1 - ambient) * diffuse;
        DVector3 R = N * (2 * DVector3.Dot(N, L)) - L;
        double highlight = diffuse > 0 ? ColorValue.CropBoth(specular * Math.Pow(Math.Max(0, DVector3.Dot(R, -V)), shininess)) : 0;
        double alpha = ColorValue.CropBoth(255 * (1 - light));
        return new ColorValue(highlight, highlight, highlight, Math.Max(alpha, highlight));
    }
}
