using System.Diagnostics;
using System.Xml;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Xml;

/// <summary>
/// For saving objects that are used by multiple places (e.g. sounds in .city, .ctp, .aiconfig, .collections)
/// For performance and to reduce memory allocation.
/// <para><b>Not thread safe for multiple saving/loading done at the same time!</b></para>
/// </summary>
public class EmbeddedResourceCache
{
    private readonly Dictionary<XmlDocument, DocumentEmbeddedResourceCache> dict = new Dictionary<XmlDocument, DocumentEmbeddedResourceCache>();

    private DocumentEmbeddedResourceCache GetDocumentCache(ExportImportSettings exportSettings, XmlDocument xmlDoc)
    {
        if (!dict.TryGetValue(xmlDoc, out var documentCache))
        {

            documentCache = new(exportSettings, xmlDoc);
            dict.Add(xmlDoc, documentCache);
        }

        return documentCache;
    }

    private sealed class DocumentEmbeddedResourceCache
    {
        public int lastIndex;
        public XmlNode? embeddedResourcesNode;

        public readonly Dictionary<object, int> savedEmbeddedResources = new Dictionary<object, int>();
        public readonly Dictionary<int, XmlNode> embeddedResourcesNodes = new Dictionary<int, XmlNode>();
        public readonly Dictionary<int, object> loadedEmbeddedResources = new Dictionary<int, object>();

        public DocumentEmbeddedResourceCache(ExportImportSettings exportImportSettings, XmlDocument xmlDoc)
        {
            embeddedResourcesNode = xmlDoc.DocumentElement?.SelectSingleNode(ResourcesNodeName);
            if (embeddedResourcesNode != null)
            {
                foreach (XmlNode childNode in embeddedResourcesNode.ChildNodes)
                {
                    int embeddedId = -1;
                    if (Xml.XmlHelper.importAttribute(exportImportSettings, childNode, EmbeddedIdStr, ref embeddedId, null))
                    {
                        lastIndex = Math.Max(lastIndex, embeddedId);
                        embeddedResourcesNodes.Add(embeddedId, childNode);
                    }
                    else
                    {
                        GlobalLog.LogWarning(LoggingStackTrace.Create(), "EmbeddedResource has missing EID.");
#if ENABLE_DEBUG_CHECKS
                    Debug.Fail("EmbeddedResource has missing EID.");
#endif
                    }
                }
            }
        }
    }

    private const string EmbeddedIdStr = "EID";
    private const string ResourceIdStr = "RID";
    private const string ResourcesNodeName = "EmbeddedResources";

    [Conditional("ENABLE_DEBUG_CHECKS")]
    private void checkDictCount()
    {
        if (dict.Count > 1)
        {
            GlobalLog.LogWarning(LoggingStackTrace.Create(), "EmbeddedResourceCache used with multiple XmlDocuments.");
        }
    }

    internal void ExportResourceToXml(ExportImportSettings exportSettings, IXmlExportableResource embeddedResource, XmlNode actualNode)
    {
        // I thought this class was used single-threaded from WrappedExportable....
        lock (dict)
        {
            var xmlDoc = actualNode.OwnerDocument;
            if (xmlDoc is null)
            {
                GlobalLog.LogWarning(LoggingStackTrace.Create(), "Tried to save EmbeddedResource without OwnerDocument being defined.");
                embeddedResource.ExportToXml(exportSettings, actualNode);
                return;
            }

            var documentCache = GetDocumentCache(exportSettings, xmlDoc!);

            if (!documentCache.savedEmbeddedResources.TryGetValue(embeddedResource, out int savedId))
            {
                if (documentCache.embeddedResourcesNode is null)
                {
                    var documentRootNode = xmlDoc.DocumentElement;
                    if (documentRootNode is null)
                    {
                        GlobalLog.LogWarning(LoggingStackTrace.Create(), "Tried to save EmbeddedResource without DocumentElement created first.");
                        embeddedResource.ExportToXml(exportSettings, actualNode);
                        return;
                    }
                    documentCache.embeddedResourcesNode = Xml.XmlHelper.createNode(xmlDoc, documentRootNode, ResourcesNodeName);
                }
                savedId = ++documentCache.lastIndex;

                documentCache.savedEmbeddedResources.Add(embeddedResource, savedId);

                var embeddedResourceNode = Xml.XmlHelper.createNode(xmlDoc, documentCache.embeddedResourcesNode, actualNode.Name);
                documentCache.embeddedResourcesNodes.Add(savedId, embeddedResourceNode);
                documentCache.loadedEmbeddedResources.Add(savedId, embeddedResource);
                Xml.XmlHelper.exportAttribute(exportSettings, xmlDoc!, embeddedResourceNode, EmbeddedIdStr, savedId);
                embeddedResource.ExportToXml(exportSettings, embeddedResourceNode);
            }
            Xml.XmlHelper.exportAttribute(exportSettings, xmlDoc!, actualNode, ResourceIdStr, savedId);
        }
    }

    internal T ImportResourceFromXml<T>(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger? errorLogger, Func<ExportImportSettings, XmlNode, ImportErrorLogger?, T> importFunc)
    {
        int savedId = -1;
        if (Xml.XmlHelper.importOptionalAttribute(importSettings, xmlNode, ResourceIdStr, ref savedId, errorLogger))
        {
            // I thought this class was used single-threaded from WrappedExportable....
            lock (dict)
            {
                var documentCache = GetDocumentCache(importSettings, xmlNode.OwnerDocument!);

                if (documentCache.loadedEmbeddedResources.TryGetValue(savedId, out var wrapped))
                {
                    return (T)wrapped;
                }

                var embeddedResourceNode = documentCache.embeddedResourcesNodes[savedId];
                var value = importFunc(importSettings, embeddedResourceNode, errorLogger);

                documentCache.loadedEmbeddedResources.Add(savedId, value!);
                if (!documentCache.savedEmbeddedResources.ContainsKey(value!))
                {
                    documentCache.savedEmbeddedResources.Add(value!, savedId);
                }
                return value!;
            }
        }
        else
        {
            return importFunc(importSettings, xmlNode, errorLogger);
        }
    }
}
