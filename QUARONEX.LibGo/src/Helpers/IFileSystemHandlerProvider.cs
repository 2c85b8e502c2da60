/*
 * Declares a prioritized source of a file-system handler for a path and a path style.
 */
namespace QUARONEX.LibGo.Helpers;

public interface IFileSystemHandlerProvider
{
    int Priority { get;}

    IFileSystemHandler TryGetHandler(string path, PathStyle pathStyle);
}
