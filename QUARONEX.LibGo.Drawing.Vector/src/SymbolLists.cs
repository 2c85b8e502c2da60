using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A list of polygon, line and marker symbols.
/// </summary>
public class SymbolLists {
	private bool allowNewFiles;

	/// <summary>
	/// A flag that indicates whether new files may be added to the list.
	/// </summary>
	public bool AllowNewFiles {
		set { allowNewFiles = value; }
		get { return allowNewFiles; }
	}

	#region VectorMap definitions

	/// <summary>
	/// A list of all available multi pen symbols - all symbols that may be used to draw lines.
	/// </summary>
	public readonly SymbolList<MultiPen> MultiPens = new SymbolList<MultiPen>();
	/// <summary>
	/// A list of all available 3D line symbols - all symbols that may be used to draw lines.
	/// </summary>
	public readonly SymbolList<LineSymbol3D> LineSymbols3D = new SymbolList<LineSymbol3D>();
	/// <summary>
	/// A list of all available fill brushes - all symbols that may be used to fill a polygon.
	/// </summary>
	public readonly SymbolList<FillBrush> FillBrushes = new SymbolList<FillBrush>();
	/// <summary>
	/// A list of all available 3D materials - all symbols that may be used to fill a polygon for 3D visualization.
	/// </summary>
	public readonly SymbolList<Material3D> Materials3D = new SymbolList<Material3D>();
	/// <summary>
	/// A list of all available multi point symbols - all symbols that may be used to mark special points.
	/// </summary>
	public readonly SymbolList<MultiPointSymbol> MultiPointSymbols = new SymbolList<MultiPointSymbol>();
	/// <summary>
	/// A list of all available 3D multi point symbols - all symbols that may be used to mark special points.
	/// </summary>
	public readonly SymbolList<MultiPointSymbol3D> MultiPointSymbols3D = new SymbolList<MultiPointSymbol3D>();
	/// <summary>
	/// A list of all available labelings.
	/// </summary>
	public readonly SymbolList<Labeling> Labelings = new SymbolList<Labeling>();
	/// <summary>
	/// A list of all available label placements in 3D.
	/// </summary>
	public readonly SymbolList<LabelPlacement3D> LabelPlacements3D = new SymbolList<LabelPlacement3D>();

	#endregion

	#region loading and saving
	/// <summary>
	/// Creates new instance.
	/// </summary>
	public SymbolLists(bool allowNewFiles = true) {
		// When omitted, the flag defaults to true, so new files are allowed.
		this.allowNewFiles = allowNewFiles;
	}

	/// <summary>
	/// Saves the symbols in a given file - same rules like for <see cref="SaveSymbols(string, IEnumerable{MultiPen}, IEnumerable{LineSymbol3D}, IEnumerable{FillBrush}, IEnumerable{Material3D},
	/// IEnumerable{MultiPointSymbol}, IEnumerable{MultiPointSymbol3D}, IEnumerable{Labeling}, IEnumerable{LabelPlacement3D}, bool)"/> are applied, but each symbol category is read from the somewhat corresponding
	/// list in the current Lists object.
	/// </summary>
	/// <param name="file">A name of the file to save the data.</param>
	public void SaveCustomSymbols(string file) {
		// saveDefaults is false here, so built-in symbols are left out and only user-added symbols
		// reach the file.
		SaveSymbols(file, MultiPens, LineSymbols3D, FillBrushes, Materials3D, MultiPointSymbols, MultiPointSymbols3D, Labelings, LabelPlacements3D, false);
	}

