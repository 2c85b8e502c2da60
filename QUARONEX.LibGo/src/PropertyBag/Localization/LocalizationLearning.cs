/*
 * Holds the process-wide learn-mode flag and one entry point that creates a folder and writes all
 * learned localization entries into it.
 */
using System.Diagnostics;
using System.IO;

namespace QUARONEX.LibGo.PropertyBag.Localization;

public static class LocalizationLearning {
    public static readonly bool LearnMode;

    static LocalizationLearning() {
        SetLearnMode(ref LearnMode);
    }

    /// <summary>
    /// Conditional on DEBUG, so the static constructor's call exists only in DEBUG builds;
    /// otherwise LearnMode keeps its default false.
    /// </summary>
    [Conditional("DEBUG")]
    static void SetLearnMode(ref bool learnMode) {
    }

    public static void SaveLearned(string folder) {
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        LocalizedEnums.SaveAllLearnedEnums(folder);
        CachedLocalizedProperties.SaveAllLearnedProperties(folder);
        LocalizedProperties.SaveAllLearnedProperties(folder);
    }
}
