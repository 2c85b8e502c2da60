using System;
using System.Xml;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Immutable linear adjustment v * Scale + Offset for raster values. It maps single values,
    /// band statistics and histograms, and writes itself to and reads itself from XML attributes.
    /// Create returns null for the identity pair, so an adjustment object exists only when
    /// something changes.
    /// </summary>
    public readonly struct ScaleOffset : IValueAdjustment, IXmlExportable
    {
        public readonly double Scale;
        public readonly double Offset;

        public static IValueAdjustment Create(double scale, double offset)
        {
            // Exact comparison: only exactly 1 and 0 count as identity, so 1.0000001 still
            // produces an instance.
            if(scale == 1.0 && offset == 0.0)
                return null;

            return new ScaleOffset(scale, offset);
        }

        public ScaleOffset(double scale, double offset)
        {
            this.Scale = scale;
            this.Offset = offset;
        }

        public double AdjustValue(double v)
        {
            // Example: Scale 2, Offset 5 maps 10 to 25.
            return v * Scale + Offset; // Scale must not be negative to ensure stats are correct
        }

        public BandStats AdjustStats(BandStats bandStats)
        {
            if (bandStats == null) 
                return null;

            // Min, max and mean go through the same linear map. The standard deviation is only
            // scaled, because adding an offset does not change spread. The no-data count and the
            // flags are copied unchanged.
            BandStats bandStatsAdjusted = new BandStats(bandStats.noDataValCntIsAccurate, bandStats.noDataValCnt, bandStats.min * Scale + Offset, bandStats.max * Scale + Offset, bandStats.mean * Scale + Offset, bandStats.stdDev * Scale, bandStats.isApprox);

            if (bandStats.hist != null)
            {
                // extremely simple without any consideration of the source's bin edges
                Histogram histogram = new FixedBinWidthHistogram(bandStatsAdjusted.min, (bandStatsAdjusted.max - bandStatsAdjusted.min) / 256.0, BinArray.Create(256, BinArrayType.ULong));
                for (int i = 0; i < bandStats.hist.BinCount; ++i)
                    histogram.AddToIdx(histogram.GetBinIdx(bandStats.hist.GetBinMiddle(i) * Scale + Offset), bandStats.hist.GetCount(i));

                bandStatsAdjusted.hist = histogram;
            }

            return bandStatsAdjusted;
        }

        /// <summary>
        /// AdjustStats builds its histogram from the existing one, so the caller need not supply a
        /// histogram.
        /// </summary>
        public bool AdjustStatsNeedsHistogram { get => false; }

        public static IValueAdjustment ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // Scale and Offset start at the identity values 1 and 0. Unlike Create, this always
            // returns a ScaleOffset, even for identity.
            double scale = 1;
            XmlHelper.importAttribute(importSettings, xmlNode, "Scale", ref scale, errorLogger);
            double offset = 0;
            XmlHelper.importAttribute(importSettings, xmlNode, "Offset", ref offset, errorLogger);
            return new ScaleOffset(scale, offset);
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // The Type attribute holds the runtime type name, so the importer can choose this
            // class when it reads the node back.
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Type", XmlHelper.GetTypeString(this.GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Scale", Scale);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Offset", Offset);
        }

        public override string ToString()
        {
            // Example output: "ScaleOffset (0.5; 100)". Values are shown with at most three
            // decimals.
            return $"{this.GetType().Name} ({Scale:0.###}; {Offset:0.###})";
        }
    }
}
