/*
 * Wraps a table obtained through the base class and exposes its features: a sequence given at
 * construction is returned as is, and otherwise Features falls back to the valid features of the
 * table returned by Get().
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature
{
    public class EventualFeatures : BaseEventualTable
    {
        private IEnumerable<FeatureRow> features;

        public override bool CheckPath => false;

        public EventualFeatures(FeatureTableLoader tableLoader) : base(tableLoader)
        {
        }

        public EventualFeatures(string pathOrConnection) : base(pathOrConnection)
        {
        }

        public EventualFeatures(SharedUsageOffer<FeatureTable> tableOffer, IEnumerable<FeatureRow> features) : base(tableOffer)
        {
            this.features = features;
        }

        public EventualFeatures(FeatureTable ownedTable) : base(ownedTable)
        {
        }

        public IEnumerable<FeatureRow> Features => features ?? Get().ValidFeatures;
    }
}
