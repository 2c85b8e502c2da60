using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibViewer;

/// <summary>
/// Display names and descriptions of the viewer's settings properties, read once from ResSettings.
/// </summary>
public static class LocalizedSettingsProperties
{
	private static ILocalizedProperties localization;

	public static ILocalizedProperties Localization
	{
		get
		{
			if (localization == null)
			{
				var loc = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedSettingsProperties", true);
				loc.LoadFromResManager(ResSettings.ResourceManager);
				localization = loc;
			}
			return localization;
		}
	}
}
