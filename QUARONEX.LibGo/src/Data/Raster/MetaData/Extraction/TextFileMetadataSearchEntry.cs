/*
 * Extracts metadata values from plain key/value text files, scanning the stream line by line for
 * keys that match Item.
 */
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Helpers;
using System;
using System.Text;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	[Serializable]
	[XmlType(TypeName = "TextFile")]
	public class TextFileMetadataSearchEntry : MetadataSearchEntry
	{
		private static string defaultSeparator = "=";

		public string Separator { get; set; }

		public string Item { get; set; }

		[XmlAttribute(AttributeName = "no-list")]
		public bool SingleResult { get; set; }

		protected override IEnumerable<object> GetRawValue()
		{
			// An empty Separator falls back to "=", following WithDefault.
			string separator = Separator.WithDefault(defaultSeparator);
			var sep = new[] { separator };

			// Rewinds the stream so that each call scans the whole file.
			MetadataFile.Position = 0;

			// Use StreamReader instead of ReadLines so that we can specify invalid sequence handling
			using (var reader = new StreamReader(MetadataFile, Encoding.UTF8, false, 1024, true))
			{
				while (!reader.EndOfStream)
				{
					// Since we have specified invalid sequence handling this will not throw
					string line = reader.ReadLine();
					if (!string.IsNullOrEmpty(line))
					{
						line = line.Trim();
						// Only the second part is used, so "a=b=c" yields "b". Matching uses
						// ContainsNoCase against the first part.
						var strings = line.Split(sep, StringSplitOptions.RemoveEmptyEntries);
						if (strings.Length >= 2 && strings[0].ContainsNoCase(Item))
						{
							string value = strings[1];
							// Strips spaces, quotes, semicolons and angle brackets: the line
							// Sun_Elevation = "45.2"; yields 45.2.
							value = value.Trim('\x0020', '\x0027', '\x0022', '\x003B', '\x003E', '\x003C');
							yield return value;
							if (SingleResult)
							{
								yield break; 
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// XmlSerializer convention: the no-list attribute is written only when it is true.
		/// </summary>
		public bool ShouldSerializeSingleResult()
		{
			return SingleResult;
		}
	}
}
