/*
 * Forwards every message box request to one shared provider, which starts as a
 * DummyMessageBoxProvider built with 100000 and can be replaced through SetMessageBoxProvider. The
 * Show overloads fill in defaults and funnel into the Show overload that takes an owner.
 */
namespace QUARONEX.LibGo.Helpers
{
	using System.ComponentModel;

	public static class MessageBoxEx
	{
		public static void SetMessageBoxProvider(IMessageBoxProvider _messageBoxProvider)
		{
			// A null provider is ignored, and a new one wins only with a strictly lower Priority,
			// so registering one at 5 and then another at 5 keeps the first.
			if (_messageBoxProvider != null && _messageBoxProvider.Priority < messageBoxProvider.Priority)
				messageBoxProvider = _messageBoxProvider;
		}

		private static IMessageBoxProvider messageBoxProvider = new DummyMessageBoxProvider(100000);



		[Localizable(true)]
		public static MessageBoxExResult ShowOnTop(string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon)
		{
			return messageBoxProvider.ShowOnTop(text, caption, buttons, icon);
		}

		[Localizable(true)]
		public static MessageBoxExResult Show(string text)
		{
			return Show(null, text, null, MessageBoxExButtons.OK, MessageBoxExIcon.None);
		}

		[Localizable(true)]
		public static MessageBoxExResult Show(string text, string caption)
		{
			return Show(null, text, caption, MessageBoxExButtons.OK, MessageBoxExIcon.None);
		}

		[Localizable(true)]
		public static MessageBoxExResult Show(this string text, string caption, MessageBoxExButtons buttons = MessageBoxExButtons.OK, MessageBoxExIcon icon = MessageBoxExIcon.None)
		{
			return Show(null, text, caption, buttons, icon);
		}

		[Localizable(true)]
		public static MessageBoxExResult Show(object owner, string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon)
		{
			return messageBoxProvider.Show(owner, text, caption, buttons, icon);
		}
	}
}
