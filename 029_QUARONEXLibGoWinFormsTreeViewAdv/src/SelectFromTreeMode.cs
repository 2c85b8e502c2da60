namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	/// <summary>
	/// Chooses whether picking from the tree uses single selection, multi selection or check boxes.
	/// </summary>
	public enum SelectFromTreeMode
	{
		SingleSelect,
		MultiSelect,
		Checking
	}
}
