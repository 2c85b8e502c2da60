/*
 * Lets the user type a position and either zoom the map to it or add it as a reference-point
 * layer. Coordinates can be entered as geographic lon/lat (decimal, degree-minute or
 * degree-minute-second), as map X/Y, as X/Y in a custom spatial reference, or as an MGRS string.
 * The radio-button handlers relabel the inputs and swap the input masks. GetPos then parses the
 * text according to the same radio state and reprojects it into the map's spatial reference. Both
 * action buttons call GetPos and show one "check your input" message for any parse failure.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class GoToForm : Form
{
    /// <summary>
    /// Supplies the map's spatial reference, the shared viewing settings and the zoom, highlight
    /// and layer operations.
    /// </summary>
    private readonly MapViewerManager main;

    public GoToForm(MapViewerManager main)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        this.main = main;

        // The designer checks the geographic option by default; switching to map X/Y here raises
        // CheckedChanged, which relabels the inputs as X/Y.
        if (main.SpatialReference == null || !main.SpatialReference.IsGeographic())
        {
            radioButton_mapxy.Checked = true;
        }

        if (main.SpatialReference != null)
            textBox_mapSpatRef.Text = main.SpatialReference.Name.Replace("_", " ");

        if (main.ViewingSettings.CustomSpatRef != null)
            textBox_customSpatRef.Text = main.ViewingSettings.CustomSpatRef.Name.Replace("_", " ");

        var pForm = main.Form;
        if (pForm != null)
        {
            // Places the dialog 150 px right of the owner's left edge, vertically centred on the
            // owner; if that rectangle leaves the virtual screen, parent-centred placement is used
            // instead.
            Location = new Point(pForm.Bounds.Left + 150, pForm.Bounds.Top + pForm.Bounds.Height / 2 - Height / 2);

            if (!SystemInformation.VirtualScreen.Contains(Bounds))
                StartPosition = FormStartPosition.CenterParent;
        }

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void radioButton_CheckedChanged(object sender, EventArgs e)
    {
        // MGRS is a single string, so only the X box is used and the Y label and box are hidden.
        label_y.Visible = maskedTextBox_Y.Visible = !(radioButton_MGRS.Checked);

        if (radioButton_gepgraphic.Checked)
        {
            label_x.Text = "Lon:";
            label_y.Text = "Lat:";
            panel_DMS.Enabled = true;
        }

        if (radioButton_mapxy.Checked)
        {
            label_x.Text = "X:";
            label_y.Text = "Y:";
            panel_DMS.Enabled = false;
        }

        if (radioButton_customxy.Checked)
        {
            label_x.Text = "X:";
            label_y.Text = "Y:";
            panel_DMS.Enabled = false;
        }
        else if (radioButton_MGRS.Checked)
        {
            label_x.Text = "MGRS:";
            panel_DMS.Enabled = false;
        }

        SetMaskedTextBoxes();
    }

    private void SetMaskedTextBoxes()
    {
        // Masks are cleared first so that decimal-degree and projected modes accept free text;
        // only DM and DMS in geographic mode get a fixed layout.
        maskedTextBox_X.Mask = "";
        maskedTextBox_Y.Mask = "";

        if (radioButton_gepgraphic.Checked)
        {
            if (radioButton_DM.Checked)
            {
                // The X mask has four degree positions (longitude up to 180 plus a sign) and the Y
                // mask three, so every offset used in GetPos differs by one between X and Y.
                maskedTextBox_X.Mask = @"###0°#0.#####'";
                maskedTextBox_Y.Mask = @"##0°#0.#####'";
            }
            else if (radioButton_DMS.Checked)
            {
                maskedTextBox_X.Mask = @"###0°#0'#0.###""";
                maskedTextBox_Y.Mask = @"##0°#0'#0.###""";
            }
        }
    }

    private DVector2 GetPos()
    {
        // Get X,Y
        double x, y;
        ISpatRef? pointSpatRef = null;

        if (radioButton_gepgraphic.Checked)
        {
            if (radioButton_DM.Checked)
            {
                // The sign is read separately because the degree value is made absolute before
                // minutes are added; otherwise -12° 30' would give -11.5 and "-0" degrees would
                // lose its sign. Example: "-12" and "30.0" give 12 + 30/60 = 12.5, then -12.5.
                var isminus = maskedTextBox_X.Text[..4].Contains('-');
                double xdeg = double.Parse(maskedTextBox_X.Text[..4]);
                double xdec = 0;
                // The minutes slice includes the '.' literal, so a trimmed length of 1 means
                // nothing was typed and minutes stay 0; the spaces removed are unfilled optional
                // digit positions.
                if (maskedTextBox_X.Text.Substring(5, 8).Trim().Length > 1)
                    xdec = double.Parse(maskedTextBox_X.Text.Substring(5, 8).Replace(" ", ""));
                x = Math.Abs(xdeg) + xdec / 60;
                if (isminus) x *= -1;

                isminus = maskedTextBox_Y.Text[..3].Contains('-');
                double ydeg = double.Parse(maskedTextBox_Y.Text[..3]);
                double ydec = 0;
                if (maskedTextBox_Y.Text.Substring(4, 8).Trim().Length > 1)
                    ydec = double.Parse(maskedTextBox_Y.Text.Substring(4, 8).Replace(" ", ""));
                y = Math.Abs(ydeg) + ydec / 60;
                if (isminus) y *= -1;
            }
            else if (radioButton_DMS.Checked)
            {
                var isminus = maskedTextBox_X.Text[..4].Contains('-');
                double xdeg = double.Parse(maskedTextBox_X.Text[..4]);
                double xmin = 0;
                // The two-character minutes slice holds no literal, so any non-blank content
                // counts, whereas the seconds slice below contains '.' and needs more than one
                // character. Example: 10°15'36" gives 10 + 15/60 + 36/3600 = 10.26.
                if (maskedTextBox_X.Text.Substring(5, 2).Trim().Length > 0)
                    xmin = double.Parse(maskedTextBox_X.Text.Substring(5, 2));
                double xsec = 0;
                if (maskedTextBox_X.Text.Substring(8, 6).Trim().Length > 1)
                    xsec = double.Parse(maskedTextBox_X.Text.Substring(8, 6).Replace(" ", ""));
                x = Math.Abs(xdeg) + xmin / 60 + xsec / (60 * 60);
                if (isminus) x *= -1;

                isminus = maskedTextBox_Y.Text[..3].Contains('-');
                double ydeg = double.Parse(maskedTextBox_Y.Text[..3]);
                double ymin = 0;
                if (maskedTextBox_Y.Text.Substring(4, 2).Trim().Length > 0)
                    ymin = double.Parse(maskedTextBox_Y.Text.Substring(4, 2));
                double ysec = 0;
                if (maskedTextBox_Y.Text.Substring(7, 6).Trim().Length > 1)
                    ysec = double.Parse(maskedTextBox_Y.Text.Substring(7, 6).Replace(" ", ""));
                y = Math.Abs(ydeg) + ymin / 60 + ysec / (60 * 60);
                if (isminus) y *= -1;
            }
            else
            {
                x = double.Parse(maskedTextBox_X.Text);
                y = double.Parse(maskedTextBox_Y.Text);
            }

            // Lon/lat is taken to be in the geographic system underlying the map's reference; with
            // no map reference it stays null.
            if (main.SpatialReference != null)
                pointSpatRef = main.SpatialReference.GetGcs();
        }
        else if (radioButton_MGRS.Checked)
        {
            // A failed conversion throws, and the calling button handlers report it as invalid
            // input.
            if (!MgrsConverter.TryConvertFromMgrs(maskedTextBox_X.Text.Trim().Replace(" ", ""), out var xy))
                throw new("Invalid MGRS coordinate");
            x = xy.X;
            y = xy.Y;
            pointSpatRef = SpatRefHelpers.GcsWgs84;
        }
        else if (radioButton_customxy.Checked)
        {
            x = double.Parse(maskedTextBox_X.Text);
            y = double.Parse(maskedTextBox_Y.Text);
            pointSpatRef = main.ViewingSettings.CustomSpatRef;
        }
        else
        {
            x = double.Parse(maskedTextBox_X.Text);
            y = double.Parse(maskedTextBox_Y.Text);
            pointSpatRef = main.SpatialReference;
        }

        // Transform point if necessary.
        var returnPoint = new DVector2(x, y);
        // Reprojects only when the source and map references differ and a transform is possible;
        // otherwise the parsed values are returned unchanged. The transform is disposed after the
        // single point is converted.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(pointSpatRef, main.SpatialReference))
        {
            using var transform = SpatRefHelpers.GetReprojectionTransform(pointSpatRef, main.SpatialReference);
            returnPoint = transform.Transform(returnPoint);
        }

        return returnPoint;
    }

    private void button_goto_Click(object sender, EventArgs e)
    {
        DVector2 centerPos;

        try
        {
            // Get center position
            centerPos = GetPos();
        }
        catch (Exception)
        {
            // Parse and conversion errors from GetPos are shown to the user, while failures in
            // zooming or highlighting below are only logged.
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
                MessageBoxExIcon.Info);
            return;
        }

        try
        {
            main.ZoomTo(centerPos);
            // Marks the target with the big cross symbology, in the map's own spatial reference,
            // because GetPos has already reprojected the point.
            main.HighLight(new ShapeElement("Goto Pos", new DPoint(centerPos, main.SpatialReference),
                main.ViewingSettings.BigCrossSymbology));
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    private void button_createPointGraphics_Click(object sender, EventArgs e)
    {
        try
        {
            DVector2 centerPos;
            try
            {
                centerPos = GetPos();
            }
            catch
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK,
                    MessageBoxExIcon.Info);
                return;
            }

            var name = ResLibViewerStrings.ReferencePoint;
            // The layer is created only if a non-empty name comes back; otherwise nothing is added
            // and no message is shown.
            name = main.SuggestLayerName(name, true);

            if (!string.IsNullOrEmpty(name))
            {
                // Create PointLayer to hold user graphics
                var layer = new PointLayer(main,
                    name,
                    new DPoint(centerPos, main.SpatialReference),
                    main.GraphicsSymbology.PointSymbology.Create(false));

                main.AddGraphicsLayers(layer);
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Created_new_0_, name), Text);
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    private void radioButton_DD_CheckedChanged(object sender, EventArgs e)
    {
        // The DD, DM and DMS handlers only re-apply the masks; the masks are set only while the
        // geographic option is checked.
        SetMaskedTextBoxes();
    }

    private void radioButton_DM_CheckedChanged(object sender, EventArgs e)
    {
        SetMaskedTextBoxes();
    }

    private void radioButton_DMS_CheckedChanged(object sender, EventArgs e)
    {
        SetMaskedTextBoxes();
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void button_selectSpatRef_Click(object sender, EventArgs e)
    {
        // The choice is stored on the shared viewing settings, so it outlasts this dialog and is
        // what GetPos uses in custom X/Y mode.
        main.ViewingSettings.CustomSpatRef = SelectSpatialReferenceForm.SelectSpatialReference(
            main.ViewingSettings.CustomSpatRef, main);

        if (main.ViewingSettings.CustomSpatRef != null)
            textBox_customSpatRef.Text = main.ViewingSettings.CustomSpatRef.Name.Replace("_", " ");
    }

    private void maskedTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Pressing Enter in either coordinate box runs the same path as the Go To button.
        if (e.KeyChar == (char)Keys.Return)
        {
            button_goto_Click(sender, e);
        }
    }
}
