/*
 * Describes, as the XML root element, how metadata for one satellite product is extracted. It
 * holds the satellite name, a raster open option, optional download info, the metadata files to
 * open and the ordered search entries. MetadataReader runs these search entries one by one to fill
 * SimpleMetaData properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	#region MetadataLoadingInfo

	[Serializable]
	[XmlRoot ( ElementName = "MetadataLoadingInfo" )]
	[XmlInclude ( typeof ( DownloadInfo ) )]
	public class MetadataLoadingInfo
	{
		/// <summary>
		/// The list properties are getter-only, so they must exist before deserialisation; the
		/// serializer then adds the XML items to these instances.
		/// </summary>
		public MetadataLoadingInfo ( ) {
			MetadataSearchEntries = [];
			MetadataFileEntries = [];
			// An empty name is the fallback that MetadataReader copies into the result when no
			// entry read a satellite name.
			SatelliteName = String.Empty;
		}

		[XmlAttribute ( AttributeName = "satellite" )]
		public string SatelliteName { get; set; }

		[XmlElement ( ElementName = "RasterToken" )]
		public string RasterFileHint { get; set; }

		[XmlElement ( ElementName = "SearchZipFiles" )]
		public bool SearchZipFiles { get; set; }

		[XmlElement ( ElementName = "RasterOption" )]
		public string RasterOpenOption { get; set; }

		[XmlElement ( ElementName = "Download" )]
		public DownloadInfo DownloadInfo { get; set; }

		[XmlArray ( ElementName = "FileEntries" )]
		[XmlArrayItem ( ElementName = "FileEntry" )]
		public List<MetadataFileEntry> MetadataFileEntries { get; }

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }

		/// <summary>
		/// Exposing GetEnumerator lets callers iterate the loading info directly with foreach, as
		/// MetadataReader does, walking the search entries in XML order.
		/// </summary>
		public IEnumerator<MetadataSearchEntry> GetEnumerator ( ) {
			return MetadataSearchEntries.GetEnumerator();
		}

		public void Add ( MetadataSearchEntry searchEntry ) => MetadataSearchEntries.Add ( searchEntry );

	}
	#endregion


}
