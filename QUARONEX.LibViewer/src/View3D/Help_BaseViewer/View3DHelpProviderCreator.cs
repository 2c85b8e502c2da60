using System.Threading;


using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;



namespace QUARONEX.LibViewer.View3D.Help_BaseViewer
{
	/// <summary>
	/// This class initializes help from View3D HTML help files with local or Internet images.
	/// The contents of the help directory must agree with the definition of QUARONEX.Manual.Extension.View3D
	/// in the appconfig.xml file.
	/// </summary>
	public static class View3DHelpProviderCreator
	{
		private static bool created = false;


		/// <summary>
		/// Register View3D help topics.
		/// </summary>
		public static void CreateHelpProvider ( AppConfig appConfig )
		{
			// Registration runs at most once per process; later calls do nothing, even with
			// another AppConfig.
			if ( created ) {
        return;
			}

      HelpTopicProvider helpTopicProvider = HelpTopicProvider.ActiveHelp;
			int topicCount = -1;

      string twoLetterISOLanguageName = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

      if ( twoLetterISOLanguageName == "de" && appConfig.ContainsExtension ( "QUARONEX.Manual.Extension.View3D.DE" ) ) {
        topicCount = View3DHelpTopics.CreateHelpDE ( helpTopicProvider );
      }
      else if ( twoLetterISOLanguageName == "fr" && appConfig.ContainsExtension ( "QUARONEX.Manual.CyraVel.FR" ) ) {
        topicCount = View3DHelpTopicsOld.CreateHelpFR ( helpTopicProvider );
      }
		// English is the fallback whenever no localized set was registered, because topicCount
		// stays -1 unless a German or French set was created.
		if ( topicCount < 0 && appConfig.ContainsExtension ( "QUARONEX.Manual.Extension.View3D.EN" ) ) {
			topicCount = View3DHelpTopics.CreateHelpEN ( helpTopicProvider );
		}

		// The flag is set even if no manual extension exists, so a missing manual is not retried.
		created = true;
	}
	}
}
