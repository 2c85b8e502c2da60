namespace QUARONEX.LibGo.Data.AppRunner;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using CommandLine;
using CommandLine.Text;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Scripting;

/// <summary> The app parser. </summary>
public static class AppParser
{
    /// <summary> Attempts to add the app types of the given assembly to the default app types. </summary>
    /// <param name="assemblyName"> The assembly name. </param>
    /// <returns> True if it succeeds, false if it fails. </returns>
    public static bool TryAddDefaultTypesFromAssembly(string assemblyName)
    {
        // Any load or type-scan failure is swallowed and reported as false, so callers can probe
        // optional assemblies without handling exceptions.
        try
        {
            var ass = Assembly.Load(assemblyName);
            if (ass != null)
            {
                AddDefaultTypesFromAssembly(ass);
                return true;
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary> Attempts to load assembly. </summary>
    /// <param name="assemblyName"> Name of the assembly. </param>
    /// <returns> True if it succeeds, false if it fails. </returns>
    public static bool TryLoadAssembly(string assemblyName)
    {
        // Only reports whether the assembly can be loaded; its types are not added to the default
        // list.
        try
        {
            if (Assembly.Load(assemblyName) != null)
            {
                return true;
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary> Searches for the loaded types in this assembly and add it to default list. </summary>
    /// <param name="assembly"> The assembly. </param>
    public static void AddDefaultTypesFromAssembly(Assembly assembly)
    {
        // The static list is shared by all callers, so every read and write takes the same lock.
        lock (defaultAppTypes)
        {
            // Only exported, constructible LibGoApp subtypes are taken, because the runner later
            // creates them with Activator.CreateInstance.
            defaultAppTypes.AddRange(
                assembly.GetExportedTypes().Where(type =>
                    typeof(LibGoApp).IsAssignableFrom(type) && type.CanBeConstructed()));
        }
    }

    /// <summary> Adds the given app type with the specified type to the default app types. </summary>
    /// <typeparam name="T">   Generic type parameter. </typeparam>
    public static void AddDefaultAppType<T>()
        where T : LibGoApp
    {
        lock (defaultAppTypes)
        {
            defaultAppTypes.Add(typeof(T));
        }
    }

    /// <summary> Adds the given app type to the default app types. The type must be a child of LibGoApp. </summary>
    /// <param name="appTypeName"> Name of the application type. </param>
    public static bool TryAddDefaultAppType(string appTypeName)
    {
        try
        {
            // Type.GetType needs an assembly-qualified name unless the type lives in an already
            // searched assembly; an unresolved name returns null and yields false.
            var type = Type.GetType(appTypeName);
            if (type != null)
            {
                // The type is not checked against LibGoApp here, so a wrong type only fails later
                // when it is instantiated.
                AddDefaultAppType(type);
                return true;
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary> Pushes an application type. </summary>
    /// <param name="type"> The type. </param>
    public static void AddDefaultAppType(Type type)
    {
        lock (defaultAppTypes)
        {
            defaultAppTypes.Add(type);
        }
    }

    /// <summary> Clears the wanted app types. </summary>
    public static void ClearDefaultAppTypes()
    {
        lock (defaultAppTypes)
        {
            defaultAppTypes.Clear();
        }
    }

    /// <summary> Gets the default app types. </summary>
    /// <returns> A copy of the default app types. </returns>
    public static List<Type> GetDefaultAppTypes()
    {
        lock (defaultAppTypes)
        {
            // A copy is returned so callers can enumerate it without holding the lock while other
            // threads change the list.
            return defaultAppTypes.ToList();
        }
    }

    /// <summary> Gets application type from a given name and optional additional assemblies. </summary>
    /// <param name="assemblyPath">            (Optional) A path or assembly name to include. </param>
    /// <param name="mustBeInMainFile">        True the app must be in the main file if a path to a file is given. </param>
    /// <returns> The application type. </returns>
    public static List<Type> GetAppTypes(string assemblyPath = null, bool mustBeInMainFile = false)
    {
        if (string.IsNullOrEmpty(assemblyPath))
        {
            // Without a path only the registered default types are offered; with a path the
            // defaults are ignored.
            return GetDefaultAppTypes();
        }

        var types =
            LoadOrCompileCustomAssembly(assemblyPath, out var mainFileCode).GetExportedTypes().
                Where(type => typeof(LibGoApp).IsAssignableFrom(type) && type.CanBeConstructed()).
                ToList();

        // When a source file pulls in further files, apps declared in the main file are preferred;
        // if none match there, all apps found are returned.
        if (mustBeInMainFile && !string.IsNullOrWhiteSpace(mainFileCode))
        {
            // Matches "class" followed by the type name as plain text, so a name that is a prefix
            // of another class name also matches.
            var typesInMain = types.Where(type => new Regex("class\\s+" + type.Name).IsMatch(mainFileCode)).ToList();
            if (typesInMain.Count > 0)
            {
                return typesInMain;
            }
        }

        return types;
    }

    /// <summary> Loads or compile custom assembly. </summary>
    /// <param name="assemblyPath">  Path to the assembly. </param>
    /// <param name="mainFileCode"> [out] The main file code. </param>
    /// <returns> An Assembly. </returns>
    public static Assembly LoadOrCompileCustomAssembly(string assemblyPath, out string mainFileCode)
    {
        assemblyPath = assemblyPath.NormalizeRooted();
        // The one-second argument lets the existence check wait briefly, e.g. for a file that is
        // still being written.
        if (FS.FileExistsEx(assemblyPath, 1000))
        {
            // A .cs path is compiled from source together with the files it gathers; any other
            // existing file is loaded as a binary assembly.
            if (assemblyPath.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase))
            {
                var code = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                mainFileCode = SourceCollector.Add(code, assemblyPath);

                // ReSharper disable once HeapView.ObjectAllocation.Evident
                return ScriptCompiler.CompileCode(
                    code, ScriptCompiler.GetScriptingTypes(), true);
            }
            else
            {
                mainFileCode = null;
                return Assembly.LoadFrom(assemblyPath);
            }
        }
        else
        {
            throw new Exception("Invalid assembly path");
        }
    }

    /// <summary> Parses the command line. </summary>
    /// <param name="args">             The arguments. </param>
    /// <param name="checkInput">       True to check input. </param>
    /// <param name="textWriter">       The text writer. </param>
    /// <param name="disposables">      The disposables. </param>
    /// <param name="app">             [out] If non-null, the application. </param>
    /// <returns> True if it succeeds, false if it fails. </returns>
    public static bool ParseCommandLine(
        string[] args, bool checkInput, TextWriter textWriter, Disposables disposables, out LibGoApp app)
    {
        app = null;
        try
        {
            var commandLine = CommandLineOptions.Split(args);

            // Both switches are removed before parsing so neither reaches the app's own argument
            // parser.
            var showHelp = commandLine.RemoveArgument("--help", false);

            if (commandLine.RemoveArgument("--version", false))
            {
                textWriter.WriteLine(GetHeader());
            }
            else
            {
                // parse the basic options to determine app name
                var opt = ParseOptions(commandLine);
                // Options created during parsing are handed to the caller's disposables so they
                // outlive this method.
                disposables.AddRange(opt.DisposableOptions);

                if (opt is Parsed<AppOptions> parsed)
                {
                    var options = parsed.Value;

                    // get app matching the given name & assemblies
                    var path = string.IsNullOrEmpty(options.AppPath)
                        ? ""
                        : " in '" + options.AppPath + "'";
                    // The app list is resolved before the list/run branch so both use the same set
                    // of types.
                    var selectedApps = GetAppTypes(options.AppPath);
                    if (options.ListApps)
                    {
                        // user wants to list apps
                        var autoBuild = new HelpText(new CustomSentenceBuilder(), AppParser.GetHeader(), string.Empty);
                        autoBuild.AddPreOptionsLine("The following apps are available" + path + ":");
                        autoBuild.AutoHelp = false;
                        autoBuild.AutoVersion = false;

                        // Each app is shown as a name-plus-description line, followed by an empty line.
                        var nameWidth = selectedApps.Select(t => t.GetAppName().Length).DefaultIfEmpty(0).Max();
                        foreach (var appType in selectedApps)
                        {
                            autoBuild.AddPostOptionsLine(
                                $"  {appType.GetAppName().PadRight(nameWidth)}    {appType.GetAppDescription()}");
                            autoBuild.AddPostOptionsLine(string.Empty);
                        }

                        textWriter.WriteLine(autoBuild);
                    }
                    else if (!string.IsNullOrEmpty(options.AppName))
                    {
                        // user has given app name
                        // check app names
                        var name = options.AppName.CheckAppName();
                        var selectedApp = selectedApps.FirstOrDefault(
                            t => t.GetAppName().Equals(name, StringComparison.InvariantCultureIgnoreCase));
                        if (selectedApp != null)
                        {
                            if (!showHelp)
                            {
                                try
                                {
                                    // user wants to run an app with args
                                    // dynamically parse args
                                    app = (LibGoApp)Activator.CreateInstance(selectedApp);
                                    // This second parser rejects unknown arguments, so misspelt
                                    // app options surface as errors instead of being dropped.
                                    using var parser2 = new Parser(@with =>
                                    {
                                        @with.IgnoreUnknownArguments = false;
                                        @with.CaseSensitive = false; // e.g. nolist and NoList equivalent
                                        @with.CaseInsensitiveEnumValues =
                                            true; // e.g. median and Median equivalent
                                    });
                                    var pres = ParseWithSubOptions.ParseArguments(parser2, app, commandLine, disposables);
                                    if (pres.Count == 0)
                                    {
                                        // check manually on select
                                        var errors = new List<InvalidInputError>();
                                        // With checkInput false the app is returned after parsing
                                        // alone, without its own input validation.
                                        if (!checkInput || app.CheckInput(errors, false))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            // ReSharper disable once AssignNullToNotNullAttribute
                                            GenerateHelpText(selectedApp, errors, false, textWriter);
                                        }
                                    }
                                    else
                                    {
                                        GenerateHelpText(selectedApp, pres, false, textWriter);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // generate error
                                    GenerateHelpText(selectedApp, [new MessageError(e.Message)], false, textWriter);
                                }
                            }
                            else
                            {
                                // With --help and a known app, only that app's help is printed and
                                // nothing runs.
                                GenerateHelpText(selectedApp, [], false, textWriter);
                            }
                        }
                        else
                        {
                            GenerateHelpText(typeof(AppOptions), [new InvalidAppError(
                                    $"The requested app '{options.AppName}' was not found{path}.")], true, textWriter);
                        }
                    }
                    else
                    {
                        // Neither an app name nor --list was given, so the general runner help is
                        // shown.
                        GenerateHelpText(typeof(AppOptions), [], true, textWriter);
                    }
                }
                else
                {
                    GenerateHelpText(typeof(AppOptions), opt.Errors, true, textWriter);
                }
            }
        }
        catch (Exception e)
        {
            GenerateHelpText(typeof(AppOptions), [new MessageError(e.Message)], true, textWriter);
        }

        // Every path except a parsed and validated app ends here; app stays null unless it was
        // created above.
        return false;
    }

    /// <summary> Gets a header. </summary>
    /// <returns> The header. </returns>
    public static string GetHeader()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine();
        sb.AppendLine(
            "----------------------------------------------------------------");
        sb.AppendLine("QUARONEX.Tools.AppRunner - LibGo Command Line Applications Runner");
        sb.AppendLine();
        sb.AppendLine($" > LibGo Version: {LibGoVersion.VersionString}");
        sb.AppendLine
        (
            "----------------------------------------------------------------"
        );

        return sb.ToString();
    }

    /// <summary> Generate sub options help. </summary>
    /// <param name="type">          The type. </param>
    /// <param name="sw">            The writer. </param>
    /// <param name="maxDisplayWidth"> Width of the maximum display. </param>
    /// <param name="indentNum">     Number of indents. </param>
    public static void GenerateSubOptionsHelp(Type type, TextWriter sw, int maxDisplayWidth, int indentNum)
    {
        // Recursive: each sub-option type prints its alternatives, each followed by that type's
        // own nested options.
        var parser = new SubOptionsParser(type);
        var indent = new string(' ', indentNum);

        foreach (var prop in parser.Properties)
        {
            sw.WriteLine(indent + prop.Attribute.HelpText +
                         (!string.IsNullOrEmpty(prop.Attribute.HelpText) ? " " : string.Empty) +
                         (prop.IsList
                             ? (prop.Attribute.Required ? "At least one of:" : "Any number of:")
                             : (prop.Attribute.Required ? "Required, one of:" : "Optional, one of:")));
            sw.WriteLine();

            var first = true;
            foreach (var token in prop.Tokens)
            {
                if (!first)
                {
                    sw.WriteLine();
                    sw.WriteLine($"{indent}or");
                    sw.WriteLine();
                }
                sw.Write(indent + "{" + token.Item1);

                var autoBuild = new HelpText(new CustomSentenceBuilder(), string.Empty, string.Empty)
                {
                    MaximumDisplayWidth =
                        maxDisplayWidth - indentNum,
                    AdditionalNewLineAfterOption = true,
                    AddDashesToOption = true,
                    AutoHelp = false,
                    AutoVersion = false
                };
                // An empty error list on the token type makes the builder render only that type's
                // options.
                autoBuild.AddOptions(ParseEmpty(token.Item2));

                // Each new line of the built help gets the current indent so nested blocks line
                // up; trailing blank lines are trimmed so the closing brace follows directly.
                sw.WriteLine(indent + autoBuild.ToString()!.
                    Replace(Environment.NewLine, Environment.NewLine + indent).
                    TrimEnd(' ', '\n', '\r'));

                sw.WriteLine();

                // The child indent grows by two but is capped at half the width, e.g. width 80
                // caps it at 40, so deep nesting still leaves room for text.
                GenerateSubOptionsHelp(token.Item2, sw, maxDisplayWidth,
                    Math.Min(maxDisplayWidth / 4 * 2, indentNum + 2));

                sw.WriteLine(indent + "}");
                first = false;
            }
        }
    }

    private static void GenerateHelpText(Type currentType, IEnumerable<Error> errors, bool addHelpAndVersionCommands,
        TextWriter textWriter)
    {
        // Help is wrapped at 80 columns: the given errors, the usage examples of the type, then
        // its options.
        var typeResult = ParseEmpty(currentType);
        var sentenceBuilder = new CustomSentenceBuilder();
        var autoBuild = new HelpText(sentenceBuilder, AppParser.GetHeader(), string.Empty)
        {
            MaximumDisplayWidth = 80,
            AdditionalNewLineAfterOption = true,
            AddDashesToOption = true,
            AutoHelp = addHelpAndVersionCommands,
            AutoVersion = addHelpAndVersionCommands
        };

        // Help and version requests are no errors to show.
        var errorLines = errors.Where(e => e.Tag is not (ErrorType.HelpRequestedError or ErrorType.VersionRequestedError))
            .Select(e => "  " + sentenceBuilder.FormatError(e)).ToList();
        if (errorLines.Count > 0)
        {
            autoBuild.AddPreOptionsLine(Environment.NewLine + sentenceBuilder.ErrorsHeadingText());
            autoBuild.AddPreOptionsLines(errorLines);
        }

        var usageLines = HelpText.RenderUsageTextAsLines(typeResult, example => example).ToList();
        if (usageLines.Count > 0)
        {
            autoBuild.AddPreOptionsLine(Environment.NewLine + sentenceBuilder.UsageHeadingText());
            autoBuild.AddPreOptionsLines(usageLines);
        }

        autoBuild.AddPreOptionsLine(string.Empty);
        autoBuild.AddPreOptionsLine(string.Empty);
        autoBuild.AddPreOptionsLine("The following options are available:");
        autoBuild.AddOptions(typeResult);

        textWriter.Write(autoBuild);
        // Sub-options are printed after the standard help, starting at an indent of two.
        AppParser.GenerateSubOptionsHelp(currentType, textWriter,  autoBuild.MaximumDisplayWidth, 2);
    }

    /// <summary>
    /// Parses no arguments into a new instance of the type: the help text takes the type's options
    /// and usage examples from that result.
    /// </summary>
    private static ParserResult<object> ParseEmpty(Type type)
    {
        using var parser = new Parser(with => with.HelpWriter = null);
        return parser.ParseArguments(() => Activator.CreateInstance(type), []);
    }

    private static ParserResult<AppOptions> ParseOptions(CommandLineOptions commandLine)
    {
        using var parser =
            new Parser(with =>
            {
                with.IgnoreUnknownArguments = true;
                with.CaseSensitive = false; // e.g. nolist and NoList equivalent
                with.CaseInsensitiveEnumValues = true; // e.g. median and Median equivalent
            }
        );

        return parser.ParseArguments<AppOptions>(commandLine.Arguments);
    }

    /// <summary> The default app types. </summary>
    private static readonly UniqueList<Type> defaultAppTypes = new UniqueList<Type>();
}

/// <summary> A CommandLineParser custom sentence builder. </summary>
public class CustomSentenceBuilder : SentenceBuilder
{
    /// <summary> The package's own sentences, used for every text not set here. </summary>
    private readonly SentenceBuilder defaults = SentenceBuilder.Create();

    public override Func<string> RequiredWord => defaults.RequiredWord;

    public override Func<string> OptionGroupWord => defaults.OptionGroupWord;

    public override Func<bool, string> HelpCommandText => defaults.HelpCommandText;

    public override Func<bool, string> VersionCommandText => defaults.VersionCommandText;

    /// <summary> Our own errors carry their text; the others are worded by the package. </summary>
    public override Func<Error, string> FormatError =>
        error => error is CustomError custom ? custom.Message : defaults.FormatError(error);

    public override Func<IEnumerable<MutuallyExclusiveSetError>, string> FormatMutuallyExclusiveSetErrors =>
        defaults.FormatMutuallyExclusiveSetErrors;

    /// <summary> Gets the errors heading text. </summary>
    /// <value> The errors heading text. </value>
    public override Func<string> ErrorsHeadingText =>  () =>
        "The following error(s) occured during command line parsing:";

    /// <summary> Gets the usage heading text. </summary>
    /// <value> The usage heading text. </value>
    public override Func<string> UsageHeadingText => () => "Usage / examples:";
}
