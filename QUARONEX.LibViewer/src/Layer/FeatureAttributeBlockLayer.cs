/*
 * Shows a rectangular text block whose text comes from a label expression evaluated against
 * feature rows taken from the map's current selection. ApplySelectedFeatureAttributes gathers the
 * selected rows of every feature layer and passes them to ApplyValue. ApplyValue turns them into
 * one line each and keeps them in the features field. PropValueEdited runs ApplyValue again on
 * those kept rows, so an edited expression shows at once. With no rows, or when evaluation throws,
 * the text falls back to a placeholder naming the expression.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.UITypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Xml;



namespace QUARONEX.LibViewer.Layer
{
    public class FeatureAttributeBlockLayer : TextBlockLayer, IFeatureAttributeLayer
    {
        #region Properties

        public override decimal SortIndex => new decimal(3.1);

        [LibGo.PropertyBag.Helpers.PropGrid()]
        [Category("FeatureAttribute")]
        [Editor(typeof(SelectFeatureLayerandLabelsEditor), typeof(UITypeEditor))]
        public string LabelExpression { get; set; }

        #endregion

        #region Variables

        (FeatureLayer layer, FeatureRow feature)[] features;

        #endregion

        #region Constructors

        public FeatureAttributeBlockLayer(MapViewerManager main, string name, DEnvelope envelope, Symbology symbology)
            : base(main, name,null, envelope, symbology)
        {
            // Starts with the placeholder; LabelExpression is still null here, so the text reads
            // "FeatureAttributeBlock()".
            ApplyValue(Array.Empty<(FeatureLayer layer, FeatureRow feature)>());
        }

        #endregion

        #region PropertyBag
        protected override PropBag createPropBag()
        {
            var ret = base.createPropBag();
            ret?["LabelExpression"].setAttribute(new MapViewerManagerAttribute(Main.ParentManager));
            return ret;
        }
        #endregion

        #region General

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            contextmenustrip.Items.Add(new ToolStripSeparator());
            contextmenustrip.Items.Add(ResLibViewerStrings.Apply_Attributes_from_selected_Features, null, OnApplySelectedFeatureAttributes);
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
                contextmenustrip.Items.Add(ResLibViewerStrings.Convert_to_Graphics, null, OnConvertToGraphics);
        }

        private void OnConvertToGraphics(object? sender, EventArgs e)
        {
            // Inserts a plain TextBlockLayer at this layer's parent and index, with the current
            // text as both name and text, a copied symbology and the same alignments, then removes
            // this layer; the new block no longer follows any features.
            Main.AddLayersToParent(
                ParentNode, NodeIndex, true, [new TextBlockLayer(Main, Text, Text, Geometry as DEnvelope, symbology.CreateCopy()) { HorizontalAlignment = HorizontalAlignment, LineAlignment = LineAlignment }]
            );
            Main.RemoveLayers([this]);
        }

        private void OnApplySelectedFeatureAttributes(object? sender, EventArgs args)
        {
            ApplySelectedFeatureAttributes();
        }
        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            // Recomputes the text from the kept rows before the grid and the base are notified, so
            // an edit such as a new LabelExpression is already reflected.
            ApplyValue(features);
            propBag.OnPropBagChanged();
            base.PropValueEdited(spec);
        }


        public void ApplySelectedFeatureAttributes()
        {
            var newFeatures = new List<(FeatureLayer layer, FeatureRow feature)>();

            // Rows are collected in feature-layer order and then in each layer's selection order;
            // layers with nothing selected add nothing.
            foreach (var layer in Main.ParentManager.FeatureLayers)
            {
                if (layer.SelectedFeaturesCount > 0)
                    newFeatures.AddRange(layer.SelectedFeatures.Select(p => (layer: layer, feature: p)));
            }
            ApplyValue(newFeatures.ToArray());
            Main.RefreshMaps(UsedDrawPhasesEx);
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();


            propBag["Text"].Browsable = false;

            propBag["LabelExpression"].IsReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");

        }


        public void ApplyValue(params (FeatureLayer layer,FeatureRow feature)[] newFeatures)
        {
            try
            {
                // Null and empty input both lead here; with LabelExpression "NAME" the text
                // becomes "FeatureAttributeBlock(NAME)".
                if (newFeatures is not { Length: > 0 })
                {
                    text = "FeatureAttributeBlock(" + LabelExpression + ")";
                    return;
                }
                // Each row's expression is compiled against that row's own layer, and the results
                // are joined with Environment.NewLine, so two rows giving "A" and "B" produce two
                // lines.
                text = string.Join(Environment.NewLine, newFeatures.Select(p => GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(LabelExpression, p.layer).GetValueAsString(p.feature)));
               
                features = newFeatures;
            }
            catch
            {
                // Any exception clears the kept rows, so later property edits keep showing the
                // placeholder until rows are applied again.
                features = null;
                text = "FeatureAttributeBlock(" + LabelExpression + ")";
            }
        }


        #endregion
        #region Serialization

        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode,
            ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            // Rows are not read from XML, so the text is reset to the placeholder built from
            // whatever expression the base import left.
            ApplyValue(Array.Empty<(FeatureLayer layer, FeatureRow feature)>());
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "text";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var envelope = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger).GetEnvelope();

            var newLayer = new FeatureAttributeBlockLayer(importSettings.Main, name, envelope, null);
            newLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return newLayer;
        }


        #endregion

    }


}
