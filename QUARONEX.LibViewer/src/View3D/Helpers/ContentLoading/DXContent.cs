/*
 * Owns one Direct3D 11 device and everything built once on it for the 3D view: Direct2D and
 * DirectWrite objects, the shader effects, unit meshes, constant textures, depth states and pools
 * of per-symbol, per-material, per-skybox and per-renderer resources. The getters look the key up
 * in a SharedResourcePool, create and pool a resource only on a miss, and hand back SharedUsage
 * shares. Only one holder at a time gets the immediate context, through TryGetImmediateContext.
 * Preview rendering that finds it taken is queued, and UnlockImmediateContext runs the queue when
 * the holder releases it. The drawing helpers pick an effect, topology and shared geometry by
 * PointType, and the label helpers build one textured triangle list used for both drawing and ray
 * picking. Dispose releases the registered caches first and the device last.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.Symbols;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using Vortice.Direct2D1;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DirectWrite;
using Vortice.DXGI;
using Vortice.Mathematics;
using HorAlign = System.Windows.Forms.HorizontalAlignment;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// The class itself takes locks only around the immediate-context handoff and the preview queues,
/// and around the surface index buffer cache. The loaded-byte counter uses Interlocked, and the
/// other members take no lock here.
/// </summary>
public sealed class DXContent : IDisposable
{
    public readonly DeviceCreator Creator;
    public readonly View3DSessionConfig Config;

    /// <summary>
    /// Taken from the creator and not released by Dispose, unlike the Direct2D and DirectWrite
    /// objects created in the constructor.
    /// </summary>
    public readonly IDXGIFactory2 DxgiFactory;
    public readonly AdapterWrap UsedAdapter;
    /// <summary>
    /// Passed in by the caller but released as the very last step of Dispose, so this object owns
    /// the device once constructed.
    /// </summary>
    public readonly ID3D11Device Device;
    public readonly ID2D1Factory D2dFactory;
    public readonly ID2D1Device D2dDevice;
    public readonly ID2D1DeviceContext D2dContext;
    public readonly IDWriteFactory DwFactory;
    /// <summary>
    /// Guards immediateContextLocked and the three preview queues. TryGetImmediateContext,
    /// UnlockImmediateContext and the three public preview methods all lock on it.
    /// </summary>
    readonly object immediateContextLockObject = new();
    /// <summary>
    /// True from a successful TryGetImmediateContext until the next UnlockImmediateContext, which
    /// is the only place that clears it.
    /// </summary>
    bool immediateContextLocked;
    /// <summary>
    /// Keyed by the PointSymbol3D each resource reports, so a lookup with the same symbol returns
    /// the pooled resource while it is still held.
    /// </summary>
    SharedResourcePool<PointSymbol3D, PointSymbol3DResource> symbolResourcePool = new(t => t.PointSymbol);

    /// <summary>
    /// Caches registered through AddCachedResource. Dispose calls DisposeResources on each of them
    /// before anything else is released.
    /// </summary>
    readonly UniqueList<IResourceCache> cachedResources = new();

    SharedResourcePool<MultiPointSymbol3D, MultiPointSymbol3DResource> multiPointSymbolResourcePool = new(r => r.MultiPointSymbol);
    public readonly MultiPointSymbol3DPreviewer Symbol3DPreviewer;
    /// <summary>
    /// Symbol previews that could not be rendered because the immediate context was taken. Each
    /// entry is a share taken from an offer, so the resource stays alive until
    /// UnlockImmediateContext renders it and disposes the share.
    /// </summary>
    readonly List<SharedUsage<MultiPointSymbol3DResource>> previewsToBeGenerated = new();
    public readonly Material3DPreviewer Material3DPreviewer;
    readonly List<SharedUsage<MaterialResource>> materialPreviewsToBeGenerated = new();
    public readonly LineSymbol3DPreviewer LineSymbol3DPreviewer;
    /// <summary>
    /// Line symbols waiting for a preview. Unlike the other two queues they are held by plain
    /// reference, with no share to release.
    /// </summary>
    readonly List<LineSymbol3D> lineSymbolPreviewsToBeGenerated = new();

    /// <summary>
    /// Material resources keyed by their Material3D, built against NormalResourceCache in
    /// GetMaterialResource.
    /// </summary>
    SharedResourcePool<Material3D, MaterialResource> materialResourcePool = new(r => r.Material3D);
    /// <summary>
    /// Skybox cube textures keyed by skybox name. A name that failed to load is pooled with its
    /// fallback texture as well.
    /// </summary>
    SharedResourcePool<string, SkyBoxTextureResource> skyBoxTexturesResourcePool = new(r => r.Name);

    /// <summary>
    /// One buffered wrapper per IInstanceRenderer, created by GetBufferedInstanceRenderer.
    /// </summary>
    SharedResourcePool<IInstanceRenderer, BufferedInstanceRenderer> bufferedInstanceRenderers = new(r => r.Renderer);

    /// <summary>
    /// Both caches are built from this content object; they differ only in the flag passed to the
    /// ResourceCache constructor.
    /// </summary>
    public readonly ResourceCache NormalResourceCache;
    public readonly ResourceCache StreamedResourceCache;

    /// <summary>
    /// 1x1 constant textures in magenta, white and black, created once in the constructor and
    /// released in Dispose.
    /// </summary>
    public readonly ShaderResourceView<ID3D11Texture2D> FallbackTexture;
    public readonly ShaderResourceView<ID3D11Texture2D> WhiteTexture;
    public readonly ShaderResourceView<ID3D11Texture2D> BlackTexture;

    private readonly Dictionary<int, SurfaceIB> surfaceIBs = new(); //auto generated cache; sizeX,SizeY

    /// <summary>
    /// Color ramp textures keyed by ramp name. GetColorRampTexture creates each one on first
    /// request, and they are kept until Dispose.
    /// </summary>
    private readonly Dictionary<string, ShaderResourceView<ID3D11Texture1D>> colorRampTextures = new();

    /// <summary>
    /// Holds the TILE_RENDER_SIZE by TILE_RENDER_SIZE grid of VertexIndex entries built in the
    /// constructor. Index buffers from GetIndexBuffer select from it.
    /// </summary>
    public readonly VertexBuffer<VertexIndex> VbSurfaceTile;
    public readonly VertexBuffer<VertexPositionNormal> VbBox;
    public readonly VertexBuffer<VertexPositionNormal> VbBox01;
    public readonly VertexBuffer<VertexPosition> VbBoxLines01;
    public readonly VertexBuffer<VertexPositionColor> VbBoxLines01Colored;
    public readonly VertexBuffer<VertexPosition> VbCrossVerts;
    public readonly VertexBuffer<VertexPosition> VbZeroPoint;

    /// <summary>
    /// Unit line from the origin to (0,0,-1). DrawLineSimple draws it with the caller's world
    /// matrix.
    /// </summary>
    public readonly IDrawableMesh LineMeshSimple;
    public readonly VertexBuffer<VertexPosition> VbVerticalLine;

    public readonly SimpleMesh<VertexPositionNormal> MeshPyramid;
    public readonly IndexededSimpleMesh<VertexPositionNormal> MeshSphere;
    public readonly IndexededSimpleMesh<VertexPositionNormal> MeshCylinder;
    public readonly IndexededSimpleMesh<VertexPositionNormal> MeshCone;

    /// <summary>
    /// Created before every effect, because each effect constructor receives it.
    /// </summary>
    public readonly SharedShaderParameters SharedShaderParameters;
    public readonly CopyTextureEffect EffectCopyTexture;
    public readonly StereoCombineEffect EffectStereoCombine;
    public readonly SurfaceEffect EffectSurface;

    public readonly BoreholeEffect EffectBorehole;
    public readonly BoreholeTopEffect EffectBoreholeTop;
    public readonly SeismicEffect EffectSeismic;
    public readonly DirectVolumeEffect EffectDirectVolume;
    public readonly IsoSurfaceEffect EffectIsoSurface;
    public readonly PointNLinesEffect EffectPointNLines;
    public readonly SkyDomeEffect EffectSkyDome;

    public readonly PositionEffect EffectPosition;
    public readonly PositionTextureEffect EffectPositionTexture;
    public readonly PositionColorEffect EffectPositionColor;
    public readonly PositionNormalEffect EffectPositionNormal;
    public readonly PositionNormalTextureEffect EffectPositionNormalTexture;
    public readonly PositionNormalColorEffect EffectPositionNormalColor;

    public readonly PositionInstancedEffect EffectInstancedPosition;
    public readonly PositionTextureInstancedEffect EffectInstancedPositionTexture;
    public readonly PositionColorInstancedEffect EffectInstancedPositionColor;
    public readonly PositionNormalInstancedEffect EffectInstancedPositionNormal;
    public readonly PositionNormalTextureInstancedEffect EffectInstancedPositionNormalTexture;
    public readonly PositionNormalColorInstancedEffect EffectInstancedPositionNormalColor;

    public readonly SimplePositionInstancedEffect EffectSimpleInstancedPosition;
    public readonly SimplePositionNormalInstancedEffect EffectSimpleInstancedPositionNormal;

    public readonly EyeDomeLightingEffect EffectEyeDomeLighting;
    public readonly ModelUnlitEffect EffectModelUnlit;
    public readonly ModelUnlitColTexEffect EffectModelUnlitColTex;
    public readonly ModelLitEffect EffectModelLit;
    public readonly ModelLitColTexEffect EffectModelLitColTex;
    public readonly ModelLitColTexOrmTexEffect EffectModelLitColTexOrmTex;
    public readonly ModelLitColTexOrmTexNormTexObjectSpaceEffect EffectModelLitColTexOrmTexNormTexObjectSpace;
    public readonly ModelLitColTexOrmTexNormTexTangentEffect EffectModelLitColTexOrmTexNormTexTangent;
    public readonly ModelLitColTexOrmTexNormTexTDDEffect EffectModelLitColTexOrmTexNormTexTDD;
    public readonly ModelUnlitVertColorEffect EffectModelUnlitVertColor;
    public readonly ModelUnlitColTexVertColorEffect EffectModelUnlitColTexVertColor;
    public readonly ModelLitVertColorEffect EffectModelLitVertColor;
    public readonly ModelLitColTexVertColorEffect EffectModelLitColTexVertColor;
    public readonly ModelLitColTexOrmTexVertColorEffect EffectModelLitColTexOrmTexVertColor;
    public readonly ModelLitColTexOrmTexNormTexObjectSpaceVertColorEffect EffectModelLitColTexOrmTexNormTexObjectSpaceVertColor;
    public readonly ModelLitColTexOrmTexNormTexTangentVertColorEffect EffectModelLitColTexOrmTexNormTexTangentVertColor;
    public readonly ModelLitColTexOrmTexNormTexTDDVertColorEffect EffectModelLitColTexOrmTexNormTexTDDVertColor;

    public readonly ShaderResourceView<ID3D11Texture2D> BrdfLutTexture;

    /// <summary>
    /// Reversed-depth states: the first tests with GreaterEqual and writes, the second writes with
    /// a test that always passes, and the third neither tests nor writes.
    /// </summary>
    public readonly ID3D11DepthStencilState EnabledDepthState;
    public readonly ID3D11DepthStencilState AlwaysWriteDepthState;
    public readonly ID3D11DepthStencilState DisabledDepthState;

    public readonly DepthSampleReading DepthSampleReading;

    public readonly SharedLabelTexturesPool LabelTexturesPool;

    /// <summary>
    /// Builds everything that is shared between the sessions and previews of one device: the
    /// Direct2D/DirectWrite objects on the same device, the shader parameters and effects, the
    /// unit meshes and default textures, the depth states and the resource caches.
    /// </summary>
    public DXContent(DeviceCreator creator, AdapterWrap usedAdapter, ID3D11Device device)
    {
        Creator = creator;
        Config = creator.Config;
        DxgiFactory = creator.DxgiFactory;
        UsedAdapter = usedAdapter;
        Device = device;

        // The IDXGIDevice view of the Direct3D device is needed only to create the Direct2D device
        // on the same device, so the using block releases it right after.
        using (var dxgiDevice = device.QueryInterface<IDXGIDevice>())
        {
            D2dFactory = D2D1.D2D1CreateFactory<ID2D1Factory>();
            D2dDevice = D2dFactory.CreateDevice(dxgiDevice);
        }
        // A single Direct2D device context without options, created on that shared device and
        // released in Dispose before the Direct2D device.
        D2dContext = D2dDevice.CreateDeviceContext(DeviceContextOptions.None);
        // The DirectWrite factory does not depend on the device and is released in Dispose just
        // before it.
        DwFactory = DWrite.DWriteCreateFactory<IDWriteFactory>();

        // Every effect below takes ssp, so the shared parameters must exist before the first
        // effect is built.
        SharedShaderParameters = new SharedShaderParameters(device, Config);
        var ssp = SharedShaderParameters;
        EffectCopyTexture = new CopyTextureEffect(device, ssp);
        EffectStereoCombine = new StereoCombineEffect(device, ssp);
        EffectSurface = new SurfaceEffect(device, ssp);

        EffectBorehole = new BoreholeEffect(device, ssp);
        EffectBoreholeTop = new BoreholeTopEffect(device, ssp);
        EffectSeismic = new SeismicEffect(device, ssp);
        EffectDirectVolume = new DirectVolumeEffect(device, ssp);
        EffectIsoSurface = new IsoSurfaceEffect(device, ssp);
        EffectPointNLines = new PointNLinesEffect(device, ssp);
        EffectSkyDome = new SkyDomeEffect(device, ssp);

        EffectPosition = new PositionEffect(device, ssp);
        EffectPositionTexture = new PositionTextureEffect(device, ssp);
        EffectPositionColor = new PositionColorEffect(device, ssp);
        EffectPositionNormal = new PositionNormalEffect(device, ssp);
        EffectPositionNormalTexture = new PositionNormalTextureEffect(device, ssp);
        EffectPositionNormalColor = new PositionNormalColorEffect(device, ssp);

        EffectInstancedPosition = new PositionInstancedEffect(device, ssp);
        EffectInstancedPositionTexture = new PositionTextureInstancedEffect(device, ssp);
        EffectInstancedPositionColor = new PositionColorInstancedEffect(device, ssp);
        EffectInstancedPositionNormal = new PositionNormalInstancedEffect(device, ssp);
        EffectInstancedPositionNormalTexture = new PositionNormalTextureInstancedEffect(device, ssp);
        EffectInstancedPositionNormalColor = new PositionNormalColorInstancedEffect(device, ssp);

        EffectSimpleInstancedPosition = new SimplePositionInstancedEffect(device, ssp);
        EffectSimpleInstancedPositionNormal = new SimplePositionNormalInstancedEffect(device, ssp);

        EffectEyeDomeLighting = new EyeDomeLightingEffect(device, ssp);
        EffectModelUnlit = new ModelUnlitEffect(device, ssp);
        EffectModelUnlitColTex = new ModelUnlitColTexEffect(device, ssp);
        EffectModelLit = new ModelLitEffect(device, ssp);
        EffectModelLitColTex = new ModelLitColTexEffect(device, ssp);
        EffectModelLitColTexOrmTex = new ModelLitColTexOrmTexEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexObjectSpace = new ModelLitColTexOrmTexNormTexObjectSpaceEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexTangent = new ModelLitColTexOrmTexNormTexTangentEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexTDD = new ModelLitColTexOrmTexNormTexTDDEffect(device, ssp);
        EffectModelUnlitVertColor = new ModelUnlitVertColorEffect(device, ssp);
        EffectModelUnlitColTexVertColor = new ModelUnlitColTexVertColorEffect(device, ssp);
        EffectModelLitVertColor = new ModelLitVertColorEffect(device, ssp);
        EffectModelLitColTexVertColor = new ModelLitColTexVertColorEffect(device, ssp);
        EffectModelLitColTexOrmTexVertColor = new ModelLitColTexOrmTexVertColorEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexObjectSpaceVertColor = new ModelLitColTexOrmTexNormTexObjectSpaceVertColorEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexTangentVertColor = new ModelLitColTexOrmTexNormTexTangentVertColorEffect(device, ssp);
        EffectModelLitColTexOrmTexNormTexTDDVertColor = new ModelLitColTexOrmTexNormTexTDDVertColorEffect(device, ssp);

        // 32 texels per axis, each averaging 64 samples in createBrdfLutTexture, which means
        // 65,536 sample evaluations on the CPU while the content is constructed.
        BrdfLutTexture = createBrdfLutTexture(device, 32);

        // Reversed depth: the depth buffer is cleared to 0 and nearer fragments have larger values.
        EnabledDepthState = device.CreateDepthStencilState(new DepthStencilDescription(true, DepthWriteMask.All, ComparisonFunction.GreaterEqual));
        // The depth test runs but always passes, so every fragment overwrites the depth buffer.
        AlwaysWriteDepthState = device.CreateDepthStencilState(new DepthStencilDescription(true, DepthWriteMask.All, ComparisonFunction.Always));
        // With depth disabled, fragments are neither compared nor written, whatever the buffer
        // holds.
        DisabledDepthState = device.CreateDepthStencilState(new DepthStencilDescription(false, DepthWriteMask.Zero, ComparisonFunction.Always));

        DepthSampleReading = new DepthSampleReading(device);
        LabelTexturesPool = new SharedLabelTexturesPool(device);

        // One grid of vertex indices serves every surface tile; the index buffers pick the used part.
        var tileSize = SurfaceTile.TILE_RENDER_SIZE;
        // Vertex (x, y) is stored at x + y * tileSize. With a tile size of 4, for example, vertex
        // (1, 2) lands at index 9.
        var tileVertices = new VertexIndex[tileSize * tileSize];
        for (int y = 0; y < tileSize; y++)
            for (int x = 0; x < tileSize; x++)
                tileVertices[x + y * tileSize] = new VertexIndex(x, y);
        VbSurfaceTile = VertexBuffer.New(device, tileVertices);

        // VbBox uses the builder's default extent, and VbBox01 spans the unit cube from (0,0,0) to
        // (1,1,1). The line and colored-line versions below span the same unit cube.
        MeshCreation.CreateCubeMesh(device, out VbBox);
        MeshCreation.CreateCubeMesh(device, Vector3.Zero, Vector3.One, out VbBox01);
        MeshCreation.CreateCubeLines(device, Vector3.Zero, Vector3.One, out VbBoxLines01);
        // Opaque red, green and blue are passed in that order, and CreateCubeLinesColored decides
        // which edges get which color.
        MeshCreation.CreateCubeLinesColored(device, Vector3.Zero, Vector3.One,
            new Color4(1, 0, 0, 1), new Color4(0, 1, 0, 1), new Color4(0, 0, 1, 1), out VbBoxLines01Colored);
        // Three segments of length 2 through the origin along X, Y and Z. Drawn as a LineList they
        // form the Cross point marker.
        VbCrossVerts = VertexBuffer.New(device, new[]
        {
            new VertexPosition(-1, 0, 0), new VertexPosition(1, 0, 0),
            new VertexPosition(0, -1, 0), new VertexPosition(0, 1, 0),
            new VertexPosition(0, 0, -1), new VertexPosition(0, 0, 1)
        });
        // A single vertex at the origin, drawn as a PointList for PointType.Dot.
        VbZeroPoint = VertexBuffer.New(device, new[] { new VertexPosition(0, 0, 0) });
        // A unit line along -Z (the pointing direction of the VR controllers), scaled by the caller.
        LineMeshSimple = DrawableMeshHelpers.Create(EffectPosition, PrimitiveTopology.LineList, EffectMode.None,
            new[] { new VertexPosition(0, 0, 0), new VertexPosition(0, 0, -1) });
        // Runs from z = -1 to z = +1 and is centered on the point DrawVerticalLine positions it
        // at.
        VbVerticalLine = VertexBuffer.New(device, new[] { new VertexPosition(0, 0, -1), new VertexPosition(0, 0, 1) });

        // The mesh builders here take no device. LoadBuffers with the device follows for each of
        // the four meshes before any draw uses them.
        MeshPyramid = MeshCreation.CreatePyramidMesh();
        MeshSphere = MeshCreation.CreateSphereMesh(24, 12, Vector3.Zero, 1);
        MeshCylinder = MeshCreation.CreateCylinderMesh(1, 2, 24);
        MeshCone = MeshCreation.CreateConeMesh(1, 2, 24);
        MeshPyramid.LoadBuffers(device);
        MeshSphere.LoadBuffers(device);
        MeshCylinder.LoadBuffers(device);
        MeshCone.LoadBuffers(device);

        FallbackTexture = TextureHelpers.createConstantTexture2D(device, new RGBA(System.Drawing.Color.Magenta), 1, 1);
        WhiteTexture = TextureHelpers.createConstantTexture2D(device, new RGBA(System.Drawing.Color.White), 1, 1);
        BlackTexture = TextureHelpers.createConstantTexture2D(device, new RGBA(System.Drawing.Color.Black), 1, 1);

        // Both caches receive this content object, so they are built only after the effects,
        // meshes and constant textures are assigned.
        NormalResourceCache = new ResourceCache(this, false);
        StreamedResourceCache = new ResourceCache(this, true);

        // The three previewers share the small preview width, height, sample count and DPI scaling
        // from MultiPointSymbol3DPreview. They are created last, after every other member has been
        // assigned; only the symbol previewer gets the extra true argument.
        Symbol3DPreviewer = new MultiPointSymbol3DPreviewer(null, this, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewWidth,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewHeight, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewSampleCount,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewDpiScaling, true, IntPtr.Zero);
        Material3DPreviewer = new Material3DPreviewer(null, this, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewWidth,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewHeight, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewSampleCount,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewDpiScaling, IntPtr.Zero);
        LineSymbol3DPreviewer = new LineSymbol3DPreviewer(null, this, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewWidth,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewHeight, MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewSampleCount,
            MultiPointSymbol3DPreview.PointSymbol3DSmallPreviewDpiScaling, IntPtr.Zero);
    }

    /// <summary>
    /// The split-sum lookup table of the image based lighting: for each (N.V, roughness) the scale
    /// and bias applied to F0 in the specular term, integrated with GGX importance sampling.
    /// </summary>
    static ShaderResourceView<ID3D11Texture2D> createBrdfLutTexture(ID3D11Device device, int size)
    {
        // Every texel divides by exactly 64, so samples that fall below the horizon and add
        // nothing still count in the average.
        const int sampleCount = 64;
        var lut = new Vector2[size * size];
        for (int y = 0; y < size; y++)
        {
            // Rows sample roughness at texel centers. With size 32, row 0 is 0.5 / 32 = 0.015625
            // and row 31 is 31.5 / 32 = 0.984375, so neither 0 nor 1 is ever used.
            float roughness = (y + 0.5f) / size;
            // a is roughness squared, used both for GGX sampling below, and k = a / 2 is the
            // Schlick-GGX geometry constant used for image based lighting.
            float a = roughness * roughness;
            float k = a / 2;
            for (int x = 0; x < size; x++)
            {
                // Columns sample N.V at texel centers, so nDotV is never 0 and the division by
                // nDotV in gVis stays finite.
                float nDotV = (x + 0.5f) / size;
                // View vector in the x-z plane whose z component, along the normal, equals nDotV.
                // For example, nDotV 0.6 gives (0.8, 0, 0.6).
                var v = new Vector3(MathF.Sqrt(1 - nDotV * nDotV), 0, nDotV);
                float scale = 0, bias = 0;
                for (int i = 0; i < sampleCount; i++)
                {
                    // Hammersley point set
                    uint bits = (uint)i;
                    // The five steps swap 16-bit halves, then single bits, bit pairs, nibbles and
                    // bytes; together they reverse the order of all 32 bits of i.
                    bits = (bits << 16) | (bits >> 16);
                    bits = ((bits & 0x55555555u) << 1) | ((bits & 0xAAAAAAAAu) >> 1);
                    bits = ((bits & 0x33333333u) << 2) | ((bits & 0xCCCCCCCCu) >> 2);
                    bits = ((bits & 0x0F0F0F0Fu) << 4) | ((bits & 0xF0F0F0F0u) >> 4);
                    bits = ((bits & 0x00FF00FFu) << 8) | ((bits & 0xFF00FF00u) >> 8);
                    // u1 steps evenly with the index, while u2 is derived from the bit-reversed
                    // index; the two are the coordinates of the Hammersley point.
                    float u1 = (float)i / sampleCount, u2 = bits * 2.3283064365386963e-10f;

                    float phi = 2 * MathF.PI * u1;
                    // GGX importance sampling of the half vector: u2 = 0 gives cosTheta 1, the
                    // normal itself, and a larger a spreads the samples further from the normal.
                    float cosTheta = MathF.Sqrt((1 - u2) / (1 + (a * a - 1) * u2));
                    float sinTheta = MathF.Sqrt(1 - cosTheta * cosTheta);
                    var h = new Vector3(sinTheta * MathF.Cos(phi), sinTheta * MathF.Sin(phi), cosTheta);
                    // Reflects v about h to get the light direction. For sample 0, u1 and u2 are
                    // 0, so h = (0,0,1) and l = (-sqrt(1 - nDotV²), 0, nDotV).
                    var l = 2 * Vector3.Dot(v, h) * h - v;
                    float nDotL = Math.Max(l.Z, 0);
                    // Light directions below the surface contribute nothing, but the sample still
                    // counts toward the divisor.
                    if (nDotL <= 0)
                        continue;
                    float nDotH = Math.Max(h.Z, 0);
                    float vDotH = Math.Max(Vector3.Dot(v, h), 0);
                    // Smith geometry term: the product of the Schlick-GGX factors for view and
                    // light, both using k from above.
                    float g = nDotV / (nDotV * (1 - k) + k) * (nDotL / (nDotL * (1 - k) + k));
                    // Turns G into the weight of one importance-sampled direction by dividing out
                    // the GGX sampling density, which gives the VdotH / (NdotH * NdotV) factor.
                    float gVis = g * vDotH / (nDotH * nDotV);
                    // Schlick Fresnel weight: VdotH 1 gives 0, and VdotH 0 gives 1.
                    float fc = MathF.Pow(1 - vDotH, 5);
                    // Writing F = F0 + (1 - F0) * fc as F0 * (1 - fc) + fc separates the integral
                    // into a part scaled by F0 and a constant part, so a shader rebuilds it as F0
                    // * scale + bias.
                    scale += (1 - fc) * gVis;
                    bias += fc * gVis;
                }
                // N.V runs along x and roughness along y, so the texture is addressed by (N.V,
                // roughness).
                lut[x + y * size] = new Vector2(scale / sampleCount, bias / sampleCount);
            }
        }
        // Two float channels per texel, matching the Vector2 layout of lut.
        return TextureHelpers.createTexture2D(device, lut.AsSpan(), size, size, Format.R32G32_Float, TextureOptions.Simple, out _);
    }

    public readonly struct IBType(int sizeX, int sizeY, int qual)
    {
        public readonly int sizeX = sizeX;
        public readonly int sizeY = sizeY;
        public readonly int qual = qual;
    }

    /// <summary>
    /// A non-blocking handoff: returns null when someone holds the context, and otherwise marks it
    /// taken and wraps it. Callers must check for null, and the flag stays set until
    /// UnlockImmediateContext runs.
    /// </summary>
    public ImmediateContextLock TryGetImmediateContext()
    {
        lock (immediateContextLockObject)
        {
            if (immediateContextLocked)
            {
                return null;
            }
            immediateContextLocked = true;
            return new ImmediateContextLock(this, Device.ImmediateContext);
        }
    }

    /// <summary>
    /// Releases the immediate context. If previews were queued while it was held, it renders them
    /// right away, still inside the lock, so no other caller can take the context in between.
    /// </summary>
    public void UnlockImmediateContext()
    {
        lock (immediateContextLockObject)
        {
            immediateContextLocked = false;
            if (previewsToBeGenerated.Count > 0 || materialPreviewsToBeGenerated.Count > 0 || lineSymbolPreviewsToBeGenerated.Count > 0)
            {
                using ImmediateContextLock ctx = TryGetImmediateContext();
                // The flag was just cleared under this same lock, and C# locks are reentrant, so
                // the TryGetImmediateContext call above succeeds and ctx is not null here.
                try
                {
                    foreach (var sharedUsage in previewsToBeGenerated)
                    {
                        // A queued symbol may have received its preview since it was queued, so
                        // the preview is only rendered when still missing. The share is disposed
                        // either way.
                        if (sharedUsage.Resource.MultiPointSymbol.Preview == null)
                        {
                            generatePreview(ctx.Context, sharedUsage.Resource);
                        }
                        sharedUsage.Dispose();
                    }
                    foreach (var sharedUsage in materialPreviewsToBeGenerated)
                    {
                        if (sharedUsage.Resource.Material3D.Preview == null)
                        {
                            generateMaterialPreview(ctx.Context, sharedUsage.Resource);
                        }
                        sharedUsage.Dispose();
                    }
                    // Line symbols are queued without a share, so this loop has nothing to
                    // dispose.
                    foreach (var symbol in lineSymbolPreviewsToBeGenerated)
                    {
                        if (symbol.Preview == null)
                        {
                            generateLineSymbolPreview(ctx.Context, symbol);
                        }
                    }
                }
                finally
                {
                    // The finally empties all three queues even if a step throws. It runs before
                    // ctx is disposed at the end of the enclosing block, so that disposal finds
                    // the queues empty.
                    previewsToBeGenerated.Clear();
                    materialPreviewsToBeGenerated.Clear();
                    lineSymbolPreviewsToBeGenerated.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Returns a share of the pooled resource for symbol, creating it on a miss. Simple symbols get
    /// a SimplePointSymbol3DResource, model symbols a ModelPointSymbol3DResource, and any other
    /// subtype throws.
    /// </summary>
    public SharedUsage<PointSymbol3DResource> GetSymbolResource(PointSymbol3D symbol)
    {
        if (!symbolResourcePool.TryGetCachedResource(symbol, out var res))
        {
            PointSymbol3DResource rr;
            if (symbol is SimplePointSymbol3D simple)
            {
                rr = new SimplePointSymbol3DResource(this, simple);
            }
            else if (symbol is ModelPointSymbol3D model)
            {
                try
                {
                    rr = new ModelPointSymbol3DResource(this, model);
                }
                catch (Exception e)
                {
                    // If the model cannot be loaded, a red cross sized in pixels, with the model's
                    // distance range, takes its place, and the failure is logged as a warning
                    // instead of thrown.
                    var replacement = SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit.Pixel, 1, 10, 20, model.MinDistanceMeter, model.MaxDistanceMeter, true, true, PointType.Cross, System.Drawing.Color.Red, 0.35f, 0);
                    rr = new SimplePointSymbol3DResource(this, replacement);
                    GlobalLog.LogWarning(e, "Could not load Model resource '" + model.ModelFilePath + "'");
                }
            }
            else
            {
                throw new Exception("Invalid Symbol Type");
            }
            res = symbolResourcePool.MakeShared(rr);
        }
        return res;
    }

    /// <summary>
    /// A cache added here has DisposeResources called on it in Dispose unless RemoveCachedResource
    /// took it out first.
    /// </summary>
    public void AddCachedResource(IResourceCache cache)
    {
        cachedResources.Add(cache);
    }

    public void RemoveCachedResource(IResourceCache cache)
    {
        cachedResources.Remove(cache);
    }

    /// <summary>
    /// On a miss the new resource is pooled, and if its symbol has no preview yet a preview is
    /// requested. The extra share offered lets a queued request keep the resource alive.
    /// </summary>
    public SharedUsage<MultiPointSymbol3DResource> GetSymbolResource(MultiPointSymbol3D symbol)
    {
        if (!multiPointSymbolResourcePool.TryGetCachedResource(symbol, out var res))
        {
            var rr = new MultiPointSymbol3DResource(this, symbol);
            res = multiPointSymbolResourcePool.MakeShared(rr);
            if (symbol.Preview == null)
            {
                GeneratePreview(res.OfferShare());
            }
        }
        return res;
    }

    /// <summary>
    /// Renders the preview now if the immediate context is free, and otherwise queues it for
    /// UnlockImmediateContext. The check under the lock skips the work when a preview already
    /// exists.
    /// </summary>
    public void GeneratePreview(SharedUsageOffer<MultiPointSymbol3DResource> usageOffer)
    {
        lock (immediateContextLockObject)
        {
            if (usageOffer.Resource.MultiPointSymbol.Preview != null)
                return;
            using ImmediateContextLock ctx = TryGetImmediateContext();
            // This thread already holds the lock, so a taken context gives null instead of
            // blocking. That includes the case where this same thread holds the context further up
            // the stack; either way the request is queued.
            if (ctx != null)
            {
                generatePreview(ctx.Context, usageOffer.Resource);
            }
            else
            {
                // The share taken from the offer keeps the resource alive in the queue until
                // UnlockImmediateContext renders it and disposes the share.
                previewsToBeGenerated.Add(usageOffer.Take());
            }
        }
    }

    /// <summary>
    /// Renders the resource offscreen with the shared symbol previewer and reads the result into a
    /// bitmap. It then stores the bitmap and the previewer's DPI scaling on the symbol. Any failure
    /// is logged, and Preview keeps its previous value.
    /// </summary>
    private void generatePreview(ID3D11DeviceContext context, MultiPointSymbol3DResource resource)
    {
        try
        {
            Symbol3DPreviewer.RenderPreview(context, resource, false, false, null);
            // previewImg starts as null and is passed by ref, so SaveToBitmap supplies the bitmap.
            Bitmap previewImg = null;
            Symbol3DPreviewer.SaveToBitmap(context, ref previewImg);
            resource.MultiPointSymbol.PreviewDpiScaling = Symbol3DPreviewer.DpiScaling;
            // Each preview image gets a fresh Guid as its identity.
            resource.MultiPointSymbol.Preview = ImageResource.Create(Guid.NewGuid(), null, previewImg);
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e, "Could not generate Symbol3D Preview.");
        }
    }

    /// <summary>
    /// The same handoff as GeneratePreview, for materials: render now if the context is free,
    /// otherwise queue a share for UnlockImmediateContext.
    /// </summary>
    public void GenerateMaterialPreview(SharedUsageOffer<MaterialResource> materialUsageOffer)
    {
        lock (immediateContextLockObject)
        {
            if (materialUsageOffer.Resource.Material3D.Preview != null)
                return;
            using ImmediateContextLock ctx = TryGetImmediateContext();
            if (ctx != null)
            {
                generateMaterialPreview(ctx.Context, materialUsageOffer.Resource);
            }
            else
            {
                materialPreviewsToBeGenerated.Add(materialUsageOffer.Take());
            }
        }
    }

    /// <summary>
    /// Same steps as generatePreview, using the material previewer and storing the image on the
    /// Material3D.
    /// </summary>
    private void generateMaterialPreview(ID3D11DeviceContext context, MaterialResource material)
    {
        try
        {
            Material3DPreviewer.RenderPreview(context, material, false);
            Bitmap previewImg = null;
            Material3DPreviewer.SaveToBitmap(context, ref previewImg);
            material.Material3D.PreviewDpiScaling = Material3DPreviewer.DpiScaling;
            material.Material3D.Preview = ImageResource.Create(Guid.NewGuid(), null, previewImg);
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e, "Could not generate Symbol3D Preview.");
        }
    }

    /// <summary>
    /// The same handoff for line symbols, except that a queued line symbol is kept by plain
    /// reference without a share.
    /// </summary>
    public void GenerateLineSymbolPreview(LineSymbol3D lineSymbol)
    {
        lock (immediateContextLockObject)
        {
            if (lineSymbol.Preview != null)
                return;
            using ImmediateContextLock ctx = TryGetImmediateContext();
            if (ctx != null)
            {
                generateLineSymbolPreview(ctx.Context, lineSymbol);
            }
            else
            {
                lineSymbolPreviewsToBeGenerated.Add(lineSymbol);
            }
        }
    }

    /// <summary>
    /// Same steps as generatePreview, using the line symbol previewer and storing the image on the
    /// LineSymbol3D.
    /// </summary>
    private void generateLineSymbolPreview(ID3D11DeviceContext context, LineSymbol3D lineSymbol)
    {
        try
        {
            LineSymbol3DPreviewer.RenderPreview(context, lineSymbol, false);
            Bitmap previewImg = null;
            LineSymbol3DPreviewer.SaveToBitmap(context, ref previewImg);
            lineSymbol.PreviewDpiScaling = LineSymbol3DPreviewer.DpiScaling;
            lineSymbol.Preview = ImageResource.Create(Guid.NewGuid(), null, previewImg);
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e, "Could not generate Symbol3D Preview.");
        }
    }

    /// <summary>
    /// Material resources are built against NormalResourceCache. A preview is requested only for a
    /// material that is not simple and has no preview yet.
    /// </summary>
    public SharedUsage<MaterialResource> GetMaterialResource(Material3D material)
    {
        if (!materialResourcePool.TryGetCachedResource(material, out var res))
        {
            var rr = new MaterialResource(NormalResourceCache, material);
            res = materialResourcePool.MakeShared(rr);
            if (material.Preview == null && !material.IsSimple)
            {
                GenerateMaterialPreview(res.OfferShare());
            }
        }
        return res;
    }

    /// <summary>
    /// Always returns a texture for a name. An empty name gives a 2x2 white cube, and a load
    /// failure gives a 2x2 deep sky blue cube plus an error log entry.
    /// </summary>
    public SharedUsage<SkyBoxTextureResource> GetSkyBoxResource(string name)
    {
        if (!skyBoxTexturesResourcePool.TryGetCachedResource(name, out var res))
        {
            ShaderResourceView<ID3D11Texture2D> view;
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    view = LoadSkyBoxTextures(Device, Config.SkyBoxesRootFolder, name);
                }
                catch (Exception e)
                {
                    view = TextureHelpers.createConstantTextureCube(Device, new RGBA(System.Drawing.Color.DeepSkyBlue), 2, 2);
                    GlobalLog.LogError(e, "Could not load SkyBoxTextures");
                }
            }
            else
            {
                view = TextureHelpers.createConstantTextureCube(Device, new RGBA(System.Drawing.Color.White), 2, 2);
            }
            // A fallback is pooled under the requested name, so while it stays pooled, later
            // requests reuse it without retrying the load.
            res = skyBoxTexturesResourcePool.MakeShared(new SkyBoxTextureResource(name, view));
        }
        return res;
    }

    //from path x1 x2 y1 y2 z1 z2
    static ShaderResourceView<ID3D11Texture2D> LoadSkyBoxTextures(ID3D11Device device, string skyBoxRootFolder, string skyBoxName)
    {
        // This order is the face order handed to createTextureCube, so changing it changes which
        // image lands on which cube face.
        string[] imgNames = { "right", "left", "top", "bottom", "front", "back" };
        string imgType = ".jpg";
        string[] imgFiles = new string[imgNames.Length];

        for (int i = 0; i < imgNames.Length; i++)
        {
            // For a root folder C:\Sky and the name Dusk, the first file is C:\Sky\Dusk\right.jpg;
            // only .jpg files are looked for.
            imgFiles[i] = Path.Combine(skyBoxRootFolder, skyBoxName, imgNames[i] + imgType);
        }

        return TextureHelpers.createTextureCube(device, imgFiles, new TextureOptions(0, TextureFlags.Nothing, 0), out _);

    }

    /// <summary>
    /// One BufferedInstanceRenderer per IInstanceRenderer, shared for as long as it stays pooled.
    /// </summary>
    public SharedUsage<BufferedInstanceRenderer> GetBufferedInstanceRenderer(IInstanceRenderer renderer)
    {
        if (!bufferedInstanceRenderers.TryGetCachedResource(renderer, out var res))
        {
            res = bufferedInstanceRenderers.MakeShared(new BufferedInstanceRenderer(renderer, 1024));
        }
        return res;
    }

    /// <summary>
    /// Returns the index buffer for a sizeX by sizeY tile and creates it once per key. The lock
    /// makes concurrent requests for the same size end up with the same buffer. Buffers are kept
    /// until Dispose.
    /// </summary>
    public SurfaceIB GetIndexBuffer(int sizeX, int sizeY)
    {
        lock (surfaceIBs)
        {
            int key = SurfaceIB.getKey(sizeX, sizeY);

            if (!surfaceIBs.TryGetValue(key, out SurfaceIB ib))
            {
                ib = new SurfaceIB(Device, sizeX, sizeY);

                surfaceIBs.Add(key, ib);
            }

            return ib;
        }
    }

    /// <summary>
    /// Creates the texture for a named ramp on first request through ColorRampManager.Default, and
    /// returns the same view for later requests. Dispose releases all of them.
    /// </summary>
    public ShaderResourceView<ID3D11Texture1D> GetColorRampTexture(string colorRamp)
    {
        var res = colorRampTextures.GetValueOrDefault(colorRamp, null);
        if (res != null)
            return res;
        var cr = ColorRampManager.Default.getColorRamp(colorRamp);

        res = ColorRampHelpers.CreateTexture(Device, cr, 1);
        colorRampTextures.Add(colorRamp, res);
        return res;
    }

    /// <summary>
    /// Forwards to the creator, which decides how the message is shown.
    /// </summary>
    public void ShowResourceLoadingError(string msg)
    {
        Creator.ShowResourceLoadingError(msg);
    }

    /// <summary>
    /// Restores reversed-depth testing with depth writes and turns blending off; any other pipeline
    /// state is left as it is.
    /// </summary>
    public void SetDefaultRenderState(ID3D11DeviceContext context)
    {
        context.OMSetDepthStencilState(EnabledDepthState);
        context.OMSetBlendState(SharedShaderParameters.DisabledBlendState);
    }

    #region Disposable

    /// <summary>
    /// Releases in dependency order: the registered caches first, then the previewers, effects,
    /// shared buffers and textures, then the two resource caches, then the Direct2D and DirectWrite
    /// objects, and the device last.
    /// </summary>
    public void Dispose()
    {
        // Iterating over a copy lets a cache remove itself from cachedResources during
        // DisposeResources without breaking the loop.
        foreach (var cache in cachedResources.ToList())
        {
            cache.DisposeResources();
        }
        Symbol3DPreviewer.Dispose();
        Material3DPreviewer.Dispose();
        LineSymbol3DPreviewer.Dispose();

        DepthSampleReading.Dispose();

        SharedShaderParameters.Dispose();
        EffectCopyTexture.Dispose();
        EffectStereoCombine.Dispose();
        EffectSurface.Dispose();

        EffectBorehole.Dispose();
        EffectBoreholeTop.Dispose();
        EffectSeismic.Dispose();
        EffectDirectVolume.Dispose();
        EffectIsoSurface.Dispose();
        EffectPointNLines.Dispose();
        EffectSkyDome.Dispose();

        EffectPosition.Dispose();
        EffectPositionTexture.Dispose();
        EffectPositionColor.Dispose();
        EffectPositionNormal.Dispose();
        EffectPositionNormalTexture.Dispose();
        EffectPositionNormalColor.Dispose();

        EffectInstancedPosition.Dispose();
        EffectInstancedPositionTexture.Dispose();
        EffectInstancedPositionColor.Dispose();
        EffectInstancedPositionNormal.Dispose();
        EffectInstancedPositionNormalTexture.Dispose();
        EffectInstancedPositionNormalColor.Dispose();

        EffectModelUnlit.Dispose();
        EffectModelUnlitColTex.Dispose();
        EffectModelLit.Dispose();
        EffectModelLitColTex.Dispose();
        EffectModelLitColTexOrmTex.Dispose();
        EffectModelLitColTexOrmTexNormTexObjectSpace.Dispose();
        EffectModelLitColTexOrmTexNormTexTangent.Dispose();
        EffectModelLitColTexOrmTexNormTexTDD.Dispose();

        EffectModelUnlitVertColor.Dispose();
        EffectModelUnlitColTexVertColor.Dispose();
        EffectModelLitVertColor.Dispose();
        EffectModelLitColTexVertColor.Dispose();
        EffectModelLitColTexOrmTexVertColor.Dispose();
        EffectModelLitColTexOrmTexNormTexObjectSpaceVertColor.Dispose();
        EffectModelLitColTexOrmTexNormTexTangentVertColor.Dispose();
        EffectModelLitColTexOrmTexNormTexTDDVertColor.Dispose();

        EffectSimpleInstancedPosition.Dispose();
        EffectSimpleInstancedPositionNormal.Dispose();

        EffectEyeDomeLighting.Dispose();

        BrdfLutTexture.Dispose();

        EnabledDepthState.Dispose();
        AlwaysWriteDepthState.Dispose();
        DisabledDepthState.Dispose();

        VbBox.Dispose();
        VbBox01.Dispose();
        VbBoxLines01.Dispose();
        VbBoxLines01Colored.Dispose();
        VbSurfaceTile.Dispose();
        MeshPyramid.Dispose();
        MeshSphere.Dispose();
        MeshCylinder.Dispose();
        MeshCone.Dispose();

        VbCrossVerts.Dispose();
        VbZeroPoint.Dispose();

        LineMeshSimple.Dispose();
        VbVerticalLine.Dispose();

        FallbackTexture.Dispose();
        WhiteTexture.Dispose();
        BlackTexture.Dispose();

        foreach (var sib in surfaceIBs.Values)
        {
            sib.Dispose();
        }
        surfaceIBs.Clear();

        foreach (var cr in colorRampTextures.Values)
        {
            cr.Dispose();
        }
        colorRampTextures.Clear();

        NormalResourceCache.Dispose();
        StreamedResourceCache.Dispose();

        D2dContext.Dispose();
        D2dDevice.Dispose();
        D2dFactory.Dispose();
        DwFactory.Dispose();
        // The device goes last, after every object created from it has been released.
        Device.Dispose();
    }

    #endregion

    /// <summary>
    /// Converts each path point from world to local coordinates relative to origin. The local
    /// points are returned through interpolatedVecs and are also used to build the mesh.
    /// </summary>
    public IDrawableMesh CreateLineDrawableMesh(GlobalCoordTransform transform, DVector3 origin, DPath path, bool useSimpleLine, out VertexPosition[] interpolatedVecs)
    {
        interpolatedVecs = new VertexPosition[path.Points.Length];
        for (var i = 0; i < interpolatedVecs.Length; i++)
        {
            ref var part = ref interpolatedVecs[i];
            var interpolatedVec = path.getV3(i);
            part.Position = transform.getLocalFromWorld(origin, interpolatedVec);
        }
        return CreateLineDrawableMesh(interpolatedVecs, useSimpleLine);
    }

    /// <summary>
    /// A simple line is a line strip drawn with EffectPosition. Otherwise tube vertices are built
    /// around the polyline and drawn double sided as a triangle strip with EffectPointNLines.
    /// </summary>
    public IDrawableMesh CreateLineDrawableMesh(VertexPosition[] points, bool useSimpleLine)
    {
        if (useSimpleLine)
        {
            return DrawableMeshHelpers.Create(EffectPosition, PrimitiveTopology.LineStrip, EffectMode.None, points);
        }
        MeshCreation.CreateLineTubeVertices(points, out var lineVs, out _);
        return DrawableMeshHelpers.Create(EffectPointNLines, PrimitiveTopology.TriangleStrip, EffectMode.DoubleSided, lineVs);
    }

    /// <summary>
    /// A single part is handled by the one-array overload. Several parts each get their own tube
    /// vertex array, and all of them go into one mesh.
    /// </summary>
    public IDrawableMesh CreateLineDrawableMesh(VertexPosition[][] points, bool useSimpleLine)
    {
        if (points.Length == 1)
            return CreateLineDrawableMesh(points[0], useSimpleLine);
        if (useSimpleLine)
        {
            return DrawableMeshHelpers.Create(EffectPosition, PrimitiveTopology.LineStrip, EffectMode.None, points);
        }
        VertexPositionNormal[][] lineVs = new VertexPositionNormal[points.Length][];
        for (var i = 0; i < lineVs.Length; i++)
        {
            MeshCreation.CreateLineTubeVertices(points[i], out lineVs[i], out _);
        }
        return DrawableMeshHelpers.Create(EffectPointNLines, PrimitiveTopology.TriangleStrip, EffectMode.DoubleSided, lineVs);
    }

    /// <summary>
    /// Sets the material, and a world matrix from pointSize and the local position, then draws the
    /// shape for pointType with the overload below.
    /// </summary>
    public void DrawPoint(ViewSettings view, ID3D11DeviceContext context, PointType pointType, EffectMode effectMode, Vector3 lpos, float pointSize, in MaterialShaderData material)
    {
        var ssp = SharedShaderParameters;
        ssp.Material.SetValue(context, material);
        ssp.SetWorldMatrix(context, pointSize, lpos);
        DrawPoint(view, context, pointType, effectMode);
    }

    /// <summary>
    /// Picks effect, topology and geometry by point type. Solid shapes and the view-aligned quad
    /// are drawn double sided whatever effectMode says, while Cross and Dot keep the given mode. A
    /// type not listed draws nothing.
    /// </summary>
    public void DrawPoint(ViewSettings view, ID3D11DeviceContext context, PointType pointType, EffectMode effectMode)
    {
        if (pointType == PointType.Cross)
        {
            var effect = EffectPosition;
            effect.SetShaders(context, PrimitiveTopology.LineList, effectMode);
            effect.Draw(context, VbCrossVerts);
        }
        else if (pointType == PointType.Sphere)
        {
            var effect = EffectPositionNormal;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshSphere.DrawMesh(context, effect);
        }
        else if (pointType == PointType.Cylinder)
        {
            var effect = EffectPositionNormal;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshCylinder.DrawMesh(context, effect);
        }
        else if (pointType == PointType.Cone)
        {
            var effect = EffectPositionNormal;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshCone.DrawMesh(context, effect);
        }
        else if (pointType == PointType.Pyramid)
        {
            var effect = EffectPositionNormal;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshPyramid.DrawMesh(context, effect);
        }
        else if (pointType == PointType.Box)
        {
            var effect = EffectPositionNormal;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            effect.Draw(context, VbBox);
        }
        else if (pointType is PointType.Point or PointType.FilledCircle or PointType.ConstantRectangle)
        {
            // All three of these types draw the same view-aligned quad from SharedShaderParameters
            // in this branch.
            var effect = EffectPosition;
            effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            effect.Draw(context, SharedShaderParameters.ViewAlignedQuad);
        }
        else if (pointType == PointType.Dot)
        {
            var effect = EffectPosition;
            effect.SetShaders(context, PrimitiveTopology.PointList, effectMode);
            effect.Draw(context, VbZeroPoint);
        }
    }

    /// <summary>
    /// Instanced form of the dispatch above: each entry of vib supplies one instance's matrix, and
    /// the shape choice and sidedness match the single-point draw.
    /// </summary>
    public void DrawPoints(ViewSettings view, ID3D11DeviceContext context, PointType pointType, EffectMode effectMode, VertexBuffer<InstanceMatrix> vib)
    {
        if (pointType == PointType.Cross)
        {
            var effect = EffectInstancedPosition;
            effect.SetShadersInstanced(context, PrimitiveTopology.LineList, effectMode);
            effect.DrawInstanced(context, vib, VbCrossVerts);
        }
        else if (pointType == PointType.Sphere)
        {
            var effect = EffectInstancedPositionNormal;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshSphere.DrawMeshInstanced(context, effect, vib);
        }
        else if (pointType == PointType.Cylinder)
        {
            var effect = EffectInstancedPositionNormal;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshCylinder.DrawMeshInstanced(context, effect, vib);
        }
        else if (pointType == PointType.Cone)
        {
            var effect = EffectInstancedPositionNormal;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshCone.DrawMeshInstanced(context, effect, vib);
        }
        else if (pointType == PointType.Pyramid)
        {
            var effect = EffectInstancedPositionNormal;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            MeshPyramid.DrawMeshInstanced(context, effect, vib);
        }
        else if (pointType == PointType.Box)
        {
            var effect = EffectInstancedPositionNormal;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            effect.DrawInstanced(context, vib, VbBox);
        }
        else if (pointType is PointType.Point or PointType.FilledCircle or PointType.ConstantRectangle)
        {
            var effect = EffectInstancedPosition;
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            effect.DrawInstanced(context, vib, SharedShaderParameters.ViewAlignedQuad);
        }
        else if (pointType == PointType.Dot)
        {
            var effect = EffectInstancedPosition;
            effect.SetShadersInstanced(context, PrimitiveTopology.PointList, effectMode);
            effect.DrawInstanced(context, vib, VbZeroPoint);
        }
    }

    public void DrawLineSimple(ViewSettings view, ID3D11DeviceContext context, in InstanceMatrix matrix, in MaterialShaderData material)
    {
        var ssp = SharedShaderParameters;
        ssp.WorldMatrix.SetValue(context, matrix);
        ssp.Material.SetValue(context, material);
        LineMeshSimple.SetShaders(context, view.EffectMode.NoClipPlanes().NoShadowOrViewshed());
        LineMeshSimple.Draw(context);
    }


    public void DrawVerticalLine(ViewSettings view, ID3D11DeviceContext context, DVector2 wpos, in MaterialShaderData material)
    {
        DVector3 lpos = new DVector3(ref wpos, view.Transform.LoadedWorldCenter.Z);
        var vlpos = view.Transform.getLocalFromWorld(view.vOrigin, lpos);

        var ssp = SharedShaderParameters;
        ssp.Material.SetValue(context, material);
        ssp.SetWorldMatrix(context, view.zFar, vlpos);

        var effect = EffectPosition;
        effect.SetShaders(context, PrimitiveTopology.LineList, view.EffectMode.NoShadowOrViewshed());
        effect.Draw(context, VbVerticalLine);
    }


    /// <summary>
    /// Draws buffers of per-instance position, size and color. Unlike the two overloads above,
    /// solid shapes are forced one sided here. Sphere, cylinder and cone draw through their index
    /// buffers, while pyramid and box draw unindexed.
    /// </summary>
    public void DrawPoints(ViewSettings view, ID3D11DeviceContext context, PointType pointType, EffectMode effectMode, float baseSize, VertexBuffer<InstancePositionSizeColor>[] instanceBuffers)
    {
        // baseSize becomes the Width of the data written to whichever of the two effects the
        // branch picks, before its shaders are set.
        SimpleInstancedSizeData data = new()
        {
            Width = baseSize
        };
        if (pointType == PointType.Cross)
        {
            var effect = EffectSimpleInstancedPosition;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.LineList, effectMode);
            effect.DrawInstanced(context, instanceBuffers, VbCrossVerts);
        }
        else if (pointType == PointType.Sphere)
        {
            var effect = EffectSimpleInstancedPositionNormal;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
            effect.DrawIndexedInstanced(context, instanceBuffers, MeshSphere.VertexBuffer, MeshSphere.IndexBuffer);
        }
        else if (pointType == PointType.Cylinder)
        {
            var effect = EffectSimpleInstancedPositionNormal;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
            effect.DrawIndexedInstanced(context, instanceBuffers, MeshCylinder.VertexBuffer, MeshCylinder.IndexBuffer);
        }
        else if (pointType == PointType.Cone)
        {
            var effect = EffectSimpleInstancedPositionNormal;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
            effect.DrawIndexedInstanced(context, instanceBuffers, MeshCone.VertexBuffer, MeshCone.IndexBuffer);
        }
        else if (pointType == PointType.Pyramid)
        {
            var effect = EffectSimpleInstancedPositionNormal;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
            effect.DrawInstanced(context, instanceBuffers, MeshPyramid.VertexBuffer);
        }
        else if (pointType == PointType.Box)
        {
            var effect = EffectSimpleInstancedPositionNormal;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
            effect.DrawInstanced(context, instanceBuffers, VbBox);
        }
        else if (pointType is PointType.Point or PointType.FilledCircle or PointType.ConstantRectangle)
        {
            var effect = EffectSimpleInstancedPosition;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
            effect.DrawInstanced(context, instanceBuffers, SharedShaderParameters.ViewAlignedQuad);
        }
        else if (pointType == PointType.Dot)
        {
            var effect = EffectSimpleInstancedPosition;
            effect.Data.SetValue(context, data);
            effect.SetShadersInstanced(context, PrimitiveTopology.PointList, effectMode);
            effect.DrawInstanced(context, instanceBuffers, VbZeroPoint);
        }
    }

    /// <summary>
    /// Draws DrawInstancesInfo buffers with baseSize and the step-size factor passed on to the
    /// effect. Eye-dome lighting is wrapped around the draw when it is enabled.
    /// </summary>
    public void DrawPoints(ViewSettings view, ID3D11DeviceContext context, PointType pointType, EffectMode origEffectMode, float baseSize, float instanceStepSizeFactor, float edlDarkenFactor, float edlDarkenMin, IEnumerable<DrawInstancesInfo<InstancePositionSizeColor>> buffers)
    {
        EffectMode effectMode = origEffectMode;
        // With edlDarkenFactor 0, or a mode that is not colored, the points are drawn with the
        // given mode and no eye-dome pass.
        var useEdl = edlDarkenFactor != 0 && effectMode.IsColored();

        try
        {
            if (useEdl)
            {
                EffectEyeDomeLighting.StartEyeDomeLighting(view, context);
                // During the eye-dome pass, lighting and fog are turned off for the points
                // themselves. The original mode is kept for the finishing step.
                effectMode = effectMode.NoLight().NoFog();
            }

            if (pointType == PointType.Cross)
            {
                var effect = EffectSimpleInstancedPosition;
                effect.SetShadersInstanced(context, PrimitiveTopology.LineList, effectMode);
                effect.DrawInstanced(context, buffers, VbCrossVerts, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Sphere)
            {
                var effect = EffectSimpleInstancedPositionNormal;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
                effect.DrawIndexedInstanced(context, buffers, MeshSphere.VertexBuffer, MeshSphere.IndexBuffer, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Cylinder)
            {
                var effect = EffectSimpleInstancedPositionNormal;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
                effect.DrawIndexedInstanced(context, buffers, MeshCylinder.VertexBuffer, MeshCylinder.IndexBuffer, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Cone)
            {
                var effect = EffectSimpleInstancedPositionNormal;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
                effect.DrawIndexedInstanced(context, buffers, MeshCone.VertexBuffer, MeshCone.IndexBuffer, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Pyramid)
            {
                var effect = EffectSimpleInstancedPositionNormal;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
                effect.DrawInstanced(context, buffers, MeshPyramid.VertexBuffer, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Box)
            {
                var effect = EffectSimpleInstancedPositionNormal;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsOneSided());
                effect.DrawInstanced(context, buffers, VbBox, baseSize, instanceStepSizeFactor);
            }
            else if (pointType is PointType.Point or PointType.FilledCircle or PointType.ConstantRectangle)
            {
                var effect = EffectSimpleInstancedPosition;
                effect.SetShadersInstanced(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
                effect.DrawInstanced(context, buffers, SharedShaderParameters.ViewAlignedQuad, baseSize, instanceStepSizeFactor);
            }
            else if (pointType == PointType.Dot)
            {
                var effect = EffectSimpleInstancedPosition;
                effect.SetShadersInstanced(context, PrimitiveTopology.PointList, effectMode);
                effect.DrawInstanced(context, buffers, VbZeroPoint, baseSize, 0); //0 to always use pattern color
            }
        }
        finally
        {
            // Finishing runs in finally, so the eye-dome state started above is closed even if a
            // draw throws.
            if (useEdl)
            {
                EffectEyeDomeLighting.FinishEyeDomeLighting(view, context, origEffectMode, edlDarkenFactor, edlDarkenMin);
            }
        }
    }

    /// <summary>
    /// Places the label at localPos moved by labelOffset along offsetDirection and chooses its
    /// right and up vectors. It returns false, with the view's own vectors, only when that position
    /// coincides exactly with the head position.
    /// </summary>
    public static bool DetermineLabelAlignment(ViewSettings view, Vector3 localPos, float labelOffset, Vector3 offsetDirection, bool alignToMonitor,
        out Vector3 lPos, out Vector3 vRight, out Vector3 vUp)
    {
        Vector3 localView = view.vHead;
        lPos = localPos + labelOffset * offsetDirection;
        var llabelRight = view.vRight;
        var llabelUp = view.vUp;

        Vector3 lZ = localView - lPos;
        // Exactly at the head there is no direction to face, so the screen vectors are used and
        // callers skip the label.
        if (lZ == Vector3.Zero)
        {
            vRight = llabelRight;
            vUp = llabelUp;
            return false;
        }
        lZ = lZ.NormalizedSafe();

        Vector3 dir;
        // Without monitor alignment, right is kept horizontal by crossing world up with the
        // direction to the viewer, and up completes the frame facing the viewer, so the label
        // never rolls.
        if (!alignToMonitor)
        {
            var up = new Vector3(0, 0, 1);
            dir = Vector3.Cross(up, lZ);
            llabelRight = dir.NormalizedSafe();
            dir = Vector3.Cross(lZ, llabelRight);
            llabelUp = dir.NormalizedSafe();
        }

        // Steepness blend: lift grows from 0 at |lZ.Z| = 0.85 to 1 at 0.95. For example, 0.9 gives
        // 0.5, a halfway blend; at 0.85 or below nothing changes.
        var lift = (Math.Abs(lZ.Z) - 0.85f) * 10;
        if (lift > 0)
        {
            // For steep views the label lies flat. Right is horizontal and perpendicular to the
            // screen's up vector. Up is the screen's up projected onto the horizontal plane when
            // the viewer is above, and its opposite when the viewer is below.
            dir = Vector3.Cross(view.vUp, new Vector3(0, 0, 1));
            var liftOffRight = dir.NormalizedSafe();
            dir = Vector3.Cross(new Vector3(0, 0, lZ.Z < 0 ? -1 : +1), liftOffRight);
            var liftOffUp = dir.NormalizedSafe();
            // The flat placement also moves the label 0.3 * labelOffset along its new up vector.
            var liftOffLift = lPos + 0.3f * labelOffset * liftOffUp;

            if (lift >= 1)
            {
                llabelRight = liftOffRight;
                llabelUp = liftOffUp;
                lPos = liftOffLift;
            }
            else
            {
                // Between the thresholds, both vectors and the position are interpolated by lift
                // and the vectors renormalized, so the orientation changes gradually with the
                // viewing angle.
                dir = Vector3.Lerp(llabelRight, liftOffRight, lift);
                llabelRight = dir.NormalizedSafe();
                dir = Vector3.Lerp(llabelUp, liftOffUp, lift);
                llabelUp = dir.NormalizedSafe();
                lPos = Vector3.Lerp(lPos, liftOffLift, lift);
            }
        }
        vRight = llabelRight;
        vUp = llabelUp;

        return true;
    }

    /// <summary>
    /// Ray pick against the label exactly as DrawLabel would place it. It returns false, with
    /// iSecDist at float.MaxValue, when DetermineLabelAlignment gives no orientation.
    /// </summary>
    public bool IntersectLabel(SymbolCacheInstance cacheInstance, ViewSettings view, in Ray lRay, LabelTextureKey labelTextureKey, Vector3 localPos, float labelHeightFactor, float labelOffset, Vector3 offsetDirection, HorAlign align, bool alignToMonitor, bool drawHandle, out float iSecDist)
    {
        if (DetermineLabelAlignment(view, localPos, labelOffset, offsetDirection, alignToMonitor, out var lPos, out var vRight, out var vUp))
        {
            LabelVertices labelVertices = new();
            DetermineLabelVertices(cacheInstance, labelTextureKey, localPos, lPos, vRight, vUp, labelHeightFactor, labelOffset, align, drawHandle, ref labelVertices);
            return IntersectPreparedLabel(ref labelVertices, lRay, out iSecDist);
        }
        iSecDist = float.MaxValue;
        return false;
    }

    /// <summary>
    /// Draws nothing when DetermineLabelAlignment reports no orientation.
    /// </summary>
    public void DrawLabel(SymbolCacheInstance cacheInstance, ViewSettings view, EffectMode effectMode, ID3D11DeviceContext context,
        LabelTextureKey labelTextureKey, LabelTexture labelTexture, Vector3 localPos, float labelHeightFactor, float labelOffset, Vector3 offsetDirection, HorAlign align = HorAlign.Center, bool alignToMonitor = true, bool drawHandle = false)
    {
        if (DetermineLabelAlignment(view, localPos, labelOffset, offsetDirection, alignToMonitor, out var lPos, out var vRight, out var vUp))
        {
            LabelVertices labelVertices = new();
            DetermineLabelVertices(cacheInstance, labelTextureKey, localPos, lPos, vRight, vUp, labelHeightFactor, labelOffset, align, drawHandle, ref labelVertices);
            DrawPreparedLabel(ref labelVertices, effectMode, context, labelTexture);
        }
    }

    /// <summary>
    /// Fills labelVertices with a triangle list: two triangles for the textured quad and, when
    /// labelOffset is nonzero and drawHandle is set, a third triangle pointing back to localPos.
    /// </summary>
    public void DetermineLabelVertices(SymbolCacheInstance cacheInstance,
        LabelTextureKey labelTextureKey, Vector3 localPos, Vector3 lPos, Vector3 vRight, Vector3 vUp, float labelHeightFactor, float labelOffset, HorAlign align, bool drawHandle, ref LabelVertices labelVertices)
    {
        float verticalHalfSize;
        float horizontalHalfSize;
        float handleSize;

        Vector2 texSize = labelTextureKey.GetTextureSize(cacheInstance);

        // The half extents scale the label texture size by labelHeightFactor. For example, a 200 x
        // 40 texture with factor 0.01 gives a half width of 1 and a half height of 0.2.
        verticalHalfSize = 0.5f * labelHeightFactor * texSize.Y;
        horizontalHalfSize = 0.5f * labelHeightFactor * texSize.X;

        // The handle is a quarter of the half height but never wider than the half width. With the
        // numbers above, min(1, 0.05) gives 0.05.
        handleSize = Math.Min(horizontalHalfSize, verticalHalfSize * 0.25f);

        float lf;
        float rf;
        // lf and rf set how many half widths the quad extends on the -vRight and +vRight sides of
        // lPos. Left gives 2 and 0, Right gives 0 and 2, and anything else gives 1 and 1. With a
        // half width of 1, Left spans -2 to 0 along vRight.
        switch (align)
        {
            case HorAlign.Left:
                lf = 2;
                rf = 0;
                break;
            case HorAlign.Right:
                lf = 0;
                rf = 2;
                break;
            default:
                lf = rf = 1;
                break;
        }

        ref var b = ref labelVertices.Buffer;
        // Nine vertices make three triangles. Without a handle the count drops to six, and b[6] to
        // b[8] are not written.
        labelVertices.VertexCount = 9;
        if (labelOffset != 0)
        {
            // A positive offset shifts the quad up by half its height along vUp, so its lower edge
            // sits at the offset position. A negative offset shifts it down, so the upper edge
            // does.
            var offDir = labelOffset >= 0 ? -1 : 1;
            lPos -= offDir * verticalHalfSize * vUp;
            if (drawHandle)
            {
                // The handle's base lies on the quad edge nearer the unshifted position, spanning
                // lf and rf times handleSize, and its tip is localPos itself.
                b[6] = new VertexPositionTexture(
                    lPos - lf * handleSize * vRight + offDir * verticalHalfSize * vUp,
                    Vector2.Zero);
                b[7] = new VertexPositionTexture(
                    localPos,
                    Vector2.Zero);
                b[8] = new VertexPositionTexture(
                    lPos + rf * handleSize * vRight + offDir * verticalHalfSize * vUp,
                    Vector2.Zero);
            }
            else
            {
                labelVertices.VertexCount -= 3;
            }
        }
        else
        {
            labelVertices.VertexCount -= 3;
        }

        // Texture coordinates put v = 0 on the +vUp edge and u = 0 on the -vRight edge, so the
        // texture reads upright when vRight and vUp match the screen's axes.
        b[0] = new VertexPositionTexture(
            lPos - lf * horizontalHalfSize * vRight + verticalHalfSize * vUp,
            new Vector2(0.0f, 0.0f));
        b[1] = new VertexPositionTexture(
            lPos - lf * horizontalHalfSize * vRight - verticalHalfSize * vUp,
            new Vector2(0.0f, 1.0f));
        b[2] = new VertexPositionTexture(
            lPos + rf * horizontalHalfSize * vRight + verticalHalfSize * vUp,
            new Vector2(1.0f, 0.0f));
        b[3] = new VertexPositionTexture(
            lPos + rf * horizontalHalfSize * vRight - verticalHalfSize * vUp,
            new Vector2(1.0f, 1.0f));

        // The second triangle reuses corners as (3, 2, 1), so both triangles share the diagonal
        // between corners 1 and 2.
        b[4] = b[2];
        b[5] = b[1];
    }

    /// <summary>
    /// Screen-space bounding box of the four quad corners. It returns false as soon as a corner
    /// projects with a non-positive Z, leaving min and max only partly updated.
    /// </summary>
    public bool DetermineLabelProjectedExtent(ref LabelVertices labelVertices, ViewSettings view, out Vector2 min, out Vector2 max)
    {
        min = new Vector2(float.MaxValue, float.MaxValue);
        max = new Vector2(float.MinValue, float.MinValue);

        ref var b = ref labelVertices.Buffer;
        for (int i = 0; i < 4; i++)
        {
            view.ProjectSimple(b[i].Position, out var lpos);
            if (lpos.Z > 0)
            {
                var vs2 = lpos.ToVector2();
                min = Vector2.Min(min, vs2);
                max = Vector2.Max(max, vs2);
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tests each triangle of the list and keeps the nearest hit. iSecDist starts at 1, so a hit
    /// farther than 1 is never counted, and iSecDist stays 1 when nothing is hit.
    /// </summary>
    private bool IntersectPreparedLabel(ref LabelVertices labelVertices, in Ray lRay, out float iSecDist)
    {
        var triCount = labelVertices.VertexCount / 3;

        int vInd = 0;
        iSecDist = 1;
        bool isIntersection = false;

        ref var b = ref labelVertices.Buffer;
        for (int i = 0; i < triCount; i++)
        {
            // C# evaluates arguments left to right, so the three vInd++ pass vertices vInd, vInd+1
            // and vInd+2 in order. They run before the call, so vInd always ends on the next
            // triangle whether or not there is a hit.
            if (Collision.RayIntersectsTriangle(lRay, b[vInd++].Position, b[vInd++].Position, b[vInd++].Position, out var iSec) && iSec <= iSecDist)
            {
                isIntersection = true;
                iSecDist = iSec;
            }
        }

        return isIntersection;
    }

    /// <summary>
    /// Sets the label shaders double sided, without shadow or viewshed, and binds the label texture
    /// as both albedo and emissive with the anisotropic wrap sampler. It then draws the vertices
    /// straight from the span.
    /// </summary>
    private void DrawPreparedLabel(ref LabelVertices labelVertices, EffectMode effectMode, ID3D11DeviceContext context, LabelTexture labelTexture)
    {
        var effect = EffectPositionTexture;
        effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided().NoShadowOrViewshed());
        effect.AlbedoTexture.SetResource(context, labelTexture.Texture, SharedShaderParameters.SamplerStateAnisotropicWrap);
        effect.EmissiveTexture.SetResource(context, labelTexture.Texture, SharedShaderParameters.SamplerStateAnisotropicWrap);
        effect.DrawUserPrimitives(context, labelVertices.GetSpan());
    }

    /// <summary>
    /// Skips SetShaders, so it draws with whatever shaders are bound. Call it only once the
    /// position-texture effect's shaders are already set, for example after a DrawPreparedLabel.
    /// </summary>
    public void DrawPreparedLabelLight(ref LabelVertices labelVertices, ID3D11DeviceContext context, LabelTexture labelTexture)
    {
        var effect = EffectPositionTexture;
        effect.AlbedoTexture.SetResource(context, labelTexture.Texture, SharedShaderParameters.SamplerStateAnisotropicWrap);
        effect.EmissiveTexture.SetResource(context, labelTexture.Texture, SharedShaderParameters.SamplerStateAnisotropicWrap);
        effect.DrawUserPrimitives(context, labelVertices.GetSpan());
    }

    /// <summary>
    /// Overload for callers that already hold a placement such as the one from
    /// DetermineLabelAlignment. There is no facing check, so it always tests the vertices it
    /// builds.
    /// </summary>
    public bool IntersectLabel(SymbolCacheInstance cacheInstance, in Ray lRay, LabelTextureKey labelTextureKey, Vector3 localPos, Vector3 lPos, Vector3 vRight, Vector3 vUp, float labelHeightFactor, float labelOffset, HorAlign align, bool drawHandle, out float iSecDist)
    {
        LabelVertices labelVertices = new();
        DetermineLabelVertices(cacheInstance, labelTextureKey, localPos, lPos, vRight, vUp, labelHeightFactor, labelOffset, align, drawHandle, ref labelVertices);
        return IntersectPreparedLabel(ref labelVertices, lRay, out iSecDist);
    }

    /// <summary>
    /// Draw overload taking a ready placement; like the matching IntersectLabel, it does no facing
    /// check and always draws.
    /// </summary>
    public void DrawLabel(SymbolCacheInstance cacheInstance, EffectMode effectMode, ID3D11DeviceContext context,
        LabelTextureKey labelTextureKey, LabelTexture labelTexture, Vector3 localPos, Vector3 lPos, Vector3 vRight, Vector3 vUp, float labelHeightFactor, float labelOffset, HorAlign align, bool drawHandle)
    {
        LabelVertices labelVertices = new();
        DetermineLabelVertices(cacheInstance, labelTextureKey, localPos, lPos, vRight, vUp, labelHeightFactor, labelOffset, align, drawHandle, ref labelVertices);
        DrawPreparedLabel(ref labelVertices, effectMode, context, labelTexture);
    }

    /// <summary>
    /// Running total of loaded bytes, changed only through Interlocked so it can be updated from
    /// any thread without a lock.
    /// </summary>
    private long currentLoadedBytes = 0;

    /// <summary>
    /// Interlocked.Read gives an untorn 64-bit value even in a 32-bit process.
    /// </summary>
    public long CurrentLoadedBytes => Interlocked.Read(ref currentLoadedBytes);

    public void AddLoadedBytes(long byteCnt)
    {
        Interlocked.Add(ref currentLoadedBytes, byteCnt);
    }

    /// <summary>
    /// Adds the negated count. Nothing stops the total from going below zero if subtractions exceed
    /// additions.
    /// </summary>
    public void SubtractLoadedBytes(long byteCnt)
    {
        Interlocked.Add(ref currentLoadedBytes, -byteCnt);
    }
}
