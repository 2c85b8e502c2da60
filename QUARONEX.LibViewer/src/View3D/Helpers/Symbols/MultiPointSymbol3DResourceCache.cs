using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    /// <summary>
    /// The GPU resources of the 3D point symbols one drawable uses, taken from the content's shared
    /// pool once per symbol and released together on Dispose.
    /// </summary>
    public sealed class MultiPointSymbol3DResourceCache : IDisposable
    {
        private readonly DXContent content;
        private readonly Dictionary<MultiPointSymbol3D, SharedUsage<MultiPointSymbol3DResource>> usages = new();

        public MultiPointSymbol3DResourceCache(DXContent content)
        {
            this.content = content;
        }

        public void Add(MultiPointSymbol3D symbol)
        {
            GetResource(symbol);
        }

        /// <summary>The symbol's resource, taken from the pool on first use; null for no symbol.</summary>
        public MultiPointSymbol3DResource? GetResource(MultiPointSymbol3D symbol)
        {
            if (symbol == null)
                return null;
            lock (usages)
            {
                if (!usages.TryGetValue(symbol, out var usage))
                {
                    usage = content.GetSymbolResource(symbol);
                    usages.Add(symbol, usage);
                }
                return usage.Resource;
            }
        }

        public IEnumerable<MultiPointSymbol3DResource> EnumerateResources()
        {
            lock (usages)
                return usages.Values.Select(u => u.Resource).ToList();
        }

        public void Dispose()
        {
            lock (usages)
            {
                foreach (var usage in usages.Values)
                    usage.Dispose();
                usages.Clear();
            }
        }
    }
}
