/*
 * Wraps an OGR layer together with the source it was opened from, its table name and its table
 * query. Features are read either one layer at a time or interleaved across every layer of an
 * OgrDataSource. GetFeatureTableInfo turns the layer's geometry type, fields and spatial reference
 * into a FeatureTableInfo that also carries the three filter-support flags. Derived classes decide
 * how the layer is released through Dispose(bool).
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using OSGeo.GDAL;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    public abstract class OgrLayer : IDisposable
    {
        public readonly OgrLayerSource LayerSource;
        private readonly string tableName;

        /// <summary>
        /// Implemented by derived classes; the public Dispose calls it with true.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        protected Layer layer;

        /// <summary>
        /// Lazy iterator: ResetReading runs on the first MoveNext, so each new enumeration starts
        /// again from the first feature. It stops at the first null returned by GetNextFeature.
        /// </summary>
        protected static IEnumerable<global::OSGeo.OGR.Feature> GetNormalFeatureEnumerable(ProcessInfo processInfo, OgrLayer ogrLayer, string logPrefix)
        {
            var layer = ogrLayer.Layer;
            layer.ResetReading();
            global::OSGeo.OGR.Feature feature = layer.GetNextFeature(processInfo, logPrefix);
            while (feature != null)
            {
                yield return feature;
                feature = layer.GetNextFeature(processInfo, logPrefix);
            }
        }

        /// <summary>
        /// Opens every layer of the data source and drains them in turn, but yields only the
        /// features of ogrLayer and disposes the rest. The do-while repeats full passes until one
        /// pass gets no feature from any layer. An interleaved layer can return null and later
        /// return more features, which is why one pass is not enough.
        /// </summary>
        protected static IEnumerable<global::OSGeo.OGR.Feature> GetInterleavedFeatureEnumerable(ProcessInfo processInfo, OgrDataLayer ogrLayer, string logPrefix)
        {
            // Throws InvalidCastException when the layer's source is not an OgrDataSource.
            OgrDataSource dataSource = (OgrDataSource)ogrLayer.LayerSource;
            OgrDataLayer[] layers = new OgrDataLayer[dataSource.GetLayerCount()];
            for (int i = 0; i < layers.Length; i++)
            {
                OgrDataLayer currentLayer = dataSource.GetLayerByIndex(i);
                // The freshly opened layer that has the requested table name is disposed and
                // replaced by ogrLayer, so features are read and yielded through the caller's own
                // layer.
                if (currentLayer.TableName == ogrLayer.TableName)
                {
                    currentLayer.Dispose();
                    currentLayer = ogrLayer;
                }
                layers[i] = currentLayer;
                currentLayer.Layer.ResetReading();
            }
            // These are process-wide GDAL options. The finally block switches
            // OGR_INTERLEAVED_READING back to NO but leaves OSM_USE_CUSTOM_INDEXING as set here.
            Cpl.SetConfigOption("OGR_INTERLEAVED_READING", "YES");
            Cpl.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "TRUE");
            try
            {
                bool foundNonNullLayer;
                do
                {
                    foundNonNullLayer = false;
                    foreach (var pair in layers)
                    {
                        global::OSGeo.OGR.Feature feature;
                        // Each layer is read until it returns null for this pass before the loop
                        // moves on to the next layer.
                        while ((feature = pair.Layer.GetNextFeature(processInfo, logPrefix)) != null)
                        {
                            if (pair == ogrLayer)
                            {
                                yield return feature;
                            }
                            else
                            {
                                // Ignore the Feature from any other layer as it only wants from one layer
                                feature.Dispose();
                            }
                            foundNonNullLayer = true;
                        }
                    }
                } while (foundNonNullLayer);
            }
            finally
            {
                // Also runs when the consumer disposes the enumerator early, for example by
                // breaking out of a foreach.
                Cpl.SetConfigOption("OGR_INTERLEAVED_READING", "NO");
                foreach (OgrDataLayer layer in layers)
                {
                    // ogrLayer belongs to the caller and stays open; only the layers opened here
                    // are disposed.
                    if (layer != ogrLayer)
                    {
                        layer.Dispose();
                    }
                }
            }
        }

        public Layer Layer
        {
            get { return layer; }
        }

        internal OgrLayer(OgrLayerSource layerSource, Layer layer, string tableName, string tableQuery)
        {
            LayerSource = layerSource;
            this.layer = layer;
            this.tableName = tableName;
            TableQuery = tableQuery;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Derived classes can override this to use the interleaved reader.
        /// </summary>
        public virtual IEnumerable<global::OSGeo.OGR.Feature> GetFeatureEnumerable(ProcessInfo processInfo, string logPrefix)
        {
            return GetNormalFeatureEnumerable(processInfo, this, logPrefix);
        }

        public string Connection
        {
            get { return LayerSource.Connection; }
        }

        public string TableName
        {
            get { return tableName; }
        }

        public string TableQuery { get; }

        /// <summary>
        /// If this is false then the Layer does it's own filtering of WHERE clause (e.g. OSM PBF Files)
        /// </summary>
        public virtual bool SupportsFilterWhereClause
        {
            get { return true; }
        }

        /// <summary>
        /// If this is false then the Layer does it's own filtering of Extent (e.g. OSM PBF Files)
        /// </summary>
        public virtual bool SupportsFilterExtent
        {
            get { return true; }
        }

        /// <summary>
        /// If this is false then the Layer does it's own filtering to Working Unit (e.g. OSM PBF Files)
        /// </summary>
        public virtual bool SupportsWorkingUnitFilter
        {
            get { return true; }
        }

        /// <summary>
        /// Geometry type and the Z and M flags come from the layer's geometry type. Each field
        /// definition is mapped to a DataColumn using the source's driver name, and fields that map
        /// to null are left out. Field and layer definitions are disposed as soon as they have been
        /// read.
        /// </summary>
        public FeatureTableInfo GetFeatureTableInfo()
        {
            bool hasM, hasZ;
            GeometryType geometryType;
            GDALFeatureTableHelpers.GetShapeType(layer.GetGeomType(), out geometryType, out hasZ, out hasM, out bool geographyType);
            FeatureDefn defn = layer.GetLayerDefn();
            int fieldCount = defn.GetFieldCount();
            List<DataColumn> dataCols = new List<DataColumn>(fieldCount);
            for (int i = 0; i < fieldCount; i++)
            {
                var fieldDef = defn.GetFieldDefn(i);
                DataColumn col = GDALFeatureTableHelpers.GetColumnFromOgrField(fieldDef, LayerSource.DriverName);
                if (col != null)
                {
                    dataCols.Add(col);
                }
                fieldDef.Dispose();
            }
            defn.Dispose();

            ISpatRef spatRef = null;
            // When the spatial reference cannot be read, the error is logged and the table info is
            // built with a null spatial reference instead of failing.
            try
            {
                spatRef = GetSpatRef();
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, ResLibGoDataStrings.Could_not_determine_SpatialReference_);
            }

            return new FeatureTableInfo(Connection, tableName, TableQuery, geometryType, hasZ, hasM, spatRef, dataCols.ToArray(), SupportsFilterWhereClause, SupportsFilterExtent, SupportsWorkingUnitFilter);
        }

        public ISpatRef GetSpatRef()
        {
            return GDALSpatRef.CreateFromOsr(layer.GetSpatialRef(), true);
        }
    }
}
