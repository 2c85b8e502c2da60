/*
 * Base for loaded point clouds: each subclass fills envelope, count, stats and points in its
 * constructor and may add its settings to an XML node in ExportLoaderInfo, which adds nothing
 * here.
 */
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public abstract class CloudDataset
{
    public abstract PointCloudFormat Format { get; }

    public DEnvelope Envelope { get; protected set; }

    public long PointCount { get; protected set; }

    public BandStats Stats { get; protected set; }

    public string FilePath { get; }

    public HugeList<CloudPoint> Points { get; protected set; }

    protected CloudDataset(string filePath) => this.FilePath = filePath;

    public virtual void ExportLoaderInfo(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
    }

    /// <summary>
    /// Returns the stored list itself, not a copy.
    /// </summary>
    public IEnumerable<CloudPoint> EnumeratePoints() => this.Points;
}
