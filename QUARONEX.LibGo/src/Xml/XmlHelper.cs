using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using XmlDocument = System.Xml.XmlDocument;

namespace QUARONEX.LibGo.Xml;

/// <summary>
/// Provides static methods for exporting and importing object-trees to XML, for easy storage.
/// </summary>
public static class XmlHelper
{
    /// <summary>
    /// The lock slim
    /// </summary>
    private static readonly ReaderWriterLockSlim lockSlim = new(LockRecursionPolicy.SupportsRecursion);

    /// <summary>
    /// The old type names
    /// </summary>
    private static readonly Dictionary<string, string> oldTypeNames = new();

    private class NsReplacement
    {
        public readonly string OldNs;
        public readonly string NewNs;
        public readonly string Suffix;

        public NsReplacement(string oldNs, string newNs, string suffix)
        {
            OldNs = oldNs;
            NewNs = newNs;
            Suffix = suffix;
        }
    }

    /// <summary>
    /// The replace namespaces
    /// </summary>
    private static readonly List<NsReplacement> replaceNamespaces = new();

    /// <summary>
    /// Adds an old type name replacement for import (to avoid version conflicts)
    /// </summary>
    /// <param name="oldTypeName">Full Name to replace</param>
    /// <param name="type">New Type to replace with</param>
    public static void AddOldTypeName(string oldTypeName, Type type)
    {
        // The registration is skipped when the type already lives under that name. A repeated
        // registration of a different old name throws from Dictionary.Add, because duplicates are
        // not allowed.
        if (type.Namespace + "." + type.Name != oldTypeName)
        {
            // A write lock is needed because GetGlobalTypeInternal reads oldTypeNames and
            // replaceNamespaces under the read lock from concurrent callers. Recursion is allowed
            // on the lock, so a nested call on the same thread does not deadlock.
            lockSlim.EnterWriteLock();
            try
            {
                oldTypeNames.Add(oldTypeName, GetTypeString(type));
            }
            finally
            {
                lockSlim.ExitWriteLock();
            }
        }
    }

    /// <summary>
    /// Adds an old type name replacement for import (to avoid version conflicts)
    /// </summary>
    /// <param name="oldTypeName">Full Name to replace</param>
    /// <param name="newTypeName">New Name to replace with</param>
    public static void AddOldTypeName(string oldTypeName, string newTypeName)
    {
        lockSlim.EnterWriteLock();
        try
        {
            // Dictionary.Add throws on a duplicate oldTypeName; each old name can be mapped only
            // once.
            oldTypeNames.Add(oldTypeName, newTypeName);
        }
        finally
        {
            lockSlim.ExitWriteLock();
        }
    }

    /// <summary>
    /// Adds an namespace replacement for import (to avoid version conflicts)
    /// </summary>
    /// <param name="oldNs">Old namespace</param>
    /// <param name="newNs">New namespace</param>
    /// <param name="suffix">Suffix</param>
    public static void AddNsReplacement(string oldNs, string newNs, string suffix)
    {
        lockSlim.EnterWriteLock();
        try
        {
            replaceNamespaces.Add(new NsReplacement(oldNs, newNs, suffix));
        }
        finally
        {
            lockSlim.ExitWriteLock();
        }
    }

    /// <summary>
    /// Gets the type string.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    public static string GetTypeString(Type type)
    {
        // Constructed generics use ToString, because FullName embeds the assembly-qualified type
        // arguments; for example List<int> becomes
        // "System.Collections.Generic.List`1[System.Int32], System.Private.CoreLib". Only the
        // simple assembly name is appended, with no version, so the string stays stable across
        // assembly versions.
        return (type.IsConstructedGenericType ? type.ToString() : type.FullName) + ", " +
               type.Assembly.GetName().Name;
    }

    /// <summary>
    /// The type dictionary
    /// </summary>
    private static readonly ConcurrentDictionary<string, Type> typeDict = new();

    public static Type GetGlobalType(string s)
    {
        if (string.IsNullOrEmpty(s)) return null;
        // Results are cached per input string, including null results, so a type that can only be
        // found by name after a later AddOldTypeName or AddNsReplacement call stays unresolved for
        // any string already looked up. Register replacements before the first import. GetOrAdd
        // may run the factory more than once for the same key under contention; the factory only
        // reads shared state, so this only costs time.
        return typeDict.GetOrAdd(s, GetGlobalTypeInternal);
    }
    /// <summary>
    /// Lookup order: the exact assembly-qualified name, then System.Drawing types from the Color
    /// assembly, then the registered old type names, then the plain name, then namespace
    /// replacements, then every loaded assembly. The first hit wins, so an exact match always takes
    /// precedence over a rename.
    /// </summary>
    private static Type GetGlobalTypeInternal(string s)
    {
        var result = Type.GetType(s, false, false);
        if (result != null) return result;
        // Everything from the first comma on is dropped, so later steps match on the bare type
        // name only. For "A.B, Asm" the rename table is keyed by "A.B". Generic names whose type
        // arguments contain commas are cut inside the brackets.
        var ci = s.IndexOf(',');
        if (ci >= 0)
            s = s[..ci];
        if (s.StartsWith("System.Drawing"))
        {
            result = typeof(Color).Assembly.GetType(s, false);
            if (result != null) return result;
        }

        lockSlim.EnterReadLock();
        try
        {
            // Keys are compared on the bare name, so AddOldTypeName must be given names without
            // the assembly part for them ever to match.
            if (oldTypeNames.TryGetValue(s, out var replace))
            {
                result = Type.GetType(replace, false, false);
                if (result != null) return result;
            }

            result = Type.GetType(s, false, false);
            if (result != null) return result;
            // Replacements are tried in the order they were added, and the first that resolves
            // wins. string.Replace swaps every occurrence of OldNs, not only the prefix, and
            // Suffix is appended to the whole rewritten name.
            foreach (var nsReplacement in replaceNamespaces)
                if (s.StartsWith(nsReplacement.OldNs))
                {
                    result = Type.GetType(s.Replace(nsReplacement.OldNs, nsReplacement.NewNs) + nsReplacement.Suffix, false, false);
                    if (result != null) return result;
                }
        }
        finally
        {
            lockSlim.ExitReadLock();
        }

        // Reached only when nothing above matched. It scans every assembly loaded at this moment,
        // so a type whose assembly loads later is missed, and because of the cache it stays
        // missed.
        foreach (var i in AppDomain.CurrentDomain.GetAssemblies())
        {
            result = i.GetType(s, false);
            if (result != null) return result;
        }
        return null;
    }

    /// <summary>
    /// Exports the attribute.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The doc.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static XmlAttribute exportAttribute(this ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, object value)
    {
        var attr = doc.CreateAttribute(name);
        exportToNode(exportSettings, attr, value);
        parent.Attributes.Append(attr);
        return attr;
    }

