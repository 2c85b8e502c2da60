/*
 * Builds the shortcut settings tree under one parent node and checks that tree for key clashes.
 * AddKeyControl files each command under a category group node, which is created on first use and
 * reused afterwards. A command with no category falls back to the default category. CreateFolder
 * adds a subfolder with its own creator, so category lookups are kept per folder. When a key is
 * set on a node, the clash check walks only the subtree below this creator's parent node and lists
 * other commands bound to the same key. If the user agrees, it clears that key from them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public class ShortCutSettingsCreator
{
	private readonly BaseShortCutNode parentNode;
	private readonly string defaultCategory;

	private readonly Dictionary<string, GroupShortCutNode> categories = new();

	public ShortCutSettingsCreator(BaseShortCutNode parentNode, string defaultCategory)
	{
		this.parentNode = parentNode;
		this.defaultCategory = defaultCategory;
	}

	public ShortCutSettingsCreator CreateFolder(string folderName, string defaultCategory)
	{
		GroupShortCutNode node = new(folderName);
		parentNode.SubNodes.Add(node);
		return new ShortCutSettingsCreator(node, defaultCategory);
	}

	public void AddKeyControl(IKeyControl keyControl)
	{
		string? category = keyControl.Category;
		category ??= defaultCategory;

		if (!categories.TryGetValue(category, out var catNode))
		{
			catNode = new GroupShortCutNode(category);
			categories.Add(category, catNode);
			parentNode.SubNodes.Add(catNode);
		}

		catNode.SubNodes.Add(new KeyShortCutNode(this, keyControl));
	}

	public void CheckOtherKeyControlsForSameKey(IKeyControl keyControl, Keys key)
	{
		// Keys.None means unassigned, so it never counts as a clash.
		if (key == Keys.None)
			return;

		List<Tuple<string, KeyShortCutNode>> otherKeyControls = new();

		CheckOtherKeyControlsForSameKey(parentNode, string.Empty, keyControl, key, otherKeyControls);

		if (otherKeyControls.Count > 0)
		{
			using var sw = new StringWriter();
			sw.Write(otherKeyControls[0].Item1);
			for (int i = 1; i < otherKeyControls.Count; i++)
			{
				sw.Write('\n');
				sw.Write(otherKeyControls[i].Item1);
			}

			// The prompt lists the path of each clashing command on its own line, in the form
			// Folder \ Category \ Command.
			if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.Same_key_also_used_for_ + '\n' + sw +
				'\n' + '\n' + ResLibViewerStrings.Do_you_want_to_remove_the_key_from_the_other_command_s__, ResLibViewerStrings.Key_already_used,
				MessageBoxExButtons.YesNo, MessageBoxExIcon.Warning) == MessageBoxExResult.Yes)
			{
				foreach (var tup in otherKeyControls)
				{
					// Both key slots are checked because the clash may sit in either one. The
					// command being edited keeps its key.
					if (tup.Item2.MapCommand.Key1 == key)
						tup.Item2.MapCommand.Key1 = Keys.None;
					if (tup.Item2.MapCommand.Key2 == key)
						tup.Item2.MapCommand.Key2 = Keys.None;
				}
			}
		}
	}

	private static void CheckOtherKeyControlsForSameKey(BaseShortCutNode parentNode, string path, IKeyControl keyControl,
		Keys key, List<Tuple<string, KeyShortCutNode>> others)
	{
		foreach (var n in parentNode.SubNodes)
		{
			if (n is KeyShortCutNode keyShortCutNode)
			{
				// The reference check skips the command being edited, so its own key is not
				// reported as a clash.
				if (!ReferenceEquals(keyShortCutNode.MapCommand, keyControl))
				{
					if (keyShortCutNode.MapCommand.Key1 == key || keyShortCutNode.MapCommand.Key2 == key)
						others.Add(new Tuple<string, KeyShortCutNode>(path + keyShortCutNode.MapCommand.Text, keyShortCutNode));
				}
			}
			// Each group adds its name and " \ " to the path before recursing, which builds the
			// paths shown in the prompt.
			if (!n.IsLeaf)
				CheckOtherKeyControlsForSameKey(n, path + n.Name + " \\ ", keyControl, key, others);
		}
	}
}
