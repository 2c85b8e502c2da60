/*
 * Loads an image from a texture source, builds a 2D shader-resource texture with the given
 * options, and keeps the view with its estimated size and final dimensions.
 */
using System;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class TextureResource : IDisposable
{
	public readonly ShaderResourceView<ID3D11Texture2D> ResourceView;

	public readonly int SizeInBytes;

	public readonly int Width;

	public readonly int Height;

	public TextureResource(ID3D11Device device, TextureSourceAndOptions textureSourceAndOptions)
	{
		var scratchImage = textureSourceAndOptions.Source.LoadImage(out var dispose);
		try
		{
			ResourceView = TextureHelpers.createTexture2D(device, scratchImage, textureSourceAndOptions.Options, out SizeInBytes, out Width, out Height);
		}
		finally
		{
			// The image is disposed only when the source hands over ownership; a source that lends
			// its own image keeps it.
			if (dispose)
			{
				scratchImage.Dispose();
			}
		}
	}

	public void Dispose()
	{
		ResourceView.Dispose();
	}
}
