/*
 * Declares an empty class with no fields or members.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.UserInput;

public class KeyboardState {
}
