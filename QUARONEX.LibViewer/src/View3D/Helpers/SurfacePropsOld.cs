/*
 * Wraps a SurfaceProps instance for property editing, with two kinds of members. Colour,
 * colour-ramp, transfer-function, isoline and transparency settings live in private fields here.
 * They reach SurfaceProps only when CopyLocalValueToSurfaceProps runs, so callers must set them
 * first and then copy. Every other property reads and writes SurfaceProps directly, so changes
 * there take effect at once. The wrapped instance is fixed at construction and exposed through the
 * read-only SurfaceProps field.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using System;
using System.Drawing;
using System.Text;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public class SurfacePropsOld
    {
        /// <summary>
        /// The object that both the copy step and the forwarding properties write to. It is
        /// readonly, so this wrapper cannot be pointed at another instance later.
        /// </summary>
        public readonly SurfaceProps SurfaceProps;
        /// <summary>
        /// Set at construction and used only by the LevelOfDetail setter to decide whether -1 is
        /// stored as given or rewritten to int.MinValue.
        /// </summary>
        private readonly bool dynamicLODIsIntMin;

        /// <summary>
        /// Defaults for the locally held settings. The constructor does not read them from
        /// SurfaceProps, so the first copy writes these values over whatever the wrapped instance
        /// held, unless the matching properties were set first.
        /// </summary>
        private DrawableColorMode colorMode = DrawableColorMode.GlobalColorRamp;
        private Color color = Color.Sienna;
        /// <summary>
        /// Starts as whatever name CheckColorRampName returns for "heights2", evaluated once for
        /// each new instance.
        /// </summary>
        private string colorRamp = ColorRampManager.Default.CheckColorRampName("heights2");
        private bool useCustomTransfer = false;
        private RasterTransferFunctions transferFunction;
        private IsolineMode isolineMode;
        private Color isoColor = Color.Red;
        private double isoValue = 0;
        private double isoStep = 25;
        private double isoWidth = 2;
        private float transparency = 0;

        /// <summary>
        /// Nothing is read from surfaceProps here, so the local fields keep their defaults.
        /// </summary>
        public SurfacePropsOld(SurfaceProps surfaceProps, bool dynamicLODIsIntMin)
        {
            this.SurfaceProps = surfaceProps;
            this.dynamicLODIsIntMin = dynamicLODIsIntMin;
        }

        [PropGrid]
        public DrawableColorMode ColorMode
        {
            get => colorMode; set => colorMode = value;
        }

        [PropGrid]
        public Color Color
        {
            get => color; set => color = value;
        }

        [PropGrid]
        public string ColorRamp
        {
            get => colorRamp; set => colorRamp = value;
        }

        [PropGrid]
        public bool UseCustomTransfer
        {
            get => useCustomTransfer; set => useCustomTransfer = value;
        }

        [PropGrid]
        public RasterTransferFunctions TransferFunction
        {
            get => transferFunction; set => transferFunction = value;
        }

        [PropGrid]
        public IsolineMode IsolineMode
        {
            get => isolineMode; set => isolineMode = value;
        }

        [PropGrid]
        public Color IsoColor
        {
            get => isoColor; set => isoColor = value;
        }

        [PropGrid]
        public double IsoValue
        {
            get => isoValue; set => isoValue = value;
        }

        [PropGrid]
        public double IsoStep
        {
            get => isoStep; set => isoStep = value;
        }
        [PropGrid]
        public double IsoWidth
        {
            get => isoWidth; set => isoWidth = value;
        }

        [PropGrid]
        public float Transparency
        {
            get => transparency; set => transparency = value;
        }

        /// <summary>
        /// Pushes every locally held field into SurfaceProps in one pass, and until this runs
        /// SurfaceProps does not see edits to those properties. Two targets use different names:
        /// ColorRamp goes to SurfaceColorRamp and Transparency goes to SurfaceTransparency.
        /// </summary>
        public void CopyLocalValueToSurfaceProps()
        {
            // Any local mode other than GlobalColorRamp maps to ConstantColor, so extra
            // DrawableColorMode values collapse into one surface mode.
            SurfaceProps.ColorMode = colorMode == DrawableColorMode.GlobalColorRamp ? SurfaceColorMode.ColorRamp : SurfaceColorMode.ConstantColor;
            SurfaceProps.Color = this.Color;
            SurfaceProps.SurfaceColorRamp = this.ColorRamp;
            SurfaceProps.UseCustomTransfer = this.UseCustomTransfer;
            SurfaceProps.TransferFunction = this.TransferFunction;
            SurfaceProps.IsolineMode = this.IsolineMode;
            SurfaceProps.IsoColor = this.IsoColor;
            SurfaceProps.IsoValue = this.IsoValue;
            SurfaceProps.IsoStep = this.IsoStep;
            SurfaceProps.IsoWidth = this.IsoWidth;
            SurfaceProps.SurfaceTransparency = this.Transparency;
        }



        /// <summary>
        /// Reads and writes SurfaceProps.Shading, the same value as the Shading property below, so
        /// setting either one changes both.
        /// </summary>
        [PropGrid]
        public bool Lighting
        {
            get => SurfaceProps.Shading;
            set => SurfaceProps.Shading = value;
        }

        [PropGrid]
        public bool Shading
        {
            get => SurfaceProps.Shading;
            set => SurfaceProps.Shading = value;
        }

        [PropGrid]
        public bool CastAndReceiveShadows
        {
            get => SurfaceProps.CastAndReceiveShadows;
            set => SurfaceProps.CastAndReceiveShadows = value;
        }

        [PropGrid]
        public bool CombineTexture
        {
            get => SurfaceProps.CombineTexture;
            set => SurfaceProps.CombineTexture = value;
        }

        [PropGrid]
        public bool OnlyShowOneRpcTexture
        {
            get => SurfaceProps.OnlyShowOneRpcTexture;
            set => SurfaceProps.OnlyShowOneRpcTexture = value;
        }

        [PropGrid]
        public double RpcTopThresh
        {
            get => SurfaceProps.RpcTopThresh;
            set => SurfaceProps.RpcTopThresh = value;
        }

        /// <summary>
        /// The getter returns the stored value as is, so after the -1 rewrite below it reports
        /// int.MinValue rather than -1.
        /// </summary>
        [PropGrid]
        public int LevelOfDetail
        {
            get
            {
                return SurfaceProps.LevelOfDetail;
            }
            set
            {
                // Only -1 is rewritten, and only when dynamicLODIsIntMin is false; in that case
                // setting -1 stores int.MinValue. With the flag true, -1 is stored unchanged, and
                // any other value always passes straight through.
                if (value == -1 && dynamicLODIsIntMin == false)
                {
                    value = int.MinValue;
                }
                SurfaceProps.LevelOfDetail = value;
            }
        }


        /// <summary>
        /// These mesh-simplification settings forward straight to SurfaceProps, and this wrapper
        /// does no range check on the tolerance or the exponent.
        /// </summary>
        [PropGrid]
        public bool SimplifyMesh
        {
            get => SurfaceProps.SimplifyMesh;
            set => SurfaceProps.SimplifyMesh = value;
        }

        [PropGrid]
        public bool AutoSimplifyMeshTolerance
        {
            get => SurfaceProps.AutoSimplifyMeshTolerance;
            set => SurfaceProps.AutoSimplifyMeshTolerance = value;
        }

        [PropGrid]
        public float SimplifyMeshTolerance
        {
            get => SurfaceProps.SimplifyMeshTolerance;
            set => SurfaceProps.SimplifyMeshTolerance = value;
        }

        [PropGrid]
        public float SimplifyMeshToleranceExponent
        {
            get => SurfaceProps.SimplifyMeshToleranceExponent;
            set => SurfaceProps.SimplifyMeshToleranceExponent = value;
        }

        [PropGrid]
        public CullMode CullMode
        {
            get => SurfaceProps.CullModeEx.Convert();
            // The plain cull mode cannot express every CullModeEx value, so setting it passes
            // CullModeEx.None to Convert; reading back goes through Convert and may not show
            // the extended value exactly.
            set => SurfaceProps.CullModeEx = value.Convert(CullModeEx.None);
        }


        /// <summary>
        /// Shares SurfaceProps.CullModeEx with the CullMode property above, so writing CullMode
        /// also replaces this value.
        /// </summary>
        [PropGrid]
        public CullModeEx CullModeEx
        {
            get => SurfaceProps.CullModeEx;
            set => SurfaceProps.CullModeEx = value;
        }

        [PropGrid]
        public bool ShowRenderInfo
        {
            get => SurfaceProps.ShowRenderInfo;
            set => SurfaceProps.ShowRenderInfo = value;
        }
    }
}
