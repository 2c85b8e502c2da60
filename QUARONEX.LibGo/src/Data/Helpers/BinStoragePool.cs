using System;
using System.IO;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// Shares one open <see cref="BinaryStorage"/> per file among its users; the storage is saved and
/// closed when the last usage is disposed.
/// </summary>
public sealed class BinStoragePool : SharedResourcePool<string, BinaryStorage>
{
    public static readonly BinStoragePool Default = new();

    private BinStoragePool() : base(s => s.FilePath, StringComparer.InvariantCultureIgnoreCase)
    {
    }

    /// <summary>
    /// A usage of the storage at filePath. An already open storage is shared, unless editing is
    /// asked and it was opened read-only: then the file is opened anew for editing, and later
    /// calls get that one.
    /// </summary>
    public SharedUsage<BinaryStorage> OpenStorage(string filePath, bool edit = false, int minBlobSizeKB = 8, long splitSizeBytes = 0)
    {
        var key = Path.GetFullPath(filePath);

        lock (lockObject)
        {
            if (TryGetCachedResource(key, out var usage))
            {
                if (!edit || usage!.Resource.Editable)
                    return usage!;

                usage.Dispose();
            }

            return MakeShared(new BinaryStorage(key, edit, minBlobSizeKB, splitSizeBytes));
        }
    }
}
