/*
 * Shows point-anchored text built from a label expression evaluated against selected feature rows,
 * one line per row. Rows from all feature layers' selections are gathered, passed to ApplyValue
 * and kept in the features field. Every property edit re-evaluates the expression on those rows
 * through PropValueEdited. A placeholder naming the expression appears when there are no rows or
 * evaluation fails. The context menu can also replace the layer with a plain TextLayer carrying
 * the current text.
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
    public class FeatureAttributeLayer : TextLayer, IFeatureAttributeLayer
    {
        #region Properties

        public override decimal SortIndex => new decimal(3);

        [LibGo.PropertyBag.Helpers.PropGrid()]
        [Category("FeatureAttribute")]
        [Editor(typeof(SelectFeatureLayerandLabelsEditor), typeof(UITypeEditor))]
        public string LabelExpression { get; set; }

        #endregion

        #region Variables

        (FeatureLayer layer, FeatureRow feature)[] features;

        #endregion

        #region Constructors
        
        public override bool IsSendable => false;

        public FeatureAttributeLayer(MapViewerManager main, string name, DPoint point, Symbology symbology)
            : base(main, name, point, symbology)
        {
             // Gives the initial placeholder "FeatureAttribute()", since LabelExpression is null
             // at this point.
             ApplyValue(Array.Empty<(FeatureLayer layer, FeatureRow feature)>());
        }

       

        #endregion

        #region PropertyBag

        public override bool CanRotate => false;

        protected override PropBag createPropBag()
        {
            var ret = base.createPropBag();
            // Gives the LabelExpression grid entry the parent manager; skipped if the base returns
            // no bag.
            ret?["LabelExpression"].setAttribute(new MapViewerManagerAttribute(Main.ParentManager));
            return ret;
        }
        #endregion

        #region General

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            contextmenustrip.Items.Add(new ToolStripSeparator());
            contextmenustrip.Items.Add(ResLibViewerStrings.Apply_Attributes_from_selected_Features, null, OnApplySelectedFeatureAttributes);
            // Conversion is only offered with the AddData extension enabled, the same switch that
            // makes LabelExpression editable.
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
                contextmenustrip.Items.Add(ResLibViewerStrings.Convert_to_Graphics, null, OnConvertToGraphics);
        }
      
        private void OnConvertToGraphics(object? sender, EventArgs e)
        {
            // Places a plain TextLayer at the same parent and index, using the current text as
            // name and Text and the same point geometry, before this layer is removed.
            Main.AddLayersToParent(
                ParentNode, NodeIndex, true, [new TextLayer(Main, text, Geometry, symbology.CreateCopy()){Text=text}]
            );
            Main.RemoveLayers([this]);
        }

        private void OnApplySelectedFeatureAttributes(object? sender, EventArgs args)
        {
            ApplySelectedFeatureAttributes();
        }
        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            // Double-clicking the node icon opens the property dialog only for layers that support
            // a property bag.
            if(SupportsPropBag)
                Main.ShowLayerProperties(this);
        }
        public override bool AllowDisentangle => false;

        public override void PropValueEdited(PropBag.APropSpec spec)
        {
            // The expression may have changed, so the text is rebuilt from the kept rows before
            // change notification reaches the grid and the base.
            ApplyValue(features);
            propBag.OnPropBagChanged();
            base.PropValueEdited(spec);
        }

       
        public void ApplySelectedFeatureAttributes()
        {
            var newFeatures=new List<(FeatureLayer layer, FeatureRow feature)>();

            // Selected rows are gathered across every feature layer, layer by layer; if nothing is
            // selected the text becomes the placeholder.
            foreach (var layer in Main.ParentManager.FeatureLayers)
            {
                if (layer.SelectedFeaturesCount > 0)
                    newFeatures.AddRange(layer.SelectedFeatures.Select(p=> (layer: layer, feature: p)));
            }
            ApplyValue(newFeatures.ToArray());
            Main.RefreshMaps(UsedDrawPhasesEx);
        }

        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();


            // Text is derived from expression and rows, so it is hidden from the grid.
            propBag["Text"].Browsable = false;

            propBag["LabelExpression"].IsReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");

            
        }


        public void ApplyValue(params (FeatureLayer layer,FeatureRow feature)[] newFeatures)
        {
            try
            {
                if (newFeatures is not { Length: > 0 })
                {
                    text = "FeatureAttribute(" + LabelExpression + ")";
                    return;
                }
                // Each row is evaluated with the expression compiled for its own layer; rows
                // giving "12" and "15" yield the two-line text "12" and "15".
                text = string.Join(Environment.NewLine, newFeatures.Select(p => GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(LabelExpression, p.layer).GetValueAsString(p.feature)));
                features = newFeatures;
            }
            catch 
            {
                // A failing expression or row drops the kept rows, so later edits show the
                // placeholder until features are applied again.
                features = null;
                text = "FeatureAttribute(" + LabelExpression + ")";
            }
        }


        #endregion
        #region Serialization

        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode,
            ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            // Feature rows are not stored in XML; the text restarts as the placeholder for the
            // imported expression.
            ApplyValue(Array.Empty<(FeatureLayer layer, FeatureRow feature)>());
        }

        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "text";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            // The cast gives null when the imported geometry is not a DPoint, and that null goes
            // to the constructor.
            var pnt = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPoint;

            var newLayer = new FeatureAttributeLayer(importSettings.Main, name, pnt, null);
            newLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return newLayer;
        }


        #endregion

    }


}
