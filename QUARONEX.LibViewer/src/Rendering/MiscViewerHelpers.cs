/*
 * Formats a map position as display text in the chosen coordinate format, first reprojecting to
 * the point's geographic system or to a custom reference where needed. Degree-minute and
 * degree-minute-second strings are built from decimal degrees, with rounding carried into the
 * larger units. Any exception while formatting is logged as a warning and returns null.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Rendering
{
	/// <summary>
	/// Miscellaneous viewer/rendering related helper methods.
	/// </summary>
	public static class MiscViewerHelpers
	{
		/// <summary>
		/// Gets a string (intended for display) of the specified map coordinates.
		/// </summary>
		/// <param name="mapPos">The map coordinates.</param>
		/// <param name="coordinateDisplayFormat">The coordinate display format.</param>
		/// <param name="customSpatRef">The custom spatial reference system to be used when the coordinate display format is set to Custom.</param>
		/// <returns></returns>
		public static string? GetCoordinateString(DPoint mapPos, CoordinateDisplayFormat coordinateDisplayFormat, ISpatRef? customSpatRef)
		{
			try
			{
			// && binds tighter than ||, so this branch runs for a point with no reference in any
			// format, or for MapUnit on a non-geographic reference. The unit label is the m
			// resource unless the reference's linear unit factor differs from 1.
			if (mapPos.SpatRef == null || !mapPos.SpatRef.IsGeographic() && coordinateDisplayFormat == CoordinateDisplayFormat.MapUnit)
			{
				string u = ResLibGoStrings.m;
				if (mapPos.SpatRef != null && mapPos.SpatRef.GetLinearUnits() != 1.0)
					u = mapPos.SpatRef.GetLinearUnitsName();
				const string decimalFormat = "0.0#";
				return $"{mapPos.X.ToString(decimalFormat)}{u}  {mapPos.Y.ToString(decimalFormat)}{u}";
			}
			else if (coordinateDisplayFormat == CoordinateDisplayFormat.DecimalDegree || coordinateDisplayFormat == CoordinateDisplayFormat.MapUnit)
			{
				// The point has a reference here, and MapUnit only arrives for geographic
				// references, so it is shown in decimal degrees. Projected points are moved to
				// their own geographic system, and the hemisphere letter carries the sign.
				if (!mapPos.SpatRef.IsGeographic())
				{
					var t = mapPos.SpatRef.GetReprojectionTransform(mapPos.SpatRef.GetGcs());
					mapPos = mapPos.CreateTransformedPoint(t);
					t.Dispose();
				}
				const string decimalFormat = "0.0######";
				double lon = Math.Abs(mapPos.X), lat = Math.Abs(mapPos.Y);
				string lonHem = mapPos.X < 0 ? ResLibViewerStrings.AbbrWest : ResLibViewerStrings.AbbrEast;
				string latHem = mapPos.Y < 0 ? ResLibViewerStrings.AbbrSouth : ResLibViewerStrings.AbbrNorth;
				return $"{lon.ToString(decimalFormat)}°{lonHem}  {lat.ToString(decimalFormat)}°{latHem}";
			}
			else if (coordinateDisplayFormat == CoordinateDisplayFormat.DegreeMinute)
			{
				if (!mapPos.SpatRef.IsGeographic())
				{
					var t = mapPos.SpatRef.GetReprojectionTransform(mapPos.SpatRef.GetGcs());
					mapPos = mapPos.CreateTransformedPoint(t);
					t.Dispose();
				}
				string lonHem = mapPos.X < 0 ? ResLibViewerStrings.AbbrWest : ResLibViewerStrings.AbbrEast;
				string latHem = mapPos.Y < 0 ? ResLibViewerStrings.AbbrSouth : ResLibViewerStrings.AbbrNorth;
				return GetDm(mapPos.X, 3, lonHem) + "  " + GetDm(mapPos.Y, 3, latHem);
			}
			else if (coordinateDisplayFormat == CoordinateDisplayFormat.DegreeMinuteSecond)
			{
				if (!mapPos.SpatRef.IsGeographic())
				{
					var t = mapPos.SpatRef.GetReprojectionTransform(mapPos.SpatRef.GetGcs());
					mapPos = mapPos.CreateTransformedPoint(t);
					t.Dispose();
				}
				string lonHem = mapPos.X < 0 ? ResLibViewerStrings.AbbrWest : ResLibViewerStrings.AbbrEast;
				string latHem = mapPos.Y < 0 ? ResLibViewerStrings.AbbrSouth : ResLibViewerStrings.AbbrNorth;
				return GetDms(mapPos.X, 3, lonHem) + "  " + GetDms(mapPos.Y, 3, latHem);
			}
			else if (coordinateDisplayFormat == CoordinateDisplayFormat.MGRS)
			{
				// If MGRS conversion or decoding fails, the code falls through to the raw X Y
				// string below.
				if (MgrsConverter.TryConvertToMgrs(mapPos, 5, out string mgrsString) && MgrsConverter.TryDecodeMgrsString(mgrsString, out string gzd, out string gsid, out string easting, out string northing))
					return $"{gzd}{gsid} {easting} {northing}";
			}
			else if (coordinateDisplayFormat == CoordinateDisplayFormat.Custom)
			{
				// A failing transform returns an empty string, not null. With no transform the
				// point keeps its own coordinates.
				var t = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(mapPos.SpatRef, customSpatRef);
				if (t != null)
				{
					try 
					{
						mapPos = mapPos.CreateTransformedPoint(t);
					}
				catch 
					{
						return "";
					}
					finally
					{
						t.Dispose();
					}
				}
				if (customSpatRef != null && customSpatRef.IsGeographic())
				{
					const string decimalFormat = "0.0######";
					double lon = Math.Abs(mapPos.X), lat = Math.Abs(mapPos.Y);
					string lonHem = mapPos.X < 0 ? ResLibViewerStrings.AbbrWest : ResLibViewerStrings.AbbrEast;
					string latHem = mapPos.Y < 0 ? ResLibViewerStrings.AbbrSouth : ResLibViewerStrings.AbbrNorth;
					return $"{lon.ToString(decimalFormat)}°{lonHem}  {lat.ToString(decimalFormat)}°{latHem}";
				}
				else
				{
					// The unit name is read from the point's reference after any transform, and
					// only when the custom reference's unit factor is not 1.
					string u = ResLibGoStrings.m;
					if (customSpatRef != null && customSpatRef.GetLinearUnits() != 1.0)
						u = mapPos.SpatRef!.GetLinearUnitsName();
					const string decimalFormat = "0.0#";
					return $"{mapPos.X.ToString(decimalFormat)}{u}  {mapPos.Y.ToString(decimalFormat)}{u}";
				}
			}
			// Reached when MGRS formatting fails or the format is none of those above.
			return $"{mapPos.X}  {mapPos.Y}";
		}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex);
				return null;
			}
		}

		/// <summary>
		/// Splits |dd| into degrees, minutes and seconds, rounds the seconds, then rebuilds the
		/// total in seconds so that rounding up carries over. Example: 10.9999999 with 3 decimals
		/// gives d=10, m=59 and s≈59.99964, which rounds to 60; the total of 39600 s gives
		/// 11°00'00". The sign is dropped and shown only through hem.
		/// </summary>
		public static string GetDms(double dd, int decimals, string hem)
		{
			string format = "00." + new string('#', decimals);
			int d = (int)Math.Abs(dd);
			int m = (int)((Math.Abs(dd) - d) * 60);
			double s = (Math.Abs(dd) - d - m / 60.0) * 3600;
			double tmp = d * 3600 + m * 60 + Math.Round(s, decimals);
			m = (int)tmp / 60;
			s = tmp - m * 60;
			d = m / 60;
			m = m - d * 60;
			return $"{d}°{m.ToString(format)}'{s.ToString(format)}\"{hem}";
		}

		/// <summary>
		/// Uses the same carry in minutes. Example: 5.99999999 with 3 decimals gives m≈59.9999994,
		/// which rounds to 60; tmp=360 then gives d=6, m=0, printed as 6°00'.
		/// </summary>
		public static string GetDm(double dd, int decimals, string hem)
		{
			string format = "00." + new string('#', decimals);
			int d = (int)Math.Abs(dd);
			double m = (Math.Abs(dd) - d) * 60;
			double tmp = d * 60 + Math.Round(m, decimals);
			d = (int)tmp / 60;
			m = tmp - d * 60;
			return $"{d}°{m.ToString(format)}'{hem}";
		}
	}
}
