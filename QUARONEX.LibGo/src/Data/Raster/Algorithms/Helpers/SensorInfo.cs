/*
 * Describes a sensor and its bands, stored as XML files through XmlSerializer. LoadAllFromFolder
 * reads every *.xml file returned by FileHelpers.GetFiles through FromFile. Files that fail are
 * logged and skipped, so the result may hold fewer entries than there are files. SaveToFile writes
 * the same format back, and GetBandIndex locates a band by type within SensorBandInfos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public class SensorInfo
{
    [XmlAttribute]
    public string Name = "Undefined";
    /// <summary>
    /// Starts empty so that GetBandIndex works on an instance that lists no bands.
    /// </summary>
    public SensorBandInfo[] SensorBandInfos = [];

    public static List<SensorInfo> LoadAllFromFolder(string folder, SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        var sensorInformationFiles = FileHelpers.GetFiles(folder, "*.xml", searchOption);
        var sensorInformation = new List<SensorInfo>(sensorInformationFiles.Length);
        foreach (var filePath in sensorInformationFiles)
        {
            try
            {
                sensorInformation.Add(FromFile(filePath));
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, $"Could not load {nameof(SensorInfo)} from {filePath}");
            }
        }

        return sensorInformation;
    }

    public static SensorInfo FromFile(string filePath)
    {
        var xmlSerializer = new XmlSerializer(typeof(SensorInfo));
        var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        var sensorInformation = (SensorInfo)xmlSerializer.Deserialize(fileStream);
        fileStream.Dispose();
        return sensorInformation;
    }

    public void SaveToFile(string filePath)
    {
        var xmlSerializer = new XmlSerializer(typeof(SensorInfo));
        // FileMode.Create overwrites an existing file.
        var fileStream = new FileStream(filePath, FileMode.Create);
        xmlSerializer.Serialize(fileStream, this);
        fileStream.Dispose();
    }

    /// <summary>
    /// Returns the index of the first band with the given type, or -1 when none matches.
    /// </summary>
    public int GetBandIndex(BandType type)
    {
        for (int i = 0; i < SensorBandInfos.Length; i++)
        {
            if (SensorBandInfos[i].Type == type)
            {
                return i;
            }
        }

        return -1;
    }
}
