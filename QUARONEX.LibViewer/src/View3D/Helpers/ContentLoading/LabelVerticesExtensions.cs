using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

/// <summary>
/// Provides extension members for <see cref="LabelVertices"/>.
/// </summary>
public static class LabelVerticesExtensions
{
    /// <summary>
    /// Gets the vertices that are in use.
    /// </summary>
    public static Span<VertexPositionTexture> GetSpan(this ref LabelVertices vertices) => ((Span<VertexPositionTexture>)vertices.Buffer).Slice(0, vertices.VertexCount);
}
