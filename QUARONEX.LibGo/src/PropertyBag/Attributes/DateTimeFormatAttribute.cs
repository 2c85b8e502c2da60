/*
 * Property attribute that carries a date/time format string and a DateTimeKind. When it
 * initialises a property spec, it records itself on the spec. It then adds a date/time editor and
 * type converter from a singleton provider, but only for kinds the spec does not already have.
 */
using System;
using System.ComponentModel;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using APropSpec = QUARONEX.LibGo.PropertyBag.PropBag.APropSpec;

namespace QUARONEX.LibGo.PropertyBag.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class DateTimeFormatAttribute(string format, DateTimeKind dateTimeKind = DateTimeKind.Unspecified) : Attribute, ICombineableAttribute, ISpecialPropBagAttribute {
    /// <summary>
    /// Ready-made format strings for the constructor; FFF drops trailing zero digits of the
    /// fraction.
    /// </summary>
    public const string DateTimeFFormat = "yyyy-MM-dd HH:mm:ss.FFF";
    public const string DateTimeSFormat = "yyyy-MM-dd HH:mm:ss";
    public const string DateTimeMFormat = "yyyy-MM-dd HH:mm";
    public const string DateFormat = "yyyy-MM-dd";
    public const string TimeFFormat = "HH:mm:ss.FFF";
    public const string TimeSFormat = "HH:mm:ss";
    public const string TimeMFormat = "HH:mm";

    public readonly string Format = format;
    public DateTimeKind DateTimeKind = dateTimeKind;

    public void InitPropSpec(APropSpec propSpec) {
        propSpec.setAttribute(this);

        // If no provider is registered, only this attribute is recorded on the spec.
        var editorAttribInterface = Singleton<IGetEditorAttributes>.Instance;

        if (editorAttribInterface != null) {
            // An editor or converter already on the spec is kept, so an explicit one wins over
            // these defaults.
            if (propSpec.GetAttribute<EditorAttribute>() == null) {
                var attrib = editorAttribInterface.GetDateTimeEditorAttribute();
                if (attrib != null)
                    propSpec.setAttribute(attrib);
            }

            if (propSpec.GetAttribute<TypeConverterAttribute>() == null) {
                var attrib = editorAttribInterface.GetDateTimeTypeConverterAttribute();
                if (attrib != null)
                    propSpec.setAttribute(attrib);
            }
        }
    }
}
