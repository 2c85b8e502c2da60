/*
 * Collects the properties of a type that carry SubOptionsAttribute and fills them while
 * sub-options are parsed. ParseSubOption strips leading dashes from a sub-option name and matches
 * it against each property's tokens, honouring the parser's case setting. It then creates an
 * instance of the matched token's type, registers that instance for disposal, records it on the
 * property, and parses the sub-option's arguments into it through ParseWithSubOptions. Recorded
 * values stay in each SubOptionsProperty until SetSubOptionProperties copies them onto the target
 * instance. That call must therefore follow all ParseSubOption calls for one parse.
 */
using System.Collections;
using System.Reflection;
using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public sealed class SubOptionsParser
{
    public sealed class SubOptionsProperty
    {
        public readonly PropertyInfo Property;
        public readonly SubOptionsAttribute Attribute;
        public readonly List<Tuple<string, Type>> Tokens;
        public readonly bool IsList;
        private IList tempList;
        public readonly Type ElementPropertyType;

        public bool HasValue;
        public object Value { get; private set; }

        public SubOptionsProperty(PropertyInfo propertyInfo, SubOptionsAttribute attribute)
        {
            // Rejects an attribute where exactly one of Tokens and Types is null, or where both
            // are set with different lengths.
            if (attribute.Tokens == null != (attribute.Types == null) ||
                attribute.Tokens != null && attribute.Tokens.Length != attribute.Types.Length)
            {
                throw new Exception("SubOptionsAttribute not correctly initialized.");
            }

            Property = propertyInfo;
            Attribute = attribute;
            Tokens = [];
            IsList = propertyInfo.PropertyType.IsGenericList();
            // For a List<Foo> property this is Foo, and for a plain property it is the property
            // type itself.
            ElementPropertyType = IsList ? propertyInfo.PropertyType.GetGenericArguments()[0] : propertyInfo.PropertyType;
            if (attribute.Tokens == null)
            {
                // If no Tokens, we take the PropertyInfo name and type as Token.
                Tokens.Add(Tuple.Create(propertyInfo.Name, ElementPropertyType));
            }
            else
            {
                for (var i = 0; i < attribute.Tokens.Length; i++)
                {
                    // Each token is paired with its own type, and a null type entry falls back to
                    // ElementPropertyType.
                    Tokens.Add(Tuple.Create(attribute.Tokens[i].WithDefault(propertyInfo.Name), attribute.Types[i] ?? ElementPropertyType));
                }
            }
        }

        public void AddElement(object element)
        {
            if (IsList)
            {
                if (tempList == null)
                {
                    // The list is created from the property's own type. Value refers to that same
                    // list, so later additions are visible through Value.
                    tempList = (IList)Activator.CreateInstance(Property.PropertyType);
                    Value = tempList;
                }
                tempList.Add(element);
            }
            else
            {
                // A non-list property accepts only one element, and a second element throws.
                if (HasValue)
                {
                    throw new Exception("Property was already set.");
                }
                Value = element;
            }
            HasValue = true;
        }
    }

    public readonly Type InstanceType;
    public readonly List<SubOptionsProperty> Properties = [];

    public SubOptionsParser(Type type)
    {
        InstanceType = type;
        Properties.AddRange(
            ReflectionHelpers.GetPropertiesWithCustomAttribute<SubOptionsAttribute>(InstanceType).Select(t => new SubOptionsProperty(t.Item1, t.Item2))
        );
    }

    public List<Error> ParseSubOption(Parser parser, CommandLineOptions subOption, Disposables disposables)
    {
        var trimmedName = subOption.Name.TrimStart('-');
        var comparison = parser.Settings.CaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;
        foreach (var property in Properties)
        {
            // The first property, in reflection order, whose tokens contain the name wins.
            var found = property.Tokens.FirstOrDefault(t => t.Item1.Equals(trimmedName, comparison));
            if (found != null)
            {
                var target = Activator.CreateInstance(found.Item2);
                if (target is IDisposable disposable)
                    disposables.Add(disposable);
                // The target's own nested disposables are kept in a sub-collection keyed by the
                // target object.
                var subDisposables = disposables.CreateSubDisposables(target);
                property.AddElement(target);

                return ParseWithSubOptions.ParseArguments<object>(parser, target, subOption, subDisposables);
            }
        }
        // A name that matches no token gives a single error, and no instance is created.
        return [new MessageError($"Option '{subOption.Name}' is unknown.")];
    }

    public void SetSubOptionProperties(object instance, List<Error> errors)
    {
        foreach (var property in Properties)
        {
            if (property.HasValue)
            {
                // Properties that received no element are left untouched on the instance.
                property.Property.SetValue(instance, property.Value);
            }
            else if (property.Attribute.Required)
            {
                // For tokens "foo" and "bar" this reports "Required option 'foo or bar' is
                // missing."
                errors.Add(new MessageError($"Required option '{string.Join(" or ", property.Tokens.Select(static t => t.Item1))}' is missing."));
            }
        }
    }
}
