/*
 * Loads families of compiled Direct3D 11 shader variants from one Brotli-compressed blob and keys
 * each variant by an enum flag combination. Each concrete group passes its blob and an ordered
 * list of (mode, length) pairs to the base constructor. The constructor cuts the decompressed
 * stream into consecutive segments and turns each into a shader through the subclass's
 * CreateShader. While it does so it ORs the keys into ValidFlagsMask, which callers AND with a
 * requested mode before picking a variant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Concurrent;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Helpers;
using System.IO.Compression;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// TE is the flag enum used as the dictionary key and TS is the created shader type. The group owns
/// every shader it creates and releases them on Dispose.
/// </summary>
public abstract class BaseShaderGroup<TE, TS> : IDisposable where TE : unmanaged, Enum where TS : IDisposable
{
    /// <summary>
    /// Bitwise OR of every registered key. For keys None, ClipPlanes6, FlipTexcY and
    /// ClipPlanes6|FlipTexcY, this holds the OR of those values, so any other bit in a caller's
    /// mode is cleared by masking.
    /// </summary>
    public readonly TE ValidFlagsMask;

    /// <summary>
    /// Filled only in the constructor, in list order; emptied by Dispose.
    /// </summary>
    private readonly Dictionary<TE, TS> dict = new Dictionary<TE, TS>();
    /// <summary>
    /// Called once per list entry with that entry's decompressed bytecode, in list order, while the
    /// constructor is still running.
    /// </summary>
    protected abstract TS CreateShader(ID3D11Device device, byte[] sb);

    /// <summary>
    /// Exact-key lookup: a flag combination that was not in the list throws KeyNotFoundException,
    /// and so does any lookup after Dispose has cleared the dictionary.
    /// </summary>
    protected TS this[TE flags] => dict[flags];

    /// <summary>
    /// For groups built from a one-entry list, such as CopyTexturePsGroup. LINQ Single throws
    /// InvalidOperationException when the group holds zero or several shaders.
    /// </summary>
    public TS Single() => dict.Values.Single();

    protected unsafe BaseShaderGroup(ID3D11Device device, byte[] bytes, ShaderInfo<TE>[] list)
    {
        // The key is reinterpreted through an int pointer below, which reads exactly four bytes.
        // Enums of any other size are therefore refused up front.
        if (sizeof(TE) != sizeof(int)) throw new NotSupportedException("BaseShaderGroup only supports 32bit Enums.");

        int validMask = 0;
        // The decompressed blob is the bytecodes laid end to end in the same order as the list,
        // with no headers or padding between them.
        using (var src = new MemoryStream(bytes))
        using (var stream = new BrotliStream(src, CompressionMode.Decompress))
        {
            foreach (var li in list)
            {
                var key = li.Mode;
                // Length is unsigned, so a value above int.MaxValue would turn negative here and
                // make the array allocation throw.
                int length = (int)li.Length;
                var data = new byte[length];
                // ForceRead's result is compared with the requested count. A blob shorter than the
                // sum of all lengths throws here rather than producing a truncated shader.
                if (stream.ForceRead(data, 0, length) != length) throw new Exception("Unexpected size of shader group bytes.");
                var shader = CreateShader(device, data);

                // Dictionary.Add throws ArgumentException when two list entries share the same
                // mode.
                dict.Add(key, shader);
                // Copies the enum's four bytes into an int, so flags of any key can be ORed
                // regardless of TE.
                validMask |= *(int*)&key;
            }

            // After the last segment the stream must be exhausted: one more byte means the lengths
            // sum to less than the blob and the layout is misread, so it throws.
            int nextByte = stream.ReadByte();
            if (nextByte != -1) throw new Exception("Unexpected size of shader group bytes.");
        }

        // Converts the accumulated int back to TE through the same four-byte reinterpretation used
        // in the loop.
        ValidFlagsMask = *(TE*)&validMask;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Clearing after disposal leaves the dictionary empty, so a second Dispose call disposes
    /// nothing again.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var value in dict.Values) value.Dispose();
            dict.Clear();
        }
    }
}

/// <summary>
/// Three 384-byte segments: bytes 0–383 become the None variant, 384–767 WithColors and 768–1151
/// Fog. The decompressed blob must therefore be exactly 1152 bytes. Each flag appears alone with no
/// combined key, so a masked mode must equal one of these three keys to match an entry.
/// </summary>
public class BoreholeMainPsGroup : PixelShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public BoreholeMainPsGroup(ID3D11Device device) : base(device, ResView3DEffects.BoreholeMainPs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 384u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.WithColors, 384u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.Fog, 384u),
    }) { }
}

/// <summary>
/// Two variants, with and without ClipPlanes6. The mask therefore lets only that flag's bits, plus
/// those of None, through to vertex selection.
/// </summary>
public class BoreholeMainVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public BoreholeMainVsGroup(ID3D11Device device) : base(device, ResView3DEffects.BoreholeMainVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3880u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3880u),
    }) { }
}

public class BoreholeTopVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public BoreholeTopVsGroup(ID3D11Device device) : base(device, ResView3DEffects.BoreholeTopVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3880u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3880u),
    }) { }
}

/// <summary>
/// One-entry group: its only shader is reachable through Single. Its mask is just the None value.
/// </summary>
public class CopyTexturePsGroup : PixelShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public CopyTexturePsGroup(ID3D11Device device) : base(device, ResView3DEffects.CopyTexturePs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 496u),
    }) { }
}

public class CopyTextureVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public CopyTextureVsGroup(ID3D11Device device) : base(device, ResView3DEffects.CopyTextureVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 1052u),
    }) { }
}

public class DirectVolumePsGroup : PixelShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public DirectVolumePsGroup(ID3D11Device device) : base(device, ResView3DEffects.DirectVolumePs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 384u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.WithColors, 384u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.Fog, 384u),
    }) { }
}

public class DirectVolumeVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public DirectVolumeVsGroup(ID3D11Device device) : base(device, ResView3DEffects.DirectVolumeVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3880u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3880u),
    }) { }
}

/// <summary>
/// Same three single-flag keys as the borehole pixel group, with 496-byte segments, so the blob
/// decompresses to 1488 bytes.
/// </summary>
public class EyeDomeLightingPsGroup : PixelShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public EyeDomeLightingPsGroup(ID3D11Device device) : base(device, ResView3DEffects.EyeDomeLightingPs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 496u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.WithColors, 496u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.Fog, 496u),
    }) { }
}

public class EyeDomeLightingVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public EyeDomeLightingVsGroup(ID3D11Device device) : base(device, ResView3DEffects.EyeDomeLightingVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 716u),
    }) { }
}

/// <summary>
/// The four keys cover every combination of ClipPlanes6 and FlipTexcY. Any masked mode built from
/// those two flags therefore has a matching variant. The blob is four 3820-byte segments, 15280
/// bytes.
/// </summary>
public class InstStandardVsColTexGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTex, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

public class InstStandardVsColTexOrmTexGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTex, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

public class InstStandardVsColTexOrmTexNormTexObjectSpaceGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexObjectSpaceGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexObjectSpace, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

/// <summary>
/// Same four combinations as the ColTex groups but with 3912-byte segments; every VertColor group
/// with four keys uses that length.
/// </summary>
public class InstStandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexObjectSpaceVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

public class InstStandardVsColTexOrmTexNormTexTangentGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexTangentGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexTangent, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

public class InstStandardVsColTexOrmTexNormTexTangentVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexTangentVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexTangentVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

public class InstStandardVsColTexOrmTexNormTexTDDGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexTDDGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexTDD, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

public class InstStandardVsColTexOrmTexNormTexTDDVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexNormTexTDDVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexNormTexTDDVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

public class InstStandardVsColTexOrmTexVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexOrmTexVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexOrmTexVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

public class InstStandardVsColTexVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsColTexVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsColTexVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

/// <summary>
/// Only None and ClipPlanes6, so FlipTexcY is masked out for this group.
/// </summary>
public class InstStandardVsGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVs, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3784u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3784u),
    }) { }
}

public class InstStandardVsUnlitColTexGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsUnlitColTexGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsUnlitColTex, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3820u),
    }) { }
}

public class InstStandardVsUnlitColTexVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsUnlitColTexVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsUnlitColTexVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6 | QUARONEX.LibViewer.View3D.Helpers.EffectMode.FlipTexcY, 3912u),
    }) { }
}

public class InstStandardVsUnlitGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsUnlitGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsUnlit, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3784u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3784u),
    }) { }
}

public class InstStandardVsUnlitVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsUnlitVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsUnlitVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3876u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3876u),
    }) { }
}

/// <summary>
/// Two 3876-byte segments, keyed None and ClipPlanes6.
/// </summary>
public class InstStandardVsVertColorGroup : VertexShaderGroup<QUARONEX.LibViewer.View3D.Helpers.EffectMode>
{
    public InstStandardVsVertColorGroup(ID3D11Device device) : base(device, ResView3DEffects.InstStandardVsVertColor, new[]
    {
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.None, 3876u),
        ShaderInfo.Create(QUARONEX.LibViewer.View3D.Helpers.EffectMode.ClipPlanes6, 3876u),
    }) { }
}
