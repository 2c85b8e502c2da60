/*
 * A dialog for picking a color through three views kept in step with each other: a color wheel, a
 * table of base colors and a list of named colors, each hosted in a group box that
 * InitializeComponent creates. When any view reports a change, its handler pushes the color into
 * the other two and raises ColorChangedEvent. The wheel holds the current color: the Color
 * property reads from it, and Apply reports it. The list box is synced only once the form has been
 * shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.WinForms.ColorPicker;

public class ColorPickerForm : Form
{
    private readonly bool withAlpha;
    private readonly ColorWheelControl colorWheelControl;
    private readonly ColorTableControl colorTableControl;
    private readonly ColorListBox colorListBox;
    /// <summary>
    /// Stays false until OnShown, so the Color setter skips the list box before then, and OnShown
    /// brings the list box up to date from the wheel.
    /// </summary>
    private bool isShown;
    private IContainer components;
    internal Button button1;
    internal Button button2;
    private GroupBox groupBox1;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private Button button_Apply;
    private Button btnShowHelp;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Color Color
    {
        get => colorWheelControl.Color.ToNamedColor();
        set
        {
            var argb = new ARGB(value);
            // Without alpha, any input is made opaque: a color with alpha 128 is stored with alpha
            // 255.
            if (!withAlpha) argb.Alpha = byte.MaxValue;
            colorWheelControl.Color = argb;
            colorTableControl.SelectedColor = argb;
            if (!isShown) return;
            colorListBox.SelectedColor = argb;
        }
    }

    public event ColorWasChangedHandler ColorChangedEvent;
    public event ColorWasChangedHandler ColorApplied;

    public ColorPickerForm(bool applyButton = false, bool withAlpha = true)
    {
        this.withAlpha = withAlpha;
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        colorWheelControl = new ColorWheelControl(withAlpha);
        colorWheelControl.ColorWasChanged += colorWheelControl_ColorWasChanged;
        colorWheelControl.Dock = DockStyle.Fill;
        groupBox3.Controls.Add(colorWheelControl);
        colorTableControl = new ColorTableControl(FixedColors.GetBaseColorsEx(withAlpha), 13);
        colorTableControl.ColorWasChanged += colorTableControl_ColorWasChanged;
        colorTableControl.Dock = DockStyle.Fill;
        groupBox2.Controls.Add(colorTableControl);
        colorListBox = new ColorListBox(FixedColors.GetNamedColors(withAlpha));
        colorListBox.ColorWasChanged += colorListBox_ColorWasChanged;
        colorListBox.Dock = DockStyle.Fill;
        groupBox1.Controls.Add(colorListBox);
        // Sizes are scaled by DpiScaling and truncated by the int cast; at a scaling of 1.5, list
        // items are 30 pixels high and table fields are 24 by 24.
        colorListBox.ItemHeight = (int)(GuiHelpers.DpiScaling * 20f);
        colorTableControl.FieldSize = new Size((int)(GuiHelpers.DpiScaling * 16f), (int)(GuiHelpers.DpiScaling * 16f));
        // Order matters: button2 takes button1's old location before button1 moves into the hidden
        // Apply button's place, so no gap is left.
        if (!applyButton)
        {
            button_Apply.Visible = false;
            button2.Location = button1.Location;
            button1.Location = button_Apply.Location;
        }
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        isShown = true;
        // Picks up any color set through the Color property before the form was shown.
        colorListBox.SelectedColor = colorWheelControl.Color;
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // After closing, later changes in the child views no longer sync the other views or raise
        // ColorChangedEvent.
        colorWheelControl.ColorWasChanged -= colorWheelControl_ColorWasChanged;
        colorTableControl.ColorWasChanged -= colorTableControl_ColorWasChanged;
        colorListBox.ColorWasChanged -= colorListBox_ColorWasChanged;
    }

    /// <summary>
    /// Each handler updates only the two views other than the sender, then notifies subscribers.
    /// </summary>
    private void colorListBox_ColorWasChanged(object sender, ARGB newColor)
    {
        colorTableControl.SelectedColor = newColor;
        colorWheelControl.Color = newColor;
        ColorChangedEvent?.Invoke(this, newColor);
    }

    private void colorTableControl_ColorWasChanged(object sender, ARGB newColor)
    {
        colorListBox.SelectedColor = newColor;
        colorWheelControl.Color = newColor;
        ColorChangedEvent?.Invoke(this, newColor);
    }

    private void colorWheelControl_ColorWasChanged(object sender, ARGB newColor)
    {
        colorTableControl.SelectedColor = newColor;
        colorListBox.SelectedColor = newColor;
        ColorChangedEvent?.Invoke(this, newColor);
    }

    /// <summary>
    /// button2 acts as OK and button1 as Cancel; both set DialogResult before closing.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void button1_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void button_Apply_Click(object sender, EventArgs e)
    {
        // Reports the wheel's color but leaves the form open and DialogResult unchanged.
        ColorApplied?.Invoke(this, colorWheelControl.Color);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The resources supply text, sizes and positions; the three group boxes stay empty here and
    /// are filled by the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ColorPickerForm));
        button1 = new Button();
        button2 = new Button();
        groupBox1 = new GroupBox();
        groupBox2 = new GroupBox();
        groupBox3 = new GroupBox();
        button_Apply = new Button();
        btnShowHelp = new Button();
        SuspendLayout();
        resources.ApplyResources(button1, "button1");
        button1.Name = "button1";
        button1.Click += button1_Click;
        resources.ApplyResources(button2, "button2");
        button2.Name = "button2";
        button2.Click += button2_Click;
        resources.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        resources.ApplyResources(groupBox2, "groupBox2");
        groupBox2.Name = "groupBox2";
        groupBox2.TabStop = false;
        resources.ApplyResources(groupBox3, "groupBox3");
        groupBox3.Name = "groupBox3";
        groupBox3.TabStop = false;
        resources.ApplyResources(button_Apply, "button_Apply");
        button_Apply.Name = "button_Apply";
        button_Apply.UseVisualStyleBackColor = true;
        button_Apply.Click += button_Apply_Click;
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibGoWinFormsImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(btnShowHelp);
        Controls.Add(button_Apply);
        Controls.Add(groupBox3);
        Controls.Add(groupBox2);
        Controls.Add(groupBox1);
        Controls.Add(button2);
        Controls.Add(button1);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ColorPickerForm";
        ResumeLayout(false);
    }
}
