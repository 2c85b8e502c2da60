using System.Collections.Generic;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Represents a class break - value range along with the symbology to be used for values in that range.
    /// </summary>
    public class ClassBreakSymbol
    {
        string name;

        /// <summary>
        /// Indicates if the class break is currently enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Returns a formatted string showing the value range for a given class break index.
        /// </summary>
        public static string GetClassLabel(IList<ClassBreakSymbol> symbols, int index)
        {
            //Get the minimum value for the current break. This will be the class break value of the previous
            //class break or negative infinity if on the first class break.
            double min = (index > 0) ? symbols[index - 1].ClassBreak : double.NegativeInfinity;

            //Get the maximum value for the current break. This will be the class break value of the current class break
            //or infinity of on the last class break.
            double max = (index == symbols.Count - 1) ? double.PositiveInfinity : symbols[index].ClassBreak;

            //Build the label.
            string s = ((min == double.NegativeInfinity) ? "]" + "-∞" : "]" + min);
            // Numbers are written with the current culture, so a decimal comma can appear beside
            // the "; " separator.
            s += "; ";
            // The last break always shows "∞[" whatever its own ClassBreak value. With breaks 10,
            // 20, 30, index 1 gives "]10; 20]" and index 2 gives "]20; ∞[".
            s += ((max == double.PositiveInfinity) ? "∞" + "[" : max + "]");
            return s;
        }

        /// <summary>
        /// Creates a new instance of a class break.
        /// </summary>
        public ClassBreakSymbol(double classBreak, Symbology symbology, string name, bool enabled = true)
        {
            ClassBreak = classBreak;
            Symbology = symbology;
            this.name = name;
            Enabled = enabled;
        }

        /// <summary>
        /// Gets or sets the class break value.
        /// </summary>
        public double ClassBreak { get; set; }

        /// <summary>
        /// Gets or sets the symbology of the current class break.
        /// </summary>
        public Symbology Symbology { get; set; }

        /// <summary>
        /// Gets or sets the name of the classification used by this break.
        /// </summary>
        public string Name
        {
            get => name;
            // An empty string is stored as null, so Name never holds "". The constructor writes
            // the field directly and keeps "" as given.
            set => name = (string.IsNullOrEmpty(value)) ? null : value;
        }

        /// <summary>
        /// Returns a new instance of a class break with the same properties as this.
        /// </summary>
        public ClassBreakSymbol CreateCopy()
        {
            // Symbology is copied so the new break can be restyled without changing this one. The
            // name field is passed straight through, keeping an empty name as is.
            return new ClassBreakSymbol(ClassBreak, Symbology.CreateCopy(), name, Enabled);
        }
    }
}
