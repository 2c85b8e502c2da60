/*
 * Represents one node of a tile key path. Per node, it lazily resolves the dictionaries to read
 * tiles from and the one to write them to, walking up through Parent to the root, which asks
 * TreeDictionaryCacheStorage. Each node caches its results under its own lock with a second null
 * check, so resolution happens once per node.
 */
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public class TreeDictionaryPath
{
    public readonly TreeDictionaryCacheStorage Cache;
    public readonly TreeDictionaryPath? Parent;
    public readonly string? Key;
    private readonly object lockObject = new();

    private TreeDictionary[]? readDictionaries;
    private TreeDictionary? writeDictionary;

    public TreeDictionaryPath(TreeDictionaryCacheStorage cache)
    {
        Cache = cache;
    }

    private TreeDictionaryPath(TreeDictionaryPath parent, string key)
    {
        Cache = parent.Cache;
        Parent = parent;
        Key = key;
    }

    /// <summary>
    /// Each call creates a new path object, so its resolved dictionaries are not shared with other
    /// paths for the same key.
    /// </summary>
    public TreeDictionaryPath GetSubPath(string key)
        => new(this, key);

    public TreeDictionary[]? GetReadDictionaries()
    {
        if (readDictionaries == null)
            loadReadDictionaries();
        return readDictionaries;
    }

    private void loadReadDictionaries()
    {
        lock (lockObject)
        {
            if (readDictionaries == null)
            {
                // A child's read dictionaries are the parent's nodes that already contain Key;
                // parents lacking it drop out, and an empty parent list is passed on as is.
                if (Parent != null)
                {
                    var parentDictionaries = Parent.GetReadDictionaries();
                    if (parentDictionaries != null)
                    {
                        if (parentDictionaries.Length == 0)
                        {
                            this.readDictionaries = parentDictionaries;
                        }
                        else
                        {
                            var list = new List<TreeDictionary>(parentDictionaries.Length);
                            foreach (var parentDictionary in parentDictionaries)
                            {
                                var subNode = parentDictionary.GetSubNode(Key!);
                                if (subNode != null)
                                    list.Add(subNode);
                            }
                            this.readDictionaries = list.ToArray();
                        }
                    }

                    // Otherwise do nothing because Cache is not readable (yet)
                }
                else
                {
                    // A null result from the storage keeps readDictionaries null, so the next call
                    // asks again once the main file can be opened.
                    this.readDictionaries = Cache.GetReadDictionaries();
                }
            }
        }
    }

    public TreeDictionary? GetWriteDictionary(bool force)
    {
        // Without force, an unresolved write dictionary yields null; GetTile relies on this so
        // reads never create the temp file.
        if (force && writeDictionary == null)
            this.loadWriteDictionary();

        return writeDictionary;
    }

    private void loadWriteDictionary()
    {
        lock (lockObject)
        {
            if (writeDictionary == null)
            {
                if (Parent != null)
                {
                    var parentDictionary = Parent.GetWriteDictionary(true)!;  // Always succeeds because 'force'.
                    // Forcing the parent first creates every missing ancestor node down from the
                    // root.
                    this.writeDictionary = parentDictionary.GetOrCreateSubNode(Key!);
                }
                else
                {
                    this.writeDictionary = Cache.GetWriteDictionary();
                }
            }
        }
    }
}
