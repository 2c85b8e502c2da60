/*
 * A WinForms user control that shows the ids of a credential store in a sorted, multi-select list
 * box and runs the store's create, rename, edit, clone, remove, export and import operations from
 * buttons. Setting CredentialStore decides which buttons are visible and fills the list through
 * Reload, so it has to be assigned before the handlers run, since most of them dereference the
 * store without a null check. Selection changes enable or disable Edit and Rename. Double-clicking
 * a single entry of a ConnectionStore raises ConnectionSelected with the id and its entry. Most
 * handlers pass failures to GlobalLog and ignore an OperationCanceledException coming from a
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Controls {
    public partial class ManageCredentialsControl : UserControl {
        /// <summary>
        /// Backing field for CredentialStore; it stays null until the property is first set.
        /// </summary>
        private BaseCredentialStore credentialStore;

        public ManageCredentialsControl() => InitializeComponent();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseCredentialStore CredentialStore {
            get => credentialStore;
            // New, Rename and Clone are shown only when the store is a ConnectionStore. The setter
            // then calls Reload, which replaces the list's data source.
            set {
                credentialStore = value;
                buttonNew.Visible = buttonRename.Visible =
                    buttonClone.Visible = credentialStore is ConnectionStore;
                Reload();
            }
        }


        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public (string Id, ConnectionStringEntry config)? SelectedConnectionString {
            // Gives a value only when exactly one item is selected, the store is a ConnectionStore
            // and GetEntry returns an entry for the id; in every other case it gives null.
            get {
                if (credentialStore is ConnectionStore connectionStore && listBox1.SelectedItems.Count == 1 &&
                    listBox1.SelectedItem is string id) {
                    var entry = connectionStore.GetEntry(id);
                    if (entry != null) {
                        return (id, entry);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Copies the ids into a list and sorts it before binding, so the list box shows them in
        /// sorted order. Assigning a new DataSource replaces both the items and the current
        /// selection.
        /// </summary>
        void Reload() {
            var l = credentialStore.Ids.ToList();
            l.Sort();
            listBox1.DataSource = l;
        }

        void buttonEdit_Click(object sender, EventArgs e) {
            if (listBox1.SelectedItem is string selectedItem) {
                try {
                    credentialStore.EditEntry(selectedItem);
                    // Calls the selection handler directly, with null arguments it does not read,
                    // so the button states are refreshed after editing.
                    listBox1_SelectedIndexChanged(null, null);
                } catch (OperationCanceledException) { } catch (Exception ex) {
                    GlobalLog.LogError(ex);
                }
            }
        }

        void buttonRemove_Click(object sender, EventArgs e) {
            try {
                if (listBox1.SelectedItems.Count > 0 && MessageBoxEx.Show(
                        string.Format(ResLibGoStrings.Remove_Reset__0__,
                            string.Join(", ", listBox1.SelectedItems.Cast<string>())),
                        toolTip1.GetToolTip(buttonRemove), MessageBoxExButtons.YesNo,
                        MessageBoxExIcon.Question) == MessageBoxExResult.Yes) {
                    // errs counts the entries for which RemoveEntry returned true, and that count
                    // is what the closing message reports. For example, if three ids are selected
                    // and two calls return true, the list is reloaded and 2 is shown. If no call
                    // returns true, no reload happens.
                    int errs = 0;
                    foreach (string item in listBox1.SelectedItems)
                        if (credentialStore.RemoveEntry(item)) {
                            errs++;
                        }

                    if (errs > 0) {
                        Reload();
                    }

                    MessageBoxEx.Show(string.Format(ResLibGoStrings._0__entries_removed_resetted_, errs),
                        toolTip1.GetToolTip(buttonRemove), icon: MessageBoxExIcon.Information);
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        void buttonExport_Click(object sender, EventArgs e) {
            try {
                // An empty or null path means the folder dialog was cancelled, and nothing is
                // exported.
                var path = GuiHelpers.BrowseDirectory(null, credentialStore is ConnectionStore ? "Connections" : "Credentials");
                if (!string.IsNullOrEmpty(path)) {
                    using System.IO.StringWriter writer = new();
                    // errs counts successful saves, and writer collects the message of each failed
                    // save. One message box then reports both the count and the errors, and a
                    // failure does not stop the remaining items from being saved.
                    int errs = 0;
                    foreach (string item in listBox1.SelectedItems)
                        try {
                            CredentialStore.SaveToFile(item, path);
                            errs++;
                        } catch (Exception ex) {
                            writer.WriteLine(ex.Message);
                        }

                    MessageBoxEx.Show(
                        string.Format(ResLibGoStrings._0__entries_exported_, errs) + Environment.NewLine + writer,
                        toolTip1.GetToolTip(buttonExport), icon: MessageBoxExIcon.Information);
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        void buttonImport_Click(object sender, EventArgs e) {
            try {
                // The filter's label drops the first character of FileExtension, and its pattern
                // puts "*" in front of the extension; for example, ".cred" gives "cred|*.cred".
                // The count shown afterwards is the number of files chosen. An exception from
                // ImportFromFile stops the remaining imports and skips Reload.
                var files = GuiHelpers.BrowseFiles(
                    credentialStore.FileExtension[1..] + "|*" + credentialStore.FileExtension, 1, null,
                    credentialStore is ConnectionStore ? "Connections" : "Credentials");
                if (files != null) {
                    files.ForEach(p => credentialStore.ImportFromFile(p));
                    Reload();
                    MessageBoxEx.Show(string.Format(ResLibGoStrings._0__entries_imported_, files.Length),
                        toolTip1.GetToolTip(buttonImport), icon: MessageBoxExIcon.Information);
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        void listBox1_SelectedIndexChanged(object sender, EventArgs e) {
            // Edit and Rename are enabled only when exactly one item is selected. Rename also
            // needs the entry to be writable and the store to be a ConnectionStore.
            if (listBox1.SelectedItems.Count == 1) {
                var name = listBox1.SelectedItem as string;
                buttonEdit.Enabled = name != null;
                buttonRename.Enabled = !credentialStore.IsReadonly(name) && credentialStore is ConnectionStore;
            } else {
                buttonRename.Enabled =
                    buttonEdit.Enabled = false;
            }
        }

        void buttonNew_Click(object sender, EventArgs e) {
            try {
                var name = GetName(credentialStore);
                if (string.IsNullOrWhiteSpace(name)) {
                    return;
                }

                // The user picks from display names made by GetTypeName, and the same mapping
                // turns the chosen name back into a type. ToDictionary throws if two types produce
                // the same name.
                var typeName = GuiHelpers.GetUserStringFromComboBox(ResLibGoStrings.Type,
                    credentialStore.GetTypes().ToDictionary(BaseCredentialStore.GetTypeName, t => t).Keys.ToList());
                if (string.IsNullOrEmpty(typeName)) {
                    return;
                }

                var
                    type = credentialStore
                        .GetTypes()
                        .ToDictionary(BaseCredentialStore.GetTypeName, t => t)[typeName];
                credentialStore.CreateEntry(name, type);
                Reload();
                // The list allows several selected items, so clearing the selection first means
                // only the new id ends up selected.
                listBox1.ClearSelected();
                listBox1.SelectedItem = name;
            } catch (OperationCanceledException) { } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Prompts for a name, passes it through CleanFileName and uses the localized "unnamed"
        /// text when no initial value is given. While the store already contains the name, it shows
        /// a warning and prompts again with the rejected name filled in. The result is either blank
        /// or null, or a name the store does not contain. The method is static, so it loads the New
        /// button's tooltip from the control's resources to use as the warning caption.
        /// </summary>
        public static string? GetName(BaseCredentialStore credentialStore, string? initialString = null) {
            if (string.IsNullOrWhiteSpace(initialString)) {
                initialString = ResLibGoStrings.unnamed;
            }

            var name = FileHelpers.CleanFileName(
                GuiHelpers.GetUserString(ResLibGoStrings.Name, initialString));
            if (string.IsNullOrWhiteSpace(name)) {
                return null;
            }

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageCredentialsControl));
            while (!string.IsNullOrWhiteSpace(name) && credentialStore.ContainsId(name)) {
                MessageBoxEx.Show(string.Format(ResLibGoStrings._0__already_exits_, name),
                    resources.GetString(nameof(buttonNew) + ".ToolTip"),
                    icon: MessageBoxExIcon.Warning);
                name = FileHelpers.CleanFileName(GuiHelpers.GetUserString(ResLibGoStrings.Name, name));
            }

            return name;
        }

        void buttonRename_Click(object sender, EventArgs e) {
            if (listBox1.SelectedItem is string oldName) {
                var newName = GetName(credentialStore, oldName);
                if (string.IsNullOrWhiteSpace(newName) || oldName == newName) {
                    return;
                }

                credentialStore.Rename(oldName, newName);
                Reload();
                listBox1.SelectedItem = newName;
            }
        }

        /// <summary>
        /// The entry handed to subscribers comes straight from GetEntry and is not checked for
        /// null.
        /// </summary>
        void listBox1_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (listBox1.SelectedItems.Count == 1 && credentialStore is ConnectionStore connectionStore &&
                listBox1.SelectedItem is string id && !string.IsNullOrWhiteSpace(id)) {
                ConnectionSelected?.Invoke((id, connectionStore.GetEntry(id)));
            }
        }

        /// <summary>
        /// Copies the selected entry under a new name and opens the editor on the copy. Cancelling
        /// the editor removes the copy and selects the original again. Any other editor error is
        /// logged, and the copy is kept.
        /// </summary>
        private void buttonClone_Click(object sender, EventArgs e) {
            if (listBox1.SelectedItem is string oldName) {
                var newName = GetName(credentialStore);
                if (string.IsNullOrWhiteSpace(newName) || oldName == newName) {
                    return;
                }

                credentialStore.Clone(oldName, newName);
                try {
                    credentialStore.EditEntry(newName);
                } catch (OperationCanceledException) {
                    credentialStore.RemoveEntry(newName);
                    newName = oldName;
                } catch (Exception ex) {
                    GlobalLog.LogError(ex);
                }

                Reload();
                listBox1.SelectedItems.Clear();
                // ReSharper disable once AssignNullToNotNullAttribute
                listBox1.SelectedItem = newName;
            }
        }
    }
}
