/*
 * Lets a string path property be chosen with a save-file dialog, taking the filter, start folder
 * and restore key from attributes on the property when they are present. Subclasses can change the
 * default filter by overriding getFileFilter. Cancelling the dialog leaves the existing value
 * unchanged.
 */
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using System.Drawing.Design;
using System;

namespace QUARONEX.LibGo.WinForms.UITypeEditors {

    public class FileSaveTypeEditor : UITypeEditor {

        /// <summary>
        /// This is used only when the property has no FileFilterAttribute, and the default accepts
        /// all files.
        /// </summary>
        protected virtual string getFileFilter() {
            return ResLibGoStrings.All_Files + " (*.*)|*.*";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) {
            if (!(context?.PropertyDescriptor?.IsReadOnly).GetValueOrDefault()) {
                return UITypeEditorEditStyle.Modal;
            }

            return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            string fileFilter;
            FileFilterAttribute? settingsAttr = (context.PropertyDescriptor.Attributes[typeof(FileFilterAttribute)]) as FileFilterAttribute;

            if (settingsAttr != null) {
                fileFilter = settingsAttr.FileFilter;
            } else {
                fileFilter = getFileFilter();
            }

            string? initialDir = null;
            // The dialog opens in the current path's folder only if that folder name is non-empty
            // and the check finds it. Any exception from parsing the path just drops the start
            // folder.
            if (value is string existingFPath && !string.IsNullOrEmpty(existingFPath)) {
                try {
                    initialDir = System.IO.Path.GetDirectoryName(existingFPath);
                    if (string.IsNullOrEmpty(initialDir) || !FileHelpers.CheckDirectoryExists(initialDir, 2000)) {
                        initialDir = null;
                    }
                } catch {
                    initialDir = null;
                }
            }
            StartFolderAttribute? startFolderAttr = (context.PropertyDescriptor.Attributes[typeof(StartFolderAttribute)]) as StartFolderAttribute;
            // A StartFolderAttribute takes precedence over the folder taken from the current
            // value.
            if (startFolderAttr != null)
                initialDir = startFolderAttr.StartFolder;
            string? key = null;
            RestoreKeyAttribute? keyAttr = (context.PropertyDescriptor.Attributes[typeof(RestoreKeyAttribute)]) as RestoreKeyAttribute;
            if (keyAttr != null) {
                key = keyAttr.Key;
            }

            string? selectedPath = GuiHelpers.BrowseSaveFile(fileFilter, null, initialDir, key, null, true, true, null);
            if (selectedPath != null)
                return selectedPath;

            return value;
        }
    }
}
