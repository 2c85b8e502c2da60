using System.Collections.Generic;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Offers earlier used strings (URLs, where clauses, directories) in a list; the chosen one is
	/// in <see cref="SelectedObject"/>.
	/// </summary>
	public class SelectStringFromListForm : SelectObjectFromListForm
	{
		public SelectStringFromListForm(string title, IEnumerable<string> strings)
			: base(title, null, strings)
		{
		}

		public new string SelectedObject => base.SelectedObject as string;
	}
}
