/*
 * Registers help topics on the active help provider once. It uses the German topics when the UI
 * language is German, and falls back to English when the language differs or the German call
 * yields a negative index.
 */
using System.Threading;
using QUARONEX.LibGo.WinForms.Helpers;



namespace QUARONEX.LibViewer.PackAndGoHelp
{
	public static class HelpProviderCreator
	{
		private static bool created;

		public static void CreateHelpProvider()
		{
			if (created)
			{
				return;
			}
			HelpTopicProvider activeHelp = HelpTopicProvider.ActiveHelp;

			int styleIndexHelpPage = -1;
			if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
			{
				styleIndexHelpPage = HelpTopics.CreateHelpDE(activeHelp);
			}
			if (styleIndexHelpPage < 0)
			{
				styleIndexHelpPage = HelpTopics.CreateHelpEN(activeHelp);
			}

			created = true;
		}
	}
}
