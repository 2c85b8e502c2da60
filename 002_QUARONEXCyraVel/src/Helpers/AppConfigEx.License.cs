using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.CyraVel.Helpers
{
	internal static partial class AppConfigEx
	{
		/// <summary>
		/// True when the app config needs no licence key or a valid one is stored or entered.
		/// </summary>
		internal static bool CheckLicense(AppConfig appConfig)
		{
			return AppConfigCheck.CheckLicenseValid(appConfig, productEncryption);
		}
	}
}
