/*
 * Maps enum values and booleans to localized display texts read from a ResourceManager under keys
 * of the form TypeName_Value, and hands those lists to property specs as list converters. Each
 * enum's list is built on first request and cached per type under a reader-writer lock, while bool
 * texts are resolved once in the constructor. A missing key falls back to the value's ToString
 * text. In learn mode it is also appended to a per-instance writer that SaveAllLearnedEnums
 * flushes to a file. LocalizedList holds the two-way mapping, RestrictedLocalizedList narrows its
 * value set, and LocVal pairs a value with its text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.PropertyBag.Attributes;
using APropSpec = QUARONEX.LibGo.PropertyBag.PropBag.APropSpec;

namespace QUARONEX.LibGo.PropertyBag.Localization;

using System;
using System.IO;

public sealed class LocalizedEnums : IDisposable {
    private static readonly List<LocalizedEnums> learnedLocalizations = [];

    /// <summary>
    /// Created lazily on the first read of Default unless it was assigned first; HasLocalization
    /// reports whether either has happened.
    /// </summary>
    private static LocalizedEnums? defaultLocalization;
    private readonly ResourceManager resManager;
    private readonly Dictionary<Type, ILocalizedList> localizedEnums;
    private readonly ReaderWriterLockSlim lockSlim = new(LockRecursionPolicy.SupportsRecursion);
    private readonly string learnFileName;
    /// <summary>
    /// Present only in learn mode, where it collects "key, tab, fallback text" lines for resources
    /// that were not found.
    /// </summary>
    private readonly StringWriter? learnedEnumsSW;

    public static bool HasLocalization => defaultLocalization != null;

    public static void SaveAllLearnedEnums(string folder) {
        if (LocalizationLearning.LearnMode)
            lock (learnedLocalizations)
                foreach (LocalizedEnums localization in learnedLocalizations)
                    localization.SaveLearnedEnums(folder);
    }

    public static LocalizedEnums Default {
        get {
            var local = defaultLocalization;
            if (local == null)
                defaultLocalization = local = new LocalizedEnums(ResLocalizedEnums.ResourceManager, "LocalizedDefaultEnums");
            return local;
        }
        set => defaultLocalization = value;
    }

    public LocalizedList<bool> LocalizedBoolValues { get; }

    public LocalizedEnums(ResourceManager resManager, string learnFileName) {
        this.resManager = resManager;
        localizedEnums = [];
        this.learnFileName = learnFileName;

        if (LocalizationLearning.LearnMode)
            lock (learnedLocalizations) {
                learnedEnumsSW = new StringWriter();
                learnedLocalizations.Add(this);
            }

        LocalizedBoolValues = new LocalizedList<bool>();

        // Looks up Boolean_True and Boolean_False, since bool.ToString gives True and False. If
        // neither exists, the list becomes null and Localize leaves bool specs alone; one found
        // key keeps the list, and the other value uses its plain text.
        bool success = false;
        success |= setLocalizedValue(resManager, LocalizedBoolValues, nameof(Boolean) + "_", val: true);
        success |= setLocalizedValue(resManager, LocalizedBoolValues, nameof(Boolean) + "_", val: false);

        if (!success)
            LocalizedBoolValues = null;
    }

    /// <summary>
    /// Adds val with its resource text, or with its ToString text when the key is missing, and
    /// returns whether a resource text was found.
    /// </summary>
    private bool setLocalizedValue<T>(ResourceManager resourceManager, LocalizedList<T> localizedList, string prefix, T val) {
        string valString = val.ToString();
        string key = prefix + valString;
        string? locVal = resourceManager.GetString(key);

        if (locVal == null) {
            if (LocalizationLearning.LearnMode) {
                // In learn mode the constructor creates the writer before any lookup, so it exists
                // here.
                learnedEnumsSW.Write(key);
                learnedEnumsSW.Write('\t');
                learnedEnumsSW.Write(valString);
                learnedEnumsSW.WriteLine();
            }

            // The fallback keeps the list complete, so every value passed in has an entry.
            localizedList.Add(val, valString);
            return false;
        }

        localizedList.Add(val, locVal);
        return true;
    }

    /// <summary>
    /// Returns null for null, ToString for non-enum values, and otherwise the localized text,
    /// building and caching the enum's list on first use.
    /// </summary>
    public string? GetText(object val) {
        if (val == null)
            return null;

        var valType = val.GetType();
        if (valType.IsEnum) {
            lockSlim.EnterReadLock();
            ILocalizedList list;
            bool ok;
            try {
                ok = localizedEnums.TryGetValue(valType, out list!);
            }
            finally {
                lockSlim.ExitReadLock();
            }
            // On a cache miss the list is built outside the read lock; createEnumLocalization
            // takes the write lock itself.
            if (!ok)
                list = (ILocalizedList)global::QUARONEX.LibGo.Helpers.Generics.Call<ResourceManager, LocalizedList<BindingFlags>>(createEnumLocalization<BindingFlags>, resManager, valType);

            return list.GetText(val);
        }

        return val.ToString();
    }

    /// <summary>
    /// The generic constraints also admit structs such as int, so the IsEnum check is what rejects
    /// them. A cached list is returned as is; otherwise a list is built from this instance's
    /// ResourceManager.
    /// </summary>
    public LocalizedList<T> GetEnumLocalization<T>() where T : struct, IComparable, IFormattable, IConvertible {
        var type = typeof(T);
        if (!type.IsEnum)
            throw new ArgumentException("Specified type is not an enum type!");

        lockSlim.EnterReadLock();
        ILocalizedList? list;
        bool ok;
        try {
            ok = localizedEnums.TryGetValue(type, out list);
        }
        finally {
            lockSlim.ExitReadLock();
        }
        if (ok)
            return (LocalizedList<T>)list!;

        return createEnumLocalization<T>(resManager);
    }

    /// <summary>
    /// Builds an enum's list from a caller-chosen ResourceManager and replaces any cached list for
    /// that type.
    /// </summary>
    public void CreateEnumLocalization<T>(ResourceManager resourceManager) where T : struct, IComparable, IFormattable, IConvertible {
        if (!typeof(T).IsEnum)
            throw new ArgumentException("Specified type is not an enum type!");

        createEnumLocalization<T>(resourceManager);
    }

    private LocalizedList<T> createEnumLocalization<T>(ResourceManager resourceManager) where T : struct, IComparable, IFormattable, IConvertible {
        LocalizedList<T> locList;
        Type type = typeof(T);
        lockSlim.EnterWriteLock();
        try {
            // Example: for an enum Color with value Red the key is Color_Red; only the simple type
            // name is used, so same-named enums in different namespaces share keys.
            string prefix = type.Name + "_";
            locList = new LocalizedList<T>();
            // Aliased members with equal values produce the same key twice, and LocalizedList
            // keeps the first mapping.
            foreach (T val in Enum.GetValues(type))
                setLocalizedValue(resourceManager, locList, prefix, val);

            // Overwriting an existing entry lets CreateEnumLocalization reload an enum from
            // another ResourceManager.
            if (!localizedEnums.ContainsKey(type))
                localizedEnums.Add(type, locList);
            else
                localizedEnums[type] = locList;
        }
        finally {
            lockSlim.ExitWriteLock();
        }

        return locList;
    }

    /// <summary>
    /// Writes folder/learnFileName.txt only if something was learned; any exception is logged, not
    /// rethrown.
    /// </summary>
    private void SaveLearnedEnums(string folder) {
        if (LocalizationLearning.LearnMode) {
            try {
                lockSlim.EnterReadLock();
                try {
                    string content = learnedEnumsSW!.ToString();
                    if (!string.IsNullOrEmpty(content)) {
                        var writer = new StreamWriter(Path.Combine(folder, learnFileName + ".txt"));
                        writer.Write(content);
                        writer.Close();
                    }
                }
                finally {
                    lockSlim.ExitReadLock();
                }
            }
            catch (Exception ex) {
                GlobalLog.LogError(ex, "Exception while saving learned enums");
            }
        }
    }

    /// <summary>
    /// An enum spec gets its enum's list as the list converter, narrowed to a
    /// PropBagListAttribute's collection when one is present. A spec with a LocalizedListAttribute
    /// is left untouched. A bool spec gets LocalizedBoolValues only if resources supplied bool
    /// texts.
    /// </summary>
    public void Localize(APropSpec propSpec) {
        if (propSpec.PropertyType.IsEnum) {
            if (propSpec.GetAttribute<LocalizedListAttribute>() == null) {
                // The generic method is remade for the spec's runtime enum type, because
                // GetEnumLocalization needs its type argument at compile time.
                getLocalizationDelegate<BindingFlags> getEnumLocalization = GetEnumLocalization<BindingFlags>;

                if (getEnumLocalization.Method.GetGenericMethodDefinition().MakeGenericMethod(propSpec.PropertyType).InvokeEx(this, null) is ILocalizedList lol) {
                    var list = propSpec.GetAttribute<PropBagListAttribute>();
                    if (list != null)
                        propSpec.setListConverter(new RestrictedLocalizedList(list.list, lol));
                    else
                        propSpec.setListConverter(lol);
                }
            }
        }
        else if (LocalizedBoolValues != null && propSpec.PropertyType == typeof(bool) && propSpec.GetAttribute<LocalizedListAttribute>() == null)
            propSpec.setListConverter(LocalizedBoolValues);
    }

    /// <summary>
    /// Used only to obtain a MethodInfo for GetEnumLocalization.
    /// </summary>
    private delegate LocalizedList<T> getLocalizationDelegate<T>();

    public void Dispose() {
        lockSlim.Dispose();
        learnedEnumsSW?.Dispose();
    }
}

/// <summary>
/// Exposes a chosen subset of values while delegating text and value lookups to the full
/// localization, so values outside List still translate.
/// </summary>
public sealed class RestrictedLocalizedList(System.Collections.ICollection list, ILocalizedList localization) : ILocalizedList {
    public readonly ILocalizedList Localization = localization;
    public readonly System.Collections.ICollection List = list;

    public object GetValue(string text) => Localization.GetValue(text);

    public string GetText(object val) => Localization.GetText(val);

    public System.Collections.ICollection GetValues() => List;
}

/// <summary>
/// Value and text pair whose ToString yields the text, so list displays show the localized name.
/// </summary>
public class LocVal<T>(T val, string name) {
    public T Value { get; } = val;

    public string Name { get; } = name;

    public override string ToString() {
        return Name;
    }
}

/// <summary>
/// Two-way map between values and texts. Add ignores a value or text that is already present, so
/// when two values share one text, parsing that text returns the first value.
/// </summary>
public sealed class LocalizedList<T> : ILocalizedList {
    private readonly Dictionary<T, string> toStringDict;
    private readonly Dictionary<string, T> fromStringDict;

    public int Count => toStringDict.Count;

    public LocalizedList() {
        toStringDict = new Dictionary<T, string>();
        fromStringDict = new Dictionary<string, T>();
    }

    public void Add(T val, string text) {
        toStringDict.TryAdd(val, text);
        fromStringDict.TryAdd(text, val);
    }

    public T? GetValue(string text) {
        // An unknown text gives default(T), for example 0 for an enum, which cannot be told apart
        // from a real value 0.
        return fromStringDict.TryGetValue(text, out T? val) ? val : default;
    }

    public string GetText(T val) {
        if (toStringDict.TryGetValue(val, out string? text))
            return text;

        // A value that was never added falls back to its ToString text.
        return val.ToString()!;
    }

    public LocVal<T>[] GetLocVals() {
        // Sized by Count, the number of distinct values added.
        var locVals = new LocVal<T>[Count];
        int index = 0;
        foreach (var kvp in toStringDict)
            locVals[index++] = new LocVal<T>(kvp.Key, kvp.Value);

        return locVals;
    }

    /// <summary>
    /// Example: GetSomeLocVals(A, B) returns two pairs in argument order, including values that
    /// were never added.
    /// </summary>
    public LocVal<T>[] GetSomeLocVals(params T[] vals) {
        var locVals = new LocVal<T>[vals.Length];
        for (int i = 0; i < vals.Length; i++)
            locVals[i] = new LocVal<T>(vals[i], GetText(vals[i]));

        return locVals;
    }

    public RestrictedLocalizedList GetRestrictedList(params T[] vals) {
        return new RestrictedLocalizedList(vals, this);
    }

    public RestrictedLocalizedList GetRestrictedList(List<T> vals) {
        return new RestrictedLocalizedList(vals, this);
    }

    object ILocalizedList.GetValue(string text) {
        // An unknown text yields default(T), boxed.
        return GetValue(text)!;
    }

    string ILocalizedList.GetText(object val) {
        // Unboxing throws when val is not a T.
        return GetText((T)val);
    }

    ICollection ILocalizedList.GetValues() {
        // Returns the dictionary's live key view, so values added later appear in it.
        return toStringDict.Keys;
    }
}
