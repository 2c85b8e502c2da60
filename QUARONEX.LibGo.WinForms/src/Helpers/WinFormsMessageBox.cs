/*
 * Wraps a MessageBoxExForm and forwards most of its settings as properties. Callers add buttons
 * and set caption, text and icon, then call ShowDialog. ShowDialog can answer from a response
 * saved under Name without showing anything. Otherwise it shows the form modally and then stores
 * or clears the saved response. It disposes the form on both paths, and Result and
 * MessageBoxExResult are afterwards still read from that form. Buttons come either from custom
 * text and value pairs or from MessageBoxExResult and MessageBoxExButtons presets with texts from
 * resources.
 */
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

public sealed class WinFormsMessageBox
{
    private readonly MessageBoxExForm _msgBox = new();
    /// <summary>
    /// Name is the key for saved responses. While it is null, no saved response is read or written.
    /// </summary>
    internal string Name { get; set; }

    public Form Form => _msgBox;

    public string Caption
    {
        get => _msgBox.Caption;
        set => _msgBox.Caption = value;
    }

    [Localizable(true)]
    public string Text
    {
        get => _msgBox.Message;
        set => _msgBox.Message = value;
    }

    public bool DetectUrls
    {
        get => _msgBox.DetectUrls;
        set => _msgBox.DetectUrls = value;
    }

    public Icon? CustomIcon
    {
        get => _msgBox.CustomIcon;
        set => _msgBox.CustomIcon = value;
    }

    public MessageBoxExIcon Icon
    {
        get => _msgBox.StandardIcon;
        set => _msgBox.StandardIcon = value;
    }

    public Font? Font
    {
        get => _msgBox.Font;
        set => _msgBox.Font = value;
    }

    public bool AllowSaveResponse
    {
        get => _msgBox.AllowSaveResponse;
        set => _msgBox.AllowSaveResponse = value;
    }

    public string? SaveResponseText
    {
        get => _msgBox.SaveResponseText;
        set => _msgBox.SaveResponseText = value;
    }

    // set to true to check if the response was previously saved
    public bool UseSavedResponse { get; set; }

    // set in messagebox when checked
    public string? ResponseWasSaved { get; private set; }

    public bool PlayAlertSound
    {
        get => _msgBox.PlayAlertSound;
        set => _msgBox.PlayAlertSound = value;
    }

    /// <summary>
    /// Value of the button that closed the message box
    /// </summary>
    public string Result => _msgBox.Result;

    public MessageBoxExResult MessageBoxExResult => _msgBox.MessageBoxExResult;

    public bool ShowInTaskbar
    {
        get => _msgBox.ShowInTaskbar;
        set => _msgBox.ShowInTaskbar = value;
    }

    public bool TopLevel
    {
        get => _msgBox.TopLevel;
        set => _msgBox.TopLevel = value;
    }

    public bool TopMost
    {
        get => _msgBox.TopMost;
        set => _msgBox.TopMost = value;
    }

    public MessageBoxExResult ShowDialog()
    {
        return ShowDialog(null);
    }

    public MessageBoxExResult ShowDialog(IWin32Window? owner)
    {
        _msgBox.AddOkButtonIfNoButtonsPresent();
        // A saved value counts only if it equals the Value of one of the current buttons. That
        // button then becomes the result, the form is disposed and nothing is shown. If no button
        // matches, the box is shown normally.
        if (UseSavedResponse && Name != null)
        {
            var existing = WinFormsMessageBoxManager.GetSavedResponse(Name);
            if (existing != null)
            {
                foreach (var b in _msgBox.Buttons)
                {
                    if (b.Value == existing)
                    {
                        _msgBox.SetResult(b);
                        Dispose();
                        return _msgBox.MessageBoxExResult;
                    }
                }
            }
        }

        // The dialog is shown inside the scope returned by ProcessInfo.HideProcessDialog, and that
        // scope ends once the dialog closes.
        using (ProcessInfo.HideProcessDialog())
        {
            if (owner != null)
            {
                _msgBox.StartPosition = FormStartPosition.CenterParent;
            }
            else
            {
                // Without an owner, the box is centered on its parent if there is an active form
                // that belongs to the calling thread. Otherwise it is centered on the screen.
                var af = Form.ActiveForm;
                if (af != null && !af.InvokeRequired)
                {
                    _msgBox.StartPosition = FormStartPosition.CenterParent;
                }
                else
                {
                    _msgBox.StartPosition = FormStartPosition.CenterScreen;
                }
            }
            if (owner == null)
            {
                _msgBox.ShowDialog();
            }
            else
            {
                _msgBox.ShowDialog(owner);
            }
        }

        // This block runs only when saving is allowed. A checked save option stores Result under
        // Name, and an unchecked one removes any stored response for Name.
        ResponseWasSaved = null;
        if (_msgBox.AllowSaveResponse)
        {
            if (_msgBox.SaveResponse)
            {
                ResponseWasSaved = _msgBox.Result;
            }
            if (Name != null)
            {
                if (ResponseWasSaved != null)
                {
                    WinFormsMessageBoxManager.SetSavedResponse(Name, ResponseWasSaved);
                }
                else
                {
                    WinFormsMessageBoxManager.ResetSavedResponse(Name);
                }
            }
        }
        Dispose();
        return _msgBox.MessageBoxExResult;
    }

