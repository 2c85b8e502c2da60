/*
 * Lists four ways a selection can be drawn: none, active, inactive or full row.
 */
namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
	public enum DrawSelectionMode
	{
		None,
		Active,
		Inactive,
        FullRowSelect
	}
}
