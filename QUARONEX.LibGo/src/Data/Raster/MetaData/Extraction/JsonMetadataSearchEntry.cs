using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction;

[Serializable]
[XmlType(TypeName = "Json")]
public class JsonMetadataSearchEntry : MetadataSearchEntry
{
	[NonSerialized] protected JToken JsonObject;

	/// <summary>
	/// Eine angabe im Array Stil. Bei .NET Core speziell über JToken und Values&lt;string&gt;
	/// Achtung bei resourceRange, key ist vielleicht nicht vorhanden
	/// </summary>
	public string Path { get; set; }

	[XmlIgnore]
	public override Stream MetadataFile
	{
		get => base.MetadataFile;
		set
		{
			base.MetadataFile = value;
			// The stream stays open for the base class, and the whole document is parsed once on
			// each assignment.
			using (var reader = new StreamReader(value, System.Text.Encoding.UTF8, true, bufferSize: 1024, leaveOpen: true))
				JsonObject = (JToken) JsonConvert.DeserializeObject(reader.ReadToEnd());
		}
	}

	protected override IEnumerable<object> GetRawValue()
	{
		if (JsonObject == null)
			throw new MetadataException("No JSON file was provided!", ErrorType.InvalidLoadingInfo);
		// Every match of the path is returned as a string; a path with no match gives an empty
		// sequence.
		return JsonObject.SelectTokens(Path).Values<string>();
	}
}
