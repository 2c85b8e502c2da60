/*
 * Opens a project template. With Control held, the first project file found under a
 * ProjectTemplates folder is loaded at once. Otherwise, or when no such file exists, the
 * open-project dialog opens on its template tab.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Linq;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class OpenProjectTemplatesCommand : ButtonBaseCommand {
   public OpenProjectTemplatesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Open_Project_Template,
      ResLibViewerImages.ProjectTemplate, arrangeable, _button, _menuItem, true, "AddData") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      if (CurrentKeyState.IsControlPressed()) {// Load "NewProject" Template
         // The user folder is searched first, including subfolders. The program folder is searched
         // only when the user folder yields no file with the project extension.
         string? newFile = FileHelpers.EnumerateAccessibleFiles(Path.Combine(main.AppConfig.UserFolderPath, "ProjectTemplates"), "*" + main.ProjectExtension, SearchOption.AllDirectories).FirstOrDefault() ??
            FileHelpers.EnumerateAccessibleFiles(Path.Combine(MiscHelpers.ProgramFolder, "ProjectTemplates"), "*" + main.ProjectExtension, SearchOption.AllDirectories).FirstOrDefault();
         if (newFile != null) {
            // Loading here skips the dialog entirely.
            main.LoadProject(newFile);
            return;
         }
      }
      _ = main.OpenRecentProject(true, 3); // tab 3 of OpenProjectForm: the project templates
   }
}
