namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// Contains ranges of indices (min, max) for the data where the rows and columns are
    /// within a certain range.
    /// </summary>
    public class IndexRange {

        /// <summary>
        /// correspond to position X = column, Y = row
        /// </summary>
        public QUARONEX.LibGo.Indices.Index2 minIdx, maxIdx;

        /// <summary>
        /// Indices are stored as given; nothing checks that min is not above max.
        /// </summary>
        public IndexRange(QUARONEX.LibGo.Indices.Index2 _minIdx, QUARONEX.LibGo.Indices.Index2 _maxIdx) {
            minIdx = _minIdx;
            maxIdx = _maxIdx;
        }
    }
}
