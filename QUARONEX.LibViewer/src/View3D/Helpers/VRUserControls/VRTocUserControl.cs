using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.View3D.Helpers.VRUserControls
{
    /// <summary>
    /// VR panel page content showing the layers of the map (indented by depth) with a check box
    /// each: checking one shows or hides the layer in the 3D view.
    /// </summary>
    public class VRTocUserControl : UserControl
    {
        private readonly CheckedListBox listLayers;
        private readonly List<BaseLayer> layers = new();
        private View3DSession? session;
        private Action? infoChangedAction;
        private bool includeSubLayers;
        private bool filling;

        public VRTocUserControl()
        {
            listLayers = new CheckedListBox { Dock = DockStyle.Fill, IntegralHeight = false, CheckOnClick = false };
            listLayers.ItemCheck += listLayers_ItemCheck;
            SuspendLayout();
            Controls.Add(listLayers);
            Size = new Size(300, 360);
            ResumeLayout(false);
        }

        /// <summary>Shows the session's layers (with their sub layers when includeSubLayers is set); infoChangedAction is called after every change.</summary>
        public void Register(View3DSession session, Action infoChangedAction, bool includeSubLayers)
        {
            this.session = session;
            this.infoChangedAction = infoChangedAction;
            this.includeSubLayers = includeSubLayers;
            fill();
        }

        private void fill()
        {
            filling = true;
            try
            {
                listLayers.Items.Clear();
                layers.Clear();
                foreach (var layer in session!.Main.RootLayer.SubNodes)
                    add(layer, 0);
            }
            finally
            {
                filling = false;
            }
        }

        private void add(BaseLayer layer, int depth)
        {
            layers.Add(layer);
            listLayers.Items.Add(new string(' ', 4 * depth) + layer.Name, session!.Viewer.IsChecked(layer));
            if (includeSubLayers)
            {
                foreach (var subLayer in layer.SubNodes)
                    add(subLayer, depth + 1);
            }
        }

        private void listLayers_ItemCheck(object? sender, ItemCheckEventArgs e)
        {
            if (filling || session == null)
                return;
            session.Viewer.SetChecked(layers[e.Index], e.NewValue == CheckState.Checked);
            infoChangedAction?.Invoke();
        }
    }
}
