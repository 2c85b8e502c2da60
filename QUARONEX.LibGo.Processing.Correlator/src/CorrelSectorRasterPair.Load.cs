using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelSectorRasterPair
    {
        /// <summary>
        /// A pair of master and slave over the sector. The sector rasters cover the sector extent
        /// grown by the widest window of any run (filter, search and neighbour distance, in the
        /// pre-correlation's coarser cells when it runs), in cells of the project's resolution.
        /// </summary>
        public CorrelSectorRasterPair(DMultiPolygon polygon, int sectorIx, CorrelRaster masterRaster, CorrelRaster slaveRaster, CorrelatorProject correlatorProject)
        {
            this.polygon = polygon;
            this.sectorIx = sectorIx;
            this.masterRaster = masterRaster;
            this.slaveRaster = slaveRaster;
            this.correlatorProject = correlatorProject;
            double cellsize = correlatorProject.destRes;
            double margin = 0.0;
            foreach (CorrelSettings settings in correlatorProject.correlSettings)
                margin = Math.Max(margin, windowMargin(settings) * cellsize);
            if (correlatorProject.preCorrelation)
                margin = Math.Max(margin, windowMargin(correlatorProject.preCorrelSettings) * cellsize * correlatorProject.preCorrelSettings.ResamplingFactor);
            extent = polygon.Extent;
            extent.Expand(margin);
            width = (int)Math.Ceiling(extent.Width / cellsize);
            height = (int)Math.Ceiling(extent.Height / cellsize);
        }

        /// <summary>
        /// Half the widest window of the settings plus the neighbour distance and a spare cell, in
        /// cells.
        /// </summary>
        private static int windowMargin(CorrelSettings settings)
        {
            return Math.Max(settings.SearchsizeX, settings.SearchsizeY) / 2 + settings.Filtersize / 2 + settings.Filtersize + 2;
        }

        /// <summary>
        /// Loads the sector rasters of master and slave: the pre-correlation ones (cells
        /// ResamplingFactor times the project's resolution) or the main ones, whose slave extent is
        /// moved by the pre-shift when there is one. keepCache keeps them in the rasters' caches for
        /// later loads.
        /// </summary>
        public void Load(ProcessInfo processInfo, bool preCorrel, bool keepCache)
        {
            if (preCorrel)
            {
                double cellsize = correlatorProject.destRes * correlatorProject.preCorrelSettings.ResamplingFactor;
                var info = new CorrelSectorRasterInfo(extent, (int)Math.Ceiling(extent.Width / cellsize), (int)Math.Ceiling(extent.Height / cellsize), untransformedCorrelation, cellsize);
                masterPreCorrelSectorRaster = masterRaster.getSectorRaster(info, keepCache);
                slavePreCorrelSectorRaster = slaveRaster.getSectorRaster(info, keepCache);
            }
            else
            {
                masterCorrelSectorRaster = masterRaster.getSectorRaster(new CorrelSectorRasterInfo(extent, width, height, untransformedCorrelation, correlatorProject.destRes), keepCache);
                Extent slaveExtent = extent;
                if (hasPreShift)
                {
                    slaveExtent.Min += new DVector2(preShiftX, preShiftY);
                    slaveExtent.Max += new DVector2(preShiftX, preShiftY);
                }
                slaveCorrelSectorRaster = slaveRaster.getSectorRaster(new CorrelSectorRasterInfo(slaveExtent, width, height, untransformedCorrelation, correlatorProject.destRes), keepCache);
            }
        }

        /// <summary>
        /// The project the pair was made for.
        /// </summary>
        public CorrelatorProject CorrelatorProject => correlatorProject;
    }
}
