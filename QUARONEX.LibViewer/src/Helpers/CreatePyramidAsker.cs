/*
 * Answers whether a pyramid should be built for a raster. Small rasters are skipped without
 * asking; larger ones get a dialog, and a Yes returns the options chosen there. It also opens a
 * progress scope for the build, unless it was constructed without one.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using Microsoft.Extensions.Logging;
using System;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers
{
	public class CreatePyramidAsker : IAskToCreatePyramid
	{
		private readonly bool createProcessInfo;
		private readonly int minSize;

		/// <summary>
		/// With the default minSize of 3602, a raster must reach that size in width or height
		/// before the user is asked.
		/// </summary>
		public CreatePyramidAsker(bool createProcessInfo = true, int minSize = 3602)
		{
			this.createProcessInfo = createProcessInfo;
			this.minSize = minSize;
		}
		public bool AskToCreatePyramid(string name, RasterInformation rasterInfo, bool isIndexed, out PyramidOptions pyramidOptions)
		{
			// Both sides must be below minSize to skip. For example, 2000x3000 returns false with
			// no dialog, while 4000x100 still shows the dialog. A null rasterInfo always shows it.
			if (rasterInfo != null && rasterInfo.Width < minSize && rasterInfo.Height < minSize)
			{
				pyramidOptions = null;
				return false;
			}
			var form = new AskCreatePyramidForm(
				name, rasterInfo, isIndexed, null, false);
			if (form.ShowDialogEx() == DialogResult.Yes)
			{
				pyramidOptions = form.PyramidOptions;
				return true;
			}
			else
			{
				pyramidOptions = null;
				return false;
			}
		}

		/// <summary>
		/// Without a progress dialog it returns a null disposable, so callers should dispose
		/// through a using statement, which accepts null.
		/// </summary>
		public IDisposable CreateProcessInfo(out ProcessInfo processInfo)
		{
			if (createProcessInfo)
				return ProcessInfo.Create(
					out processInfo, ResLibGoStrings.Creating_Pyramid, true);
			else
			{
				processInfo = ProcessInfo.NoDialog;
				return null;
			}
		}
	}
}
