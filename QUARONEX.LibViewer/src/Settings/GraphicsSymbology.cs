/*
 * Holds the seven default symbologies for points, lines, polygons, labels, flight lines, viewshed
 * points and multimedia. They are shown in one property-grid category and saved to and loaded from
 * XML. InitProperties must run against a property bag to register the properties, give each editor
 * its symbol lists and, for five of them, the application configuration. It also sets factory
 * defaults and hides entries whose extensions are off. ImportFromXml and ExportToXml log and
 * swallow any failure, so loading yields an object even from broken XML.
 */
using System;
using System.ComponentModel;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers;
using System.Xml;

namespace QUARONEX.LibViewer.Settings
{
    public class GraphicsSymbology : IXmlExportable
    {
        /// <summary>
        /// Category shared by every symbology property below.
        /// </summary>
        public const string CategoryKeyGraphicsSymbology = "GraphicsSymbology";

        public void InitProperties(AppConfig appConfig, IProperties prop, PropBag propBag, SymbolLists symbolLists)
        {
            // Registers this object's properties first. The string lookups below use the property
            // names declared further down, so renaming a property means changing its string here
            // too.
            propBag.addProperties(this, prop, null, new Attribute[] { new PropGridAttribute() }, false, false);
            // Line and polygon editors get only the symbol lists; the other five also get the
            // application configuration.
            propBag["PointSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists), new AppConfigAttribute(appConfig) });
            propBag["LineSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists) });
            propBag["PolygonSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists) });
            propBag["LabelSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists), new AppConfigAttribute(appConfig) });
            propBag["FlightLineSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists), new AppConfigAttribute(appConfig) });
            propBag["ViewshedPointSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists), new AppConfigAttribute(appConfig) });
            propBag["MultimediaSymbology"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(symbolLists), new AppConfigAttribute(appConfig) });

            // Each call sets fresh default instances, separate from the ones the properties start
            // with.
            propBag["PointSymbology"].DefaultValue = new NewPointSymbology();
            propBag["LineSymbology"].DefaultValue = new NewLineSymbology();
            propBag["PolygonSymbology"].DefaultValue = new NewPolygonSymbology();
            propBag["LabelSymbology"].DefaultValue = new NewLabelSymbology();
            propBag["FlightLineSymbology"].DefaultValue = new NewFlightLineSymbology();
            propBag["ViewshedPointSymbology"].DefaultValue = new NewViewshedPointSymbology();
            propBag["MultimediaSymbology"].DefaultValue = new NewMultimediaSymbology();

            // Flight lines need both View3D and AddData, viewshed points need
            // ViewshedVisualization, and multimedia needs AddData. The other four keep the
            // visibility addProperties gave them.
            propBag["FlightLineSymbology"].Browsable = appConfig.IsExtensionEnabled("View3D") && appConfig.IsExtensionEnabled("AddData");
            propBag["ViewshedPointSymbology"].Browsable = appConfig.IsExtensionEnabled("ViewshedVisualization");
            propBag["MultimediaSymbology"].Browsable = appConfig.IsExtensionEnabled("AddData");
        }

        /// <summary>
        /// Each property starts with its own new instance, so a fresh object has no null symbology.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewPointSymbology PointSymbology { get; set; } = new NewPointSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewLineSymbology LineSymbology { get; set; } = new NewLineSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewPolygonSymbology PolygonSymbology { get; set; } = new NewPolygonSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewLabelSymbology LabelSymbology { get; set; } = new NewLabelSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewFlightLineSymbology FlightLineSymbology { get; set; } = new NewFlightLineSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewViewshedPointSymbology ViewshedPointSymbology { get; set; } = new NewViewshedPointSymbology();

        [PropGrid]
        [Category(CategoryKeyGraphicsSymbology)]
        [Editor(typeof(PreviewableEditableObjectUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public NewMultimediaSymbology MultimediaSymbology { get; set; } = new NewMultimediaSymbology();



        public static GraphicsSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Start from a fully defaulted object, so properties the import does not set keep
            // their new defaults.
            GraphicsSymbology gs = new GraphicsSymbology();

            try
            {
                XmlHelper.importProperties(importSettings, xmlNode, gs, errorLogger);
            }
            catch (Exception ex)
            {
                // On failure, properties already set stay set and the rest keep defaults. The
                // object is still returned, never null.
                GlobalLog.LogError(ex, "Could not import Symbology from XML.");
            }

            return gs;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            try
            {
                XmlHelper.exportProperties(exportSettings, xmlNode.OwnerDocument, xmlNode, this);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so the node may be left partly filled.
                GlobalLog.LogError(ex, "Could not export Symbology to XML.");
            }
        }

    }
}
