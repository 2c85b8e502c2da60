/*
 * Reads metadata by evaluating the XPath expression in Path against the metadata XML. Assigning
 * MetadataFile parses the stream right away into an XPathDocument through a reader that skips
 * comments. GetRawValue registers every entry of Namespaces as a prefix and then yields the string
 * value of each selected node. The prefixes must match the ones used in Path.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.XPath;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using System;
using System.Xml;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	[XmlType(TypeName = "XPath")]
	[Serializable]
	public class XmlXPathMetadataSearchEntry : MetadataSearchEntry
	{
		[NonSerialized]
		protected XPathDocument XPathDocument;

		public string Path { get; set; }

		private XmlReaderSettings ReaderSettings
		{
			get
			{
				// A new settings object on each access. Fragment conformance accepts input with
				// several top-level elements.
				return new XmlReaderSettings()
				{
					IgnoreComments = true,
					Async = false,
					ConformanceLevel = ConformanceLevel.Fragment
				};
			}
		}

		[XmlIgnore]
		public override Stream MetadataFile
		{
			get
			{
				return base.MetadataFile;
			}
			set
			{
				base.MetadataFile = value;
				// The reader is disposed once the document is built, since XPathDocument keeps its
				// own copy of the content.
				using (var xmlReader = XmlReader.Create(value, this.ReaderSettings))
				{
					this.XPathDocument = new XPathDocument(xmlReader);
				}
			}
		}

		[XmlIgnore]
		internal IList<NamespaceInfo> Namespaces { get; set; }

		protected override IEnumerable<object> GetRawValue()
		{
			if (this.XPathDocument == null)
			{
				throw new MetadataException("No XML file was provided!", ErrorType.InvalidLoadingInfo);
			}

			var nav = this.XPathDocument.CreateNavigator();
			// Falls back to a new NameTable when the navigator does not provide one.
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nav.NameTable ?? new NameTable());
			foreach (NamespaceInfo nsInfo in this.Namespaces)
			{
				nsmgr.AddNamespace(nsInfo.Prefix, nsInfo.Uri);
			}
			// Evaluated lazily; nodes are yielded in the order Select returns them.
			foreach (XPathNavigator node in nav.Select(this.Path, nsmgr))
			{
				yield return node.Value;
			}
		}
	}
}
