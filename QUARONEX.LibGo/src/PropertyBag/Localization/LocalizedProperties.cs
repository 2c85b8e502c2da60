/*
 * Translates property display names, descriptions and categories by asking a ResourceManager for
 * each key on every call. When a key is missing, it walks a chain of fallback instances and
 * finally uses the untranslated text. Localize applies all three to a property spec, keeping
 * display names unique across the same usedDisplayNames list, and then passes enum and bool
 * handling to LocalizedEnums. In learn mode, each instance adds itself to a static list and
 * records every missed key with its default, so SaveAllLearnedProperties can write one
 * tab-separated file per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Threading;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using APropSpec = QUARONEX.LibGo.PropertyBag.PropBag.APropSpec;

namespace QUARONEX.LibGo.PropertyBag.Localization;

/// <summary>
/// Looks up each string from the resources on every call, falling back to a chained instance,
/// rather than caching the results.
/// </summary>
public sealed class LocalizedProperties : ILocalizedProperties, IDisposable {
    private static readonly List<LocalizedProperties> learnedLocalizations = [];

    private readonly ResourceManager resManager;
    private readonly LocalizedProperties fallBack;
    public readonly LocalizedEnums LocalizedEnums;
    private readonly ReaderWriterLockSlim lockSlim = new(LockRecursionPolicy.SupportsRecursion);

    private readonly string learnFileName;
    /// <summary>
    /// Null unless learn mode was on when the constructor ran, so every use checks LearnMode and,
    /// where it is written, null as well.
    /// </summary>
    private readonly Dictionary<string, string> learnedValues;

    /// <summary>
    /// The list lock stays held while every instance writes its file, so an instance created
    /// meanwhile waits and is not missed halfway through.
    /// </summary>
    public static void SaveAllLearnedProperties(string folder) {
        lock (learnedLocalizations)
            foreach (LocalizedProperties localization in learnedLocalizations)
                localization.SaveLearnedProperties(folder);
    }

    /// <summary>
    /// Uses no fallback and the shared LocalizedEnums.Default, and names the learn file after the
    /// resource manager's base name.
    /// </summary>
    public LocalizedProperties(ResourceManager resManager)
        : this(resManager, fallBack: null, LocalizedEnums.Default, resManager.BaseName) {
    }

    public LocalizedProperties(ResourceManager resManager, LocalizedProperties fallBack, LocalizedEnums localizedEnums, string learnFileName) {
        this.resManager = resManager;
        this.fallBack = fallBack;
        LocalizedEnums = localizedEnums;
        this.learnFileName = learnFileName;

        if (LocalizationLearning.LearnMode)
            lock (learnedLocalizations) {
                learnedLocalizations.Add(this);
                // Created under the same lock that registers the instance, so a concurrent SaveAll
                // never reaches this instance without its dictionary.
                learnedValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            }
    }

    public string? GetDisplayName(string propName) {
        // If no translation is found, the property name itself is returned, so the result is never
        // null when propName is non-null.
        TryGetStringFromResource(propName + "_DisplayName", propName, out string? displayName);
        return displayName;
    }

    public string? GetDescription(string propName) {
        // As with display names, a missing description yields the property name itself rather than
        // null.
        TryGetStringFromResource(propName + "_Description", propName, out string? description);
        return description;
    }

    public string? GetCategory(string category) {
        if (string.IsNullOrEmpty(category))
            return null;

        // For example, a category "Layout" looks up "Category_Layout" and, on a miss, returns
        // "Layout".
        TryGetStringFromResource("Category_" + category, category, out string? catDesc);
        return catDesc;
    }

    public bool TryGetStringFromResource(string key, string defaultValue, out string? localizedValue) {
        if (string.IsNullOrEmpty(key)) {
            localizedValue = null;
            return false;
        }

        // Brackets, spaces, parentheses, commas and hyphens become underscores, and underscores
        // are then trimmed from both ends. For example, "Size (mm)_DisplayName" becomes
        // "Size__mm__DisplayName".
        key = key.Replace('[', '_').Replace(']', '_').Replace(' ', '_').Replace('(', '_').Replace(')', '_').Replace(',', '_').Replace('-', '_').Trim('_');
        // The lookup uses the normalized key, so a resource entry must be named in its normalized
        // form to match.
        localizedValue = GetStringFromResource(key);

        if (localizedValue == null) {
            localizedValue = defaultValue;

            if (LocalizationLearning.LearnMode && learnedValues != null) {
                lockSlim.EnterWriteLock();
                try {
                    // Records the normalized key together with the untranslated default. Keys are
                    // compared case-insensitively and the first default is kept.
                    learnedValues.TryAdd(key, defaultValue);
                }
                finally {
                    lockSlim.ExitWriteLock();
                }
            }

            // The false result still comes with localizedValue set to the default, so callers that
            // ignore the return value get the untranslated text.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Recurses through fallBack instances, so the first resource manager in the chain that has the
    /// key supplies the value.
    /// </summary>
    private string? GetStringFromResource(string key) {
        string? ret = resManager.GetString(key);
        // Tries each fallback in the chain in turn until one of them has the key.
        if (fallBack != null && ret == null)
            ret = fallBack.GetStringFromResource(key);

        return ret;
    }

    public bool TryGetCategory(string catKey, out string? locCat) {
        if (string.IsNullOrEmpty(catKey)) {
            locCat = null;
            return false;
        }

        // Only a true result lets Localize replace the category, so untranslated categories keep
        // their original text.
        return TryGetStringFromResource("Category_" + catKey, catKey, out locCat);
    }

    public void Localize(APropSpec propSpec, UniqueList<string> usedDisplayNames) {
        string? displayName = GetDisplayName(propSpec.Name);
        if (displayName != null) {
            while (usedDisplayNames.Contains(displayName))
                displayName += " ";

            usedDisplayNames.Add(displayName);
            propSpec.DisplayName = displayName;
        }

        // Because GetDescription falls back to the property name, this branch runs whenever the
        // property has a name.
        string? description = GetDescription(propSpec.Name);
        if (description != null)
            propSpec.Description = description;

        // category
        if (!string.IsNullOrEmpty(propSpec.CategoryKey) && TryGetCategory(propSpec.CategoryKey, out string? locCat))
            propSpec.SetLocalizedCategory(propSpec.CategoryKey, locCat!);

        // Enum and bool list converters are set only after the display name, description and
        // category have been applied.
        LocalizedEnums?.Localize(propSpec);
    }

    private void SaveLearnedProperties(string folder) {
        if (LocalizationLearning.LearnMode) {
            try {
                lockSlim.EnterReadLock();
                try {
                    // Constructing a StreamWriter on a path overwrites any existing file of that
                    // name in folder.
                    var writer = new StreamWriter(Path.Combine(folder, learnFileName + ".txt"));
                    foreach (var learnedValue in learnedValues)
                        writer.WriteLine(learnedValue.Key + "\t" + learnedValue.Value);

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
}
