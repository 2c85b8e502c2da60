/*
 * Owns a view created for a Direct3D 11 resource and converts implicitly to the plain view, giving
 * null for a null wrapper.
 */
using System;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class ShaderResourceView<T> : IDisposable where T : ID3D11Resource
{
	public readonly ID3D11ShaderResourceView View;

	public ShaderResourceView(ID3D11Device device, T resource)
	{
		View = device.CreateShaderResourceView(resource);
	}

	public ShaderResourceView(ID3D11Device device, T resource, ShaderResourceViewDescription descr)
	{
		View = device.CreateShaderResourceView(resource, descr);
	}

	public static implicit operator ID3D11ShaderResourceView(ShaderResourceView<T> view)
	{
		return view?.View;
	}

	/// <summary>
	/// Only the view is released here; the resource stays with the caller.
	/// </summary>
	public void Dispose()
	{
		View.Dispose();
	}
}
