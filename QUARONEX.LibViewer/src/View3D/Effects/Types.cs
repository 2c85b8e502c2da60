/*
 * Declares the constant buffer layouts fed to Direct3D 11 shaders and the contracts for effects
 * that set their shaders. Each struct uses explicit offsets and a total size that is a multiple of
 * 16, as Direct3D 11 constant buffers require. Members are placed so that none crosses a 16-byte
 * register boundary, following HLSL constant buffer packing. The first struct names the HLSL
 * buffer it mirrors.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Vortice.Mathematics;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers; 
using Vortice.Direct3D11;
using Vortice.Direct3D;

namespace QUARONEX.LibViewer.View3D.Effects {
	// CommonShaderData.hlsl : CommonShaderData
	[StructLayout(LayoutKind.Explicit, Size = 432)]
	public struct CommonShaderData {
		[FieldOffset(0)] public Matrix4x4 ViewProj;
		/// <summary>
		/// The 12-byte vector at 64 shares its 16-byte register with FogDensity at 76; the same
		/// pairing repeats for FogColor with FogStart and for LightDirection with
		/// AmbientSpecularMetallicScale.
		/// </summary>
		[FieldOffset(64)] public Vector3 EyePosition;
		[FieldOffset(76)] public float FogDensity;
		[FieldOffset(80)] public Color3 FogColor;
		[FieldOffset(92)] public float FogStart;
		[FieldOffset(96)] public Vector3 LightDirection;
		[FieldOffset(108)] public float AmbientSpecularMetallicScale;
		[FieldOffset(112)] public Color3 LightDiffuseColor;
		[FieldOffset(128)] public Color3 LightAmbientColor;
		[FieldOffset(156)] public RawBool m_bVisualizeCascades;
		[FieldOffset(160)] public Matrix4x4 LightView;
		[FieldOffset(224)] public float m_fMinBorderPadding;
		[FieldOffset(228)] public float m_fMaxBorderPadding;
		[FieldOffset(232)] public float m_fCascadeBlendArea;
		[FieldOffset(236)] public float m_fTexelSize;
		[FieldOffset(240)] public Vector4 m_vCascadeOffset0;
		[FieldOffset(256)] public Vector4 m_vCascadeOffset1;
		[FieldOffset(272)] public Vector4 m_vCascadeOffset2;
		[FieldOffset(288)] public Vector4 m_vCascadeScale0;
		[FieldOffset(304)] public Vector4 m_vCascadeScale1;
		[FieldOffset(320)] public Vector4 m_vCascadeScale2;
		/// <summary>
		/// Each depth bias starts its own 16-byte register, at 336, 352 and 368, leaving 12 unused
		/// bytes after each.
		/// </summary>
		[FieldOffset(336)] public float m_fDepthBias0;
		[FieldOffset(352)] public float m_fDepthBias1;
		[FieldOffset(368)] public float m_fDepthBias2;
		/// <summary>
		/// The three sky colours fill bytes 384 to 431, ending exactly at the declared Size of 432.
		/// </summary>
		[FieldOffset(384)] public Color4 SkyTopColor;
		[FieldOffset(400)] public Color4 SkyMiddleColor;
		[FieldOffset(416)] public Color4 SkyBottomColor;
	}

	/// <summary>
	/// A single 4-byte float padded to 16, the smallest size a constant buffer can have.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public struct PointNLinesShaderData {
		[FieldOffset(0)] public float Radius;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public struct EyeDomeLightingData {
		[FieldOffset(0)] public float invWidth;
		[FieldOffset(4)] public float invHeight;
		[FieldOffset(8)] public float zNear;
		[FieldOffset(12)] public float zFar;
		[FieldOffset(16)] public float darkenMin;
		[FieldOffset(20)] public float darkenFactor;
		[FieldOffset(24)] public float texFactorX;
		[FieldOffset(28)] public float texFactorY;
	}

	/// <summary>
	/// A Vector4 and two floats use 24 bytes, and Size pads them to 32.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public struct BoreholeTopShaderData {
		[FieldOffset(0)] public Vector4 topPosition;
		[FieldOffset(16)] public float topDepth;
		[FieldOffset(20)] public float Radius;
	}

	[StructLayout(LayoutKind.Explicit, Size = 48)]
	public struct BoreholeShaderData {
		/// <summary>
		/// RawBool fields take 4 bytes each, like an HLSL bool; the fields use 44 bytes, padded to
		/// 48.
		/// </summary>
		[FieldOffset(0)] public Vector4 vRight;
		[FieldOffset(16)] public RawBool isTransZero;
		[FieldOffset(20)] public RawBool flipCM;
		[FieldOffset(24)] public float stretchCM;
		[FieldOffset(28)] public float colTransPow;
		[FieldOffset(32)] public float leftTransPow;
		[FieldOffset(36)] public float rightTransPow;
		[FieldOffset(40)] public float minRadius;
	}

	/// <summary>
	/// The fields use 40 bytes, padded to 48.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 48)]
	public struct DirectVolumeShaderData {
		[FieldOffset(0)] public Vector4 origin;
		[FieldOffset(16)] public Vector4 diag;
		[FieldOffset(32)] public float alpha;
		[FieldOffset(36)] public float useAlphaFac;
	}

	/// <summary>
	/// Same origin and diag layout as DirectVolumeShaderData, with 40 bytes used and padded to 48.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 48)]
	public struct IsoSurfaceShaderData {
		[FieldOffset(0)] public Vector4 origin;
		[FieldOffset(16)] public Vector4 diag;
		[FieldOffset(32)] public RawBool useTransfer;
		[FieldOffset(36)] public float MAXLEN;
	}

	public interface IStandardEffect {
		void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode);
	}

	/// <summary>
	/// Instanced counterpart of SetShaders, with the same parameters.
	/// </summary>
	public interface IStandardInstancedEffect {
		void SetShadersInstanced(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode);
	}
}
