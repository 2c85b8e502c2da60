using System.Reflection;

namespace QUARONEX.LibGo.Scripting
{
	/// <summary>
	/// Compiles C# scripts and expressions with the registered compiler, and keeps the types that
	/// are exposed to scripts.
	/// </summary>
	public static class ScriptCompiler
	{
		private static readonly object syncRoot = new object();
		private static readonly List<Type> scriptingTypes = new List<Type>();
		private static ICodeCompiler? csharpCompiler;

		/// <summary>
		/// The compiler with the highest priority is kept; one with a negative priority is ignored.
		/// </summary>
		public static void SetDefaultCSharpCompiler(ICodeCompiler compiler)
		{
			if (compiler.Priority < 0)
			{
				return;
			}

			lock (syncRoot)
			{
				if (csharpCompiler == null || compiler.Priority >= csharpCompiler.Priority)
				{
					csharpCompiler = compiler;
				}
			}
		}

		public static void AddScriptingTypes(IEnumerable<Type> types)
		{
			lock (syncRoot)
			{
				foreach (var type in types)
				{
					if (!scriptingTypes.Contains(type))
					{
						scriptingTypes.Add(type);
					}
				}
			}
		}

		public static Type[] GetScriptingTypes()
		{
			lock (syncRoot)
			{
				return scriptingTypes.ToArray();
			}
		}

		public static Assembly CompileCode(Dictionary<string, string> code, Type[] usedTypes, bool referenceLoadedAssemblies)
		{
			ICodeCompiler? compiler;
			lock (syncRoot)
			{
				compiler = csharpCompiler;
			}

			if (compiler == null)
			{
				throw new InvalidOperationException("No C# script compiler is set.");
			}

			return compiler.CompileCode(code, usedTypes, referenceLoadedAssemblies);
		}

		public static Assembly CompileCode(string code, Type[] usedTypes, bool referenceLoadedAssemblies)
		{
			return CompileCode(new Dictionary<string, string> { { "Script.cs", code } }, usedTypes, referenceLoadedAssemblies);
		}

		/// <summary>
		/// Compiles the members in <paramref name="code"/> as a class derived from T and returns an
		/// instance of it. T and the used types are referenced.
		/// </summary>
		public static T CompileScript<T>(string code, params Type[] usedTypes) where T : class
		{
			string className = "Script_" + Guid.NewGuid().ToString("N");
			string source = "namespace QUARONEX.LibGo.Scripting.Dynamic" + Environment.NewLine
				+ "{" + Environment.NewLine
				+ "public class " + className + " : global::" + typeof(T).FullName!.Replace('+', '.') + Environment.NewLine
				+ "{" + Environment.NewLine
				+ code + Environment.NewLine
				+ "}" + Environment.NewLine
				+ "}" + Environment.NewLine;

			var types = new List<Type> { typeof(T) };
			types.AddRange(usedTypes);

			Assembly assembly = CompileCode(source, types.Distinct().ToArray(), false);
			return (T)Activator.CreateInstance(assembly.GetType("QUARONEX.LibGo.Scripting.Dynamic." + className)!)!;
		}
	}
}
