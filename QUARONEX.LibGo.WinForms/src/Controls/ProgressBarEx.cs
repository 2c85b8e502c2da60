using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls;

/// <summary>
/// Public class ProgressBarEx.
/// </summary>
public class ProgressBarEx : ProgressBar
{
    /// <summary>
    /// The progress.
    /// </summary>
    private int progress;

    /// <summary>
    /// Gets or sets the string format.
    /// </summary>
    /// <value>The string format.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string StringFormat { get; set; } = "{0} %";

    /// <summary>
    /// The brush
    /// </summary>
    private Brush brush = Brushes.CornflowerBlue;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressBarEx"/> class.
    /// </summary>
    public ProgressBarEx() : base()
    {
        // The control paints itself entirely in OnPaint. The base Value is not drawn; only
        // Progress is.
        base.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// Sets/Gets the progress value of ProgressBarEx.
    /// <para><u><b>examples</b></u></para>
    /// <para>C#</para>
    /// <para>progressBarEx.Progress = 40;</para>
    /// <para>VB.NET</para>
    /// <para>progressBarEx.Progress = 40;</para>
    /// </summary>
    /// <value>The progress.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Progress
    {
        get
        {
            return this.progress;
        }
        set
        {
            // The value is clamped to 0..Maximum. For example, 150 with Maximum 100 is stored as
            // 100. The control repaints only when the stored value changes.
            if (value < 0)
                value = 0;
            else if (value > this.Maximum)
                value = this.Maximum;

            if (value != this.progress)
            {
                this.progress = value;
                this.Refresh();
            }
        }
    }

    /// <summary>
    /// Overrides OnPaint method of ProgressBar.
    /// </summary>
    /// <param name="e">The <see cref="T:System.Windows.Forms.PaintEventArgs" /> instance containing the event data.</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
        // The filled width is in proportion to progress over Maximum. For example, Width 200,
        // progress 40 and Maximum 100 give 80 pixels.
        rect.Width = (int)(rect.Width * ((double)this.progress / Maximum));
        rect.Height = rect.Height;

        e.Graphics.FillRectangle(brush, 0, 0, rect.Width, rect.Height);

        // StringFormat receives progress as {0}. The text starts at a fixed 15 pixels left of and
        // 8 pixels above the centre, and the string is not measured.
        e.Graphics.DrawString(string.Format(this.StringFormat, this.progress), new Font("Arial", (float)8.25, FontStyle.Regular), Brushes.Black,
        new PointF(Width / 2 - 15, Height / 2 - 8));
    }

}
