/*
 * Turns the features of a chosen layer into a new point shapefile and adds it to the map. The user
 * picks a layer from a tree built with PolygonFeatureLayerClassifier, which goes through
 * setFeatureLayer into the featLayer field. The user also picks an output path. Start then checks
 * the input, deletes any existing output and creates an empty point table with the source's
 * schema. It writes either one centroid or one point per vertex for each source feature, copying
 * the feature's attributes, and adds the saved table as a layer.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

public partial class PolygonToPointForm : Form
{
    private readonly MapViewerManager main;
    /// <summary>
    /// Stays null until a layer is picked; the start button refuses to run while it is null.
    /// </summary>
    private FeatureLayer featLayer;

    public PolygonToPointForm(MapViewerManager main)
    {
        InitializeComponent();
        this.FixDpiScalingIssues();
        this.main = main;
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
    }

    /// <summary>
    /// Keeps the field and the read-only layer text box in step; a null layer clears the box.
    /// </summary>
    private void setFeatureLayer(FeatureLayer layer)
    {
        this.featLayer = layer;

        if (layer != null)
        {
            textBox_SelectedLayer.Text = layer.NameInTOC;
        }
        else
        {
            textBox_SelectedLayer.Text = null;
        }
    }

    private void button_browse_Click(object sender, EventArgs e)
    {
        var file = BrowseHelpers.BrowseSaveVector(main,
            GuiHelpers.VectorOutputRestoreKey,
            "Points",
            featLayer);

        // An empty result, such as a cancelled browse, leaves the previously entered path
        // unchanged.
        if (!string.IsNullOrEmpty(file))
        {
            textBox_file.Text = file;
        }
    }

    private void button_start_Click(object sender, EventArgs e)
    {
        // The null test comes first so FeatureCount is never read on a missing layer; "selected
        // only" with nothing selected gets the same message as having no layer.
        if (featLayer == null || (checkBox_selected.Checked && featLayer.SelectedFeaturesCount == 0))
        {
            MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, Text);
            return;
        }
        else if (featLayer.FeatureCount == 0 || string.IsNullOrEmpty(textBox_file.Text))
        {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text);
            return;
        }

        bool getCentroid = radioButtonCentroid.Checked;
        bool zAwareResult = featLayer.ZAware;

        // A centroid output table is created without Z (see the Z flag below), so the user is
        // warned. The dialog's result is not checked, so the run always continues.
        if (getCentroid && zAwareResult)
        {
            var responseForm = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
            responseForm.AllowSaveResponse = true;
            responseForm.UseSavedResponse = true;
            responseForm.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
            responseForm.Icon = MessageBoxExIcon.Warning;
            responseForm.Caption = Text;
            responseForm.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
            responseForm.ShowDialog();
        }

        try
        {
            // Clears the old output before the table is created; a failure here stops the run
            // before drawing is suspended.
            FileHelpers.DeleteShapeFile(textBox_file.Text);
        }
        catch
        {
            MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, icon: MessageBoxExIcon.Error);
            return;
        }

        var errorList = "";
        Cursor = Cursors.WaitCursor;
        // The finally block resumes drawing and restores the cursor on every exit, including the
        // cancel return and exceptions.
        main.SuspendDrawing();

        try
        {
            using (ProcessInfo.Create(out var processInfo,
                Text,
                true))
            {
                using (processInfo.Pbc?.Create(Text, ProgressStyle.Unknown))
                {
                    // Filled by the table copy and attribute copying; if it is non-empty after
                    // saving, its entries are shown joined by newlines.
                    var resultFields = new UniqueList<string>();

                    var outTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(featLayer.FeatureTable,
                        textBox_file.Text,
                        GeometryType.Point,
                        !getCentroid && zAwareResult, 
                        main.SpatialReference,
                        null,
                        null,
                        ref resultFields,
                        out var columnMappings);

                    outTable.StartEditing();

                    // Iterates only the selection when the checkbox is set, otherwise every
                    // feature of the layer.
                    IEnumerable<FeatureRow> sourceFeats = checkBox_selected.Checked ? featLayer.SelectedFeatures : featLayer;

                    foreach (var feat in sourceFeats)
                    {
                        // Features without geometry add no points but still reach the cancel check
                        // below.
                        if (feat.Geometry != null)
                        {
                            IEnumerable<DPoint> iterPoints;

                            if (getCentroid)
                            {
                                iterPoints = [feat.Geometry.ComputeCentroid()];
                            }
                            else
                            {
                                if (zAwareResult)
                                {
                                    // Each vertex becomes its own feature; a polygon with 5
                                    // vertices yields 5 point features with identical attributes.
                                    iterPoints = from p in feat.Geometry.AllPoints3D select new DPoint(p.X, p.Y, p.Z, feat.Geometry.SpatRef);
                                }
                                else
                                {
                                    iterPoints = from p in feat.Geometry.AllPoints select new DPoint(p.X, p.Y, feat.Geometry.SpatRef);
                                }
                            }

                            foreach (var pnt in iterPoints)
                            {
                                var newFeat = outTable.CreateAndAttachNewFeature();
                                FeatureTableHelpers.CopyAttributes(feat, newFeat, columnMappings, resultFields);
                                newFeat.Geometry = pnt;
                            }
                        }

                        // Checked once per source feature; on cancel the partial table is closed,
                        // disposed and its file deleted, so no layer is added.
                        if (processInfo.Canceled)
                        {
                            outTable.StopEditing(ProcessInfo.NoDialog, false);
                            outTable.Dispose();
                            FileHelpers.DeleteShapeFile(textBox_file.Text);
                            return;
                        }
                    }

                    // Edits must be committed before a layer is built from the table.
                    outTable.StopEditing(ProcessInfo.NoDialog);

                    if (resultFields.Count > 0)
                    {
                        MessageBoxEx.Show(string.Join(Environment.NewLine, resultFields), Text, icon: MessageBoxExIcon.Information);
                    }

                    var resultLayer = FeatureLayer.CreateFromTable(outTable, main, outTable.TableName);

                    main.AddLayers(resultLayer);

                    // The form stays open unless the user's setting asks for it to close.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    {
                        Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged; the program's UI logger shows it to the user.
            GlobalLog.LogError(ex);
        }
        finally
        {
            main.ResumeDrawing();
            Cursor = Cursors.Default;
        }

        if (!string.IsNullOrWhiteSpace(errorList)) MessageBoxEx.Show(errorList, ResLibViewerStrings.An_error_occured_, icon: MessageBoxExIcon.Information);
    }

    private void button_SelectLayer_Click(object sender, EventArgs e)
    {
        // Only layers accepted by the classifier appear in the tree built from the map's layer
        // group; the current featLayer is passed to the dialog.
        RootWrappedObjectNode cs = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PolygonFeatureLayerClassifier(), null);

        var shell = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, cs, featLayer);

        if (shell.ShowDialogEx() == DialogResult.OK)
        {
            // The as-cast turns a non-FeatureLayer selection into null, which clears the chosen
            // layer.
            this.setFeatureLayer(shell.SelectedObject as FeatureLayer);
        }
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }
}
