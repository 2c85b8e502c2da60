// Stand-in for Silk.NET.OpenXR: no OpenXR loader or runtime is available here, so XR.CreateInstance reports ErrorRuntimeUnavailable; only the calls the 3D viewer makes are declared.
namespace Silk.NET.OpenXR;

public enum Result
{
    Success = 0,
    ErrorValidationFailure = -1,
    ErrorRuntimeFailure = -2,
    ErrorInitializationFailed = -6,
    ErrorFunctionUnsupported = -7,
    ErrorFormFactorUnavailable = -35,
    ErrorRuntimeUnavailable = -51,
}

public enum StructureType
{
    Unknown = 0,
    InstanceCreateInfo = 3,
    SystemGetInfo = 4,
    ControllerModelKeyStateMsft = 1000055000,
    ControllerModelNodePropertiesMsft = 1000055001,
    ControllerModelPropertiesMsft = 1000055002,
    ControllerModelNodeStateMsft = 1000055003,
    ControllerModelStateMsft = 1000055004,
}

public enum FormFactor
{
    HeadMountedDisplay = 1,
    HandheldDisplay = 2,
}

public struct Instance
{
    public ulong Handle;
}

public struct Session
{
    public ulong Handle;
}

public struct Quaternionf
{
    public float X, Y, Z, W;
}

public struct Vector3f
{
    public float X, Y, Z;
}

public struct Posef
{
    public Quaternionf Orientation;
    public Vector3f Position;
}

public unsafe struct ApplicationInfo
{
    public fixed byte ApplicationName[128];
    public uint ApplicationVersion;
    public fixed byte EngineName[128];
    public uint EngineVersion;
    public ulong ApiVersion;
}

public unsafe struct InstanceCreateInfo
{
    public StructureType Type;
    public void* Next;
    public ulong CreateFlags;
    public ApplicationInfo ApplicationInfo;
    public uint EnabledApiLayerCount;
    public byte** EnabledApiLayerNames;
    public uint EnabledExtensionCount;
    public byte** EnabledExtensionNames;
}

public unsafe struct SystemGetInfo
{
    public StructureType Type;
    public void* Next;
    public FormFactor FormFactor;
}

public unsafe struct ControllerModelKeyStateMSFT
{
    public StructureType Type;
    public void* Next;
    public ulong ModelKey;
}

public unsafe struct ControllerModelNodePropertiesMSFT
{
    public StructureType Type;
    public void* Next;
    public fixed byte ParentNodeName[64];
    public fixed byte NodeName[64];
}

public unsafe struct ControllerModelPropertiesMSFT
{
    public StructureType Type;
    public void* Next;
    public uint NodeCapacityInput;
    public uint NodeCountOutput;
    public ControllerModelNodePropertiesMSFT* NodeProperties;
}

public unsafe struct ControllerModelNodeStateMSFT
{
    public StructureType Type;
    public void* Next;
    public Posef NodePose;
}

/// <summary>The OpenXR API; without a runtime no instance can be created.</summary>
public sealed class XR : IDisposable
{
    private XR()
    {
    }

    public static XR GetApi() => new XR();

    /// <summary>
    /// Leaves instance as the caller passed it. The real binding writes the new instance handle
    /// there on success.
    /// </summary>
    public Result CreateInstance(ref InstanceCreateInfo createInfo, ref Instance instance) => Result.ErrorRuntimeUnavailable;

    public Result GetSystem(Instance instance, ref SystemGetInfo getInfo, ref ulong systemId) => Result.ErrorRuntimeUnavailable;

    /// <summary>
    /// Reports Success without doing anything, since no instance can exist here.
    /// </summary>
    public Result DestroyInstance(Instance instance) => Result.Success;

    public void Dispose()
    {
    }
}
