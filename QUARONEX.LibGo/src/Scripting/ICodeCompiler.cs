using System.Reflection;

namespace QUARONEX.LibGo.Scripting
{
	/// <summary>
	/// Compilers are chosen by Priority, and negative priorities are ignored.
	/// </summary>
	public interface ICodeCompiler
	{
		/// <summary>
		///   The higher, the better. Lower than 0 is ignored
		/// </summary>
		int Priority { get; }

		/// <summary>
		/// The dictionary keys name the source files; usedTypes brings the assemblies of those
		/// types in as references.
		/// </summary>
		Assembly CompileCode(Dictionary<string, string> code, Type[] usedTypes,
			bool referenceLoadedAssemblies = false);
	}
}
