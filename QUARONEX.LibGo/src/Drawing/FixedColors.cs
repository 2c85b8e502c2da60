/*
 * Builds two lookup tables on first use from fixed name-to-ARGB lists: a case-insensitive
 * name-to-Color table holding every listed name, and an ARGB-to-name table holding only the first
 * standard name per value whose platform color matches the list. NamedColors and ColorNames both
 * call initNamedColors while their field is null. initNamedColors fills local dictionaries under a
 * lock and publishes them at the end. The public lookups read through these properties, while
 * GetBaseColors and GetBaseColorsEx build fixed palettes from gray steps and hue angles.
 */
using System.Drawing;

namespace QUARONEX.LibGo.Drawing;

/// <summary>
///   Provides fixed color collections and lookup helpers.
///
///   This helper snapshots colors using both their 32-bit ARGB values and their names.
///   Because the same ARGB value can belong to several names (e.g. <c>Info</c> or <c>Window</c> and ordinary colors),
///   ARGB is not treated as the sole unique identifier.
///   The snapshot therefore preserves named-color identity while still exposing a numeric ARGB-to-name mapping.
/// </summary>
public static class FixedColors
{
#region all known colors
    /// <summary>
    /// Name-to-Color table. The null check outside the lock lets later reads skip locking, and
    /// initNamedColors repeats the check inside the lock.
    /// </summary>
    private static Dictionary<string, Color> NamedColors
    {
        get
        {
            if (namedColors == null)
                initNamedColors();
            return namedColors!;
        }
    }

    /// <summary>
    /// ARGB-to-name table, built in the same pass as NamedColors, so either property triggers
    /// construction of both tables.
    /// </summary>
    private static Dictionary<int, string> ColorNames
    {
        get
        {
            if (colorNames == null)
                initNamedColors();
            return colorNames!;
        }
    }

    /// <summary>
    /// Used only by initNamedColors, so that concurrent first calls build the tables once.
    /// </summary>
    private static readonly object namedColorsLock = new();

