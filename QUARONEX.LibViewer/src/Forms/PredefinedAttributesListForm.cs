/*
 * User control whose only content is the designer-built ListBox; it adds no behavior itself.
 */
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class PredefinedAttributesListForm : UserControl
{
    public PredefinedAttributesListForm()
    {
        InitializeComponent();
    }
}
