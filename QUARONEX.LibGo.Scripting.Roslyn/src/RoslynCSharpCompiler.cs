/*
 * Compiles named C# source strings in memory into a library and loads it into the running process.
 * Reference paths are collected through MiscHelpers from the assemblies of the given types and, if
 * requested, from every assembly loaded in the current AppDomain. Each collection call also
 * receives an ignore list. When types are given, a using directive for each distinct namespace is
 * put in front of every source before parsing. If compilation fails, the error diagnostics are
 * joined into an exception; otherwise the emitted bytes are loaded as an assembly.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QUARONEX.LibGo.Scripting.Roslyn
{
    public class RoslynCSharpCompiler : ICodeCompiler
    {
        /// <summary>
        /// Fixed at construction; defaults to 500 when no value is passed.
        /// </summary>
        public int Priority { get; }

        public RoslynCSharpCompiler(int priority=500)
        {
            Priority = priority;
        }

        public System.Reflection.Assembly CompileCode(Dictionary<string, string> code, System.Type[] usedTypes, bool referenceLoadedAssemblies = false)
        {
            List<string> referencedAssemblies = new List<string>();
            UniqueList<string> ignoreAssemblies = new UniqueList<string>();
            // Filled before any path collection, because every GetReferencedAssembliesPaths call
            // below is given this list.
            MiscHelpers.AddIgnoreAssemblies(ignoreAssemblies);

            foreach (var usedType in usedTypes)
            {
                var assembly = usedType.Assembly;
                MiscHelpers.GetReferencedAssembliesPaths(assembly, referencedAssemblies, ignoreAssemblies);
            }

            if (referenceLoadedAssemblies)
            {
                foreach (var loadedAssembly in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    MiscHelpers.GetReferencedAssembliesPaths(loadedAssembly, referencedAssemblies, ignoreAssemblies);
                }
            }

            List<SyntaxTree> syntaxTrees = new List<SyntaxTree>();
            foreach (var codeKeyValue in code)
            {
                var key = codeKeyValue.Key;
                var value = codeKeyValue.Value;

                // With no used types, the source is parsed unchanged. Types System.String and
                // System.Int32 share the namespace System, so only one "using System;" line is
                // added.
                if (usedTypes.Length > 0)
                {
                    var sb = new System.Text.StringBuilder();
                    UniqueList<string> namespaces = new UniqueList<string>();

                    foreach (var usedType in usedTypes)
                    {
                        var ns = usedType.Namespace;
                        if (!namespaces.Contains(ns))
                        {
                            sb.AppendLine($"using {ns};");
                            namespaces.Add(ns);
                        }
                    }

                    sb.AppendLine();
                    sb.Append(codeKeyValue.Value);

                    value = sb.ToString(); ;
                }

                // Each dictionary key becomes the syntax tree's path.
                var syntaxTree = CSharpSyntaxTree.ParseText(value,
                    new CSharpParseOptions(LanguageVersion.Latest, Microsoft.CodeAnalysis.DocumentationMode.Parse, Microsoft.CodeAnalysis.SourceCodeKind.Regular),
                    key, encoding: null);
                syntaxTrees.Add(syntaxTree);
            }

            var references = new List<MetadataReference>(referencedAssemblies.Count);
            foreach (var assembly in referencedAssemblies)
            {
                references.Add(MetadataReference.CreateFromFile(assembly));
            }

            // allowUnsafe lets the sources use unsafe code.
            var compilation = CSharpCompilation.Create(FileHelpers.GetRandomFileName(), syntaxTrees.ToArray(), references,
                new CSharpCompilationOptions(
                    OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: OptimizationLevel.Release, allowUnsafe: true));

            using (var stream = new MemoryStream())
            {
                var compilationResult = compilation.Emit(stream);

                if (!compilationResult.Success)
                {
                    // Only errors and warnings raised to errors are kept; plain warnings are
                    // dropped from the message.
                    IEnumerable<Diagnostic> failures = compilationResult.Diagnostics.Where(diagnostic =>
                        diagnostic.IsWarningAsError ||
                        diagnostic.Severity == DiagnosticSeverity.Error);

                    var sb = new System.Text.StringBuilder();
                    foreach (Diagnostic diagnostic in failures)
                    {
                        // Each line holds only the diagnostic Id and message, with no file or
                        // position.
                        sb.AppendLine($"{diagnostic.Id}: {diagnostic.GetMessage()}");
                    }

                    throw new Exception(sb.ToString());
                }

                // ToArray copies the whole buffer whatever the stream position, so no rewind is
                // needed after Emit.
                return System.Reflection.Assembly.Load(stream.ToArray());
            }
        }

    }
}
