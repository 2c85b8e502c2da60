/*
 * Polls one XInput gamepad on a background thread and turns its sticks, triggers and buttons into
 * a translation, a rotation and button bit sets. The constructor picks a connected controller and
 * starts the thread; each poll computes new values when the packet number changes and stores them
 * under a lock. When anything moved or a button changed, it queues a single StateChangedEvent on
 * the viewer control's UI thread. Dispose stops the loop and waits for the thread to end.
 */
using System;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector.Helpers;
using Vortice.XInput;

namespace QUARONEX.LibViewer.View3D.Helpers.UserInput;

public sealed class XInputController : IInputController, IDisposable {

    private readonly View3DSession session;
    private readonly short thumbAxisDeadzone;
    private readonly byte triggerDeadzone;
    private readonly double scaleThumbAxis;
    private readonly double scaleTrigger;

    private readonly Control control;
    private readonly Controller? controller;
    /// <summary>
    /// Written and read only by the polling thread; the fields below that are read by other code
    /// are updated under lockObject.
    /// </summary>
    private State tempControllerState;
    private State prevControllerState;

    private Vector3 currentTranslation;
    private EulerAngles currentRotation;
    private GamepadButtons currentButtonStates;
    private GamepadButtons currentPressedButtons;
    private GamepadButtons currentReleasedButtons;

    public event ControllerStateChangedEvent? StateChangedEvent;
    public bool StillConnected { get; private set; }
    private readonly object lockObject = new object();
    private Thread? pollingThread;
    private bool pollingActive;
    /// <summary>
    /// Keeps at most one OnStateChanged pending on the UI thread, so a slow UI is not flooded with
    /// one call per poll.
    /// </summary>
    private volatile bool stateChangedEventQueued;

    public XInputController(View3DSession session) {
        this.session = session;
        control = session.Viewer;

        // Negative configured dead zones are clamped to 0.
        thumbAxisDeadzone = Math.Max((short)0, session.Config.XInputThumbAxisDeadZone);
        triggerDeadzone = session.Config.XInputTriggerDeadZone;
        // Maps the range past the dead zone to about 0..1, e.g. deadzone 8000, raw 20384 gives
        // 12384/24768 = 0.5.
        scaleThumbAxis = 1.0 / (32768 - thumbAxisDeadzone);
        scaleTrigger = 1.0 / (255 - triggerDeadzone);

        // The loop does not break, so if several pads are connected the highest index from 0 to 3
        // is used.
        for (int i = 0; i < 4; ++i) {
            if (XInput.GetState(i, out _)) {
                controller = new Controller(i);
            }
        }

        if (controller != null) {
            prevControllerState = new();
            currentTranslation = Vector3.Zero;
            currentRotation = new EulerAngles();
            currentButtonStates = currentPressedButtons = currentReleasedButtons = 0;
            pollingActive = true;
            pollingThread = new Thread(pollState);
            pollingThread.Start();
        }
        else {
            throw new Exception("No XInput controller found.");
        }
    }

    private double getThumbAxisValue(short rawValue) =>
        rawValue > thumbAxisDeadzone
            ? (rawValue - thumbAxisDeadzone) * scaleThumbAxis
            : (rawValue < -thumbAxisDeadzone ? (rawValue + thumbAxisDeadzone) * scaleThumbAxis : 0);

    /// <summary>
    /// Takes right minus left trigger (-255..255) and applies the dead zone on both sides, e.g.
    /// deadzone 30, right 255, left 0 gives 225/225 = 1.0.
    /// </summary>
    private double getCombinedTriggerValue(int rawValue) =>
        rawValue > triggerDeadzone
            ? (rawValue - triggerDeadzone) * scaleTrigger
            : (rawValue < -triggerDeadzone ? (rawValue + triggerDeadzone) * scaleTrigger : 0);

    private void pollState() {
        while (pollingActive) {
            StillConnected = controller!.GetState(out tempControllerState);
            // An unchanged packet number means no input changed, so the poll is skipped.
            if (tempControllerState.PacketNumber != prevControllerState.PacketNumber) {
                Vector3 translation = new Vector3(
                    (float)getThumbAxisValue(tempControllerState.Gamepad.LeftThumbX),
                    (float)getCombinedTriggerValue(tempControllerState.Gamepad.RightTrigger -
                        tempControllerState.Gamepad.LeftTrigger),
                    (float)getThumbAxisValue(tempControllerState.Gamepad.LeftThumbY));
                EulerAngles rotation = new EulerAngles(0, (float)getThumbAxisValue(tempControllerState.Gamepad.RightThumbY),
                    (float)getThumbAxisValue(tempControllerState.Gamepad.RightThumbX));
                // XOR leaves set only the buttons whose state differs from the previous packet.
                GamepadButtons changedButtons = prevControllerState.Gamepad.Buttons ^
                    tempControllerState.Gamepad.Buttons;

                lock (lockObject) {
                    currentTranslation = translation;
                    currentRotation = rotation;
                    currentButtonStates = tempControllerState.Gamepad.Buttons;
                    // Pressed and released bits are OR-ed in, so edges from several polls
                    // accumulate instead of replacing each other.
                    currentPressedButtons |= changedButtons & tempControllerState.Gamepad.Buttons;
                    currentReleasedButtons |= changedButtons & prevControllerState.Gamepad.Buttons;
                }
                prevControllerState = tempControllerState;

                if (!stateChangedEventQueued && (changedButtons != 0 ||
                    translation.LengthSquared() > 0 || rotation.HasValue())) {
                    stateChangedEventQueued = true;
                    control.BeginInvoke(OnStateChanged);
                }
            }
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Runs on the UI thread; the flag is cleared before raising so a change during the handler can
    /// queue another call.
    /// </summary>
    private void OnStateChanged() {
        stateChangedEventQueued = false;
        StateChangedEvent?.Invoke(this);
    }

    public void Dispose() {
        if (pollingThread != null) {
            pollingActive = false;
            // Waits for the loop to see the flag, which can take up to one 20 ms sleep; nulling
            // the thread makes a second Dispose do nothing.
            pollingThread.Join();
            pollingThread = null;
        }
    }
}
