/*
 * Supports interactive sketching on a map. Snapping helpers collect snap candidates from the
 * layers and trace routes between two points over a network of visible lines, which
 * CachedWorkLayer builds and keeps while the view stays the same. SketchStepManager records the
 * clicked steps, each with its snapped position and an optional traced LinePart, and turns them
 * into points or lines. Its static DetermineSketchStep picks the vertex, edge, intersection or
 * help-line snap for a click and asks the helper for a route. SnapElementsHelper shows the chosen
 * snap as graphic elements, and SnapPositions1D/2D hold the sorted coordinates that help-line
 * snapping searches. A WMS image cache and a holder of one layer's filter switches sit alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
namespace QUARONEX.LibViewer.Helpers;

/// <summary>
/// Snaps to and traces over the layers under the root layer, using the combined check states while
/// the multi-cursor is shown and the map control's own states otherwise.
/// </summary>
public class AllLayersSnappingHelper(MapViewerManager main, CachedWorkLayer? cachedWorkLayer = null) : SnappingHelper
{
	private readonly MapViewerManager main = main;

	/// <summary>
	/// Source of the traceable line network; when it is null, TraceLine always returns null.
	/// </summary>
	private readonly CachedWorkLayer? cachedWorkLayer = cachedWorkLayer;

	public override void AddSnapPositions(MapControl mapControl, DVector2 pos, double maxSnapDist, bool allowLineSnap, List<SnapPosition> snapPositions)
	{
		this.main.RootLayer.AddSnapPositions(this.main.ShowMultiCursor ? this.main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, maxSnapDist, allowLineSnap, snapPositions);
	}

	/// <summary>
	/// Returns null when tracing is off (no cache, or a max line count of zero or less), when
	/// fromPoint lies outside the current extent, or when the view holds more lines than the limit;
	/// the last two cases also show a message. Otherwise it returns the route FindShortestRoute
	/// finds on the cached work layer, using that layer's identical-point tolerance.
	/// </summary>
	public override DLine? TraceLine(MapControl mapControl, DVector2 fromPoint, DVector2 toPoint, bool zAware, List<DGeometry>? additionalTraceGeometries, Func<DVector2, double>? getHeightFunc)
	{
		int tracingMaxLineCount = mapControl.Main.FeatureEditingSettings.TracingMaxLineCount;
		if (this.cachedWorkLayer == null || tracingMaxLineCount <= 0)
		{
			return null;
		}
		// Only the start point is tested against the extent; toPoint is not.
		if (!mapControl.MapInfo.Extent.isPointInside(ref fromPoint))
		{
			mapControl.Main.ShowMessage(ResLibViewerStrings.TracingNotPossible_StartNotInExtent, 2000);
			return null;
		}
		ILayerCheckStateProvider layerCheckStates = mapControl.Main.ShowMultiCursor ? mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
		// The work layer is rebuilt only when the viewer, check states or extent change, or when
		// extra geometries are given; lineCount is filled even when null comes back, so the
		// message below can show it.
		BaseWorkLayerEditConstraint baseWorkLayerEditConstraint = this.cachedWorkLayer.GetWorkLayer(mapControl.Main, mapControl.MapInfo, layerCheckStates, additionalTraceGeometries, tracingMaxLineCount, out var lineCount);
		if (baseWorkLayerEditConstraint == null)
		{
			mapControl.Main.ShowMessage(string.Format(ResLibViewerStrings.TracingNotPossible_TooManyLines, lineCount, tracingMaxLineCount), 2000);
			return default(DLine);
		}
		return baseWorkLayerEditConstraint.FindShortestRoute(baseWorkLayerEditConstraint.Precision.PointsIdenticalTol, fromPoint, toPoint, zAware, getHeightFunc);
	}
}
/// <summary>
/// Snaps and traces on one feature layer only, and only while that layer's edit constraint is a
/// WorkLayerEditConstraint; with no layer or another kind of constraint, both methods do nothing.
/// </summary>
public class WorkLayerSnappingHelper : SnappingHelper
{
	private readonly FeatureLayer? featureLayer;

	public WorkLayerSnappingHelper(FeatureLayer? featureLayer)
	{
		this.featureLayer = featureLayer;
	}

	public override void AddSnapPositions(MapControl mapControl, DVector2 pos, double maxSnapDist, bool allowLineSnap, List<SnapPosition> snapPositions)
	{
		if (this.featureLayer?.FeatureEditConstraint is WorkLayerEditConstraint)
		{
			this.featureLayer.AddSnapPositions(mapControl.Main.ShowMultiCursor ? mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, maxSnapDist, allowLineSnap, snapPositions);
		}
	}

	public override DLine? TraceLine(MapControl mapControl, DVector2 fromPoint, DVector2 toPoint, bool zAware, List<DGeometry>? additionalTraceGeometries, Func<DVector2, double>? getHeightFunc)
	{
		WorkLayerEditConstraint? workLayerEditConstraint = this.featureLayer?.FeatureEditConstraint as WorkLayerEditConstraint;
		if (workLayerEditConstraint == null)
		{
			return null;
		}
		// Tracing also needs the layer to be fully checked in the active check states, which
		// AddSnapPositions does not test.
		bool isFullyChecked = (mapControl.Main.ShowMultiCursor ? mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates).IsFullyChecked(this.featureLayer);
		if (!isFullyChecked)
		{
			return null;
		}
		return workLayerEditConstraint.FindShortestRoute(workLayerEditConstraint.Precision.PointsIdenticalTol, fromPoint, toPoint, zAware, getHeightFunc);
	}
}
/// <summary>
/// Holds the steps of the sketch being drawn, in click order, together with the snap info for snaps
/// on the sketch itself and the work-layer cache used for tracing.
/// </summary>
public sealed class SketchStepManager
{
	public int StepCount => this.Steps.Count;

	public SketchStep this[int index]
	{
		get
		{
			return Steps[index];
		}
		set
		{
			Steps[index] = value;
		}
	}

	public List<SketchStep> Steps { get; } = new List<SketchStep>();


	public readonly SimpleSnapInfo SketchSnapInfo = new SimpleSnapInfo(ResLibViewerStrings.Sketch);

	/// <summary>
	/// Trace network for the current sketch; it is dropped by Clear and when a new sketch starts.
	/// </summary>
	public readonly CachedWorkLayer CachedWorkLayer = new CachedWorkLayer();

	public void AddStep(SketchStep step)
	{
		// An empty list means a new sketch starts, so the trace network of any earlier sketch is
		// discarded before the first step goes in.
		if (this.Steps.Count == 0)
		{
			this.CachedWorkLayer.Clear();
		}
		this.Steps.Add(step);
	}

	/// <summary>
	/// Returns false on an empty sketch. The cache is kept, so undoing steps does not force the
	/// trace network to be rebuilt.
	/// </summary>
	public bool RemoveLastStep()
	{
		if (this.Steps.Count > 0)
		{
			this.Steps.RemoveAt(this.Steps.Count - 1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only each step's snapped position is used and traced LineParts are ignored, so n steps give
	/// n points.
	/// </summary>
	public DMultiPoint ConstructMultiPoint(ISpatRef spatRef, bool zAware)
	{
		List<DVector3> list = new List<DVector3>();
		foreach (SketchStep step in this.Steps)
		{
			list.Add(step.BestSnapPosition);
		}
		return new DMultiPoint(list, spatRef, zAware);
	}

	public void Clear()
	{
		this.Steps.Clear();
		this.CachedWorkLayer.Clear();
	}

	/// <summary>
	/// Reverses the step order and moves each traced part, reversed, onto the step that now comes
	/// before it. Example: A, B (part A→B), C (part B→C) becomes C (no part), B (part C→B), A (part
	/// B→A).
	/// </summary>
	public void Reverse()
	{
		if (this.Steps.Count > 0)
		{
			List<SketchStep> list = new List<SketchStep>(this.Steps.Count);
			DLine? dLine = null;
			for (int index = this.Steps.Count - 1; index >= 0; index--)
			{
				SketchStep sketchStep = this.Steps[index];
				// dLine holds the reversed part of the step visited just before, which is the step
				// that followed this one in the old order.
				list.Add(new SketchStep(sketchStep.BestSnapPosition, sketchStep.SnapPositions, dLine, sketchStep.SketchSource));
				dLine = sketchStep.LinePart?.CreateReversedLine();
			}
			this.Steps.Clear();
			this.Steps.AddRange(list);
		}
	}

	/// <summary>
	/// The line through the steps, following each step's traced LinePart where it has one; with
	/// closed the first point is repeated at the end (three clicks give four points). Null with
	/// fewer than two points.
	/// </summary>
	public DLine? ConstructLine(bool closed, ISpatRef spatRef, bool zAware)
	{
		List<DVector3> points = new List<DVector3>();
		foreach (SketchStep step in this.Steps)
		{
			if (step.LinePart != null)
			{
				// The part starts at the previous step's position, which is already in the list.
				int first = points.Count > 0 ? 1 : 0;
				for (int i = first; i < step.LinePart.PointCount; i++)
					points.Add(step.LinePart.getV3(i));
			}
			else
			{
				points.Add(step.BestSnapPosition);
			}
		}
		if (points.Count < 2)
			return null;
		if (closed)
			points.Add(points[0]);
		return new DLine(points, spatRef, zAware);
	}

	/// <summary>
	/// Adds only a step's key points: both ends of its traced part, or else its own position. Its
	/// own position is skipped when the next step has a traced part, because that part's start
	/// point already covers it.
	/// </summary>
	private static void AddMainPoints(List<DVector3> points, SketchStep current, SketchStep? next)
	{
		if (current.LinePart != null)
		{
			points.Add(current.LinePart.StartPoint3D);
			points.Add(current.LinePart.EndPoint3D);
		}
		else if (next?.LinePart == null)
		{
			points.Add(current.BestSnapPosition);
		}
	}

	/// <summary>
	/// The step a click (or a mouse move preview) at point makes: the position snaps to the nearest
	/// vertex (before any edge or intersection) of the snappable layers, of the sketch itself (with
	/// snapToSketch) and of additionalSnapGeometries within the snap distance, else to the help
	/// lines through the vertices in view (with helpLinesFromSketch also through the sketch's own
	/// steps). With tracing, a snap on a traceable geometry after a step on one is reached along
	/// the route the snapping helper traces; that route becomes the step's LinePart.
	/// </summary>
	public static SketchStep DetermineSketchStep(MapControl mapControl, DVector3 point, List<SketchStep> steps, ISnapInfo sketchSnapInfo, bool tracing,
		bool snapToSketch, bool vertexSnap, bool edgeSnap, bool intersectionSnap, bool xHelpLineSnap, bool yHelpLineSnap, bool helpLinesFromSketch,
		List<DGeometry>? additionalSnapGeometries, bool zAware, Func<DVector2, double> getHeightFunc,
		out List<SnapPosition> snapPositions, out ISnapInfo? bestSnapInfo, out Snapped bestSnapped, out double? helpLineSnapX, out double? helpLineSnapY,
		SnappingHelper? snappingHelper = null)
	{
		MapViewerManager main = mapControl.Main;
		// The default helper has no work-layer cache, so its TraceLine returns null and no route
		// is traced unless a helper with a cache is passed in.
		snappingHelper ??= new AllLayersSnappingHelper(main);
		// Snap distance in map units, for example 10 pixels at a cell size of 0.5 give 5.
		double maxSnapDist = main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;
		DVector2 pos = point.getVec2();
		snapPositions = new List<SnapPosition>();
		bestSnapInfo = null;
		bestSnapped = Snapped.None;
		helpLineSnapX = null;
		helpLineSnapY = null;

		DGeometry? sketchGeometry = null;
		if (steps.Count > 0)
		{
			var sketchPoints = new List<DVector3>(steps.Count);
			foreach (SketchStep step in steps)
			{
				sketchPoints.Add(step.BestSnapPosition);
			}
			// The sketch so far as one geometry: a line through the step positions, or a point
			// when there is only one step. Traced parts are not included.
			sketchGeometry = sketchPoints.Count > 1 ? new DLine(sketchPoints, main.SpatialReference, zAware) : new DPoint(sketchPoints[0], main.SpatialReference, zAware);
		}

		SnapPosition? best = null;
		DVector2 snapPos = pos;
		if (vertexSnap || edgeSnap)
		{
			// Line candidates are also requested when only intersection snapping needs them,
			// because intersections are computed from pairs of line snaps. This whole block runs
			// only with vertex or edge snapping on.
			snappingHelper.AddSnapPositions(mapControl, pos, maxSnapDist, edgeSnap || intersectionSnap, snapPositions);
			if (snapToSketch)
			{
				sketchGeometry?.AddSnapPositions(pos, maxSnapDist, edgeSnap || intersectionSnap, false, sketchSnapInfo, snapPositions);
			}
			if (additionalSnapGeometries != null)
			{
				foreach (DGeometry geometry in additionalSnapGeometries)
				{
					geometry.AddSnapPositions(pos, maxSnapDist, edgeSnap || intersectionSnap, false, sketchSnapInfo, snapPositions);
				}
			}
			// Candidates farther than maxSnapDist, or of a kind that is switched off, are skipped.
			// Any vertex beats any edge whatever the distance; within one kind the nearer
			// candidate wins, and the first one wins a tie. Example with maxSnapDist 5: an edge at
			// 1 and a vertex at 4 give the vertex.
			foreach (SnapPosition candidate in snapPositions)
			{
				bool isVertex = (candidate.Snapped & Snapped.VertexSnap) != 0;
				if (candidate.Distance > maxSnapDist || (isVertex ? !vertexSnap : !edgeSnap))
				{
					continue;
				}
				bool bestIsVertex = best != null && (best.Snapped & Snapped.VertexSnap) != 0;
				if (best == null || (isVertex && !bestIsVertex) || (isVertex == bestIsVertex && candidate.Distance < best.Distance))
				{
					best = candidate;
				}
			}
			if (best != null)
			{
				snapPos = best.Position;
				bestSnapInfo = best.SnapInfo;
				bestSnapped = best.Snapped;
			}
			// Two edges crossing near the cursor give an intersection snap, which beats a plain edge
			// snap but not a vertex.
			if (intersectionSnap && (best == null || (best.Snapped & Snapped.VertexSnap) == 0))
			{
				double bestDist = double.MaxValue;
				// Only pairs of plain LineSnap candidates whose segments can be read are
				// intersected. The crossing nearest the cursor within maxSnapDist wins and takes
				// the snap info of the first candidate of the pair. best keeps its earlier value,
				// and the tracing test below still uses it.
				for (int i = 0; i < snapPositions.Count; i++)
				{
					for (int j = i + 1; j < snapPositions.Count; j++)
					{
						if (snapPositions[i].Snapped == Snapped.LineSnap && snapPositions[j].Snapped == Snapped.LineSnap &&
							TryGetSegment(snapPositions[i], out DVector2 a, out DVector2 c) && TryGetSegment(snapPositions[j], out DVector2 b, out DVector2 d) &&
							GeometryHelpers.LineSegmentIntersect(a, c, b, d, main.SpatialReference?.CoordinatePrecision ?? CoordinatePrecision.DefaultUnknownPrecision, out DVector2 isec))
						{
							double dist = (isec - pos).Length();
							if (dist <= maxSnapDist && dist < bestDist)
							{
								bestDist = dist;
								snapPos = isec;
								bestSnapInfo = snapPositions[i].SnapInfo;
								bestSnapped = Snapped.Intersection;
							}
						}
					}
				}
			}
		}

		// Help lines are tried only when nothing has snapped. They are a vertical and a horizontal
		// line through each vertex that lies inside the current extent.
		if (bestSnapped == Snapped.None && (xHelpLineSnap || yHelpLineSnap))
		{
			Extent extent = mapControl.MapInfo.Extent;
			var vertices = new List<SnapPosition>();
			// Uses the larger extent side as the search radius and asks for vertices only (no line
			// snaps); the positions found outside the extent are then dropped.
			snappingHelper.AddSnapPositions(mapControl, pos, Math.Max(extent.Width, extent.Height), false, vertices);
			var helpLines = new SnapPositions2D();
			foreach (SnapPosition vertex in vertices)
			{
				if (extent.isPointInside(vertex.Position))
				{
					helpLines.AddSnap(vertex.Position);
				}
			}
			if (helpLinesFromSketch)
			{
				foreach (SketchStep step in steps)
				{
					helpLines.AddSnap(step.BestSnapPosition.getVec2());
				}
			}
			// Each axis snaps on its own to the nearest help-line coordinate closer than
			// maxSnapDist. Either, both or neither axis may hit, and an axis without a hit keeps
			// the cursor value.
			helpLineSnapX = xHelpLineSnap ? helpLines.XSnaps.TryToSnap(pos.X, 0, maxSnapDist, out _, out _) : null;
			helpLineSnapY = yHelpLineSnap ? helpLines.YSnaps.TryToSnap(pos.Y, 0, maxSnapDist, out _, out _) : null;
			if (helpLineSnapX.HasValue || helpLineSnapY.HasValue)
			{
				snapPos = new DVector2(helpLineSnapX ?? pos.X, helpLineSnapY ?? pos.Y);
				bestSnapped = Snapped.HelpLineSnap;
			}
		}

		// An unsnapped click keeps its own Z. A snapped one takes the height at the snap position
		// when zAware, and 0 otherwise.
		double z = bestSnapped == Snapped.None ? point.Z : (zAware ? getHeightFunc(snapPos) : 0d);
		var snapped = new DVector3(snapPos, z);

		// A route is traced only between two snaps on traceable geometries.
		DLine? linePart = null;
		// The previous step qualifies if any of its candidates allowed tracing, not only the one
		// it snapped to. The route runs from the previous step's position to snapPos; when it
		// comes back null, the step has no LinePart.
		if (tracing && best != null && best.AllowTracing && bestSnapped != Snapped.HelpLineSnap && steps.Count > 0 && steps[^1].SnapPositions.Exists(p => p.AllowTracing))
		{
			linePart = snappingHelper.TraceLine(mapControl, steps[^1].BestSnapPosition.getVec2(), snapPos, zAware, additionalSnapGeometries, getHeightFunc);
		}
		return new SketchStep(snapped, snapPositions, linePart, SketchSource.Viewer2D);
	}

	/// <summary>
	/// The segment a line snap lies on, for geometries made of point lists.
	/// </summary>
	private static bool TryGetSegment(SnapPosition snapPosition, out DVector2 start, out DVector2 end)
	{
		// SegmentId is the index of the segment's start point, so a following point must exist:
		// with 4 points, ids 0 to 2 are valid.
		if (snapPosition.Geometry is DPointCollection collection && snapPosition.SegmentId >= 0 && snapPosition.SegmentId + 1 < collection.Points.Length)
		{
			start = collection.Points[snapPosition.SegmentId];
			end = collection.Points[snapPosition.SegmentId + 1];
			return true;
		}
		start = end = default;
		return false;
	}

	public DVector3 GetLastPosition()
	{
		// Throws on an empty sketch.
		return this.Steps[this.Steps.Count - 1].BestSnapPosition;
	}

	/// <summary>
	/// Position of the step before the last one; at least two steps are needed.
	/// </summary>
	public DVector3 GetSecondLastPosition()
	{
		SketchStep sketchStep = this.Steps[^1];
		if (sketchStep.LinePart is DPointCollection dPointCollection)
		{
			int index = sketchStep.LinePart!.PointCount - 2;
			_ = dPointCollection.getV3(index);
		}
		return this.Steps[this.Steps.Count - 2].BestSnapPosition;
	}
}
/// <summary>
/// Caches the trace network built for one viewer, view extent and set of check states, together
/// with the temporary feature table that holds it.
/// </summary>
public class CachedWorkLayer
{
	private MapViewerManager? main;

	public Extent Extent;

	/// <summary>
	/// Compared by reference, so a different provider object forces a rebuild even if its states
	/// are the same.
	/// </summary>
	public ILayerCheckStateProvider? CheckStates;

	/// <summary>
	/// Line count of the last build. It is returned again on a cache hit, including when that build
	/// was over the limit.
	/// </summary>
	private int lineCount;

	public FeatureTable? FeatureTable;

	public BaseWorkLayerEditConstraint? WorkLayerContraint;

	/// <summary>
	/// The work layer of the lines traceable in the view plus those of additionalTraceGeometries, kept while the
	/// extent and check states stay the same (rebuilt whenever additional geometries are given). Null when there
	/// are more than maxLineCount lines; lineCount tells how many there are.
	/// </summary>
	public BaseWorkLayerEditConstraint? GetWorkLayer(MapViewerManager main, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, ILayerCheckStateProvider checkStates,
		List<DGeometry>? additionalTraceGeometries, int maxLineCount, out int lineCount)
	{
		// Extra trace geometries always force a rebuild, because they are not stored in the cache.
		if (this.main == main && this.CheckStates == checkStates && this.Extent.Equals(mapInfo.Extent) && additionalTraceGeometries == null)
		{
			lineCount = this.lineCount;
			return this.WorkLayerContraint;
		}
		// Disposes the previous feature table before building anew.
		this.Clear();
		var lines = new List<DPolyline>();
		main.RootLayer.AddTraceLines(checkStates, mapInfo, lines);
		if (additionalTraceGeometries != null)
		{
			foreach (DGeometry geometry in additionalTraceGeometries)
			{
				if (geometry is DPolyline polyline)
					lines.Add(polyline);
				else if (geometry is DLine line)
					lines.Add(new DPolyline(line));
			}
		}
		// Each polyline adds the number of its parts: polylines of 3 and 2 lines give 5.
		lineCount = 0;
		foreach (DPolyline polyline in lines)
		{
			lineCount += polyline.Lines.Length;
		}
		// The cache key is stored before the limit test, so an over-limit view is remembered too.
		// Later calls for the same view then return null with the same count, without collecting
		// the lines again.
		this.main = main;
		this.Extent = mapInfo.Extent;
		this.CheckStates = checkStates;
		this.lineCount = lineCount;
		if (lineCount > maxLineCount)
		{
			return null;
		}
		// The lines go into a new temporary polyline table opened for editing; the cache owns it
		// and disposes it on Clear.
		this.FeatureTable = new TempFeatureTableLoader(GeometryType.Polyline, false, main.SpatialReference).OpenExisting(ProcessInfo.NoDialog, main.SpatialReference, null, null);
		this.FeatureTable.StartEditing();
		this.WorkLayerContraint = new BaseWorkLayerEditConstraint(this.FeatureTable);
		this.WorkLayerContraint.FillLines(ProcessInfo.NoDialog, lines, true);
		return this.WorkLayerContraint;
	}

	public void Clear()
	{
		// Does nothing until a work layer has been requested, because main is set only then.
		if (this.main != null)
		{
			this.FeatureTable?.Dispose();
			this.main = null;
			this.Extent = default(Extent);
			this.CheckStates = null;
			this.lineCount = 0;
			this.FeatureTable = null;
			this.WorkLayerContraint = null;
		}
	}
}
/// <summary>
/// Owns the five graphic elements that show the current snap: the snapped point, its hint label, an
/// intersection marker, and the vertical and horizontal help lines. AddElements and RemoveElements
/// register them with the viewer; the Update and Reset methods only change their geometry,
/// symbology and text.
/// </summary>
public class SnapElementsHelper
{
	private readonly ShapeElement snapElement;

	private readonly LabelElement labelElement;

	private readonly ShapeElement intersectionElement;

	private readonly ShapeElement xLineSnapElement;

	private readonly ShapeElement yLineSnapElement;

	private readonly MapViewerManager main;

	public SnapElementsHelper(MapViewerManager main)
	{
		this.main = main;
		this.snapElement = new ShapeElement("Snapping Element", null, this.main.FeatureEditingSettings.VertexSnapSymbology);
		this.labelElement = new LabelElement("Snapping Element Label", null, null, this.main.FeatureEditingSettings.SnapHintLabelSymbology);
		this.intersectionElement = new ShapeElement("Intersection Element", null, this.main.FeatureEditingSettings.IntersectionSnapSymbology);
		this.xLineSnapElement = new ShapeElement("xLineSnapElement", null, this.main.FeatureEditingSettings.HelpLineSnapSymbology);
		this.yLineSnapElement = new ShapeElement("yLineSnapElement", null, this.main.FeatureEditingSettings.HelpLineSnapSymbology);
	}

	public void AddElements()
	{
		this.main.GraphicElements.Add(this.xLineSnapElement);
		this.main.GraphicElements.Add(this.yLineSnapElement);
		this.main.GraphicElements.Add(this.snapElement);
		this.main.GraphicElements.Add(this.labelElement);
		this.main.GraphicElements.Add(this.intersectionElement);
	}

	public void RemoveElements()
	{
		this.main.GraphicElements.Remove(this.snapElement);
		this.main.GraphicElements.Remove(this.labelElement);
		this.main.GraphicElements.Remove(this.xLineSnapElement);
		this.main.GraphicElements.Remove(this.yLineSnapElement);
		this.main.GraphicElements.Remove(this.intersectionElement);
	}

	public void ResetSnap()
	{
		this.ResetPointSnap();
		this.ResetLineSnap();
	}

	public void ResetPointSnap()
	{
		this.snapElement.geometry = null;
		this.labelElement.point = null;
		this.intersectionElement.geometry = null;
	}

	public void ResetLineSnap()
	{
		this.xLineSnapElement.geometry = null;
		this.yLineSnapElement.geometry = null;
	}

	public void UpdateSnap(MapControl mapControl, ISnapInfo? snapInfo, Snapped snapped, DVector2 snapPos, double? helpLineSnapX, double? helpLineSnapY)
	{
		this.UpdatePointSnap(mapControl, snapInfo, snapped, snapPos);
		this.UpdateLineSnap(mapControl, helpLineSnapX, helpLineSnapY);
	}

	/// <summary>
	/// Vertex and line snaps draw the point with their own symbology and clear the intersection
	/// marker. Intersections, alone or combined with the vertex flag, put one shared point on both
	/// elements. Any other value, such as a help-line snap, clears both.
	/// </summary>
	public void UpdatePointSnap(MapControl mapControl, ISnapInfo? snapInfo, Snapped snapped, DVector2 snapPos)
	{
		switch (snapped)
		{
			case Snapped.VertexSnap:
				this.snapElement.Symbology = this.main.FeatureEditingSettings.VertexSnapSymbology;
				this.snapElement.geometry = new DPoint(snapPos, this.main.SpatialReference);
				this.intersectionElement.geometry = null;
				break;
			case Snapped.LineSnap:
				this.snapElement.Symbology = this.main.FeatureEditingSettings.LineSnapSymbology;
				this.snapElement.geometry = new DPoint(snapPos, this.main.SpatialReference);
				this.intersectionElement.geometry = null;
				break;
			case Snapped.Intersection:
				this.snapElement.Symbology = this.main.FeatureEditingSettings.LineSnapSymbology;
				this.intersectionElement.geometry = (this.snapElement.geometry = new DPoint(snapPos, this.main.SpatialReference));
				break;
			case Snapped.VertexSnap | Snapped.Intersection:
				this.snapElement.Symbology = this.main.FeatureEditingSettings.VertexSnapSymbology;
				this.intersectionElement.geometry = (this.snapElement.geometry = new DPoint(snapPos, this.main.SpatialReference));
				break;
			default:
				this.snapElement.geometry = null;
				this.intersectionElement.geometry = null;
				break;
		}
		// Without snap info, or with the hint setting off, the label's point and text are both
		// cleared. When there is no snap point, the label point becomes null and the text is left
		// unchanged.
		if (snapInfo != null && this.main.FeatureEditingSettings.ShowSnapHintLabel)
		{
			this.labelElement.point = this.snapElement.geometry as DPoint;
			if (this.labelElement.point != null)
			{
				this.labelElement.Text = snapInfo.GetSnapLabelText(snapped);
			}
		}
		else
		{
			this.labelElement.point = null;
			this.labelElement.Text = null;
		}
	}

	/// <summary>
	/// Each help line spans the full current extent: x gives a vertical line from the extent's min
	/// Y to its max Y, and y gives a horizontal line from min X to max X. A null value clears that
	/// line.
	/// </summary>
	public void UpdateLineSnap(MapControl mapControl, double? snapXPos, double? snapYPos)
	{
		if (snapXPos.HasValue)
		{
			this.xLineSnapElement.geometry = new DLine(ImmutableArray.Create(new DVector2(snapXPos.Value, mapControl.MapInfo.Extent.Min.Y), new DVector2(snapXPos.Value, mapControl.MapInfo.Extent.Max.Y)), mapControl.Main.SpatialReference);
		}
		else
		{
			this.xLineSnapElement.geometry = null;
		}
		if (snapYPos.HasValue)
		{
			this.yLineSnapElement.geometry = new DLine(ImmutableArray.Create(new DVector2(mapControl.MapInfo.Extent.Min.X, snapYPos.Value), new DVector2(mapControl.MapInfo.Extent.Max.X, snapYPos.Value)), mapControl.Main.SpatialReference);
		}
		else
		{
			this.yLineSnapElement.geometry = null;
		}
	}
}
///<summary>Sammlung von eindimensionalen Snapping-Positionen.</summary>
public class SnapPositions1D : IEnumerable<double>, IEnumerable
{
	/// <summary>
	/// True while sortedAndCleaned holds the current sorted positions without repeats and
	/// snapPositions is empty.
	/// </summary>
	private bool sorted;

	/// <summary>
	/// Unsorted input list, which also holds the sentinels until the first sort.
	/// </summary>
	private List<double> snapPositions = new List<double>();

	private List<double> sortedAndCleaned = new List<double>();

	public SnapPositions1D()
	{
		this.Clear();
	}

	///<summary>Snap-Positionsliste leeren. Die beiden festen Snap-Positionen double.MinValue und double.MaxValue bleiben jedoch erhalten.</summary>
	public void Clear()
	{
		this.sorted = false;
		this.sortedAndCleaned.Clear();
		// Setting the capacity to 2 releases the memory of an earlier large list.
		this.sortedAndCleaned.Capacity = 2;
		this.snapPositions.Clear();
		this.snapPositions.Capacity = 2;
		// The two sentinels ensure the binary search in TryToSnap always has a neighbour on both
		// sides, so index searchIndex and searchIndex - 1 stay in range.
		this.snapPositions.Add(double.MinValue);
		this.snapPositions.Add(double.MaxValue);
	}

	///<summary>Snap Position zur Liste hinzufügen.</summary>
	public void AddSnapPosition(double pos)
	{
		// After a sort, the sorted list becomes the input list again and the emptied list becomes
		// the target. New positions thus join those already sorted, and the next sort rebuilds
		// from all of them, sentinels included.
		if (this.sorted)
		{
			MiscHelpers.Swap(ref this.snapPositions, ref this.sortedAndCleaned);
			this.sorted = false;
		}
		this.snapPositions.Add(pos);
	}

	///<summary>Snap-Positionsliste mit positionBase + positionOffset für jede der positionsBase abgleichen und die
	///Snap-Positionen ermitteln, die innerhalb von maxSnapDist liegen. Bei mehreren einschlägigen Snap-Positionen, wird die
	///am naheliegendsten Position aus der Liste genommen. Es wird entweder die genommene Snap Position zurück
	///gegeben oder null, wenn keine passende gefunden wurde.
	///snapDist gibt die Entfernung im Snap-Fall vom positionsBase an, snapOffset den mit diesem Snap verbundenen
	///Positionsoffset. Im Fall eines nicht erfolgten Snap-Falls ist die Rückgabe null, snapDist = double.MaxValue und snapOffset
	///gleich positionOffset.</summary>
	public double? TryToSnap(IEnumerable<double> positionsBase, double positionOffset, double maxSnapDist, out double snapDist, out double snapOffset)
	{
		snapDist = double.MaxValue;
		snapOffset = positionOffset;
		double? result = null;
		foreach (double item in positionsBase)
		{
			double? snapPosition = this.TryToSnap(item, positionOffset, maxSnapDist, out var snapDist2, out var snapOffset2);
			// Keeps the hit with the smallest distance over all bases; on equal distances the
			// earlier base wins.
			if (snapPosition.HasValue && snapDist2 < snapDist)
			{
				snapDist = snapDist2;
				snapOffset = snapOffset2;
				result = snapPosition;
			}
		}
		return result;
	}

	private void SortListIfNeeded()
	{
		if (!this.sorted)
		{
			// Sorting and then dropping each value equal to the one before leaves one copy of each
			// value, for example 5, 3, 5 give 3, 5 between the sentinels.
			this.snapPositions.Sort();
			double previous = double.MaxValue;
			foreach (double snapPosition in this.snapPositions)
			{
				if (snapPosition != previous)
				{
					this.sortedAndCleaned.Add(snapPosition);
					previous = snapPosition;
				}
			}
			// The input list is emptied so that AddSnapPosition can swap the two lists back.
			this.snapPositions.Clear();
			this.snapPositions.Capacity = 2;
			this.sorted = true;
		}
	}

	///<summary>Snap-Positionsliste mit positionBase + positionOffset abgleichen und die nächstliegende
	///Snap-Position innerhalb von maxSnapDist ermitteln. Es wird entweder die genommene
	///Snap Position zurück gegeben oder null, wenn keine passende gefunden wurde.
	///snapDist gibt die Entfernung im Snap-Fall vom positionsBase an, snapOffset den mit diesem Snap verbundenen
	///Positionsoffset. Im Fall eines nicht erfolgten Snap-Falls ist die Rückgabe null, snapDist = double.MaxValue und snapOffset
	///gleich positionOffset.</summary>
	public double? TryToSnap(double positionBase, double positionOffset, double maxSnapDist, out double snapDist, out double snapOffset)
	{
		this.SortListIfNeeded();
		double position = positionBase + positionOffset;
		int searchIndex = this.sortedAndCleaned.BinarySearch(position);
		// An exact hit snaps with distance 0.
		if (searchIndex >= 0)
		{
			snapDist = 0.0;
			snapOffset = positionOffset;
			return this.sortedAndCleaned[searchIndex];
		}
		// Example with positions 10 and 20 (list Min, 10, 20, Max), base 14, offset 0 and
		// maxSnapDist 5. BinarySearch gives ~2; distToLarger is 6 and distToSmaller is 4, so 10
		// comes back with snapDist 4 and snapOffset -4.
		searchIndex = ~searchIndex;
		// distToLarger is the distance to the next larger position and distToSmaller to the next smaller one; on a
		// tie the smaller neighbour is taken.
		double distToLarger = this.sortedAndCleaned[searchIndex] - position;
		double distToSmaller = position - this.sortedAndCleaned[searchIndex - 1];
		if (distToLarger < distToSmaller)
		{
			// The distance must be strictly below maxSnapDist.
			if (distToLarger < maxSnapDist)
			{
				snapOffset = positionOffset + distToLarger;
				snapDist = distToLarger;
				return this.sortedAndCleaned[searchIndex];
			}
		}
		else if (distToSmaller < maxSnapDist)
		{
			snapOffset = positionOffset - distToSmaller;
			snapDist = distToSmaller;
			return this.sortedAndCleaned[searchIndex - 1];
		}
		snapOffset = positionOffset;
		snapDist = double.MaxValue;
		return null;
	}

	public IEnumerator<double> GetEnumerator()
	{
		this.SortListIfNeeded();
		// Yields the real positions in ascending order and skips the two sentinels at the ends.
		int lastIndex = this.sortedAndCleaned.Count - 2;
		for (int i = 1; i <= lastIndex; i++)
		{
			yield return this.sortedAndCleaned[i];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
///<summary>Sammlung von zweidimensionalen Snapping-Positionen.</summary>
public class SnapPositions2D
{
	public readonly SnapPositions1D XSnaps = new SnapPositions1D();

	public readonly SnapPositions1D YSnaps = new SnapPositions1D();

	/// <summary>
	/// Adds one position to each axis, meaning a vertical and a horizontal help line through pos.
	/// </summary>
	public void AddSnap(DVector2 pos)
	{
		this.XSnaps.AddSnapPosition(pos.X);
		this.YSnaps.AddSnapPosition(pos.Y);
	}

	public void AddSnap(QUARONEX.LibGo.Vector.Extent extent)
	{
		// An empty extent adds nothing, and a max equal to its min adds no second position on that
		// axis.
		if (!extent.isEmpty)
		{
			this.XSnaps.AddSnapPosition(extent.Min.X);
			this.YSnaps.AddSnapPosition(extent.Min.Y);
			if (extent.Max.X > extent.Min.X)
			{
				this.XSnaps.AddSnapPosition(extent.Max.X);
			}
			if (extent.Max.Y > extent.Min.Y)
			{
				this.YSnaps.AddSnapPosition(extent.Max.Y);
			}
		}
	}

	public void TryToSnap(IEnumerable<double> xPos, IEnumerable<double> yPos, DVector2 offset, double maxSnapDist, out DVector2 snapOffset, out double? snapPositionX, out double? snapPositionY)
	{
		double snapDistX;
		// Each axis snaps independently. The distances are not passed out, and snapOffset receives
		// each axis's offset moved by that axis's snap.
		snapPositionX = this.XSnaps.TryToSnap(xPos, offset.X, maxSnapDist, out snapDistX, out snapOffset.X);
		double snapDistY;
		snapPositionY = this.YSnaps.TryToSnap(yPos, offset.Y, maxSnapDist, out snapDistY, out snapOffset.Y);
	}
}
/// <summary>
/// Keeps the last image fetched from one WMS service for one spatial reference.
/// </summary>
public class WmsBitmapCache
{
	private readonly WmsConfig wmsConfig;

	private string baseUrl;

	private Extent extent;

	private int width;

	private int height;

	private IDrawableBitmap? bmp;

	public WmsBitmapCache(WmsConfig wmsConfig, ISpatRef spatref)
	{
		this.wmsConfig = wmsConfig;
		// Every request goes to the first GetMap URL given for the spatial reference.
		this.baseUrl = wmsConfig.GetMapRequestUrls(spatref)[0];
	}

	/// <summary>
	/// The GetMap image of extent at width x height pixels; the last one is kept and handed out
	/// again while the same extent and size are asked for. The cache owns the bitmap.
	/// </summary>
	public IDrawableBitmap GetDrawableBitmap(Extent extent, int width, int height)
	{
		if (this.bmp != null && this.extent == extent && this.width == width && this.height == height)
		{
			return this.bmp;
		}
		// The old bitmap is disposed before the request, so a bitmap handed out earlier must not
		// be used after a call with another extent or size. A request that fails leaves the cache
		// empty.
		this.ClearCache();
		using (var response = this.wmsConfig.GetMapWebRequest(this.baseUrl, extent, width, height).GetResponse())
		using (var responseStream = response.GetResponseStream())
		{
			this.bmp = new GDIDrawableBitmap(System.Drawing.Image.FromStream(responseStream), true, true);
		}
		this.extent = extent;
		this.width = width;
		this.height = height;
		return this.bmp;
	}

	public void ClearCache()
	{
		// Width -1 together with no bitmap makes the next call fetch again.
		this.width = -1;
		if (this.bmp != null)
		{
			this.bmp.Dispose();
			this.bmp = null;
		}
	}
}
/// <summary>
/// Filter switches for one feature layer: include and exclude attribute filters and an extent
/// filter, each usable only when the layer allows that kind of filter, plus an editing flag.
/// </summary>
public class WorkingUnitLayer
{
	public readonly FeatureLayer FeatureLayer;

	public readonly bool CanAttributeFilter;

	public readonly bool CanExtentFilter;

	private bool attributeFilterInclude;

	private bool attributeFilterExclude;

	private bool extentFilter;

	public string Name => this.FeatureLayer.NameInTOC;

	public bool AttributeFilterInclude
	{
		get
		{
			return this.attributeFilterInclude;
		}
		set
		{
			// Ignored when attribute filtering is not allowed. Turning include on turns both
			// exclude and the extent filter off.
			if (this.CanAttributeFilter)
			{
				this.attributeFilterInclude = value;
				if (this.attributeFilterInclude)
				{
					this.attributeFilterExclude = false;
					this.extentFilter = false;
				}
			}
		}
	}

	public bool AttributeFilterExclude
	{
		get
		{
			return this.attributeFilterExclude;
		}
		set
		{
			if (this.CanAttributeFilter)
			{
				// Turning exclude on turns include off and leaves the extent filter as it was, so
				// exclude and the extent filter can be on together.
				this.attributeFilterExclude = value;
				if (this.attributeFilterExclude)
				{
					this.attributeFilterInclude = false;
				}
			}
		}
	}

	public bool ExtentFilter
	{
		get
		{
			return this.extentFilter;
		}
		set
		{
			if (this.CanExtentFilter)
			{
				// Turning the extent filter on turns include off and leaves exclude as it was.
				this.extentFilter = value;
				if (this.extentFilter)
				{
					this.attributeFilterInclude = false;
				}
			}
		}
	}

	public bool AllowEditing { get; set; }

	public WorkingUnitLayer(FeatureLayer featureLayer, bool canAttributeFilter, bool canExtentFilter, bool attributeFilterInclude, bool attributeFilterExclude, bool extentFilter, bool allowEditing)
	{
		this.FeatureLayer = featureLayer;
		this.CanAttributeFilter = canAttributeFilter;
		this.CanExtentFilter = canExtentFilter;
		// The setters run in this order, so later flags win: include and exclude both true end
		// with exclude only, and include with extentFilter ends with the extent filter only. Flags
		// for kinds the layer cannot filter stay false.
		this.AttributeFilterInclude = attributeFilterInclude;
		this.AttributeFilterExclude = attributeFilterExclude;
		this.ExtentFilter = extentFilter;
		this.AllowEditing = allowEditing;
	}
}
