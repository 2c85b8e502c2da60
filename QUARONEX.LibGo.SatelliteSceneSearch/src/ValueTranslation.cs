/*
 * Pairs a name with a string-to-string map, both serialized through Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class ValueTranslation
{
	[JsonProperty] public string Name { get; set; }
	[JsonProperty] public Dictionary<string, string> Dictionary { get; set; }
}
