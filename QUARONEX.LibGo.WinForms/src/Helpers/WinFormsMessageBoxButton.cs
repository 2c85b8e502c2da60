/*
 * Plain data for one custom message box button: its label, value, mapped result, help text and
 * cancel flag.
 */
using System.Collections.Concurrent;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class WinFormsMessageBoxButton
{
	public string Text { get; set; }
	public string Value { get; set; }
	/// <summary>
	/// Defaults to Yes unless the caller sets another result.
	/// </summary>
	public MessageBoxExResult MessageBoxExResult { get; set; } = MessageBoxExResult.Yes;
	public string HelpText { get; set; }
	public bool IsCancelButton { get; set; }
}
