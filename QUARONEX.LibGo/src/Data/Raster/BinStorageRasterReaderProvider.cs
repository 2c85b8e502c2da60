/*
 * Recognises ".rstr" and ".cmp" names for the binary raster storage and splits them into a storage
 * file path and a raster name inside it. Opening, creating and listing sub-datasets all go through
 * that split and then delegate to BinStorageBandReaderWriter or BinStoragePool, with an empty
 * raster name meaning the storage as a whole.
 */
using System.IO;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class BinStorageRasterReaderProvider : BaseRasterReaderProvider
{
    public BinStorageRasterReaderProvider(int priority = 10)
        : base(priority)
    {
    }

    /// <inheritdoc />
    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        extensions.Add(new KnownFileExtension(".rstr", "Pack&Go Raster", true));
    }

    public override RasterReaderType ReaderType => RasterReaderType.RaLe;

    public override bool IsValidFileFormat(string fileName)
    {
        return IsValidFileFormat(fileName, out _, out _);
    }

    /// <summary>
    /// A ".rstr" name is accepted without checking that the file exists, while a ".cmp" name must
    /// exist on disk.
    /// </summary>
    public bool IsValidFileFormat(string fileName, out string storageFilePath, out string rasterName)
    {
        if (!string.IsNullOrWhiteSpace(fileName))
        {
            if (fileName.EndsWith(".rstr", StringComparison.InvariantCultureIgnoreCase))
            {
                // When the name cannot be split into an existing archive and a raster name inside
                // it, the whole name is used as the storage file and the raster name is left
                // empty.
                if (!FS.TryDetermineExistingArchivePath(fileName, out storageFilePath, out rasterName) || rasterName == null)
                {
                    storageFilePath = fileName;
                    rasterName = "";
                }

                return true;
            }
            else if (fileName.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
            {
                storageFilePath = fileName;
                rasterName = "";
                return true;
            }
        }

        storageFilePath = null;
        rasterName = null;
        return false;
    }

    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        if (IsValidFileFormat(fileName, out var storageFilePath, out var rasterName))
        {
            var res = BinStorageBandReaderWriter.OpenReaderFromFile(storageFilePath, rasterName, edit);
            // The pyramid check runs only when a reader was actually returned.
            res?.CheckForPyramid(askToCreatePyramid);
            return res;
        }
        return null;
    }

    public override IRasterReaderWriter CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
       if( IsValidFileFormat(fileName, out var storageFilePath, out var rasterName))
       {
           return BinStorageBandReaderWriter.CreateReader(storageFilePath, rasterName, rasterInfo, creationOptions);
       }
       return null;
    }

    public override RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions)
    {
        if (IsValidFileFormat(connection, out var storageFilePath, out var rasterName))
        {
            // An empty raster name lists every raster object in the storage, one sub-dataset each,
            // whose path joins the storage path with the object name.
            if(string.IsNullOrEmpty(rasterName))
            {
                using var storage = BinStoragePool.Default.OpenStorage(storageFilePath);
                var objects = storage.Resource.GetObjects<Helpers.RasterStoredObject>();
                var res = new RasterSubDataset[objects.Count];
                for (int i = 0; i < res.Length; i++)
                {
                    res[i] = new RasterSubDataset(Path.Combine(storageFilePath, objects[i].Name), objects[i].Name, openOptions);
                }
                return res;
            }
            else
            {
                // A name that already points into the storage yields just that one raster.
                return new[]
                {
                    new RasterSubDataset(connection, rasterName, openOptions)
                };
            }
        }
        return null;
    }
}
