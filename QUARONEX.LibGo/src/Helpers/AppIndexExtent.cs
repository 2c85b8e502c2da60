/*
 * Holds a decoded index extent and keeps the text it was decoded from, if any.
 */
namespace QUARONEX.LibGo.Helpers
{
    public class AppIndexExtent
    {
        public readonly QUARONEX.LibGo.Indices.IndexExtent IndexExtent;

        private readonly string indexExtentStr;

        public AppIndexExtent(string indexExtentStr)
        {
            this.indexExtentStr = indexExtentStr;
            IndexExtent = QUARONEX.LibGo.Indices.IndexExtent.DecodeFromString(indexExtentStr);
        }

        public AppIndexExtent(QUARONEX.LibGo.Indices.IndexExtent indexExtent)
        {
            IndexExtent = indexExtent;
        }

        public override string ToString()
        {
            // The string constructor's text is returned verbatim; the extent-only constructor
            // leaves it null, and an empty string also falls through, so the extent is re-encoded.
            if (!string.IsNullOrEmpty(indexExtentStr))
            {
                return indexExtentStr;
            }
            return IndexExtent.EncodeToString();
        }
    }
}
