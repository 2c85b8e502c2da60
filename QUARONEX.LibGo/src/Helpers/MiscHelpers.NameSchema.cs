using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Helpers
{
    public static partial class MiscHelpers
    {
        /// <summary>
        /// Parses a file-name schema in which each run of '#' marks a block of characters (such as a
        /// date) that is left out when names are compared, e.g. "S2_########_T32" marks 8 characters
        /// from index 3. Returns one row {start, length} per block; an empty schema gives no rows.
        /// </summary>
        public static int[,] checkNameSchema(string schema)
        {
            var blocks = new List<(int Start, int Length)>();
            if (!string.IsNullOrEmpty(schema))
            {
                for (int i = 0; i < schema.Length; i++)
                {
                    if (schema[i] != '#')
                        continue;
                    int start = i;
                    while (i < schema.Length && schema[i] == '#')
                        i++;
                    blocks.Add((start, i - start));
                }
                if (blocks.Count == 0)
                    throw new ArgumentException("The schema \"" + schema + "\" marks no block with '#'.");
            }
            var result = new int[blocks.Count, 2];
            for (int i = 0; i < blocks.Count; i++)
            {
                result[i, 0] = blocks[i].Start;
                result[i, 1] = blocks[i].Length;
            }
            return result;
        }

        /// <summary>
        /// The file name without the blocks checkNameSchema found; blocks reaching past the end of the
        /// name are cut at its end.
        /// </summary>
        public static string createFileName(string fileName, int[,] blocks)
        {
            // Removed from the last block backwards, so the earlier starts stay valid.
            for (int i = blocks.GetLength(0) - 1; i >= 0; i--)
            {
                int start = blocks[i, 0];
                if (start >= fileName.Length)
                    continue;
                fileName = fileName.Remove(start, Math.Min(blocks[i, 1], fileName.Length - start));
            }
            return fileName;
        }
    }
}
