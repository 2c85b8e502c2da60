/*
 * Maps correlation results (CorrelInfo) to and from a point feature table with a fixed column
 * layout. CreateEmptyPointShape defines the columns, and WriteVal fills one row per result inside
 * the caller's edit scope. CreatePointShape combines both into a new file, and GetCorrelInfo reads
 * a row back into a CorrelInfo. WriteVal and GetCorrelInfo use the same column names and value
 * types, so a column renamed or retyped in one place must change in the schema and in both
 * methods.
 */
using System.Collections.Generic;
using System.Data;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
	public static class PointCreator4
	{
		/// <summary>
		/// Deletes any existing file at the path first, so calling this discards earlier points.
		/// </summary>
		public static FeatureTable CreateEmptyPointShape(string file, ISpatRef pSpatialReference)
		{
            FileHelpers.DeleteShapeFile(file);
            var newFields = new List<DataColumn>();
            // The three index columns are int, matching the (int) unboxing in GetCorrelInfo;
            // changing the type here or there alone makes reads throw.
            newFields.Add(DataTableHelpers.CreateColumn("PointIx", typeof(int), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("MultiPIx", typeof(int), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("SectorIx", typeof(int), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("master", typeof(string), null, false, 254));
            newFields.Add(DataTableHelpers.CreateColumn("m_fileX", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("m_fileY", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("m_mapX", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("m_mapY", typeof(double), null, false));
            // Bands are stored as double although CorrelInfo holds them as int, so band 2 is
            // written as 2.0 and read back through (int)(double).
            newFields.Add(DataTableHelpers.CreateColumn("m_band", typeof(double), null, false));
            // m_value and s_value may stay null when pixel values are not written, which is why
            // GetCorrelInfo checks them for null.
            newFields.Add(DataTableHelpers.CreateColumn("m_value", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("slave", typeof(string), null, false, 254));
            newFields.Add(DataTableHelpers.CreateColumn("s_fileX", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("s_fileY", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("s_mapX", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("s_mapY", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("s_band", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("s_value", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("xShift", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("yShift", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("residual", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("shiftdif", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("corrCoef", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("stddev", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("centrX", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("centrY", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("RMSEr", typeof(double), null, false));
			newFields.Add(DataTableHelpers.CreateColumn("meanCC", typeof(double), null, false));
            newFields.Add(DataTableHelpers.CreateColumn("m_uniqueN", typeof(string), null, false, 254));
            newFields.Add(DataTableHelpers.CreateColumn("s_uniqueN", typeof(string), null, false, 254));
			newFields.Add(DataTableHelpers.CreateColumn("optAllocV", typeof(double), null, false));
			newFields.Add(DataTableHelpers.CreateColumn("deltaH", typeof(double), null, false));
			newFields.Add(DataTableHelpers.CreateColumn("ellipH", typeof(double), null, false));
			// The spatial reference is passed for both the source and destination references;
			// GetCorrelInfo later uses SrcSpatRef for the slave map point.
			return FeatureTableLoader.CreateLoader(file).CreateNew(GeometryType.Point, false, newFields, pSpatialReference, pSpatialReference);
		}

		public static FeatureTable CreatePointShape(List<CorrelInfo> correlInfos, string file, ISpatRef pSpatialReference, bool writePixelValue)
		{
			// The edit scope is closed before disposal so rows are committed, then the file is
			// reopened to return a readable table.
			var pCursor = CreateEmptyPointShape(file, pSpatialReference);
			using (FeatureTableEditHelpers.Edit(pCursor))
			{
				foreach (var correlInfo in correlInfos)
				{
					// Each result becomes one row in list order; an empty list gives a file that
					// holds only the schema.
					WriteVal(pCursor, correlInfo, writePixelValue);
				}
			}
			// The table used for writing is disposed here, and the caller receives a new table
			// opened from the same path.
			pCursor.Dispose();

            return FeatureTableHelpers.OpenFeatureTableLoader(file).OpenExisting(ProcessInfo.NoDialog);
		}

        /// <summary>
        /// The point geometry is the slave map coordinate, not the master's.
        /// </summary>
        public static FeatureRow WriteVal(FeatureTable points, CorrelInfo correlInfo, bool writePixelValue)
		{
			// Both callers shown call this inside an edit scope of the table, since the new row is
			// attached at once.
			FeatureRow row = points.CreateAndAttachNewFeature();
			row.Geometry = correlInfo.slaveMapCoord;
			row["master"] = correlInfo.master;
			row["slave"] = correlInfo.slave;
			row["m_fileX"] = correlInfo.masterFileCoord.X;
			row["m_fileY"] = correlInfo.masterFileCoord.Y;
			row["s_fileX"] = correlInfo.slaveFileCoord.X;
			row["s_fileY"] = correlInfo.slaveFileCoord.Y;
			row["m_mapX"] = correlInfo.masterMapCoord.X;
			row["m_mapY"] = correlInfo.masterMapCoord.Y;
			row["s_mapX"] = correlInfo.slaveMapCoord.X;
			row["s_mapY"] = correlInfo.slaveMapCoord.Y;
			// The slave height is stored in ellipH, and GetCorrelInfo reads it back into
			// slaveHeight.
			row["ellipH"] = correlInfo.slaveHeight;
            // When pixel values are not written, m_value and s_value stay unset.
            if (writePixelValue)
            {
                row["m_value"] = correlInfo.m_value;
                row["s_value"] = correlInfo.s_value;
            }
			row["stddev"] = correlInfo.stddev;
			row["xShift"] = correlInfo.xshift;
			row["yShift"] = correlInfo.yshift;
			row["residual"] = correlInfo.residual;
			// Several columns differ from their field names: centrX and centrY hold schwerpunktX
			// and schwerpunktY, corrCoef holds bestk, and shiftdif holds shiftdiff.
			row["centrX"] = correlInfo.schwerpunktX;
			row["centrY"] = correlInfo.schwerpunktY;
			row["RMSEr"] = correlInfo.RMSEr;
			row["meanCC"] = correlInfo.meanCC;
			row["shiftdif"] = correlInfo.shiftdiff;
			row["corrCoef"] = correlInfo.bestk;
			// PointIx is written as given; in MultiSectorCorrelatorApp it already carries the
			// sector offset, e.g. 3007 for sector 3, point 7.
			row["PointIx"] = correlInfo.pointIx;
			row["m_band"] = correlInfo.m_band;
			row["s_band"] = correlInfo.s_band;
			row["SectorIx"] = correlInfo.sectorIx;
			row["MultiPIx"] = correlInfo.multiPointIx;
            row["m_uniqueN"] = correlInfo.m_uniqueN;
            row["s_uniqueN"] = correlInfo.s_uniqueN;
			// optAllocV and deltaH are only filled when a correlation point is attached.
			if (correlInfo.correlPoint != null)
			{
				row["optAllocV"] = correlInfo.correlPoint.optAllocV;
				row["deltaH"] = correlInfo.correlPoint.deltaH;
            }

			// The row is returned so callers can fill further columns, as MultiSectorCorrelatorApp
			// does with jobid and projectid.
			return row;
		}

		/// <summary>
		/// Reverses WriteVal; every column except m_value and s_value must be non-null or the casts
		/// throw.
		/// </summary>
		public static CorrelInfo GetCorrelInfo(FeatureRow valFeature)
		{
			// correlPoint is not restored, so the optAllocV and deltaH values written by WriteVal
			// are not read back.
			CorrelInfo result = new CorrelInfo();

			result.master = (string)valFeature["master"];
			result.slave = (string)valFeature["slave"];
			result.masterFileCoord.X = (double)valFeature["m_fileX"];
			result.masterFileCoord.Y = (double)valFeature["m_fileY"];
			result.slaveFileCoord.X = (double)valFeature["s_fileX"];
			result.slaveFileCoord.Y = (double)valFeature["s_fileY"];
            result.masterMapCoord.X = (double)valFeature["m_mapX"];
            result.masterMapCoord.Y = (double)valFeature["m_mapY"];
            // Only the slave map point gets a full DPoint with the table's spatial reference; the
            // other coordinates are set by component.
            result.slaveMapCoord = new DPoint((double)valFeature["s_mapX"], (double)valFeature["s_mapY"], ((FeatureTable)valFeature.Table).SrcSpatRef);
            result.slaveHeight = (double)valFeature["ellipH"];
			// A null pixel value leaves the field as set by the CorrelInfo constructor.
			if (!valFeature.IsNull("m_value")) result.m_value = (double)valFeature["m_value"];
			if (!valFeature.IsNull("s_value")) result.s_value = (double)valFeature["s_value"];
			result.stddev = (double)valFeature["stddev"];
			result.xshift = (double)valFeature["xShift"];
			result.yshift = (double)valFeature["yShift"];
			result.residual = (double)valFeature["residual"];
			result.schwerpunktX = (double)valFeature["centrX"];
			result.schwerpunktY = (double)valFeature["centrY"];
			result.RMSEr = (double)valFeature["RMSEr"];
			result.meanCC = (double)valFeature["meanCC"];
			result.shiftdiff = (double)valFeature["shiftdif"];
			result.bestk = (double)valFeature["corrCoef"];
			// PointIx is read as stored, so an offset value such as 3007 is not split back into
			// its sector and point.
			result.pointIx = (int)valFeature["PointIx"];
			// m_band and s_band are written as doubles by the schema, so they are unboxed as
			// double before the conversion to int.
			result.m_band = (int)(double)valFeature["m_band"];
			result.s_band = (int)(double)valFeature["s_band"];
			result.sectorIx = (int)valFeature["SectorIx"];
            result.multiPointIx = (int)valFeature["MultiPIx"];
            result.m_uniqueN = (string)valFeature["m_uniqueN"];
            result.s_uniqueN = (string)valFeature["s_uniqueN"];

			return result;
		}
	}
}
