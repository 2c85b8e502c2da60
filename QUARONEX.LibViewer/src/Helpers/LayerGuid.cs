/*
 * Wraps a layer's Guid as a value that compares and hashes by the Guid alone, and resolves it to a
 * BaseLayer through MapViewerManager on demand, caching the first non-null result. It is written
 * to XML as one "Guid" value and imported without a cached layer, so the layer is looked up on
 * first use.
 */
using System;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerGuid : IXmlExportable
    {
        public static readonly LayerGuid Empty = new LayerGuid(Guid.Empty);
        private readonly Guid guid;
        /// <summary>
        /// Cached layer, ignored by equality; it stays null until a lookup returns a layer, so a
        /// failed lookup is retried on the next call.
        /// </summary>
        private BaseLayer baseLayer;

        public LayerGuid(Guid guid)
        {
            this.guid = guid;
        }

        public LayerGuid(BaseLayer baseLayer)
        {
            this.guid = baseLayer.GetOrCreateGuid();
            this.baseLayer = baseLayer;
        }

        public override bool Equals(object obj)
        {
            LayerGuid other = obj as LayerGuid;
            if (other != null)
            {
                return other.guid == this.guid;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.guid.GetHashCode();
        }

        public BaseLayer GetLayer(MapViewerManager main)
        {
            if (this.baseLayer == null)
            {
                this.baseLayer = main.GetFirstLayer<BaseLayer>(this.guid);
            }

            return this.baseLayer;
        }

        public T GetLayer<T>(MapViewerManager main)
            where T : BaseLayer
        {
            // Once a layer is cached, this overload skips the lookup, so the cast below yields
            // null when the cached layer is not a T.
            if (this.baseLayer == null)
            {
                this.baseLayer = main.GetFirstLayer<T>(this.guid);
            }

            return this.baseLayer as T;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Guid", this.guid);
        }

        public static LayerGuid ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            Guid guid = default(Guid);
            if (XmlHelper.importOptionalValue<Guid>(importSettings, xmlNode, "Guid", ref guid, errorLogger))
            {
                return new LayerGuid(guid);
            }

            // A missing Guid value yields null rather than Empty.
            return null;
        }
    }
}
