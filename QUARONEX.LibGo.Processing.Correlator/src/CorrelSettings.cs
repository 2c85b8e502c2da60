/*
 * Holds the correlation parameters, exposed to a property grid through a PropBag, with defaults
 * from the property initializers. The constructor registers the PropGrid properties with the bag.
 * When it is given another settings object, it copies each property value by name between the two
 * bags. Setting the neighbour mode also resets the neighbour distance.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public class CorrelSettings : IProperties
    {
        public PropBag PropBag = new PropBag();

        [PropGrid]
        public int PointCount { get; set; } = 50;

        /// <summary>
        /// Setting Neighbour4 sets the distance to Neighbour1, and any other mode sets it to
        /// Neighbour05, overwriting any distance chosen earlier. Set the mode before the distance.
        /// </summary>
        [PropGrid]
        public CorrelNeighborMode CorrelNeighborMode
        {
            get
            {
                return correlNeighborMode;
            }
            set
            {
                correlNeighborMode = value;
                CorrelNeighborDistance = correlNeighborMode == CorrelNeighborMode.Neighbour4 ? CorrelNeighborDistance.Neighbour1 : CorrelNeighborDistance.Neighbour05;
            }
        }

        /// <summary>
        /// Starts at the enum default, not the value the mode setter would derive, because the
        /// field initializer for the mode does not run the setter.
        /// </summary>
        [PropGrid]
        public CorrelNeighborDistance CorrelNeighborDistance { get; set; }
        
        [PropGrid]
        public int SearchsizeX { get; set; } = 20;

        [PropGrid]
        public int SearchsizeY { get; set; } = 20;

        [PropGrid]
        public int Filtersize { get; set; } = 15;

        [PropGrid]
        public double MaxShiftDif { get; set; } = 0.5;

        [PropGrid]
        public CorrelOrderMethod CorrelOrderMethod { get; set; }

        [PropGrid]
        public OptimizeMode OptimizeMode { get; set; } = OptimizeMode.Master;

        [PropGrid]
        public double MinOptimizeValue { get; set; } = 1.0;

        [PropGrid]
        public int DeltaHSize { get; set; } = 3;

        [PropGrid]
        public double MaxDeltaH { get; set; } = 99.0;

        private CorrelNeighborMode correlNeighborMode = CorrelNeighborMode.Neighbour4;


        /// <summary>
        /// Values are matched by property name, so both bags must have been filled from this same
        /// class.
        /// </summary>
        public CorrelSettings(CorrelSettings correlSettings = null)
        {
            PropBag.addProperties(this, "CorrelSettings", new PropGridAttribute());
            if (correlSettings != null)
                foreach (PropBag.APropSpec propSpec in correlSettings.PropBag.PropSpecs)
                    PropBag[propSpec.Name].Value = propSpec.Value;
        }

        /// <summary>
        /// Edit callbacks for IProperties; both do nothing.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec) { }

        public void PropValueEditing(PropBag.APropSpec propSpec) { }

    }

}
