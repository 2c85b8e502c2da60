/*
 * Settings object that XmlSerializer reads and writes under the root element TopoNormConfig, with
 * one element per property. Each property starts at the default shown, so an element missing from
 * the XML keeps its default, and CreateIntermediateFiles starts out false.
 */
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

[XmlRoot("TopoNormConfig")]
public class TopoNormConfig
{
    [XmlElement]
    public bool CreateIntermediateFiles { get; set; }

    [XmlElement]
    public bool NormalizeWithMeans { get; set; } = true;

    [XmlElement]
    public int IterationCount { get; set; } = 2;

    [XmlElement]
    public double MinSlope { get; set; } = 2.0;

    [XmlElement]
    public double MaxIncidence { get; set; } = 80;

    [XmlElement]
    public int SampleCount { get; set; } = 10_000;

    [XmlElement]
    public int ClassCount { get; set; } = 20;

    [XmlElement]
    public int MinClassSize { get; set; } = 5;

    [XmlElement]
    public double MeanUndercorrection { get; set; } = 0.7;

    [XmlElement]
    public double IterationUndercorrection { get; set; } = 0.7;

    [XmlElement]
    public bool SunZenith { get; set; } = true;
}
