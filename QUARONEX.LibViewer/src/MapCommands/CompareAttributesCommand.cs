/*
 * Opens one dockable form for comparing attribute values and reuses it across clicks. The form
 * reference is cached until the form closes, so the next click builds a new one, and disposing the
 * command closes any form still open. Each click shows the form in the main dock panel and refills
 * its feature list.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Comparing of attribute values from different layers</summary>
    public class CompareAttributesCommand : ButtonBaseCommand
    {
        public CompareAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Compare_Attributes, ResLibViewerImages.CompareAttributes, arrangeable, _button, _menuItem, true, "CompareAttributes")
        {
        }
        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                compareAttributesForm?.Close();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region IBasicControl

        public override void OnClick(object sender, EventArgs e)
        {
            DockableCompareAttributesForm form = GetOrCreateForm();
            form.Show(main.DockPanel, main.Form);
            // Refilling after showing means a click on an already open form reloads the features
            // it compares.
            form.UserControl.FillFeatures();
        }

        protected override void AfterClicked(object sender, EventArgs e)
        {
            // keep active!
        }

        #endregion
        // Create or get the form
        private DockableCompareAttributesForm compareAttributesForm = null;

        public DockableCompareAttributesForm GetOrCreateForm()
        {
            // A form is built only when none is cached and the command is licensed; otherwise the
            // cached form, or null, is returned.
            if (compareAttributesForm == null && IsLicensed)
            {
                compareAttributesForm = new DockableCompareAttributesForm(main);
                compareAttributesForm.FormClosed += (sender, args) =>
                {
                    // Dropping the reference on close keeps a closed form from being shown again.
                    compareAttributesForm = null;
                };
            }
            return compareAttributesForm;
        }
    }
}
