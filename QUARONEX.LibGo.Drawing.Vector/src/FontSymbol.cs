/*
 * Pairs a character with a font family resource. ToString joins them as "name: character", so a
 * family named X with 'A' gives "X: A".
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class FontSymbol
    {
        public FontFamilyResource FontFamily;
        public char Character;

        public FontSymbol(char Character, FontFamilyResource FontFamily)
        {
            this.Character = Character;
            this.FontFamily = FontFamily;
        }

        public override string ToString()
        {
            const string delim = ": ";
            return FontFamily.Name + delim + Character;
        }
    }
}
