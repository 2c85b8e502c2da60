// Builds ResView3DEffects.resx from the stand-in shaders: each entry of Shaders/shaders.list is compiled once (its HLSL
// after Common.hlsli) and every variant that the entry's shader group lists gets that bytecode; the variants go back to
// back into one Brotli stream, the form BaseShaderGroup reads. The length each ShaderInfo.Create(mode, length) of the
// group classes lists is set to the bytecode's length (and the binary comment beside it where it has one).
// Usage: BuildShaders <024 src/View3D/Effects folder>
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using SharpGen.Runtime;
using Vortice.D3DCompiler;
using Vortice.Direct3D;

string effectsDir = args[0];
string shaderDir = Path.Combine(effectsDir, "Shaders");
string common = File.ReadAllText(Path.Combine(shaderDir, "Common.hlsli"));
var groupStart = new Regex(@"ResView3DEffects\.(\w+)\s*,");

var codes = new Dictionary<string, byte[]>();
var resx = new StringBuilder();
resx.Append("""
<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype">
    <value>text/microsoft-resx</value>
  </resheader>
  <resheader name="version">
    <value>2.0</value>
  </resheader>
  <resheader name="reader">
    <value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>
  </resheader>
  <resheader name="writer">
    <value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>
  </resheader>
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />

""");
foreach (var line in File.ReadAllLines(Path.Combine(shaderDir, "shaders.list")))
{
    if (line.Length == 0 || line.StartsWith('#')) continue;
    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string name = parts[0];
    bool vs = name.Contains("Vs");
    var macros = parts.Skip(2).Select(d => d.Split('=')).Select(d => new ShaderMacro(d[0], d.Length > 1 ? d[1] : "1")).ToArray();
    byte[] code = Compile(common + "\n#line 1 \"" + parts[1] + "\"\n" + File.ReadAllText(Path.Combine(shaderDir, parts[1])),
        parts[1], vs ? "VSMain" : "PSMain", vs ? "vs_4_0" : "ps_4_0", macros);
    codes[name] = code;
    int count = VariantCount(effectsDir, groupStart, name);
    using var ms = new MemoryStream();
    using (var brotli = new BrotliStream(ms, CompressionLevel.SmallestSize, true))
        for (int i = 0; i < count; i++) brotli.Write(code);
    Console.WriteLine($"{name}: {code.Length} bytes, {count} variants");
    resx.Append($"  <data name=\"{name}\" type=\"System.Byte[], mscorlib\">\n    <value>{Convert.ToBase64String(ms.ToArray())}</value>\n  </data>\n");
}
resx.Append("</root>\n");
File.WriteAllText(Path.Combine(effectsDir, "ResView3DEffects.resx"), resx.ToString().Replace("\r\n", "\n"));

// The listed lengths: every ShaderInfo.Create after "ResView3DEffects.<name>," up to the next group takes the length of <name>.
foreach (var file in Directory.GetFiles(effectsDir, "*.cs"))
{
    string text = File.ReadAllText(file);
    var starts = groupStart.Matches(text);
    if (starts.Count == 0) continue;
    var sb = new StringBuilder(text[..starts[0].Index]);
    for (int i = 0; i < starts.Count; i++)
    {
        int end = i + 1 < starts.Count ? starts[i + 1].Index : text.Length;
        sb.Append(SetLengths(text[starts[i].Index..end], codes[starts[i].Groups[1].Value].Length));
    }
    if (sb.ToString() != text) File.WriteAllText(file, sb.ToString());
}

static byte[] Compile(string source, string sourceName, string entry, string profile, ShaderMacro[] macros)
{
    Result r = Compiler.Compile(source, macros, null!, entry, sourceName, profile, ShaderFlags.OptimizationLevel3, EffectFlags.None,
        out Blob blob, out Blob errors);
    if (r.Failure) throw new Exception($"{sourceName} {profile} {string.Join(' ', macros.Select(m => m.Name))}: {errors?.AsString()}");
    var code = blob.AsBytes();
    blob.Dispose();
    errors?.Dispose();
    return code;
}

// A comment may name the entry before its group does (the pieces between add up).
static int VariantCount(string effectsDir, Regex groupStart, string name)
{
    int count = 0;
    foreach (var file in Directory.GetFiles(effectsDir, "*.cs"))
    {
        string text = File.ReadAllText(file);
        var starts = groupStart.Matches(text);
        for (int i = 0; i < starts.Count; i++)
            if (starts[i].Groups[1].Value == name)
                count += LengthLiterals(text[starts[i].Index..(i + 1 < starts.Count ? starts[i + 1].Index : text.Length)]).Count;
    }
    return count > 0 ? count : throw new Exception($"No shader group lists {name}.");
}

// Start and end of each length literal (the last argument of ShaderInfo.Create(mode, length), decimal or hex).
static List<(int Start, int End)> LengthLiterals(string text)
{
    var res = new List<(int, int)>();
    for (int at = text.IndexOf("ShaderInfo.Create"); at >= 0; at = text.IndexOf("ShaderInfo.Create", at + 1))
    {
        int i = text.IndexOf('(', at), depth = 0, lastComma = -1;
        for (; ; i++)
        {
            if (text[i] == '(') depth++;
            else if (text[i] == ')' && --depth == 0) break;
            else if (text[i] == ',' && depth == 1) lastComma = i;
        }
        var m = Regex.Match(text[(lastComma + 1)..i], @"0x[0-9a-fA-F]+|\d+");
        res.Add((lastComma + 1 + m.Index, lastComma + 1 + m.Index + m.Length));
    }
    return res;
}

// Sets every length literal to length (in its own base), and the comment on its line that repeats it (binary, //0000 0010
// 0000 0100, or "Resource Index: 516") to match.
static string SetLengths(string text, int length)
{
    var sb = new StringBuilder(text);
    foreach (var (start, end) in LengthLiterals(text).AsEnumerable().Reverse())
    {
        int eol = text.IndexOf('\n', end);
        var comment = Regex.Match(text[end..eol], @"//\s*[01]{4} [01]{4} [01]{4} [01]{4}");
        var index = Regex.Match(text[end..eol], @"(?<=Resource Index:\s*)\d+");
        if (comment.Success)
            sb.Remove(end + comment.Index, comment.Length).Insert(end + comment.Index,
                "//" + string.Join(' ', Enumerable.Range(0, 4).Select(k => Convert.ToString(length >> (12 - 4 * k) & 15, 2).PadLeft(4, '0'))));
        else if (index.Success)
            sb.Remove(end + index.Index, index.Length).Insert(end + index.Index, length.ToString());
        string literal = text[start..end];
        sb.Remove(start, end - start).Insert(start, literal.StartsWith("0x") ? "0x" + length.ToString("x4") : length.ToString());
    }
    return sb.ToString();
}
