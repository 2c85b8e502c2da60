/*
 * Compiles C# source through ScriptCompiler, runs a static method from the resulting assembly, and
 * checks that compile errors carry their diagnostic id and the offending name.
 */
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Scripting.Roslyn;

namespace QUARONEX.LibGo.Scripting.Tests;

// Field expressions and scripts are compiled through ScriptCompiler with the Roslyn compiler the
// programs register at start-up.
public class ScriptCompilerTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the compiler is registered before every test.
    /// </summary>
    public ScriptCompilerTests()
    {
        ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler());
    }

    [Fact]
    public void CompileCode_ExpressionRunsOnTwoInputs()
    {
        const string code = @"
namespace Dynamic
{
    public class Expr
    {
        public static double GetValue(double a, double b) { return Math.Sqrt(a * a + b * b); }
    }
}";
        var assembly = ScriptCompiler.CompileCode(code, new[] { typeof(Math) }, false);
        // Invoked by reflection with 3 and 4, which gives sqrt(9 + 16) = 5.
        var value = assembly.GetType("Dynamic.Expr")!.GetMethod("GetValue")!.Invoke(null, new object[] { 3.0, 4.0 });
        Assert.Equal(5.0, value);
    }

    [Fact]
    public void CompileCode_ErrorIsReportedWithItsId()
    {
        const string code = "public class Expr { public double GetValue() { return undefinedValue; } }";
        var ex = Assert.ThrowsAny<Exception>(() => ScriptCompiler.CompileCode(code, new[] { typeof(Math) }, false));
        // CS0103 is the C# compiler's error for a name that does not exist in the current context.
        Assert.Contains("CS0103", ex.Message);
        Assert.Contains("undefinedValue", ex.Message);
    }
}
