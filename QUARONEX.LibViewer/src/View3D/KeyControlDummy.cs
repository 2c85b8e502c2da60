using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.View3D;

/// <summary>
/// Lists a shortcut registered elsewhere (a map command or a shared special key control) in the 3D
/// help table under another category, without registering it a second time.
/// </summary>
public sealed class KeyControlDummy : IKeyControlInfo {
    private readonly IKeyControl keyControl;
    private readonly string? text;

    public KeyControlDummy(IKeyControl keyControl, string category, ExtensionRequirement extensionRequirement, string? text = null) {
        this.keyControl = keyControl;
        Category = category;
        ExtensionRequirement = extensionRequirement;
        this.text = text;
    }

    public string Text => text ?? keyControl.Text;

    public string Category { get; }

    public ExtensionRequirement ExtensionRequirement { get; }

    public bool IsAvailable => keyControl.IsAvailable;

    public bool WasPressed(Keys keyData) {
        return CurrentKeyState.WasPressed(keyControl, keyData);
    }

    /// <summary>
    /// Any index other than 2 returns the first binding.
    /// </summary>
    public string? getKeyString(int i) {
        return CurrentKeyState.KeyToString(i == 2 ? keyControl.Key2 : keyControl.Key1);
    }
}
