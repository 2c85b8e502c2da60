/*
 * Turns an expression string into a FieldExpression by wrapping it in a generated class and
 * compiling it, and caches the result per exact string. A failed compilation is logged once and
 * cached as null, so callers must handle a null expression and the same string is never retried.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Indices;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public static class FieldExpressionHelper
{
	private static readonly Dictionary<string, FieldExpression> cachedExpressions = new();

	public static FieldExpression GetExpression(ProcessInfo processInfo, string expressionStr)
	{
		lock (cachedExpressions)
		{
			// The lock is held for the whole compile, so each distinct string is compiled at most
			// once.
			if (!cachedExpressions.TryGetValue(expressionStr, out var instance))
			{
				try
				{
					instance = CompileExpression(expressionStr);
				}
				catch (Exception ex)
				{
					processInfo.LogWarning(ex, $"Could not compile expression '{expressionStr}'.");
					instance = null;
				}

				cachedExpressions.Add(expressionStr, instance);
			}

			return instance;
		}
	}

	private static FieldExpression CompileExpression(string expression)
	{
		var referencedTypes = new List<Type>
		{
			typeof(double),
			typeof(DVector2),
			typeof(Index2),
			typeof(DataRow),
			typeof(DGeometry),
			typeof(FeatureRow),
			typeof(GeometryEx),
			typeof(List<double>),
			typeof(Enumerable),
			typeof(FieldExpression),
			typeof(JToken)
		};

		string nameSpace = @"ExpressionEval.Functions.Dynamic";
		string template = @"
namespace {2}
{{
public class {1} : FieldExpression
{{
    public override object GetValue(SearchProvider provider, FeatureRowCache rowCache, FeatureRow row)
    {{
        object output = null;
        {0};
        return output;
    }}
}}
}}
";
		// A fresh class name for each compile keeps the generated classes from clashing.
		string className = "Class_" + Guid.NewGuid().ToString("N");

		// Any occurrence of "output" counts, even inside a longer name. Otherwise an expression
		// such as "1 + 2" becomes "output = 1 + 2", and GetValue returns that value.
		if (!expression.Contains("output"))
		{
			expression = "output = " + expression;
		}

		// Braces in the template are doubled for string.Format; {0} takes the expression, {1} the
		// class name and {2} the namespace.
		string sourceCode = string.Format(template, expression, className, nameSpace);
		Type cacheClass = ScriptCompiler.CompileCode(sourceCode, referencedTypes.ToArray(), false).GetType(nameSpace + "." + className);
		return (FieldExpression) Activator.CreateInstance(cacheClass);
	}
}
