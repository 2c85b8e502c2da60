/*
 * Holds machine-dependent settings for a property grid and saves or loads them as XML under a
 * "Settings" root node. The constructor derives cache sizes from physical memory and points the
 * data, project and GPS log directories at the Documents folder, or at a drive root when that
 * lookup fails. The temp folder, the TMS cache folder and the preferred compute device are not
 * stored in this class. Their properties read and write static state in RasterHelpers and
 * DeviceRegistration.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Xml;
using Microsoft.VisualBasic.Devices;

namespace QUARONEX.LibViewer.Settings;

public class SystemDependantSettings : IProperties
{
    public readonly PropBag PropBag = new();

    public SystemDependantSettings()
    {
        var memory = new ComputerInfo().TotalPhysicalMemory;

        // The defaults are 7% and 10% of physical memory in MB, rounded down to a multiple of 100.
        // For 16384 MB, 1146.88 becomes 1146 and then 1100, and 1638.4 becomes 1600. Both go
        // through the setters and are clamped there.
        LayerCacheMBx64 = ((int)((memory / 1024.0 / 1024.0) * 0.07)) / 100 * 100;
        RasterCacheMBx64 = ((int)((memory / 1024.0 / 1024.0) * 0.1)) / 100 * 100;

        // A null or empty result, or a path that starts with a backslash such as a network share,
        // falls back to D:\ when that drive exists and to C:\ otherwise.
        var result = RunTaskWithTimeout.Run(() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), 200);

        if (string.IsNullOrEmpty(result) || result.StartsWith('\\'))
            result = Directory.Exists(@"D:\") ? @"D:\" : @"C:\";

        // The three directories all start at the same folder.
        GPSLogDirectory = DefaultDataDirectory = LocalProjectsDirectory = result;

        PropBag.addProperties(this, null, [new PropGridAttribute()]);
    }

    [PropGrid]
    public string TempDirectory
    {
        get => RasterHelpers.GetTmpFolderPath(false);
        set
        {
            // The helper's setter is called only when the path actually changes.
            if (value != RasterHelpers.GetTmpFolderPath(false))
                RasterHelpers.SetTmpFolderPath(value);
        }
    }

    [PropGrid]
    public string TmsCacheDirectory
    {
        get => RasterHelpers.GetTmsChacheFolderPath(false);
        set
        {
            if (value != RasterHelpers.GetTmsChacheFolderPath(false))
                RasterHelpers.SetTmsChacheFolderPath(value);
        }
    }

    [PropGrid]
    public string DefaultDataDirectory { get; set; }

    [PropGrid]
    public string LocalProjectsDirectory { get; set; }

    [PropGrid]
    public string GPSLogDirectory { get; set; }

    /// <summary>
    /// Field initializers run before the constructor, so the x64 defaults here are replaced by the
    /// memory-based values, while the x86 ones stay at 150 and 75.
    /// </summary>
    private int rasterCacheMBx86 = 150;
    private int layerCacheMBx86 = 75;
    private int rasterCacheMBx64 = 250;
    private int layerCacheMBx64 = 150;

    [PropGrid]
    public int RasterCacheMBx86
    {
        get => rasterCacheMBx86;
        set
        {
            // Out-of-range input is clamped rather than rejected, e.g. 20 becomes 50 and 500
            // becomes 400.
            if (value < 50) value = 50;
            if (value > 400) value = 400;
            rasterCacheMBx86 = value;
        }
    }

    [PropGrid]
    public int LayerCacheMBx86
    {
        get => layerCacheMBx86;
        set
        {
            if (value < 25) value = 25;
            if (value > 200) value = 200;
            layerCacheMBx86 = value;
        }
    }

    [PropGrid]
    public int RasterCacheMBx64
    {
        get => rasterCacheMBx64;
        set
        {
            if (value < 50) value = 50;
            if (value > 100000) value = 100000;
            rasterCacheMBx64 = value;
        }
    }

    [PropGrid]
    public int LayerCacheMBx64
    {
        get => layerCacheMBx64;
        set
        {
            if (value < 25) value = 25;
            if (value > 100000) value = 100000;
            layerCacheMBx64 = value;
        }
    }

    [PropGrid]
    public string PreferredComputeDevice
    {
        get => DeviceRegistration.PreferredComputeDevice;
        set => DeviceRegistration.PreferredComputeDevice = value;
    }

    internal void SaveToFile(string filePath)
    {
        // Export settings are built from the directory of the target file.
        var importSettings = new ExportImportSettings(Path.GetDirectoryName(filePath));
        var doc = XmlHelper.CreateEmptyDoc();
        var root = XmlHelper.createNode(doc, doc, "Settings");
        PropBag.ExportPropertiesToXml(importSettings, doc, root);
        doc.Save(filePath);
    }

    internal void LoadFromFile(string filePath, ImportErrorLogger importErrorLogger)
    {
        ExportImportSettings importSettings;

        var doc = XmlHelper.LoadFromFile(filePath, out importSettings);
        // SaveToFile writes the root node under the name looked up here, so files it writes can be
        // loaded again.
        var root = doc.SelectSingleNode("Settings");
        PropBag.ImportPropertiesFromXml(importSettings, root, importErrorLogger);
    }

    public void PropValueEdited(PropBag.APropSpec propSpec)
    {
    }

    public void PropValueEditing(PropBag.APropSpec propSpec)
    {
    }
}
