/*
 * Orders layers by SortIndex when byType is set and then, if alphabetical is set, by name using
 * StringLogicalComparer. Layers equal on every enabled criterion compare as 0.
 */
using QUARONEX.LibGo.Helpers;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerComparer : IComparer<BaseLayer>
    {
        private readonly bool alphabetical;
        private readonly int descending;
        private readonly bool byType;

        public LayerComparer(bool alphabetical, bool descending, bool byType)
        {
            this.alphabetical = alphabetical;
            this.descending = descending ? -1 : 1;
            this.byType = byType;
        }

        public int Compare(BaseLayer x, BaseLayer y)
        {
            if (byType)
            {
                // Type order stays ascending; the descending flag only flips the name comparison.
                int typeCompare = x.SortIndex.CompareTo(y.SortIndex);
                if (typeCompare != 0)
                {
                    return typeCompare;
                }
            }
            if (alphabetical)
            {
                return descending * StringLogicalComparer.Compare(x.Name, y.Name);
            }
            return 0;
        }
    }
}
