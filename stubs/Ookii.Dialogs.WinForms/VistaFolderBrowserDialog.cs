// Stand-in for Ookii.Dialogs.WinForms' VistaFolderBrowserDialog, written from its callers (GuiHelpers.BrowseDirectory): wraps the WinForms FolderBrowserDialog, which shows the Vista-style folder picker itself.
using System;
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
    /// <summary>A folder dialog that is a <see cref="CommonDialog"/>, so it runs through the same ShowDialog helpers as the file dialogs.</summary>
    public class VistaFolderBrowserDialog : CommonDialog
    {
        /// <summary>The folder the dialog opens in, and after OK the folder the user chose.</summary>
        public string SelectedPath { get; set; } = string.Empty;

        public bool ShowNewFolderButton { get; set; } = true;

        /// <summary>Shown as the dialog's title.</summary>
        public string Description { get; set; } = string.Empty;

        public override void Reset()
        {
            SelectedPath = string.Empty;
            ShowNewFolderButton = true;
            Description = string.Empty;
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using var dialog = new FolderBrowserDialog
            {
                SelectedPath = SelectedPath,
                ShowNewFolderButton = ShowNewFolderButton,
                Description = Description,
                UseDescriptionForTitle = Description.Length > 0,
                AutoUpgradeEnabled = true
            };
            if (dialog.ShowDialog(new OwnerWindow(hwndOwner)) != DialogResult.OK)
                return false;
            SelectedPath = dialog.SelectedPath;
            return true;
        }

        private sealed class OwnerWindow(IntPtr handle) : IWin32Window
        {
            public IntPtr Handle { get; } = handle;
        }
    }
}
