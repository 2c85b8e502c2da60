/*
 * A dialog for choosing two height profile layers and adding a new profile layer that holds their
 * point-by-point height difference. The constructor preselects the first two height profile layers
 * found in the manager's graphics element layers. Either choice can then be replaced through a
 * tree picker. On create, each of the first profile's points is paired with the second profile's
 * point at the same index, and the result is added to the manager as a layer named after both
 * sources.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class CreateProfileDifferenceForm : Form
    {
        /// <summary>
        /// Supplies the layers to choose from and receives the created difference layer.
        /// </summary>
        private readonly MapViewerManager main;
        private QUARONEX.LibViewer.Layer.HeightProfileLayer layer1;
        private QUARONEX.LibViewer.Layer.HeightProfileLayer layer2;
        /// <summary>
        /// Passed unchanged to the new difference layer.
        /// </summary>
        private readonly double exaggeration;



        public CreateProfileDifferenceForm(MapViewerManager main, double exaggeration)
        {
            InitializeComponent();
            QUARONEX.LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            this.exaggeration = exaggeration;
            // Holds the first profile layer found, and both fields are set only once a second one
            // appears. With fewer than two profile layers, both fields stay null and both text
            // boxes stay empty.
            QUARONEX.LibViewer.Layer.HeightProfileLayer temp = null;
            foreach (QUARONEX.LibViewer.Layer.GraphicsElementLayer layer in main.GraphicsElementLayers)
            {
                if (layer is QUARONEX.LibViewer.Layer.HeightProfileLayer)
                {
                    if (temp == null)
                    {
                        temp = layer as QUARONEX.LibViewer.Layer.HeightProfileLayer;
                    }
                    else
                    {
                        layer1 = temp;
                        textBox_Profile1.Text = layer1.NameInTOC;
                        layer2 = layer as QUARONEX.LibViewer.Layer.HeightProfileLayer;
                        textBox_Profile2.Text = layer2.NameInTOC;
                        break;
                    }
                }
            }
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Builds a tree of the graphics group filtered to height profile layers, with the current
        /// first layer preselected. On OK, a selection that is not a height profile layer sets the
        /// field to null and clears the text box.
        /// </summary>
        private void button_SelectProfile1_Click(object sender, EventArgs e)
        {
            var rootNode = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<QUARONEX.LibViewer.Layer.BaseLayer>.getWrappedLayersRoot(main.GraphicsGroup, new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is QUARONEX.LibViewer.Layer.HeightProfileLayer), null);
            QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, layer1);
            if (DialogResult.OK == QUARONEX.LibGo.WinForms.GuiHelpers.ShowDialogEx(form))
            {
                layer1 = form.SelectedObject as QUARONEX.LibViewer.Layer.HeightProfileLayer;
                if (layer1 != null)
                    textBox_Profile1.Text = layer1.NameInTOC;
                else
                    textBox_Profile1.Text = null;
            }
        }

        /// <summary>
        /// Same as the first picker, but for the second layer.
        /// </summary>
        private void button_SelectProfile2_Click(object sender, EventArgs e)
        {
            var rootNode = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<QUARONEX.LibViewer.Layer.BaseLayer>.getWrappedLayersRoot(main.GraphicsGroup, new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is QUARONEX.LibViewer.Layer.HeightProfileLayer), null);
            QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, layer2);
            if (DialogResult.OK == QUARONEX.LibGo.WinForms.GuiHelpers.ShowDialogEx(form))
            {
                layer2 = form.SelectedObject as QUARONEX.LibViewer.Layer.HeightProfileLayer;
                if (layer2 != null)
                    textBox_Profile2.Text = layer2.NameInTOC;
                else
                    textBox_Profile2.Text = null;
            }
        }

        private void button_create_Click(object sender, EventArgs e)
        {
            try
            {
                if (layer1 == null || layer2 == null)
                {
                    QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.warning);
                    return;
                }
                // The length comes from the first profile, so the second profile must have at
                // least as many points. Otherwise the indexing throws, and the catch below logs
                // it.
                QUARONEX.LibGo.Vector.DVector2[] points = new QUARONEX.LibGo.Vector.DVector2[layer1.ProfilePoints.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    // double.MinValue marks a point with no height. If either side has that mark,
                    // the result keeps it instead of subtracting. For example, 12.5 and 10.0 give
                    // 2.5, while 12.5 and MinValue give MinValue.
                    if (layer1.ProfilePoints[i].Y != double.MinValue && layer2.ProfilePoints[i].Y != double.MinValue)
                    {
                        points[i] = new QUARONEX.LibGo.Vector.DVector2(layer1.ProfilePoints[i].X, layer1.ProfilePoints[i].Y - layer2.ProfilePoints[i].Y);
                    }
                    else
                    {
                        points[i] = new QUARONEX.LibGo.Vector.DVector2(layer1.ProfilePoints[i].X, double.MinValue);
                    }
                }
                // The X values and profile path are taken from the first layer only, and the new
                // layer is named "first-second".
                this.main.AddLayers(new QUARONEX.LibViewer.Layer.BaseLayer[] { new QUARONEX.LibViewer.Layer.HeightProfileLayer(main, layer1.Name + "-" + layer2.Name, layer1.ProfilePath, points, this.exaggeration)});
                Close();
            }
            catch (Exception ex)
            {
                // On any failure, the error is logged and the dialog stays open without adding a
                // layer.
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Sets DialogResult explicitly so a modal caller sees Cancel.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
    }
}
