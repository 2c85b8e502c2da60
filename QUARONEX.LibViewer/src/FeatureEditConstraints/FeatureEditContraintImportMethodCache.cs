/*
 * Finds, per constraint type, a public ImportFromXml method taking settings, an XML node, a
 * feature table and an error logger, and turns it into a typed delegate. The delegate is cached so
 * the reflection runs about once per type.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.FeatureEditConstraints;

public static class FeatureEditContraintImportMethodCache
{
	private static readonly ConcurrentDictionary<Type, Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint>> cachedImportMethods = new ConcurrentDictionary<Type, Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint>>();

	private static readonly Type[] typeArgsImportFromXml = new Type[4]
	{
		typeof(LayerExportImportSettings),
		typeof(XmlNode),
		typeof(FeatureTable),
		typeof(ImportErrorLogger)
	};

	public static Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint> GetImportMethod(Type type)
	{
		// A null result is cached too, so types without the method are not searched again. Under
		// contention GetOrAdd may run the factory more than once.
		return cachedImportMethods.GetOrAdd(type, CreateImportMethod);
	}

	private static Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint> CreateImportMethod(Type type)
	{
		MethodInfo method = type.GetMethod("ImportFromXml", typeArgsImportFromXml);
		if (method != null)
		{
			return method.CreateDelegate<Func<LayerExportImportSettings, XmlNode, FeatureTable, ImportErrorLogger, BaseFeatureEditConstraint>>();
		}
		return null;
	}
}
