/*
 * Turns a legacy point-symbol and label settings object, read from XML, into the current
 * `NewPointSymbology` form. `ImportFromXml` fills a new instance from an XML node's child
 * properties, and `ExportToXml` writes the properties back. `ConvertToNew` then copies the values
 * into the new symbology: the custom 2D symbol, a single 3D point symbol, the 3D label placement
 * and the labeling. A `None` symbol type or label type turns that part off in the new settings,
 * and the old object is changed in the process.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;



namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// Kept only so that older saved settings can still be read and then converted with
    /// `ConvertToNew`.
    /// </summary>
    [Obsolete("Type used for the old Property")]
    public class OldCreateGraphicsSettings : IXmlExportable
    {
        public string Name { get; set; }

        public MultiPointSymbol CustomPointSymbol { get; set; }
        public System.Drawing.Color SymbolColor { get; set; }
        public PointType SymbolType { get; set; } = PointType.FullLayers;

        /// <summary>
        /// `SizeUnit` and all three sizes are handed together to the generated 3D symbol, and
        /// `SizeUnit` is also used as the unit of the label offset.
        /// </summary>
        public SizeUnit SizeUnit { get; set; }
        public float SizeMeter { get; set; }
        public float SizePixel { get; set; }
        public float SizeScene { get; set; }

        public LabelType LabelType { get; set; }
        public Labeling Labeling { get; set; }
        public System.Drawing.Color LabelBorderColor { get; set; }
        public System.Drawing.Color LabelBgColor { get; set; }

        public float LabelOffsetMeter { get; set; }
        public float LabelOffsetPixel { get; set; }
        public float LabelOffsetScene { get; set; }
        public HorizontalAlignment LabelAlignment { get; set; }

        /// <summary>
        /// Unit for the label size factors below, passed with them to the 3D label placement.
        /// </summary>
        public SizeUnit LabelSizeUnit { get; set; }
        public float LabelSizeMeterFactor { get; set; }
        public float LabelSizePixelFactor { get; set; }
        public float LabelSizeSceneFactor { get; set; }





        public static void ConvertToNew(OldCreateGraphicsSettings old, NewPointSymbology newSettings)
        {
            // An absent or empty custom symbol means the 2D symbol is to be generated from the 3D
            // one, so nothing is copied in that case.
            newSettings.Generate2DSymbolFrom3DSymbol = (old.CustomPointSymbol == null || old.CustomPointSymbol.IsEmpty);
           
            if (!newSettings.Generate2DSymbolFrom3DSymbol)
                newSettings.Symbology.PointSymbol = old.CustomPointSymbol;

           


            // `None` cannot be kept in the new model, so the 3D symbol is set to empty and the old
            // object's type is reset to `FullLayers`.
            if (old.SymbolType == PointType.None)
            {
                newSettings.Symbology.PointSymbol3D = MultiPointSymbol3D.Empty;
                old.SymbolType = PointType.FullLayers;
            }
            else
            {
                // Wraps the old color, type and sizes in one simple 3D symbol inside a
                // multi-symbol named "Old Symbol".
                newSettings.Symbology.PointSymbol3D = MultiPointSymbol3D.Create("Old Symbol", null, 30, 30,
                    new PointSymbol3D[]{SimplePointSymbol3D.Create(System.Numerics.Vector3.Zero , System.Numerics.Vector3.One, System.Numerics.Vector3.Zero,
            old.SizeUnit, old.SizeMeter, old.SizeScene, old.SizePixel, 0, 0, true, true, old.SymbolType, 
            old.SymbolColor, 0.35f, 0)});
                
                
            }
            // The same pattern as the symbol type: `None` becomes a hidden label, and the old
            // label type is reset to `Shaded`, so the placement built below gets a real style
            // instead of `None`.
            if(old.LabelType == LabelType.None)
            {
                newSettings.Symbology.ShowLabel3D = false;

                old.LabelType = LabelType.Shaded;
            }
            else
                newSettings.Symbology.ShowLabel3D = true;

            newSettings.Symbology.LabelPlacement3D = LabelPlacement3D.Create("Old Style", null, old.LabelType, old.SizeUnit, old.LabelOffsetMeter, old.LabelOffsetPixel, old.LabelOffsetScene, old.LabelAlignment,
                0, old.LabelSizeUnit, old.LabelSizeMeterFactor, old.LabelSizePixelFactor, old.LabelSizeSceneFactor, 0, 0.1f, 2, 0, 0, true, old.LabelBorderColor, old.LabelBgColor, true, true);

            newSettings.Symbology.Labeling = old.Labeling;
            



        }


        /// <summary>
        /// Returns null when the node has no children or when the property import throws; the
        /// exception is logged, not rethrown.
        /// </summary>
        public static OldCreateGraphicsSettings ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            try
            {
                if (xmlNode.HasChildNodes)
                {
                    OldCreateGraphicsSettings s = new OldCreateGraphicsSettings();

                    XmlHelper.importProperties(importSettings, xmlNode, s, errorLogger);

                    return s;
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not import OldCreateGraphicsSettings from XML.");
            }
            return null;
        }
     
        /// <summary>
        /// Export failures are logged and swallowed, so the node may be left partly written.
        /// </summary>
        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            try
            {
                XmlHelper.exportProperties(exportSettings,xmlNode.OwnerDocument,xmlNode, this);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not export OldCreateGraphicsSettings to XML.");
            }
        }

    }
}
