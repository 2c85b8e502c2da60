using System.Media;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.WinForms.Forms;

/// <summary>
/// The form behind WinFormsMessageBox: icon, message, a row of buttons and an optional
/// "remember my answer" check box. Clicking a button sets Result/MessageBoxExResult and closes.
/// </summary>
public partial class MessageBoxExForm : Form
{
    private MessageBoxExIcon _standardIcon = MessageBoxExIcon.None;
    private Icon? _customIcon;

    public MessageBoxExForm()
    {
        InitializeComponent();
    }

    public List<WinFormsMessageBoxButton> Buttons { get; } = new();

    public string Caption
    {
        get => Text;
        set => Text = value;
    }

    public string Message
    {
        get => messageBox.Text;
        set => messageBox.Text = value;
    }

    public bool DetectUrls
    {
        get => messageBox.DetectUrls;
        set => messageBox.DetectUrls = value;
    }

    public Icon? CustomIcon
    {
        get => _customIcon;
        set => _customIcon = value;
    }

    public MessageBoxExIcon StandardIcon
    {
        get => _standardIcon;
        set => _standardIcon = value;
    }

    public bool AllowSaveResponse { get; set; }

    public string? SaveResponseText { get; set; }

    /// <summary>State of the check box once the form closed.</summary>
    public bool SaveResponse => saveResponseCheckBox.Checked;

    public bool PlayAlertSound { get; set; } = true;

    /// <summary>Value of the clicked button; null while none was clicked.</summary>
    public string Result { get; private set; }

    public MessageBoxExResult MessageBoxExResult { get; private set; } = MessageBoxExResult.None;

    /// <summary>Button whose value is taken when the box is closed with Escape or the close box.</summary>
    public WinFormsMessageBoxButton? CustomCancelButton { get; set; }

    public void AddOkButtonIfNoButtonsPresent()
    {
        if (Buttons.Count == 0)
        {
            Buttons.Add(new WinFormsMessageBoxButton
            {
                Text = ResMessageBoxEx.OK,
                Value = MessageBoxExResult.OK.ToString(),
                MessageBoxExResult = MessageBoxExResult.OK
            });
        }
    }

    public void SetResult(WinFormsMessageBoxButton button)
    {
        Result = button.Value;
        MessageBoxExResult = button.MessageBoxExResult;
    }

    protected override void OnLoad(EventArgs e)
    {
        var icon = _customIcon ?? getStandardIcon(_standardIcon);
        iconBox.Visible = icon != null;
        if (icon != null)
        {
            iconBox.Image = icon.ToBitmap();
        }

        saveResponseCheckBox.Visible = AllowSaveResponse;
        if (!string.IsNullOrEmpty(SaveResponseText))
        {
            saveResponseCheckBox.Text = SaveResponseText;
        }

        // Buttons are laid out right to left, so they are added in reverse to keep their order.
        for (int i = Buttons.Count - 1; i >= 0; i--)
        {
            var b = Buttons[i];
            var btn = new Button { Text = b.Text, AutoSize = true, MinimumSize = new Size(80, 0), Tag = b };
            if (!string.IsNullOrEmpty(b.HelpText))
            {
                toolTip.SetToolTip(btn, b.HelpText);
            }
            btn.Click += (_, _) =>
            {
                SetResult((WinFormsMessageBoxButton)btn.Tag);
                DialogResult = DialogResult.OK;
                Close();
            };
            buttonPanel.Controls.Add(btn);
            if (b == CustomCancelButton)
            {
                CancelButton = btn;
            }
            if (i == 0)
            {
                AcceptButton = btn;
                ActiveControl = btn;
            }
        }

        // The message box grows with its text up to two thirds of the screen, then scrolls.
        var screen = Screen.FromPoint(Cursor.Position).WorkingArea;
        var textSize = TextRenderer.MeasureText(Message ?? "", messageBox.Font, new Size(screen.Width / 2, 0), TextFormatFlags.WordBreak);
        messageBox.ClientSize = new Size(Math.Max(textSize.Width + 10, 200), Math.Min(textSize.Height + 10, screen.Height * 2 / 3));
        // The form is sized here rather than by AutoSize, which left no room for the docked button row (Wine).
        var buttonsSize = buttonPanel.GetPreferredSize(Size.Empty);
        var checkBoxHeight = AllowSaveResponse ? saveResponseCheckBox.GetPreferredSize(Size.Empty).Height : 0;
        AutoSize = false;
        ClientSize = new Size(Math.Max(messageBox.Right, buttonsSize.Width) + Padding.Right, messageBox.Bottom + 12 + buttonsSize.Height + checkBoxHeight);
        base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        if (PlayAlertSound)
        {
            getSound(_standardIcon)?.Play();
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Closed without a button: the cancel button's value counts, if there is one.
        if (Result == null && CustomCancelButton != null)
        {
            SetResult(CustomCancelButton);
        }
        base.OnFormClosing(e);
    }

    private static Icon? getStandardIcon(MessageBoxExIcon icon)
    {
        switch (icon)
        {
            case MessageBoxExIcon.Error:
            case MessageBoxExIcon.Hand:
            case MessageBoxExIcon.Stop:
                return SystemIcons.Error;
            case MessageBoxExIcon.Question:
                return SystemIcons.Question;
            case MessageBoxExIcon.Exclamation:
            case MessageBoxExIcon.Warning:
                return SystemIcons.Warning;
            case MessageBoxExIcon.None:
                return null;
            default:
                return SystemIcons.Information;
        }
    }

    private static SystemSound? getSound(MessageBoxExIcon icon)
    {
        switch (icon)
        {
            case MessageBoxExIcon.Error:
            case MessageBoxExIcon.Hand:
            case MessageBoxExIcon.Stop:
                return SystemSounds.Hand;
            case MessageBoxExIcon.Question:
                return SystemSounds.Question;
            case MessageBoxExIcon.Exclamation:
            case MessageBoxExIcon.Warning:
                return SystemSounds.Exclamation;
            case MessageBoxExIcon.None:
                return SystemSounds.Beep;
            default:
                return SystemSounds.Asterisk;
        }
    }
}
