using System.Windows.Forms;

namespace QUARONEX.LibViewer
{
  /// <summary >
  /// This interface must be implemented by the ribbon main window.
  /// </summary>
  public interface IPropertyGridContainer
  {
    /// <summary>
    /// The grid the main window hosts for showing object properties.
    /// </summary>
    PropertyGrid PropertyGrid { get; }

    /// <summary>
    /// Lets callers show or hide the grid panel.
    /// </summary>
    bool PropertyGridVisible { get; set; }
  }
}
