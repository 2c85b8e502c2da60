/*
 * Adds three entries to a property grid's context menu that apply only when a category row is
 * selected: turning on or off whether the class break colors are saved in the project, and copying
 * them to the user defaults. When the menu opens, the entries are shown or hidden from the current
 * settings flag. The two switch entries share one handler that toggles the flag, rebuilds the
 * grid's ClassBreakColors from the settings and relabels the category. Each handler checks again
 * that a category is selected when clicked.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Helpers
{
	public class LevelsContextMenuHelper : PropertyContextMenuHelper
	{
		private readonly MapViewerManager main;
		private readonly ClassBreakColorProperties properties;
		private readonly ClassBreakColorsSetting settings;
		/// <summary>
		/// Target of the copy entry, and passed along whenever the save-to-project flag is toggled.
		/// </summary>
		private readonly ClassBreakColorsSetting userSettings;
		private readonly ToolStripMenuItem setSaveToProjectOn;
		private readonly ToolStripMenuItem setSaveToProjectOff;
		private readonly ToolStripMenuItem copyToUserDefaults;

		public LevelsContextMenuHelper(MapViewerManager main, ClassBreakColorProperties properties,
			ClassBreakColorsSetting settings, ClassBreakColorsSetting userSettings)
		{
			this.main = main;
			this.properties = properties;
			this.settings = settings;
			this.userSettings = userSettings;
			// The On and Off entries both call the same toggle handler; the popup logic makes at
			// most one of them available, so a click flips whichever state is current.
			this.setSaveToProjectOn = (ToolStripMenuItem)this.contextMenu.Items.Add(ResLibViewerStrings.Save_properties_in_category_to_project,
				null, this.OnSwitchSaveToProject);
			this.setSaveToProjectOff = (ToolStripMenuItem)this.contextMenu.Items.Add(ResLibViewerStrings.Discard_properties_in_category_from_project,
				null, this.OnSwitchSaveToProject);
			this.copyToUserDefaults = (ToolStripMenuItem)this.contextMenu.Items.Add(ResLibViewerStrings.Copy_properties_in_category_to_my_user_defaults,
				null, this.OnApplyToUserDefaults);
			this.useResetAll = false;
		}

		protected override void contextMenu_Popup(object? sender, System.ComponentModel.CancelEventArgs e)
		{
			// The base popup runs first, so the availability set below is what applies to these
			// three entries.
			base.contextMenu_Popup(sender, e);
			bool isCategory = false;
			bool categorySaveToProject = false;

			if (this.propertyGrid.SelectedGridItem != null &&
				this.propertyGrid.SelectedGridItem.GridItemType == System.Windows.Forms.GridItemType.Category)
			{
				isCategory = true;
				categorySaveToProject = this.settings.SaveClassBreakColorsToProject;
			}

			if (isCategory)
			{
				// Saving to the project is offered only while the flag is off and the manager's
				// OtherSettings do not ignore settings saved in the project; the Off and copy
				// entries depend on the flag alone. Example: flag false and
				// IgnoreSettingsSavedInProject true hides all three.
				this.setSaveToProjectOn.Available = !categorySaveToProject && !this.main.OtherSettings.IgnoreSettingsSavedInProject;
				this.setSaveToProjectOff.Available = categorySaveToProject;
				this.copyToUserDefaults.Available = categorySaveToProject;
			}
			else
			{
				this.setSaveToProjectOn.Available = false;
				this.setSaveToProjectOff.Available = false;
				this.copyToUserDefaults.Available = false;
			}
		}

		protected void OnSwitchSaveToProject(object? sender, EventArgs e)
		{
			if (this.propertyGrid.SelectedGridItem != null &&
				this.propertyGrid.SelectedGridItem.GridItemType == System.Windows.Forms.GridItemType.Category)
			{
				// The toggle comes first so the grid's ClassBreakColors is rebuilt from the
				// settings' colors after the switch, and the label follows the new flag value.
				this.settings.SetSaveClassBreakColorsToProject(!this.settings.SaveClassBreakColorsToProject, this.userSettings);
				this.properties.ClassBreakColors = new ClassBreakColorsSettings(this.settings.ClassBreakColors);
				this.properties.SetCategoryLabel(this.settings.SaveClassBreakColorsToProject);
			}
		}

		protected void OnApplyToUserDefaults(object? sender, EventArgs e)
		{
			if (this.propertyGrid.SelectedGridItem != null &&
				this.propertyGrid.SelectedGridItem.GridItemType == System.Windows.Forms.GridItemType.Category)
			{
				// Copies from these settings into the user settings; the grid's properties are not
				// touched here.
				this.settings.CopyToUserSettings(this.userSettings);
			}
		}
	}
}
