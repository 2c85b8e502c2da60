/*
 * Declares a prioritized message box service. It offers a topmost variant, an owner-bound variant
 * and an owner-bound variant with an explicit onTop flag. Each method carries Localizable(true)
 * and returns a MessageBoxExResult.
 */
using System.ComponentModel;

namespace QUARONEX.LibGo.Helpers;
public interface IMessageBoxProvider
{
    int Priority { get; }

    [Localizable(true)]
    MessageBoxExResult ShowOnTop(string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon);
    [Localizable(true)]
    MessageBoxExResult Show(object owner, string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon);
    [Localizable(true)]
    MessageBoxExResult Show(object owner, string text, string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon, bool onTop);
}
