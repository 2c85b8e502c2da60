/*
 * Builds GDAL progress callbacks that are bound to a process's info, an optional progress bar and
 * a flag for showing GDAL messages. Instances are only made through Create, and the reporting
 * itself is done by the instance's callback method.
 */
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public sealed partial class GDALProgress
	{
		private readonly ProcessInfo processInfo;
		private readonly IProgressBar progressBar;
		private readonly bool showGdalMessages;

		public static Gdal.GDALProgressFuncDelegate Create(ProcessInfo processInfo, IProgressBar progressBar, bool showGdalMessages)
		{
			// A progress bar that is absent and a process that cannot be canceled leave nothing
			// for a callback to do. In that case null is returned and GDAL runs without a
			// callback.
			if (progressBar == null && !processInfo.CanBeCanceled)
				return null;

			return new Gdal.GDALProgressFuncDelegate(new GDALProgress(processInfo, progressBar, showGdalMessages).GDALProgressFuncDelegate);
		}

		private GDALProgress(ProcessInfo processInfo, IProgressBar progressBar, bool showGdalMessages)
		{
			this.processInfo = processInfo;
			this.progressBar = progressBar;
			this.showGdalMessages = showGdalMessages;
		}
	}
}
