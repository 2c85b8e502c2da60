/*
 * Holds the working-unit configuration for one column: either geometries passed in directly, or a
 * table loader whose features are grouped by that column's value. Both the feature groups and the
 * per-unit geometries are computed on first access and cached, and nothing resets them. When
 * geometries come from the table, each unit gets the envelope around its features' extents.
 * GetWorkingUnitGeometry reads that cache, adjusts the geometry to SpatRef and widens it by
 * GeometryBuffer.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Xml
{
    public class WorkingUnitSetting
    {
        public readonly string ColumnName;
        public readonly ISpatRef SpatRef;
        Dictionary<string, DGeometry> workingUnitGeometries;
        public Dictionary<string, DGeometry> WorkingUnitGeometries
        {
            get
            {
                if (workingUnitGeometries == null)
                {
                    // Reading this property may open the table, so geometries are derived from the
                    // grouped features.
                    Dictionary<string, List<FeatureRow>> wunits = WorkingUnitFeatures;
                    if (wunits != null)
                    {
                        workingUnitGeometries = new Dictionary<string, DGeometry>();
                        foreach (var wuSet in wunits)
                        {
                            // Features without geometry are skipped, so only located rows shape
                            // the unit's rectangle.
                            Extent extent = Extent.Union(wuSet.Value.Where(f => f.Geometry != null).Select(f => f.Geometry.Extent).ToArray());
                            workingUnitGeometries.Add(wuSet.Key, new DEnvelope(extent, SpatRef));
                        }
                    }
                }
                return workingUnitGeometries;
            }
        }
        
        private Dictionary<string, List<FeatureRow>> workingUnitFeatures;
        public readonly FeatureTableLoader WuTableLoader;
        public readonly double GeometryBuffer;

        public string SelectedWorkingUnit;
        public Dictionary<string, List<FeatureRow>> WorkingUnitFeatures
        {
            get
            {
                if (workingUnitFeatures == null && WuTableLoader != null)
                {
                        // The table is disposed right after grouping, and the grouped rows are
                        // kept in the cache.
                        using (FeatureTable wuTable = WuTableLoader.OpenExisting(ProcessInfo.NoDialog, SpatRef, null, null))
                        {
                            System.Data.DataColumn wuCol = wuTable.Columns[ColumnName];
                            // Rows are keyed by the string form of the column value, so values
                            // with the same text share a unit.
                            workingUnitFeatures = wuTable.ValidFeatures.GroupBy(f => f[wuCol].ToString()).ToDictionary(w => w.Key, w => w.ToList());
                        }
                }
                return workingUnitFeatures;
            }
        }

        /// <summary>
        /// WuTableLoader stays null here, so WorkingUnitFeatures stays null and only the given
        /// geometries are used.
        /// </summary>
        public WorkingUnitSetting(string columnName, ISpatRef spatRef, Dictionary<string, DGeometry> workingUnitGeometries, double geometryBuffer)
        {
            ColumnName = columnName;
            SpatRef = spatRef;
            this.workingUnitGeometries = workingUnitGeometries;
            GeometryBuffer = geometryBuffer;
        }
        
        /// <summary>
        /// The geometry cache starts null, so it is built from the table on first access.
        /// </summary>
        public WorkingUnitSetting(FeatureTableLoader wuTableLoader, string columnName, ISpatRef spatRef, double geometryBuffer)
        {
            this.WuTableLoader = wuTableLoader;
            ColumnName = columnName;
            SpatRef = spatRef;
            GeometryBuffer = geometryBuffer;
        }

        public DGeometry GetWorkingUnitGeometry(string workingUnit)
        {
            if (WorkingUnitGeometries != null && WorkingUnitGeometries.TryGetValue(workingUnit, out DGeometry union))
            {
                // Adjusting first keeps Z awareness and makes the result, buffered or not, come
                // back in SpatRef.
                union = union.CreateAdjusted(SpatRef, union.IsZAware);

                if (GeometryBuffer != 0)
                {
                    // Envelopes are widened through their Extent, so the result stays a rectangle
                    // rather than a rounded buffer.
                    if (union is DEnvelope)
                    {
                        Extent e = union.Extent;
                        e.Expand(GeometryBuffer);
                        union = new DEnvelope(e, SpatRef);
                    }
                    else
                    {
                        union = GeometryOperator.ComputeBuffered(union, GeometryBuffer, GeoOpCheckMode.DefaultValidateOnly);
                    }
                }
                return union;
            }
            // An unknown unit key, or having no geometry source at all, gives null.
            return null;
        }
    }
}
