/*
 * Per-band sensor metadata serialized as XML attributes; the numeric fields default to NaN, so
 * attributes absent from the XML stay NaN.
 */
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public class SensorBandInfo
{
    [XmlAttribute]
    public BandType Type;
    [XmlAttribute]
    public double Wavelength = double.NaN;
    [XmlAttribute]
    public double SolarIR = double.NaN;
    [XmlAttribute]
    public double Bias = double.NaN;
    [XmlAttribute]
    public double Gain = double.NaN;
}
