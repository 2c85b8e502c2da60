using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
	/// <summary>
	/// Turns the file filters of path properties into file dialog filters: the placeholder
	/// <see cref="FileFilterConstants.Raster"/> stands for the raster formats (for saving only the
	/// default output format).
	/// </summary>
	public static class FileFilterHelper
	{
		public static string GetFileFilter(string filter, bool forSaving)
		{
			if (string.IsNullOrEmpty(filter))
				return filter;
			string raster = forSaving
				? "Raster (*" + RasterCreator.DEFAULT_FILE_EXTENSION + ")|*" + RasterCreator.DEFAULT_FILE_EXTENSION
				: "Raster (" + RasterCreator.DEFAULT_SEARCH_EXTENSIONS + ")|" + RasterCreator.DEFAULT_SEARCH_EXTENSIONS;
			return filter.Replace(FileFilterConstants.Raster, raster);
		}
	}
}
