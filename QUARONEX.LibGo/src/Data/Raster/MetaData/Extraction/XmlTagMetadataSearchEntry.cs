/*
 * Reads metadata from XML by element name. Assigning MetadataFile immediately parses the whole
 * stream into an XDocument. GetRawValue then returns the text of every element found by
 * GetAllChildren(Tag), and throws when no file was assigned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	[XmlType(TypeName = "XmlTag")]
	[XmlInclude(typeof(XmlAttributeMetadataSearchEntry))]
	[Serializable]
	public class XmlTagMetadataSearchEntry : MetadataSearchEntry
	{
		/// <summary>
		/// Not serialized; it exists only after MetadataFile has been assigned.
		/// </summary>
		[NonSerialized]
		protected XDocument XDocument;

		public string Tag { get; set; }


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
				// Parsing happens on assignment, so malformed XML fails at the setter rather than
				// at lookup time.
				this.XDocument = XDocument.Load(value);
			}
		}

		protected override IEnumerable<object> GetRawValue()
		{
			if (this.XDocument == null)
			{
				throw new MetadataException("No XML file was provided!", ErrorType.InvalidLoadingInfo);
			}
			// XElement.Value concatenates all descendant text, so nested elements yield their
			// combined text.
			return this.XDocument.Root.GetAllChildren(this.Tag).Select(elem => elem.Value);
		}
	}
}
