/*
 * Splits the reference features of a spatial index into numbered work units and then groups those
 * units into super units. ProcessUnits walks the index cells row by row from the top, alternating
 * direction. Each unseen feature joins the current unit together with every unseen feature that
 * overlaps it, directly or through a chain of overlaps. A unit closes once it holds enough
 * counting features, and after all cells are done each feature gets its unit and super unit ids
 * written back.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class RscCollectWus
    {
        private readonly ExtentSpatialIndex<RscReferenceFeature> spatialIndex;
        private readonly FeatureTable referenceShape;

        /// <summary>
        /// Target number of counting features per unit; replaced by wuSize2 once wuSizeCount units
        /// exist.
        /// </summary>
        private int wuSize;
        private readonly int wuSizeCount;
        private readonly int wuSize2;
        private readonly int suSize;

        /// <summary>
        /// Next unit id to give out; after ProcessUnits it is one past the last id used.
        /// </summary>
        public int LastWuId { get; private set; }
        public int LastSuId { get; private set; }

        /// <summary>
        /// Features already placed, so a feature found through several cells or overlaps is put in
        /// only one unit.
        /// </summary>
        private readonly UniqueList<RscReferenceFeature> processedFeatures = new UniqueList<RscReferenceFeature>();
        private readonly Dictionary<int, RscReferenceFeature[]> wus = new Dictionary<int, RscReferenceFeature[]>();
        private readonly List<RscReferenceFeature> currentWu = new List<RscReferenceFeature>();
        private readonly UniqueList<RscReferenceFeature> overlappingList = new UniqueList<RscReferenceFeature>();

        private int wuCounter = 0;

        private int suCounter = 0;

        public RscCollectWus(ExtentSpatialIndex<RscReferenceFeature> spatialIndex, FeatureTable referenceShape, int wuSize, int wuSizeCount, int wuSize2, int suSize, int startWuId = 1, int startSuId = 1)
        {
            this.spatialIndex = spatialIndex;
            this.referenceShape = referenceShape;
            this.wuSize = wuSize;
            this.wuSizeCount = wuSizeCount;
            this.wuSize2 = wuSize2;
            this.suSize = suSize;
            this.LastWuId = startWuId;
            this.LastSuId = startSuId;
        }

        public void ProcessUnits()
        {
            // Iteriere über Zeilen von oben
            for (int y = spatialIndex.CellCountY - 1; y >= 0; y--)
            {
                // Je nachdem ob Zeile gerade oder ungerade runter oder raufsortieren, damit Bereich ein zusammenhängendes Rechteck ist
                if ((y - spatialIndex.CellCountY + 1) % 2 == 0)
                {
                    // This row runs left to right when (y - CellCountY + 1) % 2 is 0, otherwise
                    // right to left: with 4 rows, y = 3 and 1 go left to right, y = 2 and 0 right
                    // to left.
                    for (int x = 0; x < spatialIndex.CellCountX; x++)
                    {
                        ProcessCell(new Index2(x, y));
                    }
                }
                else
                {
                    for (int x = spatialIndex.CellCountX - 1; x >= 0; x--)
                    {
                        ProcessCell(new Index2(x, y));
                    }
                }
            }
            // A last, partly filled unit is kept rather than dropped.
            if (currentWu.Count > 0)
            {
                ConsumeCurrent();
            }

            // All features of a unit get the current LastSuId, and the counter is checked only
            // after a whole unit, so a super unit never splits a unit: with suSize 5 and units of
            // 3 counting features, the first two share a super unit (counter 6) and the third
            // starts the next.
            foreach (var item in wus)
            {
                foreach (RscReferenceFeature rscReferenceFeature in item.Value)
                {
                    rscReferenceFeature.SetNewId(item.Key, LastSuId);
                    if (Counts(rscReferenceFeature))
                    {
                        suCounter++;
                    }
                }
                if (suCounter >= suSize)
                {
                    suCounter = 0;
                    LastSuId++;
                }
            }
        }

        private void ProcessCell(Index2 index)
        {
            List<RscReferenceFeature> cell = spatialIndex.GetCell(index);
            if (cell != null)
            {
                foreach (RscReferenceFeature rscReferenceFeature in cell)
                {
                    if (!processedFeatures.Contains(rscReferenceFeature))
                    {
                        AddFeature(rscReferenceFeature);
                        // The check runs only after the feature and its overlap chain are added,
                        // so a unit can exceed wuSize: at 2 of 3, a feature pulling in two
                        // counting overlaps closes the unit at 5.
                        if (wuCounter >= wuSize)
                        {
                            ConsumeCurrent();
                        }
                    }
                }
            }
        }

        private void ConsumeCurrent()
        {
            wus.Add(LastWuId, currentWu.ToArray());
            currentWu.Clear();
            wuCounter = 0;
            LastWuId++;
            // With wuSizeCount 2 the switch happens when the second unit closes; a wuSizeCount of
            // 0 never matches, since the count is at least 1 here.
            if (wus.Count == wuSizeCount)
            {
                wuSize = wuSize2;
            }
        }

        private void AddFeature(RscReferenceFeature referenceFeature)
        {
            // Marking before the recursion stops a feature from being added again through an
            // overlap that leads back to it.
            processedFeatures.Add(referenceFeature);
            currentWu.Add(referenceFeature);
            if (Counts(referenceFeature))
            {
                wuCounter++;
            }

            // The extent query only gives candidates; GeometryOperator.Overlaps then decides on
            // the actual geometries.
            spatialIndex.GetOverlapping(referenceFeature.Feature.Geometry.Extent, overlappingList);
            if (overlappingList.Count > 0)
            {
                // Nested AddFeature calls pass the same overlappingList to GetOverlapping, so the
                // loop runs over a snapshot taken here.
                foreach (RscReferenceFeature item in overlappingList.ToArray())
                {
                    if (!processedFeatures.Contains(item) && GeometryOperator.Overlaps(item.Feature.Geometry, referenceFeature.Feature.Geometry))
                    {
                        AddFeature(item);
                    }
                }
            }
        }

        private bool Counts(RscReferenceFeature referenceFeature)
        {
            // A feature counts unless its parcelout is 1 or its r_capi is 0; a missing column or a
            // null value never excludes it, and Convert.ToInt32 throws on values it cannot
            // convert.
            return (!referenceShape.Columns.Contains("parcelout") || referenceFeature.Feature.IsNull("parcelout") || Convert.ToInt32(referenceFeature.Feature["parcelout"]) != 1) &&
                (!referenceShape.Columns.Contains("r_capi") || referenceFeature.Feature.IsNull("r_capi") || Convert.ToInt32(referenceFeature.Feature["r_capi"]) != 0);
        }
    }
}
