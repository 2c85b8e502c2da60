using System.Reflection;

namespace QUARONEX.LibGo.Helpers
{
	public static partial class MiscHelpers
	{
		/// <summary>
		/// Adds the paths of the loaded C# compiler assemblies (Microsoft.CodeAnalysis*): scripts
		/// are compiled by them, not against them.
		/// </summary>
		public static void AddIgnoreAssemblies(ICollection<string> ignoreAssemblies)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location)
					&& assembly.GetName().Name!.StartsWith("Microsoft.CodeAnalysis", StringComparison.Ordinal)
					&& !ignoreAssemblies.Contains(assembly.Location))
				{
					ignoreAssemblies.Add(assembly.Location);
				}
			}
		}

		/// <summary>
		/// Adds the file path of the assembly and of every assembly it references, directly or
		/// indirectly, to paths. Ignored paths, in-memory assemblies and references that cannot be
		/// loaded are skipped.
		/// </summary>
		public static void GetReferencedAssembliesPaths(Assembly assembly, List<string> paths, ICollection<string> ignoreAssemblies)
		{
			if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location)
				|| paths.Contains(assembly.Location) || ignoreAssemblies.Contains(assembly.Location))
			{
				return;
			}

			paths.Add(assembly.Location);

			foreach (var name in assembly.GetReferencedAssemblies())
			{
				Assembly referenced;
				try
				{
					referenced = Assembly.Load(name);
				}
				catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is BadImageFormatException)
				{
					continue;
				}

				GetReferencedAssembliesPaths(referenced, paths, ignoreAssemblies);
			}
		}
	}
}
