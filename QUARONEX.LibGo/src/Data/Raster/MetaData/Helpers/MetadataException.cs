/*
 * Exception for metadata loading and download failures that carries an ErrorType, the affected
 * file name and the local time it was created. RasterFile is never null: constructors called
 * without a file name, or given null, store an empty string.
 */
using System;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

public class MetadataException : Exception
{
	public MetadataException(string message, ErrorType errorType) : base(message)
	{
		ErrorType = errorType;
		RasterFile = string.Empty;
	}
		
	public MetadataException(string message, string filename, ErrorType errorType) : base(message)
	{
		ErrorType = errorType;
		RasterFile = filename ?? string.Empty;
	}

	public MetadataException(string message, ErrorType errorType, Exception innerException) : base(message, innerException)
	{
		ErrorType = errorType;
		RasterFile = string.Empty;
	}
		
	public MetadataException(string message, string filename, ErrorType errorType, Exception innerException) : base(message, innerException)
	{
		ErrorType = errorType;
		RasterFile = filename ?? string.Empty;
	}

	public ErrorType ErrorType { get; }
	public string RasterFile { get; }
	public DateTime Timestamp { get; } = DateTime.Now;
}
