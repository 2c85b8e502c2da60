/*
 * Maps between stored values and their displayed texts in both directions.
 */
using System.Collections;

namespace QUARONEX.LibGo.PropertyBag.Localization
{
	public interface ILocalizedList
	{
		object GetValue(string text);

		string GetText(object val);

		ICollection GetValues();
	}
}
