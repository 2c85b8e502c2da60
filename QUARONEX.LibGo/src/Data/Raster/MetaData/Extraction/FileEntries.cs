/*
 * Defines two serializable kinds of metadata file entry: an XML file entry that carries the
 * namespaces its XPath queries need, and a GDAL metadata entry that carries a raster open option
 * string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	#region Metadata File interfaces

	[Serializable]
	[XmlType ( TypeName = "XMLFile" )]
	public class XmlMetadataFileEntry : MetadataFileEntry
	{
		public XmlMetadataFileEntry() {
			// Starts with an empty list so the property is never null, even when the XML lists no
			// namespaces.
			Namespaces = [];
		}

		[XmlArray ( ElementName = "Namespaces" )]
		[XmlArrayItem ( ElementName = "Namespace" )]
		public List<NamespaceInfo> Namespaces { get; set; }
	}

	[Serializable]
	[XmlType ( TypeName = "GdalMetadata" )]
	public class GdalMetadataFileEntry : MetadataFileEntry
	{
		[XmlElement ( ElementName = "RasterOption" )]
		public string RasterOpenOption { get; set; }
	}

	#endregion
}
