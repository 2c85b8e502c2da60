/*
 * Holds one BandTransferFunction per band and reads and writes them as repeated
 * BandTransferFunction child nodes in XML. IsSame compares the band count and then each function
 * pairwise in order.
 */
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed class RasterTransferFunctions : IXmlExportable
{
    public readonly BandTransferFunction[] Transfers;

    public RasterTransferFunctions(BandTransferFunction[] transfers)
    {
        Transfers = transfers;
    }

    public static RasterTransferFunctions ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        List<BandTransferFunction> transfers = new List<BandTransferFunction>();

        XmlNodeList list = xmlNode.SelectNodes("BandTransferFunction");
        foreach (XmlNode curNode in list)
        {
            transfers.Add(BandTransferFunction.ImportFromXml(importSettings, curNode, errorLogger));
        }

        // An element without any BandTransferFunction child yields null rather than an empty set.
        if (transfers.Count > 0)
        {
            return new RasterTransferFunctions(transfers.ToArray());
        }

        return null;
    }

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        foreach (BandTransferFunction transfer in Transfers)
        {
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "BandTransferFunction", transfer);
        }
    }
    public override string ToString()
    {
        return ResLibGoStrings.Custom_Transfer;
    }

    public bool IsSame(RasterTransferFunctions other)
    {
        // Null never matches, and the order of bands matters.
        if (other == null) return false;
        if (this.Transfers.Length != other.Transfers.Length) return false;
        for (int i=0; i<this.Transfers.Length; i++)
        {
            if (this.Transfers[i].IsSame(other.Transfers[i]) == false) return false;
        }
        return true;
    }
}
