using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	/// <summary>
	///   The names from an folder search result are longer as needed. Shorten it in this way.
	/// </summary>
	public class NamesShortener
	{
		[XmlAttribute ( AttributeName = "start" )]
		public int StartPosition { get; set; }

		[XmlAttribute ( AttributeName = "length" )]
		public int Length { get; set; }

		public string ApplyTo ( string folderName ) {
			// A start beyond the end keeps the whole name.
			if ( StartPosition > folderName.Length )
				return folderName;

			// If the slice would reach or pass the end, the rest from the start is returned:
			// "ABCDEF" with start 2 and length 10 gives "CDEF".
			if ( StartPosition + Length >= folderName.Length )
				return folderName.Substring ( StartPosition );

			return folderName.Substring ( StartPosition, Length );
		}
	}
}
