/*
 * Caches localized display names, descriptions and category names read from a ResourceManager and
 * applies them to property specs. LoadFromResManager fills the caches under a write lock, walking
 * from the root culture down so that more specific cultures overwrite. Localize then looks each
 * spec up by name case-insensitively, makes its display name unique, sets its category text and
 * passes enum and bool handling to LocalizedEnums. In learn mode each instance joins a static list
 * and records unknown categories. SaveAllLearnedProperties then writes the entries that had no
 * resource text to one tab-separated file per instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using APropSpec = QUARONEX.LibGo.PropertyBag.PropBag.APropSpec;

namespace QUARONEX.LibGo.PropertyBag.Localization;

public sealed class CachedLocalizedProperties : ILocalizedProperties, IDisposable {
    /// <summary>
    /// Guarded by a plain lock on itself rather than by any instance's lockSlim; entries are added
    /// only when LearnMode is on.
    /// </summary>
    private static readonly List<CachedLocalizedProperties> learnedLocalizations = [];

    public readonly LocalizedEnums LocalizedEnums;

    /// <summary>
    /// Keys are category keys as produced by APropSpec.ToCategoryKey, compared case-insensitively.
    /// </summary>
    private readonly Dictionary<string, string> categories = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Keyed by lowercased property name; each value also keeps the name in its given case, which
    /// is what gets saved.
    /// </summary>
    private readonly Dictionary<string, LocalizedProperty> properties = [];
    /// <summary>
    /// Guards categories, properties and learnedCategories: lookups share it, while loading and
    /// inserts take it exclusively.
    /// </summary>
    private readonly ReaderWriterLockSlim lockSlim = new(LockRecursionPolicy.SupportsRecursion);

    private readonly string learnFileName;
    private readonly bool learnDescriptions;
    /// <summary>
    /// Created only in learn mode and stays null otherwise.
    /// </summary>
    private readonly Dictionary<string, string> learnedCategories;

    public static void SaveAllLearnedProperties(string folder) {
        lock (learnedLocalizations)
            foreach (CachedLocalizedProperties localization in learnedLocalizations)
                localization.SaveLearnedProperties(folder);
    }

    public CachedLocalizedProperties(LocalizedEnums localizedEnums, string learnFileName, bool learnDescriptions = true) {
        LocalizedEnums = localizedEnums;
        this.learnFileName = learnFileName;
        this.learnDescriptions = learnDescriptions;

        // Registration happens only in learn mode, so SaveAllLearnedProperties can reach this
        // instance later.
        if (LocalizationLearning.LearnMode)
            lock (learnedLocalizations) {
                learnedLocalizations.Add(this);
                learnedCategories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
    }

    public void LoadFromResManager(ResourceManager resManager) {
        LoadFromResManager(resManager, Thread.CurrentThread.CurrentUICulture);
    }

    public void LoadFromResManager(ResourceManager resManager, CultureInfo culture) {
        lockSlim.EnterWriteLock();
        try {
            loadFromResManager(resManager, culture);
        }
        finally {
            lockSlim.ExitWriteLock();
        }
    }

    /// <summary>
    /// Callers must hold the write lock. Example: for de-CH, invariant resources load first, then
    /// de, then de-CH, and each later assignment replaces the earlier text for the same key.
    /// </summary>
    private void loadFromResManager(ResourceManager resManager, CultureInfo culture) {
        // Load fallback (parent) culture first so specific culture overrides
        if (culture.Parent != null && !ReferenceEquals(culture.Parent, culture))
            loadFromResManager(resManager, culture.Parent);

        // tryParents is false because the recursion has already loaded the parents; a missing set
        // only ends this level.
        ResourceSet? resourceSet = resManager.GetResourceSet(culture, createIfNotExists: true, tryParents: false);
        if (resourceSet == null)
            return;

        foreach (System.Collections.DictionaryEntry entry in resourceSet) {
            // Non-string resources are skipped.
            if (entry.Value is not string val || entry.Key is not string key)
                continue;

            // The suffix checks run before the prefix check, so a key such as
            // Category_X_DisplayName becomes a property named Category_X, not a category.
            if (key.EndsWith("_DisplayName")) {
                // Example: Width_DisplayName yields the property name Width.
                string propName = key[..^"_DisplayName".Length];
                var prop = getOrCreateProperty(propName);
                prop.DisplayName = val;
                // The Set flags mark text that came from resources, so learn mode does not save it
                // as missing.
                prop.DisplayNameSet = true;
            }
            else if (key.EndsWith("_Description")) {
                string propName = key[..^"_Description".Length];
                var prop = getOrCreateProperty(propName);
                prop.Description = val;
                prop.DescriptionSet = true;
            }
            else if (key.StartsWith("Category_")) {
                string rawCatName = key["Category_".Length..];
                // A bare Category_ key with nothing after the prefix is ignored.
                if (!string.IsNullOrEmpty(rawCatName)) {
                    // Stored under the normalised key so lookups by a spec's CategoryKey can
                    // match.
                    string catKey = APropSpec.ToCategoryKey(rawCatName);
                    categories[catKey] = val;
                }
            }
        }
    }

    /// <summary>
    /// Unlocked helper used only while loading under the write lock; a new entry starts with the
    /// property name as its display name.
    /// </summary>
    private LocalizedProperty getOrCreateProperty(string propName) {
        string key = propName.ToLower();
        if (!properties.TryGetValue(key, out LocalizedProperty? lp)) {
            lp = new LocalizedProperty(propName) { DisplayName = propName };
            properties.Add(key, lp);
        }
        return lp;
    }

    /// <summary>
    /// A null or empty key returns false without taking the lock.
    /// </summary>
    public bool TryGetCategory(string catKey, out string? locCat) {
        if (string.IsNullOrEmpty(catKey)) {
            locCat = null;
            return false;
        }

        lockSlim.EnterReadLock();
        try {
            return categories.TryGetValue(catKey, out locCat);
        }
        finally {
            lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Finds only names already cached; since lookup uses the lowercased name, Width and WIDTH hit
    /// the same entry. A null name throws.
    /// </summary>
    public bool TryGetProperty(string propName, out LocalizedProperty? prop) {
        lockSlim.EnterReadLock();
        try {
            return properties.TryGetValue(propName.ToLower(), out prop);
        }
        finally {
            lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// The read lock is released before the write lock is taken, because ReaderWriterLockSlim does
    /// not allow upgrading a plain read lock. TryAdd then ignores an entry that another thread
    /// added in between.
    /// </summary>
    public LocalizedProperty GetOrCreateProperty(string propName) {
        string key = propName.ToLower();

        lockSlim.EnterReadLock();
        bool found;
        LocalizedProperty? lp;
        try {
            found = properties.TryGetValue(key, out lp);
        }
        finally {
            lockSlim.ExitReadLock();
        }

        if (!found) {
            lp = new LocalizedProperty(propName) { DisplayName = propName };
            lockSlim.EnterWriteLock();
            try {
                properties.TryAdd(key, lp);
            }
            finally {
                lockSlim.ExitWriteLock();
            }
        }

        return lp!;
    }

    /// <summary>
    /// Every spec passed here gets a cache entry, even without resource text; in learn mode these
    /// are the entries saved as missing.
    /// </summary>
    public void Localize(APropSpec propSpec, UniqueList<string> usedDisplayNames) {
        var loc = GetOrCreateProperty(propSpec.Name);

        if (loc.DisplayNameSet) {
            string displayName = loc.DisplayName!;
            // Trailing spaces keep display names distinct: a second Size becomes "Size " and a
            // third "Size  ".
            while (usedDisplayNames.Contains(displayName))
                displayName += " ";

            usedDisplayNames.Add(displayName);
            propSpec.DisplayName = displayName;
        }

        if (loc.DescriptionSet)
            propSpec.Description = loc.Description!;

        // A known category gets its localized text. In learn mode, an unknown one is stored with
        // the spec's current category text, so later specs find it and it is saved once.
        if (!string.IsNullOrEmpty(propSpec.CategoryKey)) {
            if (TryGetCategory(propSpec.CategoryKey, out string? locCat))
                propSpec.SetLocalizedCategory(propSpec.CategoryKey, locCat!);
            else if (LocalizationLearning.LearnMode) {
                string catKey = propSpec.CategoryKey;
                lockSlim.EnterWriteLock();
                try {
                    // Checked again because another thread may have added the key after
                    // TryGetCategory released its lock.
                    if (!categories.ContainsKey(catKey))
                        categories.Add(catKey, propSpec.Category);
                    if (!learnedCategories.ContainsKey(catKey))
                        learnedCategories.Add(catKey, propSpec.Category);
                }
                finally {
                    lockSlim.ExitWriteLock();
                }
            }
        }

        // Enum and bool specs then get their value lists, provided a LocalizedEnums was supplied.
        LocalizedEnums?.Localize(propSpec);
    }

    /// <summary>
    /// Writes folder/learnFileName.txt, replacing any existing file, as tab-separated lines in the
    /// key scheme loadFromResManager reads. Any exception is logged, not rethrown.
    /// </summary>
    private void SaveLearnedProperties(string folder) {
        if (LocalizationLearning.LearnMode) {
            try {
                lockSlim.EnterReadLock();
                try {
                    var writer = new StreamWriter(Path.Combine(folder, learnFileName + ".txt"));

                    foreach (var learnedCat in learnedCategories)
                        writer.WriteLine("Category_" + learnedCat.Key + "\t" + learnedCat.Value);

                    foreach (var cachedLocalizedProperty in properties) {
                        // Only texts not taken from resources are written; the display name then
                        // falls back to the property name.
                        if (!cachedLocalizedProperty.Value.DisplayNameSet)
                            writer.WriteLine(cachedLocalizedProperty.Value.PropertyName + "_DisplayName" + "\t" + cachedLocalizedProperty.Value.DisplayName);

                        // A missing description concatenates as empty, giving a key followed by a
                        // tab and nothing.
                        if (learnDescriptions && !cachedLocalizedProperty.Value.DescriptionSet)
                            writer.WriteLine(cachedLocalizedProperty.Value.PropertyName + "_Description" + "\t" + cachedLocalizedProperty.Value.Description);
                    }

                    writer.Close();
                }
                finally {
                    lockSlim.ExitReadLock();
                }
            }
            catch (Exception ex) {
                GlobalLog.LogError(ex, "Exception while saving learned properties");
            }
        }
    }

    public void Dispose() {
        lockSlim.Dispose();
    }

    /// <summary>
    /// Cache entry whose Set flags tell resource-provided text apart from defaults.
    /// </summary>
    public class LocalizedProperty(string propName) {
        public readonly string PropertyName = propName;

        public string? DisplayName;
        public string? Description;

        public bool DisplayNameSet;
        public bool DescriptionSet;
    }
}
