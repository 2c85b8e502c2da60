/*
 * Builds correlation sectors from feature rows. A base sector holds a sector index and a
 * multipolygon reprojected with the given transform. The full sector adds the overlap index and a
 * master and a slave raster, each with its unique name, band and status code. Create reads these
 * attributes by column name, and when a stored raster path is gone it rebuilds the path from a
 * project folder. The sector keeps its own raster objects and releases them in Dispose.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.IO;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class CorrelSectorBase
    {
        public readonly int   SectorIx;
        public readonly DMultiPolygon polygon;

        public CorrelSectorBase(int sectorIx, DMultiPolygon polygon)
        {
            SectorIx     = sectorIx;
            this.polygon = polygon; 
        }

        /// <summary>
        /// Geometry that is not a DMultiPolygon gives a null polygon, because of the as cast and
        /// the null-conditional call.
        /// </summary>
        public static CorrelSectorBase Create(FeatureRow feature, ICoordTransform coordTransform)
        {
            return new CorrelSectorBase(
                    (int)     feature["SectorIx"], 
                    (feature.Geometry as DMultiPolygon)?.CreateTransformedMultiPolygon(coordTransform)
                );          
        }
    }

    public sealed class CorrelSector : CorrelSectorBase, IDisposable
    {
        public readonly int OverlapIx;
        public readonly EventualRaster master;
        public readonly EventualRaster slave;
        public readonly string m_uniqueN;
        public readonly string s_uniqueN;
        public readonly int    m_band;
        public readonly int    s_band;
        public readonly int    m_status;  // -1 in temp folder, -2 not valid, 0 master, 1 control, 2 slave, 3 preCorr, 4 postCorr , 5 postCorr_low
        /// <summary>
        /// Uses the same status coding as m_status, for the slave raster.
        /// </summary>
        public readonly int    s_status;

        public CorrelSector(int sectorIx, int overlapIx, DMultiPolygon polygon, EventualRaster master, EventualRaster slave, string m_UniqueN, string s_UniqueN, int m_Band, int s_Band, int m_Status, int s_Status)
            :base(sectorIx,polygon)
        {
            OverlapIx   = overlapIx;
            // The sector stores what CreateCopy returns rather than the passed instances, and
            // Dispose releases only those stored objects; the passed rasters stay with the caller.
            this.master = master.CreateCopy();
            this.slave  = slave.CreateCopy();
            m_uniqueN = m_UniqueN;
            s_uniqueN = s_UniqueN;
            m_band    = m_Band;
            s_band    = s_Band;
            m_status  = m_Status;
            s_status  = s_Status;
        }

        public static CorrelSector Create(FeatureRow feature, ICoordTransform coordTransform, CorrelatorProject correlatorProject, SharedRastersPool rastersPool)
        {
            int m_status = (int)feature["m_status"];
            string m_filename = (string)feature["m_path"];
            // If the stored path does not exist on disk, the file name in the master column is
            // joined to masterFolder when the status is below 2 (-2, -1, 0 or 1 by the status
            // comment) and to slaveFolder otherwise. For example, status 3 resolves under
            // slaveFolder. The rebuilt path is not checked for existence.
            if (!File.Exists(m_filename)) { m_filename = PathEx.Combine(m_status < 2 ? correlatorProject.masterFolder : correlatorProject.slaveFolder, (string)feature["master"]); }

            int s_status = (int)feature["s_status"];
            string s_filename = (string)feature["s_path"];
            // Same fallback for the slave side, chosen by s_status and filled from the slave
            // column.
            if (!File.Exists(s_filename)) { s_filename = PathEx.Combine(s_status < 2 ? correlatorProject.masterFolder : correlatorProject.slaveFolder, (string)feature["slave"]); }
            
            // The two EventualRaster objects built here go to the constructor, which keeps copies
            // of them made with CreateCopy.
            return new CorrelSector(
                (int)feature["SectorIx"], 
                (int)feature["OverlapIx"], 
                (feature.Geometry as DMultiPolygon)?.CreateTransformedMultiPolygon(coordTransform), 
                new EventualRaster(m_filename, rastersPool),
                new EventualRaster(s_filename, rastersPool),
                (string)feature["m_uniqueN"], (string)feature["s_uniqueN"], (int)feature["m_band"], (int)feature["s_band"], m_status, s_status);
        }

        /// <summary>
        /// Releases both stored raster copies; the polygon is not touched.
        /// </summary>
        public void Dispose()
        {
            master.Dispose();
            slave.Dispose();
        }

    }
}
