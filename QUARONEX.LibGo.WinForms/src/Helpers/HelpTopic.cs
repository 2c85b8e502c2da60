/*
 * Base for help topics that display themselves relative to a parent control.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.Helpers;

public abstract class HelpTopic
{
	public abstract void ShowHelpTopic(Control parentForm);
}
