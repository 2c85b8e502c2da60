/*
 * Keeps a case-insensitive registry of file extensions, each with a description and a flag saying
 * whether files of that type can be created. KnownFileExtensions answers open and create checks
 * and builds file-dialog filter strings. For creatable types it delegates the "Description
 * (*ext)|*ext" form to KnownFileExtension.GetFileFilter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    public class KnownFileExtension
    {
        public readonly string Extension;

        /// <summary>Description without extension</summary>
        public readonly string Description;

        public readonly bool Creation;

        /// <summary>
        /// Joins the pairs with "|". For example, (".txt", "Text") and (".csv", "Table") give "Text
        /// (*.txt)|*.txt|Table (*.csv)|*.csv". An empty sequence gives an empty string.
        /// </summary>
        public static string
        GetFileFilter(IEnumerable<KnownFileExtension> extensions)
        {
            var sw = new StringWriter();
            bool first = true;
            foreach (var ext in extensions)
            {
                if (!first)
                    sw.Write("|");
                else
                    first = false;
                sw.Write(ext.Description);
                sw.Write(" (*");
                sw.Write(ext.Extension);
                sw.Write(")|*");
                sw.Write(ext.Extension);
            }
            return sw.ToString();
        }

        /// <param name="description">Description without extension</param>
        public
        KnownFileExtension(string extension, string description, bool creation)
        {
            this.Extension   = extension;
            this.Description = description;
            this.Creation    = creation;
        }
    }

    public class KnownFileExtensions : System.Collections.Generic.IEnumerable<string>
    {
        /// <summary>
        /// Keys compare without regard to case, so ".TXT" and ".txt" are one entry.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, KnownFileExtension> dict = new System.Collections.Generic.Dictionary<string, KnownFileExtension>(System.StringComparer.InvariantCultureIgnoreCase);

        public bool
        Add(KnownFileExtension extension)
        {
            // Returns true only for a new key. An existing entry is replaced only when the new one
            // is creatable and the stored one is not, and false is returned even then.
            if (dict.TryGetValue(extension.Extension, out var ext))
            {
                if (extension.Creation && !ext.Creation)
                    dict[extension.Extension] = extension; // First extension is the one used for creation
            }
            else
            {
                dict.Add(extension.Extension, extension);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any registered extension can be opened. A null argument makes the dictionary lookup
        /// throw.
        /// </summary>
        public bool
        CanOpen(string extension) { return dict.TryGetValue(extension, out _); }

        public bool
        CanCreate(string extension) { return (dict.TryGetValue(extension, out var ext) && ext.Creation); }

        public bool
        TryGetKnownExtension(string extension, out KnownFileExtension knownFileExtension)
        {
            return dict.TryGetValue(extension, out knownFileExtension);
        }

        public System.Collections.Generic.IEnumerator<string>
        GetEnumerator()
        {
            return this.dict.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.dict.Keys.GetEnumerator();
        }

        public string
        GetOpenFileFilter()
        {
            // Produces patterns separated by semicolons, with a trailing semicolon. For example,
            // ".txt" and ".csv" give "*.txt;*.csv;".
            var sw = new StringWriter();
            foreach (var ext in this)
            {
                sw.Write("*");
                sw.Write(ext);
                sw.Write(";");
            }
            return sw.ToString();
        }

        public string
        GetCreateFileFilter()
        {
            // Only creatable entries are included, in the dictionary's enumeration order.
            return KnownFileExtension.GetFileFilter(dict.Values.Where(ext => ext.Creation));
        }
    }
}
