/*
 * Base for items tied to a CachedItemManager, with prev and next references to other items and an
 * unload step that runs under a lock on the manager.
 */
namespace QUARONEX.LibGo.Data.Raster
{
    public abstract class CachedItem
    {
        protected readonly CachedItemManager vf;

        internal CachedItem prev;
        internal CachedItem next;

        public abstract bool IsLoaded
        {
            get;
        }
        protected abstract void UnloadInternal();

        protected CachedItem(CachedItemManager cacheManager)
        {
            vf = cacheManager;
        }

        public void Unload()
        {
            // Only a loaded item is unloaded and then removed from the manager, so repeated calls
            // do nothing.
            lock (vf)
                if (IsLoaded)
                {
                    UnloadInternal();
                    vf.RemoveCachedItem(this);
                }
        }

    }
}
