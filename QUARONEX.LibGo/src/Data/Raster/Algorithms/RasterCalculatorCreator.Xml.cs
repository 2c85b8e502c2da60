/*
 * Save and LoadFromFilePath write and read the same XML layout: one root element named after this
 * class, whose attributes hold the output settings, followed by one Parameter element for each
 * distinct parameter and then one Expression element for each expression. An expression refers to
 * its parameters by their positions among the Parameter elements, so loading must build the
 * parameter list in document order before it reads any expression. File paths go through
 * ExportImportSettings, based on the definition file's folder or on null for XML text. Numbers are
 * written in invariant culture, doubles with "R", and read back in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// The definition as XML (a .vcrf file, or the XML text itself as connection): the output
    /// settings that are set, the parameters by file path (relative to the file's folder) with band,
    /// resampling, name and RPC choices, and the expressions naming their parameters by index.
    /// Rasters given only in memory, custom transformations, the DEM and level offers are not stored.
    /// </summary>
    public sealed partial class RasterCalculatorCreator
    {
        /// <summary>
        /// Writes the definition to filePath and returns filePath, or returns the XML text when
        /// filePath is null.
        /// </summary>
        public string Save(string filePath)
        {
            // The base folder comes from the full path, so a relative filePath is resolved against
            // the current directory first; null is passed when only XML text is wanted.
            var settings = new ExportImportSettings(filePath == null ? null : Path.GetDirectoryName(Path.GetFullPath(filePath)));
            var doc = XmlHelper.CreateEmptyDoc();
            var root = doc.CreateElement(nameof(RasterCalculatorCreator));
            doc.AppendChild(root);
            // This attribute is written every time because LoadFromFilePath parses it
            // unconditionally; GetAttribute returns an empty string when it is missing, and
            // bool.Parse throws on that.
            root.SetAttribute(nameof(BandSpecificExpressions), BandSpecificExpressions.ToString());
            // Optional settings are written only when set, and a missing attribute leaves the
            // loaded creator's default in place.
            if (Origin.IsSet)
                root.SetAttribute(nameof(Origin), toString(Origin.Value));
            if (CellSize.IsSet)
                root.SetAttribute(nameof(CellSize), toString(CellSize.Value));
            if (Size.IsSet)
                root.SetAttribute(nameof(Size), Size.Value.Width.ToString(CultureInfo.InvariantCulture) + " " + Size.Value.Height.ToString(CultureInfo.InvariantCulture));
            if (PixelType.IsSet)
                root.SetAttribute(nameof(PixelType), PixelType.Value.ToString());
            // A setting that is set to no value is written as an empty attribute, which keeps it
            // distinct from an unset one; LoadFromFilePath turns the empty text back into null.
            if (NoDataValue.IsSet)
                root.SetAttribute(nameof(NoDataValue), NoDataValue.Value?.ToString("R", CultureInfo.InvariantCulture) ?? "");
            if (SpatRef.IsSet)
                root.SetAttribute(nameof(SpatRef), SpatRef.Value?.GetSpatRefWkt() ?? "");

            // Distinct keeps the first-appearance order, so a parameter shared by several
            // expressions is written once. For example, expressions A(p1, p2) and B(p2, p3) give
            // the list [p1, p2, p3], and B is then written as "1 2".
            var parameters = Expressions.SelectMany(e => e.Parameters ?? Enumerable.Empty<RasterCalculatorParameter>()).Distinct().ToList();
            foreach (var parameter in parameters)
            {
                var node = doc.CreateElement("Parameter");
                node.SetAttribute(nameof(parameter.FilePath), settings.GetRelativePath(parameter.FilePath, false));
                node.SetAttribute(nameof(parameter.BandIndex), parameter.BandIndex.ToString(CultureInfo.InvariantCulture));
                node.SetAttribute(nameof(parameter.ResamplingType), parameter.ResamplingType.ToString());
                if (parameter.ParameterName != null)
                    node.SetAttribute(nameof(parameter.ParameterName), parameter.ParameterName);
                // The RPC options are written only together with AllowRpc; when loading, the
                // presence of AllowRpc means true and the other three attributes become required.
                if (parameter.AllowRpc)
                {
                    node.SetAttribute(nameof(parameter.AllowRpc), true.ToString());
                    node.SetAttribute(nameof(parameter.HighQualityDemResampling), parameter.HighQualityDemResampling.ToString());
                    node.SetAttribute(nameof(parameter.DemIsGeoidal), parameter.DemIsGeoidal.ToString());
                    node.SetAttribute(nameof(parameter.NoDataIfDemNoData), parameter.NoDataIfDemNoData.ToString());
                }
                root.AppendChild(node);
            }
            foreach (var expression in Expressions)
            {
                var node = doc.CreateElement("Expression");
                if (expression.Name != null)
                    node.SetAttribute(nameof(expression.Name), expression.Name);
                node.SetAttribute(nameof(expression.ProcessAllBands), expression.ProcessAllBands.ToString());
                node.SetAttribute(nameof(expression.OutputBandCount), expression.OutputBandCount.ToString(CultureInfo.InvariantCulture));
                node.SetAttribute(nameof(expression.SingleOutputVar), expression.SingleOutputVar.ToString());
                // IndexOf uses the same equality as Distinct, so each parameter of an expression
                // is found in the list; null Parameters are written as an empty attribute.
                node.SetAttribute(nameof(expression.Parameters), string.Join(" ", (expression.Parameters ?? new List<RasterCalculatorParameter>()).Select(p => parameters.IndexOf(p))));
                // A CDATA section keeps operators such as < and & in the expression text without
                // escaping; loading reads the text back through InnerText.
                node.AppendChild(doc.CreateCDataSection(expression.Expression));
                root.AppendChild(node);
            }

            if (filePath == null)
                return doc.OuterXml;
            doc.Save(filePath);
            return filePath;
        }

        /// <summary>
        /// Reads a definition from a .vcrf file, or from the XML text itself when filePath holds
        /// one; name is the file's name without extension, null for XML text.
        /// </summary>
        public static RasterCalculatorCreator LoadFromFilePath(string filePath, out string name)
        {
            XmlDocument doc;
            ExportImportSettings settings;
            // A VCRF connection here means filePath holds the XML text itself, so there is no
            // folder for relative paths and no name.
            if (VirtualCalculatedRasterReaderProvider.IsVCRFConnection(filePath))
            {
                doc = XmlHelper.LoadFromXml(filePath);
                settings = new ExportImportSettings(null);
                name = null;
            }
            else
            {
                doc = XmlHelper.LoadFromFile(filePath);
                settings = new ExportImportSettings(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                name = Path.GetFileNameWithoutExtension(filePath);
            }

            // The root must carry this class's name; if no such element exists, the cast result is
            // null and the next line fails.
            var root = (XmlElement)doc.SelectSingleNode(nameof(RasterCalculatorCreator));
            var creator = new RasterCalculatorCreator { BandSpecificExpressions = bool.Parse(root.GetAttribute(nameof(BandSpecificExpressions))) };
            if (root.HasAttribute(nameof(Origin)))
                creator.Origin = new Setting<DVector2>(parseVector(root.GetAttribute(nameof(Origin))));
            if (root.HasAttribute(nameof(CellSize)))
                creator.CellSize = new Setting<DVector2>(parseVector(root.GetAttribute(nameof(CellSize))));
            if (root.HasAttribute(nameof(Size)))
            {
                var size = parseVector(root.GetAttribute(nameof(Size)));
                // Size is stored as two integers, but it is parsed as doubles and truncated back
                // to int.
                creator.Size = new Setting<Size>(new Size((int)size.X, (int)size.Y));
            }
            if (root.HasAttribute(nameof(PixelType)))
                creator.PixelType = new Setting<RasterPixelType>(Enum.Parse<RasterPixelType>(root.GetAttribute(nameof(PixelType))));
            if (root.HasAttribute(nameof(NoDataValue)))
            {
                string noData = root.GetAttribute(nameof(NoDataValue));
                creator.NoDataValue = new Setting<double?>(noData.Length == 0 ? null : double.Parse(noData, CultureInfo.InvariantCulture));
            }
            if (root.HasAttribute(nameof(SpatRef)))
                creator.SpatRef = new Setting<ISpatRef>(SpatRefHelpers.CreateFromWkt(root.GetAttribute(nameof(SpatRef))));

            var parameters = new List<RasterCalculatorParameter>();
            // Parameters are added in document order, which is exactly the index order Save used
            // in each Expression's Parameters attribute.
            foreach (XmlElement node in root.SelectNodes("Parameter"))
            {
                var parameter = new RasterCalculatorParameter
                {
                    FilePath = settings.GetAbsolutePath(node.GetAttribute(nameof(RasterCalculatorParameter.FilePath))),
                    BandIndex = int.Parse(node.GetAttribute(nameof(RasterCalculatorParameter.BandIndex)), CultureInfo.InvariantCulture),
                    ResamplingType = Enum.Parse<ResamplingTypes>(node.GetAttribute(nameof(RasterCalculatorParameter.ResamplingType))),
                    ParameterName = node.HasAttribute(nameof(RasterCalculatorParameter.ParameterName)) ? node.GetAttribute(nameof(RasterCalculatorParameter.ParameterName)) : null,
                };
                if (node.HasAttribute(nameof(RasterCalculatorParameter.AllowRpc)))
                {
                    parameter.AllowRpc = true;
                    parameter.HighQualityDemResampling = bool.Parse(node.GetAttribute(nameof(RasterCalculatorParameter.HighQualityDemResampling)));
                    parameter.DemIsGeoidal = bool.Parse(node.GetAttribute(nameof(RasterCalculatorParameter.DemIsGeoidal)));
                    parameter.NoDataIfDemNoData = bool.Parse(node.GetAttribute(nameof(RasterCalculatorParameter.NoDataIfDemNoData)));
                }
                parameters.Add(parameter);
            }
            foreach (XmlElement node in root.SelectNodes("Expression"))
            {
                // RemoveEmptyEntries turns an empty attribute into an expression with no
                // parameters; an index that has no Parameter element behind it throws when it is
                // looked up.
                var indices = node.GetAttribute(nameof(RasterCalculatorExpression.Parameters)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                creator.Expressions.Add(new RasterCalculatorExpression(
                    node.HasAttribute(nameof(RasterCalculatorExpression.Name)) ? node.GetAttribute(nameof(RasterCalculatorExpression.Name)) : null,
                    node.InnerText,
                    indices.Select(i => parameters[int.Parse(i, CultureInfo.InvariantCulture)]).ToList(),
                    bool.Parse(node.GetAttribute(nameof(RasterCalculatorExpression.ProcessAllBands))),
                    int.Parse(node.GetAttribute(nameof(RasterCalculatorExpression.OutputBandCount)), CultureInfo.InvariantCulture),
                    bool.Parse(node.GetAttribute(nameof(RasterCalculatorExpression.SingleOutputVar)))));
            }
            return creator;
        }

        /// <summary>
        /// "R" gives a round-trippable form, so parseVector reads back the same double; the two
        /// values are separated by a single space.
        /// </summary>
        private static string toString(DVector2 v) => v.X.ToString("R", CultureInfo.InvariantCulture) + " " + v.Y.ToString("R", CultureInfo.InvariantCulture);

        private static DVector2 parseVector(string text)
        {
            // The text is split on single spaces, and only the first two parts are used.
            var parts = text.Split(' ');
            return new DVector2(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
