/*
 * Places a point on the map that carries one or more file paths or web addresses, separated by
 * semicolons, shows them as its label, and opens them from the context menu. Opening resolves
 * relative paths against the project folder, copies files that live inside archives into a
 * temporary folder, and then passes the path to the shell. Export writes the entries as relative
 * paths or packs archived resources into the package, and import resolves them back to absolute
 * paths. The single url field drives the label text, hit testing, menu items, export and pack
 * size.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public sealed class MultimediaLayer : PointLayer
    {
        /// <summary>
        /// One or more entries separated by ';'. It can be null, as the null and empty checks
        /// before it is split elsewhere show.
        /// </summary>
        string url;
        /// <summary>
        /// determines the sort index in the treeview
        /// </summary>
        public override decimal SortIndex => 5.1m;
        /// <summary>
        /// A null symbology takes the multimedia style from the manager's graphics settings. The
        /// layer always starts Z-aware with relative heights at height 0.
        /// </summary>
        public MultimediaLayer(MapViewerManager main, string name, string url, LibGo.Vector.DPoint point, Symbology symbology)
            : base(main, name, point, symbology ?? main.GraphicsSymbology.MultimediaSymbology.Create())
        {
            this.url = url;
            this.IsZAware = true;
            this.RelativeHeights = true;
            this.Height = 0;
        }

        [PropGrid]
        [Category("Multimedia")]
        [Editor(typeof(MultiUrlTypeEditor), typeof(UITypeEditor))]
        [NotImportable]
        [NotExportable]
        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                // The name follows the URL only while it still equals the old URL, so a name the
                // user set is kept. The comparison must happen before the assignment below, or it
                // would test against the new value.
                if (Name == url)
                {
                    SetName(value);
                }
                url = value;
            }
        }

        [PropGrid]
        [Category("Multimedia")]
        public bool OnlyShowFileName { get; set; }

        public override void UpdateLayerIcon()
        {
            Bitmap icon = (Bitmap)ResLibViewerImages.MultimediaLayer.Clone();
            this.AddOverlayIcon(icon);
            this.NodeIcon = new ImageIconDrawer(icon, Symbology.GetDefaultIconSize());
        }

        public override string GetReplacedText()
        {
            string lines = string.Empty;
            // Each entry becomes its own line, empty entries included, and every line ends with a
            // newline. For example, "x\a.jpg;b.mp4" with OnlyShowFileName set gives "a", newline,
            // "b", newline.
            foreach (string url in url.Split(';'))
            {
                string text = url;
                if (this.OnlyShowFileName)
                {
                    try
                    {
                        // If the path cannot be parsed, the catch keeps the raw entry, so the
                        // label still shows something.
                        text = Path.GetFileNameWithoutExtension(url);
                    }
                    catch 
                    {
                        text = url;
                    }
                }
                lines = lines + text + Environment.NewLine;
            }
            return lines;
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
        {
            try
            {
                if (this.DrawPoint != null && nodeStates.IsChecked(this) && this.IsInScaleRange(mapInfo.MapScale))
                {
                    float scale = 1f;
                    if (this.referenceScaleRendering)
                    {
                        scale = (float)((this.referenceScale / mapInfo.MapScale));
                    }
                    // With disentangle set, the underlying Geometry is drawn as well. DrawPoint is
                    // always drawn and is the point the label is placed at.
                    if (this.disentangle)
                    {
                        renderer.DrawGeometry(Geometry, mapInfo, this.symbology, scale);
                    }
                    renderer.DrawGeometry(this.DrawPoint, mapInfo, this.symbology, scale);
                    if (this.symbology.ShowLabel)
                    {
                        int x = 0;
                        int y = 0;
                        mapInfo.MapToPixel(this.DrawPoint.X, this.DrawPoint.Y, out x, out y);
                        renderer.DrawLabel(this.GetReplacedText(), x, y, mapInfo, this.symbology, scale);
                    }
                }
            }
            catch (Exception ex)
            {
                this.OnDrawException(ex);
            }
        }

        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            contextmenustrip.Items.Add(new ToolStripSeparator());
            // One item per non-blank entry, with the text set to the menu prefix, a space and the
            // entry. OnOpenMultimedia removes that prefix to get the entry back, so the two
            // methods have to use the same format.
            foreach (string url in url.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                contextmenustrip.Items.Add(ResLibViewerStrings.Open_Multimedia + " " + url, ResLibViewerImages.MultimediaLayer, new EventHandler(this.OnOpenMultimedia));
            }
        }
        #region open Folder
        public static void OpenMultimedia(string acturl, string dir, string tempFolder)
        {
            if (acturl == null) return;
            try
            {
                // A relative entry is resolved against dir first. Failures are only logged, so the
                // user sees no error.
                acturl = GetAbsoluteUrl(acturl, dir);
                OpenMultimedia(acturl, tempFolder);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
        public static void OpenMultimedia(string acturl, string tempFolder)
        {
            if (acturl == null) return;
            try
            {
                // Only a path that points to a file inside an existing archive is copied out. It
                // goes to a free file name with the same name and extension in the temp folder,
                // and that copy is what gets opened. Plain files and web addresses go straight to
                // the shell.
                if (FS.TryDetermineExistingArchivePath(acturl, out string archivefile, out var fileInArchivePath) && fileInArchivePath != null)
                {
                    using(var handler = FS.OpenFile(acturl))
                    {
                        acturl = QUARONEX.LibGo.Helpers.FileHelpers.getFreeFilePath(tempFolder, Path.GetFileNameWithoutExtension(acturl), Path.GetExtension(acturl), true);
                        Stream stream = handler.Stream;
                        using (FileStream file = File.Create(acturl))
                        {
                            stream.CopyTo(file);
                        }
                    }
                }

                // Shell execution lets the operating system choose the application or browser for
                // the path.
                Process.Start(new ProcessStartInfo(acturl) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
        public void OnOpenMultimedia(object sender, EventArgs args)
        {
            try
            {
                // Main.Project can be null, in which case no project folder is passed and
                // GetAbsoluteUrl skips the folder-relative lookup.
                OpenMultimedia((sender as ToolStripItem).Text.Replace(ResLibViewerStrings.Open_Multimedia + " ",""), Main.Project?.ProjectFolder, Main.UniqueTempFolder);
            }
            catch (Exception ex) { GlobalLog.LogError(ex); }
        }
        #endregion

        /// <summary>
        /// Gives the label's rectangle in map coordinates around DrawPoint, or an empty extent when
        /// there is no point or no URL.
        /// </summary>
        public QUARONEX.LibGo.Vector.Extent GetLabelBoundings(DrawMapInfo mapInfo)
        {
            if (this.DrawPoint == null || string.IsNullOrEmpty(this.url))
            {
                return QUARONEX.LibGo.Vector.Extent.Empty;
            }
            float scale = 1f;
            if (this.referenceScaleRendering)
            {
                scale = (float)((this.referenceScale / mapInfo.MapScale));
            }
            // The label is measured in pixels at the map DPI times the reference scale factor, so
            // the box matches the size the label is drawn at.
            RectangleF bounds = this.symbology.GetGdiSymbology(new SymbolSettings(SymbolCacheInstance.DefaultSymbolCacheInstance, mapInfo.DPI * scale)).Labeling.GetBounds(this.GetReplacedText());
            QUARONEX.LibGo.Vector.Extent extent = new QUARONEX.LibGo.Vector.Extent();
            // Pixel offsets become map units through CellSize, and Y is flipped because pixel Y
            // grows downward. With bounds.Y = -10, Height = 15 and CellSize.Y = 2, Max.Y is
            // DrawPoint.Y + 20 and Min.Y is Max.Y - 30.
            extent.Min.X = this.DrawPoint.X + ((double)bounds.X * mapInfo.CellSize.X);
            extent.Max.Y = this.DrawPoint.Y - ((double)bounds.Y * mapInfo.CellSize.Y);
            extent.Max.X = extent.Min.X + ((double)bounds.Width * mapInfo.CellSize.X);
            extent.Min.Y = extent.Max.Y - ((double)bounds.Height * mapInfo.CellSize.Y);
            return extent;
        }

        /// <summary>
        /// The URL when the map position lies on this layer's label; otherwise null.
        /// </summary>
        public string GetUrlAtPoint(QUARONEX.LibGo.Vector.DVector2 mapPos, DrawMapInfo mapInfo)
        {
            QUARONEX.LibGo.Vector.Extent extent = GetLabelBoundings(mapInfo);
            // The whole url string is returned, with all its entries, not just the entry under the
            // cursor.
            return extent.isPointInside(mapPos) ? url : null;
        }

        #region Export

        public override XmlNode ExportGraphicsToKml(KmlExport kmlExport)
        {
            XmlNode xmlNode = base.ExportGraphicsToKml(kmlExport);
            string val = GetRelativeUrls(kmlExport.ExportSettings, this.url);
            kmlExport.ExportSettings.exportValue(kmlExport.xmlDoc, xmlNode, "URL", val);
            return xmlNode;
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            string val = string.Empty;
            // When packing, each entry is resolved against the project folder and then made
            // relative. An entry that resolves to an existing archive path is copied into
            // "Resources", and its packed path is written instead.
            if (exportSettings.PackResource)
            {
                if (!string.IsNullOrEmpty(url))
                {
                    foreach (string relpath in url.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string url0 = GetAbsoluteUrl(relpath.Trim(),Main?.Project?.ProjectFolder);
                        string url2 = exportSettings.GetRelativePath(url0,true);
                        try
                        {
                            if (FS.TryDetermineExistingArchivePath(url0, out var archivefile, out var fileInArchivePath))
                            {
                                url2 = exportSettings.PackFile(url0, "Resources");
                            }
                        }
                        catch (Exception ex)
                        {
                            // If packing fails, an entry under settings other than
                            // PackAndGoSettings is left out of the exported value. Under
                            // PackAndGoSettings a warning is logged and the relative path is kept.
                            if (!(exportSettings is PackAndGoSettings pgSettings))
                                continue;
                            pgSettings.ProcessInfo.LogWarning(ex.Message);
                        }
                        val = val + url2 + ";";
                    }
                    // Removes the trailing separator, turning "a;b;" into "a;b". With no entries
                    // the result is empty.
                    val = val.Trim(';');
                }
            }
            else
            {
                val = GetRelativeUrls(exportSettings, this.url);
            }
            exportSettings.exportValue(XmlDoc, xmlNode, "URL", val);
            return xmlNode;
        }

        public override long GetPackSize(PackAndGoLayerSettings packAndGoLayerSettings, UniqueList<string> packedFiles)
        {
            // Adds the size of each entry that resolves to an existing path and is not already in
            // packedFiles, then adds the base size. This method only reads packedFiles, and
            // failures count as zero.
            long packSize = 0;
            if (!string.IsNullOrEmpty(url))
            {
                foreach (string relpath in url.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string fullpath = GetAbsoluteUrl(relpath.Trim(), Main.Project?.ProjectFolder);
                    if (!packedFiles.Contains(fullpath))
                    {
                        try
                        {
                            if (FS.TryDetermineExistingArchivePath(fullpath, out var archivefile, out var fileInArchivePath))
                            {
                                packSize += FS.GetFileSizeSafe(fullpath);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            packSize += base.GetPackSize(packAndGoLayerSettings, packedFiles);
            return packSize;
        }
        public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            importSettings.importAttribute(xmlNode, "Name", ref name, errorLogger);
            // If the stored geometry is not a DPoint, the cast yields null.
            DPoint geometry = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger) as DPoint;
            string url = null;
            importSettings.importValue( xmlNode, "URL", ref url, errorLogger);
            // Here resolveWithoutKey is false, while the KML import passes true.
            string url2 = GetAbsoluteUrls(importSettings, url, false);
            MultimediaLayer layer = new MultimediaLayer(importSettings.Main, name, url2, geometry, null);
            layer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            // Set again after the stored properties are applied, so a stored value cannot switch
            // Z-awareness off.
            layer.IsZAware = true;
            return layer;
        }
        /// <summary>
        /// Trims each entry, drops empty ones and joins the results with ';'. A null or empty input
        /// gives an empty string.
        /// </summary>
        private static string GetRelativeUrls(ExportImportSettings exportSettings, string url)
        {
            string val = "";
            if (!string.IsNullOrEmpty(url))
            {
                foreach (string relpath in url.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    val += exportSettings.GetRelativePath(relpath.Trim(),true) + ";";
                }
                val = val.Trim(';');
            }
            return val;
        }

        private static string GetAbsoluteUrls(ExportImportSettings importSettings, string relativeurl, bool resolveWithoutKey)
        {
            string val = "";
            if (!string.IsNullOrEmpty(relativeurl))
            {
                foreach (string relpath in relativeurl.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    val += importSettings.GetAbsolutePath(relpath.Trim(), resolveWithoutKey) + ";";
                }
                val = val.Trim(';');
            }
            return val;
        }
        private static string GetAbsoluteUrl(string acturl, string dir)
        {
            // An entry that already exists as a file, directory or archive path, or that starts
            // with a web or ftp prefix, is returned unchanged.
            if (QUARONEX.LibGo.Helpers.FileHelpers.CheckFileExists(acturl, 1000) || System.IO.Directory.Exists(acturl) || acturl.StartsWith("http://", System.StringComparison.InvariantCultureIgnoreCase) || acturl.StartsWith("ftp://", System.StringComparison.InvariantCultureIgnoreCase) || acturl.StartsWith("https://", System.StringComparison.InvariantCultureIgnoreCase) || acturl.StartsWith("www.", System.StringComparison.InvariantCultureIgnoreCase) || FS.TryDetermineExistingArchivePath(acturl, out var _, out var _))
            {
                return acturl;
            }
            if (!string.IsNullOrWhiteSpace(dir))
            {
                // Otherwise the entry is tried relative to dir. If that is not found either, the
                // original entry is returned as it was.
                if (QUARONEX.LibGo.Helpers.FileHelpers.CheckFileExists(Path.Combine(dir, acturl), 1000) || FS.TryDetermineExistingArchivePath(Path.Combine(dir, acturl), out _, out _))
                {
                    return Path.Combine(dir, acturl);
                }
            }
            return acturl;
        }

        public static new BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DPoint geometry = KmlImport.ImportGeometry(kmlImport.ImportSettings,node,errorLogger) as DPoint;
            string url = null;
            kmlImport.ImportSettings.importValue(node, "URL", ref url, errorLogger);
            string relativeurl = GetAbsoluteUrls(kmlImport.ImportSettings, url, true);
            // When the node has no usable style, an empty Symbology is passed, so the
            // constructor's multimedia default is not used.
            if (!kmlImport.TryGetSymbology(node, out var symbology, errorLogger))
            {
                symbology = new Symbology();
            }
            MultimediaLayer multimediaLayer = new MultimediaLayer(kmlImport.MapViewerManager, name, relativeurl, geometry, symbology);
            multimediaLayer.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            multimediaLayer.IsZAware = true;
            string description = null;
            if (kmlImport.ImportSettings.importOptionalValue(node, "description", ref description, errorLogger))
            {
                multimediaLayer.Description = description;
            }
            return multimediaLayer;
        }
        #endregion
        protected override void UpdatePropertyVisibilityInternal()
        {
            base.UpdatePropertyVisibilityInternal();
            // Hides grid properties that do not apply to this layer type. This runs after the base
            // method, so the base cannot make them visible again.
            this.propBag["UseForViewShed"].Browsable = false;
            this.propBag["Text"].Browsable = false;
            this.propBag["CastAndReceiveShadows"].Browsable = false;
        }
    }
}
