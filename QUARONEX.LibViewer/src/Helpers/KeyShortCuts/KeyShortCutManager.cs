/*
 * Keeps a map from a command type string to a pair of shortcut keys and moves it to and from an
 * XML file. The file has a KeyShortCuts root with one KeyShortCut element per entry, each carrying
 * Type, Key1 and Key2 attributes. Loading clears the map and then calls SetKeyShortCut for each
 * element, so a later element with the same Type replaces an earlier one. SetKeys gives a command
 * its stored pair, or the command's own default keys when its type string has no entry.
 */
using System.Xml;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public sealed class KeyShortCutManager
{
	/// <summary>
	/// The pair of keys stored for each type string. As a readonly struct it is copied by value, so
	/// the map made by CreateCopy shares no mutable entries with this one.
	/// </summary>
	private readonly struct KeysShortCuts
	{
		public readonly Keys Key1;
		public readonly Keys Key2;

		public KeysShortCuts(Keys key1, Keys key2)
		{
			this.Key1 = key1;
			this.Key2 = key2;
		}
	}

	private readonly Dictionary<string, KeysShortCuts> keyShortCuts = new();

	public KeyShortCutManager CreateCopy()
	{
		KeyShortCutManager manager = new();
		foreach (var p in keyShortCuts)
			manager.keyShortCuts.Add(p.Key, p.Value);
		return manager;
	}

	public void LoadFromFile(string filePath)
	{
		var xmlDoc = XmlHelper.LoadFromFile(filePath, out ExportImportSettings importSetings);
		LoadFromXml(importSetings, xmlDoc);
	}

	public void LoadFromXml(ExportImportSettings importSettings, XmlDocument xmlDoc)
	{
		// Clearing first drops entries that are absent from the XML. If reading fails partway, the
		// map keeps only the elements read before the failure.
		this.keyShortCuts.Clear();

		var errorLogger = new ImportErrorLogger();

		try
		{
			var keyShortCutsNode = xmlDoc.SelectSingleNode("KeyShortCuts")!;
			foreach (XmlNode node in keyShortCutsNode.ChildNodes)
			{
				string typeStr = null!;
				XmlHelper.importAttribute(importSettings, node, "Type", ref typeStr, errorLogger);
				Keys key1 = default;
				XmlHelper.importAttribute(importSettings, node, "Key1", ref key1, errorLogger);
				Keys key2 = default;
				XmlHelper.importAttribute(importSettings, node, "Key2", ref key2, errorLogger);

				// An element whose Type import left the string null is skipped. Key1 and Key2 stay
				// at their default, Keys.None, unless the import set them.
				if (typeStr != null)
					SetKeyShortCut(typeStr, key1, key2);
			}
		}
		catch (Exception ex)
		{
			// Any exception is logged instead of thrown, including the NullReferenceException
			// raised when the document has no KeyShortCuts node. The finally block then reports
			// the collected errors once.
			errorLogger.LogException(ex);
		}
		finally
		{
			errorLogger.GlobalLogErrorIfAny(null);
		}
	}

	public void SaveKeyShortCutsToFile(string filePath)
	{
		var exportSettings = new ExportImportSettings(Path.GetDirectoryName(filePath)!);
		var xmlDoc = XmlHelper.CreateEmptyDoc();
		XmlNode mainNode = XmlHelper.createNode(xmlDoc, xmlDoc, "KeyShortCuts");
		foreach (var p in keyShortCuts)
		{
			XmlNode node = XmlHelper.createNode(xmlDoc, mainNode, "KeyShortCut");

			XmlHelper.exportAttribute(exportSettings, xmlDoc, node, "Type", p.Key);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, node, "Key1", p.Value.Key1);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, node, "Key2", p.Value.Key2);
		}

		xmlDoc.Save(filePath);
	}

	public bool TryGetKeyShortCut(string typeStr, out Keys key1, out Keys key2)
	{
		if (keyShortCuts.TryGetValue(typeStr, out var keyShortCut))
		{
			key1 = keyShortCut.Key1;
			key2 = keyShortCut.Key2;
			return true;
		}

		key1 = default;
		key2 = default;
		return false;
	}

	public void SetKeyShortCut(string typeStr, Keys key1, Keys key2)
	{
		KeysShortCuts k = new(key1, key2);
		// A new type string is added and an existing one is overwritten, so duplicate type strings
		// never throw.
		if (keyShortCuts.TryAdd(typeStr, k))
			return;

		keyShortCuts[typeStr] = k;
	}

	public bool RemoveKeyShortCut(string typeStr) => this.keyShortCuts.Remove(typeStr);

	public void SetKeys(IKeyControl mapCommand)
	{
		string typeStr = mapCommand.GetTypeString();

		if (TryGetKeyShortCut(typeStr, out var key1, out var key2))
		{
			mapCommand.Key1 = key1;
			mapCommand.Key2 = key2;
		}
		else
		{
			mapCommand.Key1 = mapCommand.DefaultKey1;
			mapCommand.Key2 = mapCommand.DefaultKey2;
		}
	}
}
