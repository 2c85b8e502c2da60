/*
 * Builds a feature table of overlap polygons between pairs of extent features and writes it as
 * "overlaps" in the project's output folder. Each row whose status is below 2 is paired with each
 * row whose status is above 0. A pair is skipped for empty geometry, the same path, a shared
 * excluder, differing schema-derived names or an already recorded reverse pair. A feature is added
 * only when the pair's intersection clears the minimum sizes and yields polygon components.
 * Features are added between StartEditing and StopEditing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class OverlapCreator4
    {
        private readonly CorrelatorProject correlatorProject;

        public OverlapCreator4(CorrelatorProject correlatorProject)
        {
            this.correlatorProject = correlatorProject;
        }

        public FeatureTable CreateOverlaps(FeatureTable extents)
        {
            var newFile = "overlaps";
            int[,] dateBlockRem;

            try
            {
                // The schema result feeds createFileName, so two files count as partners only when
                // their derived names match; any schema error is rethrown with a prefix on its
                // message.
                dateBlockRem = MiscHelpers.checkNameSchema(correlatorProject.pairNameSchema);
            }
            catch (Exception e)
            {
                throw new Exception("Name Schema Error: " + e.Message);
            }

            // Holds each ordered (master, slave) file pair seen so far, so the reversed ordering
            // of a pair can be skipped later.
            var dupChecker = new List<Tuple<string, string>>();
            var overlaps = SectorCreator4.CreateEmptySectorShape(Path.Combine(correlatorProject.outputFolder, newFile + correlatorProject.VectorFormat), extents.SrcSpatRef, extents.DestSpatRef);
            overlaps.StartEditing();
            var ixc = 0;

            // A row with status 1 passes both filters and can act as either master or slave.
            foreach (FeatureRow ext1 in extents.GetFeatures("status < 2")) {
                if (ext1.Geometry == null) continue;
                if (ext1.Geometry.Extent.Height <= 0 || ext1.Geometry.Extent.Width <= 0) continue;
                var f1 = (string)ext1["file"];
                var re1 = (string)ext1["path"];
                var v1 = MiscHelpers.createFileName(Path.GetFileName(f1), dateBlockRem);
                var excl1 = ext1["excluder"].ToString();
                foreach (FeatureRow ext2 in extents.GetFeatures("status > 0")) {
                    if (ext2.Geometry == null) continue;
                    if (ext2.Geometry.Extent.Height <= 0 || ext2.Geometry.Extent.Width <= 0) continue;
                    var f2 = (string)ext2["file"];
                    var re2 = (string)ext2["path"];
                    var excl2 = ext2["excluder"].ToString();
                    var v2 = MiscHelpers.createFileName(Path.GetFileName(f2), dateBlockRem);
                    if (re1 == re2) continue;
                    // Rows with the same excluder value are never paired, but an empty excluder
                    // excludes nothing.
                    if (excl1 == excl2 && !string.IsNullOrEmpty(excl1)) continue;
                    if (correlatorProject.pairNameSchema.Length > 0 && v1 != v2) continue;
                    bool dup = false;
                    // The pair is recorded before the geometric tests, so B→A is skipped after A→B
                    // even if A→B produced no feature.
                    foreach (var o in dupChecker) {
                        if (f1 == o.Item2 && f2 == o.Item1) {
                            dup = true;
                            break;
                        }
                    }
                    if (dup) continue;
                    dupChecker.Add(new Tuple<string, string>(f1, f2));
                    Extent e1 = ext1.Geometry.Extent;
                    // Only the master extent is buffered for this rough bounding test; the exact
                    // test below buffers the slave geometry instead.
                    e1.Expand(correlatorProject.extentBuffer, correlatorProject.extentBuffer, false);
                    Extent e2 = ext2.Geometry.Extent;
                    Extent inter = Extent.Intersect(ref e1, ref e2);
                    if (inter.isEmpty) continue;
                    // With minOX 10, an intersection 10 wide is skipped because the test uses <=;
                    // a value of 0 turns the check off.
                    if (inter.Width <= correlatorProject.minOX && correlatorProject.minOX != 0) continue;
                    if (inter.Height <= correlatorProject.minOY && correlatorProject.minOY != 0) continue;
                    var _poly = GeometryOperator.ComputeBuffered(ext2.Geometry, correlatorProject.extentBuffer);
                    // The written geometry is the buffered slave clipped to the unbuffered master,
                    // not the extent intersection.
                    var poly = GeometryOperator.ComputeIntersection(_poly, ext1.Geometry);
                    var comp = DGeometry.GetPolygonComponents(poly);
                    if (comp == null) continue;
                    // Counts written features only, so OverlapIx runs from 1 with no gaps.
                    ixc++;

                    var r = overlaps.CreateAndAttachNewFeature();

                    r["master"] = ext1["file"];
                    r["m_path"] = ext1["path"];
                    r["slave"] = ext2["file"];
                    r["s_path"] = ext2["path"];
                    r["m_band"] = ext1["band"];
                    r["s_band"] = ext2["band"];
                    r["OverlapIx"] = ixc;
                    r["m_uniqueN"] = ext1["uniqueN"];
                    r["s_uniqueN"] = ext2["uniqueN"];
                    r["m_status"] = ext1["status"];
                    r["s_status"] = ext2["status"];
                    r.Geometry = comp;
                }
            }
            overlaps.StopEditing(ProcessInfo.NoDialog);

            return overlaps;
        }
    }
}
