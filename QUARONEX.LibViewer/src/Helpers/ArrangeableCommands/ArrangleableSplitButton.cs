/*
 * Represents a split button in the arrangeable command tree whose children are individual buttons.
 * CreateGuiElements builds the button only when it is checked and has children, lets each child
 * add itself into it, then adds it to the parent ToolStrip. RemoveGuiElements removes the children
 * first, then disposes the button. AllowInsert limits which nodes may become children, and XML
 * export and import carry Name and Checked.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.Xml;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;

namespace QUARONEX.LibViewer.Helpers.ArrangeableCommands
{
    public class ArrangleableSplitButton : BaseArrangeableNode
    {
        /// <summary>
        /// Null until CreateGuiElements builds it, and reset to null by RemoveGuiElements.
        /// </summary>
        CustomToolStripSplitButton toolStripSplitButton;

        public ArrangleableSplitButton(string name) : base(name, true)
        {
        }

        public override void CreateGuiElements(object parent)
        {
            if (Checked && SubNodes.Count > 0)
            {
                toolStripSplitButton = new CustomToolStripSplitButton();
                toolStripSplitButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripSplitButton.Image = ResLibViewerImages.transparent;
                toolStripSplitButton.Name = Name;
                // A base width of 40 scaled for DPI, for example 60 at a scaling of 1.5.
                toolStripSplitButton.Width = (int)(40 * GuiHelpers.DpiScaling);
                foreach (var subNode in SubNodes)
                {
                    subNode.CreateGuiElements(toolStripSplitButton);
                }
                (parent as ToolStrip).Items.Add(toolStripSplitButton);
            }
        }

        public override void RemoveGuiElements()
        {
            foreach (var subNode in SubNodes)
            {
                subNode.RemoveGuiElements();
            }
            if (toolStripSplitButton != null)
            {
                toolStripSplitButton.Dispose();
                toolStripSplitButton = null;
            }
        }

        /// <summary>
        /// One node that is not an ArrangeableButton allowing split buttons rejects the whole set.
        /// An empty set is accepted.
        /// </summary>
        public override bool AllowInsert(IEnumerable<BaseArrangeableNode> nodes)
        {
            foreach (var node in nodes)
            {
                if (!(node is ArrangeableButton) ||
                    !((node as ArrangeableButton).Command.AllowInSplitButton))
                {
                    // Here we allow only ArrangeableButtons, because in a split
                    // button we need ev.Command.MethodToExecute to determine e.g.
                    // it's checkstate or the string name (for enum)
                    return false;
                }
            }
            return true;
        }

        public override void ShowContextMenu(Control control, System.Drawing.Point point)
        {
            var menu = new LargeIconContextMenuStrip();
            // The Remove entry is offered only when the split button has no children; otherwise
            // the menu shows with no items. The menu is disposed once it closes.
            if (SubNodes.Count == 0)
            {
                menu.Items.Add(ResLibViewerStrings.Remove, null, OnRemove);
            }
            menu.Show(control, point);
            GuiHelpers.DisposeContextMenuWhenClosed(menu);
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Checked", Checked);
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // The name starts as "Split Button" and is passed by ref into the import.
            var name = "Split Button";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var ev = new ArrangleableSplitButton(name);
            // Checked defaults to true and is overwritten only when the optional-attribute import
            // returns true.
            var checked_ = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Checked", ref checked_, errorLogger))
            {
                ev.Checked = checked_;
            }
            return ev;
        }
    }
}
