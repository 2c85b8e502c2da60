/*
 * Feeds one column of feature rows into the running statistics, skipping null cells and converting
 * the others to double with invariant culture, which throws on non-numeric values.
 */
using System;
using System.Data;
using System.Globalization;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.Misc
{
	public class FeatureStatisticCalculator : StatisticCalculator
	{
		public readonly DataColumn field;

		public FeatureStatisticCalculator(DataColumn field, bool withValueCount = false) : base(withValueCount)
		{
			this.field = field;
		}

		public void AddFeature(FeatureRow feature)
		{
			if (!feature.IsNull(field))
			{
				AddValue(Convert.ToDouble(feature[field], CultureInfo.InvariantCulture));
			}
		}
	}
}
