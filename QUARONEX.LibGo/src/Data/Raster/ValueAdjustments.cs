/*
 * Holds per-band value adjustments, all of one runtime type, and applies them to band statistics
 * and single values. A single entry is used for every band; otherwise the band index picks the
 * entry. Create and ImportFromXml return null instead of an instance when there is nothing to
 * adjust. The adjustments round-trip through XML as repeated ValueAdjustment elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster;

public class ValueAdjustments : QUARONEX.LibGo.Xml.IXmlExportable
{
    public readonly IValueAdjustment[] valueAdjustments;

    /// <summary>
    /// Returns null for a null array, an empty one (All is true on empty input), or one where every
    /// entry is null. A mix of null and non-null entries reaches the constructor and throws there.
    /// </summary>
    public static ValueAdjustments? Create(params IValueAdjustment[]? valueAdjustments)
    {
        if (valueAdjustments == null || valueAdjustments.All(v => v == null))
        {
            return null;
        }
        
        return new ValueAdjustments(valueAdjustments);
    } 

    private ValueAdjustments(IValueAdjustment[] valueAdjustments)
    {
        this.valueAdjustments = valueAdjustments;
        if (this.valueAdjustments.Length == 0)
        {
            throw new ArgumentException("valueAdjustments are empty");
        }

        if (this.valueAdjustments.Any(v => v == null))
        {
            throw new NullReferenceException();
        }
        
        // Every entry is compared with the runtime type of the first entry, so two different
        // implementations in one array throw.
        if (this.valueAdjustments.Any(v => v.GetType() != this.valueAdjustments[0].GetType()))
        {
            throw new Exception("All IValueAdjustment need to be of the same type");
        }
    }

    /// <summary>
    /// With one entry, every band uses it. Otherwise band must be below the entry count; for
    /// example, band 2 with two entries throws IndexOutOfRangeException.
    /// </summary>
    public BandStats? AdjustStats(int band, BandStats? stats)
    {
        if (valueAdjustments.Length == 1)
        {
            return valueAdjustments[0].AdjustStats(stats);
        }
        return valueAdjustments[band].AdjustStats(stats);
    }
    
    /// <summary>
    /// True as soon as any entry needs a histogram; VirtualRasterItem uses this to force histogram
    /// computation.
    /// </summary>
    public bool AdjustStatsNeedsHistogram => valueAdjustments.Any(p => p.AdjustStatsNeedsHistogram);
    
    public double AdjustValue(int band, double v)
    {
        if (valueAdjustments.Length == 1)
        {
            return valueAdjustments[0].AdjustValue(v);
        }
        return valueAdjustments[band].AdjustValue(v);
    }

    /// <summary>
    /// Each ValueAdjustment node's Type attribute names the type that TryGetValueFromXml reads. A
    /// single node that fails aborts the whole import with null rather than returning a partial
    /// set.
    /// </summary>
    public static ValueAdjustments? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        List<IValueAdjustment> valueAdjustments = new();
        foreach (XmlNode valueAdjustmentNode in xmlNode.SelectNodes("ValueAdjustment"))
        {
            string valueString = string.Empty;
            XmlHelper.importAttribute(importSettings, valueAdjustmentNode, "Type", ref valueString, errorLogger);
            if (XmlHelper.TryGetValueFromXml(importSettings, valueAdjustmentNode, valueString, out object value, errorLogger))
            {
                valueAdjustments.Add((IValueAdjustment)value);
            }
            else
            {
                return null;
            }
        }


        // No ValueAdjustment nodes means no adjustments, so null is returned, as Create does for
        // empty input.
        if (valueAdjustments.Count == 0)
        {
            return null;
        }

        return Create(valueAdjustments.ToArray());
    }
 
    /// <summary>
    /// Writes one ValueAdjustment element per entry in array order, which is the order
    /// ImportFromXml reads them back and hence the band order.
    /// </summary>
    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        foreach (IValueAdjustment valueAdjustment in valueAdjustments)
        {
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "ValueAdjustment", valueAdjustment);
        }
    }

    public override string ToString()
    {
        return string.Join("; ", valueAdjustments.Select(v => v.ToString()));
    }
}
