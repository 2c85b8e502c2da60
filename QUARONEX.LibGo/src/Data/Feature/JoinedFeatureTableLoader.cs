/*
 * Describes a feature table made by joining the tables of two other loaders on one named column
 * each, with a flag per side that keeps rows finding no match. The combined connection string is
 * built as "Joined||left||right" and is split apart again when a connection is adjusted. Export
 * and import write and read both child loaders, the two column names and the two flags under one
 * CreationInfo element. Opening opens both sources, looks up the join columns by name, and lets a
 * JoinedFeatureTableUpdater fill a new empty FeatureTable named after this loader. The shared path
 * takes the sources from the cache and registers the result there.
 */
using System;
using System.Data;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class JoinedFeatureTableLoader : FeatureTableLoader
{
	private readonly FeatureTableLoader featClassLoader;
	private readonly string featClassJoinColumnName;
	private readonly bool includeUnjoinedLeft;

	private readonly FeatureTableLoader dataTableLoader;
	private readonly string dataTableJoinColumnName;
	private readonly bool includeUnjoinedRight;

	/// <summary>
	/// A join counts as temporary as soon as either of its sources is temporary.
	/// </summary>
	public override bool IsTempFeatureTable => featClassLoader.IsTempFeatureTable || dataTableLoader.IsTempFeatureTable;

	/// <summary>
	/// The joined result offers no where-clause or geometry filtering.
	/// </summary>
	public override bool SupportsFilterWhereClause => false;

	public override bool SupportsFilterGeometry => false;

	/// <summary>
	/// Only each table's CreationInfo loader and the join column names are kept, so this loader can
	/// reopen both tables itself later.
	/// </summary>
	public static JoinedFeatureTableLoader Create(FeatureTable featClass, DataColumn featClassJoinColumn, bool includeUnjoinedLeft, FeatureTable dataTable, DataColumn dataTableJoinColumn, bool includeUnjoinedRight)
	{
		return new JoinedFeatureTableLoader(
				featClass.CreationInfo, featClassJoinColumn.ColumnName, includeUnjoinedLeft,
				dataTable.CreationInfo, dataTableJoinColumn.ColumnName, includeUnjoinedRight);
	}

	/// <summary>
	/// The base gets connection "Joined||" plus both child connections and name
	/// "Joined_&lt;left&gt;_&lt;right&gt;"; special column names, shape type, Z awareness and
	/// source spatial reference come from the left loader, and the other base arguments are null.
	/// </summary>
	private JoinedFeatureTableLoader(FeatureTableLoader featClassLoader, string featClassJoinColumnName, bool includeUnjoinedLeft,
		FeatureTableLoader dataTableLoader, string dataTableJoinColumnName, bool includeUnjoinedRight) :
		base("Joined||" + featClassLoader.Connection + "||" + dataTableLoader.Connection, null, "Joined_" + featClassLoader.Name + "_" + dataTableLoader.Name, null,
		featClassLoader.SpecialColumnNames, null, null, null, featClassLoader.ShapeTypeSetting, featClassLoader.ZAwareSetting, featClassLoader.SrcSpatRefSetting, null)
	{
		this.featClassLoader = featClassLoader;
		this.featClassJoinColumnName = featClassJoinColumnName;
		this.includeUnjoinedLeft = includeUnjoinedLeft;

		this.dataTableLoader = dataTableLoader;
		this.dataTableJoinColumnName = dataTableJoinColumnName;
		this.includeUnjoinedRight = includeUnjoinedRight;
	}

	/// <summary>
	/// Index 0 is the "Joined" prefix. The left connection takes as many parts as the left
	/// loader's current connection has, and the remaining parts form the right connection.
	/// </summary>
	public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
	{
		string[] parts = adjustedConnection.Split(new string[] { "||" }, StringSplitOptions.None);
		// Example: current left connection "a||b" has 2 parts; adjusted "Joined||A||B||C" splits
		// into 4 parts, so the left loader gets parts 1 to 2, "A||B", and the right gets part 3,
		// "C". The adjusted left connection must keep as many "||" separators as the current one.
		int leftPartCount = featClassLoader.Connection.Split(new string[] { "||" }, StringSplitOptions.None).Length;
		var adjustedFeatClassLoader = featClassLoader.GetWithAdjustedConnection(string.Join("||", parts, 1, leftPartCount));
		var adjustedDataTableLoader = dataTableLoader.GetWithAdjustedConnection(string.Join("||", parts, 1 + leftPartCount, parts.Length - 1 - leftPartCount));
		// Only the child loaders change; the join column names and unjoined flags are carried
		// over.
		return new JoinedFeatureTableLoader(
			adjustedFeatClassLoader, featClassJoinColumnName, includeUnjoinedLeft,
			adjustedDataTableLoader, dataTableJoinColumnName, includeUnjoinedRight);
	}

	public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument xmlDoc)
	{
		// The element names MainFeatureClass and JoinedFeatureClass and the four value names must
		// match those read in ImportFromXml.
		XmlNode creationInfoNode = xmlDoc.CreateElement("CreationInfo");
		XmlHelper.exportAttribute(exportSettings, xmlDoc, creationInfoNode, "Type", XmlHelper.GetTypeString(getExportType()));
		XmlNode featClassNode = xmlDoc.CreateElement("MainFeatureClass");
		XmlNode featClassLoaderNode = featClassLoader.ExportToXml(exportSettings, xmlDoc);
		featClassNode.AppendChild(featClassLoaderNode);
		creationInfoNode.AppendChild(featClassNode);
		XmlNode dataTableNode = xmlDoc.CreateElement("JoinedFeatureClass");
		XmlNode dataTableLoaderNode = dataTableLoader.ExportToXml(exportSettings, xmlDoc);
		dataTableNode.AppendChild(dataTableLoaderNode);
		creationInfoNode.AppendChild(dataTableNode);
		XmlHelper.exportValue(exportSettings, xmlDoc, creationInfoNode, "MainJoinColumn", featClassJoinColumnName);
		XmlHelper.exportValue(exportSettings, xmlDoc, creationInfoNode, "OtherJoinColumn", dataTableJoinColumnName);
		XmlHelper.exportValue(exportSettings, xmlDoc, creationInfoNode, "MainIncludeUnjoined", includeUnjoinedLeft);
		XmlHelper.exportValue(exportSettings, xmlDoc, creationInfoNode, "OtherIncludeUnjoined", includeUnjoinedRight);
		return creationInfoNode;
	}

	public static JoinedFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		// Both child loaders are rebuilt from the nested elements written by ExportToXml.
		FeatureTableLoader loader1 = FeatureTableLoader.ImportLoader(importSettings, xmlNode.SelectSingleNode("MainFeatureClass"), errorLogger);
		FeatureTableLoader loader2 = FeatureTableLoader.ImportLoader(importSettings, xmlNode.SelectSingleNode("JoinedFeatureClass"), errorLogger);

		string featureJoinColumnName = null;
		XmlHelper.importValue(importSettings, xmlNode, "MainJoinColumn", ref featureJoinColumnName, errorLogger);
		string dataJoinColumnName = null;
		XmlHelper.importValue(importSettings, xmlNode, "OtherJoinColumn", ref dataJoinColumnName, errorLogger);
		bool includeUnjoinedLeft = false;
		// The include-unjoined flags are optional values and start as false, unlike the join
		// column names, which are read with importValue.
		XmlHelper.importOptionalValue(importSettings, xmlNode, "MainIncludeUnjoined", ref includeUnjoinedLeft, errorLogger);
		bool includeUnjoinedRight = false;
		XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherIncludeUnjoined", ref includeUnjoinedRight, errorLogger);

		return new JoinedFeatureTableLoader(loader1, featureJoinColumnName, includeUnjoinedLeft, loader2, dataJoinColumnName, includeUnjoinedRight);
	}

	protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
	{
		// Both sources are opened with the same destination spatial reference and transforms,
		// wrapped in owned usages and handed to the updater through OfferTransfer.
		using (var featClass = OwnedUsage.Create(this.featClassLoader.OpenExisting(processInfo, destSpatRef, fwTransform, bwTransform)))
		using (var dataTable = OwnedUsage.Create(this.dataTableLoader.OpenExisting(processInfo, destSpatRef, fwTransform, bwTransform)))
		{
			// DataColumnCollection returns null for a name it does not hold, and that null is
			// passed on to the updater unchanged.
			var featClassColumn = featClass.Resource.Columns[featClassJoinColumnName];
			var dataTableColumn = dataTable.Resource.Columns[dataTableJoinColumnName];

			FeatureTable joinedTable = new FeatureTable
			{
				TableName = this.Name
			};
			// The updater is built only for its effect on joinedTable; the instance itself is not
			// stored here.
			new JoinedFeatureTableUpdater<FeatureTable>(processInfo,
				joinedTable, this, destSpatRef, fwTransform, bwTransform,
				featClass.OfferTransfer(), featClassColumn, includeUnjoinedLeft,
				dataTable.OfferTransfer(), dataTableColumn, includeUnjoinedRight,
				false);
			return joinedTable;
		}
	}

	protected override SharedUsage<FeatureTable> OpenExistingSharedInternal(
		ProcessInfo processInfo, OpenedFeatureTablesCache cache, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
	{
		// Sources are requested through the cache, so a table that is already open can be reused.
		using (var featClass = this.featClassLoader.OpenExistingShared(processInfo, cache, destSpatRef, fwTransform, bwTransform))
		using (var dataTable = this.dataTableLoader.OpenExistingShared(processInfo, cache, destSpatRef, fwTransform, bwTransform))
		{
			var featClassColumn = featClass.Resource.Columns[featClassJoinColumnName];
			var dataTableColumn = dataTable.Resource.Columns[dataTableJoinColumnName];

			FeatureTable joinedTable = new FeatureTable
			{
				TableName = this.Name
			};
			// Unlike the owned path, this passes null transforms to the updater and shares the
			// sources through OfferShare.
			new JoinedFeatureTableUpdater<FeatureTable>(processInfo,
				joinedTable, this, destSpatRef, null, null,
				featClass.OfferShare(), featClassColumn, includeUnjoinedLeft,
				dataTable.OfferShare(), dataTableColumn, includeUnjoinedRight,
				false);
			// The joined table is registered in the same cache that supplied its sources.
			return cache.MakeShared(joinedTable);
		}
	}
}
