using System;
using System.Globalization;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// A zoom of the layout page in percent (100 shows the page at its printed size on the
	/// screen), as the page scale box lists it; the percent counterpart of <see cref="Rendering.MapScale" />.
	/// </summary>
	public class PageScale : IComparable<PageScale>
	{
		/// <summary>
		/// The zoom in percent.
		/// </summary>
		public readonly int Scale;

		/// <summary>
		/// Indicates whether this zoom was entered by the user rather than offered by default.
		/// </summary>
		public readonly bool IsCustomScale;

		public PageScale(int scale, bool isCustomScale)
		{
			this.Scale = scale;
			this.IsCustomScale = isCustomScale;
		}

		/// <inheritdoc/>
		public int CompareTo(PageScale other)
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
			return scale.ToString(CultureInfo.CurrentUICulture) + " %";
		}

		/// <summary>
		/// Accepts "150 %", "150%" or "150".
		/// </summary>
		public static int Parse(string str)
		{
			return int.Parse(str.Replace("%", "").Trim(), NumberStyles.Integer, CultureInfo.CurrentUICulture);
		}
	}
}
