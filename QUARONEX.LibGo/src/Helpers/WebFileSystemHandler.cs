/*
 * Gives read-only access to http, https and ftp URLs through the file-system abstraction. The
 * provider returns the shared handler only for protocol-style paths with one of those prefixes and
 * returns null otherwise. The handler answers existence, size and open requests by sending a web
 * request through WebRequestHelper, and throws NotSupportedException for listing, writing,
 * deleting and directory operations.
 */
namespace QUARONEX.LibGo.Helpers;

using System;
using System.IO;
using System.Net;

public class WebFileSystemHandlerProvider : IFileSystemHandlerProvider
{
    public int Priority { get { return 200; } }

    public IFileSystemHandler TryGetHandler(string path, PathStyle pathStyle)
    {
        // Prefixes are matched case-insensitively, so "HTTPS:" also qualifies.
        if (pathStyle == PathStyle.ProtocollPath)
        {
            if (path.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) ||
            path.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase) ||
            path.StartsWith("ftp:", StringComparison.InvariantCultureIgnoreCase))
            {
                return WebFileSystemHandler.Instance;
            }
        }

        return null;
    }
}

public class WebFileSystemHandler : IFileSystemHandler
{
    /// <summary>
    /// The single instance of the system
    /// </summary>
    public readonly static WebFileSystemHandler Instance = new WebFileSystemHandler();

    /// <summary>
    /// The constructor is private, so Instance is the only handler object.
    /// </summary>
    private WebFileSystemHandler()
    {
    }

    public bool DirectoryExists(string path)
    {
        throw new NotSupportedException();
    }

    public (string path, bool isDirectory)[] GetEntries(string path, RecursiveMode recursive, bool skipHidden = false)
    {
        throw new NotSupportedException();
    }

    public string[] GetDirectories(string path, bool skipHidden = false)
    {
        throw new NotSupportedException();
    }

    public string[] GetFiles(string path, bool skipHidden = false)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// For HTTP only status 200 counts, and for FTP any of the four listed codes counts; any other
    /// response type is reported as existing.
    /// </summary>
    public bool FileExists(string path)
    {
        using (var response = WebRequestHelper.CreateWebRequest(new Uri(path)).GetResponse())
        {
            if (response is HttpWebResponse httpResponse)
            {
                return httpResponse.StatusCode == HttpStatusCode.OK;
            }
            if (response is FtpWebResponse ftpResponse)
            {
                return ftpResponse.StatusCode == FtpStatusCode.CommandOK ||
                    ftpResponse.StatusCode == FtpStatusCode.OpeningData ||
                    ftpResponse.StatusCode == FtpStatusCode.DataAlreadyOpen ||
                    ftpResponse.StatusCode == FtpStatusCode.ClosingData;
            }
        }
        return true;
    }

    public long GetFileSize(string path)
    {
        // Reading ContentLength may fail, and a failure is treated as unknown. Only a positive
        // length is used; otherwise the whole body is downloaded into memory just to count its
        // bytes, so a large file costs its full size in memory.
        using (var response = WebRequestHelper.CreateWebRequest(new Uri(path)).GetResponse())
        {
            long contentLength;
            try
            {
                contentLength = response.ContentLength;
            }
            catch
            {
                contentLength = -1;
            }
            if (contentLength > 0)
            {
                return contentLength;
            }

            using (var stream = response.GetResponseStream())
            {
                using (var memStream = new MemoryStream())
                {
                    stream.CopyTo(memStream);
                    return memStream.Length;
                }
            }
        }
    }

    public IStreamHandler OpenFile(string path)
    {
        // The returned handler owns the response stream and disposes it when the handler is
        // disposed.
        return new NormalStreamHandler(WebRequestHelper.CreateWebRequest(new Uri(path)).GetResponse().GetResponseStream());
    }

    public IStreamHandler CreateFile(string path)
    {
        throw new NotSupportedException();
    }

    public void DeleteFile(string path)
    {
        throw new NotSupportedException();
    }

    public void DeleteFileIfExists(string path)
    {
        throw new NotSupportedException();
    }

    public void CreateDirectory(string path)
    {
        throw new NotSupportedException();
    }

    public void DeleteDirectory(string path, bool recursive)
    {
        throw new NotSupportedException();
    }

    public void CopyDirectory(string foreignSourcePath, string targetPath)
    {
        throw new NotSupportedException();
    }
}
