using System;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming


namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    /// <summary>
    /// Quickloook information which provides information about sensor specific quicklook parameters.
    /// </summary>
    public class QuicklookInfo
    {

        /// <summary>
        /// Gets or sets the type of the geo reference.
        /// </summary>
        /// <value>
        /// The type of the geo reference.
        /// </value>
        public QuickLookGeoRefType GeoRefType { get; set; }

        /// <summary>
        /// Gets or sets the back ground values, which is a color tuple.
        /// </summary>
        /// <value>
        /// The back ground.
        /// </value>
        public int BackGround { get; set; }

        /// <summary>
        /// Gets or sets the tolerance of the back ground color.
        /// </summary>
        /// <value>
        /// The back ground tolerance.
        /// </value>
        public int BackGroundTolerance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to rectify the resultant image even thos it is already geo-referenced.
		/// This is especially advisable when boarders are not seen the first time. In that case reference an the image and rectify it.
        /// </summary>
        /// <value>
        /// <c>true</c> if [force rectify]; otherwise, <c>false</c>.
        /// </value>
        public bool ForceRectify { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [UTM].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [UTM]; otherwise, <c>false</c>.
        /// </value>
        public bool UTM { get; set; }

        /// <summary>
        /// Gets or sets the file extension. Mostly .jpg or .png
        /// </summary>
        /// <value>
        /// The file extension.
        /// </value>
        public string FileExtension { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use an orbit specific quicklook parameter from the onboard ql metadata.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use orbit direction]; otherwise, <c>false</c>.
        /// </value>
        public bool UseOrbitDirection { get; set; }

        /// <summary>
        /// Gets or sets the orbit direction reference. Can be used within an AOI filering via python expression buildung.
        /// </summary>
        /// <value>
        /// The orbit direction.
        /// </value>
        public string OrbitDirection { get; set; }

        public string EncryptedUrl { get; set; }

        /// <summary>
        /// Both rectify flags default to true, so records that omit them still cut and clear
        /// background.
        /// </summary>
        public bool RectifyNeedsCutWithPolygon { get; set; } = true;
        public bool RectifyNeedsSetBackground { get; set; } = true;

        public static QuicklookInfo CreateFromFeature(FeatureRow feature)
        {
            // A missing or empty QL_wf gives default settings with no georeference type.
            var text = feature["QL_wf"] as string ?? "";
            if (string.IsNullOrWhiteSpace(text))
                return new QuicklookInfo();
            // QL_wf holds either JSON settings or a legacy comma text such as "Warp,0,UTM"; a JSON
            // parse failure falls back to the legacy parsing.
            try
            {
                return
                    JsonConvert.DeserializeObject<QuicklookInfo>(text);
            }
            catch
            {
                var qlw = new QuicklookInfo();

                if (feature.Table.Columns.Contains("QL_info"))
                {
                    // Legacy QL_info holds "background;tolerance"; missing or non-numeric parts
                    // leave the defaults.
                    string[] bgInfo =
                        (feature["QL_info"] as string ?? "").Split(';');

                    if (bgInfo.Length > 0 &&
                        int.TryParse(bgInfo[0], out var backGround))
                        qlw.BackGround = backGround;
                    if (bgInfo.Length > 1 && int.TryParse(bgInfo[1],
                            out var backGroundTolerance))
                        qlw.BackGroundTolerance = backGroundTolerance;
                }

                if (feature.Table.Columns.Contains("QL_wf"))
                {
                    // Only a trailing ",UTM" sets UTM, case-insensitively, e.g. "Warp,0,utm".
                    qlw.UTM = text.EndsWith(",UTM", StringComparison.InvariantCultureIgnoreCase);

                    if (text.StartsWith("Calculate",
                        StringComparison.InvariantCultureIgnoreCase))
                        qlw.GeoRefType = QuickLookGeoRefType.Calculate;

                    if (text.StartsWith("Warp",
                        StringComparison.InvariantCultureIgnoreCase))
                        qlw.GeoRefType = QuickLookGeoRefType.Warp;

                    // Prefix checks run in order and a later match overwrites an earlier
                    // georeference type.
                    if (text.StartsWith("CreateJpgWorldfile",
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        qlw.GeoRefType = QuickLookGeoRefType.CreateWorldFile;
                        qlw.FileExtension = ".jpg";
                    }

                    if (text.StartsWith("CreatePngWorldfile",
                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        qlw.GeoRefType = QuickLookGeoRefType.CreateSquareCellWorldfile;
                        qlw.FileExtension = ".png";
                    }

                    // The second comma field is either a background number, overriding QL_info, or
                    // an orbit direction; the direction match is case-sensitive.
                    var split = text.Split(new[] { ',' },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length > 1 && int.TryParse(split[1],
                        out var backGround))
                        qlw.BackGround = backGround;

                    if (split.Length > 1 && string.Equals(split[1],
                        "DESCENDING"))
                    {
                        qlw.UseOrbitDirection = true;
                        qlw.OrbitDirection = "DESCENDING";
                    }

                    if (split.Length > 1 && string.Equals(split[1],
                        "ASCENDING"))
                    {
                        qlw.UseOrbitDirection = true;
                        qlw.OrbitDirection = "ASCENDING";
                    }
                }
                return qlw;
            }
        }

        /// <summary>
        /// Every property is copied so a copy sent to the service keeps the same rectify flags and
        /// encrypted URL.
        /// </summary>
        public QuicklookInfo CreateCopy()
        {
            return new QuicklookInfo
            {
                GeoRefType = this.GeoRefType,
                BackGround = this.BackGround,
                BackGroundTolerance = this.BackGroundTolerance,
                ForceRectify = this.ForceRectify,
                RectifyNeedsCutWithPolygon = this.RectifyNeedsCutWithPolygon,
                RectifyNeedsSetBackground = this.RectifyNeedsSetBackground,
                UTM = this.UTM,
                FileExtension = this.FileExtension,
                UseOrbitDirection = this.UseOrbitDirection,
                OrbitDirection = this.OrbitDirection,
                EncryptedUrl = this.EncryptedUrl
            };
        }
    }
}
