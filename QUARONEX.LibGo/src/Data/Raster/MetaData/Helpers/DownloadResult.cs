/*
 * Pairs the source URL string of a download with the folder it was placed in; ToString returns the
 * URL.
 */
namespace QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

public class DownloadResult
{
	public DownloadResult(string url, string dir)
	{
		Url = url;
		Directory = dir;
	}

	public string Url { get; }
	public string Directory { get; }

	public override string ToString()
	{
		return Url;
	}
}
