/*
 * Fluent helpers that turn off a loader's source look-up-table check or its source default-value
 * check. Each returns the same loader, typed as its own subclass, so further calls can be chained.
 */
using System.Data.Common;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

public static class FeatureTableLoaderExtensions
{
	public static T DisableLutCheck<T>(this T loader) where T : FeatureTableLoader
	{
		loader.CheckForSourceLookUpTables = false;
		return loader;
	}

	public static T DisableDefaultValueCheck<T>(this T loader) where T : FeatureTableLoader
	{
		loader.CheckForSourceDefaultValues = false;
		return loader;
	}
}
