using System.ComponentModel;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// Class-break colours kept as a setting, whose "Classes" category can be saved with the project
/// instead of the user settings (see <see cref="BaseSettings" />).
/// </summary>
public class ClassBreakColorsSetting : BaseSettings
{
    /// <summary>
    /// Matches the Category attribute on ClassBreakColors and the category the class-break colour
    /// grid labels.
    /// </summary>
    public const string CategoryKey = "Classes";

    public ClassBreakColorsSetting(string nodeName, ClassBreakColors classBreakColors)
        : base(nodeName)
    {
        ClassBreakColors = classBreakColors;
        PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], true, false);
        PropBag.Localize(LocalizedSettingsProperties.Localization);
        SetSaveableCategories(CategoryKey);
    }

    [Category(CategoryKey)]
    [PropGrid]
    public ClassBreakColors ClassBreakColors { get; set; }

    public bool SaveClassBreakColorsToProject => IsSaveableCategory(CategoryKey, out bool isCurrentlySaved) && isCurrentlySaved;

    /// <summary>
    /// Joining the project copies the colours to the user settings first; leaving it takes the
    /// user's colours again.
    /// </summary>
    public void SetSaveClassBreakColorsToProject(bool saveToProject, ClassBreakColorsSetting userSettings)
    {
        SetCategorySavedToProject(userSettings, CategoryKey, saveToProject);
    }
}
