/*
 * Lets the user query a WMS server's capabilities, pick layers, and add them to the map viewer as
 * raster layers. The get-layers button fetches the capabilities XML, fills the image-format combo,
 * collects layer descriptions into layerInfos and shows them through fillLayers. Checking layers
 * in the list recomputes the offered coordinate systems and a suggested scale. The load button
 * turns the checked layers into WmsConfig objects, one combined or one per layer, probes the
 * server with a small test image to set band count and data type, and hands the resulting
 * RasterLayer objects to the MapViewerManager. Load relies on layerInfos and the EPSG list already
 * filled by an earlier fetch and check.
 */
using QUARONEX.LibGo.Data.Raster;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Vector;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Helpers;
using System.Net;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using System.IO;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ConnectWmsForm : Form
    {
        /// <summary>
        /// Viewer manager the new layers are added to; it also supplies the current spatial
        /// reference, the saved URL list and the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Service title read from the capabilities Service/Title node; it names the single raster
        /// built when layers are combined.
        /// </summary>
        private string servicetitle;
        /// <summary>
        /// Listable layers from the last fetch, keyed by layer name; getLayers fills it and
        /// fillLayers reads it.
        /// </summary>
        readonly Dictionary<string, WmsLayerInfo> layerInfos = new Dictionary<string, WmsLayerInfo>();
        /// <summary>
        /// Supported GetMap formats mapped to whether a transparent image is requested. Lookups
        /// ignore case, and the key order sets the order of the format combo box.
        /// </summary>
        readonly Dictionary<string, bool> imageFormats = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase) {
            { "image/jpeg"                      ,false},
            { "image/png"                       ,true },
            { "image/png8"                      ,true },
            { "image/tiff"                      ,false},
            { "image/gif"                       ,true },
            { "image/png; mode=8bit"            ,true },
        };

        /// <summary>
        /// The form needs the viewer manager for every later action, so it is taken here and kept.
        /// </summary>
        public ConnectWmsForm(MapViewerManager main)
        {
            InitializeComponent();
            // DPI fixes run after InitializeComponent, because they act on the controls that call
            // creates.
            this.FixDpiScalingIssues();
            this.main = main;
            // This is only the default version; a "version=" already in the URL wins in
            // GetCapabilities.
            comboBox_Version.Text = "1.3.0";

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        private string GetUrl()
        {
            string url = textBox_url.Text;
            url = MiscHelpers.ReplaceString(url, "request=GetCapabilities", "", StringComparison.InvariantCultureIgnoreCase);
            url = MiscHelpers.ReplaceString(url, "service=WMS", "", StringComparison.InvariantCultureIgnoreCase);
            // Each removal leaves its '&' behind, so trailing ones are trimmed in a loop before a
            // lone '?' is dropped.
            while (url[url.Length - 1] == '&')
                url = url.Substring(0, url.Length - 1);
            if (url[url.Length - 1] == '?')
                url = url.Substring(0, url.Length - 1);
            // The check is case-sensitive. A URL with an existing "styles=" is returned without a
            // '?' being added.
            if (!url.Contains("styles="))
            {
                if (url.Contains('?')) url += "&styles=";
                else url += "?styles=";
            }
            return url;
        }

        /// <summary>
        /// The order of steps matters here. The capabilities are fetched, and may be fetched again
        /// from the advertised GetMap URL. Then the formats and the layer list are rebuilt, and the
        /// coordinate-system list is cleared so the next check fills it again.
        /// </summary>
        private void button_GetLayers_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBox_url.Text))
            {
                // Only an empty box is rejected here; a URL made only of the stripped parts
                // reaches GetUrl.
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text);
                return;
            }
            Cursor = Cursors.WaitCursor;
            var errorLogger = new ImportErrorLogger();
            var importSettings = new ExportImportSettings(null);
            // It holds the fetched XML so a failure after parsing can be logged with the document.
            // It stays empty if the request itself fails.
            string data = "";
            try
            {
                var xmlDoc = GetCapabilities();

                if (!checkBox_IgnoreGetMapUrl.Checked)
                {
                    // The server's own GetMap address replaces the typed URL in the text box. A
                    // second GetCapabilities then runs against it, so later loads use that
                    // address.
                    string newMapRequestUrl = GetGetMapUrl(importSettings, xmlDoc, errorLogger);
                    if (!string.IsNullOrWhiteSpace(newMapRequestUrl))
                    {
                        //String base URL of the GetMap || DCPType | HTTP || Get || OnlineResource || xlink:href
                        textBox_url.Text = newMapRequestUrl;
                        xmlDoc = GetCapabilities();
                    }
                }

                data = xmlDoc.InnerXml;
                // This default stays when there is no Service/Title node.
                servicetitle = "WMS layer";

                var docElement = xmlDoc.DocumentElement;
                var serviceNode = XmlHelper.GetFirstChildNode(docElement, "Service");
                if (serviceNode != null)
                {
                    var nodeTitle = XmlHelper.GetFirstChildNode(serviceNode, "Title");
                    if (nodeTitle != null)
                        XmlHelper.TryGetValueFromXml(importSettings, nodeTitle, ref servicetitle, errorLogger);
                }

                var capabilityNode = XmlHelper.GetFirstChildNode(docElement, "Capability");
                // GetFirstChildNode is nested, so a missing Capability or Request node is passed
                // straight into the next lookup.
                var nodeGetMap = XmlHelper.GetFirstChildNode(
                    XmlHelper.GetFirstChildNode(capabilityNode, "Request"),
                                                                            "GetMap");

                List<string> supportedFormats = new List<string>();
                foreach (var formatNode in XmlHelper.GetChildNodes(nodeGetMap, "Format"))
                {
                    // Formats are lowercased, because List.Contains below compares exactly and the
                    // imageFormats keys are lowercase.
                    supportedFormats.Add(formatNode.InnerText.ToLower());
                }
                comboBox_ImageFormat.Items.Clear();
                foreach (var format in imageFormats.Keys)
                {
                    if (supportedFormats.Contains(format))
                        comboBox_ImageFormat.Items.Add(format);
                }
                // When the server lists none of the known formats, jpeg is offered, so
                // SelectedIndex 0 is always valid.
                if (comboBox_ImageFormat.Items.Count == 0)
                    comboBox_ImageFormat.Items.Add("image/jpeg");
                comboBox_ImageFormat.SelectedIndex = 0;

                // The dictionary is cleared before the walk, because getLayers skips names that
                // are already present.
                layerInfos.Clear();
                getLayers(importSettings, capabilityNode, null, errorLogger);

                // fillLayers applies the current filter text, so a fetch with a filter typed in
                // shows only the matching layers.
                fillLayers();

                listBox_EPSG.Items.Clear();
                // A single layer is checked automatically. That raises ItemCheck, which refills
                // the EPSG list just cleared above and sets the scale.
                if (checkedListBox_layers.Items.Count == 1)
                    checkedListBox_layers.SetItemChecked(0, true);
            }
            catch (Exception exc)
            {
                Cursor = Cursors.Default;
                errorLogger.LogException(exc, data);
            }
            finally
            {
                Cursor = Cursors.Default;
                errorLogger?.GlobalLogErrorIfAny();
            }
        }

        /// <summary>
        /// Follows Capability/Request/GetMap/DCPType/HTTP/Get/OnlineResource and reads its
        /// xlink:href. It returns an empty string when any node or the attribute is absent, which
        /// the caller treats as no replacement.
        /// </summary>
        private string GetGetMapUrl(ExportImportSettings importSettings, XmlDocument xmlDoc, ImportErrorLogger errorLogger)
        {
            string newUrl = string.Empty;
            var getMapNode = XmlHelper.GetFirstChildNode(
                            XmlHelper.GetFirstChildNode(
                               XmlHelper.GetFirstChildNode(
                                   XmlHelper.GetFirstChildNode(
                                      XmlHelper.GetFirstChildNode(
                                          XmlHelper.GetFirstChildNode(
                                              XmlHelper.GetFirstChildNode(
                                                   xmlDoc.DocumentElement, "Capability"), "Request"), "GetMap"), "DCPType"), "HTTP"), "Get"), "OnlineResource");
            if (getMapNode != null)
            {
                //String base URL of the GetMap || DCPType | HTTP || Get || OnlineResource || xlink:href
                XmlHelper.importOptionalAttribute(importSettings, getMapNode, "xlink:href", ref newUrl, errorLogger);
            }
            return newUrl;
        }

        private XmlDocument GetCapabilities()
        {
            string url = GetUrl();
            // '?' is checked because GetUrl does not add one when "styles=" was already present.
            if (!url.Contains('?'))
                url += "?";
            url += "&request=GetCapabilities&service=WMS";
            if (!url.ToLower().Contains("version="))
                url += "&version=" + comboBox_Version.Text;

            var request = WebRequestHelper.CreateWebRequest(new Uri(url), timeout: 15000);
            if (checkBox_DefaultCredentials.Checked)
                request.Credentials = CredentialCache.DefaultCredentials;
            // The explicit user and password are assigned after the default credentials, so a
            // filled-in name or password replaces them.
            if (!string.IsNullOrWhiteSpace(textBox_User.Text) || !string.IsNullOrWhiteSpace(textBox_Password.Text))
                request.Credentials = new NetworkCredential(textBox_User.Text, textBox_Password.Text);
            // A null Proxy makes the request go to the server directly.
            if (checkBox_BypassProxy.Checked)
                request.Proxy = null;

            // The stream is read fully into the XmlDocument before disposal, so the returned
            // document does not depend on the connection.
            var responseStream = request.GetResponse().GetResponseStream();
            var xmlDoc = XmlHelper.LoadFromStream(responseStream);
            responseStream.Dispose();
            return xmlDoc;
        }

        /// <summary>
        /// Walks the Layer tree depth-first. Each WmsLayerInfo is built with its parent's info, so
        /// child layers can use the parent's data, and category nodes still pass themselves on as
        /// parent.
        /// </summary>
        private void getLayers(ExportImportSettings importSettings, XmlNode parentLayerNode, WmsLayerInfo parentLayerInfo, ImportErrorLogger errorLogger)
        {
            foreach (XmlNode layerNode in XmlHelper.GetChildNodes(parentLayerNode, "Layer"))
            {
                var layerInfo = new WmsLayerInfo(importSettings, layerNode, parentLayerInfo, errorLogger);
                // Category layers are not listed, but their children are still visited. A name
                // already present keeps its first entry within one fetch. layerInfos is cleared
                // before each fetch.
                if (!layerInfo.isCategory && !layerInfos.ContainsKey(layerInfo.Name))
                    layerInfos.Add(layerInfo.Name, layerInfo);
                getLayers(importSettings, layerNode, layerInfo, errorLogger);
            }
        }

        /// <summary>
        /// Builds raster layers from the checked items. With combine checked, it builds one WMS
        /// request for all of them; otherwise it builds one request per layer. A parse error in the
        /// scale box or any other exception is logged, and the form stays open.
        /// </summary>
        private void button_Load_Click(object sender, EventArgs e)
        {
            try
            {
                var scale = double.Parse(textBox_scale.Text);
                var url = GetUrl();
                var srsName = string.Empty;
                string wkt = null;
                // With no coordinate system selected, srsName stays empty. TryGetValue then fails
                // for each layer, leaving wkt null and the extent empty.
                if (listBox_EPSG.SelectedIndex > -1)
                    srsName = (string)listBox_EPSG.SelectedItem;
                // Combined mode joins the layer names with commas in checked order. The tightest
                // max and min scale across the layers are kept, the extents of layers offering the
                // chosen CRS are united, and unequalScales is set as soon as two layers disagree.
                if (checkBox_CombineLayers.Checked)
                {
                    bool unequalScales = false;
                    var config = new WmsConfig()
                    {
                        Service = new WmsConfig.ServiceConfig()
                        {
                            Name = "WMS",
                            ServerUrl = new string[] { url },
                            Version = comboBox_Version.Text,
                        },
                        BypassProxy = checkBox_BypassProxy.Checked,
                        UseDefaultCredentials = checkBox_DefaultCredentials.Checked,
                        MaxConnections = 16,
                        UnsafeSSL = false,
                    };

                    if (!string.IsNullOrWhiteSpace(textBox_User.Text) || !string.IsNullOrWhiteSpace(textBox_Password.Text))
                        config.UserPwd = textBox_User.Text + ":" + textBox_Password.Text;

                    double? maxScale = null;
                    double? minScale = null;
                    double? minScaleOrig = null;
                    Extent extent = Extent.Empty;
                    string info = null;
                    foreach (WmsLayerInfo layer in checkedListBox_layers.CheckedItems)
                    {
                        if (string.IsNullOrEmpty(config.Service.Layers))
                            config.Service.Layers = layer.Name;
                        else
                            config.Service.Layers += "," + layer.Name;

                        if (layer.CRS.TryGetValue(srsName, out var crs))
                        {
                            wkt = crs.wkt;
                            var layerExtent = layer.GetExtent(srsName);
                            extent.Union(ref layerExtent);
                        }
                        else
                            wkt = null;

                        // Example: max scales 50000 and 20000 give 20000 and set unequalScales. A
                        // layer without a max scale leaves the running value unchanged.
                        if (maxScale.HasValue && layer.maxScaleDpi.HasValue)
                        {
                            unequalScales |= (maxScale.Value != layer.maxScaleDpi.Value);
                            maxScale = Math.Min(maxScale.Value, layer.maxScaleDpi.Value);
                        }
                        else if (layer.maxScaleDpi.HasValue)
                            maxScale = layer.maxScaleDpi;

                        if (minScale.HasValue && layer.minScaleDpi.HasValue)
                        {
                            unequalScales |= (minScale.Value != layer.minScaleDpi.Value);
                            minScale = Math.Min(minScale.Value, layer.minScaleDpi.Value);
                            minScaleOrig = Math.Min(minScaleOrig.Value, layer.minScaleOrig.Value);
                        }
                        else if (layer.minScaleDpi.HasValue)
                        {
                            minScale = layer.minScaleDpi;
                            minScaleOrig = layer.minScaleOrig;
                        }
                        // Only the first non-empty info text is kept for the combined layer.
                        if (string.IsNullOrEmpty(info))
                            info = layer.GetInfo(textBox_User.Text, textBox_Password.Text, textBox_url.Text);
                    }

                    ISpatRef spatRef = null;
                    if (wkt != null)
                    {
                        spatRef = SpatRefHelpers.CreateFromWkt(wkt, true);
                        // WMS 1.1 sends the system as SRS, and 1.3 sends it as CRS. In 1.3 a
                        // system whose first data axis maps to the second SRS axis gets the
                        // bounding box sent as y before x, which is what "yxYX" selects.
                        if (config.Service.Version.StartsWith("1.1"))
                            config.Service.SRS = wkt;
                        else
                        {//1.3
                            config.Service.CRS = wkt;
                            int[] mapping = spatRef.GetDataAxisToSRSAxisMapping();
                            if (mapping != null && mapping.Length > 1 && mapping[0] == 1)
                                config.Service.BBoxOrder = "yxYX";
                        }
                    }
                    if (!string.IsNullOrEmpty(comboBox_ImageFormat.Text))
                        config.Service.ImageFormat = comboBox_ImageFormat.Text;

                    config.DataWindow = new WmsConfig.DataWindowConfig();
                    // The WMS data window runs from the upper-left corner (min X, max Y) to the
                    // lower-right corner (max X, min Y). An empty extent leaves the
                    // DataWindowConfig defaults.
                    if (!extent.isEmpty)
                    {
                        config.DataWindow.UpperLeftX = extent.Min.X;
                        config.DataWindow.UpperLeftY = extent.Max.Y;
                        config.DataWindow.LowerRightX = extent.Max.X;
                        config.DataWindow.LowerRightY = extent.Min.Y;
                    }
                    // The requested scale is raised to at least 1.5 times the smallest original
                    // min scale. Example: scale 1000 with minScaleOrig 2000 gives 3000.
                    var adaptedScale = scale;
                    if (minScaleOrig.HasValue && minScaleOrig.Value * 1.5 > adaptedScale)
                        adaptedScale = minScaleOrig.Value * 1.5;
                    double step = adaptedScale / 3780.0;//meter per pixel
                    // With no spatial reference, or a geographic one, the step uses the other
                    // divisor, so the window is measured in the units of that system.
                    if (spatRef is null || spatRef.IsGeographic())
                        step = adaptedScale / 4.20263251e+08;
                    // The window is cut into whole pixels, and then the right and top edges are
                    // moved so the window is exactly SizeX by SizeY steps. Example: width 100 at
                    // scale 1000 gives a step of about 0.2646 and SizeX 378, so the right edge
                    // moves to about 100.02.
                    config.DataWindow.SizeX = Round.Int((config.DataWindow.LowerRightX - config.DataWindow.UpperLeftX) / step);
                    config.DataWindow.SizeY = Round.Int((config.DataWindow.UpperLeftY - config.DataWindow.LowerRightY) / step);
                    config.DataWindow.LowerRightX = config.DataWindow.UpperLeftX + step * config.DataWindow.SizeX;
                    config.DataWindow.UpperLeftY = config.DataWindow.LowerRightY + step * config.DataWindow.SizeY;

                    // The test image needs the image format and data window set above, so this
                    // call comes last before the config is turned into XML.
                    TrySetRasterInfo(config, extent);

                    // A null raster means no layer is added and no scale message is shown.
                    RasterLayer raster = RasterLayer.CreateRasterLayer(config.ToXml(), main, servicetitle);
                    if (raster != null)
                    {
                        raster.InterpolationMode = QUARONEX.LibViewer.Rendering.ImageInterpolationMode.Bilinear;
                        if (maxScale.HasValue)
                        {
                            raster.MaxScale = maxScale.Value;
                            raster.UseScaleRange = true;
                        }
                        if (minScale.HasValue)
                        {
                            raster.MinScale = minScale.Value;
                            raster.UseScaleRange = true;
                        }
                        raster.PreferDirectWmsMode = true;
                        raster.LayerInfo = info;
                        raster.UpdatePropertyVisibility();
                        main.AddLayers(new QUARONEX.LibViewer.Layer.BaseLayer[] { raster });
                        // The message appears only after the layer has been added, as information;
                        // the load still goes ahead.
                        if (unequalScales)
                            MessageBoxEx.Show(ResLibViewerStrings.The_selected_layers_have_different_min_or_max_scale__therefore_not_all_layers_may_be_visible_at_all_scales_, Text, icon: MessageBoxExIcon.Information);
                    }
                }
                else
                {
                    // Each checked layer gets its own config built the same way as the combined
                    // one. Its own CRS, extent, min scale and info are used, and its display text
                    // names the raster.
                    foreach (WmsLayerInfo layer in checkedListBox_layers.CheckedItems)
                    {
                        var config = new WmsConfig()
                        {
                            Service = new WmsConfig.ServiceConfig()
                            {
                                Name = "WMS",
                                ServerUrl = new string[] { url },
                                Layers = layer.Name,
                                Version = comboBox_Version.Text,
                            },
                            BypassProxy = checkBox_BypassProxy.Checked,
                            UseDefaultCredentials = checkBox_DefaultCredentials.Checked,
                            MaxConnections = 16,
                            UnsafeSSL = false,
                        };

                        if (!string.IsNullOrWhiteSpace(textBox_User.Text) || !string.IsNullOrWhiteSpace(textBox_Password.Text))
                            config.UserPwd = textBox_User.Text + ":" + textBox_Password.Text;

                        Extent extent = Extent.Empty;
                        if (layer.CRS.TryGetValue(srsName, out var crs))
                        {
                            wkt = crs.wkt;
                            var layerExtent = layer.GetExtent(srsName);
                            extent.Union(ref layerExtent);
                        }
                        else
                            wkt = null;

                        ISpatRef spatRef = null;
                        if (wkt != null)
                        {
                            spatRef = SpatRefHelpers.CreateFromWkt(wkt, true);
                            if (config.Service.Version.StartsWith("1.1"))
                                config.Service.SRS = wkt;
                            else
                            {//1.3
                                config.Service.CRS = wkt;
                                int[] mapping = spatRef.GetDataAxisToSRSAxisMapping();
                                if (mapping != null && mapping.Length > 1 && mapping[0] == 1)
                                    config.Service.BBoxOrder = "yxYX";
                            }
                        }
                        if (!string.IsNullOrEmpty(comboBox_ImageFormat.Text))
                            config.Service.ImageFormat = comboBox_ImageFormat.Text;

                        config.DataWindow = new WmsConfig.DataWindowConfig();
                        if (!extent.isEmpty)
                        {
                            config.DataWindow.UpperLeftX = extent.Min.X;
                            config.DataWindow.UpperLeftY = extent.Max.Y;
                            config.DataWindow.LowerRightX = extent.Max.X;
                            config.DataWindow.LowerRightY = extent.Min.Y;
                        }
                        var adaptedScale = scale;
                        if (layer.minScaleOrig.HasValue && layer.minScaleOrig.Value * 1.5 > adaptedScale)
                            adaptedScale = layer.minScaleOrig.Value * 1.5;
                        double step = adaptedScale / 3780.0;//meter per pixel
                        if (spatRef is null || spatRef.IsGeographic())
                            step = adaptedScale / 4.20263251e+08;
                        config.DataWindow.SizeX = Round.Int((config.DataWindow.LowerRightX - config.DataWindow.UpperLeftX) / step);
                        config.DataWindow.SizeY = Round.Int((config.DataWindow.UpperLeftY - config.DataWindow.LowerRightY) / step);
                        config.DataWindow.LowerRightX = config.DataWindow.UpperLeftX + step * config.DataWindow.SizeX;
                        config.DataWindow.UpperLeftY = config.DataWindow.LowerRightY + step * config.DataWindow.SizeY;

                        TrySetRasterInfo(config, extent);

                        RasterLayer raster = RasterLayer.CreateRasterLayer(config.ToXml(), main, layer.ToString());
                        if (raster != null)
                        {
                            raster.InterpolationMode = QUARONEX.LibViewer.Rendering.ImageInterpolationMode.Bilinear;
                            if (layer.maxScaleDpi.HasValue)
                            {
                                raster.MaxScale = layer.maxScaleDpi.Value;
                                raster.UseScaleRange = true;
                            }
                            if (layer.minScaleDpi.HasValue)
                            {
                                raster.MinScale = layer.minScaleDpi.Value;
                                raster.UseScaleRange = true;
                            }
                            raster.PreferDirectWmsMode = true;
                            raster.LayerInfo = layer.GetInfo(textBox_User.Text, textBox_Password.Text, textBox_url.Text);
                            raster.UpdatePropertyVisibility();
                            main.AddLayers(new QUARONEX.LibViewer.Layer.BaseLayer[] { raster });
                        }
                    }
                }

                // The form closes only if the setting asks for it and no exception was raised. An
                // exception skips this line through the catch.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                    Close();
            }
            catch (Exception exc)
            {
                GlobalLog.LogError(exc);
                return;
            }
        }

        /// <summary>
        /// Requests a small sample image from the first GetMap URL, 128 pixels wide with the height
        /// in proportion. Example: a 200 by 100 box gives 128 by 64. The image is saved to a temp
        /// file and read to set band count and data type. Any failure is only logged as a warning,
        /// and the config keeps its earlier values.
        /// </summary>
        private void TrySetRasterInfo(WmsConfig wmsConfig, Extent bbox)
        {
            // The file is not created here; the StreamWriter below creates it.
            string tmpFile = FileHelpers.getFreeRandomFilePath(Path.GetTempPath(), ".tmp", bCreateFile: false);
            try
            {
                // The format always comes from the combo, which holds only imageFormats keys, so
                // the lookup finds an entry.
                wmsConfig.Service.Transparent = imageFormats[wmsConfig.Service.ImageFormat] ? "TRUE" : "FALSE";
                // The response bytes are copied to the writer's base stream, so no text encoding
                // touches them. The writer's using block closes the file before the raster reader
                // opens it.
                using (var fileStream = new StreamWriter(tmpFile))
                using (var data = wmsConfig.GetMapWebRequest(wmsConfig.GetMapRequestUrls(null)[0], bbox, 128, (int)(128d * bbox.Height / bbox.Width)).GetResponse())
                using (var responseStream = data.GetResponseStream())
                    responseStream?.CopyTo(fileStream.BaseStream);

                using (var raster = RasterCreator.OpenRasterReader(tmpFile, false, NeverCreatePyramid.Instance))
                {
                    // When band 0 reports unique value colors, the layer is set to four byte bands
                    // instead of the sample's own layout.
                    if (raster.HasUniqueValueColors(0))
                    {
                        wmsConfig.BandsCount = 4;
                        wmsConfig.DataType = "Byte";
                    }
                    else
                    {
                        wmsConfig.BandsCount = raster.Info.BandCount;
                        if (WmsConfig.TryGetDataType(raster.Info.PixelType, out var dataType))
                            wmsConfig.DataType = dataType;
                    }
                }
                // Transparency is requested only when four bands were set, so a three-band result
                // turns it off again.
                if (wmsConfig.BandsCount != 4)
                    wmsConfig.Service.Transparent = "FALSE";
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
            }
            finally
            {
                // Deleting the temp file is wrapped on its own, so a failure here is logged but
                // does not hide the outcome of the main block.
                try
                {
                    File.Delete(tmpFile);
                }
                catch (Exception exp)
                {
                    GlobalLog.LogWarning(exp);
                }
            }
        }

        /// <summary>
        /// Each SetItemChecked call raises ItemCheck, so the EPSG list and scale are rebuilt once
        /// per item.
        /// </summary>
        private void button_all_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
            {
                checkedListBox_layers.SetItemChecked(i, true);
            }
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
            {
                checkedListBox_layers.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Every item's state is read and set again, so each change raises ItemCheck.
        /// </summary>
        private void button_inv_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox_layers.Items.Count; i++)
            {
                checkedListBox_layers.SetItemChecked(i, !checkedListBox_layers.GetItemChecked(i));
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so CheckedItems still shows the old
        /// state. The item being changed is skipped in the loop and added back afterwards only if
        /// it is becoming checked.
        /// </summary>
        private void checkedListBox_layers_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            double minScale = double.MaxValue;
            double maxScale = double.MinValue;
            listBox_EPSG.Items.Clear();
            listBox_EPSG.SelectedItem = null;
            // This maps each CRS name to its WKT and EPSG code. The first layer to offer a name
            // supplies its value.
            Dictionary<string, (string wkt, int epsg)> srs = new Dictionary<string, (string wkt, int epsg)>();
            foreach (WmsLayerInfo layer in checkedListBox_layers.CheckedItems)
            {
                if (checkedListBox_layers.Items[e.Index] != layer)
                {
                    foreach (var pair in layer.CRS)
                        if (!srs.ContainsKey(pair.Key))
                            srs.Add(pair.Key, pair.Value);
                    if (layer.minScaleOrig.HasValue && minScale > layer.minScaleOrig.Value)
                        minScale = layer.minScaleOrig.Value;
                    if (layer.maxScaleOrig.HasValue && maxScale < layer.maxScaleOrig.Value)
                        maxScale = layer.maxScaleOrig.Value;
                }
            }
            if (e.NewValue == CheckState.Checked)
            {
                WmsLayerInfo layer = (WmsLayerInfo)checkedListBox_layers.Items[e.Index];
                foreach (var pair in layer.CRS)
                    if (!srs.ContainsKey(pair.Key))
                        srs.Add(pair.Key, pair.Value);
                if (layer.minScaleOrig.HasValue && minScale > layer.minScaleOrig.Value)
                    minScale = layer.minScaleOrig.Value;
                if (layer.maxScaleOrig.HasValue && maxScale < layer.maxScaleOrig.Value)
                    maxScale = layer.maxScaleOrig.Value;
            }
            // The current map's EPSG code is preferred as the selection. Otherwise "WGS 84" is
            // chosen, and failing that the first entry.
            if (srs.Count > 0)
            {
                listBox_EPSG.Items.AddRange(srs.Keys.ToArray());
                if (main.SpatialReference != null)
                {
                    var currentEpsg = main.SpatialReference.GetEPSG();
                    if (currentEpsg > 0)
                        foreach (var current in srs)
                            if (currentEpsg == current.Value.epsg)
                            {
                                listBox_EPSG.SelectedItem = current.Key;
                                break;
                            }
                }
                if (listBox_EPSG.SelectedItem is null)
                {
                    if (listBox_EPSG.Items.Contains("WGS 84"))
                        listBox_EPSG.SelectedItem = "WGS 84";
                    else
                        listBox_EPSG.SelectedIndex = 0;
                }
            }
            // The suggested scale starts at the smallest original min scale. It is raised by half
            // unless that would pass the largest max scale. Example: min 2000 and max 50000 give
            // 3000, while min 50 and max 60 stay at 50.
            if (minScale != double.MaxValue)
                if (maxScale == double.MinValue || minScale * 1.5 < maxScale)
                    minScale *= 1.5;
            // With nothing checked, or a small min scale and no low max scale, the value becomes
            // 100. Example: min 50 with no max gives 75 and then 100.
            if (minScale == double.MaxValue || ((maxScale == double.MinValue || maxScale > 100) && minScale < 100))
                minScale = 100;
            textBox_scale.Text = minScale.ToString();
        }

        private void checkBox_DefaultCredentials_CheckedChanged(object sender, EventArgs e)
        {
            // Only the Enabled state changes; text already typed stays in the boxes and is still
            // read by the request code.
            textBox_User.Enabled = textBox_Password.Enabled = !checkBox_DefaultCredentials.Checked;
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            try
            {
                // Blank URLs are not stored. Duplicates are handled by whatever main.WmsUrls does.
                if (!string.IsNullOrWhiteSpace(textBox_url.Text))
                    main.WmsUrls.Add(textBox_url.Text);
            }
            catch (Exception exp)
            {
                GlobalLog.LogError(exp);
            }
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            // The dialog lists the stored URLs; the URL box changes only on OK with a non-empty
            // choice.
            var openForm = new SelectStringFromListForm(ResLibViewerStrings.URL, main.WmsUrls);
            if (openForm.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(openForm.SelectedObject))
                textBox_url.Text = openForm.SelectedObject;
        }

        private void buttonInfo_Click(object sender, EventArgs e)
        {
            // It uses the highlighted list item, not the checked ones, and does nothing when no
            // layer is highlighted.
            if (checkedListBox_layers.SelectedItem is WmsLayerInfo layer)
                new BrowserForm(ResLayerProperties.LayerInfo_DisplayName, layer.GetInfo(textBox_User.Text, textBox_Password.Text, textBox_url.Text)).ShowAtCenterOf(this);
        }

        /// <summary>
        /// The layer list is rebuilt from layerInfos on every keystroke.
        /// </summary>
        private void textBoxFilter_TextChanged(object sender, EventArgs e)
        {
            fillLayers();
        }

        private void fillLayers()
        {
            // Parts split at '*' must all appear in a layer's display text, in any order and
            // ignoring case. Example: "roa*2020" keeps layers whose text contains both "roa" and
            // "2020". An empty filter or only '*' keeps every layer.
            var filter = textBoxFilter.Text.Split('*', StringSplitOptions.RemoveEmptyEntries);
            checkedListBox_layers.DataSource = layerInfos.Values.Where(l => filter.All(f => l.ToString().ContainsNoCase(f))).ToList();
        }
    }
}
