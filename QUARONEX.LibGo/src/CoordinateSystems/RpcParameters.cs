/*
 * Holds the normalization offsets, scales and four 20-term coefficient sets of a rational
 * polynomial camera model, plus six affine terms and an origin, and moves them between several
 * formats. Instances come from the parameterless constructor (arrays of 20 zeros, scales 1.0),
 * from key=value metadata lines, from a colon-style text file or an .rpb file, from a DIMAP XML
 * document, from XmlSerializer, or from a BinaryReader stream written by ExportTo. SaveToRpcFile
 * writes the colon-style text that the string-path constructor reads back. CreateCopy and
 * GetAdjustedRpcParameters give independent copies, and the latter moves the line and sample
 * offsets to the start of a sub-image.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.CoordinateSystems;

namespace QUARONEX.LibGo.CoordinateSystems;

/// <summary>
/// The XML path goes through XmlSerializer, which needs the public parameterless constructor below.
/// </summary>
[Serializable]
public class RpcParameters : IBinaryExportable
{
    /// <summary>
    /// Allocates each coefficient array with exactly 20 elements, all zero. The text-file reader,
    /// the DIMAP loader, CreateCopy and the binary reader fill these arrays in place by index, so
    /// they depend on this length.
    /// </summary>
    public RpcParameters()
    {
        LINE_NUM_COEFF = new double[20];
        LINE_DEN_COEFF = new double[20];
        SAMP_NUM_COEFF = new double[20];
        SAMP_DEN_COEFF = new double[20];
    }

    public double HEIGHT_OFF { get; set; }

    /// <summary>
    /// Scales default to 1.0 rather than 0, so a scale that no source sets stays 1.0 in every
    /// constructor, including the metadata constructor that does not chain to this().
    /// </summary>
    public double HEIGHT_SCALE { get; set; } = 1.0;

    public double LAT_OFF { get; set; }

    public double LAT_SCALE { get; set; } = 1.0;

    /// <summary>
    /// The coefficient arrays have public setters, so their length can differ from 20 when the
    /// metadata constructor or the .rpb reader replaces them with arrays sized to the parsed
    /// values.
    /// </summary>
    public double[] LINE_DEN_COEFF { get; set; }

    public double[] LINE_NUM_COEFF { get; set; }

    public double LINE_OFF { get; set; }

    public double LINE_SCALE { get; set; } = 1.0;

    public double LONG_OFF { get; set; }

    public double LONG_SCALE { get; set; } = 1.0;

    public double[] SAMP_DEN_COEFF { get; set; }

    public double[] SAMP_NUM_COEFF { get; set; }

    public double SAMP_OFF { get; set; }

    public double SAMP_SCALE { get; set; } = 1.0;

    /// <summary>
    /// AL through B0 are stored, copied and written to the binary layout, and HasAfftrs tests them;
    /// nothing in this class evaluates them beyond that.
    /// </summary>
    public double AL { get; set; }
    public double AS { get; set; }
    public double A0 { get; set; }
    public double BL { get; set; }
    public double BS { get; set; }
    public double B0 { get; set; }

    /// <summary>
    /// CreateCopy and XmlSerializer carry these two values, but they are not part of the binary
    /// layout used by ExportTo and the BinaryReader constructor.
    /// </summary>
    public double RPCOriginX { get; set; }
    public double RPCOriginY { get; set; }

    /// <summary>
    /// True when at least one of the six affine terms is non-zero. The comparison is exact, so a
    /// tiny value such as 1e-300 still counts.
    /// </summary>
    public bool HasAfftrs
    {
        get { return AL != 0 || AS != 0 || A0 != 0 || BL != 0 || BS != 0 || B0 != 0; }
    }

    /// <summary>
    /// Reads the XML form that SaveToXmlFile writes. The stream is opened read-only and is closed
    /// once deserialization returns.
    /// </summary>
    public static RpcParameters LoadFromXmlFile(string filePath)
    {
        XmlSerializer xs = new(typeof(RpcParameters));
        using (FileStream fs = new(filePath, FileMode.Open, FileAccess.Read))
            return (RpcParameters)xs.Deserialize(fs);
    }

    /// <summary>
    /// Serializes every public read/write property, including the coefficient arrays and the
    /// origin, into the stream of the wrapper returned by FS.CreateFile, which is disposed
    /// afterwards.
    /// </summary>
    public void SaveToXmlFile(string filePath)
    {
        using (var fs = FS.CreateFile(filePath))
        {
            XmlSerializer xs = new(typeof(RpcParameters));
            xs.Serialize(fs.Stream, this);
        }
    }

    /// <summary>
    /// Writes the colon-style RPC text: ten scalar lines with unit suffixes, then one line per
    /// coefficient numbered from 1, in the order line numerator, line denominator, sample
    /// numerator, sample denominator. Each array writes its full length, so four 20-element arrays
    /// give 80 coefficient lines.
    /// </summary>
    public void SaveToRpcFile(string rpcFilePath, bool alsoWriteAfftrs = false)
    {
        using var fs = FS.CreateFile(rpcFilePath);

        using StreamWriter sw = new(fs.Stream);

        // first 10 lines
        sw.WriteLine("LINE_OFF: " + toRpcFileValue(LINE_OFF) + " pixels");
        sw.WriteLine("SAMP_OFF: " + toRpcFileValue(SAMP_OFF) + " pixels");
        sw.WriteLine("LAT_OFF: " + toRpcFileValue(LAT_OFF) + " degrees");
        sw.WriteLine("LONG_OFF: " + toRpcFileValue(LONG_OFF) + " degrees");
        sw.WriteLine("HEIGHT_OFF: " + toRpcFileValue(HEIGHT_OFF) + " meters");
        sw.WriteLine("LINE_SCALE: " + toRpcFileValue(LINE_SCALE) + " pixels");
        sw.WriteLine("SAMP_SCALE: " + toRpcFileValue(SAMP_SCALE) + " pixels");
        sw.WriteLine("LAT_SCALE: " + toRpcFileValue(LAT_SCALE) + " degrees");
        sw.WriteLine("LONG_SCALE: " + toRpcFileValue(LONG_SCALE) + " degrees");
        sw.WriteLine("HEIGHT_SCALE: " + toRpcFileValue(HEIGHT_SCALE) + " meters");

        // Example: LINE_NUM_COEFF[0] = 0.25 is written as "LINE_NUM_COEFF_1: +0.25", and the
        // string-path constructor subtracts 1 from that number to get the index back.
        for (int i = 0; i < LINE_NUM_COEFF.Length; i++)
            sw.WriteLine($"LINE_NUM_COEFF_{i + 1}: {toRpcFileValue(LINE_NUM_COEFF[i])}");

        for (int i = 0; i < LINE_DEN_COEFF.Length; i++)
            sw.WriteLine($"LINE_DEN_COEFF_{i + 1}: {toRpcFileValue(LINE_DEN_COEFF[i])}");

        for (int i = 0; i < SAMP_NUM_COEFF.Length; i++)
            sw.WriteLine($"SAMP_NUM_COEFF_{i + 1}: {toRpcFileValue(SAMP_NUM_COEFF[i])}");

        for (int i = 0; i < SAMP_DEN_COEFF.Length; i++)
            sw.WriteLine($"SAMP_DEN_COEFF_{i + 1}: {toRpcFileValue(SAMP_DEN_COEFF[i])}");

        // Both conditions must hold: when all six affine terms are zero, no ".afftrs" file is
        // created even if alsoWriteAfftrs is true.
        if (alsoWriteAfftrs && HasAfftrs)
            RpcTransformHelpers.CreateFileAfftrs(rpcFilePath + ".afftrs", this);
    }

    /// <summary>
    /// Prefixes "+" to zero and positive values so every value carries an explicit sign. The
    /// round-trip "R" format with invariant culture lets the text parse back to the same double.
    /// Example: 12.5 becomes "+12.5" and -0.003 becomes "-0.003".
    /// </summary>
    private static string toRpcFileValue(double val)
    {
        string res = "";
        if (val >= 0)
            res = "+";

        return res + val.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Parses key=value lines such as "LAT_OFF=12.5". Every line is tested against every key, and a
    /// later line with the same key overwrites an earlier one. This constructor does not chain to
    /// this(), so a coefficient array whose key never appears stays null, while offsets stay 0 and
    /// scales stay 1.0 from the property initializers. A value that double.Parse rejects throws
    /// FormatException.
    /// </summary>
    public RpcParameters(string[] metaData)
    {
        string val;
        string key;
        for (int i = 0; i < metaData.Length; i++)
        {
            key = "HEIGHT_OFF=";
            if (metaData[i].StartsWith(key))
            {
                // The value is the text after "=" as cut by GetTrimmedStringToFirstSpace. It is
                // parsed with invariant culture, so "." is the decimal separator whatever the
                // machine locale.
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                HEIGHT_OFF = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "HEIGHT_SCALE=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                HEIGHT_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LAT_OFF=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LAT_OFF = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LAT_SCALE=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LAT_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LINE_DEN_COEFF=";
            if (metaData[i].StartsWith(key))
            {
                // Coefficient lines hold space-separated values, and the array is sized to the
                // number of tokens, so "LINE_DEN_COEFF=1 0.5 -2e-3" gives a three-element array.
                // RemoveEmptyEntries skips runs of spaces.
                string[] strNumCoeffs = metaData[i].Substring(key.Length).Split(new char[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);
                LINE_DEN_COEFF = new double[strNumCoeffs.Length];
                for (int j = 0; j < strNumCoeffs.Length; j++)
                    LINE_DEN_COEFF[j] = double.Parse(strNumCoeffs[j], CultureInfo.InvariantCulture);
            }

            key = "LINE_NUM_COEFF=";
            if (metaData[i].StartsWith(key))
            {
                string[] strNumCoeffs = metaData[i].Substring(key.Length).Split(new char[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);
                LINE_NUM_COEFF = new double[strNumCoeffs.Length];
                for (int j = 0; j < strNumCoeffs.Length; j++)
                    LINE_NUM_COEFF[j] = double.Parse(strNumCoeffs[j], CultureInfo.InvariantCulture);
            }

            key = "LINE_OFF=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LINE_OFF = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LINE_SCALE=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LINE_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LONG_OFF=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LONG_OFF = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "LONG_SCALE=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                LONG_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "SAMP_DEN_COEFF=";
            if (metaData[i].StartsWith(key))
            {
                string[] strNumCoeffs = metaData[i].Substring(key.Length).Split(new char[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);
                SAMP_DEN_COEFF = new double[strNumCoeffs.Length];
                for (int j = 0; j < strNumCoeffs.Length; j++)
                    SAMP_DEN_COEFF[j] = double.Parse(strNumCoeffs[j], CultureInfo.InvariantCulture);
            }

            key = "SAMP_NUM_COEFF=";
            if (metaData[i].StartsWith(key))
            {
                string[] strNumCoeffs = metaData[i].Substring(key.Length).Split(new char[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);
                SAMP_NUM_COEFF = new double[strNumCoeffs.Length];
                for (int j = 0; j < strNumCoeffs.Length; j++)
                    SAMP_NUM_COEFF[j] = double.Parse(strNumCoeffs[j], CultureInfo.InvariantCulture);
            }

            key = "SAMP_OFF=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                SAMP_OFF = double.Parse(val, CultureInfo.InvariantCulture);
            }

            key = "SAMP_SCALE=";
            if (metaData[i].StartsWith(key))
            {
                val = metaData[i].GetTrimmedStringToFirstSpace(key.Length);
                SAMP_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Chooses the reader by extension: a name ending in ".rpb", compared case-insensitively, takes
    /// the first branch, and any other name is read as the colon-style text that SaveToRpcFile
    /// writes. Chaining to this() supplies the 20-element arrays that the text branch fills by
    /// index.
    /// </summary>
    public RpcParameters(string rpctxtfile) : this()
    {
        string search;
        string val;
        string strArr;
        if (rpctxtfile.EndsWith(".rpb", StringComparison.InvariantCultureIgnoreCase))
        {
            // search collects every line of the .rpb file joined without separators, so a
            // parenthesized list that is split across lines is read as one string by
            // GetArrayFromRpb afterwards.
            search = string.Empty;
            using (var fs = FS.OpenFile(rpctxtfile))
            {
                using StreamReader sr = new StreamReader(fs.Stream);
                {
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        search += line;
                        // A scalar key is matched anywhere in the line and must have exactly one
                        // space before "=". The value is read from after the key up to the ';' by
                        // GetTrimmedStringToFirstOccurance. A line written as "lineOffset=2048.5;"
                        // matches no key and leaves the default in place.
                        string key = "lineOffset =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LINE_OFF = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "sampOffset =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            SAMP_OFF = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "latOffset =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LAT_OFF = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "longOffset =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LONG_OFF = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "heightOffset =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            HEIGHT_OFF = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "lineScale =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LINE_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "sampScale =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            SAMP_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "latScale =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LAT_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "longScale =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            LONG_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        key = "heightScale =";
                        if (line.Contains(key))
                        {
                            val = MiscHelpers.GetTrimmedStringToFirstOccurance(line, ';', line.IndexOf(key) + key.Length);
                            HEIGHT_SCALE = double.Parse(val, CultureInfo.InvariantCulture);
                        }

                        line = sr.ReadLine();
                    }
                }
            }

            // The coefficient arrays are replaced rather than filled, so each length is the number
            // of values in its parenthesized list, not necessarily 20.
            LINE_NUM_COEFF = GetArrayFromRpb(search, "lineNumCoef");
            LINE_DEN_COEFF = GetArrayFromRpb(search, "lineDenCoef");
            SAMP_NUM_COEFF = GetArrayFromRpb(search, "sampNumCoef");
            SAMP_DEN_COEFF = GetArrayFromRpb(search, "sampDenCoef");
        }
        else
        {
            using (var fs = FS.OpenFile(rpctxtfile))
            {
                using StreamReader sr = new StreamReader(fs.Stream);
                {
                    string line = sr.ReadLine();
                    while (line != null)
                    {
                        // Each scalar line starts with its key, as in "LINE_OFF: +2048.5 pixels".
                        // The text after the colon is cut by GetTrimmedStringToFirstSpace and
                        // parsed, and double.Parse accepts the leading "+" that toRpcFileValue
                        // writes.
                        search = "LINE_OFF:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LINE_OFF = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "SAMP_OFF:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            SAMP_OFF = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "LAT_OFF:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LAT_OFF = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "LONG_OFF:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LONG_OFF = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "HEIGHT_OFF:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            HEIGHT_OFF = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "LINE_SCALE:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LINE_SCALE = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "SAMP_SCALE:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            SAMP_SCALE = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "LAT_SCALE:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LAT_SCALE = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "LONG_SCALE:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            LONG_SCALE = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        search = "HEIGHT_SCALE:";
                        if (line.StartsWith(search))
                        {
                            strArr = line.GetTrimmedStringToFirstSpace(search.Length);
                            HEIGHT_SCALE = double.Parse(strArr, CultureInfo.InvariantCulture);
                        }

                        // Coefficient lines carry a 1-based index between the prefix and the
                        // colon. For "LINE_NUM_COEFF_3: +0.5", the span "3" parses to 3, idx
                        // becomes 2, and 0.5 lands in LINE_NUM_COEFF[2]. An index outside 1 to 20
                        // throws IndexOutOfRangeException. A line with no colon makes IndexOf
                        // return -1, which gives AsSpan a negative length and throws.
                        search = "LINE_NUM_COEFF_";
                        if (line.StartsWith(search))
                        {
                            int idx = int.Parse(line.AsSpan(search.Length, line.IndexOf(':', search.Length) - search.Length),
                                CultureInfo.InvariantCulture) - 1;
                            double coefficient = double.Parse(line.Substring(line.IndexOf(':', search.Length) + 1).Trim(),
                                CultureInfo.InvariantCulture);
                            LINE_NUM_COEFF[idx] = coefficient;
                        }

                        search = "LINE_DEN_COEFF_";
                        if (line.StartsWith(search))
                        {
                            int idx = int.Parse(line.AsSpan(search.Length, line.IndexOf(':', search.Length) - search.Length),
                                CultureInfo.InvariantCulture) - 1;
                            double coefficient = double.Parse(line.Substring(line.IndexOf(':', search.Length) + 1).Trim(),
                                CultureInfo.InvariantCulture);
                            LINE_DEN_COEFF[idx] = coefficient;
                        }

                        search = "SAMP_NUM_COEFF_";
                        if (line.StartsWith(search))
                        {
                            int idx = int.Parse(line.AsSpan(search.Length, line.IndexOf(':', search.Length) - search.Length),
                                CultureInfo.InvariantCulture) - 1;
                            double coefficient = double.Parse(line.Substring(line.IndexOf(':', search.Length) + 1).Trim(),
                                CultureInfo.InvariantCulture);
                            SAMP_NUM_COEFF[idx] = coefficient;
                        }

                        search = "SAMP_DEN_COEFF_";
                        if (line.StartsWith(search))
                        {
                            int idx = int.Parse(line.AsSpan(search.Length, line.IndexOf(':', search.Length) - search.Length),
                                CultureInfo.InvariantCulture) - 1;
                            double coefficient = double.Parse(line.Substring(line.IndexOf(':', search.Length) + 1).Trim(),
                                CultureInfo.InvariantCulture);
                            SAMP_DEN_COEFF[idx] = coefficient;
                        }

                        line = sr.ReadLine();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds key case-insensitively in the joined .rpb text, takes everything between the next "("
    /// and the following ")", splits it on commas and parses each piece. Example: "lineNumCoef = (
    /// 1.0, -2.5, 3e-4);" gives {1.0, -2.5, 3e-4}, because double.Parse tolerates the spaces around
    /// each value. If key is absent, startIdx is -1 and IndexOf throws ArgumentOutOfRangeException.
    /// </summary>
    private static double[] GetArrayFromRpb(string rpb, string key)
    {
        int startIdx = rpb.IndexOf(key, StringComparison.InvariantCultureIgnoreCase);
        int leftParenthesisIdx = rpb.IndexOf('(', startIdx) + 1;
        int rightParenthesiIdx = rpb.IndexOf(')', leftParenthesisIdx);
        return rpb.Substring(leftParenthesisIdx, rightParenthesiIdx - leftParenthesisIdx)
            .Split(',')
            .Select(d => double.Parse(d, CultureInfo.InvariantCulture))
            .ToArray();
    }

    /// <summary>
    /// Loads a DIMAP XML document. Coefficients come from the Inverse_Model elements
    /// SAMP_DEN_COEFF_1 through SAMP_DEN_COEFF_20 and the like, one for each slot of the new
    /// instance's 20-element arrays. The ten scalars come from RFM_Validity. If any of these nodes,
    /// or METADATA_PROFILE, is absent, SelectSingleNode returns null and the next InnerText access
    /// throws NullReferenceException.
    /// </summary>
    public static RpcParameters LoadFromDimRpcXml(string rpcXml)
    {
        using var fs = FS.OpenFile(rpcXml);
        XmlDocument xmlDocument = new();
        xmlDocument.Load(fs.Stream);
        XmlNode xmlNode = xmlDocument.SelectSingleNode("Dimap_Document/Metadata_Identification/METADATA_PROFILE");
        // The profile name is compared case-insensitively, and only "PHR_SENSOR" triggers the
        // offset shift at the end.
        bool isPHR = xmlNode.InnerText.Equals("PHR_SENSOR", StringComparison.OrdinalIgnoreCase);
        RpcParameters rpcParameters = new();
        XmlNode inverseModel = xmlDocument.SelectSingleNode("Dimap_Document/Rational_Function_Model/Global_RFM/Inverse_Model");
        for (int i = 0; i < rpcParameters.SAMP_DEN_COEFF.Length; i++)
        {
            xmlNode = inverseModel.SelectSingleNode("SAMP_DEN_COEFF_" + (i + 1));
            rpcParameters.SAMP_DEN_COEFF[i] = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        }

        for (int i = 0; i < rpcParameters.SAMP_NUM_COEFF.Length; i++)
        {
            xmlNode = inverseModel.SelectSingleNode("SAMP_NUM_COEFF_" + (i + 1));
            rpcParameters.SAMP_NUM_COEFF[i] = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        }

        for (int i = 0; i < rpcParameters.LINE_DEN_COEFF.Length; i++)
        {
            xmlNode = inverseModel.SelectSingleNode("LINE_DEN_COEFF_" + (i + 1));
            rpcParameters.LINE_DEN_COEFF[i] = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        }

        for (int i = 0; i < rpcParameters.LINE_NUM_COEFF.Length; i++)
        {
            xmlNode = inverseModel.SelectSingleNode("LINE_NUM_COEFF_" + (i + 1));
            rpcParameters.LINE_NUM_COEFF[i] = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        }

        XmlNode validityNode = xmlDocument.SelectSingleNode("Dimap_Document/Rational_Function_Model/Global_RFM/RFM_Validity");
        xmlNode = validityNode.SelectSingleNode("LONG_SCALE");
        rpcParameters.LONG_SCALE = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("LONG_OFF");
        rpcParameters.LONG_OFF = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("LAT_SCALE");
        rpcParameters.LAT_SCALE = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("LAT_OFF");
        rpcParameters.LAT_OFF = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("HEIGHT_SCALE");
        rpcParameters.HEIGHT_SCALE = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("HEIGHT_OFF");
        rpcParameters.HEIGHT_OFF = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("SAMP_SCALE");
        rpcParameters.SAMP_SCALE = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("SAMP_OFF");
        rpcParameters.SAMP_OFF = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("LINE_SCALE");
        rpcParameters.LINE_SCALE = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        xmlNode = validityNode.SelectSingleNode("LINE_OFF");
        rpcParameters.LINE_OFF = double.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
        // For that profile both pixel offsets are lowered by one after parsing, so a LINE_OFF of
        // 5000.5 becomes 4999.5. Latitude, longitude, height and all coefficients stay as read.
        if (isPHR)
        {
            rpcParameters.LINE_OFF -= 1;
            rpcParameters.SAMP_OFF -= 1;
        }

        return rpcParameters;
    }

    /// <summary>
    /// Scalars are copied by value. Coefficients are copied element by element into the copy's own
    /// arrays, so changes to one object do not reach the other.
    /// </summary>
    /// <summary>
    /// Copy for the part of the image that starts at pixel indexExtent.Start: line and sample
    /// offsets shifted by that start.
    /// </summary>
    public RpcParameters GetAdjustedRpcParameters(Indices.IndexExtent indexExtent)
    {
        var copy = CreateCopy();
        // Only the two pixel offsets change in the copy. Example: LINE_OFF 1000 and SAMP_OFF 800
        // with a start of X = 200, Y = 300 give 700 and 600.
        copy.LINE_OFF -= indexExtent.Start.Y;
        copy.SAMP_OFF -= indexExtent.Start.X;
        return copy;
    }

    /// <summary>
    /// Starts from the parameterless constructor, so the copy has its own 20-element arrays, then
    /// copies the source arrays into them with Array.CopyTo. A source array longer than 20, as the
    /// metadata constructor or the .rpb reader can produce, makes CopyTo throw ArgumentException. A
    /// shorter array leaves the remaining elements of the copy at 0.
    /// </summary>
    public RpcParameters CreateCopy()
    {
        var copy = new RpcParameters
        {
            A0 = this.A0,
            AL = this.AL,
            AS = this.AS,
            B0 = this.B0,
            BL = this.BL,
            BS = this.BS,
            RPCOriginX = this.RPCOriginX,
            RPCOriginY = this.RPCOriginY,

            HEIGHT_OFF = this.HEIGHT_OFF,
            HEIGHT_SCALE = this.HEIGHT_SCALE,
            LAT_OFF = this.LAT_OFF,
            LAT_SCALE = this.LAT_SCALE,
            LONG_OFF = this.LONG_OFF,
            LONG_SCALE = this.LONG_SCALE,
            LINE_OFF = this.LINE_OFF,
            LINE_SCALE = this.LINE_SCALE,
            SAMP_OFF = this.SAMP_OFF,
            SAMP_SCALE = this.SAMP_SCALE
        };

        LINE_DEN_COEFF.CopyTo(copy.LINE_DEN_COEFF, 0);
        LINE_NUM_COEFF.CopyTo(copy.LINE_NUM_COEFF, 0);
        SAMP_DEN_COEFF.CopyTo(copy.SAMP_DEN_COEFF, 0);
        SAMP_NUM_COEFF.CopyTo(copy.SAMP_NUM_COEFF, 0);
        return copy;
    }

    /// <summary>
    /// Reads the layout that ExportTo writes, in the same order: six affine terms, ten scalars,
    /// then 20 doubles per array in the order line denominator, line numerator, sample denominator,
    /// sample numerator. The count per array comes from the arrays made by this(), so one record is
    /// 96 doubles, or 768 bytes. A stream that ends early throws EndOfStreamException.
    /// </summary>
    public RpcParameters(BinaryReader br) : this()
    {
        A0 = br.ReadDouble();
        AL = br.ReadDouble();
        AS = br.ReadDouble();
        B0 = br.ReadDouble();
        BL = br.ReadDouble();
        BS = br.ReadDouble();

        HEIGHT_OFF = br.ReadDouble();
        HEIGHT_SCALE = br.ReadDouble();
        LAT_OFF = br.ReadDouble();
        LAT_SCALE = br.ReadDouble();
        LONG_OFF = br.ReadDouble();
        LONG_SCALE = br.ReadDouble();
        LINE_OFF = br.ReadDouble();
        LINE_SCALE = br.ReadDouble();
        SAMP_OFF = br.ReadDouble();
        SAMP_SCALE = br.ReadDouble();
        ReadDoubles(br, LINE_DEN_COEFF);
        ReadDoubles(br, LINE_NUM_COEFF);
        ReadDoubles(br, SAMP_DEN_COEFF);
        ReadDoubles(br, SAMP_NUM_COEFF);
    }

    /// <summary>
    /// Fills the given array in place, reading as many doubles as it already holds.
    /// </summary>
    private static void ReadDoubles(BinaryReader br, double[] array)
    {
        for (var i = 0; i < array.Length; i++)
            array[i] = br.ReadDouble();
    }

    /// <summary>
    /// Writes the layout that the BinaryReader constructor reads back, so any change in order or
    /// count here must be matched there. Denominators come before numerators here, unlike the text
    /// format. Each array writes its actual length while the reader takes exactly 20 per array, so
    /// only 20-element arrays read back aligned.
    /// </summary>
    public void ExportTo(BinaryWriter bw)
    {
        bw.Write(A0);
        bw.Write(AL);
        bw.Write(AS);
        bw.Write(B0);
        bw.Write(BL);
        bw.Write(BS);

        bw.Write(HEIGHT_OFF);
        bw.Write(HEIGHT_SCALE);
        bw.Write(LAT_OFF);
        bw.Write(LAT_SCALE);
        bw.Write(LONG_OFF);
        bw.Write(LONG_SCALE);
        bw.Write(LINE_OFF);
        bw.Write(LINE_SCALE);
        bw.Write(SAMP_OFF);
        bw.Write(SAMP_SCALE);
        WriteDoubles(bw, LINE_DEN_COEFF);
        WriteDoubles(bw, LINE_NUM_COEFF);
        WriteDoubles(bw, SAMP_DEN_COEFF);
        WriteDoubles(bw, SAMP_NUM_COEFF);
    }

    /// <summary>
    /// Writes each element as an 8-byte double with no length prefix.
    /// </summary>
    private static void WriteDoubles(BinaryWriter bw, double[] array)
    {
        for (var i = 0; i < array.Length; i++)
            bw.Write(array[i]);
    }
}
