/*
 * Registers help topics with the active help topic provider once, choosing German or French topics
 * by the UI culture when that extension is configured, else falling back to English.
 */
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Helpers;
using System.Threading;

namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
    public static class HelpProviderCreator
    {
        /// <summary>
        /// Set after the first call whatever the outcome, so later calls return at once.
        /// </summary>
        private static bool created;
        public static void CreateHelpProvider(AppConfig appConfig)
        {
            if (created)
                return;
            HelpTopicProvider helpTopicProvider = HelpTopicProvider.ActiveHelp;
            int key = -1;
            string twoLetterISOLanguageName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            if (twoLetterISOLanguageName == "de" && appConfig.ContainsExtension("QUARONEX.View3D.Help_DE"))
            {
                key = HelpTopics.CreateHelpDE(helpTopicProvider);
            }
            else if (twoLetterISOLanguageName == "fr" && appConfig.ContainsExtension("CyraVelHelp_FR"))
            {
                key = HelpTopicsOld.CreateHelpFR(helpTopicProvider);
            }
            // Reached with key still -1 when, for example, the UI culture is "it", so English
            // topics are tried.
            if (key < 0 && appConfig.ContainsExtension("QUARONEX.View3D.Help_EN"))
            {
                key = HelpTopics.CreateHelpEN(helpTopicProvider);
            }
            created = true;
        }
    }
}
