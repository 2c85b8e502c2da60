/*
 * Bundles a reference feature row with its AplRows and an optional GbaFeature so that unit ids and
 * the parcelout flag are written to all of them together.
 */
using QUARONEX.LibGo.Data.Feature;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class RscReferenceFeature
    {
        public List<FeatureRow> AplRows;
        public FeatureRow Feature;
        public FeatureRow GbaFeature;

        public void SetNewId(long id, long suId)
        {
            // AplRows must not be null, because foreach over null throws NullReferenceException.
            foreach (var item in AplRows)
            {
                item["WUID"] = id;
                item["SUID"] = suId;
            }
            Feature["WUID"] = id;
            Feature["SUID"] = suId;

            if (GbaFeature != null)
            {
                GbaFeature["WUID"] = id;
                GbaFeature["SUID"] = suId;
            }
        }

        /// <summary>
        /// parcelout is written as 1 or 0 to AplRows and Feature only; GbaFeature is left
        /// unchanged.
        /// </summary>
        public void SetParcelOut(bool outside)
        {
            foreach (var item in AplRows)
            {
                item["parcelout"] = outside ? 1 : 0;
            }
            Feature["parcelout"] = outside ? 1 : 0;
        }
    }
}
