/*
 * Converts path strings, for example in a property grid, between a full form and a shortened form.
 * It does this by swapping a leading folder prefix with the name registered for it in the shared
 * static Folders map. ConvertTo shortens a path and ConvertFrom expands one. Both return
 * non-string values and unmatched strings unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class FilePathConverter : StringConverter
    {
        #region static

        /// <summary>
        /// Maps a short name (key) to the full folder prefix it stands for (value); both conversion
        /// directions read this one static map.
        /// </summary>
        public static readonly Dictionary<string, string> Folders = new Dictionary<string, string>();

        public static void RegisterDefaultFolders()
        {
        }

        #endregion

        #region methods

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is string strValue)
            {
                foreach (var folder in Folders)
                {
                    // The match is a case-insensitive prefix test, and the first matching entry in
                    // enumeration order wins. With key "K" and value "C:\Maps", "c:\maps\a.png"
                    // becomes "K\a.png".
                    if (strValue.StartsWith(folder.Value, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return folder.Key + strValue.Substring(folder.Value.Length);
                    }
                }
            }
            return value;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string strValue)
            {
                foreach (var folder in Folders)
                {
                    // The reverse of ConvertTo. With key "K" and value "C:\Maps", "K\a.png"
                    // becomes "C:\Maps\a.png".
                    if (strValue.StartsWith(folder.Key, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return folder.Value + strValue.Substring(folder.Key.Length);
                    }
                }
            }
            return value;
        }

        #endregion
    }
}
