/*
 * Constraint for exploding multipart shapes after editing. The editor panel creates it directly,
 * and ImportFromXml creates it from layer XML. The ExplodeMultiparts flag is inherited. This type
 * adds the XML import, its display name and the geometry check that the panel uses before offering
 * it.
 */
using System.Linq;
using System.Windows.Forms;
using Grendgine.Collada;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    /// <summary>
    /// Constraint to explode multipart shapes after editing.
    /// </summary>
    public class ExplodeMultipartsFeatureEditConstraint : BaseExplodeMultipartsFeatureEditConstraint
    {

        public ExplodeMultipartsFeatureEditConstraint(MapViewerManager main, FeatureTable featureClass)
            : base(main, featureClass)
        {
        }

        /// <summary>
        /// Function to import this business rule from XML.
        /// </summary>
        public static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings, System.Xml.XmlNode xmlNode, FeatureTable featureTable, ImportErrorLogger errorLogger)
        {

            // This is the value passed by ref to the import helper, so it is the result whenever
            // the helper leaves it unchanged. New rules made in the editor panel start at true
            // instead.
            bool explodeMultiparts = false;

            XmlHelper.importOptionalValue(importSettings, xmlNode, "ExplodeMultiParts", ref explodeMultiparts, errorLogger);

            return new ExplodeMultipartsFeatureEditConstraint(importSettings.Main, featureTable) {
                ExplodeMultiparts = explodeMultiparts
            };
        }

        public override string ToString()
        {
            return ResLibViewerStrings.Prevent_multiparts;
        }

        public static bool IsGeometryTypeSupported(GeometryType geometryType,bool zAware)
        {
            // Only the polygon types qualify. zAware is not consulted, so Z-aware polygons pass as
            // well.
            return geometryType == GeometryType.Polygon || geometryType == GeometryType.SinglePolygon;
        }
    }
}
