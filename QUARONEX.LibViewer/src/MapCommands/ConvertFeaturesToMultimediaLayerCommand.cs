/*
 * Turns feature attribute values into multimedia map links. The user picks a feature layer, a text
 * field and whether to use only selected features. Each feature with a non-empty value and a
 * geometry gets one multimedia graphic per label point. All graphics are collected under a new
 * graphics group layer that is added to the map only if it is not empty.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Creates multimedia links from featurevalue to feature position</summary>
    public class ConvertFeaturesToMultimediaLayerCommand : ButtonBaseCommand
    {
        public ConvertFeaturesToMultimediaLayerCommand(MapViewerManager _main, bool arrangeable,
                                                       ToolStripItem _button, ToolStripMenuItem _menuItem,
                                                       params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.FeatureToMultimedia, ResLibViewerImages.Feature_To_Multimedia, arrangeable, _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        #region IBasicControl

        public override void OnClick(object sender, EventArgs e)
        {
            // Passing typeof(string) ties the field choice to the text column whose values become
            // the links.
            SelectFeatureLayerAndFieldForm form =
               new SelectFeatureLayerAndFieldForm(main, new FeatureLayerClassifier(), typeof(string), true,
                                                  Text, GetType().FullName);

            if (form.ShowDialogEx() == DialogResult.OK)
            {
                FeatureLayer fLayer = form.FeatureLayer;
                DataColumn col = fLayer.FeatureTable.Columns[form.FieldName];
                bool selected = form.SelectedFeatures;

                GraphicsGroupLayer layer = new GraphicsGroupLayer(main, string.Format(ResLibViewerStrings.Links_for__0_,
                                                                                      fLayer.Name));
                IEnumerable<FeatureRow> features;
                if (selected)
                {
                    features = fLayer.SelectedFeatures;
                }
                else
                {
                    // The layer itself enumerates all of its features.
                    features = fLayer;
                }
                // This counts created multimedia graphics, not features. A layer whose features
                // all have empty links also ends in the "no features selected" warning.
                int addedCount = 0;
                foreach (var feature in features)
                {
                    foreach (var mmLayer in CreateMultimediaLayer(feature, col))
                    {
                        addedCount++;
                        layer.SubNodes.Add(mmLayer);
                    }
                }
                if (addedCount > 0)
                {
                    main.AddGraphicsLayers(layer);
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }
        }

        #endregion
        private List<MultimediaLayer> CreateMultimediaLayer(FeatureRow feature, DataColumn col)
        {
            // Values that are not strings, including DBNull, give null and so produce no links.
            string link = feature[col] as string;
            if (string.IsNullOrEmpty(link) || feature.Geometry == null)
            {
                return new List<MultimediaLayer>();
            }
            string name = link;
            // An existing file path is shown by its file name only, while the link keeps the full
            // path; for example "docs\plan.pdf" is labelled "plan.pdf".
            if (File.Exists(name))
            {
                name = Path.GetFileName(name);
            }
            List<MultimediaLayer> layerPoints = new List<MultimediaLayer>();
            // A feature with several label points, such as a multipart geometry, gets one linked
            // graphic per point. Each graphic keeps the feature's spatial reference and gets a
            // newly created symbol.
            foreach (DVector2 pt in feature.Geometry.LabelPoints)
            {
                layerPoints.Add(new MultimediaLayer(main, name, link,
                                                   new DPoint(pt, feature.Geometry.SpatRef),
                                                   main.GraphicsSymbology.MultimediaSymbology.Create()));
            }
            return layerPoints;
        }
    }
}
