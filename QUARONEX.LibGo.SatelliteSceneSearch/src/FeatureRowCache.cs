/*
 * Parses a row's content column into key/value pairs. The parsed pairs are kept per column, but
 * only for the last row it was asked about.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class FeatureRowCache
{
	private FeatureRow cachedFeature;

	private readonly Dictionary<DataColumn, Dictionary<string, string>> cachedDicts = new();

	/// <summary>
	/// Reads from the column named "Content".
	/// </summary>
	public string GetContentValue(FeatureRow feature, string contentKey)
	{
		return GetContentValue(feature, "Content", contentKey);
	}

	public string GetContentValue(FeatureRow feature, string columnName, string contentKey)
	{
		return GetContentValue(feature, feature.FeatureTable.Columns[columnName], contentKey);
	}

	public string GetContentValue(FeatureRow feature, DataColumn column, string contentKey)
	{
		lock (cachedDicts)
		{
			// Rows are compared by reference, so a different row object holding equal values still
			// clears the cache.
			if (!ReferenceEquals(cachedFeature, feature))
			{
				//another row, cache has to be cleared
				cachedDicts.Clear();
				cachedFeature = feature;
			}

			if (!cachedDicts.TryGetValue(column, out var contentDict))
			{
				contentDict = SplitContent(feature, column);
				cachedDicts.Add(column, contentDict);
			}

			// A key that is missing from the content throws KeyNotFoundException.
			return contentDict[contentKey];
		}
	}

	private static Dictionary<string, string> SplitContent(FeatureRow featureRow, DataColumn column)
	{
		// For "{a=1, b=x=y}" the braces are dropped and the text is split on ", ". Each piece is
		// then split at its first '=', giving a=1 and b=x=y. A repeated key makes ToDictionary
		// throw.
		return featureRow[column].ToString().Replace("{", "").Replace("}", "").Split(", ").ToDictionary(c => c[..c.IndexOf('=')], c => c[(c.IndexOf('=') + 1)..]);
	}
}
