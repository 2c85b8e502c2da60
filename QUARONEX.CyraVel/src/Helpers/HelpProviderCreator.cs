/*
 * Fills the active help provider with topics at most once, choosing a topic set by edition and UI
 * language. A negative result from a language-specific creator, or no matching language, falls
 * back to English.
 */
using System.Threading;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.CyraVel.Helpers
{
	public static class HelpProviderCreator
	{
		private static bool created;

		public static void CreateHelpProvider(bool isExpress)
		{
			if (created) {
				return;
			}
			var helpProvider = HelpTopicProvider.ActiveHelp;
			var res = -1;
			string currentLang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			if (isExpress) {
				if (currentLang == "de") {
					res = HelpTopicsExpress.CreateHelpDE(helpProvider);
				}
				if (res < 0) {
					res = HelpTopicsExpress.CreateHelpEN(helpProvider);
				}
			}
			else {
				if (currentLang == "de") {
					res = HelpTopics.CreateHelpDE(helpProvider);
				}
				else if (currentLang == "fr") {
					res = HelpTopicsOld.CreateHelpFR(helpProvider);
				}

				if (res < 0) {
					res = HelpTopics.CreateHelpEN(helpProvider);
				}
			}

			// Set only after the creators return, so an exception leaves it false and a later call
			// tries again.
			created = true;
		}
	}
}
