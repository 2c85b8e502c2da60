/*
 * Defines the spec types a PropBag holds and the descriptor it hands out for each. APropSpec keeps
 * the shared metadata, attributes and edit-session state, while its subclasses decide where the
 * value lives: a reflected property of an object, the same with replaced values passed to a
 * Disposables collection, the spec itself, or a DataRow cell. PropSpecDescriptor.SetValue runs
 * Editing, the Value setter and Edited, which notify the IProperties item and the bag. Metadata
 * setters call attributesChanged, which drops the cached descriptor and raises the bag change,
 * deferred while the bag is suspended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.PropertyBag.TypeConverter;

namespace QUARONEX.LibGo.PropertyBag;

public sealed partial class PropBag
{
    #region public PropSpec : APropSpec
    /// <summary>
    /// Reads and writes a public property of a live object by reflection.
    /// </summary>
    public sealed class PropSpec : APropSpec
    {
        private readonly PropertyInfo info;
        public override object Component { get; }

        /// <summary>
        /// The category starts as the bag's MainCat, a non-empty mainCat argument overrides it, and
        /// a CategoryAttribute among the descriptor's attributes, added last, wins over both. With
        /// setDefaultValue, the current property value becomes the default only for writable
        /// properties carrying neither DefaultValueAttribute nor DoNotSetDefaultValueAttribute; a
        /// DefaultValueAttribute sets the default in the loop instead.
        /// </summary>
        public PropSpec(PropBag propBag, object item, IProperties? propItem, string mainCat,
            PropertyDescriptor descr, bool setDefaultValue, bool setNotImportableExportable)
            : base(propBag, propItem, descr.Name, descr.PropertyType)
        {
            Component = item;
            info = item.GetType().GetProperty(descr.Name)!;
            // Read-only here means there is no setter; a ReadOnlyAttribute only sets the user
            // read-only flag, through the attribute loop.
            isReadOnly = !info.CanWrite;

            if (!string.IsNullOrEmpty(mainCat))
            {
                category = mainCat;
                categoryKey = ToCategoryKey(category);
            }

            if (setDefaultValue && !descr.IsReadOnly
                && null == descr.Attributes[typeof(DefaultValueAttribute)]
                && null == descr.Attributes[typeof(DoNotSetDefaultValueAttribute)])
            {
                hasDefaultValue = true;
                defaultValue = info.GetValue(item, null);
            }
            

            // Added before the descriptor's attributes, which the loop adds afterwards and which
            // replace any attribute of the same type.
            if (setNotImportableExportable)
            {
                addAttribute(new NotExportableAttribute());
                addAttribute(new NotImportableAttribute());
            }

            foreach (Attribute attr in descr.Attributes)
            {
                addAttribute(attr);
            }
        }

        public override object Value
        {
            get
            {
                return info.GetValue(Component, null)!;
            }
            // Writes without edit notifications or bag events; PropSpecDescriptor.SetValue and
            // ResetValue wrap the write in Editing and Edited.
            set
            {
                info.SetValue(Component, value, null);
            }
        }
    }
    #endregion public PropSpec : APropSpec

    #region public DisposingPropSpec : APropSpec
    /// <summary>
    /// Like PropSpec, but each replaced value is handed to a Disposables collection; it never
    /// captures a default from the current value.
    /// </summary>
    public sealed class DisposingPropSpec : APropSpec
    {
        private readonly PropertyInfo info;
        private readonly Disposables disposables;
        public override object Component { get; }

        public DisposingPropSpec(PropBag propBag, object item, IProperties? propItem, string mainCat,
            PropertyDescriptor descr, Disposables disposables)
            : base(propBag, propItem, descr.Name, descr.PropertyType)
        {
            Component = item;
            info = item.GetType().GetProperty(descr.Name)!;
            this.disposables = disposables;
            isReadOnly = !info.CanWrite;

            if (!string.IsNullOrEmpty(mainCat))
            {
                category = mainCat;
                categoryKey = ToCategoryKey(category);
            }

            foreach (Attribute attr in descr.Attributes)
            {
                addAttribute(attr);
            }
        }

        public override object Value
        {
            get
            {
                return info.GetValue(Component, null)!;
            }
            set
            {
                // The old value must be read before SetValue overwrites it, so Replace gets both
                // the old and the new value.
                object oldVal = Value;
                info.SetValue(Component, value, null);
                disposables.Replace(oldVal, value);
            }
        }
    }
    #endregion public DisposingPropSpec : APropSpec

    #region public PropSpecVal : APropSpec
    /// <summary>
    /// Keeps the value in the spec itself; the spec is also its own Component, so removeProperties
    /// finds it only when given the spec.
    /// </summary>
    public sealed class PropSpecVal : APropSpec
    {
        public override object Component => this;

        public override object? Value { get; set; }

        public PropSpecVal(PropBag propBag, IProperties? propItem, string name, string displayName, string category, Type type,
            object? value, bool readOnly, bool useDefaultVal, object? defaultVal)
            : this(propBag, propItem, name, displayName, category, null, type, value, readOnly, useDefaultVal, defaultVal)
        { }

        /// <summary>
        /// A non-empty category sets both category and key; a non-empty categoryKey then replaces
        /// only the key, normalised. Example: category "3D Lighting" alone gives key "3D_Lighting",
        /// while adding categoryKey "Lighting" keeps that display text with key "Lighting". A
        /// default that is not an instance of type is stored as null but still counts as a default.
        /// </summary>
        public PropSpecVal(PropBag propBag, IProperties? propItem, string name, string displayName, string category, string? categoryKey, Type type,
            object? value, bool readOnly, bool useDefaultVal, object? defaultVal)
            : base(propBag, propItem, name, type)
        {
            if (!string.IsNullOrEmpty(displayName))
                this.displayName = displayName;

            if (!string.IsNullOrEmpty(category))
            {
                this.category = category;
                this.categoryKey = ToCategoryKey(this.category);
            }

            if (!string.IsNullOrEmpty(categoryKey))
                this.categoryKey = ToCategoryKey(categoryKey);

            isReadOnly = readOnly;
            if (useDefaultVal)
            {
                if (defaultVal != null && !type.IsInstanceOfType(defaultVal))
                    defaultVal = null;
                hasDefaultValue = true;
                defaultValue = defaultVal;
            }

            // A value of the wrong type becomes null: for type double, a boxed int 5 is not an
            // instance of double, so Value starts as null.
            if (value != null && !type.IsInstanceOfType(value))
                value = null;
            Value = value;
        }
    }
    #endregion public PropSpecVal : APropSpec

    #region PropSpecDataRow : APropSpec
    /// <summary>
    /// Binds a spec to one cell of a DataRow; the property name is the column name.
    /// </summary>
    public sealed class PropSpecDataRow : APropSpec
    {
        private readonly System.Data.DataRow dataRow;
        private readonly System.Data.DataColumn dataColumn;

        public override object Component => dataRow;

        /// <summary>
        /// Deleted and detached rows read as null, and DBNull is turned into null, so callers never
        /// see DBNull.
        /// </summary>
        public override object? Value
        {
            get
            {
                if (dataRow == null || dataRow.RowState == System.Data.DataRowState.Deleted
                                    || dataRow.RowState == System.Data.DataRowState.Detached)
                    return null;

                object? val = dataRow[dataColumn];
                if (val == DBNull.Value || val == null)
                    val = null;
                return val;
            }
            // Null becomes DBNull, and so does an empty string unless the cell already holds an
            // empty string. Example: clearing a cell holding "abc" stores DBNull, while writing ""
            // into a cell holding "" keeps "".
            set
            {
                if (value == null || (Equals(value, string.Empty) && !Equals(dataRow[dataColumn], string.Empty)))
                    value = DBNull.Value;
                dataRow[dataColumn] = value ?? DBNull.Value;
            }
        }

        public PropSpecDataRow(PropBag propBag, IProperties? propItem, System.Data.DataRow dataRow,
            System.Data.DataColumn dataColumn, string category, bool readOnly, bool useDefaultVal)
            : base(propBag, propItem, dataColumn.ColumnName, dataColumn.GetNullableType())
        {
            this.dataRow = dataRow;
            this.dataColumn = dataColumn;

            if (!string.IsNullOrEmpty(category))
            {
                this.category = category;
                this.categoryKey = ToCategoryKey(this.category);
            }

            isReadOnly = readOnly;

            // DataColumn.DefaultValue is DBNull unless set, which is not an instance of the column
            // type, so such columns get a null default.
            if (useDefaultVal)
            {
                object? defaultVal = dataColumn.DefaultValue;
                if (defaultVal != null && !dataColumn.DataType.IsInstanceOfType(defaultVal))
                    defaultVal = null;
                hasDefaultValue = true;
                defaultValue = defaultVal;
            }
        }
    }
    #endregion PropSpecDataRow : APropSpec

    /// <summary>
    /// Common base of all specs; subclasses only supply Component, Value and their initial
    /// metadata. Metadata lives in fields plus a map of attributes keyed by type, from which
    /// getDescriptor builds a cached PropSpecDescriptor.
    /// </summary>
    public abstract class APropSpec
    {
        /// <summary>
        /// Replaces spaces and square brackets with underscores, e.g. "Lighting [3D]" becomes
        /// "Lighting__3D_"; null stays null.
        /// </summary>
        public static string? ToCategoryKey(string? category) => category?.Replace(' ', '_').Replace('[', '_').Replace(']', '_');
        public readonly PropBag PropBag;
        public readonly IProperties? PropItem;
        /// <summary>
        /// Nesting depth of EditingStarted calls; firstEditing makes PropValueEditing fire once per
        /// edit session.
        /// </summary>
        private int editingState = 0;
        private bool firstEditing = true;
        /// <summary>
        /// Kept apart from defaultValue because null can be a valid default.
        /// </summary>
        protected bool hasDefaultValue;
        protected object? defaultValue;
        /// <summary>
        /// isReadOnly blocks export, import, copy and reset; isUserReadOnly only makes the
        /// descriptor report read-only to editors.
        /// </summary>
        protected bool isReadOnly;
        protected bool isUserReadOnly;
        protected bool isBrowsable;
        protected bool isCombineable;
        protected string? categoryKey;
        protected string? category;
        protected string? displayName;
        protected string? description;
        /// <summary>
        /// One attribute per type; a later attribute of the same type replaces the earlier one.
        /// </summary>
        private readonly Dictionary<Type, System.Attribute> attributes;
        private PropBag.PropSpecDescriptor? _descriptor;

        public abstract object Component { get; }

        public abstract object? Value { get; set; }

        protected APropSpec(PropBag propBag, IProperties? propItem, string name, Type propertyType)
        {
            PropBag = propBag;
            PropItem = propItem;

            Name = name;
            PropertyType = propertyType;

            attributes = new Dictionary<Type, Attribute>();
            hasDefaultValue = false;
            defaultValue = null;
            isReadOnly = false;
            isBrowsable = true;
            isCombineable = true;
            if (!string.IsNullOrEmpty(PropBag.MainCat))
            {
                category = PropBag.MainCat;
                categoryKey = ToCategoryKey(category);
            }

            displayName = name;
            description = null;
        }

        /// <summary>
        /// adds the specified attribute
        /// </summary>
        protected bool addAttribute(Attribute attr)
        {
            // Attributes that map to a field (default value, read-only, not combineable, category,
            // display name, description) are folded in and not stored, returning true.
            // BrowsableAttribute sets the flag and is also stored; an ISpecialPropBagAttribute
            // configures the spec and is not stored; anything else is stored. So ContainsAttribute
            // never finds the folded types.
            if (attr is DefaultValueAttribute defAttr)
            {
                hasDefaultValue = true;
                defaultValue = defAttr.Value;
                return true;
            }

            if (attr is ReadOnlyAttribute readOnlyAttr)
            {
                isUserReadOnly = readOnlyAttr.IsReadOnly;
                return true;
            }

            if (attr is BrowsableAttribute browsableAttr)
            {
                isBrowsable = browsableAttr.Browsable;
                setAttribute(browsableAttr);
                return false;
            }

            if (attr is NotCombineableAttribute)
            {
                isCombineable = false;
                return true;
            }

            if (attr is CategoryAttribute catAttr)
            {
                category = catAttr.Category;
                categoryKey = ToCategoryKey(category);
                return true;
            }

            if (attr is DisplayNameAttribute dispAttr)
            {
                displayName = dispAttr.DisplayName;
                return true;
            }

            if (attr is DescriptionAttribute descrAttr)
            {
                description = descrAttr.Description;
                return true;
            }

            if (attr is ISpecialPropBagAttribute propAttr)
            {
                propAttr.InitPropSpec(this);
                return false;
            }

            setAttribute(attr);
            return false;
        }

        /// <summary>
        /// Equivalent to assigning by type; does not drop the cached descriptor, unlike
        /// SetAttribute.
        /// </summary>
        public void setAttribute(Attribute attr)
        {
            var t = attr.GetType();

            if (!attributes.TryAdd(t, attr))
                attributes[t] = attr;  // override value
        }

        /// <summary>
        /// Makes the next getDescriptor rebuild from the current attributes and reports the change
        /// to the bag.
        /// </summary>
        public void attributesChanged()
        {
            _descriptor = null;
            PropBag.OnPropBagChanged();
        }

        public IEnumerable<Attribute> Attributes => attributes.Values;

        public bool ContainsAttribute(Type attributeType) => attributes.ContainsKey(attributeType);

        public T? GetAttribute<T>()
            where T : Attribute
        {
            if (attributes.TryGetValue(typeof(T), out var attr))
                return (T)attr;
            return null;
        }

        /// <summary>
        /// Built once from the stored attributes and reused until attributesChanged; name,
        /// category, read-only state and value are read live from the spec through the descriptor's
        /// overrides.
        /// </summary>
        public PropertyDescriptor getDescriptor()
        {
            if (_descriptor == null)
            {
                var arr = new Attribute[attributes.Count];
                int i = 0;
                foreach (var attr in attributes.Values)
                {
                    arr[i++] = attr;
                }
                _descriptor = new(this, arr);
            }
            return _descriptor;
        }

        public string Name { get; }

        public Type PropertyType { get; }

        public string? CategoryKey => categoryKey;

        /// <summary>
        /// The key is normalised before comparing, so a key differing only in spaces or brackets
        /// counts as unchanged when the category text is also unchanged.
        /// </summary>
        public void SetLocalizedCategory(string? catKey, string catLoc)
        {
            catKey = APropSpec.ToCategoryKey(catKey);
            if (catKey != categoryKey || catLoc != category)
            {
                categoryKey = catKey;
                category = catLoc;
                attributesChanged();
            }
        }

        public string? Category
        {
            get => category;
            // The key is always derived from the new value, so this replaces a separate key given
            // to PropSpecVal. Example: key "Lighting" with category "3D Lighting"; setting "3D
            // Lighting" again still changes the key to "3D_Lighting".
            set
            {
                string? catKey = ToCategoryKey(value);
                if (value == category && catKey == categoryKey)
                    return;
                category = value;
                categoryKey = catKey;
                attributesChanged();
            }
        }

        public string? DisplayName
        {
            get => displayName;
            set
            {
                if (value == displayName)
                    return;
                displayName = value;
                attributesChanged();
            }
        }

        public string? Description
        {
            get => description;
            set
            {
                if (value == description)
                    return;
                description = value;
                attributesChanged();
            }
        }

        public bool HasDefaultValue => hasDefaultValue;

        public void RemoveDefaultValue()
        {
            if (hasDefaultValue)
            {
                hasDefaultValue = false;
                defaultValue = null;
                attributesChanged();
            }
        }

        public object? DefaultValue
        {
            get => defaultValue;
            // Setting any value, null included, turns on hasDefaultValue; equality is only checked
            // when a default already exists.
            set
            {
                if (hasDefaultValue)
                {
                    if (Equals(value, defaultValue))
                        return;
                }
                else
                {
                    hasDefaultValue = true;
                }
                defaultValue = value;
                attributesChanged();
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly)
                    return;
                isReadOnly = value;
                attributesChanged();
            }
        }

        public bool IsUserReadOnly
        {
            // True when either flag is set; the setter changes only the user flag, so a spec
            // without a setter stays read-only here.
            get => isReadOnly || isUserReadOnly;
            set
            {
                if (value == isUserReadOnly)
                    return;
                isUserReadOnly = value;
                attributesChanged();
            }
        }

        public bool Browsable
        {
            get => isBrowsable;
            set
            {
                if (value == isBrowsable)
                    return;
                isBrowsable = value;
                setAttribute(new BrowsableAttribute(value));
                attributesChanged();
            }
        }

        public bool IsCombineable
        {
            get => isCombineable;
            set
            {
                if (value == isCombineable)
                    return;
                isCombineable = value;
                attributesChanged();
            }
        }

        public void setListConverter(ILocalizedList list)
        {
            SetAttribute(new LocalizedListAttribute(list),
                         new TypeConverterAttribute(
                            typeof(LocalizedListConverter)
                        ));
        }

        public void setListConverter(ICollection list)
        {
            setListConverter(true, true, list);
        }

        /// <summary>
        /// Lists the types that have a dedicated converter in setListConverter; other types still
        /// get a lookup converter there.
        /// </summary>
        public static bool SupportsListConverter(Type propertyType)
        {
            if (propertyType == typeof(string))
                return true;
            if (propertyType == typeof(int))
                return true;
            if (propertyType == typeof(int?))
                return true;
            if (propertyType == typeof(short))
                return true;
            if (propertyType == typeof(short?))
                return true;
            if (propertyType == typeof(double))
                return true;
            if (propertyType == typeof(double?))
                return true;
            if (propertyType == typeof(float))
                return true;
            if (propertyType == typeof(float?))
                return true;
            if (propertyType == typeof(byte))
                return true;
            if (propertyType == typeof(byte?))
                return true;
            if (propertyType == typeof(DateTime))
                return true;
            if (propertyType == typeof(DateTime?))
                return true;

            return false;
        }

        /// <summary>
        /// Picks the list converter matching PropertyType and stores it with the list; any other
        /// type falls back to a lookup list. Exceptions are logged and swallowed, leaving no
        /// converter set.
        /// </summary>
        public void setListConverter(bool showComboBox, bool exclusiveValues, ICollection list)
        {
            try
            {
                Type converterType;
                if (PropertyType == typeof(string))
                    converterType = typeof(StringListConverter);
                else if (PropertyType == typeof(int))
                    converterType = typeof(Int32ListConverter);
                else if (PropertyType == typeof(int?))
                    converterType = typeof(NullableInt32ListConverter);
                else if (PropertyType == typeof(short))
                    converterType = typeof(Int16ListConverter);
                else if (PropertyType == typeof(short?))
                    converterType = typeof(NullableInt16ListConverter);
                else if (PropertyType == typeof(double))
                    converterType = typeof(DoubleListConverter);
                else if (PropertyType == typeof(double?))
                    converterType = typeof(NullableDoubleListConverter);
                else if (PropertyType == typeof(float))
                    converterType = typeof(FloatListConverter);
                else if (PropertyType == typeof(float?))
                    converterType = typeof(NullableFloatListConverter);
                else if (PropertyType == typeof(byte))
                    converterType = typeof(ByteListConverter);
                else if (PropertyType == typeof(byte?))
                    converterType = typeof(NullableByteListConverter);
                else if (PropertyType == typeof(DateTime))
                    converterType = typeof(DateTimeListConverter);
                else if (PropertyType == typeof(DateTime?))
                    converterType = typeof(NullableDateTimeListConverter);
                else
                {
                    // Each item becomes a LookUpEntry whose text is Convert.ToString of the item.
                    var lookupEntries = new List<LookUpEntry>(list.Count);
                    foreach (var item in list)
                    {
                        lookupEntries.Add(new LookUpEntry(item, Convert.ToString(item), null));
                    }
                    setLookupConverter(showComboBox, exclusiveValues, lookupEntries);
                    return;
                }
                SetAttribute(new PropBagListAttribute(showComboBox, exclusiveValues, list),
                                    new TypeConverterAttribute(converterType));
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not set ListConverter");
            }
        }
        

        public void setLookupConverter(bool showComboBox, bool exclusiveValues, ICollection<LookUpEntry> lookUpEntries)
        {
            SetAttribute(new LookUpListAttribute(showComboBox, exclusiveValues, lookUpEntries),
                            new TypeConverterAttribute(
                                typeof(LookupListConverter)
                            ));
        }

        /// <summary>
        /// Adds each attribute through addAttribute, then signals the change once.
        /// </summary>
        public virtual void SetAttribute(params Attribute[] attr)
        {
            foreach (var a in attr)
            {
                addAttribute(a);
            }
            attributesChanged();
        }

        #region override Value
        /// <summary>
        /// Object.Equals compares boxed values with their types, so a default of int 0 never equals
        /// a double value 0.0 and reset stays possible.
        /// </summary>
        public bool CanResetValue => hasDefaultValue && !isReadOnly && !Equals(Value, DefaultValue);

        public bool ShouldSerializeValue => !isReadOnly && hasDefaultValue && !Equals(Value, DefaultValue);

        public void ResetValue()
        {
            if (CanResetValue)
            {
                Editing();
                Value = defaultValue;
                Edited();
            }
        }
        #endregion override Value

        #region Edit in Progress
        public bool IsEditing => editingState > 0;


        /// <summary>
        /// should be called when editing has started.
        /// </summary>
        public void EditingStarted()
        {
            // Only the outer call of a nested session starts a new first edit and tells the bag,
            // which suspends its change events.
            editingState++;
            if (editingState == 1)
            {
                firstEditing = true;
                PropBag.EditingStarted(this);
            }
        }

        /// <summary>
        /// after Editing is finished, call this method.
        /// </summary>
        public void EditingFinished()
        {
            // At depth zero the bag resumes, delivering any deferred change event.
            editingState--;
            if (editingState == 0)
            {
                PropBag.EditingFinished(this);
                firstEditing = true;
            }
        }

        /// <summary>
        /// Call this method before editing the Value
        /// </summary>
        public void Editing()
        {
            // Inside a session only the first call notifies PropItem; outside one every call does.
            // Example: EditingStarted, then three Editing calls, gives one PropValueEditing.
            if (firstEditing)
                PropItem?.PropValueEditing(this);
            if (IsEditing)
                firstEditing = false;
        }

        /// <summary>
        /// Call this method immediately after the Value was edited
        /// </summary>
        public void Edited()
        {
            PropItem?.PropValueEdited(this);
            PropBag.OnPropertyEdited(this);
        }
        #endregion Edit in Progress


        /// <summary>
        /// Prefixes one tab per priority level, e.g. priority 2 gives two tab characters before the
        /// name; tabs sort before letters and digits, so higher priorities come first when category
        /// strings are sorted ordinally.
        /// </summary>
        public string GetCategoryString()
        {
            var prio = PropBag.GetCategoryPriority(categoryKey!);
            if (prio != 0)
                return new string('\t', prio) + category!;
            return category!;
        }
    }

    /// <summary>
    /// Descriptor handed out for a spec; it ignores the component argument, acting on its own spec.
    /// ComponentType is the runtime type of Component, which for a PropSpecVal is the spec type
    /// itself.
    /// </summary>
    public sealed class PropSpecDescriptor : PropertyDescriptor
    {
        public APropSpec PropSpec { get; }

        public PropSpecDescriptor(APropSpec propSpec, Attribute[] attrs)
               : base(propSpec.Name, attrs)
        {
            PropSpec = propSpec;
        }

        public IProperties? PropItem => PropSpec.PropItem;

        public void EditingStarted()
        {
            PropSpec.EditingStarted();
        }

        public void EditingFinished()
        {
            PropSpec.EditingFinished();
        }

        public override Type ComponentType => PropSpec.Component.GetType();

        public override bool IsReadOnly => PropSpec.IsUserReadOnly;

        public override Type PropertyType => PropSpec.PropertyType;

        public override bool CanResetValue(object component)
        {
            return PropSpec.CanResetValue;
        }

        public override object? GetValue(object? component)
        {
            return PropSpec.Value;
        }

        public override void ResetValue(object component)
        {
            if (PropSpec.CanResetValue)
            {
                SetValue(null, PropSpec.DefaultValue);
            }
        }

        /// <summary>
        /// Runs Editing, the raw Value setter and Edited, so PropItem and the bag see every change
        /// made through the descriptor, including ResetValue.
        /// </summary>
        public override void SetValue(object? component, object? value)
        {
            PropSpec.Editing();
            PropSpec.Value = value!;
            PropSpec.Edited();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return PropSpec.ShouldSerializeValue;
        }

        public override string Category => PropSpec.GetCategoryString();
        public override string DisplayName => PropSpec.DisplayName!;
        public override string Description => PropSpec.Description!;

        public override bool IsBrowsable => PropSpec.Browsable;
    }
}
