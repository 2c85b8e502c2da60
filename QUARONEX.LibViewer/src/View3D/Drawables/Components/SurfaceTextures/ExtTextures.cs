using System;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.SurfaceTextures
{
    /// <summary>
    /// The external (satellite picture or RPC) textures of one surface tile; the derived class
    /// releases the textures it owns.
    /// </summary>
    public abstract class ExtTextures : IDisposable
    {
        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
