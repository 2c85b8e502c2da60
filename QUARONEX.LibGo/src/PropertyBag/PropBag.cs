/*
 * Collects named property specs from reflected objects, data rows or free values into one bag and
 * presents them through ICustomTypeDescriptor, so a property grid sees each spec as a property of
 * the bag. Specs are keyed by name, and adding a name again replaces the earlier spec.
 * PropBagChangedEvent reports changes; a nesting suspend counter, also held during spec edit
 * sessions, defers it and collapses it into one event. Values move to and from XML and other bags
 * by name, skipping read-only specs and those marked not exportable or not importable. Category
 * priorities and PropertyAfter entries shape category sorting and descriptor order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.PropertyBag;

public sealed partial class PropBag : ICustomTypeDescriptor
{
    #region private Fields
    /// <summary>
    /// Element that wraps exported values; the importer looks for it when hasParentNode is set and
    /// reads the root itself when it is absent.
    /// </summary>
    public const string PropertiesNodeName = "Properties";
    public const string CategoryKeyMisc = "Misc";

    private int suspended = 0;
    /// <summary>
    /// Set by OnPropBagChanged while suspended, so the outermost resume raises one deferred event;
    /// cleared only when the first level of suspension begins.
    /// </summary>
    private bool propBagChangedWhileSuspended = false;

    /// <summary>
    /// Shared, mutable list of category names; SetDefaultCategoryPriorities can turn a list like
    /// this into priorities, with earlier names getting higher numbers.
    /// </summary>
    public static List<string> Categories = ["General","GPS","StatusBar","Project","Source","CaseSensitive","DefinitionQuery","Extent","Geometry","Filter","Lighting Direction",
        "Lighting","3D Lighting","3D Viewer","Model","Editing","Selection","ScaleRange","ReferenceScale","MapScale","BandMapping","Viewshed","Sky Plot","Symbology","Labeling","3D Height Mode","3D Extrusion Mode",
        "Symbology3D","Labeling3D","Shadows/View Obstruction","3D Surface","Surface Settings","Common DEM Texture","Common DEM Settings","Text","CrossSection","Handling","Raster Settings","Proxy","CacheSettings","Anaglyph",
        "Viewsheds","Scalebar","LabelingSettings","Show Attributes","Predefined Attributes","AttributeTable","Brush","CenterLine","Classes","Directories","Moving","MultiProfileSettings","Sketch","Smoothing","Snapping",
        "Tracing","Halo","Tolerances","GraphicsSymbology","Adjustments","Catalog","CoordinateGrid","DEM Editing","FeatureAttribute","FlightLine","GCO","GCP","Grid","GridLabeling","Image","LegendLayout","MapControl","Multimedia",
        "Origin","Photos","RPC","Scaling","Search","Steps","TimeLine","TMS Caching","ViewAngles","WMS Rendering","Stereoscopic View","HUD Visual Hints","Horizontal Plane","Streaming","Clipping","OnScreenInfo"];

    /// <summary>
    /// Case-insensitive priorities per category key, used by every bag built without its own
    /// dictionary; bags keep the reference, so later additions here reach them too.
    /// </summary>
    public static readonly ConcurrentDictionary<string, ushort> DefaultCategoryPriorities = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Assigns priorities in reverse list order, so the first name gets the highest number: for
    /// ["A","B","C"] with startPrio 0, C gets 0, B gets 1 and A gets 2. Names pass through
    /// ToCategoryKey first, e.g. "3D Lighting" becomes "3D_Lighting". TryAdd keeps a priority
    /// already present, yet the counter still advances for that name.
    /// </summary>
    public static void SetDefaultCategoryPriorities(List<string> categories, ushort startPrio = 0)
    {
        foreach (var categoryKey in categories.Select(APropSpec.ToCategoryKey).Reverse())
            DefaultCategoryPriorities.TryAdd(categoryKey!, startPrio++);
    }

    private readonly ConcurrentDictionary<string, ushort> categoryPriorities;

    #endregion

    #region public Fields

    /// <summary>
    /// Specs keyed by name; the order of Values is the descriptor order unless PropertyAfter
    /// entries change it.
    /// </summary>
    private OrderedListDictionary<string, APropSpec> propSpecs = new();
    private string mainCat = CategoryKeyMisc;
    private string? defaultProperty = null;
    /// <summary>
    /// Maps a moved property name to the name it should follow; null until MovePropertyAfter is
    /// first called and only read when descriptors are built.
    /// </summary>
    private Dictionary<string,string>? propertyAfter = null;

    #endregion

    #region construction
    public PropBag()
    {
        categoryPriorities = DefaultCategoryPriorities;
    }

    public PropBag(ConcurrentDictionary<string, ushort>? categoryPriorities)
    {
        this.categoryPriorities = categoryPriorities ?? DefaultCategoryPriorities;
    }

    public bool IsSuspended => suspended > 0;

    /// <summary>
    /// Calls nest and must be paired with ResumePropBagChanges; only the outermost call clears the
    /// pending flag. Example: suspend, suspend, two changes, resume, resume raises exactly one
    /// event, at the last resume.
    /// </summary>
    public void SuspendPropBagChanges()
    {
        suspended++;

        if (suspended == 1)
            propBagChangedWhileSuspended = false;
    }


    /// <summary>
    /// The deferred event fires only when the depth returns to zero and a change was recorded
    /// meanwhile. A surplus call that drives the depth below zero is logged with a stack trace and
    /// the depth is set back to zero.
    /// </summary>
    public void ResumePropBagChanges()
    {
        suspended--;

        if (suspended == 0)
        {
            if (propBagChangedWhileSuspended)
            {
                OnPropBagChanged();
            }
        }
        else if (suspended < 0)
        {
            try
            {
                throw new Exception("PropBag ResumePropBagChanges was called too many times.");
            }
            catch (Exception exc)
            {
                GlobalLog.LogError(exc, "ResumePropBagChanges failed");
            }
            suspended = 0;
        }
    }
    #endregion

    #region get-set properties

    /// <summary>
    /// Unknown keys give 0, which GetCategoryString treats as no tab prefix; lookups are
    /// case-insensitive only when the shared default dictionary is in use.
    /// </summary>
    public ushort GetCategoryPriority(string categoryKey)
    {
        if (categoryPriorities.TryGetValue(categoryKey, out ushort priority))
            return priority;
        return 0;
    }


    public OrderedListDictionary<string, APropSpec> PropSpecs => propSpecs;

    /// <summary>
    /// Moves every spec still in the old main category to the new one, each raising a bag change
    /// through its Category setter; specs added later without a category of their own also take the
    /// new value.
    /// </summary>
    public string MainCat
    {
        get => mainCat;
        set
        {
            if (mainCat == value) return;
            foreach (var APropSpec in propSpecs.Values)
            {
                if (APropSpec.Category == mainCat)
                    APropSpec.Category = value;
            }
            mainCat = value;
        }
    }

    public string? DefaultProperty { get => defaultProperty; set => defaultProperty = value; }

    #endregion

    #region indexers
    public APropSpec this[string key]
    {
        get
        {
            propSpecs.TryGetValue(key, out var APropSpec);
            if (APropSpec == null)
                throw new KeyNotFoundException("Invalid Property Key: " + key);
            return APropSpec;
        }
    }

    public APropSpec? getSpecIfAvailable(string key)
    {
        return propSpecs.TryGetValue(key, out var APropSpec) ? APropSpec : null;
    }
    #endregion

    #region add and remove Properties
    public void addProperties(IProperties obj, string defaultCat, Attribute[] filter, bool setDefaultValues, bool setNotImportableExportable = false)
    {
        addProperties(obj, obj, defaultCat, filter, setDefaultValues, setNotImportableExportable);
    }

    /// <summary>
    /// obj is its own change handler; no default values are captured.
    /// </summary>
    public void addProperties(IProperties obj, string? defaultCat, params Attribute[] filter)
    {
        addProperties(obj, obj, defaultCat, filter, false);
    }

    /// <summary>
    /// Without a filter every public property of obj is added; no default values are captured.
    /// </summary>
    public void addProperties(object obj, IProperties? propItem, string? defaultCat, params Attribute[] filter)
    {
        addProperties(obj, propItem, defaultCat, filter, false);
    }

    /// <summary>
    /// Wraps each property TypeDescriptor reports for the runtime type of obj and matching the
    /// filter attributes in a PropSpec; obj supplies the values and propItem receives edit
    /// notifications. A null defaultCat means the main category. No bag change event is raised
    /// here.
    /// </summary>
    public void addProperties(object obj, IProperties? propItem, string? defaultCat, Attribute[] filter, bool setDefaultValues, bool setNotImportableExportable = false)
    {
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj.GetType(), filter);

        if (defaultCat == null)
            defaultCat = mainCat;

        // Add Properties
        foreach (PropertyDescriptor prop in properties)
        {
            addProperty(new PropSpec(this, obj, propItem, defaultCat, prop, setDefaultValues, setNotImportableExportable));
        }
    }

    /// <summary>
    /// Matches specs by reference on Component: a PropSpecVal is its own component, a
    /// PropSpecDataRow uses its DataRow. Names are gathered into an array before removing, so the
    /// removal loop does not modify propSpecs while the query still reads it; the event fires only
    /// if something was removed.
    /// </summary>
    public void removeProperties(object obj)
    {
        string[] oldKeys = propSpecs.Values.Where(p => p.Component == obj).Select(p => p.Name).ToArray();

        if (0 != oldKeys.Length)
        {
            foreach (string oldKey in oldKeys)
                propSpecs.Remove(oldKey);

            OnPropBagChanged();
        }
    }

    public void addProperty(APropSpec propSpec)
    {
        // when adding the same key twice, override old Value
        propSpecs[propSpec.Name] = propSpec;
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void checkPropAlreadyExists(string name)
    {
        if (propSpecs.ContainsKey(name))
        {
            GlobalLog.LogError(LoggingStackTrace.Create(), $"Property '{name}' already exists.");
        }
    }

    /// <summary>
    /// Adds one PropSpecDataRow per column, matched by ordinal; a null exclude or read-only list
    /// counts as empty, and a column is read-only when listed or when the DataColumn itself is
    /// read-only.
    /// </summary>
    public void addPropertiesFromDataRow(IProperties propItem, string defaultCat, DataRow dataRow, 
                                                List<int> readOnlyColumns, List<int> excludeColumns)
    {
        foreach (DataColumn dataColumn in dataRow.Table.Columns)
        {
            if (null == excludeColumns || !excludeColumns.Contains(dataColumn.Ordinal))
            {
                bool readOnly = (null != readOnlyColumns && readOnlyColumns.Contains(dataColumn.Ordinal))
                    || dataColumn.ReadOnly;
                addPropertyFromDataRow(propItem, dataRow, dataColumn, defaultCat, readOnly, false);
            }
        }
    }

    public PropSpecDataRow addPropertyFromDataRow(IProperties propItem, DataRow dataRow, DataColumn dataColumn,
                                                                        string defaultCat, bool readOnly, bool useDefaultVal)
    {
        var ret = new PropSpecDataRow(this, propItem, dataRow, dataColumn, defaultCat, readOnly, useDefaultVal);
        addProperty(ret);
        return ret;
    }

    /// <summary>
    /// A null category falls back to the main category; the spec stores the value itself and drops
    /// it to null when it is not an instance of type.
    /// </summary>
    public PropSpecVal addProperty(IProperties propItem, string name, string displayName, string category, Type type,
        object? value, bool readOnly, bool useDefaultVal, object? defaultValue)
    {
        if (category == null)
            category = mainCat;
        var ret = new PropSpecVal(this, propItem, name, displayName, category, type, value, readOnly, useDefaultVal, defaultValue);
        addProperty(ret);
        return ret;
    }
    
    public PropSpecVal addProperty(IProperties? propItem, string name, string? displayName, string? category, string? categoryKey, Type type,
        object? value, bool readOnly, bool useDefaultVal = false, object? defaultValue = null)
    {
        if (category == null)
            category = mainCat;
        var ret = new PropSpecVal(this, propItem, name, displayName!, category, categoryKey, type, value, readOnly, useDefaultVal, defaultValue);
        addProperty(ret);
        return ret;
    }
    #endregion add and remove Properties

    #region Localize
    /// <summary>
    /// Suspends change events so changes made while localizing each spec collapse into at most one
    /// event; the finally block keeps the suspend depth balanced if a localizer throws.
    /// </summary>
    public void Localize(ILocalizedProperties? locProps)
    {
        if (null != locProps)
        {
            SuspendPropBagChanges();
            try
            {
                UniqueList<string> notFound = new UniqueList<string>();
                foreach (var APropSpec in propSpecs.Values)
                {
                    locProps.Localize(APropSpec, notFound);
                }
            }
            finally
            {
                ResumePropBagChanges();
            }
        }
    }
    #endregion Localize

    #region Reset and import/export
    /// <summary>
    /// Each spec resets only when it has a default, is writable and differs from that default,
    /// passing through its edit notifications; the bag event is then raised once even if nothing
    /// was reset.
    /// </summary>
    public void ResetAll()
    {
        foreach (APropSpec APropSpec in propSpecs.Values)
        {
            APropSpec.ResetValue();
        }
        OnPropBagChanged();
    }

    public void ExportPropertiesToXml(ExportImportSettings exportSettings, XmlDocument doc, XmlNode myRoot, bool createParentNode= true)
    {
        ExportPropertiesToXml(exportSettings, doc, myRoot, createParentNode, null);
    }

    /// <summary>
    /// With createParentNode the values go into a new Properties element under myRoot, otherwise
    /// straight under myRoot, matching an import with hasParentNode false. Read-only specs and
    /// those with NotExportableAttribute are skipped before the filter is asked; each value is
    /// written under the spec name.
    /// </summary>
    public void ExportPropertiesToXml(ExportImportSettings exportSettings, XmlDocument doc, XmlNode myRoot,
                            bool createParentNode, Predicate<APropSpec>? filter)
    {
        XmlNode parNode;
        if (createParentNode)
        {
            parNode = doc.CreateElement(PropertiesNodeName);
            myRoot.AppendChild(parNode);
        }
        else
            parNode = myRoot;

        var notExportableType = typeof(NotExportableAttribute);

        foreach (APropSpec APropSpec in propSpecs.Values)
        {
            if (!APropSpec.IsReadOnly && !APropSpec.ContainsAttribute(notExportableType))
            {
                if (filter == null || filter.Invoke(APropSpec))
                {
                    XmlHelper.exportValue(exportSettings, doc, parNode, APropSpec.Name, APropSpec.Value);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same selection as ExportPropertiesToXml but counts only values implementing
    /// IXmlExportablePackSize; any other value adds nothing. packedFiles is handed to each counted
    /// value.
    /// </summary>
    public long GetPackSize(UniqueList<string> packedFiles, Predicate<APropSpec>? filter = null)
    {
        long sum = 0;
        var notExportableType = typeof(NotExportableAttribute);

        foreach (APropSpec APropSpec in propSpecs.Values)
        {
            if (!APropSpec.IsReadOnly && !APropSpec.ContainsAttribute(notExportableType))
            {
                if (filter == null || filter.Invoke(APropSpec))
                {
                    if (APropSpec.Value is IXmlExportablePackSize packable)
                    {
                        sum += packable.GetPackSize(packedFiles);
                    }
                }
            }
        }
        return sum;
    }

    /// <summary>
    /// Reads the child elements of the Properties node, or of myRoot in the older layout, and
    /// matches each to a spec by name; a generic Property element takes its name from its Name
    /// attribute and is skipped if that cannot be read. Unknown names, read-only specs, specs with
    /// NotImportableAttribute and values XmlHelper cannot convert are ignored. Failures are logged
    /// per element and the loop goes on to the next one.
    /// </summary>
    public void ImportPropertiesFromXml(ExportImportSettings importSettings, XmlNode myRoot, ImportErrorLogger? errorLogger, 
                bool hasParentNode = true, Predicate<APropSpec>? filter = null, LoadPropFlag flags = LoadPropFlag.None,
                bool allowNoAttribute = false)
    {
        if (myRoot == null)
            return;
        var notImportableType = typeof(NotImportableAttribute);

        XmlNode loadNode = myRoot;
        bool oldFormat = false;
        // If no Properties child exists, the data is read from myRoot itself as the older layout.
        // In that layout only generic Property elements with a Name attribute are accepted, unless
        // allowNoAttribute also lets elements named after the property in.
        if (hasParentNode)
        {
            loadNode = myRoot.SelectSingleNode(PropertiesNodeName)!;
            if (loadNode == null)
            {
                oldFormat = true;
                loadNode = myRoot;
            }
        }

        foreach (XmlNode node in loadNode.ChildNodes)
        {
            try
            {
                var key = node.Name;
                if (key == "Property")
                {
                    if (!XmlHelper.importAttribute(importSettings, node, "Name", ref key, errorLogger))
                        continue;
                }
                else if (oldFormat && !allowNoAttribute)
                    continue;

                //Get Propertety Spec
                if (propSpecs.TryGetValue(key, out var aPropSpec) && !aPropSpec.IsReadOnly
                                && !aPropSpec.ContainsAttribute(notImportableType))
                {
                    if (filter == null || filter.Invoke(aPropSpec))
                    {
                        //Import Value
                        if (XmlHelper.TryGetValueFromXml(importSettings, node, aPropSpec.PropertyType, out object? val, errorLogger))
                        {
                            try
                            {
                                aPropSpec.Value = val;
                                // SetLocked makes the spec read-only after the value is set, so
                                // later imports and exports skip it; SetDefault replaces the
                                // default only for specs that already have one.
                                if ((flags & LoadPropFlag.SetLocked) != 0)
                                    aPropSpec.IsReadOnly = true;
                                if ((flags & LoadPropFlag.SetDefault) != 0 && aPropSpec.HasDefaultValue)
                                    aPropSpec.DefaultValue = aPropSpec.Value;
                            }
                            catch (Exception e)
                            {
                                errorLogger?.LogException(e, $"Could not set Value of Property '{key}'.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorLogger?.LogException(e, "Exception while importing Properties.");
            }
        }
    }

    /// <summary>
    /// A value moves only when the source spec is writable, passes the filter and lacks
    /// NotExportableAttribute, and a writable target of the same name exists. The target Value
    /// setter is used directly, so no edit notifications or bag events are raised.
    /// </summary>
    public void CopyValuesTo(PropBag otherPropBag, Predicate<APropSpec>? filter)
    {
        foreach (APropSpec propSpec in propSpecs.Values)
        {
            if (!propSpec.IsReadOnly)
            {
                if (filter == null || filter.Invoke(propSpec))
                {
                    if (!propSpec.Attributes.Contains(new NotExportableAttribute())
                        && otherPropBag.propSpecs.TryGetValue(propSpec.Name, out var otherSpec)
                        && !otherSpec.IsReadOnly)
                    {
                        otherSpec.Value = propSpec.Value;
                    }
                }
            }
        }
    }
    #endregion

    #region Event
    public delegate void PropBagChangedEventHandler(PropBag propBag);
    public event PropBagChangedEventHandler? PropBagChangedEvent;

    /// <summary>
    /// Raises PropBagChangedEvent at once when not suspended; otherwise only records the change for
    /// ResumePropBagChanges to report.
    /// </summary>
    public void OnPropBagChanged()
    {
        if (suspended == 0)
        {
            PropBagChangedEvent?.Invoke(this);
        }
        else
        {
            propBagChangedWhileSuspended = true;
        }
    }

    public delegate void PropertyEditModeChangedEventHandler(APropSpec propSpec);
    public event PropertyEditModeChangedEventHandler? PropertyEditingStarted;
    public event PropertyEditModeChangedEventHandler? PropertyEditingFinished;
    public event Action<APropSpec>? PropertyEdited;

    private void OnPropertyEdited(APropSpec aPropSpec)
    {
        PropertyEdited?.Invoke(aPropSpec);
    }

    /// <summary>
    /// One flag for the whole bag, set when any spec's edit session starts and cleared when one
    /// finishes.
    /// </summary>
    public bool EditInProgress { get; private set; } = false;

    /// <summary>
    /// Called by a spec when its edit depth goes from 0 to 1; the suspension makes changes during
    /// the session reach PropBagChangedEvent once, at its end.
    /// </summary>
    private void EditingStarted(APropSpec spec)
    {
        EditInProgress = true;
        SuspendPropBagChanges();
        PropertyEditingStarted?.Invoke(spec);
    }

    /// <summary>
    /// Resumes before raising PropertyEditingFinished, so a deferred PropBagChangedEvent reaches
    /// its handlers before the finished handlers run.
    /// </summary>
    private void EditingFinished(APropSpec spec)
    {
        EditInProgress = false;
        ResumePropBagChanges();
        PropertyEditingFinished?.Invoke(spec);
    }
    #endregion Event

    /// <summary>
    /// Builds a detached snapshot: a new bag sharing this bag's priority dictionary and a copy of
    /// the PropertyAfter map, with one read-only PropSpecVal per browsable spec holding the value
    /// read now, no default and no IProperties item. Other attributes, such as converters, are not
    /// carried over.
    /// </summary>
    public PropBag GetReadonlyCopy()
    {
        PropBag newPB = new(categoryPriorities)
        {
            mainCat = mainCat,
            defaultProperty = defaultProperty,
            propertyAfter = propertyAfter?.ToDictionary(d => d.Key, d => d.Value),
        };
        foreach (var propSpec in propSpecs.Values)
        {
            if (propSpec.Browsable)
            {
                newPB.addProperty(null, propSpec.Name, propSpec.DisplayName, propSpec.Category, propSpec.CategoryKey,
                    propSpec.PropertyType, propSpec.Value, true, false, null);
            }
        }
        return newPB;
    }
    
    #region ICustomTypeDescriptor Members

    /// <summary>
    /// Class-level metadata comes from TypeDescriptor with custom descriptors bypassed, so only the
    /// bag's own type information is returned; the property list is built from the specs instead.
    /// </summary>
    AttributeCollection ICustomTypeDescriptor.GetAttributes()
    {
        return TypeDescriptor.GetAttributes(this, true);
    }

    string ICustomTypeDescriptor.GetClassName()
    {
        return TypeDescriptor.GetClassName(this, true)!;
    }

    string ICustomTypeDescriptor.GetComponentName()
    {
        return TypeDescriptor.GetComponentName(this, true)!;
    }

    [return: MaybeNull]
    System.ComponentModel.TypeConverter ICustomTypeDescriptor.GetConverter()
    {
        return TypeDescriptor.GetConverter(this, true);
    }

    [return: MaybeNull]
    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
    {
        return TypeDescriptor.GetDefaultEvent(this, true);
    }

    PropertyDescriptor? ICustomTypeDescriptor.GetDefaultProperty()
    {
        if (defaultProperty == null)
            return null;
        propSpecs.TryGetValue(defaultProperty, out var aPropSpec);
        return aPropSpec?.getDescriptor();
    }

    [return: MaybeNull]
    object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
    {
        return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    [return: MaybeNull]
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
        return TypeDescriptor.GetEvents(this, true);
    }

    [return: MaybeNull]
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[]? attributes)
    {
        return TypeDescriptor.GetEvents(this, attributes, true);
    }

    [return: MaybeNull]
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
        return ((ICustomTypeDescriptor)this).GetProperties(null);
    }

    /// <summary>
    /// Returns one descriptor per spec in propSpecs order, reordered by the PropertyAfter map. Its
    /// entries are inverted into anchor to followers, and entries whose names are not both present
    /// are logged and dropped. The first pass places every spec that is not itself moved, each
    /// followed depth-first by its followers; the second places what is left, logged as circular.
    /// Example: specs A, B, C with A after C give B, C, A.
    /// </summary>
    [return: MaybeNull]
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[]? attributes)
    {
        // Create Property Descriptors
        var propDescr = new PropertyDescriptor[propSpecs.Count];

        if (propertyAfter != null)
        {
            Dictionary<string,List<APropSpec>> propertyAfterInverted = new();

            foreach (var kv in propertyAfter)
            {
                if (propSpecs.TryGetValue(kv.Key, out var propSpec1) && propSpecs.ContainsKey(kv.Value))
                {
                    if (!propertyAfterInverted.TryGetValue(kv.Value, out var list))
                    {
                        list = new(1);
                        propertyAfterInverted.Add(kv.Value, list);
                    }
                    list.Add(propSpec1);
                }
                else
                    GlobalLog.LogWarning($"Invalid PropertyAfter Value '{kv.Key}' '{kv.Value}'.");
            }

            UniqueList<string> addedProps = new();

            int i = 0;
            foreach (APropSpec propSpec in propSpecs.Values)
            {
                if (!propertyAfter.ContainsKey(propSpec.Name) && !addedProps.Contains(propSpec.Name))
                    addPropSpec(propSpec, propDescr, ref i, propertyAfterInverted, addedProps);
            }
            // Specs left here are in a cycle or had their entry dropped: with A after B and B
            // after A, A is placed now and B follows it. Each spec is placed once, so propDescr is
            // filled exactly.
            foreach (APropSpec propSpec in propSpecs.Values)
            {
                if (!addedProps.Contains(propSpec.Name))
                {
                    GlobalLog.LogWarning("Circular PropertyAfter Depencency with '" + propSpec.Name + "'.");
                    addPropSpec(propSpec, propDescr, ref i, propertyAfterInverted, addedProps);
                }
            }
        }
        else
        {
            int i = 0;
            foreach (APropSpec propSpec in propSpecs.Values)
            {
                propDescr[i++] = propSpec.getDescriptor();
            }
        }

        return new PropertyDescriptorCollection(propDescr);
    }
    
    /// <summary>
    /// Writes the spec's descriptor at index i, marks it placed, then places each follower not yet
    /// placed right after it, recursively, so chains of followers stay together.
    /// </summary>
    private static void addPropSpec(APropSpec spec, PropertyDescriptor[] propDescr, ref int i, Dictionary<string,List<APropSpec>> dict, UniqueList<string> addedProps)
    {
        propDescr[i++] = spec.getDescriptor();
        addedProps.Add(spec.Name);

        if (dict.TryGetValue(spec.Name, out var list))
        {
            foreach (var nextSpec in list)
            {
                if (!addedProps.Contains(nextSpec.Name))
                    addPropSpec(nextSpec, propDescr, ref i, dict, addedProps);
            }
        }
    }

    /// <summary>
    /// Names are checked only when descriptors are built; Dictionary.Add throws if the moved name
    /// already has an anchor, so each property can follow only one other.
    /// </summary>
    public void MovePropertyAfter(string movedPropertyName, string otherPropertyName)
    {
        if (propertyAfter == null)
            propertyAfter = new();
        propertyAfter.Add(movedPropertyName, otherPropertyName);
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void checkInvalidProperty(string propertyName)
    {
        if (!propSpecs.ContainsKey(propertyName))
            GlobalLog.LogError($"MovePropertyAfter: Invalid Property '{propertyName}'");
    }

    [return: MaybeNull]
    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor? pd)
    {
        return this;
    }
    #endregion
}
