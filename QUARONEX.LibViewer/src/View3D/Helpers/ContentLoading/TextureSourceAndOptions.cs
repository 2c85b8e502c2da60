using QUARONEX.LibGo.Data.DirectXTex;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Cache key of a loaded texture: one GPU texture per source and load options.
/// </summary>
public readonly record struct TextureSourceAndOptions(TextureSource Source, TextureOptions Options);
