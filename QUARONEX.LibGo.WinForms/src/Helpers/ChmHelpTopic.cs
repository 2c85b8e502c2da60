/*
 * Shows a compiled HTML help topic for a parent control. A help file on a network path is first
 * copied to a subfolder of the temp directory, and the local copy is opened instead. A missing
 * file produces an information message box rather than an error.
 */
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public sealed class ChmHelpTopic : HelpTopic
    {
        /// <summary>
        /// Path of the compiled help file; it is checked for existence each time the topic is
        /// shown.
        /// </summary>
        public readonly string Url;
        /// <summary>
        /// Passed to Help.ShowHelp as its keyword argument to pick the topic inside the file.
        /// </summary>
        public readonly string Link;

        public ChmHelpTopic(string url, string link)
        {
            this.Url = url;
            this.Link = link;
        }

        public override void ShowHelpTopic(Control parentForm)
        {
            var url = Url;
            if (File.Exists(url))
            {
                try
                {
                    // A copy that fails leaves url pointing at the network file, because the catch
                    // below swallows every exception and the original path is still opened.
                    if (FileHelpers.PathIsNetworkPath(url))
                    {
                        var systemCopyCheckFolder = Path.Combine(Path.GetTempPath(), "CyraVelHelp");

                        if (Directory.Exists(systemCopyCheckFolder) == false)
                        {
                            Directory.CreateDirectory(systemCopyCheckFolder);
                        }

                        systemCopyCheckFolder = Path.Combine(systemCopyCheckFolder, Path.GetFileName(url));
                        // An existing copy with the same file name is reused as is, so a newer
                        // network file is not copied again while the old temp copy remains.
                        if (File.Exists(systemCopyCheckFolder) == false)
                        {
                            File.Copy(Url, systemCopyCheckFolder);
                        }

                        url = systemCopyCheckFolder;
                    }
                }
                catch
                {
                    ;
                }

                Help.ShowHelp(parentForm, url, Link);
            }
            else
            {
                // FindForm gives the form that owns the parent control as the owner of the box;
                // with a null parentForm the box has no owner.
                MessageBoxEx.Show(parentForm?.FindForm(), ResLibGoStrings.Help_file_not_found, ResLibGoStrings.Help,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Information);
            }
        }
    }
}
