using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// Represents a textbox that displays a prompt when empty.
/// </summary>
public abstract class BasePromptedTextBox : TextBox
{
    /// <summary>
    /// Windows enum type for WM_SETFOCUS.
    /// </summary>
    protected const int WM_SETFOCUS = 0x0007;

    /// <summary>
    /// Windows enum type for WM_KILLFOCUS.
    /// </summary>
    protected const int WM_KILLFOCUS = 0x0008;

    /// <summary>
    /// Windows enum type for WM_ERASEBKGND.
    /// </summary>
    protected const int WM_ERASEBKGND = 14;

    /// <summary>
    /// Windows enum type for WM_PAINT.
    /// </summary>
    protected const int WM_PAINT = 0x00F;

    /// <summary>
    /// Subclasses supply the prompt through getPromptText. The prompt is drawn only while Text is
    /// empty and the control does not have focus.
    /// </summary>
    protected bool _focusSelect = true;

    protected bool _drawPrompt = true;

    protected Color _promptColor = SystemColors.GrayText;

    protected bool _hidePromptTextWhenReadonly;

    protected bool _usePromptFont;

    protected Font? _promptFont;

    protected abstract string getPromptText();

    /// <summary>
    /// Initializes a new instance of the <see cref="BasePromptedTextBox"/> class.
    /// </summary>
    protected BasePromptedTextBox() : base() { }

