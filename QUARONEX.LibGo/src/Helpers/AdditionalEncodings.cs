using System.Globalization;
using System.Text;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Code page encodings (ANSI, DOS) that .NET only offers once the code pages provider is
    /// registered.
    /// </summary>
    public static class AdditionalEncodings
    {
        static AdditionalEncodings()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// The encoding of the given code page, e.g. 850 for DOS Latin 1.
        /// </summary>
        public static Encoding GetEncoding(int codePage) => Encoding.GetEncoding(codePage);

        /// <summary>
        /// The ANSI code page of the current culture (e.g. Windows-1252 for en-US), as Windows
        /// programs use it for 8-bit text.
        /// </summary>
        public static Encoding GetDefaultAnsiEncoding() => GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
    }
}
