/*
 * Empty abstract layer between the shared pan-sharpening options and GlpSharpeningOptions; it adds
 * no members.
 */
namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

public abstract class BaseMraSharpeningOptions : BasePanSharpeningOptions
{
}
