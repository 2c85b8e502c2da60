using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// A command that can be bound to up to two short-cut keys.
/// </summary>
public interface IKeyControl
{
    string Text { get; }
    string Category { get; }
    Image Icon { get; }
    ExtensionRequirement ExtensionRequirement { get; }
    bool RequiresInternalExtension { get; }
    bool IsLicensed { get; }
    bool IsAvailable { get; }
    Keys Key1 { get; set; }
    Keys Key2 { get; set; }
    Keys DefaultKey1 { get; }
    Keys DefaultKey2 { get; }
    string GetTypeString();
    void UpdateStatus();
}
