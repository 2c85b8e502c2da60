/*
 * Implements IGetProperties by passing the call straight through to GuiHelpers.GetProperties.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class WinFormsGetProperties : IGetProperties
{
	public bool GetProperties(string title, bool warnEmpty, bool showHelp, PropBag propBag)
	{
		return GuiHelpers.GetProperties(title, warnEmpty, showHelp, propBag);
	}
}
