/*
 * Returns XML attributes found on the elements matched by the inherited Tag lookup, reusing the
 * XDocument loaded by the base class.
 */
using QUARONEX.LibGo.Data.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Xml;
using System;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	[XmlType(TypeName = "XmlAttribute")]
	[Serializable]
	public class XmlAttributeMetadataSearchEntry : XmlTagMetadataSearchEntry
	{	
		public string Attribute { get; set; }

		protected override IEnumerable<object> GetRawValue()
		{
			if (this.XDocument == null)
			{
				throw new MetadataException("No XML file was provided!", ErrorType.InvalidLoadingInfo);
			}
			// Yields XAttribute objects, not their values. Name matching is a case-insensitive
			// suffix test on the local name, so Attribute "id" also matches "ProductId".
			return this.XDocument.Root.GetAllChildren(this.Tag).SelectMany(xelem => xelem.Attributes()).
				Where(attr => attr.Name.LocalName.EndsWith(this.Attribute, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
