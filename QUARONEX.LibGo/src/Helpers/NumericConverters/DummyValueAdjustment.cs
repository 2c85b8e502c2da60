/*
 * A value adjustment whose adjust and export members throw DummyGenericImplementationException;
 * only its histogram flag can be read.
 */
using System.Xml;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers.NumericConverters;

public readonly struct DummyValueAdjustment : IValueAdjustment {
    public double AdjustValue(double v) {
        throw new DummyGenericImplementationException();
    }

    public BandStats AdjustStats(BandStats stats) {
        throw new DummyGenericImplementationException();
    }

    /// <summary>
    /// Returns false without throwing, so a caller can ask this before touching the members that
    /// throw.
    /// </summary>
    public bool AdjustStatsNeedsHistogram => false;

    public void ExportToXml(
        ExportImportSettings exportSettings, XmlNode xmlNode) {
        throw new DummyGenericImplementationException();
    }
}
