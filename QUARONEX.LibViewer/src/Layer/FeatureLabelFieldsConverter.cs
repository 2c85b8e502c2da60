using System;
using System.Linq;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// Turns the label field list of older projects (field names separated by ',' or ';') into a
    /// label expression: each field of the layer's table as [name], joined with a space between
    /// the values. Names the table does not hold are left out; null when none is left.
    /// </summary>
    public static class FeatureLabelFieldsConverter
    {
        public static string GetExpression(FeatureLayer layer, string labelFields)
        {
            if (string.IsNullOrWhiteSpace(labelFields))
                return null;

            var fields = labelFields.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(f => layer.FeatureTable.Columns.Contains(f))
                .Select(f => "[" + f + "]")
                .ToArray();
            return fields.Length > 0 ? string.Join(" + \" \" + ", fields) : null;
        }
    }
}
