/*
 * Finds rows of a feature layer that match on the columns the user checks, and optionally on
 * geometry, and selects them. The constructor fills the checked list with the layer's
 * non-primary-key columns. The OK handler reads that list and the check boxes, then groups rows by
 * a CompareFeatures key. It passes every row of each group with two or more members to the layer's
 * selection. SelectionChanging is raised before the selection is set and SelectionChanged after,
 * with the count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
	public partial class SelectDuplicateFeaturesForm : Form
	{
		#region Delegates
		public delegate void SelectionChangingEventHandler(object sender);
		public delegate void SelectionChangedEventHandler(object sender, int selectionCount);
		#endregion

		#region Events
		public event SelectionChangingEventHandler SelectionChanging;
		public event SelectionChangedEventHandler SelectionChanged;
		#endregion

		#region Constructors
		public SelectDuplicateFeaturesForm(FeatureLayer layer)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);

			this.layer = layer;
			this.Text = Text + " [" + this.layer.Name + "]";

			// Items stay DataColumn objects, which the OK handler casts back, while the list shows
			// each ColumnName.
			clbColumns.DisplayMember = nameof(DataColumn.ColumnName);
			foreach (DataColumn col in layer.FeatureTable.Columns)
			{
				// Primary key columns are left out because their values are unique per row, so
				// checking one would put every row in its own group.
				if (!layer.FeatureTable.PrimaryKey.Contains(col))
				{
					clbColumns.Items.Add(col);
				}
			}

			QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
		}
		#endregion

		#region Non-public Data Members
		private readonly FeatureLayer layer;
		#endregion

		#region Private Methods
		#region UI - Controls
		private void button_ok_Click(object sender, EventArgs e)
		{
			try
			{
				// When not limited to the current selection, the layer itself is enumerated as its
				// full set of rows.
				IEnumerable<FeatureRow> featureRows = checkBox_fromSelection.Checked
					? layer.SelectedFeatures
					: layer;

				var cols = new DataColumn[clbColumns.CheckedItems.Count];
				for (int i = 0; i < cols.Length; i++)
				{
					cols[i] = (DataColumn)clbColumns.CheckedItems[i];
				}
				var compareGeometries = checkBox1.Checked;

				var selectRows = new LibGo.Collections.OrderedUniqueLinkedList<FeatureRow>();
				// Skip(1).Any() keeps groups of at least two rows without counting them. With no
				// columns checked and geometry off, all keys are equal, so every row lands in one
				// group.
				foreach (var groupedRows in featureRows
					.GroupBy(row => new CompareFeatures(cols, row, compareGeometries))
					.Where(g => g.Skip(1).Any()))
				{
					selectRows.AddRange(groupedRows);
					// Leaves the first row of each group unselected; a group of 3 adds 3 and
					// removes 1, selecting 2.
					if (checkBox_NotSelectOneOfDuplicates.Checked)
					{
						selectRows.Remove(groupedRows.First());
					}
				}

				SelectionChanging?.Invoke(this);
				layer.SetFeatureSelection(false, false, selectRows);
				SelectionChanged?.Invoke(this, selectRows.Count);
			}
			catch (Exception ex)
			{
				// Failures are only logged; the user sees no message and the form stays open.
				GlobalLog.LogError(ex);
			}
		}

		private void button_close_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button_all_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < clbColumns.Items.Count; i++)
			{
				clbColumns.SetItemChecked(i, true);
			}
		}

		private void button_none_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < clbColumns.Items.Count; i++)
			{
				clbColumns.SetItemChecked(i, false);
			}
		}

		private void button_inv_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < clbColumns.Items.Count; i++)
			{
				clbColumns.SetItemChecked(i, !clbColumns.GetItemChecked(i));
			}
		}
		#endregion

		/// <summary>
		/// Grouping key for GroupBy, whose default comparer uses this IEquatable Equals together
		/// with GetHashCode.
		/// </summary>
		private class CompareFeatures : IEquatable<CompareFeatures>
		{
			#region Constructors
			public CompareFeatures(DataColumn[] columns, FeatureRow row, bool compareGeometry)
			{
				this.columns = columns;
				this.row = row;
				this.compareGeometry = compareGeometry;

				foreach (var column in columns)
				{
					// Column value hashes are XOR-combined; with no columns the hash stays 0.
					hashCode ^= row[column].GetHashCode();
				}
			}
			#endregion

			public bool Equals(CompareFeatures other)
			{
				// Different hashes reject quickly. Equal hashes are confirmed value by value,
				// since XOR collides, e.g. values (a, b) and (b, a).
				if (hashCode != other.hashCode)
				{
					return false;
				}

				foreach (var column in columns)
				{
					if (!row[column].Equals(other.row[column]))
					{
						return false;
					}
				}

				// Geometry is compared only after every checked column matches.
				return !compareGeometry
					|| LibGo.Vector.DGeometry.AreSame(row.Geometry, other.row.Geometry);
			}

			public override int GetHashCode()
			{ return hashCode; }

			#region Non-public Data Members
			private readonly DataColumn[] columns;
			private readonly FeatureRow row;
			private readonly bool compareGeometry;
			private readonly int hashCode;
			#endregion
		}

		#endregion
	}
}
