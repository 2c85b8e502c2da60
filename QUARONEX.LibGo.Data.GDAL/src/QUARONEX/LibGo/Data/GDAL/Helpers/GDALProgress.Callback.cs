using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public sealed partial class GDALProgress
	{
		public static Gdal.GDALProgressFuncDelegate Create(ProcessInfo processInfo, IProgressBar progressBar)
			=> Create(processInfo, progressBar, false);

		/// <summary>
		/// The callback GDAL calls with the fraction done (0..1): it moves the progress bar, shows
		/// GDAL's message as status when asked to, and returns 0 (stop) once the process is
		/// canceled, which GDAL reports as "User terminated".
		/// </summary>
		private int GDALProgressFuncDelegate(double complete, IntPtr message, IntPtr data)
		{
			if (progressBar != null)
			{
				progressBar.SetProgress(complete);
				if (showGdalMessages && message != IntPtr.Zero)
				{
					var text = Marshal.PtrToStringUTF8(message);
					if (!string.IsNullOrEmpty(text))
						progressBar.SetStatus(text);
				}
			}
			return processInfo.Canceled ? 0 : 1;
		}
	}
}
