namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	/// <summary>
	/// Chooses whether picking from the tree uses single selection, multi selection or check boxes.
	/// Which nodes may be picked at all is the node classifier's job, not the mode's; the other
	/// names are the ones the callers use for the same three ways of picking.
	/// </summary>
	public enum SelectFromTreeMode
	{
		SingleSelect,
		MultiSelect,
		Checking,

		Single = SingleSelect,
		SelectSingleLeaf = SingleSelect,

		Multiple = MultiSelect,
		Multi = MultiSelect,
		Multiselect = MultiSelect,
		Select = MultiSelect,
		Selection = MultiSelect,
		OnSelect = MultiSelect,
		PredicateMultiple = MultiSelect,
		MultipleInclLayers = MultiSelect,
		MultipleFromSingleParent = MultiSelect,
		MultipleLayersTypedToLayersTyped = MultiSelect,
		MultiSelectOnlyLeafs = MultiSelect,
		SelectLeaves = MultiSelect,
		SelectStructuralOrLeaf = MultiSelect,
		SelectSubsetFromTree = MultiSelect,
		OnlyParentDoubleClick = MultiSelect,
		/// <summary>Picks nodes one by one; its callers allow several and read all selected objects.</summary>
		SingleNode = MultiSelect,
		/// <summary>Picks nodes one by one; its callers allow several and read all selected objects.</summary>
		SelectSingle = MultiSelect,

		Checkbox = Checking,
		CheckboxesAndSelect = Checking,
		CheckableMultiSelect = Checking,
		MultiSelectCheck = Checking
	}
}
