/*
 * Carries state across one project load or save. It resolves layer sources that can no longer be
 * found by asking the user, then remembers the answer as a prefix rewrite so later layers under
 * the same moved folder or the same connection are fixed without asking. It also reads and writes
 * application and version attributes on the project node. CheckFilePath is called once per layer
 * and shares oldPath, replacePath and doNotAskAgain between calls, setting
 * ProjectChangedWhileLoading whenever it returns a source that differs from the stored one.
 * ExportApplicationAndVersion writes the attributes that CheckApplicationAndVersion later reads
 * back and compares with the running application.
 */
using System;
using System.IO;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using System.Windows.Forms;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerExportImportSettings : ExportImportSettings
    {
        public readonly MapViewerManager Main;
        public ISpatRef DefaultSpatRef;
        public ISpatRef TargetSpatRef;
        public string Application;
        public Version Version;
        public string InfoVersion;
        public Version LibGoVersion;
        /// <summary>
        /// Set to true by CheckFilePath whenever a layer source is replaced; nothing in this class
        /// resets it.
        /// </summary>
        public bool ProjectChangedWhileLoading;
        public readonly bool MightBeDifferentLayer;

        /// <summary>
        /// Rewrite learned from the last answer: a missing file path starting with oldPath
        /// (ignoring case) gets that prefix replaced by replacePath; for connection strings both
        /// hold whole strings that must match exactly.
        /// </summary>
        protected string oldPath;
        protected string replacePath;

        /// <summary>
        /// Set once the user cancels a prompt. After that, every unresolved source returns null
        /// without asking, though a stored rewrite is still tried first.
        /// </summary>
        protected bool doNotAskAgain;
        
        public LayerExportImportSettings(MapViewerManager main, string folder, bool useSaveEmbeddedId = false, bool exportSymbolPreviews = true, bool mightBeDifferentLayer = false)
            : base (folder, useSaveEmbeddedId, exportSymbolPreviews)
        {
            Main = main;
            MightBeDifferentLayer = mightBeDifferentLayer;
        }

        public LayerExportImportSettings(MapViewerManager main, ExportImportSettings other, bool mightBeDifferentLayer = false)
            : base(other)
        {
            Main = main;
            MightBeDifferentLayer = mightBeDifferentLayer;
        }

        /// <summary>
        /// Returns the source to load from, or null when the layer should be skipped. Rooted paths
        /// are treated as files or folders, and anything else as a connection string.
        /// </summary>
        public string CheckFilePath(string layerName, string path)
        {
            if (PathEx.IsPathRootedValidNormal(path))
            {
                string postFix = string.Empty;

                // Splits an archive path from its entry. For example, C:\x\a.zip\in\b.shp gives
                // path C:\x\a.zip and postFix \in\b.shp. Only the archive part is checked and
                // replaced, and the postfix is appended again on return; .kmz is searched only
                // when no .zip\ occurs.
                int index = path.LastIndexOf(".zip\\", StringComparison.InvariantCultureIgnoreCase);
                if (index == -1)
                {
                    index = path.LastIndexOf(".kmz\\", StringComparison.InvariantCultureIgnoreCase);
                }

                if (index >= 0)
                {
                    index += 4; // length of ".zip" or ".kmz"
                    postFix = path.Substring(index);
                    path = path.Substring(0, index);
                }

                string newPath = path;
                
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    // The stored rewrite is used only if its result exists; otherwise control
                    // falls through to asking the user.
                    if (!string.IsNullOrEmpty(oldPath) && !string.IsNullOrEmpty(replacePath) && path.StartsWith(oldPath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        newPath = replacePath + path.Substring(oldPath.Length);
                        if (File.Exists(newPath) || Directory.Exists(newPath))
                        {
                            if (newPath != path)
                            {
                                ProjectChangedWhileLoading = true;
                            }
                            return newPath.GetProperFilePathCapitalization() + postFix;
                        }
                    }

                    if (doNotAskAgain)
                    {
                        return null;
                    }
                    var question = MessageBoxEx.Show(
                        string.Format(ResLibViewerStrings._0__could_not_be_found__Do_you_want_to_specify_a_new_filepath_, path), 
                        ResLibViewerStrings.Load_Layer,
                        MessageBoxExButtons.YesNoCancel,
                        MessageBoxExIcon.Question);
                    // No keeps prompting for later layers, while Cancel suppresses all further
                    // prompts; both skip this layer.
                    if (question != MessageBoxExResult.Yes)
                    {
                        if (question == MessageBoxExResult.Cancel)
                        {
                            doNotAskAgain = true;
                        }
                        return null;
                    }

                    string ext = Path.GetExtension(path);
                    // A .gdb path is chosen as a folder and any other path as a file filtered by
                    // its own extension; a cancelled dialog leaves newPath null, so the method
                    // returns null.
                    if ((ext != null) && (ext.ToLower() == ".gdb"))
                    {
                        newPath = GuiHelpers.BrowseDirectory(null, null, false, string.Format(ResLibViewerStrings.Select__0_, Path.GetFileName(path)));
                        if ((newPath != null) && (newPath != path))
                        {
                            ProjectChangedWhileLoading = true;
                        }
                    }
                    else
                    {
                        var openFileDialog = new OpenFileDialog
                        {
                            Filter = "(*" + ext + ")|*" + ext,
                            Multiselect = false,
                            FilterIndex = 1,
                            RestoreDirectory = true,
                            FileName = Path.GetFileName(path),
                            Title = string.Format(ResLibViewerStrings.Select__0_, Path.GetFileName(path))
                        };

                        if ((GuiHelpers.ShowDialogEx(openFileDialog) == DialogResult.OK) && (openFileDialog.FileNames.Length > 0))
                        {
                            newPath = openFileDialog.FileName;
                            if (newPath != path)
                            {
                                ProjectChangedWhileLoading = true;
                            }
                        }
                        else
                        {
                            newPath = null;
                        }
                    }

                    if (newPath != null)
                    {
                        // Learns the rewrite from the longest common tail of the two paths. For
                        // example, C:\old\data\a.shp replaced by D:\new\data\a.shp share
                        // \data\a.shp (11 chars): the loop stops at 12 and the decrement gives 11.
                        // The rule becomes C:\old to D:\new, so a later C:\old\other\b.shp
                        // resolves to D:\new\other\b.shp.
                        int min = Math.Min(path.Length, newPath.Length);
                        int suffixLength;
                        for (suffixLength = 1; suffixLength <= min; suffixLength++)
                        {
                            if (path[path.Length - suffixLength] != newPath[newPath.Length - suffixLength])
                            {
                                break;
                            }
                        }
                        // After the loop suffixLength is one past the matching tail length, or min
                        // + 1 when all compared characters match, so after the decrement it lies
                        // between 0 and min.
                        suffixLength--;
                        // When one path is entirely a suffix of the other (suffixLength == min), no rule
                        // is stored.
                        if ((suffixLength >= 0) && (suffixLength < min))
                        {
                            oldPath = path.Substring(0, path.Length - suffixLength);
                            replacePath = newPath.Substring(0, newPath.Length - suffixLength);
                        }
                    }
                }

                return newPath == null ? null : newPath.GetProperFilePathCapitalization() + postFix;
            }

            // For connection strings the last replacement is reused, without a prompt, only when
            // this string exactly equals the one it replaced.
            if (oldPath == path)
            {
                return replacePath;
            }

            if (doNotAskAgain)
            {
                return null;
            }
            var result = MessageBoxEx.Show(
                string.Format(ResLibViewerStrings._0__could_not_be_opened__Do_you_want_to_specify_a_new_connection_, layerName), 
                ResLibViewerStrings.Load_Layer,
                MessageBoxExButtons.YesNoCancel,
                MessageBoxExIcon.Question);
            if (result != MessageBoxExResult.Yes)
            {
                if (result == MessageBoxExResult.Cancel)
                {
                    doNotAskAgain = true;
                }
                return null;
            }

            // The chosen connection string is returned even if it is unchanged; a different one is
            // also stored as the replacement for this exact source string.
            var form = new SelectConnectionStringForm(ConnectionStore.Instance);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                if (form.ConnectionString != null)
                {
                    string connectionString = form.ConnectionString.Value.Item2.GetConnectionString();
                    if (connectionString != path)
                    {
                        ProjectChangedWhileLoading = true;

                        oldPath = path;
                        replacePath = connectionString;
                    }
                    return connectionString;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the application and version attributes saved on projectNode into the public
        /// fields. It shows a warning when the project was written by a newer version than the one
        /// running; passing null or empty for minLibGoVersionNode skips the minimum-version
        /// shortcut.
        /// </summary>
        public void CheckApplicationAndVersion(XmlNode projectNode, ImportErrorLogger errorLogger,
            string applicationNode = "Application",
            string versionNode = "Version",
            string infoVersionNode = "InfoVersion",
            string libGoVersionNode = "LibGoVersion",
            string minLibGoVersionNode = "MinLibGoVersion")
        {
            // Cleared first so values from a previously checked project do not remain when an
            // attribute is missing.
            Application = null;
            Version = null;
            InfoVersion = null;
            LibGoVersion = null;

            this.importOptionalAttribute(projectNode, applicationNode, ref Application, errorLogger);
            this.importOptionalAttribute(projectNode, versionNode, ref Version, errorLogger);
            this.importOptionalAttribute(projectNode, libGoVersionNode, ref LibGoVersion, errorLogger);

            // Without an application attribute, no further checks or warnings happen.
            if (!string.IsNullOrEmpty(Application))
            {
                // InfoVersion falls back to the text of Version when its own attribute is not
                // imported.
                if (!this.importOptionalAttribute(projectNode, infoVersionNode, ref InfoVersion, errorLogger))
                {
                    if (Version != null)
                    {
                        InfoVersion = Version.ToString();
                    }
                }

                string appName = QUARONEX.LibGo.ApplicationInfo.Name;
                Version appVersion = QUARONEX.LibGo.ApplicationInfo.Version;
                if (Application == "QUARONEX.LibGo") // check for old projects having QUARONEX.LibGo as application name
                {
                    appName = "QUARONEX.LibGo";
                    appVersion = QUARONEX.LibGo.ApplicationInfo.LibGoVersion;
                }

                // If the project names a minimum library version that the running library meets,
                // it is accepted with no warning, even when a newer application wrote it.
                if (!string.IsNullOrEmpty(minLibGoVersionNode)) // don't check for old style project files that don't have this attribute
                {
                    Version minLibGoVersion = null;
                    if (this.importOptionalAttribute(projectNode, minLibGoVersionNode, ref minLibGoVersion, errorLogger))
                    {
                        if ((minLibGoVersion != null) && (QUARONEX.LibGo.ApplicationInfo.LibGoVersion >= minLibGoVersion))
                        {
                            return;
                        }
                    }
                }

                // A project from another application is judged by library version, and one from
                // this application by application version. For example, a file with Version 3.2
                // opened here at 3.1, with no usable minimum, shows the warning.
                if (Application != appName)
                {
                    if ((LibGoVersion != null) && (LibGoVersion > QUARONEX.LibGo.ApplicationInfo.LibGoVersion))
                    {
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Warning_Outdated_Version, Application + " " + InfoVersion),
                            QUARONEX.LibGo.ResLibGoStrings.Warning, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    }
                }
                else
                {
                    if ((Version != null) && (Version > appVersion))
                    {
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Warning_Outdated_Version, Application + " " + InfoVersion),
                            QUARONEX.LibGo.ResLibGoStrings.Warning, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the running application's name, versions and, unless minLibGoVersionNode is null
        /// or empty, its minimum library version, under the same attribute names that
        /// CheckApplicationAndVersion reads.
        /// </summary>
        public void ExportApplicationAndVersion(XmlDocument xmlDoc, XmlNode projectNode,
            string applicationNode = "Application",
            string versionNode = "Version",
            string infoVersionNode = "InfoVersion",
            string libGoVersionNode = "LibGoVersion",
            string minLibGoVersionNode = "MinLibGoVersion")
        {
            this.exportAttribute(xmlDoc, projectNode, applicationNode, QUARONEX.LibGo.ApplicationInfo.Name);
            this.exportAttribute(xmlDoc, projectNode, versionNode, QUARONEX.LibGo.ApplicationInfo.Version);
            this.exportAttribute(xmlDoc, projectNode, infoVersionNode, QUARONEX.LibGo.ApplicationInfo.InfoVersion);
            this.exportAttribute(xmlDoc, projectNode, libGoVersionNode, QUARONEX.LibGo.ApplicationInfo.LibGoVersion);

            if (!string.IsNullOrEmpty(minLibGoVersionNode)) // don't export them for old style project files that don't know about this attribute
            {
                this.exportAttribute(xmlDoc, projectNode, minLibGoVersionNode, QUARONEX.LibGo.ApplicationInfo.MinLibGoVersion);
            }
        }
    }
}
