namespace QUARONEX.LibViewer.Rendering.Printing
{
    using System.IO;
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.SatelliteSceneSearch;
    using QUARONEX.LibViewer.Layer;

    /// <summary>
    /// The quicklook of a scene feature (its QL_Image and QL_wf columns) as a raster layer: Download
    /// fetches the image, rectifies it into the viewer's spatial reference, cut to the scene
    /// polygon, and writes it as a GeoTIFF into the folder; AddLayer opens that file as a layer at
    /// the given position of the group.
    /// </summary>
    public class QuicklookLayer
    {
        private readonly FeatureRow feature;
        private readonly string folder;
        private readonly GroupLayer group;
        private readonly int index;
        private string? filePath;

        public QuicklookLayer(FeatureRow feature, string folder, GroupLayer group, int index)
        {
            this.feature = feature;
            this.folder = folder;
            this.group = group;
            this.index = index;
        }

        public void Download(ProcessInfo processInfo)
        {
            var quicklook = Quicklook.Create(feature);
            var image = quicklook.Download(processInfo);
            var rectified = image.CreateRectifiedImage(processInfo, group.Main.SpatialReference, quicklook.ScenePolygon);
            filePath = Path.Combine(folder, Path.ChangeExtension(image.FileName, ".tif"));
            File.WriteAllBytes(filePath, rectified.Image);
        }

        /// <summary>
        /// Adds the downloaded quicklook; Download must have run first.
        /// </summary>
        public RasterLayer AddLayer()
        {
            var layer = RasterLayer.CreateRasterLayer(filePath!, group.Main, Path.GetFileNameWithoutExtension(filePath));
            group.Main.AddLayersToParent(group, index, false, layer);
            return layer;
        }
    }
}
