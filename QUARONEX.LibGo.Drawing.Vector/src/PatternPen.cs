using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using QUARONEX.LibGo.Xml;
using System;
using System.Linq;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A pen drawn from a grid of cells: LinePattern[row, column] is true where the cell is
    /// painted. Rows run across the line width, columns along the line; the cells are square.
    /// </summary>
    public sealed class PatternPen : NormalSinglePen
    {
        public static bool[,] DefaultPattern => new bool[,]
        {
            { true, true, true, false },
            { true, true, true, false },
        };

        public readonly bool[,] LinePattern;

        private PatternPen(Color color, float width, PenAlignment alignment, LineCap startCap, LineCap endCap, bool[,] linePattern)
            : base(color, width, width * linePattern.GetLength(1) / linePattern.GetLength(0), alignment, startCap, endCap)
        {
            LinePattern = linePattern;
        }

        public static PatternPen Create(Color color, float width, PenAlignment alignment, LineCap startCap, LineCap endCap, bool[,] linePattern)
        {
            if (linePattern == null || linePattern.GetLength(0) == 0 || linePattern.GetLength(1) == 0)
                linePattern = DefaultPattern;
            return new PatternPen(color, width, alignment, GetValidLineCap(startCap), GetValidLineCap(endCap), linePattern);
        }

        /// <summary>
        /// Each row is drawn with its own dashed pen, so only caps without anchors fit.
        /// </summary>
        public static LineCap GetValidLineCap(LineCap lineCap)
        {
            switch (lineCap)
            {
                case LineCap.Flat:
                case LineCap.Square:
                case LineCap.Round:
                case LineCap.Triangle:
                    return lineCap;
                default:
                    return LineCap.Flat;
            }
        }

        /// <summary>
        /// One GDI+ pen per row that holds a painted cell: the full width, narrowed to the row by
        /// a compound array, dashed by the row's runs of painted cells.
        /// </summary>
        public override GdiSinglePen GetGdiSinglePen(SymbolSettings settings, float transparency)
        {
            int rows = LinePattern.GetLength(0);
            int columns = LinePattern.GetLength(1);
            Color color = ApplyTransparency(Color, transparency);
            float width = Width * settings.DPI / 96f;
            // Dash lengths are in multiples of the pen width; a square cell is 1 / rows of it.
            float cell = 1f / rows;
            var pens = new List<GdiSimplePen>();
            for (int r = 0; r < rows; r++)
            {
                int first = -1;
                var runs = new List<float>();
                int runLength = 0;
                bool painting = true;
                for (int i = 0; i < columns; i++)
                {
                    if (LinePattern[r, i] && first < 0)
                        first = i;
                    if (first < 0)
                        continue;
                    if (LinePattern[r, i] == painting)
                    {
                        runLength++;
                    }
                    else
                    {
                        runs.Add(runLength * cell);
                        painting = !painting;
                        runLength = 1;
                    }
                }
                if (first < 0)
                    continue;
                // The pattern starts at the first painted cell; the line starts offset cells into it.
                float offset = (columns - first) % columns * cell;
                bool solid = false;
                if (!painting)
                {
                    // The closing gap runs on into the cells before the first painted one.
                    runs.Add((runLength + first) * cell);
                }
                else if (first > 0)
                {
                    runs.Add(runLength * cell);
                    runs.Add(first * cell);
                }
                else if (runs.Count == 0)
                {
                    solid = true;
                }
                else
                {
                    // Painted at both ends: the last run joins the first one.
                    runs[0] += runLength * cell;
                    offset = runLength * cell;
                }

                var pen = new Pen(color, width)
                {
                    Alignment = Alignment,
                    StartCap = StartCap,
                    EndCap = EndCap,
                };
                if (rows > 1)
                    pen.CompoundArray = new[] { (float)r / rows, (float)(r + 1) / rows };
                if (!solid)
                {
                    pen.DashPattern = runs.ToArray();
                    pen.DashOffset = offset;
                }
                pens.Add(new GdiSimplePen(pen));
            }
            return new GdiPatternPen(pens.ToArray());
        }
    
        internal override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            XmlDocument doc = xmlNode.OwnerDocument;
            exportSettings.exportAttribute(doc, xmlNode, nameof(Color), Color);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Width), Width);
            exportSettings.exportAttribute(doc, xmlNode, nameof(Alignment), Alignment);
            exportSettings.exportAttribute(doc, xmlNode, nameof(StartCap), StartCap);
            exportSettings.exportAttribute(doc, xmlNode, nameof(EndCap), EndCap);
            var rows = new string[LinePattern.GetLength(0)];
            for (int row = 0; row < rows.Length; row++)
            {
                var chars = new char[LinePattern.GetLength(1)];
                for (int i = 0; i < chars.Length; i++)
                    chars[i] = LinePattern[row, i] ? '1' : '0';
                rows[row] = new string(chars);
            }
            exportSettings.exportAttribute(doc, xmlNode, nameof(LinePattern), string.Join(" ", rows));
        }

        /// <summary>
        /// Reads the pattern as written: one row of 1 (drawn) and 0 (gap) per parallel stroke,
        /// rows separated by spaces; null (the default pattern) for an empty or ragged text.
        /// </summary>
        internal static bool[,] StringToPattern(string text)
        {
            string[] rows = string.IsNullOrEmpty(text) ? Array.Empty<string>() : text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (rows.Length == 0 || rows.Any(r => r.Length != rows[0].Length))
                return null;
            var pattern = new bool[rows.Length, rows[0].Length];
            for (int row = 0; row < rows.Length; row++)
                for (int i = 0; i < rows[row].Length; i++)
                    pattern[row, i] = rows[row][i] == '1';
            return pattern;
        }
}
}
