/*
 * Holds a field name with named numeric values; lookups into those values ignore key case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class SatelliteProperties
{
	public string Field { get; set; }
	public Dictionary<string, double> Values
	{
		get => values;
		// Copies into a new case-insensitive dictionary, so null stays null and keys differing
		// only by case throw.
		set => values = value?.ToDictionary(i => i.Key, i => i.Value, StringComparer.InvariantCultureIgnoreCase);
	}

	private Dictionary<string, double> values;
}
