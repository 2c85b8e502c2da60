/*
 * Collects a script file, and every file it pulls in through directive lines at its top, into a
 * dictionary keyed by normalized full path. Add reads the file, stores its text, and then scans
 * the leading lines. A load line recurses into another file, an assembly line loads an assembly,
 * and the first other non-blank line ends the scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;

using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Scripting
{
    public class SourceCollector
    {
        private const string loadKeyword = "//load ";
        private const string loadAssemblyKeyword = "//loadAssembly ";

        [SuppressMessage("Design", "CA1031:Modify 'Add' to catch a more specific allowed exception type, or rethrow the exception.", Justification="OK.")]
        public static string? Add(Dictionary<string, string> addedFiles, string fullPath)
        {
            // Normalizing first makes two spellings of the same path map to one dictionary key.
            fullPath = PathEx.NormalizeRooted(fullPath);

            if (!addedFiles.ContainsKey(fullPath))
            {
                string content;

                using (IStreamHandler csScriptSr = FS.OpenFile(fullPath))
                {
                    // The true flag lets a byte order mark override the UTF-8 default.
                    using (StreamReader sr = new StreamReader(csScriptSr.Stream, Encoding.UTF8, true))
                    {
                        content = sr.ReadToEnd();
                    }
                }

                // Stored before any directive is followed, so a file that loads itself, directly
                // or through a cycle, stops at the ContainsKey check.
                addedFiles.Add(fullPath, content);

                using (var sr = new StringReader(content))
                {
                    string? line = sr.ReadLine();

                    while (line != null)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            if (line.StartsWith(loadKeyword, StringComparison.OrdinalIgnoreCase))
                            {
                                // Keywords match ignoring case. The rest of the line is trimmed of
                                // spaces and then of double quotes, so a quoted lib/util.cs yields
                                // lib/util.cs, resolved against this file's folder.
                                string loadFilename = line.Substring(loadKeyword.Length).Trim().Trim('"');
                                string loadFullPath = PathEx.Combine(PathEx.GetParentPath(fullPath), loadFilename);
                                // The returned text is discarded, and the loaded file's content is
                                // reached only through addedFiles.
                                Add(addedFiles, loadFullPath);
                            }
                            else if (line.StartsWith(loadAssemblyKeyword, StringComparison.OrdinalIgnoreCase))
                            {
                                string assemblyName = line.Substring(loadAssemblyKeyword.Length).Trim().Trim('"');
                                try
                                {
                                    var parentPath = PathEx.GetParentPath(fullPath);
                                    string? assemblyFile = null;
                                    try
                                    {
                                        // If combining fails, assemblyFile stays null and the name
                                        // goes to Assembly.Load instead.
                                        assemblyFile = PathEx.Combine(parentPath, assemblyName);
                                    }
                                    catch
                                    { }

                                    if (assemblyFile != null && FS.FileExistsEx(assemblyFile, 500))
                                    {
                                        Assembly.LoadFrom(assemblyFile);
                                    }
                                    else
                                    {
                                        Assembly.Load(assemblyName);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Assembly failures are only logged, so collection goes on,
                                    // but errors from opening script files are not caught here.
                                    GlobalLog.LogWarning(ex, "Could not load assembly " + assemblyName);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        line = sr.ReadLine();
                    }
                }

                return content;
            }

            // Null means the path was already collected, not that the file is empty.
            return null;
        }
    }
}
