/*
 * Shows a file system tree rooted at Directory that loads each folder's contents only when it is
 * first expanded. RefreshTree builds the tree from the current property values under a hidden root
 * node, and it must be called again after those properties change. Each directory node starts with
 * a placeholder child so it shows an expander. Expanding the node swaps the placeholder for its
 * subfolders and, unless DirectoriesOnly is set, its files. Selection, click and drag go through
 * the Allow* settings and are re-raised as the control's own events, and the full path serves as
 * each node's tooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Controls;

public partial class FileTreeUserControl : UserControl
{
	public FileTreeUserControl()
	{
		InitializeComponent();

		treeViewAdv1.Expanded += TreeViewAdv1_OnExpanded;
		treeViewAdv1.SelectionChanged += TreeViewAdv1_OnSelectionChanged;
		treeViewAdv1.NodeMouseClick += TreeViewAdv1_NodeMouseClick;
		treeViewAdv1.NodeMouseDoubleClick += TreeViewAdv1_OnNodeMouseDoubleClick;

		_nodeTextBox.ToolTipProvider = new FullPathTooptipProvider();
		treeViewAdv1.ItemDrag += TreeViewAdv1_OnItemDrag;
	}

	/// <summary>
	/// A drag proceeds only if every check passes. Any file node blocks it when AllowFileDrag is
	/// false, and any directory node blocks it when AllowDirectoryDrag is false. AllowDragFunc can
	/// then veto, receiving each path and whether that node's SubNodes is non-null. The paths are
	/// then offered as a FileDrop for copying.
	/// </summary>
	private void TreeViewAdv1_OnItemDrag(object sender, ItemDragEventArgs e)
	{
		var nodes = e.Item as INode[];
		// If e.Item is not an INode[], the cast gives null and the drag is ignored.
		if (nodes?.Length > 0)
		{
			if (!AllowFileDrag)
			{
				if (nodes.Any(n => n is FileNode))
				{
					return;
				}
			}

			if (!AllowDirectoryDrag)
			{
				if (nodes.Any(n => n is DirectoryNode))
				{
					return;
				}
			}

			if (AllowDragFunc != null)
			{
				if (!AllowDragFunc(nodes.Cast<FileSystemEntryNode>().Select(p => (path:p.Path, p.SubNodes != null)).ToArray()))
				{
					return;
				}
			}

			DoDragDrop(new DataObject(DataFormats.FileDrop, nodes.Cast<FileSystemEntryNode>().Select(p => p.Path).ToArray()), DragDropEffects.Copy);
		}
	}

	private void TreeViewAdv1_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
	{
		// Clicks are passed on only when the clicked node ended up selected.
		if (e.Node.IsSelected)
		{
			SelectedPathClick?.Invoke(sender, e);
		}
	}

	private void TreeViewAdv1_OnNodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
	{
		if (e.Node.IsSelected)
		{
			SelectedPathDoubleClick?.Invoke(sender, e);
		}
	}

	private void TreeViewAdv1_OnSelectionChanged(object sender, EventArgs e)
	{
		SelectedPathChanged?.Invoke(sender, e);
	}

	public List<(string path, bool isDirectory)> GetSelected()
	{
		return SelectionManager.OfType<FileSystemEntryNode>().Select(p => (path: p.Path, isDirectory: p is DirectoryNode)).ToList();
	}

	/// <summary>
	/// SingleOrDefault throws when more than one entry is selected. With nothing selected it
	/// returns the default tuple, so the result is null.
	/// </summary>
	public string GetSelectedPath()
	{
		return GetSelected().SingleOrDefault().path;
	}

	private void TreeViewAdv1_OnExpanded(object sender, TreeViewAdvEventArgs e)
	{
		// Every node this control creates carries a FileSystemEntryNode in Tag. For a
		// DirectoryNode, this call loads its children on first expansion.
		var node = (FileSystemEntryNode)e.Node.Tag;
		node.OnNodeExpanded();
	}

	public void RefreshTree()
	{
		var firstNode = treeViewAdv1.Root?.Children.FirstOrDefault()?.Tag;
		// Expansion state and scroll position are kept only when the first root entry is a
		// directory with the same path as Directory. For example, switching Directory from one
		// folder to another leaves refresh false, so the new tree opens with only its root
		// expanded.
		bool refresh = firstNode is DirectoryNode root && root.Path == Directory;
		var expandedPaths = new UniqueList<string>();
		int verticalScrollPosition = treeViewAdv1.VerticalScrollPosition;
		if (refresh)
		{
			foreach (var item in treeViewAdv1.AllNodes)
			{
				if (item.IsExpanded && item.Tag is DirectoryNode directoryNode)
				{
					expandedPaths.Add(directoryNode.Path);
				}
			}
		}

		var rootFileSystemEntryNode = new RootFileSystemEntryNode();

		DirectoryNode? directoryNodeRoot = null;
		if (!string.IsNullOrEmpty(Directory))
		{
			directoryNodeRoot = new DirectoryNode(Directory, Filter, DirectoriesOnly, GetPathIconFunc);
			directoryNodeRoot.SetName(Directory);
			rootFileSystemEntryNode.SubNodes.Add(directoryNodeRoot);
		}

		// A new selection manager is made on every refresh so that a changed
		// AllowDirectorySelection takes effect.
		SelectionManager = new FileSystemEntrySelectionManager(AllowDirectorySelection);
		treeViewAdv1.SelectionMode = AllowMultiSelection ? TreeSelectionMode.Multi : TreeSelectionMode.Single;
		treeViewAdv1.SetHiddenRootNode(rootFileSystemEntryNode, selectionManager: SelectionManager, expandStateProvider: null);
		if (directoryNodeRoot != null)
		{
			// The root is always expanded. Deeper folders are re-expanded only if their path was
			// recorded, and expandedPaths stays empty unless refresh is true.
			ExpandNodeAndSubNodes(directoryNodeRoot, expandedPaths);
			if (refresh)
			{
				// The scroll position is restored after the re-expansion, once the rows it
				// referred to exist again.
				treeViewAdv1.VerticalScrollPosition = verticalScrollPosition;
			}
		}

		// The selection is never carried across a refresh.
		treeViewAdv1.ClearSelection();
	}

	private void ExpandNodeAndSubNodes(DirectoryNode directoryNode, UniqueList<string> expandedPaths)
	{
		var node = treeViewAdv1.FindNodeByTag(directoryNode);
		if (node != null)
		{
			// Expanding first lets the Expanded handler load the real children, and only those
			// children are then searched for paths to re-expand recursively.
			node.Expand();
			node.Children.Where(p => p.Tag is DirectoryNode dn && expandedPaths.Contains(dn.Path)).Select(p => (DirectoryNode)p.Tag).ForEach(p => { ExpandNodeAndSubNodes(p, expandedPaths); });
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string? Directory { get; set; }
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Filter { get; set; }
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool AllowDirectorySelection { get; set; }
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool DirectoriesOnly { get; set; } // Only show directories
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool AllowMultiSelection { get; set; } // Multi selection
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool AllowFileDrag { get; set; }
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool AllowDirectoryDrag { get; set; }

	private ISelectionManager SelectionManager;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Func<string, bool, IIconDrawer?>? GetPathIconFunc { get; set; }
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Func<(string path, bool isDirectory)[], bool>? AllowDragFunc { get; set; }

	public event EventHandler? SelectedPathChanged;
	public event MouseEventHandler SelectedPathDoubleClick = default!;
	public event MouseEventHandler SelectedPathClick = default!;

	/// <summary>
	/// Refuses directory nodes when folder selection is off, and accepts every other node.
	/// </summary>
	public class FileSystemEntrySelectionManager : SimpleSelectionManager
	{
		public readonly bool CanSelectFolders;

		public FileSystemEntrySelectionManager(bool canSelectFolders)
		{
			CanSelectFolders = canSelectFolders;
		}

		protected override bool CanSelectNode(INode node)
		{
			if (!CanSelectFolders && node is DirectoryNode)
			{
				return false;
			}

			return true;
		}
	}

	public class FullPathTooptipProvider : IToolTipProvider
	{
		public string GetToolTip(TreeNodeAdv node, NodeControl nodeControl)
		{
			// Nodes whose Tag is not a FileSystemEntryNode get an empty tooltip.
			if (node.Tag is FileSystemEntryNode fileSystemEntryNode)
			{
				return fileSystemEntryNode.Path;
			}

			return string.Empty;
		}
	}

	#region TreeView child classes

	/// <summary>
	/// The displayed name is the file-name part of Path. The icon comes from the optional callback,
	/// which receives the path and whether the node is a group.
	/// </summary>
	private abstract class FileSystemEntryNode : BaseNode<FileSystemEntryNode>
	{
		public readonly string Path;

		protected FileSystemEntryNode(string path, bool isGroup, Func<string, bool, IIconDrawer?>? getPathIconFunc)
			: base(PathEx.GetFileName(path), isGroup)
		{
			Path = path;
			NodeIcon = getPathIconFunc?.Invoke(Path, isGroup);
		}

		public virtual void OnNodeExpanded() { }

		/// <summary>
		/// Entries are never exported to XML.
		/// </summary>
		public override System.Xml.XmlNode? ExportToXml(ExportImportSettings exportSettings, System.Xml.XmlDocument XmlDoc)
		{
			return null;
		}
	}

	private class DirectoryNode : FileSystemEntryNode
	{
		public DirectoryNode(string path, string filter, bool directoriesOnly, Func<string, bool, IIconDrawer?>? getPathIconFunc) : base(path, true, getPathIconFunc)
		{
			this.filter = filter;
			this.directoriesOnly = directoriesOnly;
			this.getPathIconFunc = getPathIconFunc;

			// The placeholder makes the folder expandable before its contents have been read.
			SubNodes.Add(new DummyNode());
		}

		public override bool ExpandByDefault => false;

		public override void OnNodeExpanded()
		{
			// isLoaded is set before the read, so a failed listing is not retried. The node then
			// stays empty, because the placeholder has already been cleared, and the error is only
			// logged.
			if (!isLoaded)
			{
				isLoaded = true;
				SubNodes.Clear();

				try
				{
					var entries = FS.GetEntriesEx(Path, filter, false, true);
					// Subfolders are added before files. For example, a folder holding "b.txt" and
					// "a" lists "a" first.
					foreach (var entry in entries.Where(p => p.isFolder))
					{
						SubNodes.Add(new DirectoryNode(entry.path, filter, directoriesOnly, getPathIconFunc));
					}

					if (!directoriesOnly)
					{
						foreach (var entry in entries.Where(p => !p.isFolder))
						{
							SubNodes.Add(new FileNode(entry.path, getPathIconFunc));
						}
					}
				}
				catch (Exception err)
				{
					GlobalLog.LogError(err, Path + ": " + err.Message);
				}
			}
		}

		private readonly string filter;
		private readonly bool directoriesOnly;
		private readonly Func<string, bool, IIconDrawer?>? getPathIconFunc;
		private bool isLoaded;
	}

	/// <summary>
	/// The hidden top of the tree, which owns the TreeModelEvents instance returned to the tree
	/// view.
	/// </summary>
	private class RootFileSystemEntryNode : FileSystemEntryNode
	{
		public RootFileSystemEntryNode()
			: base("Root", true, null)
		{
			treeModel = new TreeModelEvents();
		}

		public override TreeModelEvents GetTreeModelEvents()
		{
			return treeModel;
		}

		private readonly TreeModelEvents treeModel;
	}

	private class FileNode : FileSystemEntryNode
	{
		public FileNode(string path, Func<string, bool, IIconDrawer?>? getPathIconFunc) : base(path, false, getPathIconFunc)
		{
		}
	}

	/// <summary>
	/// A placeholder child that is removed when its parent directory first loads.
	/// </summary>
	private class DummyNode : FileSystemEntryNode
	{
		public DummyNode() : base("Dummy", false, null)
		{ }
	}

	#endregion
}
