/*
 * Numbers metadata error causes explicitly, from FileNotFound = 0 to Unknown = 4.
 */
namespace QUARONEX.LibGo.Data.Raster.MetaData.Helpers
{
    public enum ErrorType
    {
        FileNotFound = 0,
        InvalidLoadingInfo = 1,
        EntryNotFound = 2,
        DownloadFailed = 3,
        Unknown = 4
    }
}
