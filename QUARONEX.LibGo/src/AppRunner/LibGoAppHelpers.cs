/*
 * Reflection helpers that derive an app's display name, description and version from its type and
 * its attributes.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace QUARONEX.LibGo.AppRunner;

/// <summary>
/// Indicates the version number of a LibGoApp
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class AppVersionAttribute : Attribute
{
	public readonly string Version;

	public AppVersionAttribute(string version)
	{
		Version = version;
	}
}

public static class LibGoAppHelpers
{
	public static string GetAppName(this Type type)
	{
		return CheckAppName(type.Name);
	}

	/// <summary>
	/// Removes one trailing "App", compared case-sensitively: "ConvertApp" gives "Convert", "App"
	/// gives an empty string, and "Apps" stays as it is.
	/// </summary>
	public static string CheckAppName(this string name)
	{
		if (name.EndsWith("App", StringComparison.Ordinal))
		{
			name = name.Substring(0, name.Length - "App".Length);
		}

		return name;
	}

	public static string GetAppDescription(this Type type)
	{
		return type.GetCustomAttribute<DescriptionAttribute>()?.Description ?? string.Empty;
	}

	/// <summary>
	/// Returns null, not an empty string, when the AppVersionAttribute is absent, unlike
	/// GetAppDescription.
	/// </summary>
	public static string GetAppVersion(Type type)
	{
		return type.GetCustomAttribute<AppVersionAttribute>()?.Version;
	}
}
