/*
 * Turns option objects back into text in two forms. One is an indented multi-line "name: value"
 * listing, and the other is a single command line in which each sub-option object becomes a braced
 * group. Both methods first handle the object's own options, then walk its SubOptions properties
 * using a new SubOptionsParser, which serves only as a source of token metadata. Each child object
 * is mapped to a token by its runtime type, and the method recurses into that child, so nesting
 * depth is reflected in the output. Children whose type matches no token are logged as warnings
 * and skipped.
 */
using System.Collections;
using System.Text;
using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public class UnParserWithSubOptions
{
    public string StartBrace { get; set; } = "{";
    public string EndBrace { get; set; } = "}";

    public string FormatNiceCommandLine<T>(T options, string linePrefix)
    {
        var sb = new StringBuilder();
        sb.Append(formatNiceOptions(options, linePrefix));

        // Only the Properties and Tokens metadata are used here, and nothing is parsed.
        var subOptionsParser = new SubOptionsParser(options.GetType());
        foreach (var subOptionProperty in subOptionsParser.Properties)
        {
            var items = getSubOptionItems(subOptionProperty, options);
            foreach (object item in items)
            {
                var subItemType = item.GetType();
                // Matching uses the exact runtime type, so an instance of a subclass does not
                // match a token declared with its base type.
                var found = subOptionProperty.Tokens.FirstOrDefault(t => t.Item2 == subItemType);
                if (found != null)
                {
                    sb.Append(linePrefix);
                    sb.Append(found.Item1);
                    // Each nesting level adds two spaces to the prefix of the child's lines.
                    var names = FormatNiceCommandLine(item, linePrefix + "  ");
                    // A child with no set options prints only its token. Otherwise the token line
                    // ends with ':' and the child's lines follow.
                    if (string.IsNullOrWhiteSpace(names))
                    {
                        sb.Append(Environment.NewLine);
                    }
                    else
                    {
                        sb.Append(':');
                        sb.Append(Environment.NewLine);
                        sb.Append(names);
                    }
                }
                else
                {
                    GlobalLog.LogWarning("Item is not a specified SubOptions Type.");
                }
            }
        }
        return sb.ToString();
    }

    public string FormatCommandLine<T>(T options, Action<UnParserSettings> configuration)
    {
        // The object's own options are formatted by the command-line library's default parser. The
        // recursive calls below add the sub-option groups after them.
        var line = Parser.Default.FormatCommandLine(options, configuration);

        var subOptionsParser = new SubOptionsParser(options.GetType());
        foreach (var subOptionProperty in subOptionsParser.Properties)
        {
            var items = getSubOptionItems(subOptionProperty, options);
            foreach (object item in items)
            {
                var subItemType = item.GetType();
                var found = subOptionProperty.Tokens.FirstOrDefault(t => t.Item2 == subItemType);
                if (found != null)
                {
                    // Because the recursion produces the child's whole line, the child's own
                    // braced groups appear inside this group's braces. Trim lets sep alone control
                    // the spacing around the arguments.
                    var args = FormatCommandLine(item, configuration).Trim();
                    var sep = string.IsNullOrEmpty(args) ? string.Empty : " ";
                    // sample: 
                    // under   {foo}
                    // under   {foo -a paramA -p paramP }
                    line += $" {{{found.Item1}{sep}{args}{sep}}}";
                }
                else
                {
                    GlobalLog.LogWarning("Item is not a specified SubOptions Type.");
                }
            }
        }

        return line;
    }

    /// <summary>
    /// One line "name: value" per option or value that is set (null and empty lists are left out).
    /// </summary>
    private static string formatNiceOptions(object options, string linePrefix)
    {
        var sb = new StringBuilder();
        foreach (var (property, attribute) in ReflectionHelpers.GetOptionAndValueProperties(options.GetType()))
        {
            var value = property.GetValue(options);
            if (value == null || value is IList { Count: 0 })
                continue;
            // Strings are excluded because they are enumerable, so they print as they are. Other
            // sequences are joined, for example a list of 1 and 2 gives "1, 2".
            var text = value is IEnumerable items and not string ? string.Join(", ", items.Cast<object>()) : value.ToString();
            // A value attribute has no LongName, so the property name is used, and an empty
            // LongName also falls back to it.
            var name = (attribute as OptionAttribute)?.LongName ?? property.Name;
            sb.Append($"{linePrefix}{(string.IsNullOrEmpty(name) ? property.Name : name)}: {text}{Environment.NewLine}");
        }
        return sb.ToString();
    }

    /// <summary>
    /// A single value is wrapped in a one-element array and null becomes an empty array, so callers
    /// can loop over the result in every case.
    /// </summary>
    private static IEnumerable getSubOptionItems(SubOptionsParser.SubOptionsProperty subOptionProperty, object mainItem)
    {
        var value = subOptionProperty.Property.GetValue(mainItem);

        if (value != null)
        {
            if (subOptionProperty.IsList)
            {
                return (IEnumerable)value;
            }
            return new[] { value };
        }
        return Array.Empty<object>();
    }
}