    /// <summary>
    /// Builds both tables into local dictionaries and assigns the static fields only at the end. A
    /// second caller waiting on the lock returns at the check below once the first caller has
    /// finished.
    /// </summary>
    private static void initNamedColors()
    {
        lock (namedColorsLock)
        {
            // Tests namedColors, the field assigned last, so a finished run is detected even by a
            // caller that found only colorNames null.
            if (namedColors != null)
                return;

            // Standard named colors with their expected ARGB values. The Transparent literal fits
            // in int and needs no cast. The other literals exceed int.MaxValue and are cast under
            // unchecked, which keeps their bit pattern as a negative int.
            Dictionary<string, int> colorArgbDict = new()
            {
                { "Transparent",            unchecked(0x00FFFFFF) },
                { "AliceBlue",              unchecked((int)0xFFF0F8FF) },
                { "AntiqueWhite",           unchecked((int)0xFFFAEBD7) },
                { "Aquamarine",             unchecked((int)0xFF7FFFD4) },
                { "Azure",                  unchecked((int)0xFFF0FFFF) },
                { "Beige",                  unchecked((int)0xFFF5F5DC) },
                { "Bisque",                 unchecked((int)0xFFFFE4C4) },
                { "Black",                  unchecked((int)0xFF000000) },
                { "BlanchedAlmond",         unchecked((int)0xFFFFEBCD) },
                { "Blue",                   unchecked((int)0xFF0000FF) },
                { "BlueViolet",             unchecked((int)0xFF8A2BE2) },
                { "Brown",                  unchecked((int)0xFFA52A2A) },
                { "BurlyWood",              unchecked((int)0xFFDEB887) },
                { "CadetBlue",              unchecked((int)0xFF5F9EA0) },
                { "Chartreuse",             unchecked((int)0xFF7FFF00) },
                { "Chocolate",              unchecked((int)0xFFD2691E) },
                { "Coral",                  unchecked((int)0xFFFF7F50) },
                { "CornflowerBlue",         unchecked((int)0xFF6495ED) },
                { "Cornsilk",               unchecked((int)0xFFFFF8DC) },
                { "Crimson",                unchecked((int)0xFFDC143C) },
                { "Cyan",                   unchecked((int)0xFF00FFFF) },
                { "DarkBlue",               unchecked((int)0xFF00008B) },
                { "DarkCyan",               unchecked((int)0xFF008B8B) },
                { "DarkGoldenrod",          unchecked((int)0xFFB8860B) },
                { "DarkGray",               unchecked((int)0xFFA9A9A9) },
                { "DarkGreen",              unchecked((int)0xFF006400) },
                { "DarkKhaki",              unchecked((int)0xFFBDB76B) },
                { "DarkMagenta",            unchecked((int)0xFF8B008B) },
                { "DarkOliveGreen",         unchecked((int)0xFF556B2F) },
                { "DarkOrange",             unchecked((int)0xFFFF8C00) },
                { "DarkOrchid",             unchecked((int)0xFF9932CC) },
                { "DarkRed",                unchecked((int)0xFF8B0000) },
                { "DarkSalmon",             unchecked((int)0xFFE9967A) },
                { "DarkSeaGreen",           unchecked((int)0xFF8FBC8B) },
                { "DarkSlateBlue",          unchecked((int)0xFF483D8B) },
                { "DarkSlateGray",          unchecked((int)0xFF2F4F4F) },
                { "DarkTurquoise",          unchecked((int)0xFF00CED1) },
                { "DarkViolet",             unchecked((int)0xFF9400D3) },
                { "DeepPink",               unchecked((int)0xFFFF1493) },
                { "DeepSkyBlue",            unchecked((int)0xFF00BFFF) },
                { "DimGray",                unchecked((int)0xFF696969) },
                { "DodgerBlue",             unchecked((int)0xFF1E90FF) },
                { "Firebrick",              unchecked((int)0xFFB22222) },
                { "FloralWhite",            unchecked((int)0xFFFFFAF0) },
                { "ForestGreen",            unchecked((int)0xFF228B22) },
                { "Gainsboro",              unchecked((int)0xFFDCDCDC) },
                { "GhostWhite",             unchecked((int)0xFFF8F8FF) },
                { "Gold",                   unchecked((int)0xFFFFD700) },
                { "Goldenrod",              unchecked((int)0xFFDAA520) },
                { "Gray",                   unchecked((int)0xFF808080) },
                { "Green",                  unchecked((int)0xFF008000) },
                { "GreenYellow",            unchecked((int)0xFFADFF2F) },
                { "Honeydew",               unchecked((int)0xFFF0FFF0) },
                { "HotPink",                unchecked((int)0xFFFF69B4) },
                { "IndianRed",              unchecked((int)0xFFCD5C5C) },
                { "Indigo",                 unchecked((int)0xFF4B0082) },
                { "Ivory",                  unchecked((int)0xFFFFFFF0) },
                { "Khaki",                  unchecked((int)0xFFF0E68C) },
                { "Lavender",               unchecked((int)0xFFE6E6FA) },
                { "LavenderBlush",          unchecked((int)0xFFFFF0F5) },
                { "LawnGreen",              unchecked((int)0xFF7CFC00) },
                { "LemonChiffon",           unchecked((int)0xFFFFFACD) },
                { "LightBlue",              unchecked((int)0xFFADD8E6) },
                { "LightCoral",             unchecked((int)0xFFF08080) },
                { "LightCyan",              unchecked((int)0xFFE0FFFF) },
                { "LightGoldenrodYellow",   unchecked((int)0xFFFAFAD2) },
                { "LightGreen",             unchecked((int)0xFF90EE90) },
                { "LightGray",              unchecked((int)0xFFD3D3D3) },
                { "LightPink",              unchecked((int)0xFFFFB6C1) },
                { "LightSalmon",            unchecked((int)0xFFFFA07A) },
                { "LightSeaGreen",          unchecked((int)0xFF20B2AA) },
                { "LightSkyBlue",           unchecked((int)0xFF87CEFA) },
                { "LightSlateGray",         unchecked((int)0xFF778899) },
                { "LightSteelBlue",         unchecked((int)0xFFB0C4DE) },
                { "LightYellow",            unchecked((int)0xFFFFFFE0) },
                { "Lime",                   unchecked((int)0xFF00FF00) },
                { "LimeGreen",              unchecked((int)0xFF32CD32) },
                { "Linen",                  unchecked((int)0xFFFAF0E6) },
                { "Magenta",                unchecked((int)0xFFFF00FF) },
                { "Maroon",                 unchecked((int)0xFF800000) },
                { "MediumAquamarine",       unchecked((int)0xFF66CDAA) },
                { "MediumBlue",             unchecked((int)0xFF0000CD) },
                { "MediumOrchid",           unchecked((int)0xFFBA55D3) },
                { "MediumPurple",           unchecked((int)0xFF9370DB) },
                { "MediumSeaGreen",         unchecked((int)0xFF3CB371) },
                { "MediumSlateBlue",        unchecked((int)0xFF7B68EE) },
                { "MediumSpringGreen",      unchecked((int)0xFF00FA9A) },
                { "MediumTurquoise",        unchecked((int)0xFF48D1CC) },
                { "MediumVioletRed",        unchecked((int)0xFFC71585) },
                { "MidnightBlue",           unchecked((int)0xFF191970) },
                { "MintCream",              unchecked((int)0xFFF5FFFA) },
                { "MistyRose",              unchecked((int)0xFFFFE4E1) },
                { "Moccasin",               unchecked((int)0xFFFFE4B5) },
                { "NavajoWhite",            unchecked((int)0xFFFFDEAD) },
                { "Navy",                   unchecked((int)0xFF000080) },
                { "OldLace",                unchecked((int)0xFFFDF5E6) },
                { "Olive",                  unchecked((int)0xFF808000) },
                { "OliveDrab",              unchecked((int)0xFF6B8E23) },
                { "Orange",                 unchecked((int)0xFFFFA500) },
                { "OrangeRed",              unchecked((int)0xFFFF4500) },
                { "Orchid",                 unchecked((int)0xFFDA70D6) },
                { "PaleGoldenrod",          unchecked((int)0xFFEEE8AA) },
                { "PaleGreen",              unchecked((int)0xFF98FB98) },
                { "PaleTurquoise",          unchecked((int)0xFFAFEEEE) },
                { "PaleVioletRed",          unchecked((int)0xFFDB7093) },
                { "PapayaWhip",             unchecked((int)0xFFFFEFD5) },
                { "PeachPuff",              unchecked((int)0xFFFFDAB9) },
                { "Peru",                   unchecked((int)0xFFCD853F) },
                { "Pink",                   unchecked((int)0xFFFFC0CB) },
                { "Plum",                   unchecked((int)0xFFDDA0DD) },
                { "PowderBlue",             unchecked((int)0xFFB0E0E6) },
                { "Purple",                 unchecked((int)0xFF800080) },
                { "Red",                    unchecked((int)0xFFFF0000) },
                { "RosyBrown",              unchecked((int)0xFFBC8F8F) },
                { "RoyalBlue",              unchecked((int)0xFF4169E1) },
                { "SaddleBrown",            unchecked((int)0xFF8B4513) },
                { "Salmon",                 unchecked((int)0xFFFA8072) },
                { "SandyBrown",             unchecked((int)0xFFF4A460) },
                { "SeaGreen",               unchecked((int)0xFF2E8B57) },
                { "SeaShell",               unchecked((int)0xFFFFF5EE) },
                { "Sienna",                 unchecked((int)0xFFA0522D) },
                { "Silver",                 unchecked((int)0xFFC0C0C0) },
                { "SkyBlue",                unchecked((int)0xFF87CEEB) },
                { "SlateBlue",              unchecked((int)0xFF6A5ACD) },
                { "SlateGray",              unchecked((int)0xFF708090) },
                { "Snow",                   unchecked((int)0xFFFFFAFA) },
                { "SpringGreen",            unchecked((int)0xFF00FF7F) },
                { "SteelBlue",              unchecked((int)0xFF4682B4) },
                { "Tan",                    unchecked((int)0xFFD2B48C) },
                { "Teal",                   unchecked((int)0xFF008080) },
                { "Thistle",                unchecked((int)0xFFD8BFD8) },
                { "Tomato",                 unchecked((int)0xFFFF6347) },
                { "Turquoise",              unchecked((int)0xFF40E0D0) },
                { "Violet",                 unchecked((int)0xFFEE82EE) },
                { "Wheat",                  unchecked((int)0xFFF5DEB3) },
                { "White",                  unchecked((int)0xFFFFFFFF) },
                { "WhiteSmoke",             unchecked((int)0xFFF5F5F5) },
                { "Yellow",                 unchecked((int)0xFFFFFF00) },
                { "YellowGreen",            unchecked((int)0xFF9ACD32) }
            };

            // Reverse entries for standard names only; this becomes colorNames.
            Dictionary<int, string> bReverseDict = new();
            Dictionary<string, Color> bNamedColors = new(StringComparer.OrdinalIgnoreCase); // names are looked up case-insensitively
            // Prefers the platform's named Color for each name. If that color's ARGB differs from
            // the table value, an unnamed color built from the table value is used instead, so the
            // stored ARGB is always the listed one.
            foreach (KeyValuePair<string, int> keyValuePair in colorArgbDict)
            {
                Color namedColor = Color.FromName(keyValuePair.Key);
                // When ToArgb does not match the listed value, the Color.FromArgb result is
                // stored. That color has IsNamedColor false, so the check below gives it no
                // reverse entry.
                if (namedColor.ToArgb() != keyValuePair.Value)
                    namedColor = Color.FromArgb(keyValuePair.Value);
                bNamedColors.Add(keyValuePair.Key, namedColor); // never skip names
                // When ARGB values repeat, the name reached first while enumerating colorArgbDict
                // keeps the reverse entry. Later names with the same value still resolve by name,
                // but TryGetColorName never returns them.
                if (namedColor.IsNamedColor && !bReverseDict.ContainsKey(keyValuePair.Value)) // never overwrite an ARGB value, the first name wins
                    bReverseDict.Add(keyValuePair.Value, keyValuePair.Key); // only create named entries
            }

            // aliases and system colors are added as names only, without ARGB-to-name entries
            Dictionary<string, int> systemToKnownDict = new()
            {
                { "Aqua",                   unchecked((int)0xFF00FFFF) },
                { "Fuchsia",                unchecked((int)0xFFFF00FF) },
                { "ActiveBorder",           unchecked((int)0xFFB4B4B4) },
                { "ActiveCaption",          unchecked((int)0xFF99B4D1) },
                { "ActiveCaptionText",      unchecked((int)0xFF000000) },
                { "AppWorkspace",           unchecked((int)0xFFABABAB) },
                { "ButtonFace",             unchecked((int)0xFFF0F0F0) },
                { "ButtonHighlight",        unchecked((int)0xFFFFFFFF) },
                { "ButtonShadow",           unchecked((int)0xFFA0A0A0) },
                { "Control",                unchecked((int)0xFFF0F0F0) },
                { "ControlDark",            unchecked((int)0xFFA0A0A0) },
                { "ControlDarkDark",        unchecked((int)0xFF696969) },
                { "ControlLight",           unchecked((int)0xFFE3E3E3) },
                { "ControlLightLight",      unchecked((int)0xFFFFFFFF) },
                { "ControlText",            unchecked((int)0xFF000000) },
                { "Desktop",                unchecked((int)0xFF000000) },
                { "GradientActiveCaption",  unchecked((int)0xFFB9D1EA) },
                { "GradientInactiveCaption",unchecked((int)0xFFD7E4F2) },
                { "GrayText",               unchecked((int)0xFF6D6D6D) },
                { "Highlight",              unchecked((int)0xFF3399FF) },
                { "HighlightText",          unchecked((int)0xFFFFFFFF) },
                { "HotTrack",               unchecked((int)0xFF0066CC) },
                { "InactiveBorder",         unchecked((int)0xFFF4F7FC) },
                { "InactiveCaption",        unchecked((int)0xFFBFCDDB) },
                { "InactiveCaptionText",    unchecked((int)0xFF000000) },
                { "Info",                   unchecked((int)0xFFFFFFE1) },
                { "InfoText",               unchecked((int)0xFF000000) },
                { "Menu",                   unchecked((int)0xFFF0F0F0) },
                { "MenuBar",                unchecked((int)0xFFF0F0F0) },
                { "MenuHighlight",          unchecked((int)0xFF3399FF) },
                { "MenuText",               unchecked((int)0xFF000000) },
                { "ScrollBar",              unchecked((int)0xFFC8C8C8) },
                { "Window",                 unchecked((int)0xFFFFFFFF) },
                { "WindowFrame",           unchecked((int)0xFF646464) },
                { "WindowText",             unchecked((int)0xFF000000) },
            };
            // Aliases and system colors use the same fallback but get no reverse entry. A value
            // shared with a standard color therefore still maps back to the standard name; for
            // example, Aqua carries the same value as Cyan.
            foreach (KeyValuePair<string, int> keyValuePair in systemToKnownDict)
            {
                Color namedColor = Color.FromName(keyValuePair.Key);
                if (namedColor.ToArgb() != keyValuePair.Value)
                    namedColor = Color.FromArgb(keyValuePair.Value);
                // Add throws if the name already exists when compared ignoring case, so no name
                // may appear in both tables.
                bNamedColors.Add(keyValuePair.Key, namedColor); // never skip names
            }

            // colorNames is assigned before namedColors, so whenever namedColors is non-null,
            // colorNames is already set.
            colorNames = bReverseDict;
            namedColors = bNamedColors; // set fields last, so we don't access an incomplete dict
        }
    }

