using System.Collections;
using System.Reflection;

// In the namespace of CommandLineParser, whose ParserResult the callers use this member on.
namespace CommandLine;

public static class ParserResultExtensions
{
    extension<T>(ParserResult<T> result)
    {
        /// <summary>
        /// The disposable values the parser set on the parsed options (option and value properties,
        /// and the disposable elements of list properties); empty when parsing failed. The caller
        /// owns them and disposes them once the options are no longer used.
        /// </summary>
        public List<IDisposable> DisposableOptions
        {
            get
            {
                var disposables = new List<IDisposable>();
                if (result is not Parsed<T> parsed || parsed.Value == null)
                    return disposables;

                foreach (var property in parsed.Value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0 ||
                        (property.GetCustomAttribute<OptionAttribute>() == null && property.GetCustomAttribute<ValueAttribute>() == null))
                        continue;

                    var value = property.GetValue(parsed.Value);
                    if (value is IDisposable disposable)
                        disposables.Add(disposable);
                    else if (value is IEnumerable values and not string)
                        disposables.AddRange(values.OfType<IDisposable>());
                }
                return disposables;
            }
        }
    }
}
