/*
 * Serves as the shared base for raster reader providers. Subclasses decide which files they accept
 * and how to open or create a reader. This class builds the extent- or info-matching wrappers and
 * the default sub-dataset listing on top of IsValidFileFormat and OpenRasterReader. Priority is
 * fixed at construction.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster;

public abstract class BaseRasterReaderProvider : IRasterReaderProvider {
	public abstract void AddSupportedFileExtensions(KnownFileExtensions extensions);

	public int Priority { get; }

	protected BaseRasterReaderProvider(int priority) {
		Priority = priority;
	}

	public abstract RasterReaderType ReaderType { get; }
	public abstract bool IsValidFileFormat(string fileName);

	/// <summary>
	/// Default for providers that cannot read from a memory buffer, so callers get null rather than
	/// an exception.
	/// </summary>
	public virtual IRasterReaderWriter? OpenRasterReaderFromMemory(Memory<byte> data, string[] openOptions) {
		return null;
	}

	public abstract IRasterReaderWriter? OpenRasterReader(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid);

	/// <summary>
	/// Opens read-only only after IsValidFileFormat accepts the name, then wraps the reader so it
	/// matches the requested extent. When the name is rejected or the reader is null, the out
	/// extent is also set to null.
	/// </summary>
	public IRasterReaderWriter? OpenMatchingRasterReader(string fileName, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid, DEnvelope extent, ResamplingTypes resampleType, bool useDynamicLevelOffset, out IndexExtent? indexExtent) {
		if (IsValidFileFormat(fileName)) {
			var reader = OpenRasterReader(fileName, false, openOptions, askToCreatePyramid);
			if (reader != null)
				return RasterCreator.WrapWithMatchingReader(reader, extent, resampleType, useDynamicLevelOffset, out indexExtent);
		}
		indexExtent = null;
		return null;
	}

	public IRasterReaderWriter? OpenMatchingRasterReader(string fileName, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid, RasterInformation info, ResamplingTypes resampleType, bool useDynamicLevelOffset = false) {
		if (IsValidFileFormat(fileName)) {
			var reader = OpenRasterReader(fileName, false, openOptions, askToCreatePyramid);
			if (reader != null)
				return RasterCreator.WrapWithMatchingReader(reader, info, resampleType, null, null, useDynamicLevelOffset);
		}
		return null;
	}

	/// <summary>
	/// Default lists a single sub-dataset named after the opened reader. The reader is opened
	/// without pyramid creation and disposed before return, and null means the connection could not
	/// be opened.
	/// </summary>
	public virtual RasterSubDataset[]? GetSubDatasets(string connection, string[] openOptions) {
		using var rrw = OpenRasterReader(connection, false, openOptions, NeverCreatePyramid.Instance);
		return rrw == null ? null : [new RasterSubDataset(connection, rrw.Name, openOptions)];
	}

	public abstract IRasterReaderWriter? CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions);
}
