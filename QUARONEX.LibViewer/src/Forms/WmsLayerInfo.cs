/*
 * Parses one WMS capabilities Layer element into a description with read-only fields: name, title,
 * abstract, scale range, geographic extent, supported coordinate systems and legend link. The
 * constructor takes an optional parent WmsLayerInfo, so nested layers can be built top-down. Each
 * child starts from its parent's extent and CRS entries before reading its own elements. GetExtent
 * turns the stored lat/lon extent into a requested CRS. GetInfo renders the parsed values as an
 * HTML fragment, downloading the legend image and inlining it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Forms;

public class WmsLayerInfo
{
    /// <summary>
    /// Multiplies scale denominators in the constructor; for example a MaxScaleDenominator of 10000
    /// gives 10000 × 1.058267716535433 ≈ 10582.68, stored in maxScaleDpi as 10582.
    /// </summary>
    public const double point28mmToDpi = 1.058267716535433d;
    public readonly Extent LatLonExtent;
    /// <summary>
    /// Keyed by the spatial reference name created from each CRS or SRS entry, holding the entry
    /// text and its EPSG code; parent entries are added first, so on a duplicate name the parent's
    /// value is kept.
    /// </summary>
    public readonly Dictionary<string, (string wkt, int epsg)> CRS = new Dictionary<string, (string wkt, int epsg)>();

    public readonly string Name, Title, Abstract;
    public readonly double? maxScaleDpi, minScaleDpi, maxScaleOrig, minScaleOrig;
    public readonly string LegendURL;
    /// <summary>
    /// Stays true unless the element carries queryable="0"; any other value, or no attribute at
    /// all, leaves it true.
    /// </summary>
    public readonly bool queryable = true;

    /// <summary>
    /// Remains true only for layers that have no Name child element.
    /// </summary>
    public readonly bool isCategory = true;

    public WmsLayerInfo(ExportImportSettings importSettings, XmlNode xmlNode, WmsLayerInfo parent, ImportErrorLogger errorLogger)
    {
        // Without a parent the extent keeps its default value and CRS starts empty.
        if (parent != null)
        {
            LatLonExtent = parent.LatLonExtent;

            foreach (string key in parent.CRS.Keys)
            {
                if (!CRS.ContainsKey(key))
                {
                    CRS.Add(key, parent.CRS[key]);
                }
            }
        }

        // see if this layer has a queryable attribute
        XmlNode xmlNodeQueryable = xmlNode.Attributes.GetNamedItem("queryable");
        if (xmlNodeQueryable != null)
        {
            if (xmlNodeQueryable.Value == "0")
            {
                queryable = false;
            }
        }
        // get name
        XmlNode xmlNodeName = xmlNode.GetFirstChildNode("Name");
        if (xmlNodeName != null)
        {
            isCategory = false;
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeName, ref Name, errorLogger);
        }

        // get title
        XmlNode xmlNodeTitle = xmlNode.GetFirstChildNode("Title");
        if (xmlNodeTitle != null)
        {
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeTitle, ref Title, errorLogger);
        }
        // A layer with a missing or empty Title shows its Name instead, which is itself null for
        // category layers without a Name.
        if (string.IsNullOrEmpty(Title))
        {
            Title = Name;
        }


        // get abstract
        XmlNode xmlNodeAbstract = xmlNode.GetFirstChildNode("Abstract");
        if (xmlNodeAbstract != null)
        {
            XmlHelper.TryGetValueFromXml(importSettings, xmlNodeAbstract, ref Abstract, errorLogger);
        }

        //get scales
        double scale = 0.0;
        XmlNode xmlNodeMaxScaleDenominator = xmlNode.GetFirstChildNode("MaxScaleDenominator");
        if (xmlNodeMaxScaleDenominator != null)
        {
            if (XmlHelper.TryGetValueFromXml(importSettings, xmlNodeMaxScaleDenominator, ref scale, errorLogger))
            {
                maxScaleOrig = scale;
                // Max is rounded down and min is rounded up, so rounding never narrows the
                // converted range; e.g. a MinScaleDenominator of 2500 gives 2645.67, stored as
                // 2646.
                maxScaleDpi = Math.Floor(scale * point28mmToDpi);
            }
        }

        scale = 0.0;
        XmlNode xmlNodeMinScaleDenominator = xmlNode.GetFirstChildNode("MinScaleDenominator");
        if (xmlNodeMinScaleDenominator != null)
        {
            if (XmlHelper.TryGetValueFromXml(importSettings, xmlNodeMinScaleDenominator, ref scale, errorLogger))
            {
                minScaleOrig = scale;
                minScaleDpi = Math.Ceiling(scale * point28mmToDpi);
            }
        }


        // get extent
        XmlNode xmlNodeExtentEX_GeographicBoundingBox = xmlNode.GetFirstChildNode("EX_GeographicBoundingBox");
        if (xmlNodeExtentEX_GeographicBoundingBox != null)
        {
            XmlHelper.importValue(importSettings, xmlNodeExtentEX_GeographicBoundingBox, "westBoundLongitude", ref LatLonExtent.Min.X, errorLogger);
            XmlHelper.importValue(importSettings, xmlNodeExtentEX_GeographicBoundingBox, "eastBoundLongitude", ref LatLonExtent.Max.X, errorLogger);
            XmlHelper.importValue(importSettings, xmlNodeExtentEX_GeographicBoundingBox, "southBoundLatitude", ref LatLonExtent.Min.Y, errorLogger);
            XmlHelper.importValue(importSettings, xmlNodeExtentEX_GeographicBoundingBox, "northBoundLatitude", ref LatLonExtent.Max.Y, errorLogger);
        }

        // see if this layer node has a LatLongBoundingBox element
        XmlNode xmlNodeExtentLatLongBoundingBox = xmlNode.GetFirstChildNode("LatLonBoundingBox");
        // Both bounding box forms write into the same extent, so if a layer has both, the
        // LatLonBoundingBox attributes read afterwards overwrite the EX_GeographicBoundingBox
        // values.
        if (xmlNodeExtentLatLongBoundingBox != null)
        {
            XmlHelper.importAttribute(importSettings, xmlNodeExtentLatLongBoundingBox, "minx", ref LatLonExtent.Min.X, errorLogger);
            XmlHelper.importAttribute(importSettings, xmlNodeExtentLatLongBoundingBox, "maxx", ref LatLonExtent.Max.X, errorLogger);
            XmlHelper.importAttribute(importSettings, xmlNodeExtentLatLongBoundingBox, "miny", ref LatLonExtent.Min.Y, errorLogger);
            XmlHelper.importAttribute(importSettings, xmlNodeExtentLatLongBoundingBox, "maxy", ref LatLonExtent.Max.Y, errorLogger);
        }

        // read CRS
        foreach (XmlNode xmlNodeCRS in xmlNode.GetChildNodes("CRS"))
        {
            // An entry whose text cannot be turned into a spatial reference, or whose parsing
            // throws, is skipped silently and the loop moves on to the next entry.
            try
            {
                string wkt = xmlNodeCRS.InnerText;
                ISpatRef spatRef = SpatRefHelpers.CreateFromWkt(wkt, false);
                string name = spatRef?.Name;
                if (name != null && !CRS.ContainsKey(name))
                {
                    CRS.Add(name, (wkt, spatRef.GetEPSG()));
                }
            }
            catch
            {
            }
        }
        // read SRS
        foreach (XmlNode xmlNodeSRS in xmlNode.GetChildNodes("SRS"))
        {
            // SRS entries are handled like CRS entries and share the dictionary, so a name found
            // in both keeps the value from the CRS entry read first.
            try
            {
                string wkt = xmlNodeSRS.InnerText;
                ISpatRef spatRef = SpatRefHelpers.CreateFromWkt(wkt, false);
                string name = spatRef?.Name;
                if (name != null && !CRS.ContainsKey(name))
                {
                    CRS.Add(name, (wkt, spatRef.GetEPSG()));
                }
            }
            catch
            {
            }
        }
        //read styles

        XmlNode xmlNodeStyle = xmlNode.GetFirstChildNode("Style");
        // Only the first Style and, within it, the first LegendURL and OnlineResource are
        // considered.
        if (xmlNodeStyle != null)
        {
            XmlNode xmlNodeLegend = xmlNodeStyle.GetFirstChildNode("LegendURL");
            if (xmlNodeLegend != null)
            {
                XmlNode xmlNodeOnlineResource = xmlNodeLegend.GetFirstChildNode("OnlineResource");
                if (xmlNodeOnlineResource != null)
                {
                    foreach (XmlAttribute attribute in xmlNodeOnlineResource.Attributes)
                    {
                        // Matches by substring, so a prefixed name such as xlink:href qualifies;
                        // the first matching attribute wins.
                        if (attribute.Name.Contains("href"))
                        {
                            this.LegendURL = attribute.InnerText;
                            break;
                        }
                    }
                }
            }
        }
    }

    public override string ToString()
    {
        return Title;
    }

    /// <summary>
    /// Returns Extent.Empty when the name is not in CRS or its stored text cannot be turned into a
    /// spatial reference.
    /// </summary>
    public Extent GetExtent(string spatRefName)
    {
        Extent extent = Extent.Empty;
        if(CRS.TryGetValue(spatRefName, out var element))
        {
            ISpatRef spatRef = SpatRefHelpers.CreateFromWkt(element.wkt, true);
            if(spatRef != null)
            {
                var GCSWgs84 = SpatRefHelpers.GcsWgs84;
                // When the target equals WGS84 or no transformation exists, the lat/lon extent is
                // returned unprojected; otherwise it is projected, with 100 passed to the
                // projection helper.
                if(!SpatRefHelpers.IsEqualOrCannotTransform(GCSWgs84, spatRef))
                {
                    extent = this.LatLonExtent.ProjectAtLeastPartOfExtent(GCSWgs84, spatRef, 100);
                }
                else
                {
                    extent = this.LatLonExtent;
                }
            }
        }
        return extent;
    }
    /// <summary>
    /// Builds an HTML body from the abstract, scale range and legend; the legend download runs
    /// synchronously, and any exception from the request propagates to the caller.
    /// </summary>
    public string GetInfo(string userName, string password, string serviceUrl)
    {
        string result = "<body>";
        if (!string.IsNullOrWhiteSpace(Abstract))
        {
            result = result + "<strong>Abstract:</strong><br>" + System.Net.WebUtility.HtmlEncode(this.Abstract)
                + "<br>";
        }
        string scale = string.Empty;
        // The Dpi and Orig values are always set together in the constructor, so checking one and
        // printing the other agrees; the printed denominators are the unconverted values.
        if(this.minScaleDpi is not null)
        {
            scale += $"<br>min. 1:{minScaleOrig}";
        }
        if (this.maxScaleDpi is not null)
        {
            scale += $"<br>max. 1:{maxScaleOrig}";
        }
        if(!string.IsNullOrWhiteSpace(scale))
        {
            result += $"<br><strong>Scale range:</strong>{scale}<br>";
        }
        if (!string.IsNullOrWhiteSpace(LegendURL))
        {

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The username and the credential host prefix are added only when a username is given,
            // while a password is added on its own whenever it is non-empty.
            if (!string.IsNullOrEmpty(userName))
            {
                headers.Add("Username", userName);
                // Credentials go only to the service's own host, not to another host the capabilities name.
                headers.Add(OpenOptions.CredentialUrlPrefix, new Uri(serviceUrl).GetLeftPart(UriPartial.Authority) + "/");
            }
            if (!string.IsNullOrEmpty(password))
            {
                headers.Add("Password", password);
            }
            using (System.Net.WebResponse webResponse = WebRequestHelper.GetWebRequest(LegendURL, headers).GetResponse())
            {
                using (System.IO.Stream stream = webResponse.GetResponseStream())
                {
                    byte[] buffer = null;
                    int fileSize = 0;
                    // Fills buffer and fileSize from the response, and only the first fileSize
                    // bytes are encoded below.
                    stream.ReadRestOfStream(ref buffer, ref fileSize);
                    // The image bytes are embedded as a base64 data URI with the server's content
                    // type, so showing the resulting HTML needs no further request for the legend.
                    result = result + "<br><strong>Legend:</strong><br><img src=\"data:" + System.Net.WebUtility.HtmlEncode(webResponse.ContentType) + ";base64, " + System.Convert.ToBase64String(buffer, 0, fileSize)
                           + "\">";
                }
            }
        }
        result += "</body>";
        return result;
    }
}
