/*
 * Carries a colour ramp, a raster statistics provider and a band mapping for a property; the
 * fields are public and set after construction, not through the constructor.
 */
using System;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RasterTransferFunctionsAttribute : Attribute
    {
        public QUARONEX.LibGo.Drawing.ColorRamp ColorRamp;
        public QUARONEX.LibGo.Data.Raster.IRasterStatsProvider Stats;
        public Int32[] BandMapping;

        public RasterTransferFunctionsAttribute()
        { }
    }
}
