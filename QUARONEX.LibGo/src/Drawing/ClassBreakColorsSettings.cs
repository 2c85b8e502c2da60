/*
 * Editable counterpart of ClassBreakColors. It copies a classification into a mutable list of
 * ClassBreakColor entries and lets callers regenerate or sort them. Create turns the list back
 * into a ClassBreakColors. Create caches its result in classBreakColors and SettingsChanged clears
 * that cache, so every change to the list must be followed by SettingsChanged, or Create keeps
 * returning the old object. The second constructor leaves Colors null until CreateClassColors
 * runs.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing
{
    public class ClassBreakColorsSettings
    {
        public readonly double Min;
        public readonly double Max;
        public readonly bool MinMaxUpToDate;
        /// <summary>
        /// not read only, as better use of colors can be accomplished after this class is created
        /// allowing the user to change some settings like the bounds.
        /// </summary>
        public List<ClassBreakColor> Colors { get; private set; }

        public bool Continuous { get; set; }
        public string ColorRamp { get; private set; }


        public int ClassCount
        {
            get { return Colors.Count; }
        }

        /// <summary>
        /// Cache for Create. When built from an existing ClassBreakColors it starts out as that
        /// instance, so an unchanged settings object hands back the original.
        /// </summary>
        private ClassBreakColors classBreakColors;

        

        public ClassBreakColorsSettings(ClassBreakColors classBreakColors)
        {
            Min = classBreakColors.Min;
            Max = classBreakColors.Max;
            MinMaxUpToDate = classBreakColors.MinMaxUpToDate;
            ColorRamp = classBreakColors.ColorRamp;

            this.classBreakColors = classBreakColors;
            Colors = this.classBreakColors.GetClassBreaks();
            Continuous = this.classBreakColors.Continuous;
        }

        public ClassBreakColorsSettings(double min, double max)
        {
            Min = min;
            Max = max;
            MinMaxUpToDate = true;
        }

        public void SortClassBreaks()
        {
            Colors.Sort(CompareClassBreaks);
            SettingsChanged();
        }

        private static int CompareClassBreaks(ClassBreakColor a, ClassBreakColor b)
        {
            return a.ClassBreak.CompareTo(b.ClassBreak);
        }

        public void CreateClassColors(int classCount, string colorRampName, ColorRamp colorRamp,
                                      bool forceNewClasses = false, bool continuous = false)
        {
            ColorRamp = colorRampName;
            Continuous = continuous;	
            // Existing breaks and names are reused only when a list exists, its count matches and
            // nothing forces new classes. Otherwise evenly stepped breaks are computed.
            bool newClasses = forceNewClasses || Colors == null || classCount != Colors.Count;

            var oldColors = Colors;
            Colors = new List<ClassBreakColor>(classCount);

            // round is one more than the count of leading decimal zeros of the range. A range of
            // 1000 or 0.5 gives 1 and 0.05 gives 2, so the lowest break is rounded to suit the
            // data's scale.
            int round = 1 + Math.Max(0, (int) Math.Log10((Max - Min)) * -1);
            double roundMin = Math.Round(Min, round);
            double rndVal = MiscHelpers.GetNiceNumber((Max - roundMin)/ classCount, 3);

            for (var i = 0; i < classCount; i++)
            {
                // The ramp is sampled evenly from 0 to 1 across the classes. With classCount 1 the
                // single class takes the start of the ramp.
                ColorValue temp = colorRamp.getColor(classCount > 1 ? (double)(i)/(classCount-1) : 0.0) ;
                if (newClasses)
                {
                    // The first class ends one step above roundMin, and each following break is
                    // one step further.
                    Colors.Add(new ClassBreakColor(roundMin + (i+1) * rndVal,
                                                   new ARGB(temp.AlphaB, temp.RedB, temp.GreenB, temp.BlueB),null));
                }
                else
                {
                    Colors.Add(new ClassBreakColor(oldColors[i].ClassBreak,
                                                   new ARGB(temp.AlphaB, temp.RedB, temp.GreenB, temp.BlueB),
                                                   oldColors[i].Name));
                        
                }
            }
            SettingsChanged();
        }
        
        /// <summary>
        /// call this when these class break colors are updated
        /// </summary>
        public void SettingsChanged()
        {
            classBreakColors = null;
        }

        public ClassBreakColors Create()
        {
            if(classBreakColors == null)
            {
                // Names stays null unless at least one entry carries a name, matching what
                // ImportFromXml produces.
                var classBreaks = new double[ClassCount];
                var colors = new ARGB[ClassCount];
                string[] names = null;
                for(int i = 0; i < classBreaks.Length; i++)
                {
                    var classColor = Colors[i];
                    classBreaks[i] = classColor.ClassBreak;
                    colors[i] = classColor.Color;
                    if (classColor.Name != null)
                    {
                        if(names == null) names = new string[ClassCount];
                        names[i] = classColor.Name;
                    }
                }

                classBreakColors = new ClassBreakColors(Min, Max, ColorRamp, classBreaks, colors, names, MinMaxUpToDate,Continuous);
            }
            return classBreakColors;
        }

        public string GetClassLabel(int index)
        {
            // Labels come from the editable list, so they reflect edits not yet passed to Create.
            return ClassBreakColor.GetClassLabel(Colors,index,Continuous);
        }

    }
}
