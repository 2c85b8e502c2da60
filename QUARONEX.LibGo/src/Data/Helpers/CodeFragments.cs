using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// The code fragments offered by an expression dialog, in the order they were added.
/// </summary>
public sealed class CodeFragments : List<CodeFragment>
{
	/// <summary>
	/// Adds the operators, conditions and loops of the C# expression language.
	/// </summary>
	public void AddCommonFragments()
	{
		const string nl = "\r\n";
		addOperator("Arithmetic Operators", "+", "add");
		addOperator("Arithmetic Operators", "-", "substract");
		addOperator("Arithmetic Operators", "*", "multiply");
		addOperator("Arithmetic Operators", "/", "divide");
		addOperator("Comparisons", "==", "equals");
		addOperator("Comparisons", "!=", "not_equals");
		addOperator("Comparisons", ">", "bigger");
		addOperator("Comparisons", ">=", "bigger_or_equal");
		addOperator("Comparisons", "<", "smaller");
		addOperator("Comparisons", "<=", "smaller_or_equal");
		addOperator("Logical Operators", "&&", "and");
		addOperator("Logical Operators", "||", "or");
		Add(new("Conditions", "if (condition) { }", "if () {" + nl + "}", "if_then", 4));
		Add(new("Conditions", "if (condition) { } else { }", "if () {" + nl + "} else {" + nl + "}", "if_then_else", 4));
		Add(new("Conditions", "condition ? a : b", " ?  : ", "conditional", 0));
		Add(new("Loops", "for (...) { }", "for (int i = 0; i < ; i++) {" + nl + "}", "for_loop", 20));
		Add(new("Loops", "while (condition) { }", "while () {" + nl + "}", "while_loop", 7));
		Add(new("Loops", "break", "break;", "break", 6));
		Add(new("Loops", "continue", "continue;", "continue", 9));
	}

	private void addOperator(string category, string op, string localizationKey)
	{
		Add(new(category, op, " " + op + " ", localizationKey, op.Length + 2));
	}

	/// <summary>
	/// Adds a fragment "Name()" for each method of type that carries a Category attribute; the
	/// caret goes between the parentheses. The shown name and the localization key spell out the
	/// parameters, e.g. Atan2(y,x) with key Atan2_y_x_.
	/// </summary>
	public void AddMethodsOfType(System.Type type, BindingFlags bindingFlags)
	{
		foreach (MethodInfo method in type.GetMethods(bindingFlags))
		{
			var category = method.GetCustomAttribute<CategoryAttribute>();
			if (category == null || method.IsSpecialName)
				continue;
			string parameters = string.Join(",", method.GetParameters().Select(p =>
				(p.IsOut ? "out " : p.GetCustomAttribute<System.ParamArrayAttribute>() != null ? "params " : "") + p.Name));
			string name = method.Name + "(" + parameters + ")";
			Add(new(category.Category, name, method.Name + "()", toLocalizationKey(name), method.Name.Length + 1));
		}
	}

	/// <summary>
	/// Adds a fragment for each field (e.g. a constant) of type that carries a Category attribute.
	/// </summary>
	public void AddFieldsOfType(System.Type type, BindingFlags bindingFlags)
	{
		foreach (FieldInfo field in type.GetFields(bindingFlags))
		{
			var category = field.GetCustomAttribute<CategoryAttribute>();
			if (category == null)
				continue;
			Add(new(category.Category, field.Name, field.Name, toLocalizationKey(field.Name), field.Name.Length));
		}
	}

	private static string toLocalizationKey(string name) => Regex.Replace(name, "[^A-Za-z0-9]", "_");
}
