/*
 * Builds a map layer tree from a folder of JPEG photos that carry GPS position tags. OnClick asks
 * for a folder. LoadLayersFromFolder walks it recursively and turns each subfolder with usable
 * photos into a nested group. CreateMultimediaLayer opens each file, reads latitude, longitude,
 * altitude and direction from its image property items, and places a photo marker at that position
 * in WGS84, using GetLatitudeAndLongitude to turn a degree/minute/second tag into decimal degrees.
 * Photos that cannot be decoded or that lack either coordinate are dropped silently.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Text;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;
using Image = System.Drawing.Image;


namespace QUARONEX.LibViewer.MapCommands
{
    public class AddGeoTaggedPhotoMultimediaLayerCommand : ButtonBaseCommand
    {
        public AddGeoTaggedPhotoMultimediaLayerCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddGeoTaggedPhotosMultiMediaLayer, ResLibViewerImages.multimedia_photo, arrangeable, _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            var folder = GuiHelpers.BrowseDirectory(main.OtherSettings.DefaultDataDirectory, "GeoTaggedPhotos", false, ResLibViewerStrings.Select_directory_with_photos);
            // A cancelled dialog gives null or empty, and nothing is added.
            if (!string.IsNullOrEmpty(folder))
            {
                // The root group is named with the full selected path, while nested groups use
                // only their folder's last segment. It is added to the map even when no photo
                // yielded a layer.
                var groupLayer = new GraphicsGroupLayer(main, folder);

                foreach (var layer in LoadLayersFromFolder(folder, new[] { "*.jpg" }))
                {
                    groupLayer.SubNodes.Add(layer);
                }                

                main.AddGraphicsLayers(groupLayer);
            }
        }

        /// <summary>
        /// Returns subfolder groups first, then this folder's photo layers in the order the file
        /// helper yields them. A subfolder whose whole subtree produced nothing is left out, so
        /// empty branches never appear as groups.
        /// </summary>
        private List<BaseGraphicsLayer> LoadLayersFromFolder(string folder, string[] searchPatterns)
        {
            var layers = new List<BaseGraphicsLayer>();

            foreach (var subFolder in System.IO.Directory.GetDirectories(folder))
            {
                var subLayers = LoadLayersFromFolder(subFolder, searchPatterns);
                if (subLayers.Count > 0)
                {
                    // The group name is the text after the last backslash, e.g. C:\Photos\Trip
                    // gives Trip.
                    var groupLayer = new GraphicsGroupLayer(main, subFolder.Substring(subFolder.LastIndexOf('\\') + 1));
                    foreach (var layer in subLayers)
                    {
                        groupLayer.SubNodes.Add(layer);
                    }

                    layers.Add(groupLayer);
                }
            }

            foreach (var pattern in searchPatterns)
            {
                // TopDirectoryOnly keeps a photo from being loaded twice, since deeper folders are
                // handled by the recursion above.
                foreach (var file in FileHelpers.GetFiles(folder, pattern, System.IO.SearchOption.TopDirectoryOnly))
                {
                    var layer = CreateMultimediaLayer(file);
                    if (layer != null)
                    {
                        layers.Add(layer);
                    }
                }
            }

            return layers;
        }

        /// <summary>
        /// Reads three unsigned rational pairs from the tag bytes: degrees at offsets 0 and 4,
        /// minutes at 8 and 12, and seconds at 16 and 20. It returns degrees + minutes/60 +
        /// seconds/3600; for example 48/1, 30/1 and 3600/100 give 48 + 0.5 + 0.01 = 48.51. A value
        /// shorter than 24 bytes makes BitConverter throw, and the method then returns null. The
        /// sign is applied by the caller.
        /// </summary>
        static double? GetLatitudeAndLongitude(PropertyItem propItem)
        {
            try
            {
                var degreeNumerator = BitConverter.ToUInt32(propItem.Value, 0);
                var degreeDenominator = BitConverter.ToUInt32(propItem.Value, 4);
                var minuteNumerator = BitConverter.ToUInt32(propItem.Value, 8);
                var minuteDenominator = BitConverter.ToUInt32(propItem.Value, 12);
                var secondNumerator = BitConverter.ToUInt32(propItem.Value, 16);
                var secondDenominator = BitConverter.ToUInt32(propItem.Value, 20);
                return Convert.ToDouble(degreeNumerator) / Convert.ToDouble(degreeDenominator)
                       + Convert.ToDouble(Convert.ToDouble(minuteNumerator) / Convert.ToDouble(minuteDenominator)) / 60
                       + Convert.ToDouble(Convert.ToDouble(secondNumerator) / Convert.ToDouble(secondDenominator) / 3600);
            }
            catch (Exception)
            {
            }

            return null;
        }

        MultimediaLayer CreateMultimediaLayer(string file)
        {
            // With validateImageData false the image is not fully decoded, so the stream stays
            // open until the property items have been read and is disposed only after the image.
            var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            Image loadedImage;
            try
            {
                loadedImage = Image.FromStream(fileStream, false, false);
            }
            catch (ArgumentException)
            {
                // A file that cannot be decoded as an image yields no layer.
                fileStream.Dispose();
                return null;
            }
            double? lat = null;
            double? lon = null;
            double? height = null;
            int? dir = null;
            //http://www.codeproject.com/Articles/36094/How-to-Read-Exif-Data-on-Jpeg-Images

            var latitudePropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 2);
            var latitudeRefPropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 1);

            // Latitude is set only when its tag exists. A reference tag whose text starts with S,
            // in either case, makes it negative, so southern positions become negative degrees.
            if (latitudePropItem != null)
            {
                lat = GetLatitudeAndLongitude(latitudePropItem);
                if (latitudeRefPropItem != null)
                {
                    if (Encoding.ASCII.GetString(latitudeRefPropItem.Value).StartsWith("S", StringComparison.InvariantCultureIgnoreCase))
                    {
                        lat = lat * -1;
                    }
                }
            }

            var longitudePropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 4);
            var longitudeRefPropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 3);

            // Longitude follows the same rule, except that a reference starting with W makes the
            // value negative.
            if (longitudePropItem != null)
            {
                lon = GetLatitudeAndLongitude(longitudePropItem);
                if (longitudeRefPropItem != null)
                {
                    if (Encoding.ASCII.GetString(longitudeRefPropItem.Value).StartsWith("W", StringComparison.InvariantCultureIgnoreCase))
                    {
                        lon = lon * -1;
                    }
                }
            }

            var altitudePropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 6);
            var alitudeRefPropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 5);

            if (altitudePropItem != null)
            {
                // Altitude is a single rational, numerator over denominator, truncated to a whole
                // number; e.g. 12345/100 gives 123. A reference byte of 1 flips it below zero.
                height = (int)(Convert.ToDouble(BitConverter.ToUInt32(altitudePropItem.Value, 0)) / Convert.ToDouble(BitConverter.ToUInt32(altitudePropItem.Value, 4)));
                if (alitudeRefPropItem != null && (alitudeRefPropItem.Value[0] == 1))
                {
                    height = height * -1;
                }
            }

            //Direction (3.14.7)
            var directionPropItem = loadedImage.PropertyItems.FirstOrDefault(p => p.Id == 0x11);
            if (directionPropItem != null)
            {
                // The direction is likewise one rational truncated to whole degrees. Its presence
                // alone decides whether the rotated glyph is added below.
                dir = (int)(Convert.ToDouble(BitConverter.ToUInt32(directionPropItem.Value, 0)) / Convert.ToDouble(BitConverter.ToUInt32(directionPropItem.Value, 4)));
            }

            loadedImage.Dispose();
            fileStream.Dispose();

            // Without both coordinates the photo gets no layer, even if it has altitude or
            // direction.
            if (lon.HasValue && lat.HasValue)
            {
                var symbology = main.GraphicsSymbology.MultimediaSymbology.Create();
                List<QUARONEX.LibGo.Drawing.Vector.PointSymbol> pointSymbols = new List<QUARONEX.LibGo.Drawing.Vector.PointSymbol>();
                // The first symbol is the photo icon loaded from the Icons folder under the
                // program folder.
                pointSymbols.Add(QUARONEX.LibGo.Drawing.Vector.ImagePointSymbol.Create(
                    QUARONEX.LibGo.Drawing.Vector.ImageResource.Create(Path.Combine(MiscHelpers.ProgramFolder, "Icons", "photo.png")),
                    32f, 37f, 0.5f, 0));

                if (dir != null)
                {
                    // A red glyph from the Symbol font is stacked on the icon and rotated by the
                    // direction value.
                    pointSymbols.Add(QUARONEX.LibGo.Drawing.Vector.FontPointSymbol.Create('Ú', 30f, System.Drawing.Color.Red, QUARONEX.LibGo.Drawing.Vector.FontFamilyResource.Create("Symbol"), System.Drawing.FontStyle.Regular, 0.5f, 0, dir.Value));
                }

                symbology.PointSymbol = QUARONEX.LibGo.Drawing.Vector.MultiPointSymbol.Create("media", "General", pointSymbols.ToArray());
                // The point takes longitude as X and latitude as Y in WGS84, with height 0 when no
                // altitude tag was read.
                var layer = new MultimediaLayer(main, Path.GetFileName(file), file, new QUARONEX.LibGo.Vector.DPoint(lon.Value, lat.Value, height ?? 0, QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84), symbology);
                if (height != null)
                {
                    // When an altitude was read, the layer height is absolute rather than
                    // relative.
                    layer.RelativeHeights = false;
                    layer.Height = height.Value;
                }
                return layer;
            }

            return null;
        }
    }
}
