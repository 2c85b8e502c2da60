namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Shows no box: the text goes to the log and every box counts as closed without a button
/// (MessageBoxExResult.None). Used where no user can answer (console runs, consistency tests).
/// </summary>
public class DummyMessageBoxProvider : IMessageBoxProvider
{
	public int Priority { get; }

	public DummyMessageBoxProvider(int priority = 0)
	{
		Priority = priority;
	}

	public MessageBoxExResult ShowOnTop(string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon)
	{
		return Show(null, text, caption, buttons, icon);
	}

	public MessageBoxExResult Show(object owner, string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon)
	{
		GlobalLog.LogWarning(string.IsNullOrEmpty(caption) ? text : caption + ": " + text, true);
		return MessageBoxExResult.None;
	}

	public MessageBoxExResult Show(object owner, string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon, bool onTop)
	{
		return Show(owner, text, caption, buttons, icon);
	}
}
