using System;
using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Describes one optional add-on. Most fields are read-only once built. Only ExtensionLoader
    /// and IsValid are set afterwards.
    /// </summary>
    public class ExtensionConfig
    {
        // flag whether this extension is only internally used (will be marked accordingly in wizards)
        public readonly bool IsInternal;
        // flag wheter this extension is enabled by default or not
        public readonly bool EnableByDefault = false;
        // order of optional extensions
        public readonly int Order = 0;
        public readonly string ExtensionName;
        // assembly name containing the code for this extension (will automatically be added to Required)
        public readonly string AssemblyName;
        // fully qualified name of the loader type (which is expected to implement IExtensionLoader)
        public readonly string LoaderTypeName;
        // description of this extension
        public readonly string Description;
        // optional category
        public readonly string Category;
        // the type of this extension: Extension or Feature
        public readonly ExtensionType Type;
        // list of required extensions
        public readonly string[] Required;
        // list of optional extensions (extensions that are enhanced by this extension, but do not necessarily need it to work)
        public readonly string[] Optional;
        public readonly FileEntry[] FileEntries;
        // list of not required extensions
        public readonly string[] NotRequired;
        // the associated product version that remains the same for all subsequent uses whether configuring or working with the product
        public readonly string Version;
        // the associated platform, eg win32 or win64, any
        public readonly string Platform;
        //language
        public readonly string Language;
        // assigned extension loader
        public IExtensionLoader ExtensionLoader = null;
        // flag set during import
        public bool IsValid = true;

        public ExtensionConfig(string extensionName, string version, string platform, string language, string description, string category, int order, bool isInternal,
            bool enableByDefault, string assemblyName, string loaderTypeName, ExtensionType type, string[] required, string[] optional, FileEntry[] fileEntries, string[] notRequired)
        {
            ExtensionName = extensionName;
            // An empty or null description falls back to the extension name, so
            // LocalizedDescription and ToString always have text when no loader is assigned.
            if (string.IsNullOrEmpty(description))
            {
                Description = ExtensionName;
            }
            else
            {
                Description = description;
            }
            Version = version;
            Platform = platform;
            Language = language;
            Category = category;
            EnableByDefault = enableByDefault;
            Order = order;
            IsInternal = isInternal;
            AssemblyName = assemblyName;
            LoaderTypeName = loaderTypeName;
            Type = type;

            // modify required if AssemblyName is not empty
            if (AssemblyName != null)
            {
                // The assembly is put first in Required, and only when it is not already listed.
                // So {"B"} with AssemblyName "A" becomes {"A","B"}, and {"B","A"} stays as it is.
                if (required == null || required.Length == 0)
                {
                    required = new[] { AssemblyName };
                }
                else
                {
                    if (Array.IndexOf(required, AssemblyName) == -1)
                    {
                        required = new[] { AssemblyName }.Concat(required).ToArray();
                    }
                }
            }
            // Required stays null only when both required and AssemblyName are null. Requires
            // would then throw when it loops over it.
            Required = required;
            Optional = optional;
            FileEntries = fileEntries;
            NotRequired = notRequired;

            // An Extension is always enabled by default, whatever enableByDefault says. Only a
            // Feature honours the flag.
            if (Type == ExtensionType.Extension)
            {
                EnableByDefault = true;
            }
        }

        /// <summary>
        /// Does nothing until a loader has been assigned.
        /// </summary>
        public void UpdateExtensionStatus()
        {
            if (ExtensionLoader != null)
            {
                ExtensionLoader.UpdateStatus();
            }
        }

        /// <summary>
        /// Adds or removes a leading '*' so that the name carries the marker only when markInternal
        /// is set. "X" with true gives "*X", and "*X" with false gives "X". A null or empty name is
        /// returned as it is.
        /// </summary>
        public static string GetAdjustedName(string name, bool markInternal)
        {
            if (!string.IsNullOrEmpty(name) && name.StartsWith('*') != markInternal)
            {
                return markInternal ? "*" + name : name.Substring(1);
            }
            return name;
        }

        public static string GetMarkedInternalName(string name)
        {
            return GetAdjustedName(name, true);
        }

        /// <summary>
        /// Compares ordinal and case-sensitive against the names in Required, which includes the
        /// assembly name added in the constructor.
        /// </summary>
        public bool Requires(ExtensionConfig config)
        {
            foreach (var extension in Required)
            {
                if (string.Equals(extension, config.ExtensionName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The loader's text wins once a loader is assigned. Before that, the plain description is
        /// used.
        /// </summary>
        public string LocalizedDescription
        {
            get
            {
                return ExtensionLoader == null ? Description : ExtensionLoader.LocalizedDescription;
            }
        }

        /// <summary>
        /// Internal extensions get the '*' marker, so wizards can tell them apart.
        /// </summary>
        public string LocalizedDescriptionEx
        {
            get
            {
                return IsInternal ? GetMarkedInternalName(LocalizedDescription) : LocalizedDescription;
            }
        }

        public string LocalizedCategory
        {
            get
            {
                return ExtensionLoader == null ? Category : ExtensionLoader.LocalizedCategory;
            }
        }

        public override string ToString()
        {
            return LocalizedDescription;
        }
    }
}
