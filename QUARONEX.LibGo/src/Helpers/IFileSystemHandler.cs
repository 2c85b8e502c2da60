/*
 * Declares a file-system abstraction covering existence checks, listing, file sizes, opening and
 * creating files as stream handlers, deletion, and directory creation and copying. GetEntries
 * returns each entry as a path paired with an isDirectory flag, and its recursion is chosen by
 * RecursiveMode. The listing calls can skip hidden entries, and they default to not skipping them.
 */
namespace QUARONEX.LibGo.Helpers;

public interface IFileSystemHandler
{
    bool DirectoryExists(string path);

    bool FileExists(string path);

    (string path, bool isDirectory)[] GetEntries(string path, RecursiveMode recursive, bool skipHidden=false);

    string[] GetFiles(string path, bool skipHidden=false);
    string[] GetDirectories(string path, bool skipHidden = false);

    long GetFileSize(string path);

    IStreamHandler OpenFile(string path);

    IStreamHandler CreateFile(string path);

    void DeleteFile(string path);
    
    void DeleteFileIfExists(string path);
    
    void CreateDirectory(string path);

    void DeleteDirectory(string path, bool recursive);

    void CopyDirectory(string foreignSourcePath, string targetPath);
}
