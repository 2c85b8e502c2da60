/*
 * Collects the options for creating cut lines in a fixed dialog, and offers a helper that splits a
 * raster layer into one selectable item per band. On Start, the dialog reads the extent choice
 * and, only for the approximate data extent, parses the vertex count, pyramid size and buffer into
 * public properties before closing with OK. The caller should read these properties only after an
 * OK result, since Cancel and failed input leave them unset or partly set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;

using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Forms
{
    public class RasterLayerBand
    {
        public Layer.RasterLayer RasterLayer { get; }

        public int Band { get; }

        public RasterLayerBand(Layer.RasterLayer rasterLayer, int band)
        {
            RasterLayer = rasterLayer;

            Band = band;
        }

        public override string ToString()
        {
            // Band is zero-based, so the label adds one: band 0 of a layer named "DEM" reads "DEM
            // Band 1".
            return RasterLayer.Name + " Band " + (Band + 1).ToString();
        }

        /// <summary>
        /// Lazily yields one item per band index from 0 to BandCount - 1; a layer with no bands
        /// yields nothing.
        /// </summary>
        public static IEnumerable<RasterLayerBand> CreateFromLayer(Layer.RasterLayer rasterLayer)
        {
            for (int i = 0; i < rasterLayer.BandCount; i++)
            {
                yield return new RasterLayerBand(rasterLayer, i);
            }
        }
    }



    public partial class CreateCutLinesForm : System.Windows.Forms.Form
    {
        #region WindowsForms Designer

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_cancel;
        
        private System.Windows.Forms.TextBox textBoxMaximumVertexCount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton radioButtonRasterExtent;
        private System.Windows.Forms.RadioButton radioButtonApproxDataExtent;
        private System.Windows.Forms.TextBox textBoxPyramidSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxBuffer;
        private System.Windows.Forms.Label label2;

        #endregion

        #region properites

        /// <summary>
        /// These are assigned only in button_start_Click, so when the raster extent is chosen the
        /// numeric ones keep their earlier values.
        /// </summary>
        public bool ApproxDataExtent { get; private set; }

        public int MaxVertextCount { get; private set; }

        public int PyramidSize { get; private set; }

        public double Buffer { get; private set; }

        #endregion

        public CreateCutLinesForm()
        {
            InitializeComponent();
            LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);
            LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, base.GetType());
        }

        private void button_start_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.ApproxDataExtent = this.radioButtonApproxDataExtent.Checked;
                // Text boxes are read only for the approximate extent, so invalid text in them is
                // ignored otherwise.
                if (this.ApproxDataExtent)
                {
                    this.MaxVertextCount = int.Parse(this.textBoxMaximumVertexCount.Text);
                    this.PyramidSize = int.Parse(this.textBoxPyramidSize.Text);
                    #region assert pyramid size GT 0
                    // A pyramid size below 1 throws so that it ends in the same error message as a
                    // parse failure.
                    if (this.PyramidSize < 1)
                    {
                        throw new Exception();
                    }
                    #endregion assert pyramid size GT 0
                    // Parsed as int, so "2.5" fails and shows the message; whole numbers are
                    // stored as double.
                    this.Buffer = int.Parse(this.textBoxBuffer.Text);
                }
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            catch
            {
                // Any failure lands here and the dialog stays open so the user can correct the
                // input.
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(
                    ResLibViewerStrings.Check_your_input_,
                    this.Text,
                        MessageBoxExButtons.OK,
                        MessageBoxExIcon.Error);
            }
        }


        private void radioButtonApproxDataExtent_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the three numeric inputs editable only while the approximate data extent is
            // selected.
            this.textBoxMaximumVertexCount.Enabled = this.textBoxPyramidSize.Enabled = this.textBoxBuffer.Enabled =
                this.radioButtonApproxDataExtent.Checked;
        } 
    }
}
