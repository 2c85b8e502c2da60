using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// The settings in use (Current) each beside the user's own values of the same kind (User). A
/// category saved to a project takes its values from the project; when it leaves the project it
/// gets the user's values back (see BaseSettings.SetCategorySavedToProject).
/// </summary>
public sealed class SettingsGroup
{
	private readonly List<(BaseSettings Current, BaseSettings User)> settings;

	/// <summary>
	/// Each user copy starts with the values its current settings hold.
	/// </summary>
	public SettingsGroup(IEnumerable<(BaseSettings Current, BaseSettings User)> settings)
	{
		this.settings = settings.ToList();
		foreach (var (current, user) in this.settings)
		{
			current.CopyToUserSettings(user);
		}
	}

	public void SetAllCategoriesSavedToProject(bool saveToProject)
	{
		foreach (var (current, user) in settings)
		{
			current.SetAllCategoriesSavedToProject(user, saveToProject);
		}
	}

	public bool HasProjectSettings()
	{
		return settings.Any(s => s.Current.HasProjectSettings());
	}

	public void SaveSettingsToNode(ExportImportSettings exportSettings, XmlDocument xmlDocument, XmlNode xmlNode, bool isProject)
	{
		foreach (var (current, _) in settings)
		{
			current.SaveToXmlNode(exportSettings, xmlDocument, xmlNode, isProject);
		}
	}

	public void LoadSettingsFromNode(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger, bool isProject, LoadPropFlag flags)
	{
		foreach (var (current, user) in settings)
		{
			current.LoadFromXmlNode(importSettings, xmlNode, errorLogger, isProject, user, flags);
		}
	}

	/// <summary>
	/// The user's values: those of categories not saved to the project come from the current
	/// settings first.
	/// </summary>
	public void SaveUserSettingsToNode(ExportImportSettings exportSettings, XmlDocument xmlDocument, XmlNode xmlNode)
	{
		foreach (var (current, user) in settings)
		{
			current.CopyToUserSettings(user);
			user.SaveToXmlNode(exportSettings, xmlDocument, xmlNode, false);
		}
	}
}
