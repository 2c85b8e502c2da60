/*
 * Holds a parameterless method with an empty body, so calling it does nothing.
 */
namespace QUARONEX.LibGo.Data.SqlGeometry.SqlServerTypes;

internal static class NativeLibraryLoader
{
    public static void LoadNativeAssemblies() { }
}
