/*
 * Declares a grouping of metadata search entries under an optional file id, with the type of its
 * sub-entries.
 */
namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    public interface IMultipleMetadataSearchEntry
    {
        int? FileID { get; set; }

        List<MetadataSearchEntry> MetadataSearchEntries { get; }

        Type SubEntryType { get; }
    }
}
