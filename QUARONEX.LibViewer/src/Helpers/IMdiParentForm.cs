using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
  /// <summary >
  /// Implements the methodes of an MDI parent form where MDI child forms
  /// could be registered.
  /// </summary>
  public interface IMdiParentForm
  {
    /// <summary >
    /// Layout of all MDI child windows.
    /// </summary>
    void LayoutMdiChildren(MdiLayout mdiLayout);

    /// <summary >
    /// Adds an MDI child form to this main form and list of forms.
    /// </summary>
    void AddMdiChildForm(MdiChildForm childForm);

    /// <summary >
    /// Returns the currently active mdiChildForm
    /// </summary>
    Form ActivatedMdiChild { get; }

    /// <summary >
    /// Get the MdiClient window
    /// </summary>
    MdiClient GetMdiClientWindow();
  }
}
