/*
 * Fetches per-band statistics for a geometry over a date range from a web statistics service and
 * turns them into time series. GetTimeLine fills placeholders with the geometry's extent, the
 * dates and the cloud cover limit, either in a FIS-style URL itself or in a JSON request template
 * sent as a POST body. It then applies stored credentials and parses the reply with one of the two
 * JSON models below. Each band with at least one valid value yields a list of time and mean pairs
 * sorted by time; bands without valid values are dropped, so a list's position does not give its
 * band number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;


namespace QUARONEX.LibGo.Data.Numerics
{
    public static class StatisticalApiHelper
    {
        /// <summary>
        /// JSON model of the POST reply: one entry per time interval, each with stats for up to ten
        /// bands, B0 to B9.
        /// </summary>
        public class Root
        {
            public List<Data> data {get; set; }
            public string status { get; set; }
        }

        public class Data
        {
            public Interval interval { get; set; }
            public Outputs outputs { get; set; }
        }
        public class Interval
        {
            public DateTime from { get; set; }
            public DateTime to { get; set; }
        }

        public class Outputs
        {
            public OutputData data { get; set; }
        }

        public class OutputData
        {
            public Bands bands { get; set; }
        }

        public class Bands
        {
            public Band B0 { get; set; }
            public Band B1 { get; set; }
            public Band B2 { get; set; }
            public Band B3 { get; set; }
            public Band B4 { get; set; }
            public Band B5 { get; set; }
            public Band B6 { get; set; }
            public Band B7 { get; set; }
            public Band B8 { get; set; }
            public Band B9 { get; set; }
        }

        public class Band
        {
            public Stats stats { get; set; }
        }

        public class Stats
        {
            public double min { get; set; }
            public double max { get; set; }
            public double mean { get; set; }
            public double stDev { get; set; }
            public int sampleCount { get; set; }
            public int noDataCount { get; set; }
        }

        /// <summary>
        /// JSON model of the FIS reply: one list per band, C0 to C9, where each entry is a date
        /// string with basic stats.
        /// </summary>
        public class FisRoot
        {
            public List<FisBand> C0 { get; set; }
            public List<FisBand> C1 { get; set; }
            public List<FisBand> C2 { get; set; }
            public List<FisBand> C3 { get; set; }
            public List<FisBand> C4 { get; set; }
            public List<FisBand> C5 { get; set; }
            public List<FisBand> C6 { get; set; }
            public List<FisBand> C7 { get; set; }
            public List<FisBand> C8 { get; set; }
            public List<FisBand> C9 { get; set; }
        }

        public class FisBand
        {
            public string date { get; set; }
            public BasicStats basicStats { get; set; }
        }
        public class BasicStats
        {
            public double min { get; set; }
            public double max { get; set; }
            public double mean { get; set; }
            public double stDev { get; set; }
        }

        public static List<List<TimeAndValue>> GetTimeLine(ProcessInfo processInfo, DGeometry geometry, DateTime startDate, DateTime endDate, int maxCloudCoverPercent, string url,string requestTemplate)
        {
            // The case-insensitive '/FIS/' test picks both the request style and the reply model
            // for the rest of the method.
            var bIsFis = url.ContainsNoCase("/FIS/");
            // The extent is taken in pseudo-Mercator and expanded by 5 before it is written into
            // the request.
            geometry = geometry.To<DGeometry>(SpatRefHelpers.GcsPseudoMercator);
            var extent = geometry.Extent;
            extent.Expand(5);
            // url is passed by reference here, so GetOpenOptions can rewrite it before the
            // placeholders are replaced.
            var openOptions = WebRequestHelper.GetOpenOptions(ref url);
            if (bIsFis)
            {
                // Coordinates use the invariant culture, so the decimal separator is always a
                // point; dates are written as yyyy-MM-dd.
                url = url.Replace("[[[XMin]]]", extent.Min.X.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("[[[YMin]]]", extent.Min.Y.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("[[[XMax]]]", extent.Max.X.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("[[[YMax]]]", extent.Max.Y.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("[[[StartDate]]]", startDate.ToString("yyyy-MM-dd"));
                url = url.Replace("[[[EndDate]]]", endDate.ToString("yyyy-MM-dd"));
                url = url.Replace("[[[MaxCC]]]", maxCloudCoverPercent.ToString());
            }
            else
            {
                // requestTemplate is a file path. Its contents get the same placeholders and
                // become the JSON POST body.
                var str = File.ReadAllText(requestTemplate);
                str = str.Replace("[[[XMin]]]", extent.Min.X.ToString(CultureInfo.InvariantCulture));
                str = str.Replace("[[[YMin]]]", extent.Min.Y.ToString(CultureInfo.InvariantCulture));
                str = str.Replace("[[[XMax]]]", extent.Max.X.ToString(CultureInfo.InvariantCulture));
                str = str.Replace("[[[YMax]]]", extent.Max.Y.ToString(CultureInfo.InvariantCulture));
                str = str.Replace("[[[StartDate]]]", startDate.ToString("yyyy-MM-dd"));
                str = str.Replace("[[[EndDate]]]", endDate.ToString("yyyy-MM-dd"));
                str = str.Replace("[[[MaxCC]]]", maxCloudCoverPercent.ToString());

                openOptions.Add("ContentType", "application/json");
                openOptions.Add("PostBody", str);
            }

            // Credentials are applied after the request is built, and url is again passed by
            // reference.
            CredentialStore.Instance.ApplyAuthentication(processInfo, ref url, openOptions);

            var responseString = WebRequestHelper.GetResponseString(url, openOptions);
            
            var mainList = new List<List<TimeAndValue>>();
            if (bIsFis)
            {
                var fisRoot = JsonConvert.DeserializeObject<StatisticalApiHelper.FisRoot>(responseString);
                AddTimeLine(fisRoot.C0,mainList);
                AddTimeLine(fisRoot.C1, mainList);
                AddTimeLine(fisRoot.C2, mainList);
                AddTimeLine(fisRoot.C3, mainList);
                AddTimeLine(fisRoot.C4, mainList);
                AddTimeLine(fisRoot.C5, mainList);
                AddTimeLine(fisRoot.C6, mainList);
                AddTimeLine(fisRoot.C7, mainList);
                AddTimeLine(fisRoot.C8, mainList);
                AddTimeLine(fisRoot.C9, mainList);
            }
            else
            {
                var root = JsonConvert.DeserializeObject<StatisticalApiHelper.Root>(responseString);

                // For each band selector, an interval is kept only if that band exists, has
                // noDataCount 0 and has a mean other than -99999. The null-conditional makes a
                // missing band compare as false. Each kept interval gives its start time and the
                // mean, sorted by time.
                foreach (var func in new List<Func<Bands, Band>>
                         {
                             b => b.B0, b => b.B1, b => b.B2, b => b.B3, b => b.B4, b => b.B5, b => b.B6, b => b.B7, b => b.B8, b => b.B9
                             
                         })
                    mainList.Add(root.data.Where(d => func.Invoke(d.outputs.data.bands) ?.stats.noDataCount == 0 && (func.Invoke(d.outputs.data.bands)?.stats.mean != -99999))
                        .Select(d => new TimeAndValue(d.interval.from, func.Invoke(d.outputs.data.bands).stats.mean)).OrderBy(t => t.Time).ToList());
            }
            // Removes empty band lists here, matching AddTimeLine, which never adds one.
            return mainList.Where(p => p.Count > 0).ToList();
        }

        /// <summary>
        /// Skips a band that is missing from the reply. Keeps entries whose mean is not -99999 and
        /// is a normal double, which also drops an exact 0, NaN and infinity. Dates are parsed with
        /// the current culture.
        /// </summary>
        static void AddTimeLine(List<FisBand> bandValues, List<List<TimeAndValue>> listTimeLineList)
        {
            if (bandValues == null)
                return;
            var vals = bandValues.Where(p => (p.basicStats.mean != -99999 && double.IsNormal(p.basicStats.mean))).Select(p => new TimeAndValue(DateTime.Parse(p.date), p.basicStats.mean)).OrderBy(p => p.Time).ToList();
            if (vals.Count > 0)
                listTimeLineList.Add(vals);
        }
    }
}
