/*
 * Lists the top-level entries of the TMS cache folder in a grid, meaning ".cache" and ".3dcache"
 * container files plus subfolders, and lets the user delete them or import folders. LoadEntries
 * builds one TmsChacheRow per entry under a cancellable ProcessInfo and binds the sorted list as
 * the grid's DataSource. Every other handler reads the selected rows back through DataBoundItem
 * and then calls LoadEntries again, so the grid matches the disk. The constructor's load merges
 * temporary files, and folder file counts are computed only when the count checkbox is checked.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class TmsCacheForm : Form
    {
        /// <summary>
        /// Read-only grid row for one cache entry; the grid columns bind to Name, Type and Size
        /// through their DataPropertyName values.
        /// </summary>
        private class TmsChacheRow
        {
            public readonly string FilePath;
            public readonly bool IsFile;

            /// <summary>
            /// Computes Size as the row is built. A container file's size is its length in MB, e.g.
            /// 3,145,728 bytes / 1024 / 1024 = 3, which GetNiceNumber then formats with argument 2.
            /// A folder gets a count of "*.cache" files in all its subfolders only when
            /// computeFolderSize is true and processInfo is not canceled; otherwise Size stays null
            /// and the grid cell is blank.
            /// </summary>
            public TmsChacheRow(string path, bool computeFolderSize, bool tryMergeTemp, ProcessInfo processInfo)
            {
                FilePath = path;
                if (FilePath.EndsWith(".cache", StringComparison.OrdinalIgnoreCase))
                {
                    if (tryMergeTemp)
                    {
                        try
                        {
                            // The merge is given the container path without its extension; any
                            // failure is swallowed so the row is still created and sized.
                            BinaryTileCacheStorage.MergeTempFiles(Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath)), null);
                        }
                        catch { }
                    }
                    IsFile = true;
                    Size = MiscHelpers.GetNiceNumber(new FileInfo(FilePath).Length / 1024d / 1024d, 2).ToString() + " MB";
                }
                else if (FilePath.EndsWith(".3dcache", StringComparison.OrdinalIgnoreCase))
                {
                    if (tryMergeTemp)
                    {
                        try
                        {
                            TreeDictionaryCacheStorage.MergeTempFiles(Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath)));
                        }
                        catch { }
                    }
                    IsFile = true;
                    Size = MiscHelpers.GetNiceNumber(new FileInfo(FilePath).Length / 1024d / 1024d, 2).ToString() + " MB";
                }
                else if (computeFolderSize && !processInfo.Canceled)
                {
                    // If cancel is requested during the walk, Size is left null instead of showing
                    // a partial count.
                    long count = 0;
                    foreach (var subFile in Directory.EnumerateFiles(FilePath, "*.cache", SearchOption.AllDirectories))
                    {
                        if (processInfo.Canceled) break;
                        ++count;
                    }
                    if (!processInfo.Canceled)
                        Size = count.ToString() + " " + ResLibViewerStrings.files;
                }
            }
            public string Name => Path.GetFileName(FilePath);
            public string Type => IsFile ? ResLibGoStrings.Container : ResLibGoStrings.Folder;
            public string Size { get; }
        }

        private readonly MapViewerManager main;

        public TmsCacheForm(MapViewerManager main)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;
            // The first load merges temporary files but skips folder counts. Validate and the
            // count checkbox act only on folders, so both are shown only when at least one folder
            // row exists.
            LoadEntries(false, true);
            buttonValidate.Visible = checkBoxCountFiles.Visible =
                ((List<TmsChacheRow>)dataGridView1.DataSource).Any(r => !r.IsFile);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Rebuilds the grid from disk; each call replaces DataSource with a new list, so row
        /// objects from an earlier call are not the ones the grid shows afterwards.
        /// </summary>
        private void LoadEntries(bool computeFolderSize, bool tryMergeTemp = false)
        {
            var entries = new List<string>();
            // Only the top level is listed: container files first, then subfolders; the shown
            // order comes from the sort by Name below.
            entries.AddRange(Directory.EnumerateFiles(RasterHelpers.GetTmsChacheFolderPath(true), "*.cache", SearchOption.TopDirectoryOnly));
            entries.AddRange(Directory.EnumerateFiles(RasterHelpers.GetTmsChacheFolderPath(true), "*.3dcache", SearchOption.TopDirectoryOnly));
            entries.AddRange(Directory.EnumerateDirectories(RasterHelpers.GetTmsChacheFolderPath(true), "*", SearchOption.TopDirectoryOnly));
            using (ProcessInfo.Create(out var pi, ResLibGoDataStrings.Loading_Data___))
            using (var pb = pi.Pbc?.Create(ResLibGoDataStrings.Loading_Data___))
            {
                var list = new List<TmsChacheRow>(entries.Count);
                foreach (var entry in entries)
                {
                    pb?.SetStatus(Path.GetFileName(entry));
                    list.Add(new TmsChacheRow(entry, computeFolderSize, tryMergeTemp, pi));
                    // Each entry advances the bar by 1/count, e.g. 4 entries add 0.25 each.
                    pb?.IncrementProgress(1.0 / entries.Count);
                }
                // On cancel the rows are rebuilt without folder counts so the list stays complete;
                // unchecking the box raises CheckedChanged, which does nothing when unchecked, so
                // no second load starts.
                if (pi.Canceled)
                {
                    list = entries.Select(c => new TmsChacheRow(c, false, tryMergeTemp, pi)).ToList();
                    checkBoxCountFiles.Checked = false;
                }

                dataGridView1.AutoGenerateColumns = false;
                dataGridView1.DataSource = list.OrderBy(r => r.Name).ToList();
            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Import applies only to folders, so the button is enabled when any selected row is a
            // folder.
            buttonValidate.Enabled = dataGridView1.SelectedRows.Cast<DataGridViewRow>()
                .Any(r => !((TmsChacheRow)r.DataBoundItem).IsFile);
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonValidate_Click(object sender, EventArgs e)
        {
            // Imports each selected folder through BinaryTileCacheStorage.ImportFromFolder. An
            // IOException whose HResult has 32 in its low 16 bits, the Windows sharing-violation
            // code, shows a message and moves on to the next row; other errors are logged.
            // Cancellation stops the loop, but the grid is still reloaded afterwards.
            using (ProcessInfo.Create(out var pi, ResLibGoDataStrings.Loading_Data___))
            using (var pb = pi.Pbc?.Create(ResLibGoDataStrings.Loading_Data___))
            {
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    var e1 = (TmsChacheRow)row.DataBoundItem;
                    if (!e1.IsFile)
                    {
                        pb?.SetStatus(e1.Name);
                        try
                        {
                            pi.ThrowIfCancellationRequested();
                            BinaryTileCacheStorage.ImportFromFolder(pi, e1.FilePath, true, null);
                        }
                        catch (OperationCanceledException) { break; }
                        catch (System.IO.IOException ex) when ((ex.HResult & 0xFFFF) == 32)
                        {
                            MessageBoxEx.Show(String.Format(ResLibViewerStrings.__0___cannot_be_imported__because_the_container___1__cache__is_currently_being_used_, e1.Name, e1.Name),
                                Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        }
                        catch (Exception ex)
                        {
                            pi.LogError(ex);
                        }
                    }
                    // Progress advances for every selected row, including skipped file rows, so
                    // the bar reaches its end.
                    pb?.IncrementProgress(1.0 / dataGridView1.SelectedRows.Count);
                }
            }
            // Folder counts are recomputed on reload only while the checkbox is checked.
            LoadEntries(checkBoxCountFiles.Checked);
        }

        private void button_remove_Click(object sender, EventArgs e)
        {
            // The confirmation lists all selected names joined by commas; nothing is deleted
            // unless the answer is Yes.
            if (MessageBoxEx.Show(String.Format(ResLibGoStrings.Delete__0___,
                string.Join(", ", dataGridView1.SelectedRows.Cast<DataGridViewRow>().Select(p => ((TmsChacheRow)p.DataBoundItem).Name))),
                ResLibViewerStrings.Delete,
                MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.Yes)
            {
                using (ProcessInfo.Create(out var pi, ResLibGoDataStrings.Loading_Data___))
                using (var pb = dataGridView1.SelectedRows.Count > 1 ? pi.Pbc?.Create(ResLibGoDataStrings.Loading_Data___) : null)
                {
                    foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                    {
                        var e1 = (TmsChacheRow)row.DataBoundItem;
                        pb?.SetStatus(e1.Name);
                        try
                        {
                            pi.ThrowIfCancellationRequested();
                            // Container rows are single files and go through File.Delete; folder
                            // rows go through FileHelpers.DeleteDirectory.
                            if (e1.IsFile)
                            {
                                File.Delete(e1.FilePath);
                            }
                            else
                            {
                                FileHelpers.DeleteDirectory(e1.FilePath);
                            }
                        }
                        catch (OperationCanceledException) { break; }
                        catch (System.IO.IOException ex) when ((ex.HResult & 0xFFFF) == 32)
                        {
                            MessageBoxEx.Show(String.Format(ResLibViewerStrings.__0___cannot_be_deleted__because_it_is_currently_being_used_, e1.Name),
                                Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        }
                        catch (Exception ex)
                        {
                            pi.LogError(ex);
                        }
                        pb?.IncrementProgress(1.0 / dataGridView1.SelectedRows.Count);
                    }
                }
                LoadEntries(checkBoxCountFiles.Checked);
            }
        }

        /// <summary>
        /// Only checking the box triggers a reload with folder counts; unchecking keeps the current
        /// sizes until the next reload.
        /// </summary>
        private void checkBoxCountFiles_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxCountFiles.Checked)
            {
                LoadEntries(true);
            }
        }
    }
}