    /// <summary>
    /// Imports the attribute.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="importSettings">The import settings.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns></returns>
    public static bool importAttribute<T>(this ExportImportSettings importSettings, XmlNode parent, string name, ref T value, ImportErrorLogger? errorLogger = null)
    {
        var attr = parent.Attributes.GetNamedItem(name);
        if (attr != null) return TryGetValueFromXml(importSettings, attr, ref value, errorLogger);
        errorLogger?.LogError($"No Attribute found for '{name}'.");
        return false;
    }
    /// <summary>
    /// Imports the attribute if exists.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="importSettings">The import settings.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns></returns>
    public static bool importOptionalAttribute<T>(this ExportImportSettings importSettings, XmlNode parent, string name, ref T value, ImportErrorLogger errorLogger = null)
    {
        var attr = parent.Attributes.GetNamedItem(name);
        return attr != null && TryGetValueFromXml(importSettings, attr, ref value, errorLogger);
    }
    /// <summary>
    /// Imports the resource from XML.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="importSettings">The import settings.</param>
    /// <param name="xmlNode">The XML node.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <param name="importFunc">Function import value</param>
    /// <returns></returns>
    public static T ImportResourceFromXml<T>(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger, Func<ExportImportSettings, XmlNode, ImportErrorLogger, T> importFunc)
    {
        // With no settings there is no cache, and the function runs directly on each call.
        if (importSettings != null)
            return importSettings.ResourceCache.ImportResourceFromXml(importSettings, xmlNode, errorLogger, importFunc);
        return importFunc(importSettings, xmlNode, errorLogger);
    }
    /// <summary>
    /// Exports the resource to XML.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="node">The node.</param>
    /// <param name="resource">Resource for export</param>
    public static void ExportResourceToXml<T>(ExportImportSettings exportSettings, XmlNode node, T resource) where T : IXmlExportableResource
    {
        // The resource cache is used only when UseSaveEmbeddedId is on; otherwise the resource
        // writes itself inline each time.
        if (exportSettings is { UseSaveEmbeddedId: true })
        {
            exportSettings.ResourceCache.ExportResourceToXml(exportSettings, resource, node);
        }
        else
            resource.ExportToXml(exportSettings, node);
    }

    /// <summary>
    /// Exports the object.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The doc.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static XmlNode exportObject(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, object value)
    {
        var node = doc.CreateElement(name);
        // The runtime type is written so that TryGetObjectFromXml can rebuild the concrete
        // subtype. Null is recorded as object and leaves the node empty.
        exportAttribute(exportSettings, doc, node, "ObjectType", GetTypeString(value?.GetType() ?? typeof(object)));
        exportToNode(exportSettings, node, value);
        parent.AppendChild(node);
        return node;
    }


    /// <summary>
    /// Exports the a node with text value into the XML.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The XmlDocument.</param>
    /// <param name="parent">The parent Node.</param>
    /// <param name="name">The name of the Node.</param>
    /// <param name="value">The value.</param>
    /// <returns>The Node.</returns>
    public static XmlNode exportValue(this ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, object value)
    {
        var node = doc.CreateElement(name);
        exportToNode(exportSettings, node, value);
        parent.AppendChild(node);
        return node;
    }
    /// <summary>
    /// Exports a node with text value into the XML.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The XmlDocument.</param>
    /// <param name="parent">The parent Node.</param>
    /// <param name="name">The name of the Node.</param>
    /// <param name="value">The value.</param>
    /// <returns>The Node.</returns>
    public static XmlNode exportOptionalValue(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, object value)
    {
        if (value == null) return null;
        var node = doc.CreateElement(name);
        exportToNode(exportSettings, node, value);
        parent.AppendChild(node);
        return node;
    }

    /// <summary>
    /// Exports a node with text value into the XML.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The XmlDocument.</param>
    /// <param name="parent">The parent Node.</param>
    /// <param name="name">The name of the Node.</param>
    /// <param name="nameSpace">Namespace for name</param>
    /// <param name="value">The value.</param>
    /// <returns>The Node.</returns>
    public static XmlNode exportValue(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, string nameSpace, object value)
    {
        var node = doc.CreateElement(name, nameSpace);
        exportToNode(exportSettings, node, value);
        parent.AppendChild(node);
        return node;
    }

    /// <summary>
    /// Exports the optional value.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The doc.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="nameSpace">The name space.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static XmlNode exportOptionalValue(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, string nameSpace, object value)
    {
        if (value == null) return null;
        var node = doc.CreateElement(name, nameSpace);
        exportToNode(exportSettings, node, value);
        parent.AppendChild(node);
        return node;
    }

    /// <summary>
    /// Import a node value from the XML.
    /// </summary>
    /// <param name="importSettings">import settings</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node.</param>
    /// <param name="value">Return Value</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>Import was sucessfull or not.</returns>
    public static bool importValue<T>(this ExportImportSettings importSettings, XmlNode parent, string name, ref T value, ImportErrorLogger errorLogger)
    {
        // The XPath lookup is tried first. The direct child scan is a fallback for names that are
        // not valid XPath, though it only finds immediate children.
        var node = parent.SelectSingleNode(name) ?? GetFirstChildNode(parent, name);
        if (node != null) return TryGetValueFromXml(importSettings, node, ref value, errorLogger);
        errorLogger?.LogError($"No ChildNode found for '{name}'.");
        return false;
    }

    /// <summary>
    ///  Import a node value from the XML.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="importSettings">import settings</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node.</param>
    /// <param name="node">Imported Nnode</param>
    /// <param name="value">Return Value</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns></returns>
    public static bool importValue<T>(ExportImportSettings importSettings, XmlNode parent, string name, ref T value, out XmlNode node, ImportErrorLogger errorLogger)
    {
        node = parent.SelectSingleNode(name);
        if (node != null) return TryGetValueFromXml(importSettings, node, ref value, errorLogger);
        errorLogger?.LogError($"No ChildNode found for '{name}'.");
        return false;
    }

    /// <summary>
    /// Import a node value from the XML.
    /// </summary>
    /// <param name="importSettings">import settings</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node.</param>
    /// <param name="xmlNamespaceManager">Namespace manager</param>
    /// <param name="value">Return Value</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>Import was sucessfull or not.</returns>
    public static bool importValue<T>(ExportImportSettings importSettings, XmlNode parent, string name, XmlNamespaceManager xmlNamespaceManager,ref T value, ImportErrorLogger errorLogger)
    {
        var node = parent.SelectSingleNode(name, xmlNamespaceManager);
        if (node != null) return TryGetValueFromXml(importSettings, node, ref value, errorLogger);
        errorLogger?.LogError($"No ChildNode found for '{name}'.");
        return false;
    }


