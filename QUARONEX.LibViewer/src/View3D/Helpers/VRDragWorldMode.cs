/*
 * Three drag choices: None (0), Left (1) or Right (2).
 */
namespace QUARONEX.LibViewer.View3D.Helpers
{
    public enum VRDragWorldMode
    {
        None,
        Left,
        Right
    }
}
