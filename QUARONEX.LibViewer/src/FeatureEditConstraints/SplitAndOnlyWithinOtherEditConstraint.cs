/*
 * Extends the constraint that keeps features within another layer so that polylines matching a
 * condition are also split wherever they cross other matching polylines of the same table.
 * Initialize compiles the split condition and each exception condition, and keeps them cached
 * until they go stale. GetSplits computes crossing points both for the edited line and for every
 * other line it crosses. CheckFeature uses those points to report a pending split, and
 * FixGeometryIfNeeded first runs the base fix and then replaces each affected feature with its
 * split pieces. Exceptions suppress splits at points lying on matching features of other layers.
 */
using System.Collections.Immutable;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints;

public class SplitAndOnlyWithinOtherEditConstraint : OnlyWithinOtherEditConstraint
{
    /// <summary>
    /// Compiled from Condition against the first feature layer. Null means it must be recompiled,
    /// and ShouldSplit relies on Initialize having set it.
    /// </summary>
    private FeatureExpression<FeatureRow> expression;
    /// <summary>
    /// Holds one entry per SplitException, in the same order. Initialize compares its count with
    /// exceptions to detect a stale cache.
    /// </summary>
    private List<(FeatureLayer layer, FeatureExpression<FeatureRow> exception, bool splitAtStartEnd)>
        exceptionExpressions =
            new List<(FeatureLayer layer, FeatureExpression<FeatureRow> exception, bool splitAtStartEnd)>();

    public readonly string Condition;


    private readonly List<SplitException> exceptions;

    public IEnumerable<SplitException> Exceptions => exceptions;

