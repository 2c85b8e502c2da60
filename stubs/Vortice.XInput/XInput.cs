// Stand-in for Vortice.XInput: no game pad driver is available, so every slot reports no controller (GetState returns false).
namespace Vortice.XInput;

[Flags]
public enum GamepadButtons : ushort
{
    None = 0,
    DPadUp = 0x0001,
    DPadDown = 0x0002,
    DPadLeft = 0x0004,
    DPadRight = 0x0008,
    Start = 0x0010,
    Back = 0x0020,
    LeftThumb = 0x0040,
    RightThumb = 0x0080,
    LeftShoulder = 0x0100,
    RightShoulder = 0x0200,
    A = 0x1000,
    B = 0x2000,
    X = 0x4000,
    Y = 0x8000,
}

public struct Gamepad
{
    public GamepadButtons Buttons;
    public byte LeftTrigger;
    public byte RightTrigger;
    public short LeftThumbX;
    public short LeftThumbY;
    public short RightThumbX;
    public short RightThumbY;
}

public struct State
{
    public uint PacketNumber;
    public Gamepad Gamepad;
}

public static class XInput
{
    public static bool GetState(int userIndex, out State state)
    {
        // state is zeroed on every call, so PacketNumber stays 0, where XInput advances it
        // whenever a connected pad's input changes.
        state = default;
        return false;
    }
}

/// <summary>One controller slot (0..3).</summary>
public sealed class Controller
{
    private readonly int userIndex;

    public Controller(int userIndex)
    {
        this.userIndex = userIndex;
    }

    public bool GetState(out State state) => XInput.GetState(userIndex, out state);
}
