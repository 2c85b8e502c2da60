/*
 * Creates every vertex and pixel shader group for one Direct3D 11 device and holds them as public
 * readonly fields so effects can pick a group directly. All sixty-seven groups are built eagerly
 * in the constructor from the device alone, and Dispose releases them all in declaration order.
 * The store keeps no reference to the device and does not dispose it. SimpleInstancedEffect does
 * not dispose the groups it is handed, so disposing the store is what frees them.
 */
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Every field is assigned by the constructor, so Dispose can call each one without null
    /// checks.
    /// </summary>
    public sealed class ShaderGroupStore: IDisposable
    {
        /// <summary>
        /// Vertex and pixel groups with the same prefix sit side by side. BoreholeTopVs has no
        /// pixel group of its own in this store.
        /// </summary>
        public readonly BoreholeMainVsGroup BoreholeMainVs;
        public readonly BoreholeMainPsGroup BoreholeMainPs;
        public readonly BoreholeTopVsGroup BoreholeTopVs;

        public readonly CopyTextureVsGroup CopyTextureVs;
        public readonly CopyTexturePsGroup CopyTexturePs;

        public readonly DirectVolumeVsGroup DirectVolumeVs;
        public readonly DirectVolumePsGroup DirectVolumePs;

        public readonly EyeDomeLightingVsGroup EyeDomeLightingVs;
        public readonly EyeDomeLightingPsGroup EyeDomeLightingPs;

        public readonly IsoSurfaceVsGroup IsoSurfaceVs;
        public readonly IsoSurfacePsGroup IsoSurfacePs;

        public readonly SeismicVsGroup SeismicVs;
        public readonly SeismicPsGroup SeismicPs;

        /// <summary>
        /// Surface has a single vertex group alongside six pixel groups: SurfacePs and
        /// SurfacePsRpc1 to SurfacePsRpc5.
        /// </summary>
        public readonly SurfaceVsGroup SurfaceVs;
        public readonly SurfacePsGroup SurfacePs;
        public readonly SurfacePsRpc1Group SurfacePsRpc1;
        public readonly SurfacePsRpc2Group SurfacePsRpc2;
        public readonly SurfacePsRpc3Group SurfacePsRpc3;
        public readonly SurfacePsRpc4Group SurfacePsRpc4;
        public readonly SurfacePsRpc5Group SurfacePsRpc5;

        public readonly SkyDomeVsGroup SkyDomeVs;
        public readonly SkyDomePsGroup SkyDomePs;

        /// <summary>
        /// SimpleInstVs backs SimplePositionInstancedEffect and SimpleInstVsNormal backs
        /// SimplePositionNormalInstancedEffect; both effects pair their vertex group with
        /// StandardPs.
        /// </summary>
        public readonly SimpleInstVsGroup SimpleInstVs;
        public readonly SimpleInstVsNormalGroup SimpleInstVsNormal;

        /// <summary>
        /// PointNLinesVs is another vertex group with no pixel group named after it.
        /// </summary>
        public readonly PointNLinesVsGroup PointNLinesVs;

        /// <summary>
        /// Sixteen Standard vertex groups: eight suffix combinations, then the same eight with a
        /// VertColor suffix.
        /// </summary>
        public readonly StandardVsGroup StandardVs;
        public readonly StandardVsColTexGroup StandardVsColTex;
        public readonly StandardVsColTexOrmTexGroup StandardVsColTexOrmTex;
        public readonly StandardVsColTexOrmTexNormTexObjectSpaceGroup StandardVsColTexOrmTexNormTexObjectSpace;
        public readonly StandardVsColTexOrmTexNormTexTangentGroup StandardVsColTexOrmTexNormTexTangent;
        public readonly StandardVsColTexOrmTexNormTexTDDGroup StandardVsColTexOrmTexNormTexTDD;
        public readonly StandardVsUnlitGroup StandardVsUnlit;
        public readonly StandardVsUnlitColTexGroup StandardVsUnlitColTex;

        public readonly StandardVsVertColorGroup StandardVsVertColor;
        public readonly StandardVsColTexVertColorGroup StandardVsColTexVertColor;
        public readonly StandardVsColTexOrmTexVertColorGroup StandardVsColTexOrmTexVertColor;
        public readonly StandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup StandardVsColTexOrmTexNormTexObjectSpaceVertColor;
        public readonly StandardVsColTexOrmTexNormTexTangentVertColorGroup StandardVsColTexOrmTexNormTexTangentVertColor;
        public readonly StandardVsColTexOrmTexNormTexTDDVertColorGroup StandardVsColTexOrmTexNormTexTDDVertColor;
        public readonly StandardVsUnlitVertColorGroup StandardVsUnlitVertColor;
        public readonly StandardVsUnlitColTexVertColorGroup StandardVsUnlitColTexVertColor;

        /// <summary>
        /// The Inst groups repeat the sixteen Standard suffixes one to one, with an Inst prefix.
        /// </summary>
        public readonly InstStandardVsGroup InstStandardVs;
        public readonly InstStandardVsColTexGroup InstStandardVsColTex;
        public readonly InstStandardVsColTexOrmTexGroup InstStandardVsColTexOrmTex;
        public readonly InstStandardVsColTexOrmTexNormTexObjectSpaceGroup InstStandardVsColTexOrmTexNormTexObjectSpace;
        public readonly InstStandardVsColTexOrmTexNormTexTangentGroup InstStandardVsColTexOrmTexNormTexTangent;
        public readonly InstStandardVsColTexOrmTexNormTexTDDGroup InstStandardVsColTexOrmTexNormTexTDD;
        public readonly InstStandardVsUnlitGroup InstStandardVsUnlit;
        public readonly InstStandardVsUnlitColTexGroup InstStandardVsUnlitColTex;

        public readonly InstStandardVsVertColorGroup InstStandardVsVertColor;
        public readonly InstStandardVsColTexVertColorGroup InstStandardVsColTexVertColor;
        public readonly InstStandardVsColTexOrmTexVertColorGroup InstStandardVsColTexOrmTexVertColor;
        public readonly InstStandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor;
        public readonly InstStandardVsColTexOrmTexNormTexTangentVertColorGroup InstStandardVsColTexOrmTexNormTexTangentVertColor;
        public readonly InstStandardVsColTexOrmTexNormTexTDDVertColorGroup InstStandardVsColTexOrmTexNormTexTDDVertColor;
        public readonly InstStandardVsUnlitVertColorGroup InstStandardVsUnlitVertColor;
        public readonly InstStandardVsUnlitColTexVertColorGroup InstStandardVsUnlitColTexVertColor;

        /// <summary>
        /// There are only six Standard pixel groups against sixteen Standard and sixteen Inst
        /// vertex groups.
        /// </summary>
        public readonly StandardPsGroup StandardPs;
        public readonly StandardPsColTexGroup StandardPsColTex;
        public readonly StandardPsColTexOrmTexGroup StandardPsColTexOrmTex;
        public readonly StandardPsColTexOrmTexNormTexGroup StandardPsColTexOrmTexNormTex;
        public readonly StandardPsColTexOrmTexNormTexTDDGroup StandardPsColTexOrmTexNormTexTDD;
        public readonly StandardPsColTexOrmTexNormTexObjectSpaceGroup StandardPsColTexOrmTexNormTexObjectSpace;

        /// <summary>
        /// StereoCombine and PerfTest each contribute one vertex group and one pixel group, and
        /// these are the last groups created and disposed.
        /// </summary>
        public readonly StereoCombineVsGroup StereoCombineVs;
        public readonly StereoCombinePsGroup StereoCombinePs;

        public readonly PerfTestVsGroup PerfTestVs;
        public readonly PerfTestPsGroup PerfTestPs;

        /// <summary>
        /// Groups are created in declaration order from the device alone. If any group constructor
        /// throws, the exception leaves this constructor and no store is returned.
        /// </summary>
        public ShaderGroupStore(ID3D11Device device)
        {
            BoreholeMainVs = new BoreholeMainVsGroup(device);
            BoreholeMainPs = new BoreholeMainPsGroup(device);
            BoreholeTopVs = new BoreholeTopVsGroup(device);
            CopyTextureVs = new CopyTextureVsGroup(device);
            CopyTexturePs = new CopyTexturePsGroup(device);
            DirectVolumeVs = new DirectVolumeVsGroup(device);
            DirectVolumePs = new DirectVolumePsGroup(device);
            EyeDomeLightingVs = new EyeDomeLightingVsGroup(device);
            EyeDomeLightingPs = new EyeDomeLightingPsGroup(device);
            IsoSurfaceVs = new IsoSurfaceVsGroup(device);
            IsoSurfacePs = new IsoSurfacePsGroup(device);
            SeismicVs = new SeismicVsGroup(device);
            SeismicPs = new SeismicPsGroup(device);
            SurfaceVs = new SurfaceVsGroup(device);
            SurfacePs = new SurfacePsGroup(device);
            SurfacePsRpc1 = new SurfacePsRpc1Group(device);
            SurfacePsRpc2 = new SurfacePsRpc2Group(device);
            SurfacePsRpc3 = new SurfacePsRpc3Group(device);
            SurfacePsRpc4 = new SurfacePsRpc4Group(device);
            SurfacePsRpc5 = new SurfacePsRpc5Group(device);
            SkyDomeVs = new SkyDomeVsGroup(device);
            SkyDomePs = new SkyDomePsGroup(device);
            SimpleInstVs = new SimpleInstVsGroup(device);
            SimpleInstVsNormal = new SimpleInstVsNormalGroup(device);
            PointNLinesVs = new PointNLinesVsGroup(device);

            // The Standard and Inst blocks assign the eight base suffixes first and then their
            // VertColor counterparts, following the field order.
            StandardVs = new StandardVsGroup(device);
            StandardVsColTex = new StandardVsColTexGroup(device);
            StandardVsColTexOrmTex = new StandardVsColTexOrmTexGroup(device);
            StandardVsColTexOrmTexNormTexObjectSpace = new StandardVsColTexOrmTexNormTexObjectSpaceGroup(device);
            StandardVsColTexOrmTexNormTexTangent = new StandardVsColTexOrmTexNormTexTangentGroup(device);
            StandardVsColTexOrmTexNormTexTDD = new StandardVsColTexOrmTexNormTexTDDGroup(device);
            StandardVsUnlit = new StandardVsUnlitGroup(device);
            StandardVsUnlitColTex = new StandardVsUnlitColTexGroup(device);

            StandardVsVertColor = new StandardVsVertColorGroup(device);
            StandardVsColTexVertColor = new StandardVsColTexVertColorGroup(device);
            StandardVsColTexOrmTexVertColor = new StandardVsColTexOrmTexVertColorGroup(device);
            StandardVsColTexOrmTexNormTexObjectSpaceVertColor = new StandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup(device);
            StandardVsColTexOrmTexNormTexTangentVertColor = new StandardVsColTexOrmTexNormTexTangentVertColorGroup(device);
            StandardVsColTexOrmTexNormTexTDDVertColor = new StandardVsColTexOrmTexNormTexTDDVertColorGroup(device);
            StandardVsUnlitVertColor = new StandardVsUnlitVertColorGroup(device);
            StandardVsUnlitColTexVertColor = new StandardVsUnlitColTexVertColorGroup(device);

            InstStandardVs = new InstStandardVsGroup(device);
            InstStandardVsColTex = new InstStandardVsColTexGroup(device);
            InstStandardVsColTexOrmTex = new InstStandardVsColTexOrmTexGroup(device);
            InstStandardVsColTexOrmTexNormTexObjectSpace = new InstStandardVsColTexOrmTexNormTexObjectSpaceGroup(device);
            InstStandardVsColTexOrmTexNormTexTangent = new InstStandardVsColTexOrmTexNormTexTangentGroup(device);
            InstStandardVsColTexOrmTexNormTexTDD = new InstStandardVsColTexOrmTexNormTexTDDGroup(device);
            InstStandardVsUnlit = new InstStandardVsUnlitGroup(device);
            InstStandardVsUnlitColTex = new InstStandardVsUnlitColTexGroup(device);

            InstStandardVsVertColor = new InstStandardVsVertColorGroup(device);
            InstStandardVsColTexVertColor = new InstStandardVsColTexVertColorGroup(device);
            InstStandardVsColTexOrmTexVertColor = new InstStandardVsColTexOrmTexVertColorGroup(device);
            InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor = new InstStandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup(device);
            InstStandardVsColTexOrmTexNormTexTangentVertColor = new InstStandardVsColTexOrmTexNormTexTangentVertColorGroup(device);
            InstStandardVsColTexOrmTexNormTexTDDVertColor = new InstStandardVsColTexOrmTexNormTexTDDVertColorGroup(device);
            InstStandardVsUnlitVertColor = new InstStandardVsUnlitVertColorGroup(device);
            InstStandardVsUnlitColTexVertColor = new InstStandardVsUnlitColTexVertColorGroup(device);

            // These pixel groups are assigned after all thirty-two Standard and Inst vertex
            // groups.
            StandardPs = new StandardPsGroup(device);
            StandardPsColTex = new StandardPsColTexGroup(device);
            StandardPsColTexOrmTex = new StandardPsColTexOrmTexGroup(device);
            StandardPsColTexOrmTexNormTex = new StandardPsColTexOrmTexNormTexGroup(device);
            StandardPsColTexOrmTexNormTexTDD = new StandardPsColTexOrmTexNormTexTDDGroup(device);
            StandardPsColTexOrmTexNormTexObjectSpace = new StandardPsColTexOrmTexNormTexObjectSpaceGroup(device);

            StereoCombineVs = new StereoCombineVsGroup(device);
            StereoCombinePs = new StereoCombinePsGroup(device);
            
            PerfTestVs = new PerfTestVsGroup(device);
            PerfTestPs = new PerfTestPsGroup(device);
        }

        /// <summary>
        /// Each group the constructor creates is released here. A new group field has to be added
        /// both here and in the constructor, or its shaders are never released.
        /// </summary>
        public void Dispose()
        {
            BoreholeMainVs.Dispose();
            BoreholeMainPs.Dispose();
            BoreholeTopVs.Dispose();

            CopyTextureVs.Dispose();
            CopyTexturePs.Dispose();

            DirectVolumeVs.Dispose();
            DirectVolumePs.Dispose();

            EyeDomeLightingVs.Dispose();
            EyeDomeLightingPs.Dispose();

            IsoSurfaceVs.Dispose();
            IsoSurfacePs.Dispose();

            SeismicVs.Dispose();
            SeismicPs.Dispose();

            SurfaceVs.Dispose();
            SurfacePs.Dispose();
            SurfacePsRpc1.Dispose();
            SurfacePsRpc2.Dispose();
            SurfacePsRpc3.Dispose();
            SurfacePsRpc4.Dispose();
            SurfacePsRpc5.Dispose();

            SkyDomeVs.Dispose();
            SkyDomePs.Dispose();

            SimpleInstVs.Dispose();
            SimpleInstVsNormal.Dispose();

            PointNLinesVs.Dispose();

            // The sixteen Standard vertex groups, base suffixes first and then the VertColor ones.
            StandardVs.Dispose();
            StandardVsColTex.Dispose();
            StandardVsColTexOrmTex.Dispose();
            StandardVsColTexOrmTexNormTexObjectSpace.Dispose();
            StandardVsColTexOrmTexNormTexTangent.Dispose();
            StandardVsColTexOrmTexNormTexTDD.Dispose();
            StandardVsUnlit.Dispose();
            StandardVsUnlitColTex.Dispose();
            StandardVsVertColor.Dispose();
            StandardVsColTexVertColor.Dispose();
            StandardVsColTexOrmTexVertColor.Dispose();
            StandardVsColTexOrmTexNormTexObjectSpaceVertColor.Dispose();
            StandardVsColTexOrmTexNormTexTangentVertColor.Dispose();
            StandardVsColTexOrmTexNormTexTDDVertColor.Dispose();
            StandardVsUnlitVertColor.Dispose();
            StandardVsUnlitColTexVertColor.Dispose();

            InstStandardVs.Dispose();
            InstStandardVsColTex.Dispose();
            InstStandardVsColTexOrmTex.Dispose();
            InstStandardVsColTexOrmTexNormTexObjectSpace.Dispose();
            InstStandardVsColTexOrmTexNormTexTangent.Dispose();
            InstStandardVsColTexOrmTexNormTexTDD.Dispose();
            InstStandardVsUnlit.Dispose();
            InstStandardVsUnlitColTex.Dispose();
            InstStandardVsVertColor.Dispose();
            InstStandardVsColTexVertColor.Dispose();
            InstStandardVsColTexOrmTexVertColor.Dispose();
            InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor.Dispose();
            InstStandardVsColTexOrmTexNormTexTangentVertColor.Dispose();
            InstStandardVsColTexOrmTexNormTexTDDVertColor.Dispose();
            InstStandardVsUnlitVertColor.Dispose();
            InstStandardVsUnlitColTexVertColor.Dispose();

            // The six Standard pixel groups, including the StandardPs group that both simple
            // instanced effects bind.
            StandardPs.Dispose();
            StandardPsColTex.Dispose();
            StandardPsColTexOrmTex.Dispose();
            StandardPsColTexOrmTexNormTex.Dispose();
            StandardPsColTexOrmTexNormTexTDD.Dispose();
            StandardPsColTexOrmTexNormTexObjectSpace.Dispose();

            StereoCombineVs.Dispose();
            StereoCombinePs.Dispose();

            PerfTestVs.Dispose();
            PerfTestPs.Dispose();
        }
    }
}