    /// <summary>
    /// Null until initNamedColors finishes; afterwards it holds every name from both tables, keyed
    /// case-insensitively.
    /// </summary>
    private static Dictionary<string, Color>? namedColors;

    /// <summary>
    /// Null until initNamedColors finishes; afterwards it holds at most one name per ARGB value,
    /// from the standard names only.
    /// </summary>
    private static Dictionary<int, string>? colorNames;

    #endregion all known colors

    /// <summary>
    /// Needs an exact ARGB match, alpha included, and never returns alias or system color names. On
    /// a miss, name is null and the result is false.
    /// </summary>
    public static bool TryGetColorName(int argb, out string? name) => ColorNames.TryGetValue(argb, out name);

    /// <summary>
    ///   Returns the named color registered for the ARGB value, or the plain ARGB color if there is none.
    /// </summary>
    public static Color GetNamedColorIfPossible(this int argb) =>
        ColorNames.TryGetValue(argb, out string? name) && NamedColors.TryGetValue(name, out var color)
            ? color
            : Color.FromArgb(argb);

    /// <summary>
    ///   Resolves colors by name from the snapshot (case-insensitive).
    /// </summary>
    public static bool TryGetNamedColor(string name, out Color color) => NamedColors.TryGetValue(name, out color);

    /// <summary>
    ///   Gets the list of named colors.
    /// </summary>
    /// <param name="withAlpha">whether alpha colors should be included</param>
    public static List<Color> GetNamedColors(bool withAlpha = true)
    {
        // Iterates the reverse table's names, giving one color per ARGB value that has a reverse
        // entry. Aliases and system colors are left out.
        var names = ColorNames;
        var colors = NamedColors;
        // The full name count serves as an upper bound on capacity.
        List<Color> color = new(colors.Count);
        foreach (var name in names.Values)
        {
            // Guards the lookup of each reverse-table name in the name table before the color is
            // used.
            if (!colors.TryGetValue(name, out var c))
                continue;
            // With withAlpha false, only colors with A equal to 255 remain; a color with A 0, such
            // as the table value for Transparent, is dropped.
            if (withAlpha || c.A == 255)
                color.Add(c);
        }

        return color;
    }

