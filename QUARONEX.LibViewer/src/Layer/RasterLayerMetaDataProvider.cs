using System.Collections.Generic;
using System.Text;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The metadata of a raster layer's source, domain by domain ("[domain]" followed by its
    /// items); the short form lists the domains. With cache the text is read once, which suits a
    /// single file; without it (catalogs, whose items change) it is read on every request.
    /// </summary>
    public sealed class RasterLayerMetaDataProvider : IMetaDataProvider
    {
        private readonly RasterLayer layer;
        private readonly bool cache;
        private List<(string domain, string[] items)> cachedDomains;

        public RasterLayerMetaDataProvider(RasterLayer layer, bool cache)
        {
            this.layer = layer;
            this.cache = cache;
        }

        private List<(string domain, string[] items)> getDomains()
        {
            if (cache && cachedDomains != null)
                return cachedDomains;

            var domains = new List<(string domain, string[] items)>();
            var reader = layer.RasterLevels.RasterReaderWriter;
            foreach (string domain in reader.GetMetaDataDomainList() ?? new[] { string.Empty })
            {
                string[] items = reader.GetMetaData(domain);
                if (items != null && items.Length > 0)
                    domains.Add((domain, items));
            }

            if (cache)
                cachedDomains = domains;
            return domains;
        }

        public string GetFullString()
        {
            var sb = new StringBuilder();
            foreach (var (domain, items) in getDomains())
            {
                sb.AppendLine("[" + domain + "]");
                foreach (string item in items)
                    sb.AppendLine(item);
            }
            return sb.ToString();
        }

        public string GetShortString()
        {
            var names = new List<string>();
            foreach (var (domain, _) in getDomains())
                names.Add(string.IsNullOrEmpty(domain) ? "[]" : domain);
            return string.Join(", ", names);
        }
    }
}
