using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// A font family named by its name, looked up on first use.
    /// </summary>
    public sealed class FontFamilyResource
    {
        public readonly string Name;
        private FontFamily fontFamily;

        private FontFamilyResource(string name)
        {
            Name = name;
        }

        public static FontFamilyResource Create(string name)
        {
            return new FontFamilyResource(name);
        }

        /// <summary>
        /// The installed family of that name, else the generic sans-serif family.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                if (fontFamily == null)
                {
                    try
                    {
                        fontFamily = new FontFamily(Name);
                    }
                    catch (System.ArgumentException)
                    {
                        fontFamily = FontFamily.GenericSansSerif;
                    }
                }
                return fontFamily;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
