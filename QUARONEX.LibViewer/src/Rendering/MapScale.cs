using System;
using System.Globalization;
using System.Threading;

namespace QUARONEX.LibViewer.Rendering
{
	/// <summary>
	/// Represents a map scale and provides functionality to derive the text representation
	/// of the scale to be displayed.
	/// </summary>
	public class MapScale : IComparable<MapScale>
	{
		/// <summary>
		/// The map scale.
		/// </summary>
		public readonly int Scale;
		
		/// <summary>
		/// Indicates wether this map scale is a user defined custom scale or not.
		/// </summary>
		public readonly bool IsCustomScale;

		/// <summary>
		/// One format per thread, because it is cloned from that thread's UI culture.
		/// </summary>
		[ThreadStatic]
		private static NumberFormatInfo? numberFormat;

		private static void initNumberFormat()
		{
			numberFormat = Thread.CurrentThread.CurrentUICulture.NumberFormat;
			numberFormat = (NumberFormatInfo)numberFormat.Clone();
			// Cultures without a group separator get a space so large scales stay readable, e.g.
			// 25000 gives "1 : 25 000".
			if (string.IsNullOrEmpty(numberFormat.NumberGroupSeparator))
				numberFormat.NumberGroupSeparator = " ";
			numberFormat.NumberDecimalDigits = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MapScale" /> class.
		/// </summary>
		/// <param name="scale">The map scale.</param>
		/// <param name="isCustomScale">Indicates wether this map scale is a user defined custom scale or not.</param>
		public MapScale(int scale, bool isCustomScale)
		{
			this.Scale = scale;
			this.IsCustomScale = isCustomScale;
		}

		/// <inheritdoc/>
		public int CompareTo(MapScale other)
		{
			return this.Scale.CompareTo(other.Scale);
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return ScaleToString(this.Scale);
		}

		public static string ScaleToString(int scale)
		{
			if (numberFormat == null)
				initNumberFormat();

			return "1 : " + scale.ToString("N", numberFormat);
		}

		/// <summary>
		/// Accepts "1:25 000" or "25000"; spaces are removed first so "1 : 25 000" also reduces to
		/// "25000".
		/// </summary>
		public static int Parse(string str)
		{
			if (numberFormat == null)
				initNumberFormat();

			return int.Parse(str.Replace(" ", "").Replace("1:", ""), NumberStyles.Number, numberFormat);
		}
	}
}
