/*
 * Opens and creates GDAL/OGR vector datasets and hands out OgrDataLayer wrappers over their
 * layers, sharing one instance per normalized connection key through the inherited
 * TryGetOpenConnection registry. OpenDataSource and CreateDataSource compute the key with GetKey
 * before GetDataSourceOpenOptions may rewrite the connection, reuse a registered OgrDataSource
 * when one exists, and otherwise open or create a Dataset, optionally holding a ".locking" side
 * file through AccessLockFile. Every instance method that wraps a layer increments the inherited
 * usedCount, and the static CreateLayer and OpenLayer helpers call ReleaseLayerSource in finally
 * once the layer is wrapped. ReleaseInternals disposes the Dataset and closes the lock stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using OSGeo.OGR;
using OSGeo.GDAL;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.GDAL.Helpers;

using Microsoft.Extensions.Logging;

using Dataset = OSGeo.GDAL.Dataset;
using Driver = OSGeo.GDAL.Driver;
using System.Globalization;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    public class OgrDataSource : OgrLayerSource
    {
        /// <summary>
        /// Set only by the constructor and cleared by ReleaseInternals; every instance method
        /// dereferences it, so none of them may run after release.
        /// </summary>
        private Dataset dataSource;

        /// <summary>
        /// Owned by this instance and closed in ReleaseInternals; null when no ".locking" file was
        /// found next to the data.
        /// </summary>
        private FileStream lockFileStream;

        #region Static Functionality

        /// <summary>
        /// Editable access is exclusive (ReadWrite, FileShare.None), while read access shares with
        /// other readers, so one writer blocks all readers and readers block a writer. When the
        /// first open fails with IOException, a marquee progress is shown and the open is retried
        /// every 250 ms. The loop ends only on success or when cancellation throws. The caller owns
        /// and must close the returned stream.
        /// </summary>
        private static FileStream AccessLockFile(string lockFilePath, bool editable)
        {
            FileStream lockFileStream;
            FileAccess lockAccess;
            FileShare lockShare;
            if (editable)
            {
                lockAccess = FileAccess.ReadWrite;
                lockShare = FileShare.None;
            }
            else
            {
                lockAccess = FileAccess.Read;
                lockShare = FileShare.Read;
            }

            try
            {
                // OpenOrCreate means a missing lock file is created rather than reported.
                lockFileStream = File.Open(lockFilePath, FileMode.OpenOrCreate, lockAccess, lockShare);
            }
            catch (IOException)
            {
                using (ProcessInfo.Create(out ProcessInfo pi, "Accessing Datasource", true))
                using (var loader = pi.Pbc?.Create("Datasource currently being accessed.", ProgressStyle.Marquee))
                {
                    // No retry limit: only a successful open or the cancellation exception leaves
                    // this loop.
                    while (true)
                    {
                        Thread.Sleep(250);

                        try
                        {
                            // The cancellation exception is not an IOException, so it escapes the
                            // inner catch and unwinds both using blocks.
                            pi.ThrowIfCancellationRequested();

                            // The retry asks for the same access and sharing as the first attempt.
                            lockFileStream = File.Open(lockFilePath, FileMode.OpenOrCreate, lockAccess, lockShare);

                            break;
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
            return lockFileStream;
        }

        /// <summary>
        /// The options depend only on the suffix, compared case-insensitively: ".shp" and ".dbf"
        /// get AUTO_REPACK=NO, ".csv" gets HEADERS=YES, and anything else gets null. A null
        /// connection makes EndsWith throw, which is swallowed here.
        /// </summary>
        public static string[] GetDataSourceOpenOptions(ref string connection)
        {
            string[] options = null;

            try
            {
                if (connection.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)
                    || connection.EndsWith(".dbf", StringComparison.InvariantCultureIgnoreCase))
                {
                    options = new string[] { "AUTO_REPACK=NO" };
                }
                if (connection.EndsWith(".csv", StringComparison.InvariantCultureIgnoreCase))
                {
                    options = new string[] { "HEADERS=YES" };
                }
            }
            catch
            {
            }

            // Both arguments are passed by ref, so the caller's connection string may come back
            // changed; callers compute their registry key before this call.
            VsiFileSystemHandler.ProcessOpenOptions(ref connection, ref options);
            return options;
        }

        /// <summary>
        /// A registered OgrDataSource is returned as it is, whatever editable asks for. A different
        /// OgrLayerSource registered under the same key is released and a fresh dataset is opened.
        /// </summary>
        public static OgrDataSource OpenDataSource(string connection, bool editable)
        {
            var key = GetKey(connection);
            if (TryGetOpenConnection(key, out var ogrLayerSource))
            {
                if (ogrLayerSource is OgrDataSource og)
                {
                    return og;
                }
                ogrLayerSource.ReleaseLayerSource();
            }

            string lockFilePath = null;
            FileStream lockFileStream = null;
            var options = GetDataSourceOpenOptions(ref connection);

            // The lock is used only for editable requests on an existing file that already has a
            // sibling lock file; for example, "C:\data\roads.shp" looks for
            // "C:\data\roads.locking". A read-only file turns the request into a read open, and
            // the lock is then taken in shared read mode.
            if (editable)
            {
                try
                {
                    if (File.Exists(connection))
                    {
                        var fi = new FileInfo(connection);
                        if (fi.IsReadOnly)
                        {
                            editable = false;
                        }

                        lockFilePath = Path.ChangeExtension(connection, ".locking");
                        if (!File.Exists(lockFilePath))
                        {
                            lockFilePath = null;
                        }
                    }
                }
                catch
                {
                }

                if (lockFilePath != null)
                {
                    lockFileStream = AccessLockFile(lockFilePath, editable);
                }
            }

            Dataset ds;
            try
            {
                // The first attempt uses the requested mode. A null result is turned into an
                // exception so that both failure kinds reach the same fallback.
                ds = Gdal.GdalOpenVector(connection, editable ? GDALAccess.GA_Update : GDALAccess.GA_ReadOnly, options, null);
                if (ds == null)
                {
                    throw new Exception("Could not open DataSource");
                }
            }
            catch
            {
                // The lock is dropped before deciding, so an exclusive hold is never kept across
                // the read-only retry.
                if (lockFileStream != null)
                {
                    lockFileStream.Close();
                    lockFileStream = null;
                }

                // Read-only requests have no fallback. Editable requests retry once in read-only
                // mode, and the result reports update 0.
                if (!editable)
                {
                    throw;
                }
                editable = false;
                if (lockFilePath != null)
                {
                    // The lock is taken again in shared read mode to match the read-only dataset.
                    lockFileStream = AccessLockFile(lockFilePath, false);
                }
                ds = Gdal.GdalOpenVector(connection, GDALAccess.GA_ReadOnly, options, null);
                if (ds == null)
                {
                    if (lockFileStream != null)
                    {
                        lockFileStream.Close();
                        lockFileStream = null;
                    }
                    throw new Exception("Could not open DataSource");
                }
            }

            string driverName = getDriverName(ds);

            // Datasets from the FileGDB and GeoJSON drivers are passed as the constructor's
            // keepOpen argument.
            bool needsFlushCache = "FileGDB".Equals(driverName, StringComparison.InvariantCultureIgnoreCase)
                || "GeoJSON".Equals(driverName, StringComparison.InvariantCultureIgnoreCase);

            return new OgrDataSource(connection, key, ds, editable ? 1 : 0, needsFlushCache, false, lockFileStream);
        }

        /// <summary>
        /// Creation depends on the extension and happens only for rooted paths that
        /// PathEx.IsPathRootedValidNormal accepts, after creating the parent directory. Other
        /// connections, and unlisted extensions, fall through to opening in update mode. If a
        /// registered OgrDataSource exists and its branch does not refuse it, that instance is
        /// returned. The finally releases a registered source that was not handed back.
        /// </summary>
        public static OgrDataSource CreateDataSource(string connection, FeatureTableCreationOptions creationOptions = null)
        {
			creationOptions = creationOptions ?? FeatureTableCreationOptions.Default;

			// If the path check throws, checkRooted stays false and no file is created.
			bool checkRooted = false;
            try
            {
                if (PathEx.IsPathRootedValidNormal(connection))
                {
                    checkRooted = true;
                }
            }
            catch
            {
            }
            var key = GetKey(connection);
            OgrDataSource ogrDataSource = null;

            if (TryGetOpenConnection(key, out var layerSource))
            {
                if (layerSource is OgrDataSource openDataSource)
                {
                    ogrDataSource = openDataSource;
                }
            }
			try
			{
				var options = GetDataSourceOpenOptions(ref connection);

				string lockFilePath = null;
				Dataset ds = null;
				bool needsFlushCache = false;
				bool creating = false;

				if (checkRooted)
				{
					string parent = PathEx.GetParentPath(connection);
					if (!string.IsNullOrEmpty(parent))
					{
						FS.CreateDirectory(parent);
					}

					bool needsLockFile = false;

					string ext = Path.GetExtension(connection);
					if (ext != null)
					{
						// The extension is upper-cased so that ".Shp" and ".SHP" reach the same
						// branch.
						ext = ext.ToUpper();

						if (ext == ".SHP")
						{
							// The already-open check comes before FS.DeleteShapeFile, so that call
							// is never made on a path that has a registered instance.
							if (ogrDataSource != null)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}
							FS.DeleteShapeFile(connection);
							Driver driver = Gdal.GdalGetDriverByName("ESRI Shapefile");
							// Width 0, height 0, 0 bands and GDT_Unknown is the GDAL way to create
							// a vector-only dataset.
							ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray());
						}
						else if (ext == ".DBF")
						{
							if (ogrDataSource != null)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}
							FS.DeleteShapeFile(connection);
							Driver driver = Gdal.GdalGetDriverByName("ESRI Shapefile");
							ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray());
						}
						else if (ext == ".DXF")
						{
							if (creationOptions.TryAddToExistingDataSource)
							{
								//try to open in update mode, otherwise create new file
								try
								{
									// With an instance already registered, ds stays null and the
									// registered instance is returned further down instead of a
									// second handle being opened.
									if (ogrDataSource == null && File.Exists(connection))
									{
										ds = Gdal.GdalOpenVector(connection, GDALAccess.GA_Update, options, null);
									}
								}
								catch (Exception ex)
								{
									GlobalLog.LogWarning(ex, "Could not open existing DXF, trying to create new.");
								}
							}
							else if (ogrDataSource != null)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}

							// A failed or skipped open falls back to creating a new file, which
							// may replace the one that could not be opened.
							if (ds == null && ogrDataSource == null)
							{
								Driver driver = Gdal.GdalGetDriverByName("DXF");
								ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray());
							}
						}
						else if (ext == ".GPX")
						{
							if (ogrDataSource != null && !creationOptions.TryAddToExistingDataSource)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}

							if (ogrDataSource == null)
							{
								Driver driver = Gdal.GdalGetDriverByName("GPX");
								// GPX_USE_EXTENSIONS=YES is added only if the caller did not set
								// it. The two flags become the constructor's keepOpen and
								// onlyEditableAfterCreate arguments.
								ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, StringOptions.AddIfNew(creationOptions.DataSourceOptions, "GPX_USE_EXTENSIONS", "YES").ToStringArray());
								needsFlushCache = true;
								creating = true;
							}
						}
						else if (ext == ".GML")
						{
							Driver driver = Gdal.GdalGetDriverByName("GML");
							// Unlike the SHP, DBF, DXF, GPX, GPKG and MBTILES branches, this one
							// never refuses an open instance; it reuses it whatever
							// TryAddToExistingDataSource says.
							ds = ogrDataSource == null ? driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray()) : null;
							needsFlushCache = false;
							creating = true;
						}
						else if (ext == ".KML")
						{
							Driver driver = Gdal.GdalGetDriverByName("KML");
							ds = ogrDataSource == null ? driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray()) : null;
							needsFlushCache = false;
							creating = true;
						}
						else if (ext == ".GEOJSON")
						{
							Driver driver = Gdal.GdalGetDriverByName("GeoJSON");
							ds = ogrDataSource == null ? driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray()) : null;
							needsFlushCache = false;
							creating = true;
						}
						else if (ext == ".CSV")
						{
							Driver driver = Gdal.GdalGetDriverByName("CSV");
							// CSV leaves creating false, so this dataset is not marked editable
							// only after creation.
							ds = ogrDataSource == null ? driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray()) : null;
						}
						else if (ext == ".GPKG")
						{
							if (creationOptions.TryAddToExistingDataSource)
							{
								//try to open in update mode, otherwise create new geopackage
								try
								{
									if (ogrDataSource == null && File.Exists(connection))
									{
										ds = Gdal.GdalOpenVector(connection, GDALAccess.GA_Update, options, null);
									}
								}
								catch (Exception ex)
								{
									GlobalLog.LogWarning(ex, "Could not open existing GeoPackage, trying to create new.");
								}
							}
							else if (ogrDataSource != null)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}

							if (ds == null && ogrDataSource == null)
							{
								Driver driver = Gdal.GdalGetDriverByName("GPKG");
								ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray());
							}
						}
						else if (ext == ".MBTILES")
						{
							if (ogrDataSource != null && !creationOptions.TryAddToExistingDataSource)
							{
								throw new Exception(ResLibGoDataStrings.Datasource_is_already_open_);
							}

							if (ogrDataSource == null)
							{
								Driver driver = Gdal.GdalGetDriverByName("MBTiles");
								// The default MAXZOOM is formatted with the invariant culture so
								// that the option text does not depend on the current locale.
								ds = driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, StringOptions.AddIfNew(creationOptions.DataSourceOptions, "MAXZOOM", GDALInitializer.VectorMBTilesMaxZoom.ToString(CultureInfo.InvariantCulture)).ToStringArray());
								needsFlushCache = true;
								creating = true;
							}
						}
						else if (ext == ".XLSX")
						{
							Driver driver = Gdal.GdalGetDriverByName("XLSX");
							ds = ogrDataSource == null ? driver.Create(connection, 0, 0, 0, GDALDataType.GDT_Unknown, creationOptions.DataSourceOptions?.ToStringArray()) : null;
							needsFlushCache = false;
							creating = true;
						}
					}
					if (needsLockFile)
					{
						lockFilePath = Path.ChangeExtension(connection, ".locking");
					}
				}

				if (ogrDataSource != null)
				{
					// Clearing layerSource stops the finally from releasing the instance that is
					// being returned.
					layerSource = null;
					return ogrDataSource;
				}

				FileStream lockFileStream = null;
				if (lockFilePath != null)
				{
					lockFileStream = AccessLockFile(lockFilePath, true);
				}

				// This path serves non-rooted connections, unlisted extensions and a rooted DXF or
				// GPKG path whose open failed; it opens an existing dataset for update.
				if (ds == null)
				{
					ds = Gdal.GdalOpenVector(connection, GDALAccess.GA_Update, options, null);
				}
				if (ds == null)
				{
					throw new Exception("Could not create Dataset " + connection);
				}

				// Created or opened datasets are always wrapped with update 1.
				return new OgrDataSource(connection, key, ds, 1, needsFlushCache, creating, lockFileStream);
			}
			finally
			{
				layerSource?.ReleaseLayerSource();
			}
        }

        /// <summary>
        /// The dataset reference from CreateDataSource is released whether or not layer creation
        /// throws.
        /// </summary>
        public static OgrDataLayer CreateLayer(string connection, string name, GeometryType geoType, bool zAware, ISpatRef srcSpatRef, FeatureTableCreationOptions creationsOptions, List<DataColumn> fields, out Dictionary<string, string> fieldMapping)
        {
            var ds = CreateDataSource(connection, creationsOptions);

            try
            {
                return ds.CreateLayer(name, geoType, zAware, srcSpatRef, creationsOptions, fields, out fieldMapping);
            }
            finally
            {
                ds.ReleaseLayerSource();
            }
        }

        /// <summary>
        /// A non-empty Query takes precedence over Name.
        /// </summary>
        public static OgrDataLayer OpenLayer(FeatureTableLoader creationInfo, bool editable)
        {
            var ds = OpenDataSource(creationInfo.Connection, editable);

            try
            {
                if (string.IsNullOrEmpty(creationInfo.Query))
                {
                    return ds.OpenLayer(creationInfo.Name);
                }
                return ds.OpenQueryLayer(creationInfo.Query);
            }
            finally
            {
                ds.ReleaseLayerSource();
            }
        }

        /// <summary>
        /// Existing files and directories are resolved to full paths, so different spellings of one
        /// path share a key; the result is upper-cased, so keys ignore case. For example,
        /// "data\Roads.shp" with working directory C:\work becomes "C:\WORK\DATA\ROADS.SHP". Any
        /// other string is only upper-cased.
        /// </summary>
        private static string GetKey(string connection)
        {
            string key = connection;
            try
            {
                if (File.Exists(connection) || Directory.Exists(connection))
                {
                    key = FileHelpers.GetFullPath(connection);
                }
            }
            catch
            {
            }
            return key.ToUpper();
        }

        /// <summary>
        /// "Unknown" stands in when the dataset reports no driver.
        /// </summary>
        private static string getDriverName(Dataset ds)
        {
            var drv = ds.GetDriver();

            if (drv != null)
            {
                return drv.GetShortName();
            }
            return "Unknown";
        }
        #endregion

        /// <summary>
        /// The driver name stored by the base class is read from the dataset, not passed in.
        /// </summary>
        internal OgrDataSource(string connection, string key, Dataset ds, int update, bool keepOpen, bool onlyEditableAfterCreate, FileStream lockFileStream)
            : base(connection, key, getDriverName(ds), update, keepOpen, onlyEditableAfterCreate)
        {
            dataSource = ds;

            this.lockFileStream = lockFileStream;
        }

        /// <summary>
        /// The dataset is disposed before the lock is closed, so the lock stays held until GDAL has
        /// let go of the data. The null checks make repeated calls harmless.
        /// </summary>
        protected override void ReleaseInternals()
        {
            if (dataSource != null)
            {
                dataSource.Dispose();
                dataSource = null;
            }
            if (lockFileStream != null)
            {
                lockFileStream.Close();
                lockFileStream = null;
            }
        }

        public int GetLayerCount()
        {
            return dataSource.GetLayerCount();
        }

        /// <summary>
        /// Each name comes from a separate layer handle that is opened and disposed by
        /// GetLayerName.
        /// </summary>
        public string[] GetLayerNames()
        {
            int cnt = dataSource.GetLayerCount();

            string[] names = new string[cnt];

            for (int i = 0; i < cnt; i++)
            {
                names[i] = GetLayerName(i);
            }
            return names;
        }

        public string GetLayerName(int idx)
        {
            using (var layer = dataSource.GetLayerByIndex(idx))
            {
                return layer.GetName();
            }
        }

        public OSGeo.OGR.FieldDomain GetFieldDomain(string name)
        {
            return dataSource.GetFieldDomain(name);
        }

        /// <summary>
        /// GetLayerByIndex and GetLayerByName do not check for null: an out-of-range index or an
        /// unknown name makes GetName throw NullReferenceException.
        /// </summary>
        public OgrDataLayer GetLayerByIndex(int index)
        {
            var layer = dataSource.GetLayerByIndex(index);
            string name = layer.GetName();
            var v = new OgrDataLayer(this, layer, name, null);
            usedCount++;
            return v;
        }

        public OgrDataLayer GetLayerByName(string layerName)
        {
            var layer = dataSource.GetLayerByName(layerName);
            string name = layer.GetName();
            var v = new OgrDataLayer(this, layer, name, null);
            usedCount++;
            return v;
        }

        /// <summary>
        /// An empty name selects the first layer. A name that is not found still succeeds when the
        /// dataset has exactly one layer. With two or more layers and no match, layer stays null
        /// and GetName throws.
        /// </summary>
        public OgrDataLayer OpenLayer(string name)
        {
            Layer layer;

            if (!string.IsNullOrEmpty(name))
            {
                layer = dataSource.GetLayerByName(name);
                if (layer == null && dataSource.GetLayerCount() == 1)
                {
                    layer = dataSource.GetLayerByIndex(0);
                }
            }
            else
            {
                layer = dataSource.GetLayerByIndex(0);
            }

            string layerName = layer.GetName();
            var v = new OgrDataLayer(this, layer, layerName, null);
            usedCount++;
            return v;
        }
        /// <summary>
        /// The SQL text serves as both the table name and the query name of the wrapper.
        /// </summary>
        public OgrDataLayer OpenQueryLayer(string query)
        {
            var layer = ExecuteSQL(query, null, null);
            if (layer != null)
            {
                var v = new OgrDataLayer(this, layer, query, query);
                usedCount++;
                return v;
            }
            throw new Exception("Could not open " + query);
        }

        public OgrDataLayer CreateLayer(string name, GeometryType geoType, bool zAware, ISpatRef srcSpatRef, FeatureTableCreationOptions creationOptions)
        {
            return CreateLayer(name, geoType, zAware, srcSpatRef, creationOptions, null, out _);
        }
        /// <summary>
        /// Driver defaults are added only where the caller has not set them: shapefiles get UTF-8
        /// encoding and no auto-repack, and GeoPackage gets OVERWRITE=YES, which replaces an
        /// existing layer of the same name. fieldMapping maps each column name to the field name
        /// actually present on the layer.
        /// </summary>
        public OgrDataLayer CreateLayer(string name, GeometryType geoType, bool zAware, ISpatRef srcSpatRef, FeatureTableCreationOptions creationOptions, List<DataColumn> fields, out Dictionary<string, string> fieldMapping)
        {
            creationOptions = creationOptions ?? FeatureTableCreationOptions.Default;
            var layerOptions = creationOptions.LayerOptions;
            if ("ESRI Shapefile".Equals(DriverName, StringComparison.InvariantCultureIgnoreCase))
            {
                layerOptions = StringOptions.AddIfNew(layerOptions, "ENCODING", "UTF-8");
                layerOptions = StringOptions.AddIfNew(layerOptions, "AUTO_REPACK", "NO");
            }
            else if ("GPKG".Equals(DriverName, StringComparison.InvariantCultureIgnoreCase))
            {
                layerOptions = StringOptions.AddIfNew(layerOptions, "OVERWRITE", "YES");
            }

            var layer = dataSource.CreateLayer(name, srcSpatRef.GetOsrSpatialReference(), GDALFeatureTableHelpers.GetGeometryType(geoType, zAware, false), layerOptions?.ToStringArray());

            string layerName = layer.GetName();
            var v = new OgrDataLayer(this, layer, layerName, null);
            usedCount++;
            try
            {
                fieldMapping = new Dictionary<string, string>();
                var originalFieldNames = new Dictionary<string, int>();

                if (fields != null)
                {
                    // First pass: fields the driver has already put on the new layer are recorded
                    // by name, and a column that matches one case-insensitively is mapped onto it
                    // instead of being created again.
                    var l = v.Layer.GetLayerDefn();
                    for (int i = 0; i < l.GetFieldCount(); i++)
                    {
                        var fn = l.GetFieldDefn(i).GetName();

                        // TryAdd skips a repeated field name, so each name claims at most one
                        // column.
                        if (originalFieldNames.TryAdd(fn, i))
                        {
                            foreach (var c in fields)
                            {
                                if (string.Equals(c.ColumnName, fn, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (!fieldMapping.ContainsKey(c.ColumnName))
                                    {
                                        fieldMapping.Add(c.ColumnName, fn);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    l.Dispose();
                }

                // GPX layers get no new fields; only columns that match existing fields are
                // mapped.
                if (v.LayerSource.DriverName != "GPX")
                {
                    if (fields != null)
                    {
                        foreach (var c in fields)
                        {
                            if (!fieldMapping.ContainsKey(c.ColumnName))
                            {
                                // Columns for which GetOgrFieldFromColumn returns null are skipped
                                // and stay out of fieldMapping.
                                using (var fn = GDALFeatureTableHelpers.GetOgrFieldFromColumn(c, v.LayerSource.DriverName))
                                {
                                    if (fn != null)
                                    {
                                        // The approx flag 1 lets the driver alter the definition,
                                        // so the created name can differ from the column name. For
                                        // example, a shapefile truncates "Description_Long" to the
                                        // 10-character "Descriptio".
                                        v.Layer.CreateField(fn, 1);
                                        using (var l = v.Layer.GetLayerDefn())
                                        {
                                            for (int i = 0; i < l.GetFieldCount(); i++)
                                            {
                                                var fieldName = l.GetFieldDefn(i).GetName();

                                                // The first field name not seen before is taken as
                                                // the one just created, and is recorded so that
                                                // later columns cannot claim it.
                                                if (originalFieldNames.TryAdd(fieldName, i))
                                                {
                                                    fieldMapping.Add(c.ColumnName, fieldName);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if ("ESRI Shapefile".Equals(v.LayerSource.DriverName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A shapefile created without columns gets a 255-wide string field "Name".
                        if (fields == null || fields.Count == 0)
                        {
                            using (var fn = new FieldDefn("Name", OSGeo.OGR.OGRFieldType.OFTString))
                            {
                                fn.SetWidth(255);
                                v.Layer.CreateField(fn, 1);
                            }
                        }
                    }
                }
            }
            catch
            {
                // The wrapper is disposed on failure before the exception is rethrown.
                v.Dispose();
                throw;
            }
            return v;
        }

        /// <summary>
        /// The raw OGR Layer is returned without an OgrDataLayer wrapper, so usedCount is not
        /// incremented.
        /// </summary>
        public Layer ExecuteSQL(string statement, Geometry spatialFilter, string dialect)
        {
            return dataSource.ExecuteSQL(statement, spatialFilter, dialect);
        }

        public override void FlushCache()
        {
            dataSource.FlushCache();
        }
    }
}
