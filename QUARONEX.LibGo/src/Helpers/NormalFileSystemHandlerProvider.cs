/*
 * Claims paths for the local file system: drive-letter and SMB paths only off Linux, Linux paths
 * only on Linux, relative paths always. Matching paths get the shared NormalFileSystemHandler
 * instance, with priority 100.
 */
namespace QUARONEX.LibGo.Helpers;

public class NormalFileSystemHandlerProvider : IFileSystemHandlerProvider
{
    public static bool SupportsPathStyle(PathStyle pathStyle)
    {
        return pathStyle switch
        {
            PathStyle.DriveLetterPath or PathStyle.SmbPath => !EnvironmentHelper.IsLinux,
            PathStyle.LinuxFilePath => EnvironmentHelper.IsLinux,
            PathStyle.RelativePath => true,
            _ => false,
        };
    }

    public int Priority => 100;

    public IFileSystemHandler? TryGetHandler(string path, PathStyle pathStyle)
    {
        if(SupportsPathStyle(pathStyle))
            return NormalFileSystemHandler.Instance;
        return null;
    }
}
