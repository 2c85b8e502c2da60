/*
 * Registers the Pack-and-Go help topics with the active help provider once per process, using
 * German topics when the UI language is German and English otherwise.
 */
namespace QUARONEX.LibViewer.PackAndGoHelp;

using QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Helper class to create Help-Topics
/// </summary>
public static class PackAndGoHelpProviderCreator
{
    private static bool created;

    /// <summary>
    /// Creates HelpProvider.
    /// </summary>
    public static void CreateHelpProvider()
    {
        if (created)
        {
            return;
        }

        HelpTopicProvider provider = HelpTopicProvider.ActiveHelp;

        int id_Home = -1;

        if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
        {
            id_Home = PackAndGoHelpTopics.CreateHelpDE(provider);
        }

        // English is used when the UI language is not German or when the German topics return a
        // negative id.
        if (id_Home < 0)
        {
            id_Home = PackAndGoHelpTopics.CreateHelpEN(provider);
        }

        created = true;
    }
}
