/*
 * Holds five polygon-shaping numbers for a region-growing polygon export and shows them in a
 * property grid. GetPropBag builds a PropBag on its first call and caches it, so later calls
 * return the same bag while the field stays set; both edit callbacks do nothing.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System;
using System.ComponentModel;

namespace QUARONEX.LibViewer.Forms
{
    public class SeedAndGrowExportSettings : IProperties
    {
        /// <summary>
        /// Stays null until the first GetPropBag call fills it.
        /// </summary>
        protected PropBag propBag = null;

        [PropGrid]
        [Category("Polygons")]
        public double GeneralizeFactor { get; set; }
        [PropGrid]
        [Category("Polygons")]
        public double ShrinkFactor { get; set; }
        [PropGrid]
        [Category("Polygons")]
        public double BufferFactor { get; set; }
        [PropGrid]
        [Category("Polygons")]
        public double MinPolyFactor { get; set; }
        [PropGrid]
        [Category("Polygons")]
        public double MinHoleFactor { get; set; }

        public PropBag GetPropBag()
        {
            if (propBag == null)
            {
                propBag = new PropBag();
                // The PropGrid attribute filter restricts the bag to the marked polygon settings.
                propBag.addProperties(this, null, new Attribute[] { new PropGridAttribute() }, false, false);
                propBag.Localize(SimpleRegionGrowingPolygonExtractor.Localization);
            }
            return propBag;
        }

        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
        }

        /// <summary>
        /// Virtual, unlike PropValueEdited, so only this pre-edit hook can be overridden.
        /// </summary>
        public virtual void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }
    }
}