    /// <summary>
    /// Builds a lookup table from ARGB color values to list indices.
    /// </summary>
    /// <param name="colors">The list of colors.</param>
    /// <returns>A dictionary mapping ARGB values to their corresponding list indices.</returns>
    public static Dictionary<int, int> GetArgbToIndexDict(List<Color> colors)
    {
        // Maps each color's ToArgb value to the index of its first occurrence in the list.
        Dictionary<int, int> colorToIndex = new(colors.Count);
        for (int iIndex = 0; iIndex < colors.Count; iIndex++)
        {
            int iArgb = colors[iIndex].ToArgb();
            // Example: for [Red, Blue, Red], Red maps to 0 and Blue maps to 1. The second Red is
            // ignored because TryAdd leaves an existing key unchanged.
            colorToIndex.TryAdd(iArgb, iIndex); // ignore ambigous color (no error), best match is the first
        }

        return colorToIndex;
    }

    /// <returns>list with 42 colors: 7 gray scale, 6 base colors, 1 transparent, 2 * 14 hue gradient samples</returns>
    public static List<Color> GetBaseColors()
    {
        // grayCount sets the number of gray steps. Multiplied by numColumns it also gives the hue
        // samples per gradient: 2 * 7 = 14.
        const int grayCount = 7;
        const int numColumns = 2;

        List<Color> color = new();

        // GrayScale 7
        for (int iIndex = 0; iIndex < grayCount; iIndex++)
        {
            // The integer division happens before the cast, spreading the steps from 0 to 255:
            // iIndex 1 gives 255 / 6 = 42, iIndex 3 gives 765 / 6 = 127, and iIndex 6 gives 255.
            byte iByte = (byte) (255 * iIndex / (grayCount - 1));
            color.Add(new ARGB(255, iByte, iByte, iByte).ToNamedColor());
        }

        // red, yellow, green, cyan, blue, magenta 6
        color.Add(new ARGB(255, 255, 0, 0).ToNamedColor());
        color.Add(new ARGB(255, 255, 255, 0).ToNamedColor());
        color.Add(new ARGB(255, 0, 255, 0).ToNamedColor());
        color.Add(new ARGB(255, 0, 255, 255).ToNamedColor());
        color.Add(new ARGB(255, 0, 0, 255).ToNamedColor());
        color.Add(new ARGB(255, 255, 0, 255).ToNamedColor());

        // transparent 1
        color.Add(Color.Transparent);

        // sample gradient 14
        int numColors = numColumns * grayCount;
        // 360 / 14 ≈ 25.71 degrees between hue samples, so each gradient starts at 0 and stays
        // below 360.
        double stepSize = 360.0 / numColors;
        for (double angle = 0; angle < 360.0; angle += stepSize)
        {
            // The first gradient row uses the last argument 1 at every angle.
            color.Add(new AHSV(255, (float) angle, 1, 1).ToNamedColor());
        }

        // sample gradient 14
        for (double angle = 0; angle < 360.0; angle += stepSize)
        {
            // Repeats the same hue angles with the last argument 0.5451 instead of 1, giving the
            // second row of samples.
            color.Add(new AHSV(255, (float) angle, 1, 0.5451f).ToNamedColor());
        }

        return color;
    }

