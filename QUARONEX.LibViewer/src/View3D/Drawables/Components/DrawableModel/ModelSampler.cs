/*
 * Wraps a Direct3D 11 sampler description in an immutable object whose equality and hash come from
 * the description's values, so two instances with the same settings compare equal. The hash is
 * computed once at construction. LoadSamplerState passes this instance to SharedShaderParameters,
 * which returns the matching sampler state.
 */
using System;

using Vortice.Direct3D11;
using Vortice.Mathematics;

using QUARONEX.LibViewer.View3D.Effects;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public sealed partial class ModelSampler
{
    /// <summary>
    /// Anisotropic filtering that wraps U and V and clamps W, with no LOD limits; the -0.5 mip bias
    /// selects slightly finer mip levels.
    /// </summary>
    public static readonly ModelSampler Default = new ModelSampler(new SamplerDescription() {
        Filter = Filter.Anisotropic,
        AddressU = TextureAddressMode.Wrap,
        AddressV = TextureAddressMode.Wrap,
        AddressW = TextureAddressMode.Clamp,
        MinLOD = float.MinValue,
        MaxLOD = float.MaxValue,
        MipLODBias = -0.5f,
        MaxAnisotropy = 8,
        ComparisonFunc = ComparisonFunction.Never,
        BorderColor = new Color4()
    });

    public readonly SamplerDescription Description;

    private readonly int hashCode;

    public ModelSampler(in SamplerDescription descr)
    {
        this.Description = descr;
        // Hashed once; the readonly Description keeps it valid.
        this.hashCode = descr.GetHashCode();
    }

    public static bool operator ==(ModelSampler? left, ModelSampler? right)
    {
        if (ReferenceEquals(left, right))
            return true;
        if (left is null || right is null)
            return false;
        // Unequal hashes reject cheaply, but equal hashes still need the full Description
        // comparison.
        return left.hashCode == right.hashCode && left.Description.Equals(right.Description);
    }

    public static bool operator !=(ModelSampler? left, ModelSampler? right)
    {
        return !(left == right);
    }

    public override bool Equals(object? obj)
    {
        return obj is ModelSampler other && this.Equals(other);
    }

    public bool Equals(ModelSampler? other)
    {
        return this == other;
    }

    public override int GetHashCode()
    {
        return this.hashCode;
    }

    public ID3D11SamplerState LoadSamplerState(SharedShaderParameters sharedParameters)
    {
        return sharedParameters.GetModelSamplerState(this);
    }
}
