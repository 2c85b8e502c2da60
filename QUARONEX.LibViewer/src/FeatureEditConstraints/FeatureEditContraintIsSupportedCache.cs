/*
 * Caches, per type, a delegate to a public IsGeometryTypeSupported(GeometryType, bool) method, or
 * null when the type has none.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.FeatureEditConstraints;

public static class FeatureEditContraintIsSupportedCache
{
	private static readonly ConcurrentDictionary<Type, Func<GeometryType, bool, bool>> cachedImportMethods = new ConcurrentDictionary<Type, Func<GeometryType, bool, bool>>();

	private static readonly Type[] typeArgs = new Type[2]
	{
		typeof(GeometryType),
		typeof(bool)
	};

	public static Func<GeometryType, bool, bool> GetMethod(Type type)
	{
		// GetOrAdd stores null results as well, so unsupported types are not searched again.
		return cachedImportMethods.GetOrAdd(type, CreateMethod);
	}

	private static Func<GeometryType, bool, bool> CreateMethod(Type type)
	{
		MethodInfo method = type.GetMethod("IsGeometryTypeSupported", typeArgs);
		if (method != null)
		{
			return method.CreateDelegate<Func<GeometryType, bool, bool>>();
		}
		return null;
	}
}
