using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Helpers
{
    /// <summary>
    /// A feature layer's definition query: a where clause (SQL, or an expression when IsExpression
    /// is set) and an optional envelope the features must hit. The layer applies it; this holds the
    /// values and writes them to the project.
    /// </summary>
    public class DefinitionQuery : IXmlExportable
    {
        public readonly string WhereClause;
        public readonly bool IsExpression;
        public readonly DEnvelope Envelope;

        public DefinitionQuery()
        {
        }

        public DefinitionQuery(string whereClause, bool isExpression, DEnvelope envelope)
        {
            WhereClause = whereClause;
            IsExpression = isExpression;
            Envelope = envelope;
        }

        /// <summary>
        /// True when the row lies outside the query's envelope (a row without geometry never lies
        /// inside). Without an envelope no row is incompatible.
        /// </summary>
        public bool IsIncompatible(FeatureRow row)
        {
            if (Envelope == null)
                return false;
            DGeometry geometry = row.Geometry;
            if (geometry == null)
                return true;
            return !geometry.HitTest(Envelope.GetTransformed(geometry.SpatRef).Extent);
        }

        public override string ToString() => WhereClause ?? string.Empty;

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlDocument doc = xmlNode.OwnerDocument;
            if (WhereClause != null) XmlHelper.exportValue(exportSettings, doc, xmlNode, nameof(WhereClause), WhereClause);
            XmlHelper.exportValue(exportSettings, doc, xmlNode, nameof(IsExpression), IsExpression);
            if (Envelope != null)
            {
                XmlHelper.exportValue(exportSettings, doc, xmlNode, "EnvelopeMin", Envelope.Extent.Min);
                XmlHelper.exportValue(exportSettings, doc, xmlNode, "EnvelopeMax", Envelope.Extent.Max);
                if (Envelope.SpatRef != null) XmlHelper.exportValue(exportSettings, doc, xmlNode, "SpatRef", Envelope.SpatRef.GetSpatRefWkt());
            }
        }

        public static DefinitionQuery ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string whereClause = null;
            bool isExpression = false;
            DVector2 min = DVector2.Zero, max = DVector2.Zero;
            string wkt = null;
            XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(WhereClause), ref whereClause, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(IsExpression), ref isExpression, errorLogger);
            DEnvelope envelope = null;
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "EnvelopeMin", ref min, errorLogger) &&
                XmlHelper.importOptionalValue(importSettings, xmlNode, "EnvelopeMax", ref max, errorLogger))
            {
                XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatRef", ref wkt, errorLogger);
                envelope = new DEnvelope(new Extent(min, max), wkt == null ? null : SpatRefHelpers.CreateFromWkt(wkt));
            }
            return new DefinitionQuery(whereClause, isExpression, envelope);
        }
    }
}
