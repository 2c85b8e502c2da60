/*
 * Factory contract that produces a new IImageNormalizer without arguments.
 */
namespace QUARONEX.LibGo.Processing;

public interface IImageNormalizerFactory
{
	IImageNormalizer Create();
}
