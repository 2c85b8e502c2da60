/*
 * Holds the state of one master/slave correlation pair within a sector: the two CorrelRaster
 * objects, their loaded sector rasters for correlation and pre-correlation, an optional pre-shift,
 * and a concurrent map of correlation results. UnLoad frees the loaded rasters and, if asked, the
 * results. CorrelSectorRasters groups the pairs of one sector together with the collected
 * CorrelInfo entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Buffers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;

using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelSectorRasterPair
    {
        public readonly DMultiPolygon polygon;

        public  CorrelRaster  masterRaster;
        public  CorrelRaster  slaveRaster;
        public  CorrelSectorRaster masterCorrelSectorRaster;
        public  CorrelSectorRaster slaveCorrelSectorRaster;
        public  CorrelSectorRaster masterPreCorrelSectorRaster;
        public  CorrelSectorRaster slavePreCorrelSectorRaster;
        public double preShiftX;
        public double preShiftY;
        public bool hasPreShift;
        private readonly int sectorIx;
        private readonly bool untransformedCorrelation;
        private readonly Extent  extent;
        private readonly int     width;
        private readonly int     height;
        private readonly CorrelatorProject correlatorProject;
        
        /// <summary>
        /// Results are keyed by a flag and two Index2 values. The concurrent dictionary lets
        /// several threads add results for the same pair.
        /// </summary>
        public readonly ConcurrentDictionary<ValueTuple<bool , Index2, Index2>, CorrelResult> Correlations = new ConcurrentDictionary<(bool,Index2,Index2), CorrelResult>() ;

        /// <summary>
        /// Cached correlation rasters may be kept, but pre-correlation rasters are always disposed.
        /// The finally block sets all four references to null even if a Dispose throws, so a later
        /// load finds them unset.
        /// </summary>
        public void UnLoad(bool keepCache, bool keepCorrelations)
        {
            try
            {
                if (!keepCorrelations)
                    Correlations.Clear();
                masterCorrelSectorRaster?.Dispose(keepCache);
                slaveCorrelSectorRaster?.Dispose(keepCache);
                masterPreCorrelSectorRaster?.Dispose(false);
                slavePreCorrelSectorRaster?.Dispose(false);
            }
            finally
            {
                masterCorrelSectorRaster    = null;
                slaveCorrelSectorRaster     = null;
                masterPreCorrelSectorRaster = null;
                slavePreCorrelSectorRaster  = null;
            }
        }

        public override string ToString()
        {
            // Needs masterRaster and slaveRaster to be set; otherwise it throws
            // NullReferenceException.
            return "Sector " + sectorIx.ToString() +"("+masterRaster.uniqueN+" ; "+slaveRaster.uniqueN+")";
        }

    }


    public class CorrelSectorRasters
    {
        public CorrelSectorBase sector;
        public List<CorrelSectorRasterPair> correlSectorRasterPairs;
        public List<CorrelInfo> valuables = new List<CorrelInfo>();
        public int              valuablesCount;
        public bool isMultiPointReferenceSector;

        /// <summary>
        /// Takes the identity of the first pair's master raster, so the list must hold at least one
        /// pair.
        /// </summary>
        public object MasterRaster => correlSectorRasterPairs[0].masterRaster.RasterIdentity;
        public CorrelSectorRasters(CorrelSectorBase sector, List<CorrelSectorRasterPair> correlSectorRasterPairs, bool isMultiPointReferenceSector = false)
        {
            this.sector                     = sector;
            this.correlSectorRasterPairs    = correlSectorRasterPairs;
            this.isMultiPointReferenceSector = isMultiPointReferenceSector;
        }
    }

}
