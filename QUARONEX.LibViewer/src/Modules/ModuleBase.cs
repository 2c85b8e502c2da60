/*
 * Abstract base for viewer modules: subclasses give a description and category, Initialize keeps
 * the manager and plug-in controls, and Shutdown and UpdateStatus do nothing unless overridden.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Modules;

public abstract class ModuleBase : ILibViewerExtensionLoader
{
    /// <summary>
    /// Ellipsis that subclasses append to menu captions.
    /// </summary>
    protected static readonly string DDD = "...";

    protected MapViewerManager main;
    protected PlugInControls plugInControls;

    public abstract string LocalizedDescription { get; }

    public abstract string LocalizedCategory { get; }

    /// <summary>
    /// The overrides shown call this first, so both fields are set before they build their
    /// commands.
    /// </summary>
    public virtual void Initialize(MapViewerManager main, PlugInControls plugInControls)
    {
        this.main = main;
        this.plugInControls = plugInControls;
    }

    public virtual void Shutdown() { }

    public virtual void UpdateStatus() { }
}
