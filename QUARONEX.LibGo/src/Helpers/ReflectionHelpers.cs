/*
 * Uses reflection to list the public instance properties of a type, its base classes and its
 * interfaces, keeping only those that carry a given attribute or a command-line option or value
 * attribute. FlattenHierarchy yields the deepest base first and the type itself last. When several
 * levels expose a property of the same name, grouping by name and taking the last entry keeps the
 * one found on the latest type in that order.
 */
using System.Reflection;
using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public static class ReflectionHelpers
{
    public static IEnumerable<Tuple<PropertyInfo, BaseAttribute>> GetOptionAndValueProperties(Type type)
    {
        foreach (var optionGroup in type
            .FlattenHierarchy()
            .SelectMany(x => x.GetTypeInfo().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            .Select(pi => {
                // OptionAttribute takes precedence, and ValueAttribute is the fallback.
                var attribute = pi.GetCustomAttribute<OptionAttribute>(true) ?? pi.GetCustomAttribute<ValueAttribute>(true) as BaseAttribute;
                return Tuple.Create(pi, attribute);
            })
            .Where(t => t.Item2 is not null)
            .GroupBy(t => t.Item1.Name))
        {
            yield return optionGroup.Last();
        }
    }

    public static IEnumerable<Tuple<PropertyInfo, T>> GetPropertiesWithCustomAttribute<T>(Type type)
        where T : Attribute
    {
        foreach (var propertyGroup in type
            .FlattenHierarchy()
            .SelectMany(x => x.GetTypeInfo().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            .Select(pi => Tuple.Create(pi, pi.GetCustomAttribute<T>(true)))
            .Where(t => t.Item2 != null)
            .GroupBy(t => t.Item1.Name))
        {
            yield return propertyGroup.Last();
        }
    }

    public static IEnumerable<Type> FlattenHierarchy(this Type type)
    {
        // Recursion ends where BaseType is null, which is above object and for interfaces.
        if (type == null)
            yield break;

        var ti = type.GetTypeInfo();
        foreach (var i in FlattenHierarchy(ti.BaseType))
            yield return i;

        foreach (var i in ti.GetInterfaces())
            yield return i;

        yield return type;
    }
}
