/*
 * Splits the overlap between pairs of raster extents into smaller polygon sectors for correlation,
 * and writes those sectors to a vector file. CreateSectors picks pairs of extents and hands each
 * overlap polygon to getEdgesEnv or getEqudistEnv, which cut it into pieces. Each piece becomes a
 * CorrelSector carrying both rasters, their bands, unique names and statuses.
 * GetSectorShapeFilePath builds an output name from the same project settings. CreateSectorShape
 * writes the sectors through CreateEmptySectorShape, whose column names must match the ones it
 * fills, and then reopens the finished file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{

    public static class SectorCreator4
    {
        #region create sectors

        /// <summary>
        /// Returns the sectors in creation order. SectorIx counts every sector. OverlapIx groups
        /// sectors by pair, or by master sector when sectorizeOnMaster is set. When no extent has
        /// status below 2, the loop does not run and an empty list is returned.
        /// </summary>
        public static List<CorrelSector> CreateSectors(ProcessInfo processInfo, List<CorrelExtent> extents, CorrelatorProject correlatorProject)
        {
            // Pbc may be null, so every progress call below uses the null-conditional operator.
            using (var progress = processInfo.Pbc?.Create("Creating Sectors...", ProgressStyle.Known))
            {
                int[,] _indices;
                try
                {
                    // The parsed schema indices feed every createFileName call below; a parse
                    // failure stops the run before any sector exists.
                    _indices = MiscHelpers.checkNameSchema(correlatorProject.pairNameSchema);
                }
                catch (Exception ex)
                {
                    // Only the message is kept and gets a prefix; the inner exception is not
                    // attached.
                    throw new Exception("Name Schema Error: " + ex.Message);
                }

                // Records each accepted (a, b) pair in the pair-based branch, so the reversed pair
                // (b, a) is later skipped.
                var pairnames = new List<Tuple<CorrelExtent, CorrelExtent>>();

                // m_IxSector becomes OverlapIx and IxSector becomes SectorIx. Both start at 0 and
                // are raised before use, so the first sector gets 1.
                int m_IxSector = 0;
                int IxSector = 0;

                var __sectors = new List<CorrelSector>();

                try
                {
                    // Extents with status below 2 act as the first side (a); the candidates for b
                    // use status above 0, so an extent with status 1 can play both roles.
                    var correlExtents = extents.Where(c => c.status < 2).ToList();

                    double p_completed = 0.0;
                    // Each a extent adds an equal share to the progress. For 4 extents, progress
                    // goes 0.25, 0.5, 0.75, 1.0.
                    double loop_fraction = 1.0 / correlExtents.Count;

                    foreach (var a in correlExtents)
                    {
                        // Extents with no polygon or a zero-width or zero-height extent cannot
                        // produce an overlap and are skipped.
                        if (a.polygon == null
                            || a.polygon.Extent.Height == 0
                            || a.polygon.Extent.Width == 0
                            )
                            continue;

                        var MasterRaster_a = a.raster.Path;
                        // The derived name is compared with the one for b, so two rasters whose
                        // file names map to the same schema name are not paired.
                        var __m_a = MasterRaster_a != null ? MiscHelpers.createFileName(Path.GetFileName(MasterRaster_a), _indices) : null;

                        // In this mode the a polygon, grown by extentBuffer, is cut first. Each
                        // piece is then paired with the single b that overlaps it most.
                        if (correlatorProject.sectorizeOnMaster)
                        {
                            var m_GeoPoly = GeometryOperator.ComputeBuffered(
                            a.polygon,
                            correlatorProject.extentBuffer).GetPolygonComponents();

                            var __m_SectorList =
                                 correlatorProject.equidistant
                                 ? getEqudistEnv(m_GeoPoly, correlatorProject)
                                 : getEdgesEnv(m_GeoPoly, correlatorProject);


                            // For each piece, every candidate b is scored by intersection area,
                            // and only the largest one is kept.
                            foreach (var m_sec in __m_SectorList)
                            {
                                double max_intersectArea = 0;

                                CorrelExtent m_OverlapExtent = null;
                                DMultiPolygon m_OverlapPoly = null;
                                var diawi_excluder = a.excluder;

                                foreach (var b in extents.Where(e => e.status > 0))
                                {

                                    if (b.polygon == null
                                            || b.polygon.Extent.Height == 0
                                            || b.polygon.Extent.Width == 0
                                            )
                                        continue;

                                    var MasterRaster_b = b.raster.Path;
                                    var b_excluder = b.excluder;

                                    var __m_b = MasterRaster_b != null ? MiscHelpers.createFileName(Path.GetFileName(MasterRaster_b), _indices) : null;


                                    // Pairing rule: if either raster has no path, the pair is
                                    // accepted without further checks. Otherwise the paths must
                                    // differ, a's excluder must be empty or equal to b's, and the
                                    // name schema must be empty or the derived names must differ.
                                    if (MasterRaster_a == null || MasterRaster_b == null
                                        || (MasterRaster_a != MasterRaster_b
                                        && (diawi_excluder == b_excluder || String.IsNullOrEmpty(diawi_excluder))
                                        && (correlatorProject.pairNameSchema.Length <= 0 || __m_a != __m_b)))
                                    {
                                        var m_intersectPoly = GeometryOperator.ComputeIntersection(
                                                m_sec,
                                                b.polygon
                                                , checkMissingVertices: false).GetPolygonComponents();

                                        // An overlap must be strictly larger than minOX in width
                                        // and minOY in height; a limit of 0 turns that check off.
                                        if (m_intersectPoly != null
                                            && (m_intersectPoly.Extent.Width > correlatorProject.minOX || correlatorProject.minOX == 0)
                                            && (m_intersectPoly.Extent.Height > correlatorProject.minOY || correlatorProject.minOY == 0)
                                            )
                                        {
                                            // The comparison is strict, so when two candidates tie
                                            // on area, the first one found is kept.
                                            if (max_intersectArea < m_intersectPoly.Area)
                                            {

                                                m_OverlapExtent = b;
                                                max_intersectArea = m_intersectPoly.Area;

                                                m_OverlapPoly = m_intersectPoly;
                                            }
                                        }

                                    }
                                }




                                // A zero area means no candidate qualified, so no sector is made.
                                // Both counters rise together here, so OverlapIx equals SectorIx
                                // in this mode.
                                if (max_intersectArea > 0)
                                {
                                    m_IxSector++;
                                    IxSector++;

                                    __sectors.Add(new CorrelSector(IxSector, m_IxSector, m_OverlapPoly, a.raster, m_OverlapExtent.raster, a.uniqueN, m_OverlapExtent.uniqueN, a.band, m_OverlapExtent.band,
                                        a.status, m_OverlapExtent.status));
                                }
                            }

                        }
                        else
                        {
                            // Pair-based mode: each qualifying (a, b) pair gets its own overlap
                            // polygon, which is then cut into pieces.
                            var diawi_excluder = a.excluder;

                            foreach (var b in extents.Where(e => e.status > 0))
                                // slave as H/H or H/V are not considered in the sector poly creation
                            {
                                if (b.polygon == null
                                    || b.polygon.Extent.Height == 0
                                    || b.polygon.Extent.Width == 0
                                    )
                                    continue;

                                var MasterRaster_b = b.raster.Path;
                                var b_excluder = b.excluder;
                                var __m_b = MiscHelpers.createFileName(Path.GetFileName(MasterRaster_b), _indices);
                                // Same pairing rule as the master mode, but an extent is also
                                // never paired with itself.
                                if (MasterRaster_a == null || MasterRaster_b == null
                                    || (MasterRaster_a != MasterRaster_b
                                    && a != b
                                    && (diawi_excluder == b_excluder || String.IsNullOrEmpty(diawi_excluder))
                                    && (correlatorProject.pairNameSchema.Length <= 0 || __m_a != __m_b)))
                                {
                                    var key1 = new Tuple<CorrelExtent, CorrelExtent>(a, b);

                                    // Only the reversed tuple is searched. If (b, a) was already
                                    // accepted while b was the outer extent, (a, b) is skipped, so
                                    // each pair is processed once.
                                    var already_exists = false;

                                    // check key pairs
                                    foreach (var p in pairnames)
                                    {
                                        if (a == p.Item2 && b == p.Item1)
                                        {
                                            already_exists = true;
                                        }
                                    }

                                    if (!already_exists)
                                    {
                                        pairnames.Add(key1);

                                        // The bounding box of a is grown by extentBuffer in
                                        // absolute map units on both axes (asRatio false) before
                                        // it is tested against b's box.
                                        var extentBuffer = a.polygon.Extent;
                                        extentBuffer.Expand(correlatorProject.extentBuffer, correlatorProject.extentBuffer, asRatio: false);
                                        var b_extent = b.polygon.Extent;
                                        var __b_intersect = Extent.Intersect(ref extentBuffer, ref b_extent);

                                        if (!__b_intersect.isEmpty)
                                        {
                                            // This is a quick check on bounding boxes with the
                                            // same strict minOX/minOY rule as the master mode.
                                            if ((((__b_intersect.Width) > correlatorProject.minOX) || correlatorProject.minOX == 0)
                                                && (((__b_intersect.Height) > correlatorProject.minOY) || correlatorProject.minOY == 0))
                                            {
                                                // Raised once per qualifying pair, before the
                                                // overlap polygon is computed, so a pair whose
                                                // polygon turns out null still uses up an OverlapIx
                                                // value.
                                                m_IxSector++;

                                                // The overlap is b grown by extentBuffer and then
                                                // clipped to a's polygon.
                                                var m_GeoPoly = GeometryOperator.ComputeIntersection(
                                                                        GeometryOperator.ComputeBuffered(
                                                                            b.polygon,
                                                                            correlatorProject.extentBuffer),
                                                                        a.polygon,
                                                                        checkMissingVertices: false).GetPolygonComponents();

                                                if (m_GeoPoly != null)
                                                {
                                                    var temp_m_SectorList =
                                                        correlatorProject.equidistant
                                                        ? getEqudistEnv(m_GeoPoly, correlatorProject)
                                                        : getEdgesEnv(m_GeoPoly, correlatorProject);


                                                    foreach (var temp_m_sec in temp_m_SectorList)
                                                    {
                                                        // Each piece is clipped to the overlap again, so no
                                                        // sector reaches outside it.
                                                        var __intersectPoly = GeometryOperator.ComputeIntersection(
                                                            m_GeoPoly,
                                                            temp_m_sec,
                                                            checkMissingVertices: false).GetPolygonComponents();

                                                        if (__intersectPoly != null)
                                                        {
                                                            // Every kept piece gets a new SectorIx, but all
                                                            // pieces of one pair share the same OverlapIx.
                                                            IxSector++;

                                                            __sectors.Add(new CorrelSector(IxSector, m_IxSector, __intersectPoly, a.raster, b.raster, a.uniqueN, b.uniqueN, a.band, b.band,
                                                                a.status, b.status));
                                                        }
                                                    }

                                                }
                                            }
                                        }

                                    }
                                }
                            }

                        }



                        // Progress advances once per a extent, including skipped ones, so it still
                        // reaches 1.0.
                        p_completed = p_completed + loop_fraction;

                        progress?.SetProgress(p_completed);
                    }
                }
                catch
                {
                    // On any failure, every sector built so far is disposed and the exception is
                    // passed on, so the caller never receives a partial list.
                    __sectors.ForEach(p => p.Dispose());
                    throw;
                }

                return __sectors;
            }
        }

        /// <summary>
        /// Cuts the envelope into numsector equal strips along its longer axis. Each strip gets one
        /// box placed against alternating ends of the polygon's data inside that strip. Any
        /// exception is swallowed, and the sectors built up to that point are returned.
        /// </summary>
        public static List<DMultiPolygon> getEdgesEnv(DMultiPolygon pPolygon, CorrelatorProject correlatorProject)
        {
            var Sectors = new List<DMultiPolygon>();

            try
            {
                var numsector = correlatorProject.numSectors;
                // Sector count scaled by area: the metric area is divided by 100000000 and
                // multiplied by numSectors, then rounded up, but never below numSectors. With
                // numSectors 4 and an area value of 350000000, this gives ceil(14) = 14.
                if (correlatorProject.numSectorsPer100km2)
                {
                    SpatRefHelpers.GetMetricMeasures(pPolygon, out var kmsq, out var _);
                    // minimum of numsectors
                    numsector = Math.Max(correlatorProject.numSectors, (int)Math.Ceiling(kmsq.Value / 100000000.0 * correlatorProject.numSectors));
                }
                var EnvelopeMPoly = pPolygon.Extent;

                for (var i = 0; i < numsector; i++)
                {
                    var m_ExtentNew = Extent.Empty;

                    // A taller envelope is cut into horizontal strips from the top down; otherwise
                    // it is cut into vertical strips from left to right.
                    if (EnvelopeMPoly.Width < EnvelopeMPoly.Height)
                    {
                        // Strip i spans from Max.Y minus (i+1) strip heights to Max.Y minus i
                        // strip heights. With a height of 10000 and 4 strips, i = 1 covers
                        // Max.Y-5000 to Max.Y-2500.
                        var m_EnvelopeMPoly = new DMultiPolygon(new Extent(EnvelopeMPoly.Min.X, EnvelopeMPoly.Max.Y - (i + 1) * (EnvelopeMPoly.Height / numsector), EnvelopeMPoly.Max.X, EnvelopeMPoly.Max.Y - i * (EnvelopeMPoly.Height / numsector)), pPolygon.SpatRef);

                        var m_TmpPoly = GeometryOperator.ComputeIntersection(
                            pPolygon,
                            m_EnvelopeMPoly,
                            checkMissingVertices: false).GetPolygonComponents(); ;

                        if (m_TmpPoly != null)
                        {
                            var x_len = correlatorProject.sectorSizeX;

                            // The box width is sectorSizeX, capped at the width of the data in the
                            // strip, so the box never extends past the data.
                            if (x_len > m_TmpPoly.Extent.Width)
                            {
                                x_len = m_TmpPoly.Extent.Width; //sectors made smaller if too large in extreme cases
                            }

                            // Even strips put the box at the data's left edge and odd strips at
                            // its right edge. The box spans the full strip height.
                            if (i % 2 == 0)
                            {
                                m_ExtentNew = new Extent(m_TmpPoly.Extent.Min.X, EnvelopeMPoly.Max.Y - (i + 1) * (EnvelopeMPoly.Height / numsector), m_TmpPoly.Extent.Min.X + x_len, EnvelopeMPoly.Max.Y - i * (EnvelopeMPoly.Height / numsector));
                            }
                            else
                            {
                                m_ExtentNew = new Extent(m_TmpPoly.Extent.Max.X - x_len, EnvelopeMPoly.Max.Y - (i + 1) * (EnvelopeMPoly.Height / numsector), m_TmpPoly.Extent.Max.X, EnvelopeMPoly.Max.Y - i * (EnvelopeMPoly.Height / numsector));
                            }


                        }

                    }
                    else
                    {
                        // Vertical strip i spans from Min.X plus i strip widths to Min.X plus
                        // (i+1) strip widths.
                        var m_EnvelopeMPoly = new DMultiPolygon(new Extent(EnvelopeMPoly.Min.X + i * (EnvelopeMPoly.Width / numsector), EnvelopeMPoly.Min.Y, EnvelopeMPoly.Min.X + (i + 1) * (EnvelopeMPoly.Width / numsector), EnvelopeMPoly.Max.Y), pPolygon.SpatRef);

                        var m_TmpPoly = GeometryOperator.ComputeIntersection(
                                pPolygon,
                                m_EnvelopeMPoly,
                                checkMissingVertices: false).GetPolygonComponents(); ;

                        // The tmppoly is used to not make the sectors longer if there is actually no data (far from the middle of the sector)
                        if (m_TmpPoly != null)
                        {
                            var y_len = correlatorProject.sectorSizeY;

                            if (y_len > m_TmpPoly.Extent.Height)
                            {
                                y_len = m_TmpPoly.Extent.Height; //sectors made smaller if too large in extreme cases
                            }

                            // Here sectorSizeY sets the box length, capped at the data height.
                            // Even strips put the box at the top of the data and odd strips at the
                            // bottom.
                            if (i % 2 == 0)
                            {
                                m_ExtentNew = new Extent(EnvelopeMPoly.Min.X + i * (EnvelopeMPoly.Width / numsector), m_TmpPoly.Extent.Max.Y - y_len, EnvelopeMPoly.Min.X + (i + 1) * (EnvelopeMPoly.Width / numsector), m_TmpPoly.Extent.Max.Y);
                            }
                            else
                            {
                                m_ExtentNew = new Extent(EnvelopeMPoly.Min.X + i * (EnvelopeMPoly.Width / numsector), m_TmpPoly.Extent.Min.Y, EnvelopeMPoly.Min.X + (i + 1) * (EnvelopeMPoly.Width / numsector), m_TmpPoly.Extent.Min.Y + y_len);
                            }


                        }
                    }

                    // A strip with no data leaves m_ExtentNew empty, and it is skipped here.
                    if (m_ExtentNew.Width > 0 && m_ExtentNew.Height > 0)
                    {
                        // The box is clipped back to the polygon, so a sector only covers area
                        // that belongs to the polygon.
                        DMultiPolygon m_Polytemp = GeometryOperator.ComputeIntersection(
                            pPolygon,
                            new DMultiPolygon(m_ExtentNew, pPolygon.SpatRef),
                            checkMissingVertices: true).GetPolygonComponents();

                        if (m_Polytemp != null)
                        {
                            Sectors.Add(m_Polytemp);
                        }
                    }
                }
            }
            catch { }

            // Because of the empty catch, an error partway through returns only the strips that
            // were finished before it.
            return Sectors;
        }


        /// <summary>
        /// Lays a grid of xfl rows by ynum_tmp columns over the polygon. One box is centred in each
        /// cell and clipped to the polygon. The box count can go above numsector because the row
        /// and column counts are rounded up. Errors are swallowed just as in getEdgesEnv.
        /// </summary>
        public static List<DMultiPolygon> getEqudistEnv(DMultiPolygon pPolygon, CorrelatorProject correlatorProject)
        {
            var Sectors = new List<DMultiPolygon>();

            try
            {
                var numsector = correlatorProject.numSectors;

                if (correlatorProject.numSectorsPer100km2)
                {
                    SpatRefHelpers.GetMetricMeasures(pPolygon, out var knsq, out var _);
                    // minimum of numsectors
                    numsector = Math.Max(correlatorProject.numSectors, (int)Math.Ceiling(knsq.Value / 100000000.0 * correlatorProject.numSectors));
                }

                var env = pPolygon.Extent;

                var EnvelopeMPoly = env;

                double XSize = EnvelopeMPoly.Max.X - EnvelopeMPoly.Min.X;
                double YSize = EnvelopeMPoly.Max.Y - EnvelopeMPoly.Min.Y;

                // This is the side of a square whose area equals the polygon area divided by
                // numsector; xnum and ynum are how many such squares fit along each axis.
                var sqrt = Math.Sqrt(pPolygon.Area / numsector);
                var xnum = XSize / sqrt;
                var ynum = YSize / sqrt;

                int xfl;
                int ynum_tmp;

                // The longer axis sets its own count by rounding, and the other count is numsector
                // divided by that, rounded up. For 4000 by 2000 with area 8e6 and numsector 8:
                // side 1000, xnum 4, ynum 2, so ynum_tmp = 4 columns and xfl = 2 rows.
                if (ynum > xnum)
                {
                    xfl = (int)Math.Round(ynum, 0);
                    // Adding .9999 before truncating rounds the quotient up. For example, 8 / 3
                    // gives 2.67, so the result is 3.
                    ynum_tmp = (int)(numsector / (double)xfl + .9999);
                    // If the rounded count already covers numsector, the grid becomes a single
                    // line of numsector cells.
                    if (numsector <= xfl)
                    {
                        xfl = numsector;
                        ynum_tmp = 1;
                    }
                }
                else
                {
                    ynum_tmp = (int)Math.Round(xnum, 0);
                    xfl = (int)(numsector / (double)ynum_tmp + .9999);
                    if (numsector <= ynum_tmp)
                    {
                        ynum_tmp = numsector;
                        xfl = 1;
                    }
                }

                // Row height; it equals the strip height used below because YSize is the envelope
                // height.
                var ylen = YSize / xfl;


                for (var i = 1; i < xfl + 1; i++)
                {
                    for (var j = 1; j < ynum_tmp + 1; j++)
                    {

                        var m_EnvelopeMPoly = new DMultiPolygon(new Extent(EnvelopeMPoly.Min.X, EnvelopeMPoly.Max.Y - i * (EnvelopeMPoly.Height / xfl), EnvelopeMPoly.Max.X, EnvelopeMPoly.Max.Y - (i - 1) * (EnvelopeMPoly.Height / xfl)), pPolygon.SpatRef);

                        var m_Polytemp1 = GeometryOperator.ComputeIntersection(
                            pPolygon,
                            m_EnvelopeMPoly,
                            checkMissingVertices: false).GetPolygonComponents();

                        if (m_Polytemp1 != null)
                        {
                            var e = m_Polytemp1.Extent;

                            // Columns are spaced over the width of the data within the row, not
                            // over the whole envelope, so cells follow the polygon's shape.
                            var XSize1 = e.Width / ynum_tmp;
                            // Cell centre: X is the data's Min.X plus (j - 0.5) column widths, and
                            // Y is Max.Y minus (i - 0.5) row heights.
                            var xpos = new DVector2() { X = m_Polytemp1.Extent.Min.X + (j * XSize1) - XSize1 / 2, Y = EnvelopeMPoly.Max.Y - i * (ylen) + ylen / 2 };

                            // The box starts as a square whose side is sectorSizeX.
                            var __xlen = correlatorProject.sectorSizeX;
                            var __ylen = __xlen;

                            // If the square is wider than the cell, the width shrinks to the cell
                            // and the height grows to keep the area, capped at the row height.
                            // With side 500, cell width 250 and row height 1000, the box becomes
                            // 250 by 1000. The else branch does the same when the box is too tall
                            // instead.
                            if (__xlen > XSize1)
                            {
                                var f = (__xlen * __xlen) / XSize1;
                                __xlen = XSize1;
                                __ylen = f;

                                if (__ylen > ylen)
                                {
                                    __ylen = ylen;
                                }
                            }
                            else if (__ylen > ylen)
                            {
                                var f = (__xlen * __ylen) / ylen;
                                __ylen = ylen;
                                __xlen = f;

                                if (__xlen > XSize1)
                                {
                                    __xlen = XSize1;
                                }
                            }


                            // The box is centred on the cell centre.
                            var box_env_new = new Extent((xpos.X - __xlen / 2), (xpos.Y - __ylen / 2), (xpos.X + __xlen / 2), (xpos.Y + __ylen / 2));

                            var m_Polytemp = GeometryOperator.ComputeIntersection(
                                pPolygon,
                                new DMultiPolygon(box_env_new, pPolygon.SpatRef),
                                checkMissingVertices: true).GetPolygonComponents();


                            if (m_Polytemp != null)
                            {
                                Sectors.Add(m_Polytemp);
                            }
                        }
                    }
                }

            }
            catch { }

            return Sectors;
        }
        #endregion


        #region create output shapefile
        /// <summary>
        /// Builds the output file name from the settings. With minOX 10, minOY 20, edges mode,
        /// numSectors 5 per 100 km², and sizes 100 and 200, the name is
        /// sectors_10_20_onEdge_5_per100sqkm_100_200.
        /// </summary>
        public static string GetSectorShapeFilePath(
            CorrelatorProject correlatorProject)
        {
            var sectorfilename = "sectors";

            sectorfilename = sectorfilename
                + "_" + correlatorProject.minOX
                + "_" + correlatorProject.minOY;


            if (!correlatorProject.equidistant)
                sectorfilename += "_onEdge";

            var numsectors = correlatorProject.numSectors.ToString();

            if (correlatorProject.numSectorsPer100km2)
            {
                numsectors += "_per100sqkm";
            }

            sectorfilename = sectorfilename
                + "_" + numsectors
                + "_" + correlatorProject.sectorSizeX
                + "_" + correlatorProject.sectorSizeY;

            // VectorFormat is appended exactly as given, so it must supply the extension together
            // with its separator.
            return Path.Combine(correlatorProject.outputFolder, sectorfilename + correlatorProject.VectorFormat);
        }

        /// <summary>
        /// Replaces the file with a new table, writes one feature per sector, closes the writer,
        /// and returns the file reopened for reading.
        /// </summary>
        public static FeatureTable CreateSectorShape(
            CorrelSectorBase[] correlatorSectors,
            string file,
            CorrelatorProject correlatorProject)
        {
            // The same spatial reference is passed as both source and destination.
            var creator = CreateEmptySectorShape(file, correlatorProject.spatialReference, correlatorProject.spatialReference);

            using (var el = creator.Edit(true))
            {
                foreach (var c in correlatorSectors)
                {
                    var nrow = creator.CreateAndAttachNewFeature();

                    // Master and slave attributes are written only for CorrelSector items. Other
                    // sector types get only SectorIx and geometry.
                    if (c is CorrelSector correlSector)
                    {
                        // A raster without a path is written as TempRaster in both the path column
                        // and the name column.
                        var __master = correlSector.master.Path ?? "TempRaster";
                        var _master = __master;

                        // Status below 2 makes the path relative to masterFolder, otherwise
                        // relative to slaveFolder. The step only runs when masterFolder is set;
                        // m_path and s_path keep the full path.
                        if (!string.IsNullOrEmpty(correlSector.master.Path) && !string.IsNullOrEmpty(correlatorProject.masterFolder))
                        {
                            _master = correlSector.m_status < 2
                             ? PathEx.RelativePathTo(correlatorProject.masterFolder, __master)
                             : PathEx.RelativePathTo(correlatorProject.slaveFolder, __master);
                        }

                        var __slave = correlSector.slave.Path ?? "TempRaster";
                        var _slave = __slave;

                        if (!string.IsNullOrEmpty(correlSector.slave.Path) && !string.IsNullOrEmpty(correlatorProject.masterFolder))
                        {
                            _slave = correlSector.s_status < 2
                             ? PathEx.RelativePathTo(correlatorProject.masterFolder, __slave)
                             : PathEx.RelativePathTo(correlatorProject.slaveFolder, __slave);
                        }

                        nrow["master"] = _master;
                        nrow["m_path"] = __master;
                        nrow["slave"] = _slave;
                        nrow["s_path"] = __slave;
                        nrow["m_band"] = correlSector.m_band;
                        nrow["s_band"] = correlSector.s_band;
                        nrow["OverlapIx"] = correlSector.OverlapIx;
                        nrow["m_uniqueN"] = correlSector.m_uniqueN;
                        nrow["s_uniqueN"] = correlSector.s_uniqueN;
                        nrow["m_status"] = correlSector.m_status;
                        nrow["s_status"] = correlSector.s_status;
                    }

                    nrow["SectorIx"] = c.SectorIx;
                    nrow.Geometry = c.polygon;
                }

            }

            // The creator is disposed only after the edit scope has closed, and only then is the
            // file reopened below.
            creator.Dispose();

            return FeatureTableHelpers.OpenFeatureTableLoader(file)
                .OpenExisting(ProcessInfo.NoDialog);
        }


        /// <summary>
        /// Deletes any existing file and creates an empty MultiPolygon table. Its twelve columns
        /// use the names that CreateSectorShape fills; text columns are limited to 254 characters.
        /// </summary>
        public static FeatureTable CreateEmptySectorShape(
            string file,
            ISpatRef srcSpatRef,
            ISpatRef destSpatRef)
        {
            // Deleting first means CreateNew always starts from an empty file.
            FileHelpers.DeleteShapeFile(file);

            var columns = new List<DataColumn>();
            columns.Add(DataTableHelpers.CreateColumn("SectorIx", typeof(int), null, true));
            columns.Add(DataTableHelpers.CreateColumn("OverlapIx", typeof(int), null, true));
            columns.Add(DataTableHelpers.CreateColumn("master", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("m_path", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("m_band", typeof(int), null, true));
            columns.Add(DataTableHelpers.CreateColumn("slave", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("s_path", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("s_band", typeof(int), null, true));
            columns.Add(DataTableHelpers.CreateColumn("m_uniqueN", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("s_uniqueN", typeof(string), null, true, 254));
            columns.Add(DataTableHelpers.CreateColumn("m_status", typeof(int), null, true));
            columns.Add(DataTableHelpers.CreateColumn("s_status", typeof(int), null, true));

            // Path.Combine with a single argument returns the path unchanged.
            var loader = FeatureTableLoader.CreateLoader(Path.Combine(file));
            return loader.CreateNew(GeometryType.MultiPolygon, false, columns, srcSpatRef, destSpatRef);
        }


        #endregion

    }
}
