/*
 * Keeps a named group of settings in a property bag and lets chosen categories be stored with a
 * project instead of in user settings. SetSaveableCategories registers category keys and maps each
 * cleaned category label back to its key. SetCategorySavedToProject flips a category's flag,
 * copies its values between this bag and a user-settings bag, relabels it with a save-to-project
 * suffix and raises an event. SaveToXmlNode and LoadFromXmlNode write and read a NodeName +
 * "_Saved" list of flagged keys for projects, and loading flips flags to match that list before it
 * imports values.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.Settings;

public abstract class BaseSettings : IProperties
{
	/// <summary>
	/// Name of the XML element for these values, also the prefix of the "_Saved" element and the
	/// name used in warnings.
	/// </summary>
	public readonly string NodeName;
	/// <summary>
	/// Raised only after a category's flag really changes, with this instance, the category key and
	/// the new flag.
	/// </summary>
	public event Action<BaseSettings, string, bool>? CategorySavedToProjectChangedEvent;

	/// <summary>
	/// Returns the spec's read-only flag; an unknown property name logs a warning and counts as not
	/// locked.
	/// </summary>
	public bool IsPropertyLocked(string propName)
	{
		if (PropBag.PropSpecs.TryGetValue(propName, out var propSpec))
		{
			return propSpec.IsReadOnly;
		}
		GlobalLog.LogWarning(LoggingStackTrace.Create(), NodeName + " does not contain property " + propName + ".");
		return false;
	}

	public readonly PropBag PropBag = new();
	/// <summary>
	/// One registered category: its key, its cleaned label without the suffix, and whether it is
	/// currently saved to the project.
	/// </summary>
	private class SaveableCategory(string key)
	{
		public readonly string Key = key;
		public string Label = string.Empty;
		public bool IsCurrentlySaved { get; set; }
	}
	/// <summary>
	/// Keyed by category key, case-insensitive; labelDict below uses the default comparer, so label
	/// lookups are case-sensitive.
	/// </summary>
	private readonly Dictionary<string, SaveableCategory> saveableCategories = new(StringComparer.InvariantCultureIgnoreCase);
	private readonly Dictionary<string, SaveableCategory> labelDict = [];
	/// <summary>
	/// Appended to the labels of saved categories and stripped again by GetCleanedCategoryLabel.
	/// </summary>
	private readonly string saveToProjectSuffix;

	protected BaseSettings(string nodeName)
	{
		this.NodeName = nodeName;
		saveToProjectSuffix = " (" + ResLibViewerStrings.Save_to_Project + ")";
	}

	/// <summary>
	/// Strips the suffix case-insensitively, then trims tabs and spaces, so "\tGrid" plus the
	/// suffix becomes "Grid".
	/// </summary>
	public string GetCleanedCategoryLabel(string catLabel)
	{
		if (catLabel.EndsWith(saveToProjectSuffix, StringComparison.InvariantCultureIgnoreCase))
		{
			catLabel = catLabel[..^saveToProjectSuffix.Length];
		}
		return catLabel.Trim('\t', ' ');
	}
	/// <summary>
	/// Reverse lookup from a displayed label; returns false with a null key when the label is not
	/// registered.
	/// </summary>
	public bool IsLabelForSaveableCategory(string label, out string? catKey)
	{
		var catLabel = GetCleanedCategoryLabel(label);
		var isCat = labelDict.TryGetValue(catLabel, out var saveableCategory);
		if (isCat)
		{
			catKey = saveableCategory!.Key;
			return isCat;
		}
		catKey = null;
		return isCat;
	}
	public bool IsSaveableCategory(string catKey, out bool isCurrentlySaved)
	{
		var isCat = saveableCategories.TryGetValue(catKey, out var saveableCategory);
		if (isCat)
		{
			isCurrentlySaved = saveableCategory!.IsCurrentlySaved;
			return isCat;
		}
		isCurrentlySaved = false;
		return isCat;
	}
	/// <summary>
	/// PropBag must already hold its specs, because labels are read from them here; earlier
	/// registrations are discarded, and keys that clash after ToCategoryKey make Dictionary.Add
	/// throw.
	/// </summary>
	protected void SetSaveableCategories(params string[] categories)
	{
		saveableCategories.Clear();
		labelDict.Clear();
		foreach (var catKey in categories.Select(PropBag.APropSpec.ToCategoryKey))
		{
			saveableCategories.Add(catKey, new SaveableCategory(catKey));
		}
		foreach (var spec in PropBag.PropSpecs.Values)
		{
			if (saveableCategories.TryGetValue(spec.CategoryKey, out var sCat))
			{
				var label = GetCleanedCategoryLabel(spec.Category);
				// The first spec's label wins for each category; later specs with the same label
				// are skipped.
				if (labelDict.TryAdd(label, sCat))
				{
					sCat.Label = label;
				}
			}
		}
	}
	/// <summary>
	/// Turning the flag off copies the user-settings values into this bag; turning it on copies
	/// this bag's values into the user settings. Unknown keys or an unchanged flag do nothing.
	/// </summary>
	public void SetCategorySavedToProject(BaseSettings userSettings, string catKey, bool saveToProject)
	{
		if (saveableCategories.TryGetValue(catKey, out var sCat) && (sCat.IsCurrentlySaved != saveToProject))
		{
			sCat.IsCurrentlySaved = saveToProject;
			var catLabel = sCat.Label;
			if (saveToProject)
			{
				catLabel += saveToProjectSuffix;
			}
			PropBag.SuspendPropBagChanges();
			if (!saveToProject)
			{
				userSettings.PropBag.CopyValuesTo(PropBag, spec => catKey.Equals(spec.CategoryKey, StringComparison.InvariantCultureIgnoreCase));
			}
			else
			{
				PropBag.CopyValuesTo(userSettings.PropBag, spec => catKey.Equals(spec.CategoryKey, StringComparison.InvariantCultureIgnoreCase));
			}
			// Every spec of the category gets the label with or without the suffix, so the grid
			// shows which categories are saved.
			foreach (var spec in PropBag.PropSpecs.Values)
			{
				if (catKey.Equals(spec.CategoryKey, StringComparison.InvariantCultureIgnoreCase))
				{
					spec.SetLocalizedCategory(catKey, catLabel);
				}
			}
			PropBag.ResumePropBagChanges();
			CategorySavedToProjectChangedEvent?.Invoke(this, catKey, saveToProject);
		}
	}
	public void SetAllCategoriesSavedToProject(BaseSettings userSettings, bool saveToProject)
	{
		foreach (var catKey in saveableCategories.Keys)
		{
			SetCategorySavedToProject(userSettings, catKey, saveToProject);
		}
	}
	/// <summary>
	/// Outside a project the whole bag is written. In a project the "_Saved" element is always
	/// written, and values are written only when at least one category is flagged, filtered to the
	/// flagged categories.
	/// </summary>
	public void SaveToXmlNode(ExportImportSettings exportSettings, XmlDocument xmlDocument, XmlNode xmlNode, bool isProject)
	{
		bool saveSettings;
		if (isProject)
		{
			saveSettings = false;
			XmlNode isSavedNode = XmlHelper.createNode(xmlDocument, xmlNode, NodeName + "_Saved");
			foreach (var catKey in saveableCategories.Values)
			{
				if (catKey.IsCurrentlySaved)
				{
					XmlHelper.createNode(xmlDocument, isSavedNode, catKey.Key);
					saveSettings = true;
				}
			}
		}
		else
		{
			saveSettings = true;
		}
		if (saveSettings)
		{
			XmlNode node = XmlHelper.createNode(xmlDocument, xmlNode, this.NodeName);
			PropBag.ExportPropertiesToXml(exportSettings, xmlDocument, node, false, isProject
				? spec => saveableCategories.TryGetValue(spec.CategoryKey, out var sCat) && sCat.IsCurrentlySaved
				: null);
		}
	}
	/// <summary>
	/// For projects, flags are synced to the "_Saved" list first; a missing list means every
	/// flagged category is switched off. Returns whether a NodeName element was found.
	/// </summary>
	public bool LoadFromXmlNode(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger, bool isProject, BaseSettings userSettings,
		LoadPropFlag flags = LoadPropFlag.None)
	{
		bool isSettingsFoundInXml;
		if (isProject)
		{
			UniqueList<string> foundInXmlCatKeys = new(StringComparer.InvariantCultureIgnoreCase);
			XmlNode? isSavedNode = xmlNode.SelectSingleNode(this.NodeName + "_Saved");
			if (isSavedNode != null)
			{
				foreach (XmlNode catKeyNode in isSavedNode.ChildNodes)
				{
					foundInXmlCatKeys.Add(catKeyNode.Name);
				}
			}

			foreach (var catKey in saveableCategories.Values)
			{
				if (catKey.IsCurrentlySaved != foundInXmlCatKeys.Contains(catKey.Key))
				{ //switch setting
					SetCategorySavedToProject(userSettings, catKey.Key, !catKey.IsCurrentlySaved);
				}
			}
		}
		var node = xmlNode.SelectSingleNode(this.NodeName);
		if (node != null)
		{
			PropBag.SuspendPropBagChanges();
			try
			{
				// Changes are suspended during import, then the bag is notified and visibility is
				// recomputed; the finally block resumes changes even when the import throws.
				PropBag.ImportPropertiesFromXml(importSettings, node, errorLogger, false, null, flags);
				PropBag.OnPropBagChanged();
				UpdatePropBagVisibility();
			}
			finally
			{
				PropBag.ResumePropBagChanges();
			}
			isSettingsFoundInXml = true;
		}
		else
		{
			isSettingsFoundInXml = false;
		}
		return isSettingsFoundInXml;
	}
	/// <summary>
	/// Copies everything except flagged categories; properties outside any registered category are
	/// always copied.
	/// </summary>
	public void CopyToUserSettings(BaseSettings userSettings)
	{
		PropBag.CopyValuesTo(userSettings.PropBag, spec => !saveableCategories.TryGetValue(spec.CategoryKey, out var sCat) || !sCat.IsCurrentlySaved);
	}

	/// <summary>
	/// After each edit, visibility is recomputed, and UpdatePropBagVisibility does nothing in this
	/// class.
	/// </summary>
	public virtual void PropValueEdited(PropBag.APropSpec name)
	{
		UpdatePropBagVisibility();
	}
	public virtual void PropValueEditing(PropBag.APropSpec name)
	{
	}
	public virtual void UpdatePropBagVisibility()
	{
	}
	public bool HasProjectSettings()
	{
		return saveableCategories.Values.Any(sv => sv.IsCurrentlySaved);
	}
}
