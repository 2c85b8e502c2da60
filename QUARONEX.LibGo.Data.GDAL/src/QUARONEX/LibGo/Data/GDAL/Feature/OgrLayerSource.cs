/*
 * Shares OGR data sources by key within one thread. The constructor registers each new instance as
 * a weak reference in a per-thread dictionary. TryGetOpenConnection returns a still-live instance
 * and raises its use count. ReleaseLayerSource lowers the count, and when it reaches zero it
 * removes the entry and calls the subclass's ReleaseInternals. GetInfoAboutOpenLayerSources lists
 * the keys still registered, as a report of sources that were never released.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public abstract class OgrLayerSource
{
    /// <summary>
    /// Keys are identifying database connections.
    /// Don't use use lock without a null check, some threads don't use _openConnections, every thread has its own data source var + thread.
    /// </summary>
    [ThreadStatic] private static Dictionary<string, WeakReference<OgrLayerSource>>? _openConnections;

    protected readonly string connection;
    protected readonly string key;
    public readonly string DriverName;
    public readonly int Update;
    public readonly bool KeepOpen;
    public readonly bool OnlyEditableAfterCreate;

    /// <summary>
    /// Remembers the creating thread's dictionary, so ReleaseLayerSource removes the entry from
    /// that dictionary even when it is called on another thread.
    /// </summary>
    private readonly Dictionary<string, WeakReference<OgrLayerSource>> relatedOpenConnections;

    protected abstract void ReleaseInternals();

    protected static bool TryGetOpenConnection(string key, out OgrLayerSource layerSource)
    {
        if (_openConnections != null)
        {
            lock (_openConnections)
            {
                // The weak reference does not keep the source alive, and a target that has been
                // collected counts as not found.
                if (_openConnections.TryGetValue(key, out WeakReference<OgrLayerSource> foundWr) && foundWr.TryGetTarget(out layerSource!))
                {
                    layerSource.usedCount++;
                    return true;
                }
            }
        }
        layerSource = null!;
        return false;
    }

    public static string? GetInfoAboutOpenLayerSources()
    {
        if (_openConnections != null)
        {
            lock (_openConnections)
            {
                if (_openConnections.Count > 0)
                {
                    System.IO.StringWriter stringWriter = new System.IO.StringWriter();
                    stringWriter.WriteLine("The following Ogr DataSources were not correctly closed:");
                    stringWriter.WriteLine();
                    foreach (string key in _openConnections.Keys)
                    {
                        stringWriter.WriteLine(key);
                    }
                    return stringWriter.ToString();
                }
            }
        }
        return null;
    }

    public int UsedCount => usedCount;

    /// <summary>
    /// Starts at 1 for the creator's own use. Each successful TryGetOpenConnection adds one and
    /// each ReleaseLayerSource removes one. For example, a source created and then reused twice
    /// reaches 3, and needs three releases before ReleaseInternals runs.
    /// </summary>
    protected int usedCount = 1;

    protected OgrLayerSource(string connection, string key, string driverName, int update, bool keepOpen, bool onlyEditableAfterCreate)
    {
        this.connection = connection;
        this.key = key;
        this.DriverName = driverName;
        this.Update = update;
        this.KeepOpen = keepOpen;
        this.OnlyEditableAfterCreate = onlyEditableAfterCreate;

        if (_openConnections == null)
        {
            _openConnections = new Dictionary<string, WeakReference<OgrLayerSource>>();
        }

        lock (_openConnections)
        {
            // Dictionary.Add throws if this key is already registered on this thread, so a second
            // source for a registered key cannot be constructed here.
            _openConnections.Add(key, new WeakReference<OgrLayerSource>(this));
        }

        this.relatedOpenConnections = _openConnections;
    }

    public void ReleaseLayerSource()
    {
        lock (this.relatedOpenConnections)
        {
            usedCount--;
            // The entry is removed before ReleaseInternals runs, so once the last user releases
            // the source, a new source can register the same key.
            if (usedCount <= 0)
            {
                this.relatedOpenConnections.Remove(this.key);
                ReleaseInternals();
            }
        }
    }

    public string Connection => connection;

    public virtual void FlushCache()
    {
    }
}
