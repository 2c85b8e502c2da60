/*
 * Adds three category entries to the property grid's context menu. Two of them switch whether a
 * settings category is saved to the project, and the third copies a project-saved category's
 * values into the user settings. When the menu pops up, the entries are shown only for a selected
 * category row whose label maps to a saveable category key, and only while the "AddData" extension
 * is enabled. Each click handler resolves the category key again from the current selection rather
 * than reusing what the popup found.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Settings;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
    public class SettingsContextMenuHelper : PropertyContextMenuHelper
    {
        #region Member Variables

        /// <summary>
        /// Supplies the extension check and the IgnoreSettingsSavedInProject flag read at popup
        /// time.
        /// </summary>
        MapViewerManager main;

        /// <summary>
        /// Settings whose categories are inspected and switched; userSettings is the copy target
        /// and is also handed to SetCategorySavedToProject.
        /// </summary>
        BaseSettings settings;
        BaseSettings userSettings;

        ToolStripMenuItem setSaveToProjectOn;
        ToolStripMenuItem setSaveToProjectOff;
        ToolStripMenuItem copyToUserDefaults;

        #endregion // Member Variables

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsContextMenuHelper(MapViewerManager main, BaseSettings settings, BaseSettings userSettings) : base()
        {
            this.main = main;
            this.settings = settings;
            this.userSettings = userSettings;

            // Both save entries share one handler that inverts the category's current state, so it
            // does not matter which entry raised the click.
            setSaveToProjectOn = (ToolStripMenuItem)contextMenu.Items.Add(ResLibViewerStrings.Save_properties_in_category_to_project, null, OnSwitchSaveToProject);
            setSaveToProjectOff = (ToolStripMenuItem)contextMenu.Items.Add(ResLibViewerStrings.Discard_properties_in_category_from_project, null, OnSwitchSaveToProject);
            copyToUserDefaults = (ToolStripMenuItem)contextMenu.Items.Add(ResLibViewerStrings.Copy_properties_in_category_to_my_user_defaults, null, OnApplyToUserDefaults);
            useResetAll = false;
        }

        #endregion // Constructors

        #region Protected Methods

        protected override void contextMenu_Popup(object sender, CancelEventArgs e)
        {
            // The base popup runs first, so the availability set below overrides anything it
            // decided for these three items.
            base.contextMenu_Popup(sender, e);

            bool isSettingPropOfCat = false, isSavedInProject = false;
            if (propertyGrid.SelectedGridItem != null 
                && propertyGrid.SelectedGridItem.GridItemType == GridItemType.Category 
                && main.AppConfig.IsExtensionEnabled("AddData"))
            {
                string catKey;
                isSettingPropOfCat = settings.IsLabelForSaveableCategory(propertyGrid.SelectedGridItem.Label, out catKey) && settings.IsSaveableCategory(catKey, out isSavedInProject);
            }
            if (isSettingPropOfCat)
            {
                // At most one save entry is shown: "on" for an unsaved category when project
                // settings are not ignored, "off" for a saved one.
                setSaveToProjectOn.Available = !isSavedInProject && !main.OtherSettings.IgnoreSettingsSavedInProject;
                setSaveToProjectOff.Available = isSavedInProject;
                copyToUserDefaults.Available = isSavedInProject;

                // An unsaved category combined with the ignore flag leaves none of the three
                // entries available, so the whole menu is suppressed, base items included.
                e.Cancel = !isSavedInProject && main.OtherSettings.IgnoreSettingsSavedInProject;
            }
            else
            {
                setSaveToProjectOn.Available = false;
                setSaveToProjectOff.Available = false;
                copyToUserDefaults.Available = false;
            }
        }

        protected void OnSwitchSaveToProject(object sender, EventArgs e)
        {
            bool isSavedInProject;
            string catKey;

            if (propertyGrid.SelectedGridItem != null 
                && propertyGrid.SelectedGridItem.GridItemType == GridItemType.Category
                && settings.IsLabelForSaveableCategory(propertyGrid.SelectedGridItem.Label, out catKey) 
                && settings.IsSaveableCategory(catKey, out isSavedInProject))
            {
                // The category's state is inverted: a category saved in the project is discarded
                // from it, and vice versa.
                isSavedInProject = !isSavedInProject;

                propertyGrid.SelectedGridItem.GridItems[0].Select(); // move focus to the first property element as the necessary update might hide the currently selected property resulting 
                                                                     // in unpredictable behaviour like an exception because the property grid forgets to release a property which is no longer there

                settings.SetCategorySavedToProject(userSettings, catKey, isSavedInProject);
            }
        }

        protected void OnApplyToUserDefaults(object sender, EventArgs e)
        {
            bool isSavedInProject;
            if (propertyGrid.SelectedGridItem != null && propertyGrid.SelectedGridItem.GridItemType == GridItemType.Category)
            {
                // The isSavedInProject test matches the popup, where the copy entry only appears
                // for project-saved categories.
                if (settings.IsLabelForSaveableCategory(propertyGrid.SelectedGridItem.Label, out string catKey) && settings.IsSaveableCategory(catKey, out isSavedInProject) && isSavedInProject)
                {
                    // Only properties whose CategoryKey equals the selected key, compared
                    // case-insensitively, are copied into the user defaults.
                    settings.PropBag.CopyValuesTo(userSettings.PropBag, 
                        delegate(PropBag.APropSpec spec) { return catKey.Equals(spec.CategoryKey, StringComparison.InvariantCultureIgnoreCase); });
                }
            }
        }

        #endregion // Protected Methods
    }
}
