/*
 * Creates a BinStorageCloudDataset for the Bst format and returns null for any other, so
 * CloudDatasetLoader.Load moves to the next loader; no XML settings are read.
 */
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public class BinStorageCloudDatasetLoader : CloudDatasetLoader
{
    public override CloudDataset TryLoad(
      PointCloudFormat format,
      string filePath,
      ExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger errorLogger)
    {
      return format == PointCloudFormat.Bst ? (CloudDataset) new BinStorageCloudDataset(filePath) : null;
    }
}
