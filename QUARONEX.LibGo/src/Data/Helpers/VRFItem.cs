/*
 * One source of a VRFDataset. Each field initializer equals its DefaultValue, so elements left out
 * on save read back as the same value.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Helpers
{
	[Serializable]
	public class VRFItem
	{
		[XmlElement]
		public string FilePath;
		[XmlElement]
		[DefaultValue(0)]
		public int ValueOffset;

		[XmlElement]
		[DefaultValue(-1)]
		public int SourceBand = -1;
		[XmlElement]
		[DefaultValue(-1)]
		public int TargetBand = -1;
		[XmlElement]
		[DefaultValue(1)]
		public int ValueScale = 1;
	}
}
