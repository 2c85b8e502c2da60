/*
 * Dialog that sets one transparency value, from 0 to 100, on every feature layer, raster layer and
 * symbolized graphics element layer under the given layers. The trackbar and the text box mirror
 * each other. Both routes end in SetLayer, which writes the value to each matching layer and
 * refreshes the maps once.
 */
using System;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	public partial class LayerTransparencyForm : Form
	{
		private readonly MapViewerManager main;
        private readonly BaseLayer[] layers;

        public LayerTransparencyForm(MapViewerManager main, BaseLayer[] layers)
		{
			this.main = main;
			InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.layers = layers;
            SetTrackbar();
        }

        /// <summary>
        /// Starts the trackbar from existing layers. In each subtree, the first feature or raster
        /// layer stops the walk, while graphics element layers set the value without stopping, so
        /// the value shown comes from the last layer read. Stored values must lie in 0 to 100, or
        /// assigning TrackBar.Value throws.
        /// </summary>
        private void SetTrackbar()
        {
            foreach (BaseLayer tlayer in layers)
            {
                foreach (BaseLayer layer in tlayer.NodeAndRealSubNodes)
                {
                    if (layer is FeatureLayer featureLayer)
                    {
                        this.trackBar1.Value = featureLayer.LayerTransparency;
                        break;
                    }
                    else if (layer is RasterLayer rasterLayer)
                    {
                        this.trackBar1.Value = rasterLayer.Transparency;
                        break;
                    }
                    else if (layer is GraphicsElementLayer graphicsElementLayer && 
                        graphicsElementLayer.SymbPropType != 0 && graphicsElementLayer.Symbology != null)
                    {
                        this.trackBar1.Value = graphicsElementLayer.Symbology.Transparency;
                    }
                }
            }
            // When this changes the text, TextChanged fires and the value is also applied to the
            // layers.
            textBox_value.Text = trackBar1.Value.ToString();
        }

        private void SetLayer()
        {
            // Draw phases of every changed layer are OR-ed together. For example, a feature layer
            // and a raster layer add both their phases, so one RefreshMaps call redraws all
            // affected phases.
            MapRefresh refresh = MapRefresh.Nothing;
            foreach (BaseLayer tlayer in layers)
            {
                foreach (BaseLayer layer in tlayer.NodeAndRealSubNodes)
                {
                    if (layer is FeatureLayer featureLayer)
                    {
                        featureLayer.LayerTransparency = trackBar1.Value;
                        // The cached image is dropped only when CompositeTransparency is not set;
                        // raster layers below always drop theirs.
                        if (!featureLayer.CompositeTransparency) featureLayer.RemoveLayerCache();
                        refresh |= featureLayer.UsedDrawPhases;
                    }
                    else if (layer is RasterLayer rasterLayer)
                    {
                        rasterLayer.Transparency = trackBar1.Value;
                        rasterLayer.RemoveLayerCache();
                        refresh |= rasterLayer.UsedDrawPhases;
                    }
                    else if (layer is GraphicsElementLayer graphicsElementLayer &&
                        graphicsElementLayer.SymbPropType != 0 && graphicsElementLayer.Symbology != null)
                    {
                        graphicsElementLayer.Symbology.Transparency = trackBar1.Value;
                        graphicsElementLayer.UpdateLayerIcon();
                        refresh |= graphicsElementLayer.UsedDrawPhases;
                    }
                }
            }
            this.main.RefreshMaps(refresh);
        }

        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            SetLayer();
            textBox_value.Text = trackBar1.Value.ToString();
        }

        private void textBox_value_TextChanged(object sender, EventArgs e)
        {
            // Text that is not a whole number or lies outside 0 to 100, such as "abc" or "150", is
            // ignored and leaves the trackbar and the layers unchanged.
            if (int.TryParse(textBox_value.Text, out int value))
            {
                if (value >= 0 && value <= 100)
                {
                    trackBar1.Value = value;
                    SetLayer();
                }
            }
        }
    }
}
