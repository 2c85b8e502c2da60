/*
 * Declares an internal item with an editable custom stretch and its transfer functions, and a
 * histogram form that exposes its window and its extent navigation commands.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibViewer.MapCommands;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.HistogramViewer {
	interface ICustomStretchableItem {
		void ShowCustomStretchEditor();
		RasterTransferFunctions StretchFunctions { get; }
	}

	public interface IHistogramViewerForm {
		System.Windows.Forms.Form Form { get; }
		LastExtentCommand LastExtentCommand { get; }
		NextExtentCommand NextExtentCommand { get; }
		ZoomToFullExtentCommand ZoomToFullExtentCommand { get; }
	}
}
