using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.Layer
{
    public partial class FeatureLayer
    {
        private ProfileForm? profileForm;

        /// <summary>
        /// The path a profile follows: the first part of the one selected polyline, or the points
        /// of a point layer in feature order (the selected ones when there is a selection).
        /// </summary>
        private DLine? getProfilePath()
        {
            if (ShapeType == GeometryType.Polyline)
            {
                return (SelectedFeatures.GetFirst()?.Geometry as DPolyline)?.Lines[0];
            }
            IEnumerable<FeatureRow> features = SelectedFeatures.Count > 0 ? SelectedFeatures : this;
            var points = features.Select(f => f.Geometry).OfType<DPoint>().Select(p => p.Vec3).ToList();
            return points.Count > 1 ? new DLine(points, SpatialReference, ZAware) : null;
        }

        private void OnCreateProfile(object? sender, EventArgs e)
        {
            try
            {
                DLine? path = getProfilePath();
                if (path == null)
                {
                    return;
                }
                // One profile window per layer; an open one is closed first.
                if (profileForm != null && !profileForm.IsDisposed)
                {
                    profileForm.Close();
                }
                profileForm = new ProfileForm(null, Main);
                Main.ConfirmDemLayerSet();
                profileForm.ShowOnTopOf(Main.Form);
                profileForm.RefreshForm(path.Points);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void OnCreateMultiProfile(IMapControl mapControl)
        {
            try
            {
                DLine? path = getProfilePath();
                if (path != null)
                {
                    MultiProfileTool.CreateMultiProfile(Main, path);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        private void OnLoadAttributeAsLayer(object? sender, EventArgs e)
        {
            loadRelPathsAsLayers(SelectedFeatures.Count > 0 ? SelectedFeatures : this);
        }

        /// <summary>
        /// Loads the files of the features that meet the working unit polygon of the first working
        /// unit layer that has one.
        /// </summary>
        private void OnLoadWUAttributeAsLayer(object? sender, EventArgs e)
        {
            DMultiPolygon? workingUnit = null;
            foreach (var layer in Main.EnumerateLayers<BaseLayer>())
            {
                if (layer is IWorkingUnitLayer wul && (workingUnit = wul.GetWorkingUnitPolygon(out _)) != null)
                {
                    break;
                }
            }
            if (workingUnit != null)
            {
                loadRelPathsAsLayers(this.Where(f => f.Geometry != null && GeometryIntersection.IsGeometryIntersectingGeometry(workingUnit, f.Geometry)));
            }
        }

        /// <summary>
        /// RelPath holds each file's path relative to the folder of this layer's file.
        /// </summary>
        private void loadRelPathsAsLayers(IEnumerable<FeatureRow> features)
        {
            string folder = Path.GetDirectoryName(DataSource) ?? string.Empty;
            string[] files = features.Select(f => f["RelPath"] as string)
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .Select(p => Path.GetFullPath(Path.Combine(folder, p!)))
                .Distinct(StringComparer.InvariantCultureIgnoreCase)
                .ToArray();
            Main.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, files);
        }
    }
}
