namespace QUARONEX.LibGo.Helpers;
/// <summary>
/// compression type, modes with optimal acchieve high compression
/// </summary>
public enum CompressionType
{
    /// <summary>
    /// The Fastest modes trade compression ratio for speed.
    /// </summary>
    None, DeflateFastest, DeflateOptimal, GZipFastest, GZipOptimal, BrotliFastest, BrotliOptimal
}
