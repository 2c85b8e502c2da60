/*
 * Drives a SymbolListControl: it builds one tab per distinct symbol category, plus an optional
 * "[All]" tab, and shows the chosen category's symbols in the list box. It keeps the user's
 * selection across tab switches and deletes symbols from, or adds them to, the backing SymbolList.
 * LoadCategories rebuilds the tabs and, once a category has been set, reloads it. LoadCategory
 * binds the items and restores the selection from currentlySelectedSymbols. The list-box handler
 * refreshes that list only while ignoreSelectionChange is false, so rebinding never overwrites the
 * remembered selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	public class SymbolListHelper<T> where T : BaseSymbolWithNameAndCategory
	{
		public SymbolListControl Control { get { return control; } }
		public event Action<T> SelectedSymbolChanged;
		public int SelectedCount { get { return control.listBox_defaultSymbols.SelectedIndices.Count; } }
		/// <summary>
		/// Null when nothing is selected.
		/// </summary>
		public T SelectedItem { get { return control.listBox_defaultSymbols.SelectedItem as T; } }
		public IEnumerable<T> SelectedItems { get { return control.listBox_defaultSymbols.SelectedItems.Cast<T>(); } }

		readonly SymbolListControl control;
		readonly SymbolList<T> symbolList;
		readonly Size iconSize;
		readonly ToolStripTextDirection textDirection;
		readonly Dictionary<string, TabStripButton> buttons = new Dictionary<string, TabStripButton>();
		readonly TabStripButton allButton;
		readonly List<T> currentlySelectedSymbols = new List<T>();
		/// <summary>
		/// Starts true, so selection events are ignored until the first LoadCategory that actually
		/// binds items.
		/// </summary>
		bool ignoreSelectionChange = true;
		bool categorySet;
		string currentCategory;

		public SymbolListHelper(SymbolListControl control, SymbolList<T> symbolList, Size iconSize, bool allowDelete, SelectionMode selectionMode,
			bool useAll = true, ToolStripTextDirection textDirection = ToolStripTextDirection.Vertical270)
		{
			this.control = control;
			this.symbolList = symbolList;
			this.iconSize = iconSize;
			this.textDirection = textDirection;

			control.listBox_defaultSymbols.SelectionMode = selectionMode;
			if (!allowDelete) {
				control.button_delete.Visible = false;
				control.listBox_defaultSymbols.Dock = DockStyle.Fill;
			}
			else {
				control.button_delete.Click += ButtonDeleteOnClick;
			}

			control.listBox_defaultSymbols.SelectedIndexChanged += ListBoxDefaultSymbolsOnSelectedIndexChanged;

			if (useAll) {
				allButton = new TabStripButton("[All]") { DisplayStyle = ToolStripItemDisplayStyle.Text, TextDirection = this.textDirection };
				allButton.Click += ButtonOnClick;
				control.tabStrip1.Items.Add(allButton);
				// The selected tab keeps the same font as an unselected one.
				allButton.SelectedFont = allButton.Font;
			}

			LoadCategories();
		}

		void ListBoxDefaultSymbolsOnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (!ignoreSelectionChange) {
				currentlySelectedSymbols.Clear();
				currentlySelectedSymbols.AddRange(control.listBox_defaultSymbols.SelectedItems.Cast<T>());

				// Raised only when exactly one symbol is selected, not for multi-selections.
				if (currentlySelectedSymbols.Count == 1)
					SelectedSymbolChanged?.Invoke(currentlySelectedSymbols[0]);

				// Delete is enabled only if at least one selected symbol is not a default symbol.
				control.button_delete.Enabled = currentlySelectedSymbols.Any(s => !s.IsDefaultSymbol);
			}
		}

		void ButtonDeleteOnClick(object sender, EventArgs e)
		{
			if (MessageBoxEx.Show(ResLibGoStrings.Permanently_delete_selected_Symbol, ResLibGoStrings.Delete, MessageBoxExButtons.OkCancel, MessageBoxExIcon.Warning) ==
				MessageBoxExResult.Cancel)
				return;

			try {
				// The selection is copied to an array before any symbol is removed.
				foreach (var s in control.listBox_defaultSymbols.SelectedItems.Cast<T>().ToArray())
					symbolList.Remove(s);

				// Rebuilds the tabs, so a category left empty loses its tab, and forces the
				// current category to reload.
				LoadCategories();
			}
			catch (Exception ex) {
				GlobalLog.LogError(ex);
			}
		}

		/// <summary>
		/// Only records the category; it takes effect on the next LoadCategories call.
		/// </summary>
		public void SetCategory(string category)
		{
			currentCategory = category;
			categorySet = true;
		}

		public void LoadCategories()
		{
			// The "[All]" button is never in this dictionary, so it survives the rebuild.
			foreach (var b in buttons.Values.ToArray()) {
				control.tabStrip1.Items.Remove(b);
				b.Click -= ButtonOnClick;
				b.Dispose();
			}
			buttons.Clear();

			if (symbolList != null) {
				foreach (var s in symbolList) {
					// Symbols with the same category share one tab; a null or empty category is
					// shown as "Custom" and keyed and tagged by the empty string.
					var key = s.Category ?? string.Empty;
					if (!buttons.ContainsKey(key)) {
						var button = new TabStripButton(string.IsNullOrEmpty(s.Category) ? "Custom" : s.Category)
						{ DisplayStyle = ToolStripItemDisplayStyle.Text, TextDirection = textDirection };
						button.Tag = key;
						button.Click += ButtonOnClick;
						control.tabStrip1.Items.Add(button);
						button.SelectedFont = button.Font;
						buttons.Add(key, button);
					}
				}
			}

			if (categorySet) {
				var category = currentCategory;
				// Sets currentCategory to a value that differs from category, so LoadCategory's
				// equality guard passes and forces a rebind. For example, null becomes "", and
				// "Roads" becomes null.
				currentCategory = category == null ? string.Empty : null;
				LoadCategory(category);
			}
		}

		void ButtonOnClick(object sender, EventArgs e)
		{
			var button = (TabStripButton)sender;
			LoadCategory((string)button.Tag);
		}

		public void LoadCategory(string category)
		{
			// Requesting the category already shown does nothing, and nothing happens without a
			// symbol list.
			if (symbolList != null && currentCategory != category) {
				ignoreSelectionChange = true;
				try {
					TabStripButton button;
					if (category == null) {
						button = allButton;
					} else if (!buttons.TryGetValue(category, out button)) {
						// Falls back to the first tab. With useAll that tab is "[All]", whose Tag
						// is null, so category becomes null and every symbol is shown.
						button = control.tabStrip1.Items.Count > 0 ? (TabStripButton)control.tabStrip1.Items[0] : null;
						category = (string)button?.Tag;
					}

					if (button != null)
						control.tabStrip1.SelectedTab = button;

					currentCategory = category;
					categorySet = true;

					if (category != null) {
						control.listBox_defaultSymbols.BindListItems(symbolList.Where(s => (s.Category ?? string.Empty) == category).ToList(), iconSize);
					} else {
						// Keeps symbols grouped by category in order of first appearance. For
						// example, categories A, B, A are listed as A, A, B.
						control.listBox_defaultSymbols.BindListItems(symbolList.GroupBy(s => s.Category).SelectMany(g => g).ToList(), iconSize);
					}

					if (currentlySelectedSymbols.Count > 0) {
						foreach (var s in currentlySelectedSymbols) {
							// Only remembered symbols that exist in the shown category are
							// reselected. The list is then refreshed from what the list box
							// actually holds.
							if (category == null || (s.Category ?? string.Empty) == category) {
								control.listBox_defaultSymbols.SelectedItems.Add(s);
							}
						}

						currentlySelectedSymbols.Clear();
						currentlySelectedSymbols.AddRange(control.listBox_defaultSymbols.SelectedItems.Cast<T>());
						control.button_delete.Enabled = currentlySelectedSymbols.Any(s => !s.IsDefaultSymbol);
					} else {
						control.button_delete.Enabled = false;
					}
				}
				finally {
					ignoreSelectionChange = false;
				}
			}
		}

		public void LoadCategoryAndSelectSymbol(T symbol)
		{
			currentlySelectedSymbols.Clear();
			// Selects the entry as stored in the list, not the argument itself.
			if (symbolList != null && symbolList.TryGetSymbol(symbol, out var item))
				currentlySelectedSymbols.Add(item);

			// Forces a reload even when this category is already shown, using the same trick as
			// LoadCategories.
			currentCategory = symbol.Category == null ? string.Empty : null;
			LoadCategory(symbol.Category);
		}

		public void SaveSymbol(T newSymbol)
		{
			if (symbolList != null) {
				if (!symbolList.ContainsSymbol(newSymbol)) {
					symbolList.Add(newSymbol);
					// The new symbol's category becomes current, and LoadCategories then creates
					// its tab if needed and shows it with the symbol selected. A null category
					// yields LoadCategory(null), the all-symbols view.
					currentCategory = newSymbol.Category;
					categorySet = true;
					currentlySelectedSymbols.Clear();
					currentlySelectedSymbols.Add(newSymbol);
					LoadCategories();
				} else
					MessageBoxEx.Show(ResLibGoStrings.Symbol_already_in_List, ResLibGoStrings.Save, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
			}
		}
	}
}
