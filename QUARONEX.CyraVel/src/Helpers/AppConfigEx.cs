/*
 * Loads a main package's configuration by trying sources in a fixed order. The order is: a
 * caller-given file path, an encrypted .bin in the library folder, an internal XML template named
 * by package and major.minor version, then an XML .Main file in the program's AppConfig folder. It
 * throws only when none of these exists. The caller-given and template sources also get their
 * update repository cleared and auto-update disabled.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.CyraVel.Helpers
{
	internal static class AppConfigEx
	{
		internal static AppConfig ReadAppConfig(Encryption enc, string mainPackageName, string appConfigFilePath = null)
		{
			AppConfig appConfig;
			// A non-empty path wins over every other source and returns at once.
			if (!string.IsNullOrEmpty(appConfigFilePath)) {
				appConfig = AppConfig.ReadNormalAppConfig(mainPackageName, appConfigFilePath, CyraVelVersion.InformationalVersion, true, false, true);
				appConfig.DefaultUpdateRepository = null;
				appConfig.AutoUpdaterMode = AutoUpdaterMode.Disabled;
				appConfig.AllowDisablingUpdater = false;
				return appConfig;
			}

			string filePath = Path.Combine(MiscHelpers.QuaronexLibraryFolder, mainPackageName + ".bin");

			if (File.Exists(filePath)) {
				appConfig = AppConfig.ReadEncryptedAppConfig(enc, mainPackageName, filePath, CyraVelVersion.InformationalVersion, false, false, true);
			}
			else {
				// For package "App" at version 5.1 this gives "App_5.1_INTERNAL.xml" inside
				// AppConfig_Templates.
				filePath = Path.Combine(MiscHelpers.ProgramFolder, "AppConfig_Templates", mainPackageName) +
				           "_" + GetMajorMinorString() + "_INTERNAL.xml";
				if (File.Exists(filePath)) {
					appConfig = AppConfig.ReadNormalAppConfig(mainPackageName, filePath, CyraVelVersion.InformationalVersion, true, false, true);
					appConfig.DefaultUpdateRepository = null;
					appConfig.AutoUpdaterMode = AutoUpdaterMode.Disabled;
					appConfig.AllowDisablingUpdater = false;
					appConfig.IgnoreNotFoundExtensions = true;
				}
				else {
					string appConfigFolder = FileHelpers.GetFullPath(Path.Combine(MiscHelpers.ProgramFolder, "AppConfig"));
					filePath = Path.Combine(appConfigFolder, mainPackageName + ".Main");
					if (File.Exists(filePath)) {
						appConfig = AppConfig.ReadXmlAppConfig(mainPackageName, filePath, appConfigFolder, CyraVelVersion.InformationalVersion, true, true, true);
					}
					else {
						throw new Exception(mainPackageName + ".bin could not be found.");
					}

				}
			}

			return appConfig;
		}

		internal static string GetMajorMinorString()
		{
			var v = CyraVelVersion.Version;
			return v.Major + "." + v.Minor;
		}
	}
}