    /// <summary>
    /// Resolves the other layer by GUID; ImportFromXml uses this only when no layer name was
    /// stored.
    /// </summary>
    [Obsolete]
    public SplitAndOnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, string condition,
        LayerGuid otherLayerGuid, List<SplitException> exceptions) : base(main, featureClass, otherLayerGuid)
    {
        // A blank condition becomes "true", so every polyline of the table is split.
        Condition = string.IsNullOrWhiteSpace(condition) ? "true" : condition;
        this.exceptions = exceptions ?? new List<SplitException>();
        ExplodeMultiparts = true;
    }

    /// <summary>
    /// Resolves the other layer by name; ImportFromXml prefers this whenever a name was stored.
    /// </summary>
    public SplitAndOnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, string condition,
        string layerName, List<SplitException> exceptions) : base(main, featureClass, layerName)
    {
        Condition = string.IsNullOrWhiteSpace(condition) ? "true" : condition;
        this.exceptions = exceptions ?? new List<SplitException>();
        ExplodeMultiparts = true;
    }


    public override string ToString()
    {
        return ResLibViewerStrings.Line_Split + "; " + base.ToString();
    }

    public override bool Initialize(bool showErrorMessage = true)
    {
        try
        {
            if (!base.Initialize(showErrorMessage))
            {
                return false;
            }

            var fl = FeatureLayers.First();
            // Recompiles when nothing is compiled yet, when the exception list length differs from
            // the cached list (for example after an exception was added), or when an exception
            // layer has left the table of contents. Otherwise the cached expressions are reused.
            if (expression == null || exceptions.Count != exceptionExpressions.Count ||
                exceptionExpressions.Any(e => !e.layer.IsCurrentlyInToc))
            {
                expression = fl.CreateExpression(Condition);
                // Cleared before refilling so entries stay one-to-one with exceptions.
                exceptionExpressions.Clear();
                foreach (var e in exceptions)
                {
                    // The exception layer is looked up relative to the group that contains the
                    // first feature layer.
                    var otherFl = e.GetLayer(FeatureLayers.FirstOrDefault()?.ParentNode as GroupLayer, true);
                    exceptionExpressions.Add((otherFl,
                        otherFl.CreateExpression(e.Condition), e.SplitAtStartEnd));
                }
            }

            return true;
        }
        catch (Exception e)
        {
            // Any failure in the base initialization, the layer lookup or the compiling of a
            // condition ends here and yields false.
            if (showErrorMessage)
            {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Could_not_initialize__0_,
                        ResLayerProperties.FeatureEditConstraint_DisplayName + " '" + this + "'") +
                    Environment.NewLine + e.Message, FeatureLayers.FirstOrDefault()?.Name,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }

            return false;
        }
    }

    public override bool ReInitialize()
    {
        // Dropping the cache makes the next Initialize recompile every condition.
        expression = null;
        exceptionExpressions.Clear();
        return base.ReInitialize();
    }


    protected override bool CheckFeature(FeatureRow feature)
    {
        // A feature the base constraint already flags needs no split check.
        if (base.CheckFeature(feature))
        {
            return true;
        }

        GetSplits(feature, out var intersections, out var otherSplitFeature);
        // True when the edited line would be split itself, or would split at least one other line.
        return intersections.Count > 0 || otherSplitFeature.Count > 0;
    }


    private bool ShouldSplit(FeatureRow featureRow)
    {
        // Only an exact boolean true counts; null or any non-boolean result means no split.
        return expression.GetValue(featureRow) is true;
    }


    private void GetSplits(FeatureRow changedFeature, out List<DVector2> intersections,
        out List<(FeatureRow otherFeature, List<DVector2> newIntersections)> otherSplitFeatures)
    {
        intersections = new List<DVector2>();
        otherSplitFeatures = new List<(FeatureRow otherFeature, List<DVector2> newIntersections)>();
        // Non-polyline geometry, or a feature failing the condition, leaves both lists empty.
        if (changedFeature.Geometry is not DPolyline newLine || !ShouldSplit(changedFeature))
        {
            return;
        }

        var precision = featureClass.CoordinatePrecision;
        var extent = newLine.Extent;

        // Gathered once per call. Each exception layer contributes every feature whose condition
        // is true and whose extent meets the edited line's extent within the precision tolerance.
        // Each pair holds the feature geometry and, when splitAtStartEnd is set on a polyline, a
        // multipoint of every path's start and end; otherwise the second item is null.
        var exceptionGeometries = exceptionExpressions.SelectMany(e =>
            e.layer.Where(f =>
                    f.Geometry != null && Extent.IntersectsWithTolerance(extent, f.Geometry.Extent, precision) &&
                    e.exception.GetValue(f) is true)
                .Select(f => ((DGeometry)f.Geometry, e.splitAtStartEnd && f.Geometry is DPolyline polyline
                    ? (DGeometry?)new DMultiPoint(
                        polyline.Lines.SelectMany(p => new[] { p.StartPoint, p.EndPoint }).ToImmutableArray(),
                        f.Geometry.SpatRef)
                    : null)))
            .ToList();

        foreach (var otherFeature in featureClass.ValidFeatures.ToImmutableArray())
        {
            // The other feature must differ from the edited one, have a geometry and satisfy the
            // split condition.
            if (otherFeature != changedFeature && otherFeature.Geometry != null && ShouldSplit(otherFeature))
            {
                if (Extent.IntersectsWithTolerance(extent, otherFeature.Geometry.Extent, precision))
                {
                    // The cast matches IsGeometryTypeSupported, which accepts only polylines.
                    var otherLines = (DPolyline)otherFeature.Geometry;
                    var newIntersections = new List<DVector2>();
                    foreach (var otherPath in otherLines.Lines)
                    {
                        foreach (var newPath in newLine.Lines)
                        {
                            // Both SplitInfo objects are rebuilt for each pair of paths;
                            // ComputeIntersections fills their Intersections lists.
                            var splitInfo = new SplitInfo(otherPath);
                            var splitInfoNew = new SplitInfo(newPath);
                            SplitInfo.ComputeIntersections(splitInfo, splitInfoNew, false);
                            // A point counts when it has no discard flag, or when it lies on an
                            // end of the new path, so a new line ending on this path still splits
                            // it.
                            foreach (var secInfo in splitInfo.Intersections.Where(s =>
                                         s.discard == 0 || precision.PointsIdentical(s.pos, newPath.StartPoint) ||
                                         precision.PointsIdentical(s.pos, newPath.EndPoint)))
                            {
                                // A point is kept only if it is not an end of this path (where
                                // splitting would yield no new piece), is not a duplicate, and is
                                // not suppressed. A point on an exception geometry is suppressed
                                // unless it also hits that exception's endpoint multipoint. For
                                // example, with splitAtStartEnd set, a crossing at the middle of
                                // an exception line is suppressed but one at its start still
                                // splits. Without the flag, Item2 is null, null != true holds, and
                                // every hit is suppressed.
                                if (!precision.PointsIdentical(secInfo.pos, otherPath.StartPoint) &&
                                    !precision.PointsIdentical(secInfo.pos, otherPath.EndPoint) &&
                                    !exceptionGeometries.Any(e =>
                                        e.Item1.HitTest(secInfo.pos, precision.PointsIdenticalTol) &&
                                        e.Item2?.HitTest(secInfo.pos, precision.PointsIdenticalTol) != true) &&
                                    !newIntersections.Any(i => precision.PointsIdentical(secInfo.pos, i)))
                                {
                                    newIntersections.Add(secInfo.pos);
                                }
                            }

                            // Mirrors the filter above with the two paths swapped, collecting the
                            // split points of the edited line.
                            foreach (var secInfo in splitInfoNew.Intersections.Where(s =>
                                         s.discard == 0 || precision.PointsIdentical(s.pos, otherPath.StartPoint) ||
                                         precision.PointsIdentical(s.pos, otherPath.EndPoint)))
                            {
                                if (!precision.PointsIdentical(secInfo.pos, newPath.StartPoint) &&
                                    !precision.PointsIdentical(secInfo.pos, newPath.EndPoint) &&
                                    !exceptionGeometries.Any(e =>
                                        e.Item1.HitTest(secInfo.pos, precision.PointsIdenticalTol) &&
                                        e.Item2?.HitTest(secInfo.pos, precision.PointsIdenticalTol) != true) &&
                                    !intersections.Any(i => precision.PointsIdentical(secInfo.pos, i)))
                                {
                                    intersections.Add(secInfo.pos);
                                }
                            }
                        }
                    }

                    // An other feature is listed only when at least one point survived the
                    // filters.
                    if (newIntersections.Count > 0)
                    {
                        otherSplitFeatures.Add((otherFeature, newIntersections));
                    }
                }
            }
        }
    }


    protected override bool FixGeometryIfNeeded(FeatureRow feature, DGeometry oldGeometry,
        UniqueList<FeatureRow> createdFromThisFeatures, UniqueList<FeatureRow> otherChangedFeatures)
    {
        // Candidates to split are the pieces created by the base fix, the features it changed, and
        // the edited feature if it is still valid.
        var fixedFeaturesFromOther = new UniqueList<FeatureRow>();
        var createdByBase = new UniqueList<FeatureRow>();
        var changedByBase = new UniqueList<FeatureRow>();

        // The base fix writes into fresh lists so its results can be merged into the caller's
        // lists and reused as candidates.
        var modified = base.FixGeometryIfNeeded(feature, oldGeometry, createdByBase, changedByBase);
        createdFromThisFeatures.AddRange(createdByBase);
        otherChangedFeatures.AddRange(changedByBase);
        // This also copies any entries the caller's list already held, so they are rechecked as
        // well.
        fixedFeaturesFromOther.AddRange(createdFromThisFeatures);
        fixedFeaturesFromOther.AddRange(changedByBase);
        if (feature.IsValid())
        {
            fixedFeaturesFromOther.Add(feature);
        }

        // When initialization fails, every split is skipped and the feature is reported as
        // modified.
        if (fixedFeaturesFromOther.Count != 0 && !Initialize())
        {
            return true;
        }

        // IsValid is checked again because a split in an earlier iteration can delete a candidate.
        foreach (var f in fixedFeaturesFromOther.Where(f => f.IsValid()))
        {
            try
            {
                GetSplits(f, out var intersections, out var otherSplitFeatures);
                if (otherSplitFeatures.Count > 0)
                {
                    foreach (var (otherFeature, otherNewIntersections) in otherSplitFeatures)
                    {
                        // Each piece becomes a new feature carrying the original's attributes and
                        // is reported as an other changed feature; the original is deleted only
                        // after all of its pieces exist.
                        foreach (var newPolyline in ((DPolyline)otherFeature.Geometry).SplitLine(otherNewIntersections))
                        {
                            var f2 = featureClass.CreateAndAttachNewFeature();
                            f2.Geometry = newPolyline;
                            otherFeature.CopyAttributes(f2);
                            otherChangedFeatures.Add(f2);
                        }

                        featureClass.DeleteFeatures(otherFeature);
                    }
                }

                if (intersections.Count > 0)
                {
                    // Same replacement for the candidate itself, with its pieces reported as
                    // created from this feature.
                    foreach (var newPolyline in ((DPolyline)f.Geometry).SplitLine(intersections))
                    {
                        var f2 = featureClass.CreateAndAttachNewFeature();
                        f2.Geometry = newPolyline;
                        f.CopyAttributes(f2);
                        createdFromThisFeatures.Add(f2);
                    }

                    featureClass.DeleteFeatures(f);
                }
                else
                {
                    // An unsplit candidate is still reported; UniqueList keeps it from being
                    // listed twice.
                    createdFromThisFeatures.Add(f);
                }
            }
            catch (Exception e)
            {
                // A failure on one candidate is logged and the loop goes on with the next one.
                GlobalLog.LogError(e);
            }
        }

        // Reflects only the base fix; splitting does not change the returned value.
        return modified;
    }


    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        base.ExportToXml(exportSettings, xmlNode);
        // Written after the base values under the same keys that ImportFromXml reads.
        XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Condition", Condition);
        XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Exceptions", exceptions.ToArray());
    }

    public static new BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings,
        XmlNode xmlNode, FeatureTable featureTable,
        ImportErrorLogger errorLogger)
    {
        var otherLayerGuid = LayerGuid.Empty;
        string? otherLayerName = null;
        XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayer", ref otherLayerGuid, errorLogger);
        XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayerName", ref otherLayerName, errorLogger);
        // Defaults to "true" when the node carries no condition.
        string condition = "true";
        XmlHelper.importOptionalValue(importSettings, xmlNode, "Condition", ref condition, errorLogger);


        var exceptionNodes = Array.Empty<SplitException>();
        XmlHelper.importOptionalValue(importSettings, xmlNode, "Exceptions", ref exceptionNodes, errorLogger);

        // A stored layer name takes precedence over the GUID.
        if (!string.IsNullOrEmpty(otherLayerName))
        {
            return new SplitAndOnlyWithinOtherEditConstraint(importSettings.Main, featureTable, condition,
                otherLayerName!, exceptionNodes.ToList());
        }

        return new SplitAndOnlyWithinOtherEditConstraint(importSettings.Main, featureTable, condition,
            otherLayerGuid, exceptionNodes.ToList());
    }


    /// <summary>
    /// Only polylines without Z values are supported.
    /// </summary>
    public static bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware) =>
        geometryType is GeometryType.Polyline && !zAware;
}
