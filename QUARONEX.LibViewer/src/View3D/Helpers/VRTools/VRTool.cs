using System;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.VRTools
{
    /// <summary>
    /// Every member has a default, so a derived tool overrides only what it needs. By default a
    /// tool is available, shows the scale label, hides right-hand direction, renders nothing, and
    /// reports input as unhandled.
    /// </summary>
    public abstract class VRTool : IDisposable
    {
        /// <summary>
        /// True if the tool is available; if false then the tool will not 
        /// be activated.
        /// </summary>
        public virtual bool IsAvailable { get { return true; } }

        /// <summary>
        /// True if the tool itself handles displaying a scale label.
        /// </summary>
        public virtual bool ShowScaleLabel { get { return true; } }

        /// <summary>
        /// True if the right hand gizmo or info label should be displayed.
        /// </summary>
        public virtual bool ShowRightHandDirection { get { return false; } }

        /// <summary>
        /// Called when the tool becomes the currently active tool.
        /// </summary>
        public virtual void OnActivated() { }

        /// <summary>
        /// Called when the tool stops being the currently active tool.
        /// </summary>
        public virtual void OnDeactivated() { }

        /// <summary>
        /// Allows the tool to manage its own Direct3D resources.  Direct 3D
        /// resources should be allocated during this method, and disposed during
        /// Dispose.
        /// 
        /// Called during initialization and when we've blown away the window and
        /// renderers and need to redo the initialization.
        /// 
        /// Make sure your implementation is tolerant of being called multiple times.
        /// </summary>
        public virtual void CheckResources() { }

        /// <summary>
        /// Called when the render world extent has changed
        /// </summary>
        public virtual void LoadedWorldExtentChanged() { }

        /// <summary>
        /// Allows the tool to render its gizmos etc.
        /// </summary>
        public virtual void Render(ViewSettings view, ID3D11DeviceContext context, VRFrameInfo frameInfo) { }

        /// <summary>
        /// Allows the tool to do the desired modes of intersection tests and update the cursor.
        /// </summary>
        public virtual bool HandleUserInput(ViewSettings viewOrig, VRFrameInfo currentFrameInfo) { return false; }

        /// <summary>
        /// Releases resources created during calls to CheckResources.
        /// </summary>
        public void Dispose()
        {
            // Passes true so overrides release managed and unmanaged resources alike. Derived
            // tools free what CheckResources allocated; the base override does nothing.
            Dispose(true);
            // Keeps a finalizer that a derived class may declare from running again after
            // resources have already been released here; the base class itself declares none.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing) { }
    }
}
