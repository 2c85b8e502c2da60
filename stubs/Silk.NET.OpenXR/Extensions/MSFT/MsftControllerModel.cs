// Stand-in for Silk.NET.OpenXR.Extensions.MSFT's XR_MSFT_controller_model binding: never created here (no OpenXR instance exists); every call reports ErrorFunctionUnsupported.
namespace Silk.NET.OpenXR.Extensions.MSFT;

public sealed unsafe class MsftControllerModel
{
    private MsftControllerModel()
    {
    }

    public Result GetControllerModelKeyMsft(Session session, ulong topLevelUserPath, ControllerModelKeyStateMSFT* controllerModelKeyState) => Result.ErrorFunctionUnsupported;

    /// <summary>
    /// Leaves bufferCountOutput unchanged, whereas the runtime writes the model's byte count into
    /// it.
    /// </summary>
    public Result LoadControllerModelMsft(Session session, ulong modelKey, uint bufferCapacityInput, ref uint bufferCountOutput, byte* buffer) => Result.ErrorFunctionUnsupported;

    public Result LoadControllerModelMsft(Session session, ulong modelKey, uint* bufferCountOutput, Span<byte> buffer) => Result.ErrorFunctionUnsupported;

    public Result GetControllerModelPropertiesMsft(Session session, ulong modelKey, ref ControllerModelPropertiesMSFT properties) => Result.ErrorFunctionUnsupported;
}
