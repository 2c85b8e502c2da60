/*
 * Shows and edits the layer selection held by a select-layer command from a toolbar drop-down
 * button. The button paints its own content: the icon and name of a single selected layer, or all
 * selected names joined with semicolons. Its drop-down hosts a layer tree that is rebuilt from the
 * command's root layer each time it opens. On close, the tree's selection is written back to the
 * command, the tree is emptied and focus returns to the map. Initialize supplies the command and
 * creates the drop-down; until then, painting draws only the border.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Controls;

public class SelectLayerToolStripDropDownButton : ToolStripDropDownButton
{
    private BaseSelectLayerCommand layerSelectCommand;

    public void Initialize(BaseSelectLayerCommand layerSelectCommand)
    {
        this.layerSelectCommand = layerSelectCommand;
        DropDown = new SelectLayerToolStripDropDown(layerSelectCommand);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var selectedLayers = layerSelectCommand?.SelectedLayers;
        if (selectedLayers != null)
        {
            var controlRect = e.ClipRectangle;
            // Text offset used when no icon is drawn: a DPI-scaled gap of 2 pixels. The zero
            // height is never read.
            var iconSize = new Size((int)(GuiHelpers.DpiScaling * 2), 0);
            string text;
            if (selectedLayers.Length == 1)
            {
                var layer = selectedLayers[0];
                var iconDrawer = layerSelectCommand.GetIconDrawer(layer);
                if (iconDrawer != null)
                {
                    iconSize = iconDrawer.IconSize;
                    // The icon sits one pixel in from the left and is centred vertically; for
                    // example, a clip height of 24 and an icon height of 16 give a top offset of
                    // 4.
                    iconDrawer.DrawIcon(null, e.Graphics, new Rectangle(controlRect.X + 1, controlRect.Y + (controlRect.Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height), ImageScaleMode.Fit);
                }
                text = layer.Name;
            }
            else
            {
                text = string.Join(";", selectedLayers.Select(l => l.Name));
            }
            var offset = iconSize.Width;
            controlRect.X += offset;
            // The text area starts after the icon and keeps a DPI-scaled 4-pixel margin on the
            // right.
            controlRect.Width -= offset + (int)(GuiHelpers.DpiScaling * 4);
            using (var brush = new SolidBrush(this.ForeColor))
            using (var format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap;
                e.Graphics.DrawString(text, this.Font, brush, controlRect, format);
            }
        }
        // The border is drawn even when there is no command or selection.
        ControlPaint.DrawBorder(e.Graphics, e.ClipRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
    }

    private class SelectLayerToolStripDropDown : ToolStripDropDown
    {
        private readonly BaseSelectLayerCommand layerSelectCommand;
        private readonly SelectFromTreeControl control;

        public SelectLayerToolStripDropDown(BaseSelectLayerCommand layerSelectCommand)
        {
            this.layerSelectCommand = layerSelectCommand;
            this.control = new SelectFromTreeControl
            {
                AllowDrop = false,
                BackColor = SystemColors.Window,
                LineColor = SystemColors.ControlDark,
                RowHeight = (int)(GuiHelpers.DpiScaling * 24),
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                Width = (int)(GuiHelpers.DpiScaling * 300),
            };
            var host = new ToolStripControlHost(control);
            Items.Add(host);
            host.LostFocus += Host_OnLostFocus;
            control.NodeMouseClick += ControlNodeMouseClick;
        }

        private void Host_OnLostFocus(object sender, EventArgs e)
        {
            Close(ToolStripDropDownCloseReason.CloseCalled);
        }

        private void ControlNodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            // A click on the expand/collapse glyph only changes the tree's expansion, so it
            // returns without closing.
            if (e.Control is NodePlusMinus)
            {
                return;
            }
            // In single mode every click closes the drop-down; in other modes, holding Ctrl keeps
            // it open so further layers can be picked.
            var doClose = layerSelectCommand.SelectFromTreeMode == SelectFromTreeMode.Single || !CurrentKeyState.IsControlPressed();
            if (doClose)
            {
                Close(ToolStripDropDownCloseReason.CloseCalled);
            }
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);
            // The tree is rebuilt on every opening from the command's current root, classifier and
            // icon source.
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(layerSelectCommand.RootLayer, layerSelectCommand.LayerClassifier, layerSelectCommand.GetIconDrawer);
            // One is subtracted for the root wrapper node.
            var numberOfRows = rootNode.NodeAndSubNodes.Count() - 1;
            // The height fits between 1 and 15 rows of 24 scaled pixels plus 17 scaled pixels; for
            // example, 40 rows at scaling 1 gives 15*24+17 = 377.
            control.Height = MiscHelpers.Clamp(numberOfRows, 1, 15) * (int)(GuiHelpers.DpiScaling * 24) + (int)(GuiHelpers.DpiScaling * 17);
            control.Initialize(Text, rootNode, layerSelectCommand.SelectFromTreeMode, 1, int.MaxValue, layerSelectCommand.SelectedLayers);
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Focus moves to the tree, so a later loss of focus on the host closes the drop-down.
            control.Focus();
        }

        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            // The command's selection changes only when DetermineSelection(false) returns true,
            // and a null SelectedObjects stores null.
            if (control.DetermineSelection(false))
            {
                layerSelectCommand.SelectedLayers = control.SelectedObjects?.Cast<BaseLayer>().ToArray();
            }
            // Swaps in an empty root so the layer nodes are dropped until the next opening
            // rebuilds them.
            control.Initialize(Text, new RootWrappedObjectNode(new object()), null);
            layerSelectCommand.Main.ReturnFocusToMap();
        }
    }
}
