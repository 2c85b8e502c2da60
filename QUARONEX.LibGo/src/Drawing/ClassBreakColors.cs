/*
 * Holds a finished color classification as parallel arrays of breaks, colors and optional names.
 * It maps a data value to the class whose break is the first at or above that value. In continuous
 * mode the color is blended between neighbouring classes. Min and Max carry a staleness flag,
 * which UpdateMinMax clears and InvalidateMinMax sets. The same state round-trips through XML:
 * ExportToXml writes the attributes and one Class element per break, and ImportFromXml rebuilds an
 * instance with the flag cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing;


public class ClassBreakColors : IXmlExportable
{
    /// <summary>
    /// The copy receives the same array references, so breaks, colors and names are shared with the
    /// source, and only the min/max flag can differ. Returns null for a null source.
    /// </summary>
    public static ClassBreakColors CreateCopy(ClassBreakColors classBreakColors, bool markMinMaxAsUpToDate)
    {
        if (classBreakColors == null) return null;
        return new ClassBreakColors(classBreakColors.Min, classBreakColors.Max,
                                    classBreakColors.ColorRamp, classBreakColors.Breaks,
                                    classBreakColors.Colors, classBreakColors.Names,
                                    markMinMaxAsUpToDate, classBreakColors.Continuous);
    }

    public void InvalidateMinMax()
    {
        MinMaxUpToDate = false;
    }

    public bool MinMaxUpToDate {get;private set;}

    public void UpdateMinMax(double min, double max)
    {
        Min = min;
        Max = max;
        MinMaxUpToDate = true;
    }
    

    public double Min { get; private set; }
    public double Max { get; private set; }
    public readonly string ColorRamp;

    public readonly int ClassCount;
    public readonly bool Continuous;

    /// <summary>
    /// Breaks, Colors and Names are indexed alike. Names may be null, and any entry of it may be
    /// null when that class has no name.
    /// </summary>
    private readonly double[] Breaks;
    private readonly string[] Names;    
    private readonly ARGB[] Colors;


    public ClassBreakColors(double min, double max, string colorRamp, double[] breaks, ARGB[] colors, string[] names,
                            bool minMaxUpToDate, bool continuous)
    {
        Min = min;
        Max = max;
        MinMaxUpToDate = minMaxUpToDate;
        ColorRamp = colorRamp;
        Continuous = continuous;;
        // ClassCount comes from breaks alone, so colors, and names when given, need at least as
        // many entries.
        ClassCount = breaks.Length;
        Breaks = breaks;
        Colors = colors;
        Names = names;
    }

    public double GetBreak(int index)
    {
        return Breaks[index];
    }

    public string GetClassLabel(int index)
    {
        // A stored name takes precedence over the generated interval label.
        if (Names?[index] != null) return Names[index];
        if (Continuous) return Breaks[index].ToString();
        return $"]{(index == 0 ? "-∞" : Breaks[index - 1].ToString())}; "
             + $"{(index == Breaks.Length - 1 ? "∞[" : Breaks[index].ToString() + ']')}";

    }

    public ARGB GetColorByIndex(int index)
    {
        return Colors[index];
    }

    /// <summary>
    /// Binary search for the first break greater than or equal to val, assuming Breaks is ascending
    /// and holds at least one class. With breaks 10, 20, 30, val 15 ends at index 1, and 35 lies
    /// past every break and ends at the last index.
    /// </summary>
    public ARGB GetColor(double val)
    {
        int min = 0, max = ClassCount-1;
        int index = (min + max) / 2;

        while (min < max)
        {
            if (val <= Breaks[index])
                max = index;
            else
                min = index + 1;
            index = (min + max) / 2;
        }

        ARGB color = Colors[index];
        if (Continuous)
        {
            // Blending happens only strictly inside a class above the first. With val 15 between
            // breaks 10 and 20, previousPart is 0.5 and each channel is the mean of both colors.
            // Values below the first break keep the first color.
            if (index > 0 && val < Breaks[index])
            {
                ARGB previousColor = Colors[index - 1];
                double previousPart = 
                    (val - Breaks[index - 1]) / (Breaks[index] - Breaks[index - 1]);
                double lastPart = 1.0-previousPart;

                return new ARGB
                       {
                           Alpha = (byte) Math.Min(previousPart * color.Alpha 
                                                 + lastPart * previousColor.Alpha,255),

                           Red = (byte) Math.Min(previousPart * color.Red 
                                               + lastPart * previousColor.Red,255),
                       
                           Green = (byte) Math.Min(previousPart * color.Green 
                                                 + lastPart * previousColor.Green,255),

                           Blue = (byte) Math.Min(previousPart * color.Blue 
                                                + lastPart * previousColor.Blue,255)
                       };
            }
                
        }
        return color;
    }

    public override string ToString()
    {
        return '(' + ClassCount.ToString() + " " + ResLibGoStrings.Class_Breaks + ')';
    }

    public void ExportToXml(Xml.ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        XmlDocument xmlDoc = xmlNode.OwnerDocument;
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Min", Min);
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Max", Max);
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "ColorRamp", ColorRamp);
        XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlNode, "Continuous", Continuous);

        // Each class becomes its own Class child, written in break order, so import restores the
        // same indexes.
        for (var index = 0; index < ClassCount; index++)
        {
            XmlNode classNode = xmlDoc.CreateElement("Class");
            XmlHelper.exportAttribute(exportSettings, xmlDoc, classNode, "Value", Breaks[index]);

            if (Names?[index] != null)
                XmlHelper.exportAttribute(exportSettings, xmlDoc, classNode, "Name", Names[index]);

            XmlHelper.exportToNode(exportSettings, classNode, Colors[index].ToColor());
            xmlNode.AppendChild(classNode);
        }
    }

    public static ClassBreakColors ImportFromXml(Xml.ExportImportSettings importSettings,
                                                 XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        double min = -1.0d;
        double max = 1.0d;
        string colorRamp = "unspecified";
        double[] breaks;
        ARGB[] colors;
        string[] names;
        bool continuous = false;
            
        // The Min attribute marks the XML as a class break definition. Without it, and also when
        // there are no child nodes, null is returned.
        if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Min", ref min, errorLogger))
        {
            XmlHelper.importAttribute(importSettings, xmlNode, "Max", ref max, errorLogger);
            XmlHelper.importAttribute(importSettings, xmlNode, "ColorRamp", ref colorRamp, errorLogger);
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Continuous", ref continuous, errorLogger);

            int classCount = xmlNode.ChildNodes.Count;
            if(classCount == 0) return null;

            breaks = new double[classCount];
            colors = new ARGB[classCount];
            names = null;

            int nodeIndex = 0;
            foreach (XmlNode classNode in xmlNode.ChildNodes)
            {
                double classValue = 0.0d;
                XmlHelper.importAttribute(importSettings, classNode, "Value", ref classValue, errorLogger);

                string name = null;
                if (XmlHelper.importOptionalAttribute(importSettings, classNode, "Name", ref name, errorLogger))
                {
                    // The names array is created only when a first name is found, so a definition
                    // without names keeps Names null.
                    if (names == null) names = new string[classCount];
                    names[nodeIndex] = name;
                }
           

                // Black is the starting value handed by ref to the color reader.
                Color defaultColor = Color.Black;
                XmlHelper.TryGetValueFromXml(importSettings, classNode, ref defaultColor, errorLogger);

                breaks[nodeIndex] = classValue;
                colors[nodeIndex] = new ARGB(defaultColor);
                ++nodeIndex;
            }
        }
        else return null;

        const bool minMaxUpToDate = false; //topic min max have to be updated as soon as one based on this, this topic gets displayed on the view
        return new ClassBreakColors(min, max, colorRamp, breaks, colors, names, minMaxUpToDate, continuous);
    }

    public List<ClassBreakColor> GetClassBreaks()
    {
        var ret = new List<ClassBreakColor>(Breaks.Length);
        for (int i = 0; i < Breaks.Length; i++)
        {
            // Builds fresh editable entries, so changing an entry's break or name does not alter
            // this instance's arrays.
            ret.Add(new ClassBreakColor(Breaks[i], Colors[i], Names?[i]));
        }

        return ret;
    }
}
