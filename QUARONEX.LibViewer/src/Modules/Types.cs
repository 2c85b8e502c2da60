/*
 * Holds the fixed names of one package and one extension, for matching by name.
 */
namespace QUARONEX.LibViewer.Modules {
	public static class SpecificPackageNames {
		public const string ThirdPartyExtensionsPackageName = "ThirdPartyExtensions";
	}

	public static class SpecificExtensionNames {
		public const string TimeLineExtensionName = "TimeLine";
	}
}
