/*
 * Builds the expression-editing dialog for a feature layer and turns the user's expression text
 * into a compiled class. GetUserExpression shows the form made by GetExpressionForm, which
 * supplies the bracketed field names, insertable code fragments and a distinct-value lookup.
 * CompileFeatureRowExpression rewrites bracketed column references, with help from ReplaceString,
 * into accessor calls on this.layer. It then wraps the result in a class template and compiles it
 * through ScriptCompiler. Compiled types are cached in a static concurrent dictionary keyed by the
 * full generated source, and every call returns a fresh initialized instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;


namespace QUARONEX.LibViewer.Helpers.Expressions;

public static class GenericFieldCalculatorExpressionHelper
{

  public const string ExpressionsHelpTopic = "Expressions";


  /// <summary>
  /// Keyed by the complete generated source, so the same expression against the same generic types
  /// reuses one compiled type. Entries are only ever added, through GetOrAdd.
  /// </summary>
  private static ConcurrentDictionary<string, Type> compiledFeatureRowExpressions = new();


  /// <summary>
  /// Selects which layer accessor name and result type ReplaceString emits. GetFeatureValueEx is
  /// reached through the switch's default branch.
  /// </summary>
  private enum GetValueFunc
  {
    GetFeatureValue = 0,
    GetFormattedFeatureValue = 1,
    GetValueAsFormattedString = 2,
    GetFeatureValueEx = 3,
  }


  /// <summary>
  /// Returns the edited text only when the dialog ends with OK; otherwise initialExpression comes
  /// back unchanged.
  /// </summary>
  public static string GetUserExpression(string initialExpression, BaseFeatureLayer featureLayer, bool useRawValues = true)
  {
    var frm = GetExpressionForm(initialExpression, featureLayer, useRawValues);
    return frm.ShowDialogEx() == DialogResult.OK ? frm.Expression : initialExpression;
  }


  public static EnterExpressionForm GetExpressionForm(string initialExpression, BaseFeatureLayer featureLayer, bool useRawValues = true)
  {
    // A Geometry column is skipped here and appended last when the layer has a shape type, so
    // columns A, Geometry, B give [A], [B], [Geometry].
    var fields = new UniqueList<string>();
    foreach (var colName in featureLayer.ColumnNames)
    {
      if (featureLayer.ShapeType == GeometryType.Unknown || !"Geometry".Equals(colName, StringComparison.InvariantCultureIgnoreCase))
      {
        fields.Add($"[{colName}]");
      }
    }
    if (featureLayer.ShapeType != GeometryType.Unknown)
    {
      fields.Add("[Geometry]");
    }

    // Preload the codefragments combo box with some predefined insertion text fragments
    var codefragments = new QUARONEX.LibGo.Data.Helpers.CodeFragments();
    var nl = Environment.NewLine;
    // Each trailing number equals the length of the inserted text up to the gap between its
    // delimiters: nl.Length + 9 lands just after "output = ", and 18 is the length of
    // "GetFormattedValue(".
    codefragments.Add(new("Output", "output = expression;", nl + "output = ;" + nl, "output_expression", nl.Length + 9));
    codefragments.Add(new("Output", "GetFormattedValue(val)", "GetFormattedValue()", "output_GetFormattedValue", 18));
    // Offered only in formatted mode, where a bare [col] is compiled through GetFeatureValueEx
    // rather than GetFeatureValue.
    if (!useRawValues)
      codefragments.Add(new("Output", "GetRawValue(val)", "GetRawValue()", "output_GetRawValue", 12));
    if (featureLayer is FeatureLayer)
      codefragments.Add(new("Output", "GetValueAsFormattedString(val)", "GetValueAsFormattedString()", "output_GetValueAsFormattedString", 26));
    codefragments.Add(new("Temporary Variables", "var tmp = expression;", nl + "var tmp = ;" + nl, "init_var", nl.Length + 10));
    codefragments.AddCommonFragments();
    codefragments.AddMethodsOfType(typeof(StringEx), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    codefragments.AddFieldsOfType(typeof(MathEx), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    codefragments.AddMethodsOfType(typeof(MathEx), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    if (featureLayer.ShapeType != GeometryType.Unknown)
    {
      codefragments.AddMethodsOfType(typeof(GeometryEx), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
    }
    codefragments.Add(new("String Operations", "Decimal Number Format", ".ToString(\"0.00\")", "DecimalNumberFormat", 0));
    codefragments.Add(new("String Operations", "Date Time Format", ".ToString(\"yyyy-MM-dd HH:mm:ss\")", "DateTimeFormat", 0));
    codefragments.Add(new("String Operations", "$ String Interpolation", "$\"{} {}\"", "StringInterpolation", 3));
    codefragments.Add(new("String Operations", "New Line", "Environment.NewLine", "Environment_NewLine", 19));
    codefragments.Add(new("DateTime", "DateTime.Now", "System.DateTime.Now", "System_DateTime_Now", 20));
    if (featureLayer is FeatureLayer)
    {
      codefragments.Add(new("Join", "GetJoinedValue(joinValue,joinLayer,joinField,valueField[,unJoinedValue])", "GetJoinedValue(,\"\",\"\",\"\")", "GetJoinedValue_joinValue_joinLayer_joinField_valueField_", 15));
      codefragments.Add(new("Join", "GetSpatialJoinedValue(geometry,joinLayer,valueField[,unJoinedValue])", "GetSpatialJoinedValue(,\"\",\"\")", "GetSpatialJoinedValue_geometry_joinLayer_valueField_", 22));
    }
    // Working-unit fragments need a WorkingUnitFilter on the table's creation info. The
    // feature-value fragment also needs a matching setting whose WorkingUnitFeatures is not null.
    if (featureLayer is FeatureLayer myFeatureLayer && myFeatureLayer.FeatureTable.CreationInfo.WorkingUnitFilter != null)
    {
      codefragments.Add(new("WorkingUnit", "CurrentWorkingUnit", "CurrentWorkingUnit", "CurrentWorkingUnit", 18));
      if (myFeatureLayer.Main.WorkingUnitSettings != null && myFeatureLayer.Main.WorkingUnitSettings.TryGetSetting(myFeatureLayer.FeatureTable.CreationInfo.WorkingUnitFilter.WorkingUnitColumnName, out WorkingUnitSetting workingUnitSetting))
      {
        if (workingUnitSetting.WorkingUnitFeatures != null)
          codefragments.Add(new("WorkingUnit", "GetWorkingUnitFeatureValue(field)", "GetWorkingUnitFeatureValue(\"\")", "GetWorkingUnitFeatureValue_field", 28));
      }
    }

    codefragments.Add(new("Statistics", "Minimum", "GetStatistics(\"\").Min", "StatisticsMinimum", 15));
    codefragments.Add(new("Statistics", "Maximum", "GetStatistics(\"\").Max", "StatisticsMaximum", 15));
    codefragments.Add(new("Statistics", "Mean", "GetStatistics(\"\").Mean", "StatisticsMean", 15));
    codefragments.Add(new("Statistics", "StdDev", "GetStatistics(\"\").StdDev", "StatisticsStdDev", 15));
    codefragments.Add(new("Statistics", "Median", "GetStatistics(\"\").Median", "StatisticsMedian", 15));
    codefragments.Add(new("Statistics", "Predominant", "GetStatistics(\"\").Predominant", "StatisticsPredominant", 15));
    codefragments.Add(new("Statistics", "Percentile", "GetStatistics(\"\").GetPercentile()", "StatisticsPercentile", 15));
    codefragments.Add(new("DMS", "Degrees", "GetDMS().Degrees", "DMSDregrees", 7));
    codefragments.Add(new("DMS", "Minutes", "GetDMS().Minutes", "DMSMinutes", 7));
    codefragments.Add(new("DMS", "Seconds", "GetDMS().Seconds", "DMSSeconds", 7));

    var fileBrowser = new FileBrowseObject() { Filter = "FieldCalculatorExpression|*.fce", DefaultExtension = ".fce", RestoreKey = "FieldCalculatorExpressions" };

    // Value lookup for one field given in bracket form: the first and last characters are
    // stripped, so "[Area]" becomes "Area". Null, too-short or unknown names give an empty list.
    // The name match against BaseColumns is exact and case-sensitive.
    var getKeyValues = new Func<string, bool, List<string>>((field, rawValues) =>
    {
      var output = new List<string>();
      if (field == null || field.Length < 2)
        return output;
      var columnName = field[1..^1];
      var column = featureLayer.BaseColumns.FirstOrDefault(c => c.Name == columnName);
      if (column != null)
      {
        // Field value lookup
        DataColumn col;
        IEnumerable<object> values;
        // Only a FeatureLayer honours rawValues = false and reads ValidFeatures. Other layers
        // always read raw values from BaseEnumerateFeatures.
        if (featureLayer is FeatureLayer myFeatureLayer)
        {
          col = myFeatureLayer.FeatureTable.Columns[columnName];
          values = myFeatureLayer.FeatureTable.ValidFeatures.Select(f => rawValues ? f[col] : myFeatureLayer.GetFormattedFeatureValue(f, col)).Distinct();
        }
        else
        {
          values = featureLayer.BaseEnumerateFeatures.Select(f => f[column]).Distinct();
        }

        // Numeric raw values drop null and DBNull and are sorted as doubles, then printed
        // invariantly. For example, 10, 2 and 2.5 come out as "2", "2.5", "10", not in text order.
        if (column.Type.IsNumber() && rawValues)
        {
          output = values.Where(v => v != null && v != DBNull.Value).Select(v => Convert.ToDouble(v)).OrderBy(v => v).Select(v => v.ToString(CultureInfo.InvariantCulture)).ToList();
        }
        else
        {
          // Other values become C# literals for insertion. Backslashes and quotes are escaped, so
          // a"b turns into "a\"b". A DateTime becomes a DateTime(...) call whose seconds carry the
          // milliseconds, so 05.250 gives 5.25. Null and DBNull values are left out.
          var tmp = new List<string>();
          foreach (var value in values)
          {
            if (value is string v)
            {
              var escaped = v.Replace("\\", "\\\\").Replace("\"", "\\\"");
              tmp.Add($"\"{escaped}\"");
            }
            else if (value is DateTime d)
            {
              tmp.Add($"DateTime({d.Year}, {d.Month}, {d.Day}, {d.Hour}, {d.Minute}, {(d.Second + d.Millisecond / 1000.0).ToString(CultureInfo.InvariantCulture)})");
            }
            else if (value != null && value != DBNull.Value)
            {
              tmp.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
          }
          output = tmp.OrderBy(k => k, Comparer<string>.Create(StringLogicalComparer.Compare)).ToList();
        }
      }
      return output;
    });
    // Create dialog
    return new EnterExpressionForm(initialExpression, fields, fileBrowser, codefragments, getKeyValues,
      featureLayer is FeatureLayer feLa ? new Action<string>(values => GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(values, feLa, useRawValues)) : null,
      ExpressionsHelpTopic);
  }

  /// <summary>
  /// The order of the rewrite passes matters. Quoted "[col]" literals must be handled first so the
  /// bare-column pass does not turn them into value reads. Wrapped forms such as
  /// IsNullOrEmpty([col]) must precede that pass too, or their inner [col] would be rewritten first
  /// and the wrapper would no longer match. Compile failures surface as exceptions from
  /// ScriptCompiler.
  /// </summary>
  public static TE CompileFeatureRowExpression<TE, T, TK, TC>(string expression, BaseFeatureLayer<T, TK, TC> layer, bool useRawValues = true)
    where TE : GenericFieldCalculatorExpression<T, TK, TC> where T : class where TC : class
  {
    // Handed to ScriptCompiler.CompileCode together with the generated source.
    var usedTypes = new List<Type>
        {
            typeof(double),
            typeof(DVector2),
            typeof(QUARONEX.LibGo.Indices.Index2),
            typeof(DataRow),
            typeof(DGeometry),
            typeof(FeatureRow),
            typeof(GeometryEx),
            typeof(BaseFeatureLayer),
            typeof(TE),
            typeof(List<double>),
            typeof(System.Linq.Enumerable),
        };
    var dynamicNamespace = "ExpressionEval.Functions.Dynamic";
    // Placeholders: {0} expression, {1} class name, {2} namespace, {3} the TE base type, {5} the
    // row type. Doubled braces are literal braces for string.Format. output starts as the row
    // itself, so code that never assigns it returns the row.
    var codeTemplate =
@"
namespace {2}
{{
public class {1} : {3}
{{
    public override object GetValue({5} row)
    {{
        object output = row;
        {0};
        return output;
    }}
}}
}}
";
    var className = "Class_FeatureRowExpression";
    // An expression without the substring "output" is taken as a bare value, so "[A] * 2" becomes
    // "output = [A] * 2".
    if (!expression.Contains("output"))
      expression = "output = " + expression;
    var referencedColumns = new UniqueList<TC>();
    var usedCalculatedColumns = new UniqueList<TC>();

    // Bind to features
    foreach (var column in layer.Columns)
    {
      var colName = layer.GetColumnName(column);
      // A quoted "[Area]" becomes the plain literal "Area", e.g. GetStatistics("[Area]") becomes
      // GetStatistics("Area"). The column is recorded as used but not as a value reference.
      var search = "\"[" + colName + "]" + "\"";
      if (expression.ContainsNoCase(search))
      {
        expression = expression.ReplaceString(search, $"\"{colName}\"", StringComparison.OrdinalIgnoreCase);
        usedCalculatedColumns.Add(column);
      }
    }
    if (layer.ShapeType != GeometryType.Unknown)
    {
      // Replaced only for layers with a shape type; elsewhere [Geometry] is left for the column
      // passes.
      expression = expression.ReplaceString($"[Geometry]", "this.layer.GetFeatureGeometry(row)", StringComparison.OrdinalIgnoreCase);
    }
    if (expression.Contains("IsNullOrEmpty("))
    {
      foreach (var column in layer.Columns)
      {
        var colName = layer.GetColumnName(column);
        //replace all possible permutations of IsNullOrEmpty([ colname ])
        for (int ix = 0; ix < 3; ix++)
        {
          for (int jx = 0; jx < 3; jx++)
          {
            var search = $"IsNullOrEmpty({new string(' ', ix)}[{colName}]{new string(' ', jx)})";
            if (expression.ContainsNoCase(search))
            {
              expression = expression.ReplaceString(search, $"IsNullOrEmpty(this.layer.GetFeatureValue(row, this.layer.FindColumn(\"{colName}\")))", StringComparison.OrdinalIgnoreCase);
              referencedColumns.Add(column);
            }
          }
        }
      }
    }
    if (expression.Contains("GetFormattedValue("))
    {
      foreach (var column in layer.Columns)
      {
        for (int ix = 0; ix < 3; ix++)
        {
          for (int jx = 0; jx < 3; jx++)
          {
            // The doubled braces survive interpolation as a literal {0}, which ReplaceString fills
            // with the column name. For example, ix = 1, jx = 0 gives "GetFormattedValue( [{0}])".
            var search = $"GetFormattedValue({new string(' ', ix)}[{{0}}]{new string(' ', jx)})";
            expression = ReplaceString(expression, layer, column, GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFormattedFeatureValue, referencedColumns, search);
          }
        }
      }
    }
    if (expression.Contains("GetRawValue("))
    {
      foreach (var column in layer.Columns)
      {
        for (int ix = 0; ix < 3; ix++)
        {
          for (int jx = 0; jx < 3; jx++)
          {
            var search = $"GetRawValue({new string(' ', ix)}[{{0}}]{new string(' ', jx)})";
            expression = ReplaceString(expression, layer, column, GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFeatureValue, referencedColumns, search);
          }
        }
      }
    }
    if (expression.Contains("GetValueAsFormattedString("))
    {
      foreach (var column in layer.Columns)
      {
        for (int ix = 0; ix < 3; ix++)
        {
          for (int jx = 0; jx < 3; jx++)
          {
            var search = $"GetValueAsFormattedString({new string(' ', ix)}[{{0}}]{new string(' ', jx)})";
            expression = ReplaceString(expression, layer, column, GenericFieldCalculatorExpressionHelper.GetValueFunc.GetValueAsFormattedString, referencedColumns, search);
          }
        }
      }
    }
    // Whatever bracketed columns remain are read raw or through GetFeatureValueEx, depending on
    // useRawValues.
    foreach (var column in layer.Columns)
    {
      expression = ReplaceString(expression, layer, column, useRawValues ? GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFeatureValue : GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFeatureValueEx, referencedColumns);
    }

    // Create and compile the function code, see if we already have an identical compiled expression
    var codeString = string.Format(codeTemplate, expression, className, dynamicNamespace, MiscHelpers.GetFriendlyName(typeof(TE)), MiscHelpers.GetFriendlyName(typeof(BaseFeatureLayer<T, TK, TC>)), MiscHelpers.GetFriendlyName(typeof(T)));

    // The factory compiles codeString, which equals the key it receives. A failed compile throws
    // and adds no entry.
    var type = compiledFeatureRowExpressions.GetOrAdd(codeString, code =>
    {
      var compiledCode = ScriptCompiler.CompileCode(codeString, usedTypes.ToArray(), false);
      return compiledCode.GetType(dynamicNamespace + "." + className);
    });

    // Create an instance of the compiled expression and initialise the referenced and used calculated columns
    var output = (TE)Activator.CreateInstance(type);
    output.Initialize(layer, referencedColumns, usedCalculatedColumns);
    return output;
  }

  /// <summary>
  /// Formats search with the column name (the default gives "[Area]") and replaces it
  /// case-insensitively. Empty values map to "" for string types and to double.NaN for numeric
  /// types. For example, an int column Area becomes (IsNullOrEmpty(...) ? double.NaN :
  /// (double)(System.Int32)this.layer.GetFeatureValue(row, this.layer.FindColumn("Area"))).
  /// </summary>
  private static string ReplaceString<T, TK, TC>(string expression, BaseFeatureLayer<T, TK, TC> layer, TC col, GetValueFunc getValueFunc, UniqueList<TC> referencedColumns, string search = "[{0}]")
    where T : class where TC : class
  {
    var colName = layer.GetColumnName(col);

    search = string.Format(search, colName);
    if (expression.ContainsNoCase(search))
    {
      Type type;
      string valueFuncName;
      switch (getValueFunc)
      {
        case GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFeatureValue:
          valueFuncName = "GetFeatureValue";
          type = layer.GetColumnType(col);
          break;
        case GenericFieldCalculatorExpressionHelper.GetValueFunc.GetFormattedFeatureValue:
          valueFuncName = "GetFormattedFeatureValue";
          type = layer.GetFormattedColumnType(col);
          break;
        case GenericFieldCalculatorExpressionHelper.GetValueFunc.GetValueAsFormattedString:
          // GetValueAsFormattedString is emitted as a call to the layer's GetFeatureValueString,
          // typed as string.
          valueFuncName = "GetFeatureValueString";
          type = typeof(string);
          break;
        default:
          valueFuncName = "GetFeatureValueEx";
          type = layer.GetColumnTypeEx(col);
          break;
      }
      if (type == typeof(string))
      {
        expression = expression.ReplaceString(search,
          $"(IsNullOrEmpty(this.layer.{valueFuncName}(row, this.layer.FindColumn(\"{colName}\"))) ? \"\" : ({type.FullName})this.layer.{valueFuncName}(row, this.layer.FindColumn(\"{colName}\")))",
          StringComparison.OrdinalIgnoreCase);
      }
      else if (type.IsNumber())
      {
        expression = expression.ReplaceString(search,
          $"(IsNullOrEmpty(this.layer.{valueFuncName}(row, this.layer.FindColumn(\"{colName}\"))) ? double.NaN : (double)({type.FullName})this.layer.{valueFuncName}(row, this.layer.FindColumn(\"{colName}\")))",
          StringComparison.OrdinalIgnoreCase);
      }
      else
      {
        // Types that are neither string nor numeric are cast directly, with no handling for empty
        // values.
        expression = expression.ReplaceString(search,
          $"(({type.FullName})this.layer.{valueFuncName}(row, this.layer.FindColumn(\"{colName}\")))",
          StringComparison.OrdinalIgnoreCase);
      }
      // The column is recorded only when the search text actually occurred.
      referencedColumns.Add(col);
    }
    return expression;
  }
}
