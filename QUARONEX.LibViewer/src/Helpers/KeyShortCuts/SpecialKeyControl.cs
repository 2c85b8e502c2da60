using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

/// <summary>
/// Key control with fixed default keys that registers itself in the list while alive.
/// </summary>
public class SpecialKeyControl : BaseKeyControl
{
	public override Keys DefaultKey1 { get; }
	public override Keys DefaultKey2 { get; }

	protected readonly KeyControlsList list;

	public SpecialKeyControl(KeyControlsList list, string name, string category, System.Drawing.Image icon, string typeStr,
			Keys defaultKey1, Keys defaultKey2, ExtensionRequirement? extensionRequirement = null)
		: base(name, icon, typeStr, extensionRequirement)
	{
		this.list = list;
		this.Category = category;

		this.DefaultKey1 = defaultKey1;
		this.DefaultKey2 = defaultKey2;

		// Registered during construction, so the instance is listed before any derived constructor
		// body runs.
		this.list.AddKeyControl(this);
	}

	/// <summary>
	/// One default key (or none), no second key.
	/// </summary>
	public SpecialKeyControl(KeyControlsList list, string name, string category, System.Drawing.Image icon, string typeStr,
			Keys defaultKey1 = Keys.None, ExtensionRequirement? extensionRequirement = null)
		: this(list, name, category, icon, typeStr, defaultKey1, Keys.None, extensionRequirement)
	{
	}

	/// <summary>
	/// The key (with its modifiers) is one of the two keys set for this control.
	/// </summary>
	public bool WasPressed(Keys key)
	{
		return key != Keys.None && (key == Key1 || key == Key2);
	}

	protected override void Dispose(bool disposing)
	{
		// Unregisters only on explicit disposal.
		if (disposing)
			this.list.RemoveKeyControl(this);

		base.Dispose(disposing);
	}
}
