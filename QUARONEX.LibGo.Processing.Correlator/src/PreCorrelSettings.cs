/*
 * Settings for the pre-correlation step, which add a resampling factor and hide the two
 * delta-height settings.
 */
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class PreCorrelSettings : CorrelSettings
    {
        [PropGrid]
        public int ResamplingFactor
        {
            get;
            set;
        } = 4;

        /// <summary>
        /// Copies values by property name from an optional source, then hides DeltaHSize and
        /// MaxDeltaH whether or not a source was given.
        /// </summary>
        public PreCorrelSettings(PreCorrelSettings correlSettings = null) : base(null)
        {
            if (correlSettings != null)
            {
				foreach (var prop in correlSettings.PropBag.PropSpecs)
				{
                    PropBag[prop.Name].Value = prop.Value;
				}
            }
            PropBag["DeltaHSize"].Browsable = false;
            PropBag["MaxDeltaH"].Browsable = false;
        }
    }
}
