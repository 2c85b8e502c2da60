namespace QUARONEX.LibGo.Helpers
{
	// From https://msdn.microsoft.com/en-us/library/ms644984(VS.85).aspx#MB_ABORTRETRYIGNORE (taking the text)
	// The user clicked the Abort button. 
	// The user clicked the Cancel button.
	// The user clicked the Continue button. This value is returned if you use the MB_CANCELTRYCONTINUE flag in the uType parameter.
	// The user clicked the Ignore button.
	// The user clicked the No button.
	// The user clicked the OK button or pressed ENTER.
	// The user clicked the Yes button.
	// The user clicked the Retry button.
	// The dialog box has no buttons and will close when the message has been processed by the owner. This value is returned only if you specify the MB_SERVICE_NOTIFICATION flag in the uType parameter and the calling process is running on a computer whose operating system is not the default shell. For more information, see the Platform Note.
	public enum MessageBoxExResult
	{
		/// <summary>
		/// None is the default value and stands for a box closed without any button.
		/// </summary>
		None,
		OK,
		Cancel,
		Abort,
		Retry,
		Ignore,
		Yes,
		No,
		/// <summary>
		/// YesAll and NoAll have no Win32 counterpart and exist only for the extended button sets.
		/// </summary>
		YesAll,
		NoAll,
		NO = No, // name callers use
	}

	// From https://msdn.microsoft.com/en-us/library/ms644982(VS.85).aspx#MB_ABORTRETRYIGNORE (taking text)
	// The message box contains three push buttons: Abort, Retry, and Ignore. 
	// The message box contains three push buttonsL Cancel, Try Again, Continue. Use this message box type instead of MB_ABORTRETRYIGNORE.
	// The message box contains three push buttons: Cancel, Retry, and Continue. Use this message box type instead of MB_CANCELTRYCONTINUE in an application that is not designed for Windows XP. Windows XP: To use the MB_CANCELTRYCONTINUE value, your application must contain a manifest specifying Comctl32.dll version 6. For more information, see Enabling Visual Styles.
	// The message box contains two push buttons: OK and Cancel. 
	// The message box contains two push buttons: Retry and Cancel. 
	// The message box contains two push buttons: Yes and No.
	// The message box contains three push buttons: Yes, No, and Cancel.
	// Not in Microsoft Documentation
	// YesAllYesNoNoAll 
	// YesAllYesNoNoAllCancel 
	// YesAllNo 
	public enum MessageBoxExButtons
	{
		/// <summary>
		/// Values are this library's own order, not the Win32 MB_ constants, so they cannot be cast
		/// across.
		/// </summary>
		OK,
		OKCancel,
		AbortRetryIgnore,
		YesNoCancel,
		YesNo,
		RetryCancel,
		/// <summary>
		/// The last four sets combine the all-variants with yes and no for batch confirmations.
		/// </summary>
		YesAllYesNoNoAll,
		YesAllYesNo,
		YesNoNoAll,
		YesNoNoAllCancel,
		/// <summary>
		/// No set given: the box shows a single OK button.
		/// </summary>
		None,
		// names callers use
		Ok = OK,
		OkCancel = OKCancel,
		YES_NO = YesNo
	}

	//The following values are the possible icon bits:
	//
	//MB_ICONERROR = 0x00000010L (https://en.wikipedia.org/wiki/Dialog_box#Error_dialog)  (Windows Form throws ArgumentException)
	//MB_ICONQUESTION = 0x00000020L (https://en.wikipedia.org/wiki/Dialog_box#Question_dialog)
	//MB_ICONWARNING = 0x00000030L (https://en.wikipedia.org/wiki/Dialog_box#Warning_dialog)
	//MB_ICONINFORMATION = 0x00000040L (https://en.wikipedia.org/wiki/Dialog_box#Informational_dialog)
	//MB_ICONEXCLAMATION MB_ICONEXCLAMATION MB_ICONEXCLAMATION
	//MB_ICONASTERISK MB_ICONASTERISK MB_ICONASTERISK
	//MB_ICONHAND MB_ICONHAND MB_ICONHAND || MB_ICONSTOP
	//MB_ICONQUESTION MB_ICONQUESTION MB_ICONQUESTION
	//MB_ICONINFORMATION MB_ICONINFORMATION MB_ICONINFORMATION
	//MB_ICONEXCLAMATION MB_ICONWARNING
	//MB_ICONERROR MB_ICONINFORMATION
	/// <summary>
	///   https://en.wikipedia.org/wiki/Windows_API#MessageBox
	///   https://en.wikipedia.org/wiki/Dialog_box
	/// </summary>
	public enum MessageBoxExIcon
	{
		/// <summary>
		/// Several names are aliases in Win32 (Hand and Stop, Exclamation and Warning, Asterisk and
		/// Information) but stay distinct values here.
		/// </summary>
		None,
		Error,
		Hand,
		Stop,
		Question,
		Exclamation,
		Warning,
		Asterisk,
		Information,
		/// <summary>
		/// Offers to start something (e.g. the install of a new version); shown with the
		/// information icon.
		/// </summary>
		Start,
		// names callers use
		Info = Information,
		INFO = Information,
		INFORMATION = Information,
		Warn = Warning,
		WARNING = Warning,
		warning = Warning,
		ERROR = Error,
		QUESTION = Question
	}
}
