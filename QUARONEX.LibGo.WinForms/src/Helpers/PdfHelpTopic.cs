/*
 * Opens a PDF help file in the SumatraPDF executable found under the third-party library folder,
 * either at a page number or at a named destination. It shows a warning box when the viewer or the
 * file is missing. The viewer path, argument templates and language are static and shared by all
 * topics. CheckPdfViewer fills in the path and language.
 */
using QUARONEX.LibGo.Helpers;

using System.Diagnostics;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed class PdfHelpTopic : HelpTopic
{
    /// <summary>
    /// Links starting with this prefix are page numbers, e.g. "page_12" is opened with -page 12.
    /// </summary>
    public const string PagePrefix = "page_";

    public static string PdfViewerPath = null!;

    /// <summary>
    /// Placeholders: {0} is the file path, {1} the destination or page, {2} the language.
    /// </summary>
    public static string OpenLinkArguments = "-reuse-instance -named-dest \"{1}\" -lang {2} \"{0}\"";
    public static string OpenPageArguments = "-reuse-instance -page {1} -lang {2} \"{0}\"";
    public static string Language = "en";

    private static bool viewerChecked = false;

    /// <summary>
    /// Only the first call sets the path and language. UI languages outside the listed ones keep
    /// "en".
    /// </summary>
    public static void CheckPdfViewer()
    {
        if (!viewerChecked)
        {
            PdfViewerPath = Path.Combine(MiscHelpers.ThirdPartyLibraryFolder, "SumatraPDF", "SumatraPDF.exe");

            string lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            switch (lang)
            {
                case "de":
                case "fr":
                case "fa":
                case "ru":
                case "ar":
                case "pt":
                case "es":
                    Language = lang;
                    break;
            }
        }

        viewerChecked = true;
    }

    public readonly string Url;
    public readonly string Link;

    public PdfHelpTopic(string url, string link)
    {
        Url = url;
        Link = link;
    }

    public override void ShowHelpTopic(System.Windows.Forms.Control parentForm)
    {
        string filepath = Url;

        if (!string.IsNullOrEmpty(PdfViewerPath) && File.Exists(PdfViewerPath))
        {
            if (File.Exists(filepath))
            {
                string filename;
                // Example: the Link "page_7" produces -page 7.
                if (Link.StartsWith(PagePrefix))
                {
                    filename = string.Format(OpenPageArguments, filepath, Link.Substring(PagePrefix.Length), Language);
                }
                else
                {
                    string review = Link;
                    // Keeps only the text before the first double quote when that quote is not the
                    // first character, so "intro\"x" becomes intro.
                    int iStop = review.IndexOf('\"');
                    if (iStop > 0)
                    {
                        review = review.Substring(0, iStop);
                    }
                    filename = string.Format(OpenLinkArguments, filepath, review, Language);
                }

                Process.Start(PdfViewerPath, filename);
            }
            else
            {
                MessageBoxEx.Show(parentForm?.FindForm(), ResLibGoStrings.Help_file_not_found, ResLibGoStrings.Help, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            }
        }
        else
        {
            MessageBoxEx.Show(parentForm?.FindForm(), "PDF Viewer not found.", ResLibGoStrings.Help, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        }
    }
}
