using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D;

/// <summary>
/// A fixed (not rebindable) control listed in the help table: its action and key texts are given
/// as strings, e.g. mouse gestures.
/// </summary>
public sealed class KeyControlStr : IKeyControlInfo {
    private readonly string key1;
    private readonly string? key2;

    public KeyControlStr(string text, string key1, string? key2, ExtensionRequirement extensionRequirement) {
        Text = text;
        this.key1 = key1;
        this.key2 = key2;
        ExtensionRequirement = extensionRequirement;
    }

    public string Text { get; }

    public ExtensionRequirement ExtensionRequirement { get; }

    /// <summary>
    /// Any index other than 2 returns the first key text.
    /// </summary>
    public string? getKeyString(int i) {
        return i == 2 ? key2 : key1;
    }
}
