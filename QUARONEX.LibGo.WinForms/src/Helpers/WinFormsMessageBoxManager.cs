/*
 * Keeps one process-wide map from message box name to a saved response string, guarded by locking
 * the dictionary itself, and creates message boxes that carry a name so their responses can be
 * stored and found under it.
 */
namespace QUARONEX.LibGo.WinForms.Helpers;

public static class WinFormsMessageBoxManager
{
	private static readonly Dictionary<string, string> _savedResponses = new();

	public static WinFormsMessageBox CreateMessageBox(string name)
	{
		return new WinFormsMessageBox { Name = name };
	}

	public static void ResetSavedResponse(string messageBoxName)
	{
		// Null names are ignored, as a Dictionary cannot take a null key.
		if (messageBoxName == null)
			return;

		lock (_savedResponses)
			_savedResponses.Remove(messageBoxName);
	}

	public static void ResetAllSavedResponses()
	{
		lock (_savedResponses)
			_savedResponses.Clear();
	}

	internal static void SetSavedResponse(string messageBoxName, string response)
	{
		if (messageBoxName == null)
			return;

		lock (_savedResponses)
			if (!_savedResponses.TryAdd(messageBoxName, response))
				_savedResponses[messageBoxName] = response;
	}

	internal static string GetSavedResponse(string messageBoxName)
	{
		if (messageBoxName == null)
			return null;

		lock (_savedResponses)
			if (_savedResponses.TryGetValue(messageBoxName, out var savedResponse))
				return savedResponse;
		return null;
	}
}