    /// <summary>
    /// Try import a node value from the XML.
    /// </summary>
    /// <param name="importSettings">import settings</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node.</param>
    /// <param name="value">Return Value</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>if value is imported from XML</returns>
    public static bool importOptionalValue<T>(this ExportImportSettings importSettings, XmlNode parent, string name, ref T value, ImportErrorLogger errorLogger)
    {
        var node = parent.SelectSingleNode(name);
        return node != null && TryGetValueFromXml(importSettings, node, ref value, errorLogger);
    }
    /// <summary>
    /// Try import a node value from the XML.
    /// </summary>
    /// <param name="importSettings">import settings</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node.</param>
    /// <param name="xmlNamespaceManager">Namespace manager</param>
    /// <param name="value">Return Value</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>if value is imported from XML</returns>
    public static bool importOptionalValue<T>(ExportImportSettings importSettings, XmlNode parent, string name, XmlNamespaceManager xmlNamespaceManager, ref T value, ImportErrorLogger errorLogger)
    {
        var node = parent.SelectSingleNode(name, xmlNamespaceManager);
        return node != null && TryGetValueFromXml(importSettings, node, ref value, errorLogger);
    }


    /// <summary>
    /// Create a string from a color.
    /// Format: Alpha Red Green Blue, e.g.: 64 - 128 - 128 - 255
    /// </summary>
    /// <param name="color">Color.</param>
    /// <returns>The string.</returns>
    public static string ColorToString(Color color)
    {
        return Helpers.ColorConverterHelper.ToString(color);
    }
    /// <summary>
    /// Create a color from string.
    /// String Format: Alpha Red Green Blue, e.g.: 64 - 128 - 128 - 255
    /// </summary>
    /// <param name="str">The string input.</param>
    /// <returns>The Color</returns>
    public static Color StringToColor(string str)
    {
        return Helpers.ColorConverterHelper.GetColor(str);
    }

    /// <summary>
    /// Writes value into node. The order of the cases matters: string is tested before the
    /// interfaces and Array, and IXmlExportableResource before IXmlExportable, so that a resource
    /// goes through the cache path when embedded ids are on. Null or an empty string clears all
    /// children instead of writing empty text.
    /// </summary>
    public static void exportToNode(ExportImportSettings exportSettings, XmlNode node, object value)
    {
        if (value != null)
        {
            switch (value)
            {
                case string str:
                    if (string.IsNullOrEmpty(str))
                    {
                        while (node.HasChildNodes)
                            node.RemoveChild(node.FirstChild!);
                    }
                    else
                        node.InnerText = str;
                    break;
                case DVector2 vec2:
                    exportAttribute(exportSettings, node.OwnerDocument, node, "X", vec2.X);
                    exportAttribute(exportSettings, node.OwnerDocument, node, "Y", vec2.Y);
                    break;
                case DVector3 vec3:
                    exportAttribute(exportSettings, node.OwnerDocument, node, "X", vec3.X);
                    exportAttribute(exportSettings, node.OwnerDocument, node, "Y", vec3.Y);
                    exportAttribute(exportSettings, node.OwnerDocument, node, "Z", vec3.Z);
                    break;
                case IXmlExportableResource exportableResource:
                    ExportResourceToXml(exportSettings, node, exportableResource);
                    break;
                case IXmlExportable exportable:
                    exportable.ExportToXml(exportSettings, node);
                    break;
                // Each element becomes an "Element" child. A null element produces an empty
                // "Element" node, so the positions are kept.
                case Array array:
                    {
                        foreach (var t in array)
                            exportValue(exportSettings, node.OwnerDocument, node, "Element", t);
                        break;
                    }
                default:
                    // When toString fails it returns null, and assigning null InnerText leaves the
                    // node empty.
                    node.InnerText = toString(value);
                    break;
            }
        }
        else
        {
            while (node.HasChildNodes)
                node.RemoveChild(node.FirstChild!);
        }
    }


    /// <summary>
    /// Create a string from a value.
    /// Format for color: Alpha Red Green Blue, e.g.: 064-128-128-255
    /// </summary>
    /// <param name="value">Value</param>
    /// <returns>The string.</returns>
    static string toString(object value)
    {
        if (value == null) return null;
        try
        {
            switch (value)
            {
                case string str:
                    return str;
                case Color color:
                    return ColorToString(color);
                case float floatResult:
                    // The "R" format with the invariant culture writes a round-trippable value
                    // with '.' as decimal separator, so files read back identically on any locale.
                    return floatResult.ToString("R", CultureInfo.InvariantCulture);
                case double doubleResult:
                    return doubleResult.ToString("R", CultureInfo.InvariantCulture);
                case decimal decimalResult:
                    return decimalResult.ToString(CultureInfo.InvariantCulture);
                case int intResult:
                    return intResult.ToString(CultureInfo.InvariantCulture);
                case uint uintResult:
                    return uintResult.ToString(CultureInfo.InvariantCulture);
                case long longResult:
                    return longResult.ToString(CultureInfo.InvariantCulture);
                case ulong ulongResult:
                    return ulongResult.ToString(CultureInfo.InvariantCulture);
                case short shortResult:
                    return shortResult.ToString(CultureInfo.InvariantCulture);
                case ushort ushortResult:
                    return ushortResult.ToString(CultureInfo.InvariantCulture);
            }

            var t = value.GetType();
            // Enums are written by name, and TryGetValueFromXml reads them back with Enum.Parse.
            // Renaming an enum member breaks reading older files.
            if (t.IsEnum)
                return value.ToString();

            var typeConverter = TypeDescriptor.GetConverter(t);
            // A converter is asked for the invariant culture so that the text matches the
            // invariant ConvertFromString used on import.
            return typeConverter != null && typeConverter.CanConvertTo(typeof(string)) ? typeConverter.ConvertToString(null, CultureInfo.InvariantCulture, value) : value.ToString();
        }
        catch (Exception e)
        {
            GlobalLog.LogError(e, $"Could not export Value to String: {value}");
        }
        return null;
    }

    /// <summary>
    /// Try to retrieve a value from an XML node
    /// </summary>
    /// <typeparam name="T">The type of the value</typeparam>
    /// <param name="importSettings">import settings</param>
    /// <param name="node">The node.</param>
    /// <param name="value">The value.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>Retrieving was sucessfull or not.</returns>
    public static bool TryGetValueFromXml<T>(ExportImportSettings importSettings, XmlNode node, ref T value, ImportErrorLogger errorLogger)
    {
        // Returns false without touching value when the parse or the cast fails, so callers can
        // preset defaults and keep them on failure.
        if (TryGetValueFromXml(importSettings, node, typeof(T), out var result, errorLogger))
        {
            try
            {
                value = (T)result;
                return true;
            }
            catch
            {
                errorLogger?.LogError($"Could not cast value '{result}' to type '{typeof(T)}'.");
            }
        }
        return false;
    }

