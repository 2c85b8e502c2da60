/*
 * Builds a correlation extent from one feature row by reading its attributes, finding the raster
 * file, opening it and keeping a copy together with the feature's polygon transformed by the given
 * coordinate transform. The extent owns that copy and releases it in Dispose.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibGo.Processing.Correlator
{
    using System;
    using System.IO;
    using CoordinateSystems;
    using Vector;

    public sealed class CorrelExtent : IDisposable
	{
		public readonly DMultiPolygon polygon;
		public readonly EventualRaster raster;
		public readonly string uniqueN;
		public readonly string excluder;
		public readonly double res;
		public readonly double orgres;
		public readonly int band;
		public readonly int status;

		public CorrelExtent(DMultiPolygon polygon, EventualRaster raster, string uniqueN, string excluder,
			double res, double orgres, int band, int status)
		{
			this.polygon = polygon;
			// The copy lets Create dispose its temporary raster when the using block ends, while
			// this instance keeps its own raster until Dispose.
			this.raster = raster.CreateCopy();
			this.uniqueN = uniqueN;
			this.excluder = excluder;
			this.res = res;
			this.orgres = orgres;
			this.band = band;
			this.status = status;
		}

		public void Dispose()
		{
			raster.Dispose();
		}

		public static CorrelExtent Create(FeatureRow feature, ICoordTransform coordTransform, CorrelatorProject correlatorProject)
		{
			int status = (int)feature["status"];
			string path = (string)feature["path"];
			if (!File.Exists(path))
			{
				// Runs only when the stored path is missing. Status below 2 picks the master
				// folder and any other picks the slave folder, so status 3 with file "a.tif"
				// resolves to the slave folder plus "a.tif".
				path = PathEx.Combine(status < 2 ? correlatorProject.masterFolder : correlatorProject.slaveFolder, (string)feature["file"]);
			}
			using (EventualRaster er = new EventualRaster(path))
			{
				// A geometry that is not a DMultiPolygon yields a null polygon, and a non-string
				// excluder becomes null. The other casts throw on mismatched types.
				return new CorrelExtent(
					(feature.Geometry as DMultiPolygon)?.CreateTransformedMultiPolygon(coordTransform),
					er,
					(string)feature["uniqueN"],
					feature["excluder"] as string,
					(double)feature["res"],
					(double)feature["orgres"],
					(int)feature["band"],
					status);
			}
		}
	}
}
