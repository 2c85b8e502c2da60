/*
 * Fills a combo box with the localized names of enum T, binding each item's Name as its text and
 * its Value as its value.
 */
using QUARONEX.LibGo.PropertyBag.Localization;
using System;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers
{
	public static class ControlHelpers
	{
		public static void FillByLocalizedEnum<T>(this ComboBox comboBox)
			where T : struct, IComparable, IFormattable, IConvertible
		{
			comboBox.DisplayMember = nameof(LocVal<T>.Name);
			comboBox.ValueMember = nameof(LocVal<T>.Value);
			// DataSource is set after DisplayMember and ValueMember, so the binding already uses
			// both members.
			comboBox.DataSource = LocalizedEnums.Default.GetEnumLocalization<T>().GetLocVals();
		}
	}
}
