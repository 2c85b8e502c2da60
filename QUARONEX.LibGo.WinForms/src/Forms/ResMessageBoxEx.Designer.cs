using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibGo.WinForms.Forms;

/// <summary>
/// Button texts of the message boxes (WinFormsMessageBox, ProgressForm).
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResMessageBoxEx
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("QUARONEX.LibGo.WinForms.Forms.ResMessageBoxEx", typeof(ResMessageBoxEx).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get => resourceCulture;
		set => resourceCulture = value;
	}

	/// <summary>Looks up a localized string similar to Abort.</summary>
	public static string Abort => ResourceManager.GetString("Abort", resourceCulture);

	/// <summary>Looks up a localized string similar to Cancel.</summary>
	public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

	/// <summary>Looks up a localized string similar to Ignore.</summary>
	public static string Ignore => ResourceManager.GetString("Ignore", resourceCulture);

	/// <summary>Looks up a localized string similar to No.</summary>
	public static string No => ResourceManager.GetString("No", resourceCulture);

	/// <summary>Looks up a localized string similar to No to All.</summary>
	public static string NoAll => ResourceManager.GetString("NoAll", resourceCulture);

	/// <summary>Looks up a localized string similar to OK.</summary>
	public static string OK => ResourceManager.GetString("OK", resourceCulture);

	/// <summary>Looks up a localized string similar to Retry.</summary>
	public static string Retry => ResourceManager.GetString("Retry", resourceCulture);

	/// <summary>Looks up a localized string similar to Yes.</summary>
	public static string Yes => ResourceManager.GetString("Yes", resourceCulture);

	/// <summary>Looks up a localized string similar to Yes to All.</summary>
	public static string YesAll => ResourceManager.GetString("YesAll", resourceCulture);

	/// <summary>Looks up a localized string similar to Do not ask again.</summary>
	public static string Do_not_ask_again => ResourceManager.GetString("Do_not_ask_again", resourceCulture);
}
