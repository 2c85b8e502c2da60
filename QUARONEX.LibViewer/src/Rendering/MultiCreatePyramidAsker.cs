/*
 * Answers pyramid-creation requests for several rasters by showing a dialog until the user chooses
 * apply-to-all, then reuses that answer and its options. Rasters smaller than minSize in both
 * width and height are skipped without asking. Once the cancellation created here is cancelled,
 * further apply-to-all requests return false.
 */
using System;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.Rendering
{
	public class MultiCreatePyramidAsker : IAskToCreatePyramid
	{
		private readonly bool createProcessInfo;
		private readonly int minSize;
		private bool? applyToAll = null;
		private PyramidOptions? pyramidOptions;
		private CancellationValue? cancellation;

		public MultiCreatePyramidAsker(bool createProcessInfo = true, int minSize = 3602)
		{
			this.createProcessInfo = createProcessInfo;
			this.minSize = minSize;
		}

		public bool AskToCreatePyramid(string name, RasterInformation rasterInfo, bool isIndexed, out PyramidOptions? pyramidOptions)
		{
			// A null rasterInfo skips this size test and goes on to ask.
			if (rasterInfo != null && rasterInfo.Width < this.minSize && rasterInfo.Height < this.minSize)
			{
				pyramidOptions = null;
				return false;
			}

			if (this.applyToAll != null)
			{
				if (this.cancellation != null && this.cancellation.Canceled)
				{
					pyramidOptions = null;
					return false;
				}
				pyramidOptions = this.pyramidOptions;
				return this.applyToAll.Value;
			}

			// The previous options prefill the dialog. A "no" also stores ApplyToAll, so declining
			// with apply-to-all declines every later raster.
			var form = new AskCreatePyramidForm(name, rasterInfo, isIndexed, this.pyramidOptions, true);

			if (form.ShowDialogEx() == System.Windows.Forms.DialogResult.Yes)
			{
				this.applyToAll = form.ApplyToAll;
				pyramidOptions = this.pyramidOptions = form.PyramidOptions;
				return true;
			}
			else
			{
				this.applyToAll = form.ApplyToAll;
				pyramidOptions = this.pyramidOptions;
				return false;
			}
		}

		public IDisposable? CreateProcessInfo(out ProcessInfo processInfo)
		{
			if (this.createProcessInfo)
			{
				this.cancellation = CancellationValue.CreateAllowed();
				return ProcessInfo.Create(out processInfo, ResLibGoStrings.Creating_Pyramid, this.cancellation);
			}
			else
			{
				processInfo = ProcessInfo.NoDialog;
				return null;
			}
		}
	}
}