    public static bool TryGetObjectFromXml<T>(ExportImportSettings importSettings, XmlNode node, ref T value, ImportErrorLogger errorLogger)
    {
        string objectType = null;
        // ObjectType, written by exportObject, chooses the concrete type. When the attribute is
        // missing, the name does not resolve, or the type is not assignable to T, the result is
        // false and value stays unchanged.
        if (importAttribute(importSettings, node, "ObjectType", ref objectType, errorLogger))
        {
            var type = GetGlobalType(objectType);
            if (type != null && !typeof(T).IsAssignableFrom(type))
            {
                errorLogger?.LogError($"Type '{type}' is not assignable to type '{typeof(T)}'.");
                return false;
            }
            if (type != null && TryGetValueFromXml(importSettings, node, type, out var result, errorLogger))
            {
                try
                {
                    value = (T)result;
                    return true;
                }
                catch
                {
                    errorLogger?.LogError($"Could not cast value '{result}' to type '{typeof(T)}'.");
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Try to retrieve a value from an XML node
    /// </summary>
    /// <param name="importSettings"></param>
    /// <param name="node">The node.</param>
    /// <param name="type">The type of the value</param>
    /// <param name="value">The value.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>Retrieving was sucessfull or not.</returns>
    public static bool TryGetValueFromXml(ExportImportSettings importSettings, XmlNode node, Type type, out object value, ImportErrorLogger errorLogger)
    {
        // Built-in types are checked before the reflection lookup so that they never go through
        // GetImportMethod. Any parse exception is logged and reported as false with a null value.
        try
        {
            #region embedded types

            if (type == typeof(string))
            {
                value = node.InnerText;
                return true;
            }
            if (type == typeof(Color))
            {
                value = StringToColor(node.InnerText);
                return true;
            }
            if (type.IsEnum)
            {
                // The parse is case-sensitive and takes member names; numeric text also parses.
                value = Enum.Parse(type, node.InnerText);
                return true;
            }

            if (type == typeof(int))
            {
                value = int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(double))
            {
                value = double.Parse(node.InnerText, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(float))
            {
                value = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                return true;
            }
            if (type == typeof(DateTime))
            {
                // read with the TypeConverter toString writes it with: DateTime.MinValue is written as empty text
                value = TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, node.InnerText);
                return true;
            }
            if (type == typeof(DVector2))
            {
                value = importDVec2(importSettings, node, errorLogger);
                return true;
            }
            if (type == typeof(DVector3))
            {
                value = importDVec3(importSettings, node, errorLogger);
                return true;
            }
            if (type == typeof(DBNull))
            {
                value = DBNull.Value;
                return true;
            }
            #endregion
            if (type.IsArray)
            {
                // The array is sized by all child nodes, but only "Element" children are filled.
                // Slots whose element fails to parse keep the element type's default, because i
                // still advances.
                Array result = (Array)Activator.CreateInstance(type, node.ChildNodes.Count);
                if (node.ChildNodes.Count > 0)
                {
                    var elementType = type.GetElementType();
                    var i = 0;
                    foreach (XmlNode elementNode in node.SelectNodes("Element"))
                    {
                        if (TryGetValueFromXml(importSettings, elementNode, elementType, out var element, errorLogger))
                            result!.SetValue(element, i);
                        i++;
                    }
                }
                value = result;
                return true;
            }
            // The lookup is cached per type, including a (null, false) result for types without a
            // parser.
            var (importFunc, isResource) = GetImportMethod(type);
            if (importFunc == null)
            {
                errorLogger?.LogError($"No Parsing Method found for Type '{type}'.");
                value = null;
                return false;
            }

            // Only reference types with a static ImportFromXml are flagged as resources; those go
            // through the resource cache so that shared instances are reused.
            if (isResource)
            {
                value = ImportResourceFromXml(importSettings, node, errorLogger, importFunc);
                return true;
            }

            value = importFunc(importSettings, node, errorLogger);

            return true;
        }
        catch (Exception e)
        {
            errorLogger?.LogException(e, $"Could not parse value of type '{type}'.");
        }

        value = null;
        return false;
    }

    /// <summary>
    /// The cached import methods
    /// </summary>
    private static readonly ConcurrentDictionary<Type, (Func<ExportImportSettings, XmlNode, ImportErrorLogger, object> func, bool isResource)> cachedImportMethods = new();
    /// <summary>
    /// The type args import from XML
    /// </summary>
    private static readonly Type[] typeArgsImportFromXml = [typeof(ExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger)];
    /// <summary>
    /// The type args parse with culture
    /// </summary>
    private static readonly Type[] typeArgsParseWithCulture = [typeof(string), typeof(IFormatProvider)];
    /// <summary>
    /// The type args parse
    /// </summary>
    private static readonly Type[] typeArgsParse = [typeof(string)];

    /// <summary>
    /// Gets the import method.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    public static (Func<ExportImportSettings, XmlNode, ImportErrorLogger, object> importFunc, bool isResource) GetImportMethod(Type type)
    {
        return cachedImportMethods.GetOrAdd(type, CreateImportMethod);
    }
    /// <summary>
    /// Creates the import method.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    private static (Func<ExportImportSettings, XmlNode, ImportErrorLogger, object> importFunc, bool isResource) CreateImportMethod(Type type)
    {
        try
        {
            // Generics.Call runs createImportFunc with T bound to the target type. This lets
            // value-type ImportFromXml and Parse methods be bound to strongly typed delegates. Any
            // binding failure is logged, and the type is then treated as unparseable.
            return (ValueTuple<Func<ExportImportSettings, XmlNode, ImportErrorLogger, object>, bool>)Generics.Call(createImportFunc<object>, type, type);
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e, $"Could not Determine Import Method for Type {type}");
        }

        return (null, false);
    }
    /// <summary>
    /// Creates the import function.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    private static (Func<ExportImportSettings, XmlNode, ImportErrorLogger, object> importFunc, bool isResource) createImportFunc<T>(Type type)
    {
        // Lookup priority: a static ImportFromXml(settings, node, logger), then Version, then
        // Parse(string, IFormatProvider), then Parse(string), then a TypeConverter from string.
        // The first match wins.
        var importMethod = type.GetMethod("ImportFromXml", typeArgsImportFromXml);
        if (importMethod != null)
        {
            if (type.IsValueType)
            {
                // A value-type method cannot be bound directly to a delegate returning object, so
                // it is bound with its real return type and the result is boxed in the wrapper.
                var tempFunc = importMethod.CreateDelegate<Func<ExportImportSettings, XmlNode, ImportErrorLogger, T>>();
                return (delegate (ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
                {
                    return tempFunc(importSettings, xmlNode, errorLogger);
                }, false);
            }
            // A reference-type return is covariant with object, so the method binds directly.
            return (importMethod.CreateDelegate<Func<ExportImportSettings, XmlNode, ImportErrorLogger, object>>(), true);
        }

        // Version is handled explicitly so that its text is read with the constructor rather than
        // by the Parse lookup that follows.
        if (type == typeof(Version))
        {
            return (delegate (ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
            {
                return new Version(xmlNode.InnerText);
            }, false);
        }

        importMethod = type.GetMethod("Parse", typeArgsParseWithCulture);
        if (importMethod != null)
        {
            var tempFunc = importMethod.CreateDelegate<Func<string, IFormatProvider, T>>();
            return (delegate (ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
            {
                // Parsing always uses the invariant culture, to match the invariant format used by
                // toString.
                return tempFunc(xmlNode.InnerText, CultureInfo.InvariantCulture);
            }, false);
        }

        importMethod = type.GetMethod("Parse", typeArgsParse);
        if (importMethod != null)
        {
            var tempFunc = importMethod.CreateDelegate<Func<string, T>>();

            return (delegate (ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
            {
                return tempFunc(xmlNode.InnerText);
            }, false);
        }

        var tc = TypeDescriptor.GetConverter(type);

        if (tc != null && tc.CanConvertFrom(typeof(string)))
        {
            return (delegate (ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
            {
                return tc.ConvertFromString(null, CultureInfo.InvariantCulture, xmlNode.InnerText);
            }, false);
        }

        return (null, false);
    }
    /// <summary>
    /// Try to retrieve a value from an XML node
    /// </summary>
    /// <param name="importSettings">Import settings</param>
    /// <param name="xmlNode">The node.</param>
    /// <param name="typeStr">The type of the value</param>
    /// <param name="value">The value.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>Retrieving was sucessfull or not.</returns>
    public static bool TryGetValueFromXml(ExportImportSettings importSettings, XmlNode xmlNode, string typeStr, out object value, ImportErrorLogger errorLogger)
    {
        var type = GetGlobalType(typeStr);
        if (type != null)
            return TryGetValueFromXml(importSettings, xmlNode, type, out value, errorLogger);

        errorLogger?.LogError($"Could not determine type for '{typeStr}'.");
        value = null;
        return false;
    }

    /// <summary>
    /// Export a list of indices into the XML.
    /// </summary>
    /// <param name="exportSettings">Export settings</param>
    /// <param name="doc">The document.</param>
    /// <param name="parent">The parent node.</param>
    /// <param name="name">The name of the node to create.</param>
    /// <param name="indices">The indices.</param>
    /// <returns>The created node.</returns>
    public static XmlNode exportIndices(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, List<short> indices)
    {
        var xmlNodeParent = doc.CreateElement(name);
        // Indices are written as triangles of three. The count must be a multiple of 3, or the
        // last loop iteration reads past the end and throws.
        for (var i = 0; i < indices.Count; i += 3)
        {
            var triangleNode = doc.CreateElement("Triangle");
            exportAttribute(exportSettings, doc, triangleNode, "V0", indices[i]);
            exportAttribute(exportSettings, doc, triangleNode, "V1", indices[i + 1]);
            exportAttribute(exportSettings, doc, triangleNode, "V2", indices[i + 2]);
            xmlNodeParent.AppendChild(triangleNode);
        }
        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }

    /// <summary>
    /// Import a list of indices from the XML.
    /// </summary>
    /// <param name="importSettings">import settings.</param>
    /// <param name="parent">The parent node to search in.</param>
    /// <param name="name">The name of the node to search for.</param>
    /// <param name="errorLogger">The error logger.</param>
    /// <returns>The list of indices.</returns>
    public static List<short> importIndices(ExportImportSettings importSettings, XmlNode parent, string name, ImportErrorLogger errorLogger)
    {
        var xmlNodeParent = parent.SelectSingleNode(name);
        if (xmlNodeParent == null)
            return null;

        // Capacity assumes three indices per child node. Missing V0, V1 or V2 attributes are
        // logged and stored as 0.
        var indices = new List<short>(xmlNodeParent.ChildNodes.Count * 3);

        foreach (XmlNode triangleNode in xmlNodeParent.ChildNodes)
        {
            var v0 = 0;
            var v1 = 0;
            var v2 = 0;
            importAttribute(importSettings, triangleNode, "V0", ref v0, errorLogger);
            importAttribute(importSettings, triangleNode, "V1", ref v1, errorLogger);
            importAttribute(importSettings, triangleNode, "V2", ref v2, errorLogger);
            // Values are parsed as int and then cast to short. Anything above 32767 wraps
            // silently, for example 40000 becomes -25536.
            indices.Add((short) v0);
            indices.Add((short) v1);
            indices.Add((short) v2);
        }
        return indices;
    }

    /// <summary>
    /// Exports list of Vectors
    /// </summary>
    /// <param name="exportSettings">Export settings</param>
    /// <param name="doc">The document.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="vecs">vectors</param>
    /// <returns></returns>
    public static XmlNode exportDVec3s(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DVector3[] vecs)
    {
        var xmlNodeParent = doc.CreateElement(name);
        foreach (var p in vecs)
            exportDVec3(exportSettings, doc, xmlNodeParent, "Vector3", p);

        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }

    public static XmlNode exportDVec3(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DVector3 vec)
    {
        var xmlNodeParent = doc.CreateElement(name);

        exportAttribute(exportSettings, doc, xmlNodeParent, "X", vec.X);
        exportAttribute(exportSettings, doc, xmlNodeParent, "Y", vec.Y);
        exportAttribute(exportSettings, doc, xmlNodeParent, "Z", vec.Z);

        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }

    public static DVector3[] importDVec3s(ExportImportSettings importSettings, XmlNode parent, string name, ImportErrorLogger errorLogger)
    {
        var xmlNodeParent = parent.SelectSingleNode(name);
        if (xmlNodeParent == null)
            return null;

        // Sized by every child node, so a non-element child such as a comment is imported as a
        // vector with missing attributes, that is zeros plus logged errors.
        var vecs = new DVector3[xmlNodeParent.ChildNodes.Count];
        var i = 0;
        foreach (XmlNode xmlNode in xmlNodeParent.ChildNodes)
            vecs[i++] = importDVec3(importSettings, xmlNode, errorLogger);

        return vecs;
    }

    public static DVector3 importDVec3(ExportImportSettings importSettings, XmlNode parent, string name, ImportErrorLogger errorLogger)
    {
        // If name is not found, vecNode is null and the import below fails on the null node.
        var vecNode = parent.SelectSingleNode(name);
        return importDVec3(importSettings, vecNode, errorLogger);
    }

    public static DVector3 importDVec3(ExportImportSettings importSettings, XmlNode vecNode, ImportErrorLogger errorLogger)
    {
        DVector3 vec = default;
        // Fields are imported by ref, so a missing attribute leaves that component at 0 and logs
        // an error.
        importAttribute(importSettings, vecNode, "X", ref vec.X, errorLogger);
        importAttribute(importSettings, vecNode, "Y", ref vec.Y, errorLogger);
        importAttribute(importSettings, vecNode, "Z", ref vec.Z, errorLogger);

        return vec;
    }


    public static XmlNode exportDVec2s(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DVector2[] vecs)
    {
        var xmlNodeParent = doc.CreateElement(name);
        // A null array still produces an empty container node, so that import returns an empty
        // array instead of null.
        if (vecs != null)
            foreach (var p in vecs)
                exportDVec2(exportSettings, doc, xmlNodeParent, "Vector2", p);
        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }
    public static XmlNode exportDVec2s(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, System.Collections.Immutable.ImmutableArray<DVector2> vecs)
    {
        var xmlNodeParent = doc.CreateElement(name);
        if (vecs.IsNotDefault())
            foreach (var p in vecs)
                exportDVec2(exportSettings, doc, xmlNodeParent, "Vector2", p);
        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }

    public static XmlNode exportDVec2(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DVector2 vec)
    {
        var xmlNodeParent = doc.CreateElement(name);

        exportAttribute(exportSettings, doc, xmlNodeParent, "X", vec.X);
        exportAttribute(exportSettings, doc, xmlNodeParent, "Y", vec.Y);

        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }
    public static DVector2[] importDVec2s(ExportImportSettings importSettings, XmlNode parent, string name, ImportErrorLogger errorLogger)
    {
        var xmlNodeParent = parent.SelectSingleNode(name);
        if (xmlNodeParent == null)
            return null;

        var vecs = new DVector2[xmlNodeParent.ChildNodes.Count];
        var i = 0;
        foreach (XmlNode xmlNode in xmlNodeParent.ChildNodes)
            vecs[i++] = importDVec2(importSettings, xmlNode, errorLogger);

        return vecs;
    }

    public static DVector2 importDVec2(ExportImportSettings importSettings, XmlNode parent, string name, ImportErrorLogger errorLogger)
    {
        var vecNode = parent.SelectSingleNode(name);
        return importDVec2(importSettings, vecNode, errorLogger);
    }

    public static DVector2 importDVec2(ExportImportSettings importSettings, XmlNode vecNode, ImportErrorLogger errorLogger)
    {
        DVector2 vec = default;
        importAttribute(importSettings, vecNode, "X", ref vec.X, errorLogger);
        importAttribute(importSettings, vecNode, "Y", ref vec.Y, errorLogger);

        return vec;
    }

    public static XmlNode exportDGeometry(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DGeometry geometry)
    {
        var xmlNodeParent = doc.CreateElement(name);

        // The geometry is stored as WKT. The spatial reference is written as a separate attribute
        // only when present, so the reader treats it as optional.
        exportAttribute(exportSettings, doc, xmlNodeParent, "GeometryWKT", GeometryConverter.WktConverter.ToSource(geometry, null));
        if (geometry.SpatRef != null)
            exportAttribute(exportSettings, doc, xmlNodeParent, "SpatRef", geometry.SpatRef.GetSpatRefWkt());

        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }
    public static bool importDGeometry(ExportImportSettings importSettings, XmlNode parent, string name, ref DGeometry geometry, ImportErrorLogger errorLogger)
    {
        var vecNode = parent.SelectSingleNode(name);
        if (vecNode != null)
        {
            geometry = importDGeometry(importSettings, vecNode, errorLogger);
            return true;
        }
        errorLogger?.LogError($"No ChildNode found for '{name}'.");
        return false;
    }

    public static bool importOptionalDGeometry(ExportImportSettings importSettings, XmlNode parent, string name, ref DGeometry geometry, ImportErrorLogger errorLogger)
    {
        var vecNode = parent.SelectSingleNode(name);
        if (vecNode != null)
        {
            geometry = importDGeometry(importSettings, vecNode, errorLogger);
            return true;
        }
        return false;
    }
    public static DGeometry importDGeometry(ExportImportSettings importSettings, XmlNode vecNode, ImportErrorLogger errorLogger)
    {
        string spatRefwkt = null;
        ISpatRef spatRef = null;
        if (importOptionalAttribute(importSettings, vecNode, "SpatRef", ref spatRefwkt, errorLogger))
            spatRef = SpatRefHelpers.CreateFromWkt(spatRefwkt, true);

        string wkt = null;
        importAttribute(importSettings, vecNode, "GeometryWKT", ref wkt, errorLogger);
        return GeometryConverter.WktConverter.FromSource(wkt,  spatRef);
    }

    public static XmlNode exportDEnvelope(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, string name, DEnvelope envelope)
    {
        var xmlNodeParent = doc.CreateElement(name);

        exportAttribute(exportSettings, doc, xmlNodeParent, "XMin", envelope.XMin);
        exportAttribute(exportSettings, doc, xmlNodeParent, "XMax", envelope.XMax);
        exportAttribute(exportSettings, doc, xmlNodeParent, "YMin", envelope.YMin);
        exportAttribute(exportSettings, doc, xmlNodeParent, "YMax", envelope.YMax);
        if (envelope.IsZAware)
        {
            exportAttribute(exportSettings, doc, xmlNodeParent, "ZMin", envelope.ZMin);
            exportAttribute(exportSettings, doc, xmlNodeParent, "ZMax", envelope.ZMax);
        }
        if (envelope.SpatRef != null)
            exportAttribute(exportSettings, doc, xmlNodeParent, "SpatRef", envelope.SpatRef.GetSpatRefWkt());

        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }
    public static bool importDEnvelope(ExportImportSettings importSettings, XmlNode parent, string name, ref DEnvelope envelope, ImportErrorLogger errorLogger)
    {
        var vecNode = parent.SelectSingleNode(name);
        if (vecNode != null)
        {
            envelope = importDEnvelope(importSettings, vecNode, errorLogger);
            return true;
        }
        errorLogger?.LogError($"No ChildNode found for '{name}'.");
        return false;
    }

    public static bool importOptionalDEnvelope(ExportImportSettings importSettings, XmlNode parent, string name, ref DEnvelope envelope, ImportErrorLogger errorLogger)
    {
        var vecNode = parent.SelectSingleNode(name);
        if (vecNode != null)
        {
            envelope = importDEnvelope(importSettings, vecNode, errorLogger);
            return true;
        }
        return false;
    }
    public static DEnvelope importDEnvelope(ExportImportSettings importSettings, XmlNode vecNode, ImportErrorLogger errorLogger)
    {
        Extent extent = default;
        double zMin = 0;
        double zMax = 0;
        var isZAware = false;
        string spatRefwkt = null;
        ISpatRef spatRef = null;
        importAttribute(importSettings, vecNode, "XMin", ref extent.Min.X, errorLogger);
        importAttribute(importSettings, vecNode, "XMax", ref extent.Max.X, errorLogger);
        importAttribute(importSettings, vecNode, "YMin", ref extent.Min.Y, errorLogger);
        importAttribute(importSettings, vecNode, "YMax", ref extent.Max.Y, errorLogger);
        // ZMin marks the envelope as Z-aware, matching export, which writes ZMin and ZMax only for
        // Z-aware envelopes.
        if (importOptionalAttribute(importSettings, vecNode, "ZMin", ref zMin, errorLogger))
        {
            importAttribute(importSettings, vecNode, "ZMax", ref zMax, errorLogger);
            isZAware = true;
        }
        if (importOptionalAttribute(importSettings, vecNode, "SpatRef", ref spatRefwkt, errorLogger))
            spatRef = SpatRefHelpers.CreateFromWkt(spatRefwkt, true);

        return DEnvelope.Create(extent, zMin, zMax, spatRef, isZAware);
    }

    /// <summary>
    /// Import the properties for an object based in an XML node.
    /// </summary>
    /// <param name="importSettings">import settings</param>
    /// <param name="xmlNode">XML node.</param>
    /// <param name="obj">The object.</param>
    /// <param name="errorLogger">The error logger.</param>
    public static void importProperties(ExportImportSettings importSettings, XmlNode xmlNode, object obj, ImportErrorLogger errorLogger)
    {
        var objType = obj.GetType();
        foreach (XmlNode childNode in xmlNode.ChildNodes)
        {
            var propertyName = childNode.Name;
            // A child is either a generic <Property Name="..."> or an element named after the
            // property itself, as exportProperties writes. Unknown names and failed values are
            // skipped, so the remaining properties still import.
            if (childNode.Name != "Property" || importAttribute(importSettings, childNode, "Name", ref propertyName, errorLogger))
            {
                var prop = objType.GetProperty(propertyName);
                if (prop != null)
                {
                    if (TryGetValueFromXml(importSettings, childNode, prop.PropertyType, out var value, errorLogger))
                        try
                        {
                            prop.SetValue(obj, value, null);
                        }
                        catch (Exception e)
                        {
                            errorLogger?.LogException(e, $"Could not set Value of Property '{propertyName}'.");
                        }
                }
            }
        }
    }

    /// <summary>
    /// Export the properties for an object into an XML node.
    /// </summary>
    /// <param name="exportSettings">The export settings.</param>
    /// <param name="doc">The document.</param>
    /// <param name="xmlNode">The XML node.</param>
    /// <param name="obj">The object.</param>
    public static void exportProperties(ExportImportSettings exportSettings, XmlDocument doc, XmlNode xmlNode, object obj)
    {
        var properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (PropertyInfo prop in properties)
        {
            // Only read/write public instance properties are exported, the same set
            // importProperties can set back.
            if (prop.CanWrite && prop.CanRead)
                exportValue(exportSettings, doc, xmlNode, prop.Name, prop.GetValue(obj, null));
        }
    }

    public static long GetExportPropertiesPackSize(object obj, UniqueList<string> packFiles)
    {
        var objType = obj.GetType();
        long result = 0;
        var properties = objType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (PropertyInfo prop in properties)
        {
            if (prop.CanWrite && prop.CanRead)
            {
                // Only properties whose current value implements IXmlExportablePackSize add to the
                // total. Null values count as 0.
                var xmlExportable = prop.GetValue(obj, null) as IXmlExportablePackSize;
                if (xmlExportable != null)
                    result += xmlExportable.GetPackSize(packFiles);
            }
        }

        return result;
    }

    /// <summary>
    /// Create a node.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public static XmlNode createNode(this XmlDocument doc, XmlNode parent, string name)
    {
        var xmlNodeParent = doc.CreateElement(name);
        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }
    /// <summary>
    /// Create a node.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="nameSpace">The namespace.</param>
    public static XmlNode createNode(XmlDocument doc, XmlNode parent, string name, string nameSpace)
    {
        var xmlNodeParent = doc.CreateElement(name, nameSpace);
        parent.AppendChild(xmlNodeParent);
        return xmlNodeParent;
    }

    /// <summary>
    /// Creates or select a node.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public static XmlNode createOrSelectNode(XmlDocument doc, XmlNode parent, string name)
    {
        var resultNode = parent.SelectSingleNode(name);
        if (resultNode == null)
        {
            resultNode = doc.CreateElement(name);
            parent.AppendChild(resultNode);
        }
        return resultNode;
    }

    public static XmlElement CopyElementToName(XmlElement element, string tagName)
    {
        // Attributes and children are deep-cloned within the same document. The copy is not
        // attached to any parent.
        var copyElement = (element.OwnerDocument ?? throw new NullReferenceException()).CreateElement(tagName);
        foreach (XmlAttribute attr in element.Attributes)
            copyElement.SetAttributeNode((XmlAttribute) attr.CloneNode(true));
        foreach (XmlNode child in element.ChildNodes)
            copyElement.AppendChild(child.CloneNode(true));
        return copyElement;
    }
    public static XmlElement ImportElementWithDifferentName(XmlElement element, XmlDocument newDocument, string tagName)
    {
        var copyElement = newDocument.CreateElement(tagName);
        // ImportNode is needed because nodes cannot be appended across documents. The copy is
        // created in newDocument but not attached.
        foreach (XmlAttribute attr in element.Attributes)
            copyElement.SetAttributeNode((XmlAttribute) newDocument.ImportNode(attr, true));
        foreach (XmlNode child in element.ChildNodes)
            copyElement.AppendChild(newDocument.ImportNode(child, true));
        return copyElement;
    }

    public static int deleteNodes(XmlNode node, string str)
    {
        var result = node.SelectNodes(str);
        // Matches are removed before recursing, so the recursion visits only the surviving
        // children. The count includes all matches at every depth.
        var matches = new List<XmlNode>();
        foreach (XmlNode match in result ?? throw new NullReferenceException())
            matches.Add(match);
        foreach (var childToRetire in matches)
            node.RemoveChild(childToRetire);
        var count = matches.Count;
        // The recursion descends into every remaining child, including text nodes, whose
        // SelectNodes returns an empty list.
        foreach (XmlNode child in node.ChildNodes)
            count += deleteNodes(child, str);
        return count;
    }

    /// <summary>
    /// Escape a string for XML.
    /// </summary>
    /// <param name="unescaped">The unescaped.</param>
    /// <returns></returns>
    [Obsolete("Use EncodeXmlConform instead.")]
    public static string XmlEscape(string unescaped)
    {
        var doc = new XmlDocument();
        var node = doc.CreateElement("root");
        node.InnerText = unescaped;
        return node.InnerXml;
    }

    /// <summary>
    /// Create an empty XML document.
    /// </summary>
    /// <returns></returns>
    public static XmlDocument CreateEmptyDoc()
    {
        var xmlDoc = new XmlDocument();
        var docNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        // DocumentElement is null in a new document, so the declaration is appended as the first
        // node.
        xmlDoc.InsertBefore(docNode, xmlDoc.DocumentElement);
        return xmlDoc;
    }

    /// <summary>
    /// Load an XML document from a File.
    /// </summary>
    /// <param name="filePath">The File path.</param>
    /// <returns>The XML document.</returns>
    public static XmlDocument LoadFromFile(string filePath)
    {
        using var stream = FS.OpenFile(filePath);
        // With no resolver, external entities and DTD references are not fetched while loading.
        var doc = new XmlDocument {XmlResolver = null};
        doc.Load(stream.Stream);
        return doc;
    }

    public static XmlDocument LoadFromFile(string filePath, out ExportImportSettings importSettings)
    {
        var doc = LoadFromFile(filePath);
        // The import settings are rooted at the file's directory, so relative references resolve
        // next to the file.
        importSettings = new ExportImportSettings(Path.GetDirectoryName(filePath));
        return doc;
    }

    /// <summary>
    /// Retrieve the XML document from a Stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <returns>The XML document.</returns>
    public static XmlDocument LoadFromStream(Stream stream)
    {
        var doc = new XmlDocument() { XmlResolver = null };
        doc.Load(stream);
        return doc;
    }

    /// <summary>
    /// Read the XML from a string.
    /// </summary>
    /// <param name="xmlString">The xml string for reading.</param>
    /// <returns>The document.</returns>
    public static XmlDocument LoadFromXml(string xmlString)
    {
        var doc = new XmlDocument {XmlResolver = null};
        doc.LoadXml(xmlString);
        return doc;
    }

    /// <summary>
    /// Gets all children with name end from element.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="name">The ending of element name.</param>
    /// <returns></returns>
    public static IList<XElement> GetAllChildren(this XElement element, string name)
    {
        var elements = new List<XElement>();
        foreach (var child in element.Elements())
        {
            // A null or empty name matches every element. Names are matched by suffix and without
            // case, for example "Point" matches "gml:MultiPoint".
            if (string.IsNullOrEmpty(name) || child.Name.LocalName.EndsWith(name, StringComparison.InvariantCultureIgnoreCase))
                elements.Add(child);

            // Descendants are added after their parent, in document order, and all depths are
            // searched.
            elements.AddRange(GetAllChildren(child, name));
        }
        return elements;
    }

    /// <summary>
    /// Gets all childnodes with name from node.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="childName">Name of child.</param>
    /// <returns></returns>
    public static List<XmlNode> GetChildNodes(this XmlNode parent, string childName)
    {
        var childNodes = new List<XmlNode>();
        if (parent == null) return childNodes;
        foreach (XmlNode childNode in parent.ChildNodes)
        {
            if (childNode.Name == childName)
                childNodes.Add(childNode);
        }
        return childNodes;
    }

    /// <summary>
    /// Gets the first node with name from rootNode or its childs.
    /// </summary>
    /// <param name="rootNode">The root node.</param>
    /// <param name="childName">Name of child.</param>
    /// <returns></returns>
    public static XmlNode GetFirstNode(this XmlNode rootNode, string childName)
    {
        if (rootNode == null) return null;

        foreach (XmlNode childNode in rootNode.ChildNodes)
        {
            // The search is depth-first, and a matching descendant is returned before its own
            // matching ancestor child.
            var cmdNode = GetFirstNode(childNode, childName);
            if (cmdNode != null)
                return cmdNode;
            if (childNode.Name == childName)
                return childNode;
        }

        return null;
    }

    /// <summary>
    /// Gets the first child node with name from node.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="childName">Name of child.</param>
    /// <returns></returns>
    public static XmlNode GetFirstChildNode(this XmlNode parent, string childName)
    {
        if (parent == null) return null;

        foreach (XmlNode childNode in parent.ChildNodes)
        {
            if (childNode.Name == childName)
                return childNode;
        }

        return null;
    }

    public static void SaveAsXML(object obj, string filename, bool withoutNamespaces = false)
    {
        var mySerializer = new XmlSerializer(obj.GetType());

        using var stream = FS.CreateFile(filename);
        if (withoutNamespaces)
        {
            var ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops XmlSerializer from adding the
            // default xsi and xsd declarations.
            ns.Add("", "");
            mySerializer.Serialize(stream.Stream, obj, ns);
        }
        else
            mySerializer.Serialize(stream.Stream, obj);
    }

    public static byte[] SaveAsXMLBytes(object obj, bool withoutNamespaces = false)
    {
        var mySerializer = new XmlSerializer(obj.GetType());

        using var stream = new MemoryStream();
        if (withoutNamespaces)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            mySerializer.Serialize(stream, obj, ns);
        }
        else
            mySerializer.Serialize(stream, obj);
        return stream.ToArray();
    }
    /// <summary>
    /// Load an XML file as object from path.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path">Path with seperators /</param>
    /// <returns></returns>
    public static T LoadFromFile<T>(string path, bool withoutNamespaces = false) where T : class
    {
        using var stream = FS.OpenFile(path);
        return LoadFromStream<T>(stream.Stream, withoutNamespaces);
    }

    public static T LoadFromStream<T>(Stream stream, bool withoutNamespaces = false) where T : class
    {
        XmlSerializer ser;
        if (withoutNamespaces)
        {
            // An empty default namespace must be used when the file was written with
            // withoutNamespaces; otherwise the root element fails to match.
            ser = new XmlSerializer(typeof(T), string.Empty);
        }
        else
        {
            ser = new XmlSerializer(typeof(T));
        }
        // The result is cast with "as", so a root of an unrelated type gives null rather than
        // throwing.
        return ser.Deserialize(stream) as T;
    }

    public static T LoadFromXml<T>(string xml, bool withoutNamespaces = false) where T : class
    {
        XmlSerializer ser;
        if (withoutNamespaces)
        {
            ser = new XmlSerializer(typeof(T), string.Empty);
        }
        else
        {
            ser = new XmlSerializer(typeof(T));
        }
        return ser.Deserialize(new StringReader(xml)) as T;
    }

    /// <summary>
    /// Read string values from a tag.
    /// </summary>
    /// <param name="xmlstring">The XML string.</param>
    /// <param name="tag">The tag.</param>
    /// <returns>List of retrieved values.</returns>
    public static UniqueList<string> GetStringValuesFromTag(string xmlstring, string tag)
    {
        var values = new UniqueList<string>();
        var tagStartpos = 0;
        var start = xmlstring.IndexOf("<" + tag + ">", tagStartpos);

        while (start > -1)
        {

            // Skips "<" + tag + ">", i.e. tag.Length + 2 characters, so the value starts right
            // after the opening tag. For tag "Id" and "<Id>42</Id>" at index 0, the value starts
            // at 4 and runs up to the next '<' at 6, giving "42". Nested markup is not read: the
            // value always ends at the first '<', whatever that is.
            tagStartpos = start + tag.Length + 2;
            // If no '<' follows, tagEndPos is -1 and the range below throws; callers must pass
            // text where every opening tag is followed by another tag.
            var tagEndPos = xmlstring.IndexOf('<', tagStartpos);
            var value = xmlstring[tagStartpos..tagEndPos];

            values.Add(value);

            // The search resumes at the end of the value, so an opening tag is never matched
            // twice. Duplicate values collapse in the UniqueList.
            start = xmlstring.IndexOf("<" + tag + ">", tagEndPos);
        }
        return values;
    }
    /// <summary>
    /// Sets an xml conform value for a string.
    /// If a string contains invald escape characters for an xml file (&lt;) it will convert it to an conform string (&amp;lt;) that it can be saved into an xml file.
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string EncodeXmlConform(string str)
    {
        if (str == null) return null;
        var doc = new XmlDocument();
        var node = doc.CreateElement("convert");
        node.InnerText = str;
        // Setting InnerText and reading InnerXml escapes markup characters, for example "<"
        // becomes "&lt;".
        return node.InnerXml;
    }
}