	/// <summary>
	/// Saves the symbols in a given file. Each symbol category is saved in a file that is uploaded by the corresponding
	/// collection (<see cref="MultiPens"/>, <see cref="FillBrushes"/> and <see cref="MultiPointSymbols"/>).
	/// </summary>
	/// <param name="file">A name of the file to save the data.</param>
	/// <param name="lineSymbols">An enumerable with symbols for drawing lines.</param>
	/// <param name="lineSymbols3D">An enumerable with 3D symbols for drawing lines.</param>
	/// <param name="fillSymbols">An enumerable with brushes for filling polygons.</param>
	/// <param name="materials3D">An enumerable with 3D materials for mapping polygons to 3D surfaces.</param>
	/// <param name="pointSymbols">An enumerable with symbols for placing points in the map.</param>
	/// <param name="pointSymbols3D">An enumerable with 3D symbols for placing points in the space.</param>
	/// <param name="labelings">An enumerable with label stylings.</param>
	/// <param name="labelPlacements3D">An enumerable with symbols how to place label texts in 3D space.</param>
	/// <param name="saveDefaults">True if also symbols that would be loaded as default symbols should be saved.</param>
	/// <remarks>
	/// <paramref name="saveDefaults"/> should be true if the symbols should be loaded in an independent way (e.g, from other software).
	/// 
	/// Let's say the symbol collection contained a symbol with the name A, but in a different style than the default
	/// symbol with the same name. If saveDefaults is false, the method would skip the symbol and won't save it with the value
	/// of A.
	/// 
	/// Keep in mind that <see cref="LoadSymbols(ExportImportSettings, XmlDocument, bool, bool, ImportErrorLogger)"/> has no parameter to ignore default symbols.
	/// It ignores symbols that are to be replaced with default symbols if more symbols with the same code are found
	/// in the collection.
	/// </remarks>
	public void SaveSymbols(string file, IEnumerable<MultiPen> lineSymbols, IEnumerable<LineSymbol3D> lineSymbols3D, IEnumerable<FillBrush> fillSymbols,
		IEnumerable<Material3D> materials3D, IEnumerable<MultiPointSymbol> pointSymbols, IEnumerable<MultiPointSymbol3D> pointSymbols3D,
		IEnumerable<Labeling> labelings, IEnumerable<LabelPlacement3D> labelPlacements3D, bool saveDefaults) {
		// Relative resource paths are resolved against the folder of the target file, so the
		// settings must be built from that folder before any symbol is exported.
		ExportImportSettings settings = new(Path.GetDirectoryName(file)!, false, true);

		XmlDocument xmlDoc = XmlHelper.CreateEmptyDoc();
		XmlNode rootNode = xmlDoc.CreateElement("Symbols");
		xmlDoc.AppendChild(rootNode);

		//multi pens
		if(lineSymbols != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("LineSymbols");
			foreach(MultiPen ms in lineSymbols) {
				// Default symbols are skipped unless saveDefaults is set, so a file saved with
				// false only reloads correctly where the same defaults are loaded first.
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("MultiPen");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			// The category element is appended even when every symbol was skipped, so an empty
			// list still writes an empty element; only a null enumerable omits it.
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//3D line symbols
		if(lineSymbols3D != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("LineSymbols3D");
			foreach(LineSymbol3D ls in lineSymbols3D) {
				if(!saveDefaults && ls.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("LineSymbol3D");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ls);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//fill brushes
		if(fillSymbols != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("FillSymbols");
			foreach(FillBrush fs in fillSymbols) {
				if(!saveDefaults && fs.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("FillBrush");
				XmlHelper.ExportResourceToXml(settings, symbolNode, fs);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//3D materials
		if(materials3D != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("Materials3D");
			foreach(Material3D ms in materials3D) {
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("Material3D");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//multi point symbols
		if(pointSymbols != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("PointSymbols");
			foreach(MultiPointSymbol ms in pointSymbols) {
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("MultiPointSymbol");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//3D multi point symbols
		if(pointSymbols3D != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("PointSymbols3D");
			foreach(MultiPointSymbol3D ms in pointSymbols3D) {
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("MultiPointSymbol3D");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//labelings
		if(labelings != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("LabelStyles");
			foreach(Labeling ms in labelings) {
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("LabelStyle");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		//label placements in 3D
		if(labelPlacements3D != null) {
			XmlNode symbolsCollectionNode = xmlDoc.CreateElement("LabelPlacements3D");
			foreach(LabelPlacement3D ms in labelPlacements3D) {
				if(!saveDefaults && ms.IsDefaultSymbol) continue;
				XmlNode symbolNode = xmlDoc.CreateElement("LabelPlacement3D");
				XmlHelper.ExportResourceToXml(settings, symbolNode, ms);
				symbolsCollectionNode.AppendChild(symbolNode);
			}
			rootNode.AppendChild(symbolsCollectionNode);
		}

		// The whole document is built in memory and written once at the end, so an exception while
		// exporting any symbol leaves an existing file untouched.
		xmlDoc.Save(file);
	}

	/// <summary>
	/// Loads the symbols from a given file.
	/// </summary>
	/// <param name="file">A name of the file.</param>
	/// <param name="defaultSymbols">True if the symbols should be loaded as default symbols that cannot be modified.</param>
	/// <param name="checkDuplicates">True if symbols with the same name should not be loaded again.</param>
	/// <param name="errorLogger">An error logger.</param>
	/// <returns>The number of loaded symbols.</returns>
	public int LoadSymbols(string file, bool defaultSymbols, bool checkDuplicates, ImportErrorLogger errorLogger) {
		int iLoaded = 0;
		try {
			if(File.Exists(file)) {
				// A missing file is not an error: nothing is loaded, nothing is logged and 0 is
				// returned.
				XmlDocument xmlDoc = XmlHelper.LoadFromFile(file, out ExportImportSettings importSettings);
				iLoaded = LoadSymbols(importSettings, xmlDoc, defaultSymbols, checkDuplicates, errorLogger);
			}
		} catch(Exception e) {
			// Any failure while reading or parsing is logged instead of thrown; the count returned
			// is then 0 even if some symbols were added before the failure.
			errorLogger.LogException(e);
		}
		return iLoaded;
	}

	/// <summary>
	/// Loads symbols from an XML resource.
	/// </summary>
	/// <param name="importSettings">Import settings, usually based on the XML file.</param>
	/// <param name="xmlDoc">An XML doc to load from.</param>
	/// <param name="defaultSymbols">True if the symbols should be loaded as default symbols that cannot be modified.</param>
	/// <param name="checkDuplicates">True if symbols with the same name should not be loaded again.</param>
	/// <param name="errorLogger">An error logger.</param>
	/// <returns>The number of loaded symbols.</returns>
	public int LoadSymbols(ExportImportSettings importSettings, XmlDocument xmlDoc, bool defaultSymbols, bool checkDuplicates, ImportErrorLogger errorLogger) {
		int iLoaded = 0;
		// A null document loads nothing and returns 0 without logging.
		if(xmlDoc == null)
			return iLoaded;
		try {
			// Fill brushes and 3D materials are loaded before line and point symbols; this order
			// differs from the save order.
			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/FillSymbols/FillBrush")) {
				FillBrush brush = XmlHelper.ImportResourceFromXml<FillBrush>(importSettings, n, errorLogger, FillBrush.ImportFromXml);
				// A null result means this node could not be imported; it is skipped and the
				// remaining nodes are still read.
				if(brush != null) {
					// The flag is only ever set here, never cleared, so a symbol that is already a
					// default stays one when loaded with defaultSymbols false.
					if(defaultSymbols) brush.IsDefaultSymbol = true;
					// The count only grows when Add reports that the symbol was stored; with
					// checkDuplicates a symbol rejected as a duplicate is not counted.
					if(FillBrushes.Add(brush, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/Materials3D/Material3D")) {
				Material3D material3D = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, Material3D.ImportFromXml);
				if(material3D != null) {
					if(defaultSymbols) material3D.IsDefaultSymbol = true;
					if(Materials3D.Add(material3D, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/LineSymbols/MultiPen")) {
				MultiPen ms = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, MultiPen.ImportFromXml);
				if(ms != null) {
					if(defaultSymbols) ms.IsDefaultSymbol = true;
					if(MultiPens.Add(ms, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/LineSymbols3D/LineSymbol3D")) {
				LineSymbol3D ms = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, LineSymbol3D.ImportFromXml);
				if(ms != null) {
					if(defaultSymbols) ms.IsDefaultSymbol = true;
					if(LineSymbols3D.Add(ms, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/PointSymbols/MultiPointSymbol")) {
				MultiPointSymbol symbol = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, MultiPointSymbol.ImportFromXml);
				if(symbol != null) {
					if(defaultSymbols) symbol.IsDefaultSymbol = true;
					if(MultiPointSymbols.Add(symbol, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/PointSymbols3D/MultiPointSymbol3D")) {
				MultiPointSymbol3D symbol = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, MultiPointSymbol3D.ImportFromXml);
				if(symbol != null) {
					if(defaultSymbols) symbol.IsDefaultSymbol = true;
					if(MultiPointSymbols3D.Add(symbol, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/LabelStyles/LabelStyle")) {
				Labeling labeling = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, Labeling.ImportFromXml);
				if(labeling != null) {
					if(defaultSymbols) labeling.IsDefaultSymbol = true;
					if(Labelings.Add(labeling, checkDuplicates))
						iLoaded++;
				}
			}

			foreach(XmlNode n in xmlDoc.SelectNodes("Symbols/LabelPlacements3D/LabelPlacement3D")) {
				LabelPlacement3D symbol = XmlHelper.ImportResourceFromXml(importSettings, n, errorLogger, LabelPlacement3D.ImportFromXml);
				if(symbol != null) {
					if(defaultSymbols) symbol.IsDefaultSymbol = true;
					if(LabelPlacements3D.Add(symbol, checkDuplicates))
						iLoaded++;
				}
			}
		} catch(Exception e) {
			errorLogger.LogException(e);
		}

		return iLoaded;
	}


	#endregion

	#region Copy()

	/// <summary>
	/// Copies the symbols to another instance.
	/// </summary>
	/// <param name="copy">The destination instance. Its previous collections are cleared and replaced with the new ones.</param>
	public void CopyTo(SymbolLists copy) {
		// Each destination list is cleared first, so symbols it held before are lost rather than
		// merged.
		copy.MultiPens.Clear();
		// The capacity is set to the exact source count before adding, so the destination holds
		// all copied items without growing again.
		copy.MultiPens.Capacity = this.MultiPens.Count;
		// The same symbol instances are added, so both SymbolLists share them and a change to a
		// symbol shows in both.
		copy.MultiPens.AddRange(this.MultiPens);

		copy.FillBrushes.Clear();
		copy.FillBrushes.Capacity = this.FillBrushes.Count;
		copy.FillBrushes.AddRange(this.FillBrushes);

		copy.MultiPointSymbols.Clear();
		copy.MultiPointSymbols.Capacity = this.MultiPointSymbols.Count;
		copy.MultiPointSymbols.AddRange(this.MultiPointSymbols);

		copy.MultiPointSymbols3D.Clear();
		copy.MultiPointSymbols3D.Capacity = this.MultiPointSymbols3D.Count;
		copy.MultiPointSymbols3D.AddRange(this.MultiPointSymbols3D);

		copy.Labelings.Clear();
		copy.Labelings.Capacity = this.Labelings.Count;
		copy.Labelings.AddRange(this.Labelings);

		copy.LabelPlacements3D.Clear();
		copy.LabelPlacements3D.Capacity = this.LabelPlacements3D.Count;
		copy.LabelPlacements3D.AddRange(this.LabelPlacements3D);

		copy.LineSymbols3D.Clear();
		copy.LineSymbols3D.Capacity = this.LineSymbols3D.Count;
		copy.LineSymbols3D.AddRange(this.LineSymbols3D);

		copy.Materials3D.Clear();
		copy.Materials3D.Capacity = this.Materials3D.Count;
		copy.Materials3D.AddRange(this.Materials3D);
	}

	#endregion

}
