/*
 * Keeps row selection for a NoSelectDataGridView in an external Selection<T> rather than in the
 * grid's own selection. SetItems must be called first, because every handler reads items and
 * selection. Mouse clicks on row headers, drags across rows (tracked from CellMouseDown through
 * CurrentCellChanged to MouseUp), Ctrl+A and Up/Down keys all end in SetSelectedRows. When the
 * selection count changes, SetSelectedRows raises SelectionChanged and repaints. CellPainting then
 * draws member rows with the Selected state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.WinForms.Controls;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class DataGridViewSelectionHelper<T> : IDisposable
{
	private readonly NoSelectDataGridView dataGridView;

	private SortedBindingList<T> items;

	private Selection<T> selection;

	/// <summary>
	/// Anchor row for Shift+Up/Down range selection, or -1 when there is none. Any other selection
	/// change resets it.
	/// </summary>
	private int cursorUpDownStartRowIndex = -1;

	/// <summary>
	/// Row where a row-header drag started, or -1 when no drag is active.
	/// </summary>
	private int SelStartRowIndex = -1;

	private T SelStartFeatureRow;

	/// <summary>
	/// Row that the drag last reached, so each current-row change only updates the rows between
	/// this row and the new one.
	/// </summary>
	private int SelPrevRowIndex = -1;

	/// <summary>
	/// Horizontal scroll position saved when a row header is pressed, or -1 when nothing is saved.
	/// </summary>
	private int horizontalScrollOffset = -1;

	public SortedBindingList<T> Items => items;

	public Selection<T> Selection => selection;

	public event EventHandler SelectionChanged;

	public DataGridViewSelectionHelper(NoSelectDataGridView dataGridView)
	{
		this.dataGridView = dataGridView;
		this.dataGridView.CellPainting += dataGridView_OnCellPainting;
		this.dataGridView.CurrentCellChanged += dataGridView_OnCurrentCellChanged;
		this.dataGridView.MouseUp += dataGridView_OnMouseUp;
		this.dataGridView.CellMouseDown += dataGridView_CellMouseDown;
		this.dataGridView.KeyDown += dataGridView_KeyDown;
	}

	/// <summary>
	/// Detaches every handler hooked in the constructor, so the grid no longer keeps this helper
	/// alive through its events.
	/// </summary>
	public void Dispose()
	{
		dataGridView.CellPainting -= dataGridView_OnCellPainting;
		dataGridView.CurrentCellChanged -= dataGridView_OnCurrentCellChanged;
		dataGridView.MouseUp -= dataGridView_OnMouseUp;
		dataGridView.CellMouseDown -= dataGridView_CellMouseDown;
		dataGridView.KeyDown -= dataGridView_KeyDown;
	}

	public void SetItems(SortedBindingList<T> items, Selection<T> selection)
	{
		this.items = items;
		this.selection = selection;
		// Binding the grid to the same list keeps grid row indexes equal to item indexes, which
		// every handler relies on.
		dataGridView.DataSource = items;
	}

	private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
	{
		if (e.ColumnIndex == -1)
		{
			saveHorizontalScrollingOffset();
		}
		// A left click on the top-left header cell selects all items. Ctrl passes true for both
		// add flags.
		if (e.Button == MouseButtons.Left && e.ColumnIndex == -1 && e.RowIndex == -1 && items.Count > 0)
		{
			bool addToSelection = CurrentKeyState.IsControlPressed();
			SetSelectedRows(addToSelection, addToSelection, getFeatures(0, items.Count - 1, (int i) => true));
		}
		if (e.Button == MouseButtons.Left && e.ColumnIndex == -1 && e.RowIndex >= 0)
		{
			SelStartRowIndex = e.RowIndex;
			SelStartFeatureRow = items[e.RowIndex];
			SelPrevRowIndex = SelStartRowIndex;
			bool addToSelection = CurrentKeyState.IsControlPressed();
			if (CurrentKeyState.IsShiftPressed())
			{
				// A Shift-click covers the rows from the current row to the clicked row,
				// inclusive. If there is no current row, only the clicked row is covered.
				int toIndex = e.RowIndex;
				int fromIndex = toIndex;
				DataGridViewRow currentRow = dataGridView.CurrentRow;
				if (currentRow != null && currentRow.Index >= 0)
				{
					fromIndex = dataGridView.CurrentRow.Index;
				}
				Predicate<int> addToListPredicate = (int i) => true;
				if (addToSelection)
				{
					bool fromIsSelected = selection.Contains(items[fromIndex]);
					// With Ctrl, the list keeps only rows whose selected state differs from the
					// anchor row's, and leaves out the anchor itself. For example, from row 2
					// (selected) to row 5, rows 3 to 5 are collected only if they are not
					// selected.
					addToListPredicate = (int i) => i != fromIndex && selection.Contains(items[i]) != fromIsSelected;
				}
				List<T> features = getFeatures(fromIndex, toIndex, addToListPredicate);
				SetSelectedRows(addToSelection, addToSelection, features);
			}
			else
			{
				T feature = items[e.RowIndex];
				SetSelectedRows(addToSelection, addToSelection, feature);
			}
		}
	}

	public void dataGridView_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.A && CurrentKeyState.IsControlPressed())
		{
			e.Handled = true;
			SetSelectedRows(add: false, removeIfSelected: false, items);
			return;
		}
		Keys keyCode = e.KeyCode;
		// Arrow keys are handled here only when the grid has no selected cells of its own. The
		// handled flag is set only when there is a current cell.
		if ((keyCode == Keys.Down || keyCode == Keys.Up) && dataGridView.SelectedCells.Count == 0)
		{
			DataGridViewCell currentCell = dataGridView.CurrentCell;
			if (currentCell != null)
			{
				int rowIndex = currentCell.RowIndex;
				int columnIndex = currentCell.ColumnIndex;
				int anchorRowIndex = -1;
				if (CurrentKeyState.IsShiftPressed())
				{
					anchorRowIndex = cursorUpDownStartRowIndex;
					if (anchorRowIndex == -1)
					{
						anchorRowIndex = rowIndex;
					}
				}
				int newRowIndex;
				if (CurrentKeyState.IsControlPressed())
				{
					// Ctrl jumps to the first or last row. Otherwise the target is one row up or
					// down, and a target outside the grid selects nothing.
					newRowIndex = ((e.KeyCode != Keys.Down) ? 0 : (dataGridView.Rows.Count - 1));
				}
				else
				{
					int currentRowIndex = currentCell.RowIndex;
					bool moveDown = e.KeyCode == Keys.Down;
					newRowIndex = currentRowIndex + ((!moveDown) ? (-1) : 1);
				}
				if (newRowIndex >= 0 && newRowIndex < dataGridView.Rows.Count)
				{
					if (anchorRowIndex != -1)
					{
						// With Shift, the anchor to the new row is selected as a range. For
						// example, at row 4 with no anchor, Shift+Down sets the anchor to 4 and
						// selects rows 4 and 5.
						List<T> rangeItems = getFeatures(anchorRowIndex, newRowIndex, (int i) => true);
						SetSelectedRows(add: false, removeIfSelected: false, rangeItems);
					}
					else
					{
						SetSelectedRows(add: false, removeIfSelected: false, (T)dataGridView.Rows[newRowIndex].DataBoundItem);
					}
					dataGridView.SetCurrentCellAddressEx(newRowIndex, columnIndex);
					dataGridView.EnsureRowVisible(newRowIndex);
				}
				// SetSelectedRows and the CurrentCellChanged handler both reset the anchor, so it
				// is stored after them to last until the next Shift+arrow press.
				cursorUpDownStartRowIndex = anchorRowIndex;
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// Returns the items from fromIndex to toIndex, both inclusive, in walking order, filtered by
	/// the predicate. For example, 5 to 2 yields items 5, 4, 3, 2.
	/// </summary>
	private List<T> getFeatures(int fromIndex, int toIndex, Predicate<int> addToListPredicate)
	{
		List<T> list;
		if (toIndex >= fromIndex)
		{
			list = new List<T>(toIndex - fromIndex + 1);
			for (int i = fromIndex; i <= toIndex; i++)
			{
				if (addToListPredicate(i))
				{
					list.Add(items[i]);
				}
			}
		}
		else
		{
			list = new List<T>(fromIndex - toIndex + 1);
			for (int j = fromIndex; j >= toIndex; j--)
			{
				if (addToListPredicate(j))
				{
					list.Add(items[j]);
				}
			}
		}
		return list;
	}

	public void ScrollToFirstSelected()
	{
		if (selection.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < items.Count; i++)
		{
			if (selection.Contains(items[i]))
			{
				dataGridView.FirstDisplayedScrollingRowIndex = i;
				break;
			}
		}
	}

	public void ClearSelectedRows()
	{
		cursorUpDownStartRowIndex = -1;
		if (selection.ClearSelection() > 0)
		{
			this.SelectionChanged?.Invoke(this, EventArgs.Empty);
			dataGridView.Invalidate();
		}
	}

	public void SetSelectedRows(bool add, bool removeIfSelected, T feature, bool scrollToFirstSelected = false)
	{
		// A null feature passes a null row sequence on to the overload below.
		SetSelectedRows(add, removeIfSelected, (feature != null) ? new T[1] { feature } : null, scrollToFirstSelected);
	}

	public void SetSelectedRows(bool add, bool removeIfSelected, IEnumerable<T> rows, bool scrollToFirstSelected = false)
	{
		cursorUpDownStartRowIndex = -1;
		if (selection.SetSelection(add, removeIfSelected, rows) > 0)
		{
			if (scrollToFirstSelected)
			{
				ScrollToFirstSelected();
			}
			this.SelectionChanged?.Invoke(this, EventArgs.Empty);
			dataGridView.Invalidate();
		}
	}

	private void dataGridView_OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
	{
		if (e.RowIndex >= 0)
		{
			DataGridViewElementStates dataGridViewElementStates = e.State;
			// Rows that are in the selection but lack the Selected state are painted again with
			// that state added, and the default painting is suppressed.
			if ((dataGridViewElementStates & DataGridViewElementStates.Selected) == 0 && selection.Contains(items[e.RowIndex]))
			{
				dataGridViewElementStates |= DataGridViewElementStates.Selected;
				new DataGridViewCellPaintingEventArgs(dataGridView, e.Graphics, e.ClipBounds, e.CellBounds, e.RowIndex, e.ColumnIndex, dataGridViewElementStates, e.Value, e.FormattedValue, e.ErrorText, e.CellStyle, e.AdvancedBorderStyle, e.PaintParts).Paint(e.ClipBounds, e.PaintParts);
				e.Handled = true;
			}
		}
	}

	private void dataGridView_OnMouseUp(object sender, MouseEventArgs e)
	{
		SelStartRowIndex = -1;
		SelStartFeatureRow = default(T);
		SelPrevRowIndex = -1;
		clearHorizontalScrollingOffset();
	}

	private void dataGridView_OnCurrentCellChanged(object sender, EventArgs e)
	{
		cursorUpDownStartRowIndex = -1;
		// While a drag has not left its start row, the horizontal scroll position saved at mouse
		// down is put back.
		if (SelStartRowIndex >= 0 && (SelStartRowIndex == SelPrevRowIndex || SelPrevRowIndex == -1))
		{
			restoreHorizontalScrollingOffset();
		}
		if (SelStartRowIndex < 0)
		{
			return;
		}
		DataGridViewRow currentRow = dataGridView.CurrentRow;
		if (currentRow == null)
		{
			SelPrevRowIndex = -1;
			return;
		}
		// The first change after mouse down confirms the drag only if the current row is the start
		// row and still holds the same bound item. Otherwise the drag is abandoned.
		if (SelPrevRowIndex < 0)
		{
			if (currentRow.Index != SelStartRowIndex)
			{
				return;
			}
			if ((object)SelStartFeatureRow == currentRow.DataBoundItem)
			{
				SelPrevRowIndex = SelStartRowIndex;
				return;
			}
			SelStartRowIndex = -1;
			SelStartFeatureRow = default(T);
			return;
		}
		if (currentRow.Index == SelPrevRowIndex)
		{
			return;
		}
		bool addToSelection = CurrentKeyState.IsControlPressed();
		// For example, with a start at 3 and the previous row at 3, moving to 6 adds rows 4 to 6.
		// Moving back to 4 then passes rows 6 and 5 with removeIfSelected set. Moving from 6 to 1
		// passes rows 6, 5 and 4 that way and adds rows 2 and 1.
		if (SelPrevRowIndex < currentRow.Index)
		{
			for (int i = SelPrevRowIndex; i < Math.Min(currentRow.Index, SelStartRowIndex); i++)
			{
				SetSelectedRows(add: true, removeIfSelected: true, items[i]);
			}
			int firstRowToAdd = Math.Max(SelStartRowIndex, SelPrevRowIndex) + 1;
			int index = currentRow.Index;
			for (int j = firstRowToAdd; j <= index; j++)
			{
				SetSelectedRows(add: true, addToSelection, items[j]);
			}
		}
		else if (currentRow.Index < SelPrevRowIndex)
		{
			for (int k = SelPrevRowIndex; k > Math.Max(currentRow.Index, SelStartRowIndex); k--)
			{
				SetSelectedRows(add: true, removeIfSelected: true, items[k]);
			}
			int firstRowToAdd = Math.Min(SelStartRowIndex, SelPrevRowIndex) - 1;
			int index = currentRow.Index;
			for (int j = firstRowToAdd; j >= index; j--)
			{
				SetSelectedRows(add: true, addToSelection, items[j]);
			}
		}
		SelPrevRowIndex = currentRow.Index;
	}

	private void saveHorizontalScrollingOffset()
	{
		// Only the first press is saved, so later presses before MouseUp keep the original
		// position.
		if (horizontalScrollOffset == -1)
		{
			horizontalScrollOffset = dataGridView.HorizontalScrollingOffset;
		}
	}

	private void clearHorizontalScrollingOffset()
	{
		horizontalScrollOffset = -1;
	}

	private void restoreHorizontalScrollingOffset()
	{
		// The saved offset is applied only if it is still below the scroll bar's maximum.
		if (horizontalScrollOffset > -1 && horizontalScrollOffset < dataGridView.HoriScrollBar.Maximum)
		{
			dataGridView.HorizontalScrollingOffset = horizontalScrollOffset;
		}
	}
}