    /// <returns>list with 78 colors: 12 hues with 6 modifiers each, and 6 gray values</returns>
    public static List<Color> GetBaseColorsEx(bool withAlpha = true)
    {
        // Placeholder that fills every slot before the grid is assigned by index.
        Color noColor = Color.Black;

        // create 78 colors (12 * 6 + 6, modifier * hue + gray ) with 12 hues and 6 modifier
        List<Color> result = new();
        // Pre-fills 78 entries because the code below writes by index, and the List indexer throws
        // for an index not yet present.
        for (int i = 78; i > 0; i--)
            result.Add(noColor);

        // Twelve hue angles in degrees, not evenly spaced. A hue's position in this array selects
        // its column within each row.
        int[] HueList = {0, 30, 60, 80, 120, 160, 180, 210, 240, 270, 300, 340};

        // The grid has six rows of 13 slots: row r uses indices 13r to 13r+11 for the hues and
        // 13r+12 for a gray. Example: hue 120 is HueList[4], so it lands at indices 4, 17, 30, 43,
        // 56 and 69.
        for (int i = 0; i < 12; i++)
        {
            int hue = HueList[i];
            // The six rows differ only in the third and fourth arguments: (1, 1), (0.5, 1), (0.25,
            // 1), then (1, 0.5), (0.5, 0.5), (0.25, 0.5).
            result[i] =      new AHSV(255, hue, 1.00f, 1.00f).ToNamedColor();
            result[13 + i] = new AHSV(255, hue, 0.50f, 1.00f).ToNamedColor();
            result[26 + i] = new AHSV(255, hue, 0.25f, 1.00f).ToNamedColor();
            result[39 + i] = new AHSV(255, hue, 1.00f, 0.50f).ToNamedColor();
            result[52 + i] = new AHSV(255, hue, 0.50f, 0.50f).ToNamedColor();
            result[65 + i] = new AHSV(255, hue, 0.25f, 0.50f).ToNamedColor();
        }

        // The last slot of each row is filled with third argument 0, which the method's summary
        // counts as its gray values. This first one gets alpha 0 when withAlpha is true and 255
        // otherwise.
        result[12] = new AHSV(withAlpha ? (byte) 00 : (byte) 255, 0, 0.00f, 1.00f).ToNamedColor();
        // The remaining gray slots step the last argument down in quarters: 1, 0.75, 0.5, 0.25 and
        // 0 at indices 25, 38, 51, 64 and 77.
        result[25] = new AHSV(255, 0, 0.00f, 1.00f).ToNamedColor();
        result[38] = new AHSV(255, 0, 0.00f, 0.75f).ToNamedColor();
        result[51] = new AHSV(255, 0, 0.00f, 0.50f).ToNamedColor();
        result[64] = new AHSV(255, 0, 0.00f, 0.25f).ToNamedColor();
        result[77] = new AHSV(255, 0, 0.00f, 0.00f).ToNamedColor();
        return result;
    }
}
