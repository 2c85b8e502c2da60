/*
 * Registers PDF help topics on a help provider, looking up each chapter key in a dictionary of PDF
 * destinations and counting the successful links. The constructor runs the viewer check first.
 */
namespace QUARONEX.LibGo.WinForms.Helpers;

public class PdfHelpTopicsLinker
{
    private readonly HelpTopicProvider helpProvider;
    private readonly Dictionary<string, string> helpChapters;

    private readonly string pdfFile;

    public int LinkedTopicsCount { get; private set; }

    public PdfHelpTopicsLinker(HelpTopicProvider helpProvider, Dictionary<string, string> helpChapters, string pdfFile)
    {
        this.helpProvider = helpProvider;
        this.helpChapters = helpChapters;
        this.pdfFile = pdfFile;

        PdfHelpTopic.CheckPdfViewer();
    }

    public bool SetHelpTopic(string chapter, Type relatedType, string? subTopic = null)
    {
        // The type's full name serves as the main topic.
        return SetHelpTopic(chapter, relatedType.FullName!, subTopic);
    }

    public bool SetHelpTopic(string chapter, string mainTopic, string? subTopic = null)
    {
        // An unknown chapter registers nothing, returns false and leaves LinkedTopicsCount
        // unchanged.
        if (helpChapters.TryGetValue(chapter, out string? page))
        {
            helpProvider.SetHelpTopic(new PdfHelpTopic(pdfFile, page), mainTopic, subTopic);
            LinkedTopicsCount++;
            return true;
        }
        return false;
    }
}
