/*
 * Search settings for radar scenes. They mark results as radar columns, offer an orbit direction
 * pick list, convert dates to UTC, and clamp month and angle values when they are set, so
 * out-of-range input is corrected rather than rejected.
 */
#region

using System;
using System.Collections.Generic;
using CommandLine;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;

#endregion

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public class RadarSearchSettings : TimedSearchSettings
    {
        public override SearchResultColumnType SearchResultColumnType =>
            SearchResultColumnType.Radar;

        [PropGridAttribute]
        [Option()]
        public string OrbitDirection { get; set; } = "All";

        public RadarSearchSettings()
        {
            // OrbitDirection is offered as a pick list of All, Ascending and Descending; the
            // default "All" is one of them.
            PropBag["OrbitDirection"].setListConverter(
                new List<string>
                {
                    "All",
                    "Ascending",
                    "Descending"
                });
        }

        [PropGridAttribute]
        [DateTimeFormatAttribute("yyyy-MM-dd HH:mm:ss",
            DateTimeKind.Utc)]
        [Option("StartDate", Required = true)]
        public DateTime StartDate
        {
            get => startDate;
            // Each assigned date is converted to UTC kind, matching the UTC format attribute
            // above.
            set => startDate = value.ConvertKind(DateTimeKind.Utc);
        }

        [PropGridAttribute]
        [DateTimeFormatAttribute("yyyy-MM-dd HH:mm:ss",
            DateTimeKind.Utc)]
        [Option("EndDate", Required = true)]
        public DateTime EndDate
        {
            get => endDate;
            set => endDate = value.ConvertKind(DateTimeKind.Utc);
        }

        [PropGridAttribute]
        [Option()]
        public int StartMonth
        {
            get => startMonth;
            // Values are clamped to 1..12, so 0 becomes 1 and 15 becomes 12.
            set => startMonth = Math.Max(Math.Min(value, 12), 1);
        }

        [PropGridAttribute]
        [Option()]
        public int EndMonth
        {
            get => endMonth;
            set => endMonth = Math.Max(Math.Min(value, 12), 1);
        }

        private double minSatelliteAzimuth = 0;

        [PropGridAttribute]
        [Option()]
        public double MinSatelliteAzimuth
        {
            get => minSatelliteAzimuth;
            // Azimuth limits are clamped to 0..360, so -10 becomes 0 and 400 becomes 360; the
            // defaults of 0 and 360 leave the full circle open.
            set => minSatelliteAzimuth = Math.Max(Math.Min(value, 360), 0);
        }

        private double maxSatelliteAzimuth = 360;

        [PropGridAttribute]
        [Option()]
        public double MaxSatelliteAzimuth
        {
            get => maxSatelliteAzimuth;
            set => maxSatelliteAzimuth = Math.Max(Math.Min(value, 360), 0);
        }
        private double minSatelliteElevation = 0;

        [PropGridAttribute]
        [Option()]
        public double MinSatelliteElevation
        {
            get => minSatelliteElevation;
            // Elevation limits are clamped to 0..90, and the defaults span that whole range.
            set => minSatelliteElevation = Math.Max(Math.Min(value, 90), 0);
        }
        private double maxSatelliteElevation = 90;

        [PropGridAttribute]
        [Option()]
        public double MaxSatelliteElevation
        {
            get => maxSatelliteElevation;
            set => maxSatelliteElevation = Math.Max(Math.Min(value, 90), 0);
        }

        private double minIncidenceAngle = 0;

        /// <summary>
        /// Clamped to 0..90 like elevation, but without the property grid and command-line option
        /// attributes that the other limits carry.
        /// </summary>
        public double MinIncidenceAngle
        {
            get => minIncidenceAngle;
            set => minIncidenceAngle = Math.Max(Math.Min(value, 90), 0);
        }
        private double maxIncidenceAngle = 90;

        public double MaxIncidenceAngle
        {
            get => maxIncidenceAngle;
            set => maxIncidenceAngle = Math.Max(Math.Min(value, 90), 0);
        }


    }
}
