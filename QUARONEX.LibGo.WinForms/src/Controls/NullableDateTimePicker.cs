/*
 * Lets a date picker show an empty state: a null or minimum date switches the display to a blank
 * custom format and saves the earlier format. A later real value, or closing the drop-down,
 * restores that format. The bIsNull flag ties Value, Date, setFormat and the input handlers
 * together. Delete clears the date, and a mouse press while empty opens the drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

public class NullableDateTimePicker : DateTimePicker
{
    [Browsable(true)]
    public override Color BackColor { get => base.BackColor; set => base.BackColor = value; }

    /// <summary>
    /// Shared by every instance: when set, the MinDate setter discards the given value and uses the
    /// control's lowest allowed date.
    /// </summary>
    public static bool IgnoreMinDate;

    const int WM_ERASEBKGND = 0x0014;

    private DateTimePickerFormat oldFormat = DateTimePickerFormat.Long;
    private string? oldCustomFormat;

    private bool bIsNull;

    protected override void WndProc(ref Message m)
    {
        if(m.Msg == WM_ERASEBKGND)
        {
            // WParam holds the device context to erase; filling it with BackColor and not passing
            // the message on makes the set BackColor show.
            Graphics g = Graphics.FromHdc(m.WParam);
            g.FillRectangle(new SolidBrush(BackColor), ClientRectangle);
            g.Dispose();
        }
        else
        {
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Gets or sets the minimum date and time value.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public new DateTime MinDate 
    { 
        get 
        { 
            return base.MinDate; 
        }
        set
        {
            if(IgnoreMinDate)
                base.MinDate = DateTimePicker.MinimumDateTime;
            else
                base.MinDate = value;
        }
    }

    /// <summary>
    /// Saves the format for later and applies it now only while a date is shown, so an empty
    /// control keeps its blank display.
    /// </summary>
    public void setFormat(DateTimePickerFormat format, string? customFormat)
    {
        oldFormat = format;
        oldCustomFormat = customFormat;

        if(!bIsNull)
        {
            base.Format = format;
            base.CustomFormat = customFormat;
        }
    }

    public DateTime? Date
    {
        get
        {
            return bIsNull ? null : new DateTime?(base.Value.Date);
        }
    }

    /// <summary>
    /// Gets or sets the date and time represented by the control.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public new DateTime? Value
    {
        get
        {
            return bIsNull ? null : new DateTime?(base.Value);
        }
        set
        {
            // Null, the control's lowest date and DateTime.MinValue all mean empty; the format is
            // saved only on the first clear, so repeated clears keep the real one.
            if(value == null || value == DateTimePicker.MinimumDateTime || value == DateTime.MinValue)
            {
                if(!bIsNull)
                {
                    oldFormat = Format;
                    oldCustomFormat = CustomFormat;
                    bIsNull = true;
                }
                Format = DateTimePickerFormat.Custom;
                CustomFormat = " ";
                OnValueChanged(new EventArgs());
                return;
            }

            if(bIsNull)
            {
                Format = oldFormat;
                CustomFormat = oldCustomFormat;
                bIsNull = false;
                OnValueChanged(new EventArgs());
            }

            DateTime newValue = value.Value;
            // A date outside the range widens MinDate or MaxDate first, so the base setter accepts
            // it.
            if(newValue < this.MinDate)
                MinDate = newValue;
            else if(newValue > MaxDate)
                MaxDate = newValue;

            base.Value = newValue;
        }
    }

    protected override void OnCloseUp(EventArgs eventargs)
    {
        // Only a close with no mouse button held restores the saved format while empty.
        if(MouseButtons == MouseButtons.None && bIsNull)
        {
            Format = oldFormat;
            CustomFormat = oldCustomFormat;
            bIsNull = false;
            OnValueChanged(new EventArgs());
        }

        base.OnCloseUp(eventargs);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if(e.KeyCode == Keys.Delete)
        {
            Value = null;
            e.Handled = true;
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if(bIsNull)
        {
            Select();
            SendKeys.Send("%{DOWN}");
        }
    }
}