    /// <summary>
    /// Buttons appear in the order they are added. Each added button marked IsCancelButton becomes
    /// the form's cancel button, replacing an earlier one.
    /// </summary>
    public void AddButton(WinFormsMessageBoxButton button)
    {
        if (button == null)
        {
            throw new ArgumentNullException(nameof(button), "A null button cannot be added");
        }
        _msgBox.Buttons.Add(button);
        if (button.IsCancelButton)
        {
            _msgBox.CustomCancelButton = button;
        }
    }

    /// <summary>
    /// Value is the string that Result returns when this button closes the box.
    /// </summary>
    public void AddButton(string text, string val)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text), "Text of a button cannot be null");
        }
        if (val == null)
        {
            throw new ArgumentNullException(nameof(val), "Value of a button cannot be null");
        }
        var msgBoxButton = new WinFormsMessageBoxButton
        {
            Text = text, 
            Value = val, 
        };
        AddButton(msgBoxButton);
    }

    /// <summary>
    /// The button's Value is the enum name, so OK gives "OK", and its text comes from the
    /// resources. Only Cancel is marked as the cancel button, and any value not listed in the
    /// switch throws.
    /// </summary>
    public void AddButton(MessageBoxExResult button)
    {
        var msgBoxButton = new WinFormsMessageBoxButton
        {
            Value = button.ToString(),
            MessageBoxExResult = button
        };
        switch (button)
        {
            case MessageBoxExResult.Abort: msgBoxButton.Text = ResMessageBoxEx.Abort; msgBoxButton.MessageBoxExResult = MessageBoxExResult.Abort; break;
            case MessageBoxExResult.Cancel: msgBoxButton.IsCancelButton = true; msgBoxButton.Text = ResMessageBoxEx.Cancel; msgBoxButton.MessageBoxExResult = MessageBoxExResult.Cancel; break;
            case MessageBoxExResult.Ignore: msgBoxButton.Text = ResMessageBoxEx.Ignore; msgBoxButton.MessageBoxExResult = MessageBoxExResult.Ignore; break;
            case MessageBoxExResult.No: msgBoxButton.Text = ResMessageBoxEx.No; msgBoxButton.MessageBoxExResult = MessageBoxExResult.No; break;
            case MessageBoxExResult.OK: msgBoxButton.Text = ResMessageBoxEx.OK; msgBoxButton.MessageBoxExResult = MessageBoxExResult.OK; break;
            case MessageBoxExResult.Retry: msgBoxButton.Text = ResMessageBoxEx.Retry; msgBoxButton.MessageBoxExResult = MessageBoxExResult.Retry; break;
            case MessageBoxExResult.Yes: msgBoxButton.Text = ResMessageBoxEx.Yes; msgBoxButton.MessageBoxExResult = MessageBoxExResult.Yes; break;
            case MessageBoxExResult.YesAll: msgBoxButton.Text = ResMessageBoxEx.YesAll; msgBoxButton.MessageBoxExResult = MessageBoxExResult.YesAll; break;
            case MessageBoxExResult.NoAll: msgBoxButton.Text = ResMessageBoxEx.NoAll; msgBoxButton.MessageBoxExResult = MessageBoxExResult.NoAll; break;
            default: throw new Exception("Invalid Button Type");
        }
        AddButton(msgBoxButton);
    }

    /// <summary>
    /// Each preset adds its buttons in the order listed. A preset not handled by the switch adds no
    /// buttons.
    /// </summary>
    public void AddButtons(MessageBoxExButtons buttons)
    {
        switch (buttons)
        {
            case MessageBoxExButtons.None:
                AddButton(MessageBoxExResult.OK);
                break;

            case MessageBoxExButtons.AbortRetryIgnore:
                AddButton(MessageBoxExResult.Abort);
                AddButton(MessageBoxExResult.Retry);
                AddButton(MessageBoxExResult.Ignore);
                break;

            case MessageBoxExButtons.OKCancel:
                AddButton(MessageBoxExResult.OK);
                AddButton(MessageBoxExResult.Cancel);
                break;

            case MessageBoxExButtons.RetryCancel:
                AddButton(MessageBoxExResult.Retry);
                AddButton(MessageBoxExResult.Cancel);
                break;

            case MessageBoxExButtons.YesNo:
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                break;

            case MessageBoxExButtons.YesNoCancel:
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                AddButton(MessageBoxExResult.Cancel);
                break;

            case MessageBoxExButtons.YesAllYesNoNoAll:
                AddButton(MessageBoxExResult.YesAll);
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                AddButton(MessageBoxExResult.NoAll);
                break;

            case MessageBoxExButtons.YesAllYesNo:
                AddButton(MessageBoxExResult.YesAll);
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                break;

            case MessageBoxExButtons.YesNoNoAll:
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                AddButton(MessageBoxExResult.NoAll);
                break;

            case MessageBoxExButtons.YesNoNoAllCancel:
                AddButton(MessageBoxExResult.Yes);
                AddButton(MessageBoxExResult.No);
                AddButton(MessageBoxExResult.NoAll);
                AddButton(MessageBoxExResult.Cancel);
                break;
        }
    }

    /// <summary>
    /// Also called by ShowDialog on both of its return paths.
    /// </summary>
    internal void Dispose()
    {
        _msgBox?.Dispose();
    }
}
