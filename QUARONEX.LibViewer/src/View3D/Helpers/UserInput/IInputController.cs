namespace QUARONEX.LibViewer.View3D.Helpers.UserInput;

public delegate void ControllerStateChangedEvent(IInputController controller);

/// <summary>
/// A navigation device (game pad, 3D mouse) that reports changes of its state on the UI thread.
/// </summary>
public interface IInputController : IDisposable
{
    event ControllerStateChangedEvent? StateChangedEvent;
}
