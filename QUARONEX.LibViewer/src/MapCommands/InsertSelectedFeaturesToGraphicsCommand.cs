/*
 * Copies the selected features of every feature layer into one graphics group named with the
 * Selection string, and adds that group to the viewer. Each feature with a geometry becomes a
 * graphics layer built from a copy of its symbology, with its ToString text as the name and its
 * label as the text. The method is static, so other code can run the conversion without a command
 * instance. Any exception is logged instead of being shown to the user.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class InsertSelectedFeaturesToGraphicsCommand : ButtonBaseCommand 
    { 
        public InsertSelectedFeaturesToGraphicsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
            ToolStripMenuItem _menuItem, params string[] requiredExtensions)
        : base(_main, ResLibViewerStrings.FeaturesToGraphics, ResLibViewerImages.FeatureToGraphics, arrangeable,
            _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary> clicked on from menu</summary>
        public override void OnClick(System.Object sender, EventArgs e)
        {            
            InsertSelectedFeaturesAsGraphics(main);            
        }

        public static void InsertSelectedFeaturesAsGraphics(MapViewerManager main)
        {
            try
            {
                // Counts graphics actually added; CreateGraphicsLayer may return null, and such
                // features are skipped and not counted.
                int j = 0;
                GraphicsGroupLayer layer = new GraphicsGroupLayer(main, ResLibViewerStrings.Selection);
                foreach (FeatureLayer layer2 in main.FeatureLayers)
                {
                    foreach (FeatureRow feature in layer2.SelectedFeatures)
                    {
                        if (feature.Geometry != null)
                        {
                            string name = feature.ToString();
                            // With labels switched off, the literal text "[LayerName]" is passed
                            // instead of the feature's label.
                            string label = layer2.Symbology.ShowLabel ? layer2.GetFeatureLabel(feature) : "[LayerName]";
                            var symbology = layer2.getSymbology(feature).CreateCopy();
                            BaseGraphicsLayer layer3 = BaseGraphicsLayer.CreateGraphicsLayer(main, symbology, name, feature.Geometry, label);
                            if (layer3 != null)
                            {
                                j++;
                                layer.SubNodes.Add(layer3);
                            }
                        }
                    }
                }
                // Only a non-empty group is added; otherwise the user gets the no-selection
                // warning.
                if (j > 0)
                {
                    main.AddGraphicsLayers(new BaseGraphicsLayer[] { layer });
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, ResLibViewerStrings.FeaturesToGraphics, icon: MessageBoxExIcon.warning);
                }
            }
            catch (Exception exception)
            {
                GlobalLog.LogError(exception);
            }
        }
        
    }
}
