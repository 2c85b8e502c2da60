namespace QUARONEX.LibViewer.Modules
{
    /// <summary>
    /// Import all settings of a layer.
    /// </summary>
    public sealed class ModuleImportAllSettingsFromLayerFile : ModuleBase
    {
        /// <summary>
        /// Name of this module
        /// </summary>
        public const string Name = "ImportAllSettingsFromLayerFile";

        /// <summary>
        /// Localized Description
        /// </summary>
        public override string LocalizedDescription
        {
            // This text is fixed and not taken from the localized resources, unlike the category
            // below.
            get { return "Import all Settings from Layer File"; }
        }

        /// <summary>
        /// Localized Category
        /// </summary>
        public override string LocalizedCategory
        {
            get { return ResLibViewerStrings.Specific_Workflows; }
        }
    }
}
