/*
 * Keeps a list of loaders; Load asks each in turn and returns the first non-null dataset, throwing
 * when none accepts the format.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public abstract class CloudDatasetLoader
{
    /// <summary>
    /// The three built-in loaders come first, so loaders added with RegisterLoader are tried only
    /// after them.
    /// </summary>
    private static readonly List<CloudDatasetLoader> registeredLoaders = new List<CloudDatasetLoader>()
    {
      new AsciiCloudDatasetLoader(),
      new BinStorageCloudDatasetLoader(),
      new PlyCloudDatasetLoader()
    };

    public abstract CloudDataset TryLoad(
      PointCloudFormat format,
      string path,
      ExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger errorLogger);

    public static void RegisterLoader(CloudDatasetLoader loader) => CloudDatasetLoader.registeredLoaders.Add(loader);

    public static CloudDataset Load(
      PointCloudFormat format,
      string path,
      ExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger errorLogger)
    {
      // Order decides which loader wins when more than one would accept the same format.
      foreach (CloudDatasetLoader registeredLoader in CloudDatasetLoader.registeredLoaders)
      {
        CloudDataset cloudDataset = registeredLoader.TryLoad(format, path, importSettings, xmlNode, errorLogger);
        if (cloudDataset != null)
          return cloudDataset;
      }
      throw new Exception("No PointCloudDatasetLoader registered for the specified type.");
    }
}
