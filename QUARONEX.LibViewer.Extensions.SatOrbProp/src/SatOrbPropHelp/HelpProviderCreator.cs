/*
 * Registers the extension's help topics with the active help provider once per process. German
 * topics are chosen for a German UI culture, with English as the fallback.
 */
namespace QUARONEX.LibViewer.Extensions.SatOrbProp.SatOrbPropHelp
{
    using System.Threading;
    using QUARONEX.LibGo.WinForms.Helpers;

    public static class HelpProviderCreator
    {
        static bool created = false;

        public static void CreateHelpProvider()
        {
            if (created) return;
            HelpTopicProvider helpTopicProvider = HelpTopicProvider.ActiveHelp;

            var result = -1;
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
            {
                result = HelpTopics.CreateHelpDE(helpTopicProvider);
            }
            // English topics are used when the culture is not German or when the German routine
            // returns a negative value.
            if (result < 0)
            {
                result = HelpTopics.CreateHelpEN(helpTopicProvider);
            }
            // The flag is set whatever the result, so a failed registration is not retried.
            created = true;
        }
    }
}
