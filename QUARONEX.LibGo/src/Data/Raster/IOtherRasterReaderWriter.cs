/*
 * Raster reader-writer of another kind, tagged with its reader type, that fills a target block for
 * one band index with a no-data flag.
 */
#nullable enable


using System.Numerics;


namespace QUARONEX.LibGo.Data.Raster;

public interface IOtherRasterReaderWriter<TPixelType> : IRasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
	OtherRasterReaderType OtherRasterReaderType {
		get;
	} 

	void FillBlock(int bandIndex, bool insertNoData, BlockPixels<TPixelType> targetBlock);
}
