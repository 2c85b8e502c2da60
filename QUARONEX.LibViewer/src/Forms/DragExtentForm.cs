/*
 * Shows a modal-style dialog around an extent control so the user can drag out a map extent. The
 * constructor sets the control's default and initial extents, switches on its extent tool and then
 * subscribes to its changes. Extent and SpatialReference copy the control's state on each change,
 * where the change is also re-raised to this form's subscribers, and once more on closing so
 * callers can read them after the dialog closes.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using static QUARONEX.LibViewer.Helpers.LocalizedExpressions;

namespace QUARONEX.LibViewer.Forms
{
    public partial class DragExtentForm : Form
    {

        public DragExtentForm(MapViewerManager main, Extent? defaultExtent = null, Extent? initialExtent = null)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            // Until the control reports a change or the form closes, Extent holds the default
            // extent, not initialExtent.
            this.Extent = defaultExtent;

            extentControl1.Initialize(main, defaultExtent: defaultExtent);
            extentControl1.SetExtent(initialExtent);
            extentControl1.ActivateExtentTool();
            // Because the handler is attached after SetExtent, any change raised while the initial
            // extent is applied is not relayed.
            extentControl1.ExtentChanged += ExtentControl1_ExtentChanged;
        }
        public Extent? Extent { get; private set; }

        public ISpatRef? SpatialReference { get; private set; }

        private void ExtentControl1_ExtentChanged(object sender, Extent? extent)
        {
            this.Extent = extent;
            this.SpatialReference = extentControl1.SpatialReference;
            ExtentChanged?.Invoke(this, extent);
        }

        public delegate void ExtentChangedEventHandler(object sender, Extent? extent);
        public event ExtentChangedEventHandler? ExtentChanged;

        /// <inheritdoc/>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            this.Extent = extentControl1.GetExtent();
            this.SpatialReference = extentControl1.SpatialReference;

            base.OnFormClosing(e);
        }
    }
}
