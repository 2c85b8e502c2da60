/*
 * Opens a feature table only on demand through EventuallyShared, keyed by a string that is either
 * an exported loader or a plain path or connection. BaseEventualTable turns that string into a
 * FeatureTableLoader once and opens the table through the default opened-tables cache without
 * dialogs. EventualTable adds a target spatial reference and filters; each change swaps in an
 * adjusted loader and unloads a loaded table whose resource no longer matches.
 */
using System;
using System.Net;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature
{
	public class BaseEventualTable : EventuallyShared<FeatureTable>
	{
		/// <summary>
		/// Null until TableLoader resolves it from Path; the filter methods in EventualTable
		/// replace it.
		/// </summary>
		protected FeatureTableLoader loader;

		public BaseEventualTable(FeatureTableLoader tableLoader)
			: base(tableLoader.ExportToCommandLine())
		{
			loader = tableLoader;
		}

		public BaseEventualTable(string pathOrConnection)
			: base(pathOrConnection)
		{
			loader = null;
		}

		public BaseEventualTable(SharedUsageOffer<FeatureTable> tableOffer)
			: base(tableOffer.Resource.CreationInfo.ExportToCommandLine(), tableOffer)
		{
			// The offered table already carries its loader, so Path need not be parsed.
			loader = Usage.Resource.CreationInfo;
		}

		public BaseEventualTable(FeatureTable ownedTable)
			: base(ownedTable.CreationInfo.ExportToCommandLine(), OpenedFeatureTablesCache.Default.MakeShared(ownedTable))
		{
			loader = Usage.Resource.CreationInfo;
		}

		public override bool CheckPath
		{
			get { return false; }
		}

		protected FeatureTableLoader TableLoader
		{
			get
			{
				// Resolution runs only while the cached loader is null; later reads return the
				// cached value.
				if (loader is null)
				{
					try
					{
						// A Path holding HTML-encoded CreationInfo XML is decoded and parsed in
						// place, ignoring case.
						if (Path.StartsWith("&lt;CreationInfo", StringComparison.InvariantCultureIgnoreCase))
						{
							var node = XmlHelper.GetFirstNode(XmlHelper.LoadFromXml(WebUtility.HtmlDecode(Path)), "CreationInfo");
							var settings = new ExportImportSettings(null);
							loader = FeatureTableLoader.ImportLoaderFromNode(settings, node, null);
						}
						else if (Path.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) || Path.EndsWith(".layer", StringComparison.InvariantCultureIgnoreCase))
						{
							// .xml and .layer files are read from disk, using the settings that
							// the file load returns.
							var node = XmlHelper.GetFirstNode(XmlHelper.LoadFromFile(Path, out var settings), "CreationInfo");
							loader = FeatureTableLoader.ImportLoaderFromNode(settings, node, null);
						}
					}
					catch (Exception e)
					{
						// Failures are only logged, because the fallback below still produces a
						// loader.
						GlobalLog.LogWarning(e, "Could not load TableLoader from path.");
					}

					if (loader is null)
					{
						// Neither form matched or parsing failed, so the string is taken as a
						// plain path or connection.
						loader = FeatureTableLoader.CreateLoader(Path);
					}
				}

				return loader;
			}
		}

		protected override SharedUsage<FeatureTable> LoadUsage()
		{
			return TableLoader.OpenExistingShared(ProcessInfo.NoDialog, OpenedFeatureTablesCache.Default, null, null, null);
		}
	}

	public class EventualTable : BaseEventualTable
	{
		/// <summary>
		/// Null unless set, or the DestSpatRef of an offered or owned table.
		/// </summary>
		private ISpatRef targetSpatRef;

		public EventualTable(FeatureTableLoader tableLoader)
			: base(tableLoader)
		{
			targetSpatRef = null;
		}

		public EventualTable(string pathOrConnection)
			: base(pathOrConnection)
		{
			targetSpatRef = null;
		}

		public EventualTable(SharedUsageOffer<FeatureTable> tableOffer)
			: base(tableOffer)
		{
			targetSpatRef = Usage.Resource.DestSpatRef;
		}

		public EventualTable(FeatureTable ownedTable)
			: base(ownedTable)
		{
			targetSpatRef = Usage.Resource.DestSpatRef;
		}

		public override bool CheckPath
		{
			get { return false; }
		}

		public ISpatRef TargetSpatRef
		{
			get
			{
				return targetSpatRef;
			}
			set
			{
				targetSpatRef = value;
				// Unloading only on a mismatch keeps an equivalent table that is already open.
				if (IsLoaded && !Usage.Resource.IsSameLoader(loader, TargetSpatRef))
					Unload();
			}
		}

		public virtual void SetFilter(string filter)
		{
			loader = TableLoader.GetWithAdjustedWhereClause(filter);
			if (IsLoaded && !Usage.Resource.IsSameLoader(loader, TargetSpatRef))
				Unload();
		}

		public virtual void SetFilter(DGeometry filter)
		{
			loader = TableLoader.GetWithAdjustedFilterGeometry(filter);
			if (IsLoaded && !Usage.Resource.IsSameLoader(loader, TargetSpatRef))
				Unload();
		}

		public virtual void SetFilter(DGeometry geometry, string whereclause)
		{
			// The geometry filter is applied first and the where clause second, each to the
			// previous result, so one loader carries both.
			loader = TableLoader.GetWithAdjustedFilterGeometry(geometry);
			loader = loader.GetWithAdjustedWhereClause(whereclause);
			if (IsLoaded && !Usage.Resource.IsSameLoader(loader, TargetSpatRef))
				Unload();
		}

		public virtual void SetFilter(WorkingUnitFilter filter)
		{
			loader = TableLoader.GetWithAdjustedWorkingUnitFilter(filter);
			if (IsLoaded && !Usage.Resource.IsSameLoader(loader, TargetSpatRef))
				Unload();
		}

		protected override SharedUsage<FeatureTable> LoadUsage()
		{
			// Unlike the base class, passes TargetSpatRef when opening the table.
			return TableLoader.OpenExistingShared(ProcessInfo.NoDialog, OpenedFeatureTablesCache.Default, TargetSpatRef, null, null);
		}
	}
}
