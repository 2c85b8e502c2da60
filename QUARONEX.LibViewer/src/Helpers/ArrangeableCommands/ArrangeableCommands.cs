/*
 * Defines the nodes of an arrangeable tree that describes the toolbar layout: panels hold toolbars
 * and line breaks, and toolbars hold command buttons, ArrangleableSplitButton nodes and
 * separators. Each node writes itself to XML, and a static ImportNodeFromXml rebuilds it,
 * returning null when the thing it refers to can't be found. Building the GUI walks the tree top
 * down. A panel node creates a ToolStripPanelManager and passes it to its toolbar nodes. Each
 * toolbar fills a new ToolStripEx through its children and hands it to the manager, which wraps
 * rows by width and finally joins them to the panel. RemoveGuiElements undoes this, and context
 * menus add or remove nodes and then call NotifyNodeChange.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.MapCommands;

// ReSharper disable InconsistentNaming

namespace QUARONEX.LibViewer.Helpers.ArrangeableCommands
{
    /// <summary>
    /// Tree node for one BaseCommand; it shows the command's icon, or a default keyboard image when
    /// the command has none.
    /// </summary>
    public class ArrangeableButton : BaseArrangeableNode
    {
        public readonly BaseCommand Command;

        public ArrangeableButton(BaseCommand command) : base(command.Text, false)
        {
            Command = command;
            var commandImage = Command.Icon;
            if (commandImage != null)
                NodeIcon = new ImageIconDrawer(commandImage, Symbology.GetDefaultIconSize());
            else
                NodeIcon = new ImageIconDrawer(ResLibViewerImages.keyboard_command, Symbology.GetDefaultIconSize());
        }

        public override void ShowContextMenu(Control control, Point point)
        {
            // The icon menu is only offered for ButtonBaseCommand instances that have no icon and
            // no icon file in the program folder; in every other case a right-click shows nothing.
            if (Command is ButtonBaseCommand && Command.Icon == null &&
                !File.Exists(Command.ProgramFolderIconPath))
            {
                var menu = new LargeIconContextMenuStrip();
                menu.Items.Add(ResLibViewerStrings.Set_Icon, null, OnAddIcon);
                // Delete is offered only when a user-folder icon file already exists.
                if (File.Exists(Command.UserFolderIconPath))
                    menu.Items.Add(ResLibViewerStrings.Delete_Icon, null, OnDeleteIcon);
                menu.Show(control, point);
                menu.DisposeContextMenuWhenClosed();
            }
        }

        /// <summary>
        /// A failed delete is logged and swallowed, so the icon reset and node refresh below still
        /// run.
        /// </summary>
        private void OnDeleteIcon(object sender, EventArgs e)
        {
            try
            {
                FileHelpers.DeleteFile(Command.UserFolderIconPath);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            Command.ResetCustomIcon();
            NotifyNodeChange();
        }

        private void OnAddIcon(object sender, EventArgs e)
        {
            // A null or empty result means no file was chosen, and nothing is changed.
            var fileName = GuiHelpers.BrowseFile("PNG Image|*.png", 1, null, "ToolbarIcons");
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // Creates the icon folder when it is missing; otherwise it removes any
                    // existing user icon before the new one is written.
                    if (!Directory.Exists(Path.GetDirectoryName(Command.UserFolderIconPath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(Command.UserFolderIconPath));
                    else
                        FileHelpers.DeleteFile(Command.UserFolderIconPath);
                    // The chosen image is resized to 24 by 24 pixels and saved as PNG at the user
                    // icon path; both images are disposed by the using blocks, and any failure is
                    // logged, after which the reset still runs.
                    using (var image = Image.FromFile(fileName))
                    using (var bitmap = BitmapHelpers.ResizeImage(image, new Size(24, 24)))
                        bitmap.Save(Command.UserFolderIconPath, System.Drawing.Imaging.ImageFormat.Png);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }

                Command.ResetCustomIcon();
                NotifyNodeChange();
            }
        }

        public string Category => Command.Category;

        public string RequiredExtensionText
        {
            get
            {
                // Gives an empty string when the command has no extension requirement.
                if (Command.ExtensionRequirement == null) return string.Empty;
                return Command.ExtensionRequirement.RequiredExtensionText;
            }
        }

        public string RequiredExtensionDisabledText
        {
            // Empty when the command is available; otherwise the disabled notice text.
            get { return Command.IsAvailable ? string.Empty : ResLibViewerStrings.RequiredExtension_Disabled; }
        }


        /// <summary>
        /// Only checked buttons create controls. The parent is passed straight to the command, and
        /// under ArrangeableToolStrip it is the new ToolStripEx. The status is updated after the
        /// elements exist.
        /// </summary>
        public override void CreateGuiElements(object parent)
        {
            if (Checked)
            {
                Command.AddGuiElements(parent);
                Command.UpdateStatus();
            }
        }

        /// <summary>
        /// Runs even for unchecked buttons, leaving it to the command to cope with having nothing
        /// to remove.
        /// </summary>
        public override void RemoveGuiElements()
        {
            Command.RemoveGuiElements();
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Checked", Checked);
            // The type string written here is the key that ImportNodeFromXml looks up in
            // ArrangeableCommands.
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Command", Command.GetTypeString());
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "";
            XmlHelper.importAttribute(importSettings, xmlNode, "Command", ref name, errorLogger);
            BaseCommand command;
            // An unknown command name or an unlicensed command yields null instead of a node.
            if (importSettings.Main.ArrangeableCommands.TryGetValue(name, out command) && command.IsLicensed)
            {
                var node = new ArrangeableButton(command);
                // Checked defaults to true and is only overwritten when the optional attribute is
                // present.
                var check = true;
                if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Checked", ref check, errorLogger))
                    node.Checked = check;
                return node;
            }

            return null;
        }
    }

    /// <summary>
    /// Tree node that becomes a ToolStripSeparator inside a toolbar.
    /// </summary>
    public class ArrangeableSeparator : BaseArrangeableNode
    {
        private ToolStripSeparator separator;

        public ArrangeableSeparator(string name) : base(name, false)
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.Separator, Symbology.GetDefaultIconSize());
        }

        public override void CreateGuiElements(object parent)
        {
            // The parent must be a ToolStrip; any other object makes the cast throw.
            if (Checked)
            {
                separator = new ToolStripSeparator {Name = Name};
                ((ToolStrip) parent).Items.Add(separator);
            }
        }

        public override void RemoveGuiElements()
        {
            // The null check and reset make repeated removal harmless.
            if (separator != null)
            {
                separator.Dispose();
                separator = null;
            }
        }

        public override void ShowContextMenu(Control control, Point point)
        {
            var menu = new LargeIconContextMenuStrip {{ResLibViewerStrings.Remove, null, OnRemove}};
            menu.Show(control, point);
            menu.DisposeContextMenuWhenClosed();
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Checked", Checked);
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            // Starts as "Separator" and is passed by ref for importAttribute to fill from the Name
            // attribute.
            var name = "Separator";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var node = new ArrangeableSeparator(name);
            var check = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Checked", ref check, errorLogger))
                node.Checked = check;
            return node;
        }
    }

    /// <summary>
    /// Tree node for one toolbar. It owns the ToolStripEx it builds and registers it with the
    /// viewer's SepVisManager.
    /// </summary>
    public class ArrangeableToolStrip : BaseArrangeableNode
    {
        private ToolStripEx toolStrip;
        private readonly MapViewerManager main;
        /// <summary>
        /// Icon height in unscaled pixels, saved and loaded as the Height attribute.
        /// </summary>
        private int iconHeight = 24;

        public ArrangeableToolStrip(string name, MapViewerManager main) : base(name, true)
        {
            this.main = main;
        }

        public override void CreateGuiElements(object parent)
        {
            // Unchecked toolbars and toolbars without children produce no control at all.
            if (Checked && SubNodes.Count > 0)
            {
                // Sizes scale with DPI and round up. For example, with iconHeight 24 and
                // DpiScaling 1.5 the image size is 36 by 36 and the minimum height is ceil(31 ×
                // 1.5) = 47.
                toolStrip = new ToolStripEx
                {
                    Name = Name,
                    ImageScalingSize = new Size((int) Math.Ceiling(iconHeight * Symbology.DpiScaling),
                        (int) Math.Ceiling(iconHeight * Symbology.DpiScaling)),
                    MinimumSize =
                        new Size(0, (int) Math.Ceiling((iconHeight + 7) * Symbology.DpiScaling))
                };
                // Children are added before the strip goes to the manager, because the manager
                // measures the strip's width from its items.
                foreach (var subNode in SubNodes)
                    subNode.CreateGuiElements(toolStrip);
                ((ToolStripPanelManager) parent).AddToolStrip(toolStrip);
                // Registered here and unregistered in RemoveGuiElements, so the two calls must
                // stay paired.
                main.SepVisManager.AddToolStrip(toolStrip);
            }
        }

        public override void RemoveGuiElements()
        {
            // Children release their items before the strip itself is detached and disposed.
            foreach (var subNode in SubNodes)
                subNode.RemoveGuiElements();
            if (toolStrip != null)
            {
                main.SepVisManager.RemoveToolStrip(toolStrip);
                toolStrip.Parent.Controls.Remove(toolStrip);
                toolStrip.Dispose();
                toolStrip = null;
            }
        }

        /// <summary>
        /// Returns false as soon as any node is not a button, split button or separator; an empty
        /// sequence is allowed.
        /// </summary>
        public override bool AllowInsert(IEnumerable<BaseArrangeableNode> nodes)
        {
            foreach (var node in nodes)
            {
                if (!(node is ArrangeableButton) && !(node is ArrangleableSplitButton) &&
                    !(node is ArrangeableSeparator))
                    return false;
            }

            return true;
        }

        public override void ShowContextMenu(Control control, Point point)
        {
            var menu = new LargeIconContextMenuStrip();
            // Remove is offered only for an empty toolbar.
            if (SubNodes.Count == 0) menu.Items.Add(ResLibViewerStrings.Remove, null, OnRemove);
            menu.Items.Add(ResLibViewerStrings.Add_Split_Button, null, OnAddSplitButton);
            menu.Items.Add(ResLibViewerStrings.Add_Separator, null, OnAddSeparator);
            menu.Show(control, point);
            menu.DisposeContextMenuWhenClosed();
        }

        private void OnAddSplitButton(object sender, EventArgs eventArgs)
        {
            // New nodes are inserted at index 0, so they appear first in the toolbar.
            SubNodes.Insert(0, new ArrangleableSplitButton(ResLibViewerStrings.Split_Button));
            NotifyNodeChange();
        }

        public void OnAddSeparator(object sender, EventArgs eventArgs)
        {
            SubNodes.Insert(0, new ArrangeableSeparator(ResLibViewerStrings.Separator));
            NotifyNodeChange();
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Checked", Checked);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Height", iconHeight);
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "Toolbar";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var node = new ArrangeableToolStrip(name, importSettings.Main);
            var check = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Checked", ref check, errorLogger))
                node.Checked = check;
            // Stays 24 unless the optional Height attribute is present.
            var height = 24;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Height", ref height, errorLogger))
                node.iconHeight = height;
            return node;
        }

        public override bool ExpandByDefault => false;
    }

    /// <summary>
    /// Marker node for a row break; it creates no controls itself because ArrangeableToolStripPanel
    /// acts on it directly.
    /// </summary>
    public class ArrangeableToolStripLineBreak : BaseArrangeableNode
    {
        public ArrangeableToolStripLineBreak(string name) : base(name, false)
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.LineBreak, Symbology.GetDefaultIconSize());
        }

        public override void CreateGuiElements(object parent)
        {
        }

        public override void RemoveGuiElements()
        {
        }

        public override void ShowContextMenu(Control control, Point point)
        {
            var menu = new LargeIconContextMenuStrip {{ResLibViewerStrings.Remove, null, OnRemove}};
            menu.Show(control, point);
            menu.DisposeContextMenuWhenClosed();
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "Checked", Checked);
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "Line Break";
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            var node = new ArrangeableToolStripLineBreak(name);
            var check = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Checked", ref check, errorLogger))
                node.Checked = check;
            return node;
        }
    }

    /// <summary>
    /// Root node for one existing ToolStripPanel; its Tag string serves as both the node name and
    /// the XML key.
    /// </summary>
    public class ArrangeableToolStripPanel : BaseArrangeableNode
    {
        private readonly ToolStripPanel toolStripPanel;
        private readonly MapViewerManager main;

        public ArrangeableToolStripPanel(ToolStripPanel toolStripPanel, MapViewerManager main) : base(
            (string) toolStripPanel.Tag, true)
        {
            this.toolStripPanel = toolStripPanel;
            this.main = main;
        }

        public override void CreateGuiElements(object parent)
        {
            // A fresh manager is made on each call, so rows are laid out anew every time.
            var manager = new ToolStripPanelManager(toolStripPanel);
            foreach (var subNode in SubNodes)
            {
                // A checked line break starts a new row. An unchecked one falls through to its
                // empty CreateGuiElements and is ignored.
                if (subNode is ArrangeableToolStripLineBreak && subNode.Checked)
                    manager.NewLine();
                else
                    subNode.CreateGuiElements(manager);
            }

            // Flushes the last row and joins every strip to the panel, so it must run after all
            // children have been added.
            manager.JoinToolStrips();
        }


        public override void RemoveGuiElements()
        {
            foreach (var subNode in SubNodes)
                subNode.RemoveGuiElements();
        }

        public override bool AllowInsert(IEnumerable<BaseArrangeableNode> nodes)
        {
            foreach (var node in nodes)
            {
                // Returns false as soon as any node is not a toolbar or a line break.
                if (!(node is ArrangeableToolStrip) && !(node is ArrangeableToolStripLineBreak))
                    return false;
            }

            return true;
        }

        public override void ShowContextMenu(Control control, Point point)
        {
            var menu = new LargeIconContextMenuStrip
            {
                {ResLibViewerStrings.Add_Toolbar, null, OnAddToolbar},
                {ResLibViewerStrings.Add_Line_Break, null, OnAddLineBreak}
            };
            menu.Show(control, point);
            menu.DisposeContextMenuWhenClosed();
        }

        private void OnAddToolbar(object sender, EventArgs eventArgs)
        {
            SubNodes.Insert(0, new ArrangeableToolStrip(ResLibViewerStrings.Toolbar, main));
            NotifyNodeChange();
        }

        private void OnAddLineBreak(object sender, EventArgs eventArgs)
        {
            SubNodes.Insert(0, new ArrangeableToolStripLineBreak(ResLibViewerStrings.Line_Break));
            NotifyNodeChange();
        }

        public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            var node = base.ExportToXml(exportSettings, XmlDoc);
            // The panel's Tag is stored; on import it is matched against Main.GetToolStripPanels,
            // and no match yields null.
            XmlHelper.exportAttribute(exportSettings, XmlDoc, node, "ToolStripPanel", (string) toolStripPanel.Tag);
            return node;
        }

        public static BaseArrangeableNode ImportNodeFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            var name = "";
            XmlHelper.importAttribute(importSettings, xmlNode, "ToolStripPanel", ref name, errorLogger);
            foreach (var toolStripPanel in importSettings.Main.GetToolStripPanels())
            {
                if ((string) toolStripPanel.Tag == name)
                    return new ArrangeableToolStripPanel(toolStripPanel, importSettings.Main);
            }

            return null;
        }
    }

    /// <summary>
    /// Collects tool strips into rows that fit the panel width and then joins them to the panel row
    /// by row.
    /// </summary>
    public class ToolStripPanelManager
    {
        /// <summary>
        /// Finished rows. The current row and its summed width live in toolStrips and currentWidth.
        /// </summary>
        private readonly List<List<ToolStrip>> allToolStrips = new List<List<ToolStrip>>();
        private List<ToolStrip> toolStrips = new List<ToolStrip>();
        private readonly ToolStripPanel toolStripPanel;

        public ToolStripPanelManager(ToolStripPanel toolStripPanel)
        {
            this.toolStripPanel = toolStripPanel;
        }

        private int currentWidth;

        public void AddToolStrip(ToolStrip toolStrip)
        {
            var width = GetToolStripWidth(toolStrip);
            // Wraps when the strip would overflow. For example, with a panel width of 800, a
            // currentWidth of 700 and a strip width of 150, the total is 850, so a new row starts
            // and currentWidth becomes 150. A strip wider than the panel on an empty row stays
            // there, because NewLine ignores empty rows.
            if (currentWidth + width > toolStripPanel.Width)
                NewLine();
            currentWidth += width;
            toolStrips.Add(toolStrip);
        }

        public void JoinToolStrips()
        {
            // The current row is added even when empty; an empty row joins nothing.
            allToolStrips.Add(toolStrips);
            var row = 0;
            foreach (var toolStrip in allToolStrips)
            {
                // Each row is joined from its last strip to its first, using the row's index.
                for (var i = toolStrip.Count - 1; i > -1; i--)
                    toolStripPanel.Join(toolStrip[i], row);
                row++;
            }
        }

        public void NewLine()
        {
            // Ignored while the current row is empty, so leading or repeated breaks add no empty
            // rows.
            if (currentWidth > 0 && toolStrips.Count > 0)
            {
                currentWidth = 0;
                allToolStrips.Add(toolStrips);
                toolStrips = new List<ToolStrip>();
            }
        }

        private static int GetToolStripWidth(ToolStrip toolStrip)
        {
            // Separator visibility is refreshed first, so separators it hides are not counted.
            SeparatorVisibilityManager.UpdateSeparatorVisibilities(toolStrip);
            var width = 0;
            foreach (ToolStripItem item in toolStrip.Items)
            {
                var isAvailable = item.Available;
                // An IKeyControl in the item's Tag overrides the item's own Available flag.
                var refControl = item.Tag as IKeyControl;
                if (refControl != null)
                    isAvailable = refControl.IsAvailable;
                if (isAvailable)
                    width += item.Width + item.Margin.Left + item.Margin.Right;
            }

            // A strip with no visible width counts as 0 with no padding. Otherwise 16 scaled
            // pixels are added. For example, two items 30 wide with margins of 2 and 2 give 68,
            // plus ceil(1.25 × 16) = 20 at DpiScaling 1.25, for a total of 88.
            if (width <= 0) return 0;
            return width + (int) Math.Ceiling(GuiHelpers.DpiScaling * 16);
        }
    }
}
