/*
 * Rotates the selected features of every editing layer together. CollectRotatedObjects snapshots
 * the selected features that have geometry into the features field and returns their geometries to
 * the base tool. RotateObjects later replaces each snapshotted geometry with its transformed copy,
 * so it depends on a collect having run first.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools;

public class FeatureRotationTool : BaseRotationTool
{
    protected List<(FeatureLayer, List<FeatureRow>)> features;

    public FeatureRotationTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
        base(_main, ResLibViewerStrings.Rotate_Selected_Features, ResLibViewerImages.rotateFeatures, arrangeable,
            _button, _menuItem, new[] { "AdvancedFeatureEditTools" })
    {
        Category = ResLibViewerStrings.Graphics;
    }

    protected override DGeometryCollection CollectRotatedObjects()
    {
        // A layer whose selected features all lack geometry is still included, with an empty list.
        features = main.FeatureLayers
            .Where(l => l.Editing && l.SelectedFeaturesCount > 0)
            .Select(fl => (fl, fl.SelectedFeatures.Where(f => f.Geometry != null).ToList())).ToList();

        if (features.Count > 0)
        {
            // The collection is Z-aware when any contributing layer is; a null result means there
            // is nothing to rotate.
            return new DGeometryCollection(features.SelectMany(fl => fl.Item2.Select(f => f.Geometry)).ToImmutableArray(),
                main.SpatialReference, features.Any(fl => fl.Item1.ZAware));
        }

        return null;
    }

    protected override void RotateObjects(RotationTransform rotationTransform)
    {
        // Drawing and updates are suspended for the whole batch of changes and resumed in reverse
        // order, even on failure.
        main.SuspendDrawing();
        main.BeginUpdate();

        try
        {
            foreach (var (_, list) in features)
            {
                foreach (var feature in list)
                    feature.Geometry = feature.Geometry.CreateTransformed(rotationTransform);
            }
        }
        finally
        {
            main.EndUpdate();
            main.ResumeDrawing();
        }
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);

        var anyEditing = main.FeatureLayers.Any(l => l.Editing);

        if (!anyEditing)
            Deactivate();

        // The base enabled value is replaced, so the tool is enabled whenever any layer is
        // editing.
        enabled = anyEditing;
    }
}