    /// <summary>
    /// Gets or sets the color used to draw the PromptText.
    /// </summary>
    [Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Appearance"),
        Description("The ForeColor to use when displaying the PromptText."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color PromptForeColor
    {
        get
        {
            return this._promptColor;
        }
        set
        {
            this._promptColor = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to use the PromptFont property when displaying the PromptText.
    /// </summary>
    [Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Appearance"),
        Description("The Font to use when displaying the PromptText."),
        DefaultValue(false)]
    public bool UsePromptFont
    {
        get
        {
            return this._usePromptFont;
        }
        set
        {
            this._usePromptFont = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the font to use when displaying the PromptText.
    /// </summary>
    [Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Appearance"),
        Description("The Font to use when displaying the PromptText."),
        DefaultValue(null)]
    public Font? PromptFont
    {
        get
        {
            return this._promptFont;
        }
        set
        {
            this._promptFont = value;
            this.Invalidate();
        }
    }

    /// <summary>
    /// Gets / Sets a value indicating to automatically select all text on focus.
    /// </summary>
    [Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Behavior"),
        Description("Automatically select the text when control receives the focus."),
        DefaultValue(true)]
    public bool FocusSelect
    {
        get
        {
            return this._focusSelect;
        }
        set
        {
            this._focusSelect = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether or not to hide the PromptText when ReadOnly is set to true.
    /// </summary>
    [Browsable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Behavior"),
        Description("Hide the PromptText when TextBox is readonly."),
        DefaultValue(true)]
    public bool HidePromptTextWhenReadonly
    {
        get
        {
            return this._hidePromptTextWhenReadonly;
        }
        set
        {
            if (this._hidePromptTextWhenReadonly != value)
            {
                this._hidePromptTextWhenReadonly = value;
                this.Invalidate();
            }
        }
    }

    /// <summary>
    /// Raises the Enter event.
    /// </summary>
    protected override void OnEnter(EventArgs e)
    {
        // All text is selected on entry only when there is text and FocusSelect is on.
        if (Text.Length > 0 && _focusSelect)
        {
            SelectAll();
        }
        base.OnEnter(e);
    }

    /// <summary>
    /// Raises the TextAlignChanged event.
    /// </summary>
    protected override void OnTextAlignChanged(EventArgs e)
    {
        base.OnTextAlignChanged(e);
        Invalidate();
    }

    /// <summary>
    /// Raises the Paint event.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // The prompt is drawn unless HidePromptTextWhenReadonly is on and the control is read-only
        // or disabled.
        if (!_hidePromptTextWhenReadonly || (!ReadOnly && Enabled))
        {
            if (_drawPrompt && Text.Length == 0)
            {
                DrawTextPrompt(e.Graphics);
            }
        }
    }

    /// <summary>
    /// Handles Windows messages prior to passing along to base class.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
        switch (m.Msg)
        {
            // The flag is updated before the base handler runs, so any painting caused by the
            // focus change already sees the new state.
            case WM_SETFOCUS:
                _drawPrompt = false;
                break;
            case WM_KILLFOCUS:
                _drawPrompt = true;
                break;
        }

        base.WndProc(ref m);

        if (!_hidePromptTextWhenReadonly || (!ReadOnly && Enabled))
        {
            // Without UserPaint, OnPaint is not called for native painting. The prompt is
            // therefore drawn over the finished WM_PAINT on a fresh Graphics. With UserPaint,
            // OnPaint draws it instead.
            if (m.Msg == WM_PAINT && _drawPrompt && Text.Length == 0 && !GetStyle(ControlStyles.UserPaint))
            {
                DrawTextPrompt();
            }
        }
    }

    /// <summary>
    /// Draws the text prompt.
    /// </summary>
    protected virtual void DrawTextPrompt()
    {
        using(Graphics g = this.CreateGraphics())
        {
            DrawTextPrompt(g);
        }
    }

    /// <summary>
    /// Draws the text prompt on a <see cref="Graphics"/> surface.
    /// </summary>
    /// <param name="g"><see cref="Graphics"/> to draw on.</param>
    protected virtual void DrawTextPrompt(Graphics g)
    {
        // EndEllipsis cuts a prompt that is too long for the client area and ends it with an
        // ellipsis.
        TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;
        Rectangle rectangle = ClientRectangle;

        // Each case nudges the rectangle one pixel down. Left alignment also moves it one pixel
        // toward its start edge. Under RightToLeft, Left and Right alignment are mirrored.
        switch (TextAlign)
        {
            case HorizontalAlignment.Center:
                flags |= TextFormatFlags.HorizontalCenter;
                rectangle.Offset(0, 1);
                break;
            case HorizontalAlignment.Left:
                if (RightToLeft == RightToLeft.Yes)
                {
                    flags |= TextFormatFlags.Right;
                    rectangle.Offset(-1, 1);
                }
                else
                {
                    flags |= TextFormatFlags.Left;
                    rectangle.Offset(1, 1);
                }
                break;
            case HorizontalAlignment.Right:
                flags |= RightToLeft == RightToLeft.Yes ? TextFormatFlags.Left : TextFormatFlags.Right;
                rectangle.Offset(0, 1);
                break;
        }

        // RightToLeft reading order is added on top of the horizontal flags chosen above.
        if (RightToLeft == RightToLeft.Yes)
        {
            flags |= TextFormatFlags.RightToLeft;
        }

        // Use prompt font if desired
        Font f;
        // PromptFont is used only when UsePromptFont is on and a font is set. Otherwise the
        // control's Font is used.
        if (_usePromptFont && _promptFont != null)
        {
            f = _promptFont;
        }
        else
        {
            f = Font;
        }

        // BackColor is passed as the background, so the prompt is drawn on the control's own fill
        // colour.
        TextRenderer.DrawText(g, getPromptText(), f, rectangle, _promptColor, BackColor, flags);
    }
}

/// <summary>
/// Represents a textbox that displays a prompt when empty.
/// </summary>
public class PromptedTextBox : BasePromptedTextBox
{
    /// <summary>
    /// With the default empty string, no prompt text appears.
    /// </summary>
    protected string _promptText = string.Empty;

    /// <summary>Returns the current prompt text for the control.</summary>
    protected override string getPromptText()
    {
        return _promptText;
    }

    /// <summary>
    /// Gets or sets the value of the prompt text to display when nothing has been entered.
    /// </summary>
    [Browsable(true),
        Localizable(true),
        EditorBrowsable(EditorBrowsableState.Always),
        Category("Appearance"),
        Description("The prompt text to display when there is nothing in the Text property."),
        DefaultValue("")]
    public string PromptText
    {
        get
        {
            return _promptText;
        }
        set
        {
            _promptText = value;
            Invalidate();
        }
    }
}
