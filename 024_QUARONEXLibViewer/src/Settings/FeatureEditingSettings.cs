using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.Settings;

public class FeatureEditingSettings : BaseSettings
{
	public const string CategoryKey = "Editing";

	private readonly AppConfig appConfig;

	public FeatureEditingSettings(AppConfig appConfig)
		: base("FeatureEditing")
	{
		this.appConfig = appConfig;
		PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], ensureAllAreDefined: true, runIfInheritedClass: false);
		PropBag.Localize(LocalizedSettingsProperties.Localization);
		UpdatePropBagVisibility();
		SetSaveableCategories(CategoryKey);
	}
}
