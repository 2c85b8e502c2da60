/*
 * Edits a caller-supplied list in place through a ListBox bound to it: items can be added, edited
 * through the supplied function, removed, or moved up and down. Each change mutates the list
 * first, then rebinds the ListBox and restores a selection. Edits and removals also update the
 * Disposables registry for the objects involved. Exceptions from adding or editing are logged
 * rather than rethrown.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{

    public partial class ListEditorForm : Form
    {
        /// <summary>
        /// The caller's own list, so every change made here is visible to the caller once the
        /// dialog closes.
        /// </summary>
        private readonly IList SortedObjects;

        /// <summary>
        /// Called with null to create an item and with the selected item to edit it. A null result
        /// cancels an add but deletes the edited item, and returning the same instance leaves the
        /// list unchanged.
        /// </summary>
        private readonly Func<object?, object?> editorFunc;

        private readonly Disposables disposables;

        public ListEditorForm(string title, IList items, Func<object?, object?> editorFunc, Disposables disposables)
        {
            InitializeComponent();
            global::QUARONEX.LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);
            this.SortedObjects = items;
            this.listBox.DataSource = SortedObjects;
            this.Text = title;
            this.editorFunc = editorFunc;
            this.disposables = disposables;
        }

        private void button_add_Click(object? sender, EventArgs? e)
        {
            try
            {
                // A null result means nothing was created, so the list is left as it is.
                object? newEditor = editorFunc(null);
                if (newEditor != null)
                {
                    SortedObjects.Add(newEditor);
                    // Setting DataSource to null before reassigning it makes the ListBox re-read
                    // the list, because a plain IList does not report its own changes.
                    listBox.DataSource = null;
                    listBox.DataSource = SortedObjects;
                    listBox.SelectedIndex = SortedObjects.Count - 1;
                }
            }
            catch (Exception ex)
            {
                global::QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_edit_Click(object? sender, EventArgs? e)
        {
            try
            {
                var editor = listBox.SelectedItem;
                int index = listBox.SelectedIndex;
                if (index >= 0)
                {
                    object? newItem = editorFunc(editor);
                    // This runs before the comparison, so the registry is informed even when the
                    // editor returns the same instance or null.
                    disposables.Replace(editor, newItem);
                    if (newItem != editor)
                    {
                        // A null result removes the item: editing index 2 of 5 items leaves 4
                        // items with none selected.
                        if (newItem == null)
                        {
                            SortedObjects.RemoveAt(index);
                            listBox.DataSource = null;
                            listBox.DataSource = SortedObjects;
                            listBox.ClearSelected();
                        }
                        else
                        {
                            SortedObjects[index] = newItem;
                            listBox.DataSource = null;
                            listBox.DataSource = SortedObjects;
                            listBox.SelectedIndex = index;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_remove_Click(object? sender, EventArgs? e)
        {
            int index = listBox.SelectedIndex;
            if (index >= 0)
            {
                var item = SortedObjects[index];
                // Disposes the item itself if it is disposable, then anything the registry holds
                // under it.
                if (item is IDisposable disposable)
                {
                    disposables.RemoveAndDispose(disposable);
                }
                disposables.RemoveAndDisposeSubDisposables(item);
                SortedObjects.RemoveAt(index);
                listBox.DataSource = null;
                listBox.DataSource = SortedObjects;
                if (SortedObjects.Count > 0)
                {
                    // Keeps the selection at the same position, or at the new last item if the
                    // last one was removed: removing index 4 of 5 selects index 3.
                    listBox.SelectedIndex = Math.Min(index, SortedObjects.Count - 1);
                }
                else
                {
                    listBox.ClearSelected();
                }
            }
        }

        private void button_up_Click(object? sender, EventArgs? e)
        {
            var editor = listBox.SelectedItem;
            int index = listBox.SelectedIndex;
            // Excludes both the top item and the no-selection value of -1.
            if (index > 0)
            {
                SortedObjects.RemoveAt(index);
                SortedObjects.Insert(index - 1, editor);
                listBox.DataSource = null;
                listBox.DataSource = SortedObjects;
                listBox.SelectedIndex = index - 1;
            }
        }

        private void button_down_Click(object? sender, EventArgs? e)
        {
            var editor = listBox.SelectedItem;
            int index = listBox.SelectedIndex;
            // With 3 items, only indexes 0 and 1 can move down.
            if (index >= 0 && index < SortedObjects.Count - 1)
            {
                SortedObjects.RemoveAt(index);
                SortedObjects.Insert(index + 1, editor);
                listBox.DataSource = null;
                listBox.DataSource = SortedObjects;
                listBox.SelectedIndex = index + 1;
            }
        }

        private void listBox_MouseDoubleClick(object? sender, MouseEventArgs e)
        {
            // A double-click acts exactly like the edit button.
            button_edit_Click(null, null);
        }
    }
}
