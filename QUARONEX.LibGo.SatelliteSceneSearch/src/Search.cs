/*
 * Represents one satellite-scene query: a provider, its settings and a multipolygon search area,
 * run through DoSearch. DoSearch passes the settings and polygon to the provider's
 * GetFeatureTables, stores the returned tables in RawResults and logs the feature count of each
 * table. Errors are logged as warnings rather than rethrown. If the provider call itself throws,
 * RawResults is not replaced. ToString builds the label that appears in every one of these log
 * lines.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.SatelliteSceneSearch.Validation;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using System.ComponentModel.DataAnnotations;
using System.Net;


namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public class Search
    {
        public string Id { get; set; } = "";

        public Search()
        {
            // Starts empty so RawResults can be enumerated before DoSearch runs or after a failed
            // provider call.
            RawResults = [];
        }

        public IEnumerable<FeatureTable> RawResults { get; private set; }

        public string RelativeFolder { get; set; }

        public DMultiPolygon SearchPolygon { get; set; }

        public SearchProvider SearchProvider { get; set; }

        public BaseSearchSettings SearchSettings { get; set; }




        public override string ToString()
        {
            string providerString = SearchProvider.Name;
            // Only timed settings add a period, using the start year and both months, e.g. March
            // to July shows " (Y, 3-7)" where Y is the start year; the end year is not shown.
            if (SearchSettings is TimedSearchSettings timedSearchSettings)
                providerString += $" ({timedSearchSettings.StartDateTime.Year}, {timedSearchSettings.StartDateTime.Month}-{timedSearchSettings.EndDateTime.Month})";

            if (!string.IsNullOrWhiteSpace(Id))
                providerString += $" {Id}";

            return providerString;
        }

        public void DoSearch(ProcessInfo processInfo)
        {
            try
            {
                processInfo.LogDebug(string.Format(ResLibGoDataStrings.__0___started, this));
                RawResults = SearchProvider.GetFeatureTables(processInfo, SearchSettings, SearchPolygon);

                // Logging enumerates RawResults and writes one line per table with its feature
                // count.
                processInfo.LogInfo(string.Join(Environment.NewLine, RawResults.Select(s => string.Format(ResLibGoDataStrings.__0____1__Features_found, this, s.FeatureCount))));
            }
            catch (Exception ex)
            {
                processInfo.LogWarning(ex, $"Error occured while searching {this}");
                // For web errors that carry a response, the response body is logged as well; the
                // inner catch keeps a failed read from escaping this handler.
                if (ex is WebException webEx && webEx.Response != null)
                {
                    try
                    {
                        using (Stream data = webEx.Response.GetResponseStream())
                        {
                            if (data != null)
                            {
                                using StreamReader reader = new(data);
                                processInfo.LogWarning(reader.ReadToEnd());
                            }
                        }
                    }
                    catch { }
                }
            }
            // This separator is logged whether the search succeeded or failed.
            processInfo.LogTrace(new String('=', 100));
        }
    }
}
