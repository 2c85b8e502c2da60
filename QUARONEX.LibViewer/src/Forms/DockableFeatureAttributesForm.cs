/*
 * Shows a FeatureAttributesForm user control for a feature layer inside a dockable window.
 * createUserControl and disposeUserControl pair up around the UserControl property, which is null
 * before the first create and after each dispose. While the control exists, the window copies its
 * title and passes key presses to it.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    public class DockableFeatureAttributesForm : BaseDockableFeatureAttributesForm
    {
        public FeatureAttributesForm UserControl { get; private set; }

        public DockableFeatureAttributesForm(FeatureLayer layer,
            string persistString) : base(layer, persistString) { }

        public override Helpers.IFeatureAttributesForm FeatureAttributes
        {
            get { return UserControl; }
        }

        /// <summary>
        /// Repeated calls keep a single instance; the optional sizing adds 2 pixels each way, so a
        /// 300x200 control gives a 302x202 client area.
        /// </summary>
        protected override void createUserControl(bool setFormSize)
        {
            if (UserControl == null)
            {
                UserControl = new FeatureAttributesForm(layer);
                // Keeps the window title matching any later change to the control's title.
                UserControl.TextChanged +=
                    delegate(object sender, EventArgs args) { Text = UserControl.Text; };
                this.Text = UserControl.Text;
                this.KeyDown += UserControl.FeatureAttributesForm_KeyDown;
                if (setFormSize)
                    this.ClientSize = UserControl.Size + new System.Drawing.Size(2, 2);
                UserControl.Dock = DockStyle.Fill;
                this.Controls.Add(UserControl);
                GuiHelpers.CheckTabOrder(this, QUARONEX.LibGo.WinForms.Helpers.TabOrderManager.TabScheme.RightToLeft);
            }
        }

        protected override void disposeUserControl()
        {
            if (UserControl != null)
            {
                // Unhooks the key handler before disposal; resetting to null lets
                // createUserControl build a fresh control.
                KeyDown -= UserControl.FeatureAttributesForm_KeyDown;
                this.Controls.Remove(UserControl);
                UserControl.Dispose();
                UserControl = null;
            }
        }

        public new static BaseDockableFeatureAttributesForm ImportFromXml(
            ExportImportSettings importSettings,
            XmlNode xmlNode,
            ImportErrorLogger errorLogger
        )
        {
            // Forwards unchanged to the base import.
            return BaseDockableFeatureAttributesForm.ImportFromXml(
                importSettings, xmlNode, errorLogger);
        }
    }
}
