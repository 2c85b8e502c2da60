using System.Diagnostics;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Rendering.Printing;

/// <summary>
/// Where and how a layout is printed to file: one file (a path) or one file per page (a folder and
/// an extension), the resolution, and the map control layer that batch printing zooms or centres.
/// </summary>
public class PrintToFileSettings
{
	public string FileOrFolderPath { get; set; }
	/// <summary>With the leading dot, e.g. ".pdf".</summary>
	public string FileExtension { get; set; }
	public float Dpi { get; set; }
	public bool SinglePageFiles { get; set; }
	public MapControlLayer? ReferenceMapControlLayer { get; set; }

	/// <summary>
	/// Shows the result: the printed file, or for single page files the folder they were written to.
	/// </summary>
	public void OpenResult()
	{
		if (string.IsNullOrEmpty(FileOrFolderPath)) return;
		Process.Start(new ProcessStartInfo(FileOrFolderPath) { UseShellExecute = true });
	}
}
