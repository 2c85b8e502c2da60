/*
 * Presents DEM surface material settings to a property grid by forwarding each property to the
 * wrapped SurfaceProps, all marked not exportable. Specular is not stored itself but converted
 * into a roughness value.
 */
using System;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public class DemPropsOld : SurfacePropsOld
    {
        public DemPropsOld(SurfaceProps surfaceProps, bool dynamicLODIsIntMin) : base(surfaceProps, dynamicLODIsIntMin) { }

        [PropGrid, NotExportable]
        public float Contrast
        {
            get => SurfaceProps.Contrast;
            set => SurfaceProps.Contrast = value;
        }

        [PropGrid, NotExportable]
        public float DemRoughness
        {
            get => SurfaceProps.Roughness;
            set => SurfaceProps.Roughness = value;
        }

        [PropGrid, NotExportable]
        public float DemMetallic
        {
            get => SurfaceProps.Metallic;
            set => SurfaceProps.Metallic = value;
        }

        [PropGrid, NotExportable]
        public float Specular
        {
            // A fixed value, independent of whatever the setter wrote into Roughness.
            get => 0.35f;
            set
            {
                double roughness;
                // Piecewise linear map that meets at 0.45 when value is 0.15; value 0 gives 1.0,
                // value 0.35 gives 0.35.
                if (value < .15)
                    roughness = -3.6666666666 * (value - .15) + .45;
                else
                {
                    roughness = -.5 * (value - .35) + .35;
                    // This branch gives 0.025 at value 1, which snaps to zero.
                    if (roughness < .03)
                        roughness = 0d;
                }
                SurfaceProps.Roughness = (float)Math.Round(roughness, 2);
            }
        }
    }
}
