/*
 * Loads a tiled 3D model from one of several sources (a connection with a Google 3D Tiles prefix,
 * a Cesium tileset JSON on disk or over HTTP, or a tiles.xml folder or .tmdl archive) into a tree
 * of ModelTile objects, then places, streams and draws it. The static loaders build RootTiles and
 * their SubTiles recursively, record each tile's box and resolution, and can group tiles by level.
 * They finish with Initialize, which must come after the tree is built, because the model's box is
 * the union of the root tiles' boxes. Each frame, ComputePriorities walks the tree best-first
 * under a primitive budget and fills the caller's priority list. Draw3D then draws only those
 * tiles of this model that the session's streaming marked to be drawn. Pack and GetPackSize handle
 * the same three kinds of source: stored object, Cesium helper, or plain files.
 */
using Silk.NET.Maths;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.Rendering;

using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using QUARONEX.LibViewer.View3D.Mathematics;

using Vortice.Direct3D11;

using QUARONEX.LibGo.Threading;
using System.Net.Http;
using QUARONEX.LibViewer.View3D.Helpers.CesiumTileset;
using System.Numerics;
using System.Xml;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using Tile = QUARONEX.LibViewer.View3D.Helpers.CesiumTileset.Tile;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

using Vortice.Mathematics;

using BoundingBox = Vortice.Mathematics.BoundingBox;
using glTF2Loader.Schema;
using Newtonsoft.Json;
using System.Runtime.InteropServices.Marshalling;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public sealed partial class TiledModel : BaseModelInstance
    {
        /// <summary>
        /// Level-of-detail tuning values. SetQuality writes both of them, and 1 is the value it
        /// uses for the highest quality.
        /// </summary>
        public float LodQuality = 1;
        public float LodDistanceExponent = 1;

        /// <summary>
        /// Scratch vertex buffer for the debug tile boxes in Draw3D. It only grows, so it is not
        /// reallocated on every frame.
        /// </summary>
        private VertexPosition[] debugBoxLines = System.Array.Empty<VertexPosition>();
        /// <summary>
        /// Used as a concurrent set: only the keys matter. ComputePriorities gives every key that
        /// was not reached in the current pass a low priority.
        /// </summary>
        internal readonly ConcurrentDictionary<ModelTile, bool> LoadedTiles = new();

        /// <summary>
        /// Top of the tile tree. When per-level lists exist, this same list object is also
        /// TileLevels[0], so adding to one adds to both.
        /// </summary>
        public readonly List<ModelTile> RootTiles = new();

        public readonly TiledModelRenderInfo RenderInfo = new();
        public readonly CopyrightsHelper CopyrightsHelper = new();
        public bool ShowRenderInfo = false;
        public string ShowRenderInfoName;

        public bool CollectCopyrights = false;
        private string copyright;

        /// <summary>
        /// Counter for priority passes. Each tile stores the value of the last pass that scheduled
        /// it, which lets a tile be recognised as already handled in this pass without clearing
        /// flags.
        /// </summary>
        private uint streamIdx;

        public string RootPath;
        public string TilesFilePath;
        public string KmlFilePath;

        private readonly SharedUsage<BinaryStorage> binStorageUsage;
        private readonly TiledModelStoredObject tiledModelStoredObject;
        public int MaxTileLevel = 0;
        /// <summary>
        /// Null unless the XML loader runs with ComputeNeighbors. Otherwise it holds one list per
        /// depth, in which level 0 is RootTiles itself.
        /// </summary>
        public List<List<ModelTile>> TileLevels;

        public readonly IModelLoaderHelper ModelLoaderHelper;

        /// <summary>
        /// Holds the size computed by the first GetPackSize call, which later calls reuse.
        /// </summary>
        private Cached<long> cachedPackSize;

        /// <summary>
        /// Stores the paths and loader objects only. The tile tree and the placement are set
        /// afterwards by the static loaders through LoadTiles or LoadTilesFromXml and Initialize.
        /// </summary>
        public TiledModel(string name, string rootPath, string tilesFilePath, string kmlFilePath,
            SharedUsage<BinaryStorage> binStorageUsage, TiledModelStoredObject tiledModelStoredObject, IModelLoaderHelper modelLoaderHelper)
        {
            RootPath = rootPath;
            TilesFilePath = tilesFilePath;
            KmlFilePath = kmlFilePath;
            this.binStorageUsage = binStorageUsage;
            this.tiledModelStoredObject = tiledModelStoredObject;
            Name = name;
            // The HUD label defaults to the model name. Because it is a public field, it can be
            // changed on its own.
            ShowRenderInfoName = Name;
            ModelLoaderHelper = modelLoaderHelper;
        }

        /// <summary>
        /// Gives a whole Cesium subtree one loader helper. LoadTiles prefers a tile's own helper
        /// over the model's, so this decides which helper fetches each tile's content.
        /// </summary>
        public static void SetTileHelperRecursive(Tile tile, IModelLoaderHelper helper)
        {
            tile.ModelLoaderHelper = helper;
            if (tile.Children != null)
            {
                foreach (var c in tile.Children)
                {
                    SetTileHelperRecursive(c, helper);
                }
            }
        }
        
        /// <summary>
        /// Chooses a loader from the connection string. The Google prefix is checked first, then
        /// the tileset.json ending, then tiles.xml or .tmdl. Any other string is first tried as an
        /// XML model and then, if that throws, as a Cesium tileset. For example, "C:/data/city" is
        /// tried as a folder containing tiles.xml and, if that fails, as a folder containing
        /// tileset.json. If the Cesium attempt also fails, its exception reaches the caller.
        /// </summary>
        public static TiledModel LoadTiledModel(string connection)
        {
            if (connection.StartsWith("Google3DTiles:", StringComparison.InvariantCultureIgnoreCase))
            {
                // The process info only wraps the download with a trace-level progress entry. It
                // is disposed when the model returns.
                using (ProcessInfo.Create(out var processInfo,
                    $"{connection}: {ResLibViewerStrings.Loading_Items___}", null, null, null, Microsoft.Extensions.Logging.LogLevel.Trace))
                {
                    var tiledModel = Google3DTilesDownloadHelper.Instance.LoadModel(processInfo, connection);
                    return tiledModel;
                }
            }
            if (connection.EndsWith("tileset.json", StringComparison.InvariantCultureIgnoreCase))
                return LoadTiledCesiumModel(connection);
            if (connection.EndsWith("tiles.xml", StringComparison.InvariantCultureIgnoreCase) ||
                connection.EndsWith(".tmdl", StringComparison.InvariantCultureIgnoreCase) )
                return LoadTiledXmlModel(connection);
            // Fallback for a connection without a known ending. The bare catch turns any XML
            // failure, such as a missing tiles.xml, into a Cesium attempt.
            try
            {
                return LoadTiledXmlModel(connection);
            }
            catch
            {
                return LoadTiledCesiumModel(connection);
            }
        }

        /// <summary>
        /// Reads the tile description either from a .tmdl stored object or from a tiles.xml file.
        /// It then takes the placement from the georeference in that XML or, when there is none,
        /// from doc.kml. Finally it builds the tiles and calls Initialize. If any step throws, an
        /// opened binary storage is disposed before the exception is rethrown.
        /// </summary>
        public static TiledModel LoadTiledXmlModel(string rootPath)
        {
            // A path to tiles.xml is cut back to its folder, so from here on rootPath is either a
            // folder or a .tmdl path.
            if (rootPath.EndsWith("tiles.xml", StringComparison.InvariantCultureIgnoreCase))
                rootPath = Path.GetDirectoryName(rootPath);

            string tilesFilePath;
            TilesXml tilesXml;
            SharedUsage<BinaryStorage> binStorageUsage = null;
            TiledModelStoredObject tiledModelStoredObject = null;
            try
            {
                if (rootPath.EndsWith(".tmdl", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A .tmdl path can point inside an archive (archive path plus sub path) or be
                    // a file of its own. Without a sub path, the whole path is opened as the
                    // storage.
                    if(!FS.TryDetermineExistingArchivePath(rootPath, out var archivePath, out var subPath) || subPath == null)
                    {
                        //ok: a pure file is required, or the output of TiledModelHandler.ExportModels
                        archivePath = rootPath;
                        subPath = null;
                    }
                    binStorageUsage = BinStoragePool.Default.OpenStorage(archivePath);
                    if (subPath == null)
                    {
                        //trusting TiledModelHandler.ExportModels, we know that this the first/only object
                        tiledModelStoredObject = binStorageUsage.Resource.GetObjects<TiledModelStoredObject>().First();
                    }
                    else
                    {
                        tiledModelStoredObject = (TiledModelStoredObject)binStorageUsage.Resource.Get(subPath);
                    }
                    // The stored object carries the tiles XML as bytes, so it is parsed from
                    // memory and not from the file system.
                    tilesFilePath = tiledModelStoredObject.FullPath;
                    using (var memStream = new MemoryStream(tiledModelStoredObject.TilesBytes))
                    {
                        tilesXml = XmlHelper.LoadFromStream<TilesXml>(memStream);
                    }
                }
                else
                {
                    tilesFilePath = Path.Combine(rootPath, "tiles.xml");
                    // Binary storage is opened only when tiles.xml lies inside a .cmp archive. A
                    // plain folder leaves binStorageUsage null, and Dispose then has nothing to
                    // release.
                    if(FS.TryDetermineExistingArchivePath(tilesFilePath, out var archivePath, out var subPath) && subPath != null
                        && archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        binStorageUsage = BinStoragePool.Default.OpenStorage(archivePath);
                    }
                    using var tilesStream = FS.OpenFile(tilesFilePath);
                    tilesXml = XmlHelper.LoadFromStream<TilesXml>(tilesStream.Stream);
                }
                
                // These are the defaults when neither a georeference nor a readable KML is found:
                // an empty reference, no rotation and one unit per metre.
                ModelReference location = new ModelReference();
                Matrix4X4<double> initialRotation = Matrix4X4<double>.Identity;
                float resolutionToMeter = 1.0f;
                string kmlFilePath = null;
                var computeNeighbors = false;
                if (tilesXml.georeference != null)
                {
                    computeNeighbors = tilesXml.georeference.ComputeNeighbors;
                    location = new ModelReference(tilesXml.georeference.GetPosition(), HeightConversion.None, false, 0,
                        new DVector3(1, 1, 1), 0, 0, 0);
                    // For a geographic spatial reference the tile resolutions are given in
                    // degrees. They are multiplied by the meter-per-degree scale at the location's
                    // latitude, so bestResolution and the tile resolutions end up in metres.
                    if (location.ModelSpatRef != null && location.ModelSpatRef.IsGeographic())
                        resolutionToMeter =
                            (float)SpatRefHelpers.GetMeterDegreeScale(location.Location.Y).Y;
                }
                else
                {
                    // Without a georeference, doc.kml next to the tiles supplies position,
                    // orientation and scale. Its path is kept for packing only when the parse
                    // below succeeds.
                    kmlFilePath = Path.Combine(rootPath, "doc.kml");
                    try
                    {
                        using var stream = FS.OpenFile(kmlFilePath);
                        {
                            var settings = new ExportImportSettings(rootPath);
                            var errLogger = new ImportErrorLogger();
                            var xmlDoc = new XmlDocument();
                            var xmlReader = new XmlTextReader(stream.Stream);
                            // Turning off namespace handling lets the plain "Model" and "Location"
                            // names match even though KML elements carry a namespace.
                            xmlReader.Namespaces = false;
                            xmlDoc.Load(xmlReader);
                            var modelNode = XmlHelper.GetFirstNode(xmlDoc, "Model");
                            string altitudeMode = "relativeToGround";
                            XmlHelper.importValue(settings, modelNode, "altitudeMode", ref altitudeMode, errLogger);

                            // Any altitude mode other than the literal "relativeToGround" is
                            // treated as absolute.
                            var relativeToGround = altitudeMode == "relativeToGround";

                            // Coordinates are read as WGS84 unless the Model element has a
                            // SpatialReference with WKT.
                            var modelSpatRef = SpatRefHelpers.GcsWgs84;
                            string wkt = null;
                            if (XmlHelper.importOptionalValue(settings, modelNode, "SpatialReference", ref wkt, errLogger))
                            {
                                modelSpatRef = SpatRefHelpers.CreateFromWkt(wkt, true);
                            }

                            var locationNode = modelNode.SelectSingleNode("Location");
                            DVector3 position = new();
                            XmlHelper.importValue(settings, locationNode, "longitude", ref position.X, errLogger);
                            XmlHelper.importValue(settings, locationNode, "latitude", ref position.Y, errLogger);
                            XmlHelper.importOptionalValue(settings, locationNode, "altitude", ref position.Z, errLogger);
                                //optional and not contained in kmz.
                            var point = new DPoint(position, modelSpatRef);


                            // Heading, tilt and roll are read in degrees and passed to
                            // ModelReference as yaw, pitch and roll. Without an Orientation node
                            // all three stay 0.
                            double yaw = 0.0; // degrees
                            double pitch = 0.0; // degrees
                            double roll = 0.0; // degrees  
                            var orientationNode = modelNode.SelectSingleNode("Orientation");
                            if (orientationNode != null)
                            {
                                XmlHelper.importValue(settings, orientationNode, "heading", ref yaw, errLogger);
                                XmlHelper.importValue(settings, orientationNode,
                                    "tilt", ref pitch, errLogger);
                                XmlHelper.importValue(settings, orientationNode,
                                    "roll", ref roll, errLogger);
                            }

                            double scaleX = 1.0;
                            double scaleY = 1.0;
                            double scaleZ = 1.0;
                            var scaleNode = modelNode.SelectSingleNode("Scale");
                            if (scaleNode != null)
                            {
                                XmlHelper.importValue(settings, scaleNode, "x", ref scaleX, errLogger);
                                XmlHelper.importValue(settings, scaleNode, "y", ref scaleY, errLogger);
                                XmlHelper.importValue(settings, scaleNode, "z", ref scaleZ, errLogger);
                            }

                            location = new ModelReference(point, HeightConversion.ToEllipsoidal, relativeToGround, 0, new(scaleX, scaleY, scaleZ),
                                yaw, pitch, roll);
                        } // from KML
                    }
                    catch
                    {
                        // Any failure, such as a missing doc.kml or a malformed node, keeps the
                        // default location and clears the path, so Pack and GetPackSize skip the
                        // KML.
                        kmlFilePath = null;
                    }
                }

                //in case of KMZ: "archiveFS" is the InMemoryFS of the model's KMZ - the FullPath is the path inside the KMZ, so the only folder in its root
                //in a TMDL: rootPath is the archiveFS
                IModelLoaderHelper loaderHelper = tiledModelStoredObject == null ? 
                    new FileModelLoaderHelper(rootPath) : new TiledModelStoredObjectModelLoaderHelper(tiledModelStoredObject);
                // The model name is the last path segment, so for a .tmdl path it includes the
                // extension.
                var tiledModel = new TiledModel(Path.GetFileName(rootPath), rootPath, tilesFilePath, kmlFilePath, binStorageUsage, tiledModelStoredObject, loaderHelper);
                // The per-level lists must exist before the tiles load, because LoadTilesFromXml
                // fills them while it recurses.
                if(computeNeighbors)
                    tiledModel.TileLevels = new List<List<ModelTile>>();

                // Starts at float.MaxValue, so the first tile's resolution always becomes the
                // minimum. It ends as the finest resolution in the tree.
                var bestResolution = float.MaxValue;
                tiledModel.MaxTileLevel = LoadTilesFromXml(tiledModel, 0, null, tilesXml.folder, resolutionToMeter, ref bestResolution);
                if(computeNeighbors)
                    computeNeighborTiles(tiledModel);
                var bbox = computeBBox(tiledModel);

                // The helper may change the finest resolution by reference before Initialize
                // receives it.
                tiledModel.ModelLoaderHelper?.CheckBestResolution(ref bestResolution);
                tiledModel.Initialize(location, ModelUpAxis.Z, initialRotation, bbox, 1.0, bestResolution);

                return tiledModel;
            }
            catch
            {
                binStorageUsage?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Splits the connection into a JSON file and its folder. For example,
        /// ".../city/tileset.json" gives the folder ".../city" and the name "city", and ".../city"
        /// alone gets "tileset.json" appended. Then it picks a web or a file helper by the "http"
        /// prefix, loads the tileset and builds the model. The helper is disposed only when loading
        /// throws; otherwise the model owns it and releases it in Dispose.
        /// </summary>
        public static TiledModel LoadTiledCesiumModel(string connection)
        {
            string jsonPathOrUri, jsonFileShort, folderPathOrUri;
            if(connection.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
            {
                jsonPathOrUri = connection;
                jsonFileShort = PathEx.GetFileName(jsonPathOrUri);
                folderPathOrUri = PathEx.GetParentPath(jsonPathOrUri);
            }
            else
            {
                folderPathOrUri = connection;
                jsonFileShort = "tileset.json";
                jsonPathOrUri = PathEx.Combine(folderPathOrUri, jsonFileShort);
            }
            
            var tiledModelName = PathEx.GetFileName(folderPathOrUri);

            CesiumModelLoaderHelper cesiumModelLoaderHelper;
            if (jsonPathOrUri.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                // The cache storage is named after a hash of the tileset URI, so the same URI
                // always uses the same cache.
                var hash = Web3DTilesDownloadHelper.GetStableHash(jsonPathOrUri);
                // This local usage is disposed when the method ends. The helper receives a share
                // offered from it beforehand.
                using var memCache = TreeDictionaryCacheStorageFactory.Instance.GetTileCacheStorage($"3DTiles_{hash}");
                cesiumModelLoaderHelper = new WebCesiumModelLoaderHelper(new Generic3DTilesDownloadHelper(new HttpClient(), jsonPathOrUri), memCache.OfferShare(), null, 
                    memCache.Resource.Root, folderPathOrUri, new ActionQueueWorker(ApplicationInfo.WorkerThreadCount));
            }
            else
            {
                cesiumModelLoaderHelper = new FileCesiumModelLoaderHelper(jsonFileShort, folderPathOrUri, true, new ActionQueueWorker(ApplicationInfo.WorkerThreadCount));
            }

            try
            {
                var tiledModel = new TiledModel(tiledModelName, folderPathOrUri, jsonPathOrUri, null, null, null, cesiumModelLoaderHelper);

                DVector3? rtcCenter = null;
                // The helper can return an RTC centre by reference. If it does, that centre
                // becomes the origin of the east-north-up frame in the overload below.
                var tileset = cesiumModelLoaderHelper.GetTileset(ProcessInfo.NoDialog, null, false, ref rtcCenter);
                LoadTiledCesiumModel(tiledModel, tileset, rtcCenter);
                return tiledModel;
            }
            catch
            {
                cesiumModelLoaderHelper.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds the tile tree of a Cesium tileset into tiledModel and places it: the tiles are in
        /// ECEF, so the model's inherent matrix moves them into the east-north-up frame at the
        /// origin (longitude, latitude, ellipsoidal height in WGS84 degrees), which becomes the
        /// model's location. Without an origin the centre of the tiles' box is used.
        /// </summary>
        public static void LoadTiledCesiumModel(TiledModel tiledModel, Tileset tileset, DVector3? ddOrigin)
        {
            // LoadTiles is given resolution 0, so every tile takes its resolution from its
            // geometric error.
            var bestResolution = float.MaxValue;
            List<ModelTile> siblings = null;
            tiledModel.MaxTileLevel = LoadTiles(tiledModel, 0, null, ref siblings, tileset.Root, null, null, 0, ref bestResolution);
            var bbox = computeBBox(tiledModel);

            var ecef = EcefTransformation.Wgs84EcefTransformation;
            // Without an RTC origin, the centre of the union of the root boxes is converted from
            // ECEF to longitude, latitude and height and used instead.
            var origin = ddOrigin ?? ecef.FromEcef(bbox.Center);
            var o = ecef.ToEcef(origin);
            // Degrees to radians for the trigonometry below.
            double lon = origin.X * Math.PI / 180.0;
            double lat = origin.Y * Math.PI / 180.0;
            // Standard unit vectors of the local frame in ECEF at this longitude and latitude. For
            // example, at longitude 0 and latitude 0, east is (0,1,0), north is (0,0,1) and up is
            // (1,0,0).
            var east = new DVector3(-Math.Sin(lon), Math.Cos(lon), 0);
            var north = new DVector3(-Math.Sin(lat) * Math.Cos(lon), -Math.Sin(lat) * Math.Sin(lon), Math.Cos(lat));
            var up = new DVector3(Math.Cos(lat) * Math.Cos(lon), Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat));
            // Row vectors, as the tile transforms: first the origin is moved to 0, then the axes
            // are turned onto east, north and up.
            var toOrigin = Matrix4X4<double>.Identity;
            toOrigin.M41 = -o.X;
            toOrigin.M42 = -o.Y;
            toOrigin.M43 = -o.Z;
            // The columns are east, north and up, so a row vector times this matrix gives its dot
            // products with the three axes. Example at longitude 0 and latitude 0: the ECEF point
            // o+(10,0,0) becomes (10,0,0) after toOrigin and (0,0,10) after toEnu, that is, 10
            // units up.
            var toEnu = new Matrix4X4<double>(
                east.X, north.X, up.X, 0,
                east.Y, north.Y, up.Y, 0,
                east.Z, north.Z, up.Z, 0,
                0, 0, 0, 1);

            // The reference sits at the origin with no extra rotation or scale, because the
            // inherent matrix passed to Initialize already turns the tiles into the local frame.
            var reference = new ModelReference(new DPoint(origin, SpatRefHelpers.GcsWgs84), HeightConversion.ToEllipsoidal, false, 0,
                new DVector3(1, 1, 1), 0, 0, 0);
            tiledModel.ModelLoaderHelper?.CheckBestResolution(ref bestResolution);
            tiledModel.Initialize(reference, ModelUpAxis.Z, toOrigin * toEnu, bbox, 1.0, bestResolution);
        }

        /// <summary>
        /// The model box is the union of the root tiles' original boxes, built by folding in one
        /// root after another. It expects at least one root tile; with none, index 0 throws.
        /// </summary>
        private static DOrientedBoundingBox computeBBox(TiledModel tiledModel)
        {
            var modelTiles = tiledModel.RootTiles;
            var bbox = modelTiles[0].OrigBBox;
            for (int i=1;i< modelTiles.Count;i++)
            {
                bbox = DOrientedBoundingBox.ComputeUnion(ref bbox, ref modelTiles[i].OrigBBox);
            }
            return bbox;
        }

        /// <summary>
        /// Depth-first builder for a Cesium tile subtree. Each call creates one ModelTile, links it
        /// to its parent and siblings, and recurses into children whose content is not a JSON
        /// subtree. It returns the deepest level reached, so the root call's result is
        /// MaxTileLevel.
        /// </summary>
        public static int LoadTiles(TiledModel tiledModel, int level, ModelTile parent,  ref List<ModelTile> siblings, 
            Tile tile,  BoxedDInstanceMatrix nodeToRootTransform, BoxedDInstanceMatrix modelToRootTransform, float resolution, ref float bestResolution)
        {
            int maxLevel = level;

            if (tiledModel.TileLevels != null) 
            {
                // Because the traversal is depth-first, the first tile to reach a level finds
                // exactly `level` lists. That is why one Add at this moment is enough to keep the
                // index equal to the level.
                if (tiledModel.TileLevels.Count == level)
                {
                    if(level == 0) //list of level 0 is identical to RootTiles
                        tiledModel.TileLevels.Add(tiledModel.RootTiles);
                    else
                        tiledModel.TileLevels.Add(new List<ModelTile>());
                }
            }
            
            List<ModelTile> tileLevelTiles = null;
            if (level == 0)
            {
                tileLevelTiles = tiledModel.RootTiles;
            }
            else if(tiledModel.TileLevels != null) 
            {
                tileLevelTiles = tiledModel.TileLevels[level];
            }

            // After this call the two transforms include this tile's own transform. They are local
            // to this call and its children, so siblings keep their parent's transforms.
            GetCombinedTransform(ref nodeToRootTransform, ref modelToRootTransform, tile);
            
            float resolutionToMeter;
            // The negated test also catches NaN. A positive resolution is used as it is; otherwise
            // a tenth of the geometric error is used, or 1024 shifted right by the level when
            // there is no error. For example, an error of 40 gives 4, and a tile at level 3 with
            // no error gives 128.
            if (!(resolution > 0))
                resolutionToMeter = (float)((tile.GeometricError * 0.1) ?? 1024 >> level);
            else
                resolutionToMeter = resolution;
            bestResolution = Math.Min(bestResolution, resolutionToMeter);

            // The box is computed with the combined node transform, so all tile boxes share the
            // root frame.
            var modelTile = new ModelTile(tiledModel, tile.ModelLoaderHelper ?? tiledModel.ModelLoaderHelper, level, 0, tile.Content?.GetUri(),
                tile.BoundingVolume.GetBoundingBox(nodeToRootTransform), resolutionToMeter, nodeToRootTransform, modelToRootTransform);
            
            tileLevelTiles?.Add(modelTile);
            if (parent != null)
            {
                // The children of one parent share one list. It arrives by reference as the
                // parent's SubTiles field, so the first child creates that field and every later
                // child appends to it.
                if(siblings == null)
                    siblings = new List<ModelTile>();
                siblings.Add(modelTile);

                modelTile.Siblings = siblings;
                modelTile.ParentTile = parent;
            }
            else
            {
                // Root tiles use RootTiles as their siblings. Below level 0 without per-level
                // lists, tileLevelTiles is null, but every such tile has a parent anyway.
                modelTile.Siblings = tileLevelTiles;
            }

            if (tile.Children != null)
            {
                foreach (var child in tile.Children)
                {
                    var uri = child.Content?.GetUri();
                    // A child whose content is another tileset JSON is not descended into. Only
                    // its URI is recorded on this tile.
                    if (!string.IsNullOrEmpty(uri) && uri.EndsWith(".json", StringComparison.OrdinalIgnoreCase) )
                    {
                        modelTile.SubTreeUris ??= new List<string>(1);
                        modelTile.SubTreeUris.Add(uri);
                    }
                    else
                    {
                        // Passing half of the resolution keeps 0 at 0 in the Cesium path, so
                        // children also fall back to their own geometric error.
                        int max = LoadTiles(tiledModel, level + 1, modelTile, ref modelTile.SubTiles, child, 
                            nodeToRootTransform, modelToRootTransform, resolution / 2, ref bestResolution);
                        if (max > maxLevel)
                            maxLevel = max;
                    }
                }
            }
            
            return maxLevel;
        }

        /// <summary>
        /// Same tree building as LoadTiles, but from nested XML folders. Each tile's resolution is
        /// the folder's value multiplied by resolutionToMeter, so with a factor of 1 and a folder
        /// resolution of 0.5 the tile gets 0.5.
        /// </summary>
        private static int LoadTilesFromXml(TiledModel tiledModel, int level, ModelTile parent, TilesXmlFolder folder, float resolutionToMeter, ref float bestResolution)
        {
            int maxLevel = level;

            if (tiledModel.TileLevels != null) 
            {
                if (tiledModel.TileLevels.Count == level)
                {
                    if(level == 0) //list of level 0 is identical to RootTiles
                        tiledModel.TileLevels.Add(tiledModel.RootTiles);
                    else
                        tiledModel.TileLevels.Add(new List<ModelTile>());
                }
            }
            
            List<ModelTile> tileLevelTiles = null;
            if (level == 0)
            {
                tileLevelTiles = tiledModel.RootTiles;
            }
            else if(tiledModel.TileLevels != null) 
            {
                tileLevelTiles = tiledModel.TileLevels[level];
            }

            // With a stored object, the mesh string holds a number that is parsed as the tile's
            // position in the storage. For plain files the position stays 0 and the mesh string
            // serves as the model path.
            long pos = 0;
            if(tiledModel.tiledModelStoredObject != null)
                pos = long.Parse(folder.model.mesh, CultureInfo.InvariantCulture);
            var modelTile = new ModelTile(tiledModel, tiledModel.ModelLoaderHelper, level, pos, folder.model.mesh, 
                folder.extent.BoundingBox.ToOBB(), resolutionToMeter * folder.resolution);
            bestResolution = Math.Min(bestResolution, modelTile.Resolution);
            tileLevelTiles?.Add(modelTile);

            
            if (parent != null)
            {
                // Here the parent's SubTiles list is created directly, and it becomes the shared
                // sibling list of all children of that parent. computeNeighborTiles may replace it
                // later.
                if (parent.SubTiles == null)
                    parent.SubTiles = new List<ModelTile>();
                parent.SubTiles.Add(modelTile);
                modelTile.ParentTile = parent;
                modelTile.Siblings = parent.SubTiles;
            }
            else
            {
                modelTile.Siblings = tileLevelTiles;
            }

            if (folder.folder != null)
            {
                foreach (var child in folder.folder)
                {
                    int max = LoadTilesFromXml(tiledModel, level + 1, modelTile, child, resolutionToMeter, ref bestResolution);
                    if (max > maxLevel)
                        maxLevel = max;
                }
            }
            
            return maxLevel;
        }

        public override bool IsTiled => true;
        
        public override string Name { get; }


        public View3DSession Session { get; set; }

        public override string GetCopyright()
        {
            return copyright;
        }

        public override void Draw3D(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, bool isSelected)
        {
            var globalTransform = view.Transform;

            // The world box is moved into the view's local frame around vOrigin before it is
            // converted to float, which keeps the culling test precise for large coordinates.
            var bbox = globalTransform.getLocalFromWorldD(view.vOrigin, WorldBBox);
            var floatBBox = bbox.ToFloat();
            if (!Collision.FrustumIntersectsBox(view.Frustum, floatBBox))
                return;
            
            getWorldMatrix(bbox, out var modelMatrix);
            
            RenderInfo.Clear();
            CopyrightsHelper.Clear();
            // The effect mode is adjusted when the model matrix mirrors.
            effectMode = effectMode.Inverse(ModelMatrixIsMirror);
            foreach (var r in Session.Streaming.SortedResources)
            {
                // The loop relies on the order of SortedResources: the first resource marked for
                // deletion ends it, so any drawable resource after that one would be skipped.
                if (r.State == ResourceState.WillBeDeleted)
                    break;

                if (r.State == ResourceState.WillBeDrawn)
                {
                    if (r is ModelTile tile && tile.TiledModel == this)
                    {
                        tile.Draw3DEx(view, context, effectMode, modelMatrix);
                    }
                }
            }

            if (isSelected && view.vpType != VPType.vpShadowMap)
            {
                var sharedShaderParameters = view.Content.SharedShaderParameters;
                sharedShaderParameters.SetMaterialParameters(context, view.RenderOptions.SelectedColor);
                // A unit box line set is scaled by the box size and moved to its minimum corner,
                // so it outlines the model's float box.
                sharedShaderParameters.SetWorldMatrix(context, floatBBox.Max - floatBBox.Min, floatBBox.Min);

                PositionEffect positionEffect = view.Content.EffectPosition;
                positionEffect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList, view.EffectMode.NoShadowOrViewshed());
                positionEffect.Draw(context, view.Content.VbBoxLines01);
            }
            
            if (ShowRenderInfo)
            {
                {
                    if (RenderInfo.TileCount > 0 && view.vpType != VPType.vpShadowMap)
                    {
                        SharedShaderParameters sharedShaderParameters = view.Content.SharedShaderParameters;
                        sharedShaderParameters.WorldMatrix.SetValue(context, modelMatrix.ToFloat());
                        sharedShaderParameters.SetMaterialParameters(
                            context, Color3Ex.White3);

                        PositionEffect positionEffect = view.Content.EffectPosition;
                        positionEffect.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList, effectMode);


                        // The scratch buffer holds 24 vertices for each rendered tile, and only
                        // that span is drawn.
                        var nVertices = 24 * RenderInfo.RenderedTiles.Count;
                        if (debugBoxLines.Length < nVertices)
                            debugBoxLines = new VertexPosition[nVertices];
                        int offset = 0;
                        foreach (var tile in RenderInfo.RenderedTiles)
                        {
                            MeshCreation.CreateCubeLines(tile.OrigBBox, debugBoxLines, ref offset);
                        }

                        positionEffect.DrawUserPrimitives(context, debugBoxLines.AsSpan(0, nVertices));
                        // The format places the triangle count in slot 3 ahead of the tile count
                        // and the level, so the argument order differs from the text order.
                        Session.HUD.AddRenderInfo(string.Format("{0}: {3} Triangles; {1} tiles down to level {2}",
                            ShowRenderInfoName, RenderInfo.TileCount, (MaxTileLevel - RenderInfo.MaxLevel),
                            RenderInfo.TriangleCount));
                    }
                    // Cleared again after the HUD read, so the next pass starts from empty counts.
                    RenderInfo.Clear();
                }
            }

            if (view.vpType != VPType.vpShadowMap)
            {
                if (CollectCopyrights)
                {
                    String newCopyright = null;
                    
                    var copyrights = CopyrightsHelper.GetSortedCombinedCopyrights();
                    if (copyrights != null)
                        newCopyright = "Copyright: " + copyrights;
                    // The string comparison checks content, so the on-screen info is invalidated
                    // only when the text changes.
                    if (copyright != newCopyright)
                    {
                        copyright = newCopyright;
                        Session.OnScreenInfo.Invalidate();
                    }
                }
                else
                {
                    copyright = null;
                }
            }
        }

        /// <summary>
        /// Runs the base update first and then recomputes every tile's world box from the model
        /// matrix.
        /// </summary>
        protected override void updateModelReference()
        {
            base.updateModelReference();
            updateTileBoxes();
        }


        /// <summary>
        /// Sets the world box of the tile and of all tiles below it from the current model matrix.
        /// </summary>
        public void updateTileBoxesRecursive(ModelTile tile)
        {
            tile.WorldBBox = tile.OrigBBox.TransformedAABB(ModelMatrix);
            if (tile.SubTiles != null)
            {
                foreach (var subTile in tile.SubTiles)
                {
                    updateTileBoxesRecursive(subTile);
                }
            }
        }

        /// <summary>
        /// Applies a tile's own transform (3D Tiles: column-major 4x4, applied before its parent's):
        /// both the node and the model transform to the root become the tile's transform followed by
        /// the incoming one; a tile without a transform leaves them as they are.
        /// </summary>
        public static void GetCombinedTransform(ref BoxedDInstanceMatrix? nodeToRootTransform, ref BoxedDInstanceMatrix? modelToRootTransform, Tile tile)
        {
            // A tile without a transform leaves both references as they are, so shared parent
            // instances are passed through.
            var t = tile.Transform;
            if (t == null)
                return;
            var tileMatrix = new Matrix4X4<double>(t[0], t[1], t[2], t[3], t[4], t[5], t[6], t[7],
                t[8], t[9], t[10], t[11], t[12], t[13], t[14], t[15]);
            var node = nodeToRootTransform;
            var model = modelToRootTransform;
            // New boxed instances are created, so the parent's objects, which other children still
            // use, are never changed.
            nodeToRootTransform = new BoxedDInstanceMatrix(DInstanceMatrix.Create(node != null ? tileMatrix * node.Value.Matrix : tileMatrix));
            modelToRootTransform = new BoxedDInstanceMatrix(DInstanceMatrix.Create(model != null ? tileMatrix * model.Value.Matrix : tileMatrix));
        }

        /// <summary>
        /// With per-level tile lists: the siblings of each tile become the tiles of its level whose
        /// boxes touch its own, so that neighbours across parents are streamed together.
        /// </summary>
        private static void computeNeighborTiles(TiledModel tiledModel)
        {
            // Compares every pair of tiles within a level, so the cost grows with the square of
            // the level's size. Each tile's own box intersects itself, so a tile with a non-empty
            // box is in its own list.
            foreach (var levelTiles in tiledModel.TileLevels)
            {
                var boxes = new DBoundingBox[levelTiles.Count];
                for (int i = 0; i < boxes.Length; i++)
                    boxes[i] = levelTiles[i].OrigBBox.ToAABB();
                for (int i = 0; i < boxes.Length; i++)
                {
                    var neighbours = new List<ModelTile>();
                    for (int j = 0; j < boxes.Length; j++)
                    {
                        if (!DBoundingBox.Intersect(boxes[i], boxes[j]).isEmpty)
                            neighbours.Add(levelTiles[j]);
                    }
                    levelTiles[i].Siblings = neighbours;
                }
            }
        }

        private void updateTileBoxes()
        {
            foreach (var tile in RootTiles)
            {
                updateTileBoxesRecursive(tile);
            }

        }

        /// <summary>
        /// Sets the pass marks of a subtree back to 0. When the counter restarts, no stale mark can
        /// equal a new pass value.
        /// </summary>
        private void resetStreamIdxRecursive(ModelTile tile)
        {
            tile.StreamIdx = 0;
            if (tile.SubTiles != null)
            {
                foreach (var t in tile.SubTiles)
                {
                    resetStreamIdxRecursive(t);
                }
            }
        }

        /// <summary>
        /// Adds priorities for one streaming pass. When the model is drawn, root tiles always come
        /// first, then tiles from a best-first walk of the tree until the primitive budget is used
        /// up. Finally every loaded tile not reached in this pass is added with its non-drawn
        /// priority, so it can be released.
        /// </summary>
        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin,
            in BoundingFrustumEx frustum, bool isDrawn)
        {
            //assumption: there are no loaded resources that are clearly outside the view frustum - 
            //either they are too much away or in view next time

            if (streamIdx == uint.MaxValue)
            {
                foreach (var tile in RootTiles)
                {
                    resetStreamIdxRecursive(tile);
                }

                streamIdx = 1;
            }
            else
                streamIdx++;


            if (isDrawn)
            {
                //performance estimation is 36825600 for GForce GTX 1660 SUPER and larger for RTX 3090 and 4090, so is for powerful gaming computers that we want to target.
                //seems to perform well, when 2*StreamPerfRatingFactor*PerformanceRating is about 115200. 
                long idealPrimitiveCount = 2 * Session.StreamPerfRatingFactor * Session.UsedPerformanceRating * 115200;
                long reservedPrimitiveCount = 0;

                //Check drawn tiles:
                var rootTiles = RootTiles;
                foreach (var r in rootTiles)
                {
                    var prio = r.ComputePriority(origin, frustum, true, false);
                    r.StreamIdx = streamIdx;
                    // Subtracting moves the root priority towards the small end, which is the end
                    // the sorted list below takes first.
                    resourcePriorities.Add(new DXResourcePriority(prio.Resource, true, true, prio.Priority - 20000f));
                    reservedPrimitiveCount += r.PrimitiveCount;
                }

                //Check loaded tiles:
                if (MaxTileLevel > 0)
                {
                    //Sorted by priority:
                    var sortedList = new LinkedList<DXResourcePriority>();
                    // The sorted list is kept in ascending order of priority value, and the
                    // smallest is taken first. Only tiles whose priority reports them as drawn
                    // enter it, so hidden branches are never walked.
                    AddToSortedList(sortedList, rootTiles, origin, frustum, true);

                    while (sortedList.First != null)
                    {
                        var prio = sortedList.First.Value;
                        ModelTile tile = (ModelTile)prio.Resource;
                        sortedList.RemoveFirst();
                        // Tiles already marked in this pass, the roots included, are not added
                        // again, but their children are still queued below.
                        if (tile.StreamIdx != streamIdx)
                        {
                            tile.StreamIdx = streamIdx;
                            resourcePriorities.Add(prio);
                            reservedPrimitiveCount += tile.PrimitiveCount;
                            // The check comes after adding the tile, so the last tile may go over
                            // the budget. Breaking here also skips queueing its children.
                            if (reservedPrimitiveCount >= idealPrimitiveCount)
                            {
                                break;
                            }
                        }

                        if(tile.SubTiles != null)
                            AddToSortedList(sortedList, tile.SubTiles, origin, frustum, true);
                    }
                }
            }

            //Check rest:
            foreach (var tile in LoadedTiles.Keys)
            {
                if (tile.StreamIdx != streamIdx)
                {
                    resourcePriorities.Add(tile.ComputePriority(origin, frustum, false, true));
                }
            }
        }

        /// <summary>
        /// Inserts each drawn tile before the first entry with an equal or larger value. For
        /// example, inserting 3 into [1,3,5] gives [1,3(new),3,5], so among equal values the later
        /// one goes first.
        /// </summary>
        private static void AddToSortedList(LinkedList<DXResourcePriority> list, IEnumerable<ModelTile> tiles, in DVector3 origin, in BoundingFrustumEx frustum,  bool addAlreadyScheduledBonus)
        {
            foreach (var r in tiles)
            {
                var resPrio = r.ComputePriority(origin, frustum, true, addAlreadyScheduledBonus);
                if(resPrio.IsDrawn)
                {
                    var  sorted = list.First;
                    while(sorted != null && resPrio.Priority > sorted.Value.Priority)
                        sorted = sorted.Next;
                    if (sorted == null) //also used for an empty list
                        list.AddLast(resPrio);
                    else
                        list.AddBefore(sorted, resPrio);
                }
                
            }
        }

        /// <summary>
        /// Ray picking. The ray is first tested against the world box, where t&gt;1 lies beyond the
        /// ray's end. Then each root tile is tested with the ray in the local frame, and
        /// closestDist is shrunk from 1 to the nearest hit.
        /// </summary>
        public override bool Intersects3D(ViewSettings view, in DRay ray, out float closestDist)
        {
            closestDist = 1;

            if (!DCollision.RayIntersectsBox(ray, WorldBBox, out var t) || t > 1)
                return false;

            var globalTransform = view.Transform;
            var bbox = globalTransform.getLocalFromWorldD(view.vOrigin, WorldBBox);

            getInverseWorldMatrix(bbox, out var invWorldMatrix);
            var localRay = view.Transform.getLocalFromWorldD(view.vOrigin, ray);

            // The root tiles are tested under the streaming lock, after the reset call, so the
            // streaming state cannot change while the tile tree is searched.
            lock (Session.Streaming.SchedulingLock)
            {
                Session.Streaming.ResetResourceCanBeDrawnIfChanged();

                bool found = false;
                foreach (var tile in RootTiles)
                {
                    // The non-short-circuit |= makes every root tile be tested, so a nearer hit in
                    // a later root can still lower closestDist.
                    found |= tile.Intersects3D(ray, invWorldMatrix, localRay, ref closestDist);
                }

                return found;
            }
        }

        public override int GetPrimitiveCount2D()
        {
            return 0; // 2D rendering is not supported
        }

        public override bool SupportsDrawing2D => false;

        public override void Draw2D(DrawMapInfo mapInfo, Renderer renderer, Symbology symbology)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Packs according to the source. A stored object is copied into a new stored object. A
        /// Cesium model is written by its helper as tileset.json. Plain files are copied with their
        /// paths relative to RootPath kept. The return value is the path of the packed model inside
        /// the pack.
        /// </summary>
        public override string Pack(PackAndGoSettings packAndGoSettings, CompressionType compressionType)
        {
            if(tiledModelStoredObject != null)
            {
                var destPath = packAndGoSettings.GetFreeFileName(Path.Combine("Models", Name));
                var tiledModelCompressionType = compressionType;
                //Only compress Draco textures!
                if (tiledModelStoredObject.TextureFormat != ModelTextureFormat.Draco)
                    tiledModelCompressionType = CompressionType.None;
                // The copy goes either into the pack's shared binary storage under destPath, or
                // into a new storage file at destPath that holds one object named TiledModel.tmdl.
                // In both cases the tile XML is GZip-compressed and the data uses the chosen
                // compression.
                if(packAndGoSettings.IsBinaryStorage)
                {
                    using var binStorageUsage = packAndGoSettings.GetBinaryStorageUsageOffer().Take();
                    var newTmdl = new TiledModelStoredObject(binStorageUsage.Resource, destPath, tiledModelStoredObject,
                        CompressionType.GZipOptimal, compressionType, tiledModelCompressionType);
                }
                else
                {
                    var binPath = Path.Combine(packAndGoSettings.Folder, destPath);

                    using var binStorageUsage = BinStoragePool.Default.OpenStorage(binPath, true);
                    var newTmdl = new TiledModelStoredObject(binStorageUsage.Resource, "TiledModel.tmdl", tiledModelStoredObject,
                        CompressionType.GZipOptimal, compressionType, tiledModelCompressionType);
                }
                
                return destPath;
            }
            
            if(ModelLoaderHelper is CesiumModelLoaderHelper cesiumModelLoaderHelper)
            {
                var folder = packAndGoSettings.DeterminePackedRelativePath(FileHelpers.CleanFileName(Name, false), "Models");
                var jsonFile = "tileset.json";
                var outPath = Path.Combine(folder, jsonFile);
                cesiumModelLoaderHelper.PackTileset(TilesFilePath, folder, jsonFile, packAndGoSettings, compressionType);
                return outPath;
            }

            //just pack the uncompressed files - a copying from memory to memory wouldn't make sense
            var pathInAppInfo = RootPath;
            var packedFolder = packAndGoSettings.DeterminePackedRelativePath(pathInAppInfo, "Models");

            // Each file keeps its path relative to the model root, so the tiles file, the KML and
            // the tile models keep their layout inside the packed folder.
            var relativePath = PathEx.RelativePathTo(pathInAppInfo, TilesFilePath);
            var resultPath = Path.Combine(packedFolder, relativePath);
            packAndGoSettings.PackFileTo(TilesFilePath, resultPath);
            if (!string.IsNullOrEmpty(KmlFilePath))
            {
                var relativePathKml = PathEx.RelativePathTo(pathInAppInfo, KmlFilePath);
                var destKml = Path.Combine(packedFolder, relativePathKml);
                packAndGoSettings.PackFileTo(KmlFilePath, destKml);
            }

            using var progress = packAndGoSettings.ProcessInfo.Pbc?.Create($"Packing {Name}",
                ProgressStyle.Marquee);
            
            // Despite its name, rootTiles here holds every tile, and n is one over that count.
            var rootTiles = getAllTiles();
            var n = 1.0 / rootTiles.Count;

            foreach (var t in rootTiles)
            {
                // The model file of each tile and the files it references are copied with the
                // requested compression, and a cancellation request is checked after each file.
                foreach (var path in EnumerateTileModelFiles(t.ModelPath))
                {
                    var rel1 = PathEx.RelativePathTo(pathInAppInfo, path);
                    var dest = Path.Combine(packedFolder, rel1);

                    packAndGoSettings.PackFileTo(path, dest, null, compressionType);
                    progress?.IncrementProgress(n);
                    packAndGoSettings.ProcessInfo.ThrowIfCancellationRequested();
                }
            }

            return resultPath;
        }

        /// <summary>
        /// Breadth-first list of all tiles. Sub-tiles are appended while the index moves forward
        /// and the count is re-read on each step, so the order is roots, then level 1, and so on.
        /// </summary>
        private List<ModelTile> getAllTiles()
        {
            var result = new List<ModelTile>();
            result.AddRange(RootTiles);
            for(int i=0;i<result.Count;i++)
            {
                var subTiles = result[i].SubTiles;
                if (subTiles != null)
                    result.AddRange(subTiles);
            }
            return result;
        }

        /// <summary>
        /// Computes the size once and caches it. For Cesium it is an estimate of 50000 bytes per
        /// tile. For a stored object it is the XML size plus the uncompressed data and texture
        /// sizes. Otherwise it is the sum of the distinct file sizes. The result is reported as one
        /// entry keyed by TilesFilePath.
        /// </summary>
        public override Dictionary<string, long> GetPackSize()
        {
            if (cachedPackSize == null)
            {
                // Paths are counted once each, so a buffer or texture shared by several tiles adds
                // its size only once.
                UniqueList<string> processedPaths = new();
                long size = 0;

                if (ModelLoaderHelper is CesiumModelLoaderHelper cesiumModelLoaderHelper)
                {
                    size = getAllTiles().Count * 50000L;
                }
                else if(tiledModelStoredObject != null)
                {
                    if (!processedPaths.Contains(tiledModelStoredObject.FullPath))
                    {
                        size += tiledModelStoredObject.UncompressedLength;
                        size += tiledModelStoredObject.Data.GetTotalUncompressedSize();
                        size += tiledModelStoredObject.TextureData.GetTotalUncompressedSize();
                        processedPaths.Add(tiledModelStoredObject.FullPath);
                    }
                }
                else
                {
                    if (!processedPaths.Contains(TilesFilePath))
                    {
                        size += FS.GetFileSizeSafe(TilesFilePath);
                        processedPaths.Add(TilesFilePath);
                    }

                    if (!string.IsNullOrEmpty(KmlFilePath) && !processedPaths.Contains(KmlFilePath))
                    {
                        size += FS.GetFileSizeSafe(KmlFilePath);
                        processedPaths.Add(KmlFilePath);
                    }

                    foreach (var t in getAllTiles())
                    {
                        foreach (var path in EnumerateTileModelFiles(t.ModelPath))
                        {
                            if (!processedPaths.Contains(path))
                            {
                                size += FS.GetFileSizeSafe(path);
                                processedPaths.Add(path);
                            }
                        }
                    }
                }

                cachedPackSize = size;
            }

            return new()
            {
                {TilesFilePath, cachedPackSize.Value}
            };
        }

        /// <summary>
        /// Lazy iterator: a model file is opened only when enumeration goes past the first path. It
        /// yields the model path and then, for .gltf, the buffer and image URIs, or for .ply, the
        /// texture files, all resolved against the model's folder. Entries with an empty URI are
        /// skipped.
        /// </summary>
        private IEnumerable<string> EnumerateTileModelFiles(string modelPath)
        {
            if(modelPath != null)
            {
                string fullPath = Path.Combine(RootPath, modelPath);
                yield return fullPath;
                
                if (modelPath.EndsWith(".gltf", StringComparison.InvariantCultureIgnoreCase))
                {
                    using var fileStreamReader = FS.OpenFile(fullPath);
                    Gltf gltf = JsonHelper.DeserializeFromStream<Gltf>(fileStreamReader.Stream);
                    
                    var dir = Path.GetDirectoryName(fullPath);
                    if (gltf.Buffers != null)
                    {
                        foreach (var buffer in gltf.Buffers)
                        {
                            if (!string.IsNullOrEmpty(buffer.Uri))
                            {
                                yield return Path.Combine(dir, buffer.Uri);
                            }
                        }
                    }

                    if (gltf.Images != null)
                    {
                        foreach (var image in gltf.Images)
                        {
                            if (!string.IsNullOrEmpty(image.Uri))
                            {
                                yield return Path.Combine(dir, image.Uri);
                            }
                        }
                    }
                }
                else if (modelPath.EndsWith(".ply", StringComparison.InvariantCultureIgnoreCase))
                {
                    using var fileStreamReader = FS.OpenFile(fullPath);
                    using var ply = PlyFile.Open(fileStreamReader.Stream);
                    if (ply.TextureFiles.Count > 0)
                    {
                        var dir = Path.GetDirectoryName(fullPath);
                        foreach (var f in ply.TextureFiles)
                        {
                            yield return Path.Combine(dir, f);
                        }
                    }
                }
            }
        }

        public override void DisposeResources()
        {
        }

        /// <summary>
        /// Clears the tile lists and releases the binary storage and the loader helper. Those two
        /// are the objects the loaders hand to the model.
        /// </summary>
        public override void Dispose()
        {
            DisposeResources();
            RootTiles.Clear();
            TileLevels?.Clear();
            binStorageUsage?.Dispose();
            ModelLoaderHelper?.Dispose();
        }

        /// <summary>
        /// Low and Medium lower LodQuality and raise LodDistanceExponent by set amounts. Any other
        /// value, including unlisted ones, restores 1 and 1.
        /// </summary>
        public void SetQuality(TiledModelQuality tiledModelQuality)
        {
            switch (tiledModelQuality)
            {
                case TiledModelQuality.Low:
                    LodQuality = 0.8f;
                    LodDistanceExponent = 1.105f;
                    break;
                case TiledModelQuality.Medium:
                    LodQuality = 0.9f;
                    LodDistanceExponent = 1.075f;
                    break;
                default:
                    LodQuality = 1;
                    LodDistanceExponent = 1;
                    break;
            }
        }

        public class CopyrightCounter
        {
            public int Count = 1;
        }
    }
}
