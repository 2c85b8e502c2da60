using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Editable form of <see cref="ClassBreakSymbols" />, one row per class, with copies of the classes.
/// It keeps the built instance cached until SettingsChanged clears it.
/// </summary>
public class ClassBreakSymbolsSettings : List<ClassBreakSymbol>
{
    public readonly double Min;
    public readonly double Max;
    public readonly bool MinMaxUpToDate;
    public readonly SymbologyPropertyType SymbologyType;
    public string ColorRamp { get; private set; }

    private ClassBreakSymbols classBreakSymbols;

    public ClassBreakSymbolsSettings(ClassBreakSymbols classBreakSymbols)
    {
        Min = classBreakSymbols.Min;
        Max = classBreakSymbols.Max;
        MinMaxUpToDate = classBreakSymbols.MinMaxUpToDate;
        SymbologyType = classBreakSymbols.SymbologyType;
        ColorRamp = classBreakSymbols.ColorRamp;
        foreach (var symbol in classBreakSymbols.symbols)
            Add(symbol.CreateCopy());
    }

    /// <summary>
    /// Holds no classes; call CreateClassSymbols before Create.
    /// </summary>
    public ClassBreakSymbolsSettings(double min, double max, SymbologyPropertyType symbologyType)
    {
        Min = min;
        Max = max;
        MinMaxUpToDate = true;
        SymbologyType = symbologyType;
    }

    public void SortClassBreaks()
    {
        Sort((a, b) => a.ClassBreak.CompareTo(b.ClassBreak));
        SettingsChanged();
    }

    /// <summary>
    /// Breaks are recomputed (evenly over Min..Max, each the upper edge of its class, with new
    /// symbologies) when forced, when there are none yet, or when the count changes. Otherwise the
    /// existing breaks, names and symbologies are kept and only their colours are resampled from
    /// the ramp.
    /// </summary>
    public void CreateClassSymbols(int classCount, string colorRampName, ColorRamp colorRamp,
                                   SymbologyPart symbologyParts, bool forceNewClasses)
    {
        ColorRamp = colorRampName;
        bool newClasses = forceNewClasses || Count == 0 || classCount != Count;

        var oldSymbols = ToArray();
        Clear();

        int round = 1 + Math.Max(0, (int)Math.Log10(Max - Min) * -1);
        double roundMin = Math.Round(Min, round);
        double rndVal = MiscHelpers.GetNiceNumber((Max - roundMin) / classCount, 3);

        for (var i = 0; i < classCount; i++)
        {
            var color = colorRamp.getColor(classCount > 1 ? (double)i / (classCount - 1) : 0d).ToColor();
            if (newClasses)
            {
                var symbology = new Symbology();
                symbology.CreateSymbolWithColor(color, null, symbologyParts, true);
                Add(new ClassBreakSymbol(roundMin + (i + 1) * rndVal, symbology, null));
            }
            else
            {
                var old = oldSymbols[i];
                var symbology = old.Symbology.CreateCopy();
                symbology.SetSymbolColor(color, null, symbologyParts, false);
                Add(new ClassBreakSymbol(old.ClassBreak, symbology, old.Name, old.Enabled));
            }
        }
        SettingsChanged();
    }

    /// <summary>
    /// call this when these class break symbols are updated
    /// </summary>
    public void SettingsChanged()
    {
        classBreakSymbols = null;
    }

    /// <summary>
    /// The cached instance is returned until a change calls SettingsChanged.
    /// </summary>
    public ClassBreakSymbols Create()
    {
        classBreakSymbols ??= new ClassBreakSymbols(Min, Max, SymbologyType, ColorRamp, ToArray(), MinMaxUpToDate);
        return classBreakSymbols;
    }

    public string GetClassLabel(int index)
    {
        return ClassBreakSymbol.GetClassLabel(this, index);
    }
}
