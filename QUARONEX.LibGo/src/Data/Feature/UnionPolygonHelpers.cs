/*
 * Splits the area covered by a set of polygon features into the pieces formed by all their
 * boundary lines. Only features whose geometry is a DMultiPolygon are used. Their boundaries are
 * validated, turned into polylines and assembled into connected polygons, indexed by extent. Each
 * input is then tested against the candidate polygons whose extents overlap its own. With
 * duplicateInput, every input/piece overlap becomes a feature carrying the input's attributes.
 * Otherwise, every piece becomes one feature with a Count of the inputs overlapping it.
 */
using System.Data;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature;

public static class UnionPolygonHelpers
{
  public static FeatureTable ComputeUnionPolygons(ProcessInfo processInfo, FeatureTable inputFeatureTable, IEnumerable<FeatureRow> inputFeatures,
    bool cleanInputGeometries, string resultFile, bool duplicateInput, UniqueList<string> problems = null)
  {
    FeatureTable intersectionLinesTable;
    DataColumnMapping[] inputColMappings;
    DataColumn countColumn;

    // Duplicate mode copies the input's schema and keeps the column mappings for copying
    // attributes. The other mode builds a fresh polygon table with Count and Area columns and maps
    // Area to the polygon-area special column.
    if (duplicateInput)
    {
      intersectionLinesTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(inputFeatureTable, resultFile, GeometryType.Polygon, false, inputFeatureTable.SrcSpatRef,
        inputFeatureTable.DestSpatRef, null, ref problems, out inputColMappings, true);
      countColumn = null;
    }
    else
    {
      var specialColumnsNamesCreator = new SpecialColumns.SpecialColumnNamesCreator(SpecialColumns.SpecialColumnNamesDefaultsType.Undefined);
      specialColumnsNamesCreator[SpecialColumns.SpecialColumn.Polygon_Area] = "Area";
      intersectionLinesTable = FeatureTableLoader.CreateLoader(resultFile, null, null, specialColumnsNamesCreator.Create(), null, null, null).CreateNew(GeometryType.Polygon,
        false, new List<DataColumn> {DataTableHelpers.CreateColumn("Count", typeof(int)), DataTableHelpers.CreateColumn("Area", typeof(double))},
        inputFeatureTable.SrcSpatRef, inputFeatureTable.DestSpatRef);

      countColumn = intersectionLinesTable.Columns["Count"];
      inputColMappings = null;
    }

    using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Processing, ProgressStyle.Continuous))
    using (var inputGeometryGroups = new ProcessGeometriesGroups<ItemWithGeometry<FeatureRow>>())
    {
      ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> inputGeometries =
        inputGeometryGroups.Add(ProcessGeometriesHelper.CreateGroupFromFeatureEnumerable(inputFeatures.Where(f => (f.Geometry is DMultiPolygon)), false, true, true));
      
      // Cleaning adds the default validation and conversion to the lines-only check.
      var opCheckMode = cleanInputGeometries ? GeoOpCheckMode.LinesOnly | GeoOpCheckMode.DefaultValidateAndConvert : GeoOpCheckMode.LinesOnly;
      // The group must be finished and validated before its Items are read below.
      inputGeometryGroups.FinishAndValidate(processInfo, null, opCheckMode, SpatialIndexOptions.Default, inputFeatureTable.CoordinatePrecision.PointsIdenticalTol);
      
      ItemWithGeometry<FeatureRow>[] inputItemWithGeometriesArr = inputGeometries.Items;
      var allLines = new List<DPolyline>(inputItemWithGeometriesArr.Length);
      
      foreach (ItemWithGeometry<FeatureRow> inputItemWithGeometry in inputItemWithGeometriesArr)
      {
        DGeometry inputGeometry = inputItemWithGeometry.Geometry;
        if (inputGeometry != null)
          allLines.Add(inputGeometry.ToPolyline(false, false));
      }

      // Besides the polygons, this returns a spatial index of them, used below to find candidates
      // by extent.
      var connectedPolygons = LinesToPolygonsHelpers.GetConnectedPolygons(processInfo, allLines, false, out ExtentSpatialIndex<LinesToPolygonsHelpers.PolygonParts> polyPartsSpatIdx);

      intersectionLinesTable.StartEditing();
      var overlappingPolys = new UniqueList<LinesToPolygonsHelpers.PolygonParts>();
      
      // Each input advances progress by an equal share; with 4 inputs, each step adds 0.25.
      var pbCount = (1 / (double) inputItemWithGeometriesArr.Length);
      for (var i = 0; i < inputItemWithGeometriesArr.Length; i++)
      {
        FeatureRow inputFeature = inputItemWithGeometriesArr[i].Item;
        DGeometry inputGeometry = inputItemWithGeometriesArr[i].Geometry;
        if (inputGeometry != null)
        {
          polyPartsSpatIdx.GetOverlapping(inputGeometry.Extent, overlappingPolys);
          foreach (LinesToPolygonsHelpers.PolygonParts overlappingPolyPart in overlappingPolys)
          {
            // An extent match only makes a polygon a candidate; this test decides whether the
            // input really overlaps it.
            if (GeometryOperator.Overlaps(inputGeometry, overlappingPolyPart.FinalPolygon, GeoOpCheckMode.DefaultValidateOnly))
            {
              if (duplicateInput)
              {
                FeatureRow newFeature = intersectionLinesTable.CreateAndAttachNewFeature();
                FeatureTableHelpers.CopyAttributes(inputFeature, newFeature, inputColMappings, problems);
                newFeature.Geometry = overlappingPolyPart.FinalPolygon;
              }
              else
              {
                // Counts build up on the shared polygon objects and are written out only after
                // every input has been checked. For example, a piece overlapped by two inputs gets
                // Count 2.
                overlappingPolyPart.Count++;
              }
            }
          }
        }
        pb?.IncrementProgress(pbCount);
      }

      if (!duplicateInput)
      {
        foreach (LinesToPolygonsHelpers.PolygonParts resultGeometry in connectedPolygons)
        {
          // Count mode writes one feature per connected polygon, including any piece no input
          // overlaps, which keeps Count 0.
          FeatureRow newFeature = intersectionLinesTable.CreateAndAttachNewFeature();
          newFeature.Geometry = resultGeometry.FinalPolygon;
          newFeature[countColumn] = resultGeometry.Count;
        }
      }

      // Edits made since StartEditing are ended here, before the table is returned.
      intersectionLinesTable.StopEditing(ProcessInfo.NoDialog, true);
    }

    return intersectionLinesTable;
  }
}
