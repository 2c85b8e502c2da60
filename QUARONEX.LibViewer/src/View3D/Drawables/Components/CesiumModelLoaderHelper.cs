/*
 * Builds a pruned in-memory tile tree from a Cesium 3D Tiles tileset and can copy that tree into a
 * local package. GetTileset reads the root tileset and rebuilds its children through cleanChildren
 * and AddCleanedAndExpandedTileToList. These drop tiles outside an optional extent, flatten coarse
 * or empty tiles, and inline referenced sub-tileset JSON files using a helper from GetSubHelper.
 * Work can run on a shared ActionQueueWorker, so callers wait on it before reading results. A
 * shared counter caps the tile count. PackTileset walks the finished tree, writes each tile's
 * content to Data/tileN.glb and serializes the rewritten tileset, with file-based and web-cached
 * subclasses supplying the bytes.
 */
using QUARONEX.LibGo.Threading;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibViewer.View3D.Helpers.CesiumTileset;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components;

/// <summary>
/// Base for loaders that resolve tileset and tile uris against FolderPath; subclasses supply
/// connection parsing, root contents, raw downloads and per-sub-tileset helpers.
/// </summary>
public abstract class CesiumModelLoaderHelper : IModelLoaderHelper
{
	public readonly string SubTilesetUri;
	public readonly string FolderPath;
	public readonly ActionQueueWorker? Worker;
	public readonly int MaxTileCount;

	public abstract bool TryParseConnection(
		string connection,
		out Extent? ddExtent,
		out DVector3? ddOrigin);

	public abstract string GetRootTilesetContents();
	public abstract IMemoryOwner<byte> DownloadFile(
		string uri,
		IBufferAllocator<byte> bufferAllocator,
		CompressionType compressionType);

	public abstract CesiumModelLoaderHelper GetSubHelper(string key);

	public CesiumModelLoaderHelper(
		string subTilesetUri,
		string folderPath,
		ActionQueueWorker? worker,
		int maxTileCount)
	{
		SubTilesetUri = subTilesetUri;
		FolderPath = folderPath;
		Worker = worker;
		MaxTileCount = maxTileCount;
	}

	public Tileset GetTileset(
		ProcessInfo processInfo,
		string connection,
		bool loadAllSubTrees,
		out Extent? extent,
		out DVector3? origin)
	{
		// A connection that cannot be parsed is fatal here; on success the extent filters tiles
		// and the origin may be returned to the caller.
		if (!TryParseConnection(
			connection,
			out extent,
			out origin))
		{
			throw new Exception(
				$"Invalid connection '{connection}' for Cesium 3D Tiles");
		}
		return GetTileset(
			processInfo,
			extent,
			loadAllSubTrees,
			ref origin);
	}

	public Tileset GetTileset(
		ProcessInfo processInfo,
		Extent? ddExtent,
		bool loadAllSubTrees,
		ref DVector3? ddOrigin)
	{
		var tileset = Tileset.Deserialize(GetRootTilesetContents());
		Boxed<DOrientedBoundingBox>? bbox = null;
		var keepAllGeometricErrorStart = double.MaxValue;
		if (ddExtent.HasValue)
		{
			var ext = ddExtent.Value;
			if (ext.Area > 0)
			{
				// The extent becomes a box from -10000 to 10000 in height, turned into an oriented
				// box and moved into ECEF so it can be tested against tile bounding volumes.
				var obb = new DBoundingBox(ref ext, -10000, 10000)
					.ToOBB()
					.Transformed(
						EcefTransformation
						.Wgs84EcefTransformation
						.ToEcefTransform);
				bbox = Boxed.Create(ref obb);
				// Threshold is one hundredth of the box's larger full side: half lengths 2000 and
				// 1500 give 2 * 2000 / 100 = 40, so tiles with error above 40 are replaced by
				// their children.
				keepAllGeometricErrorStart =
					2 * Math.Max(bbox.Value.HalfLengthA, bbox.Value.HalfLengthB)
					/ 100;
				if (keepAllGeometricErrorStart < 10)
				{
					keepAllGeometricErrorStart = 10;
				}
				// For very large extents the filter is dropped entirely, and the extent center at
				// height 0 becomes the origin unless one was already given.
				if (keepAllGeometricErrorStart > 50000)
				{
					bbox = null;
					keepAllGeometricErrorStart = double.MaxValue;
					if (!ddOrigin.HasValue)
					{
						var center = ext.Center;
						ddOrigin = new DVector3(ref center, 0);
					}
				}
			}
		}
		// Marks the root as loaded by this helper, since PackTile and later loads cast a tile's
		// helper to fetch its content.
		tileset.Root.ModelLoaderHelper = this;
		var tileCounter = new ThreadSafeCounter(1);
		BoxedDInstanceMatrix? nodeToRootTransform = null;
		// Starts from a null transform and folds in the root's own transform; the result is passed
		// down so children are tested in the same frame as the filter box.
		TiledModel.GetCombinedTransform(
			ref nodeToRootTransform,
			ref nodeToRootTransform,
			tileset.Root);
		if (tileset.Root.Children is { Length: > 0 })
		{
			cleanChildren(
				processInfo,
				loadAllSubTrees,
				false,
				tileset.Root,
				keepAllGeometricErrorStart,
				bbox,
				nodeToRootTransform,
				tileCounter);
		}
		// cleanChildren may have queued work that is still rewriting Children arrays and bumping
		// the counter, so the tree and the count are only final after this wait.
		Worker?.WaitForAllToFinish();
		processInfo.ThrowIfCancellationRequested();
		// Pruning stops adding tiles once the limit is passed, but the result is still rejected
		// rather than returned partially.
		if (tileCounter.GetCurrent() > MaxTileCount)
		{
			throw new Exception($"Tile Limit of {MaxTileCount} reached.");
		}
		return tileset;
	}

	public void PackTileset(
		string connection,
		string newDirectory,
		string modelRelPath,
		PackAndGoSettings packAndGoSettings,
		CompressionType compressionType)
	{
		using var progressBar = packAndGoSettings.ProcessInfo.Pbc?.Create(
					"Packing " + connection,
					ProgressStyle.Continuous);
		// Passing true inlines every sub-tileset, so the packed tileset needs no lazy sub-tree
		// downloads.
		var tileset = GetTileset(
			packAndGoSettings.ProcessInfo,
			connection,
			true,
			out _,
			out var origin);
		double pStep = 1.0 / tileset.GetTotalTileCount();
		// Each packed tile takes its file number from this counter, shared by all queued work
		// items.
		var tileCounter = new ThreadSafeCounter(-1);
		PackTile(
			packAndGoSettings.ProcessInfo,
			progressBar,
			pStep,
			tileset.Root,
			newDirectory,
			packAndGoSettings,
			tileCounter);
		Worker?.WaitForAllToFinish();
		packAndGoSettings.ProcessInfo.ThrowIfCancellationRequested();
		// The origin comes from the connection or from a large extent; writing it lets the packed
		// tileset keep the same placement.
		if (origin.HasValue)
		{
			tileset.Origin = origin.Value.ToArray();
		}
		using var tilesetStream = new MemoryStream();
		Tileset.Serialize(tileset, tilesetStream);
		packAndGoSettings.PackDataTo(
			tilesetStream.ToArray(),
			PathEx.Combine(
				newDirectory,
				modelRelPath),
			null,
			compressionType);
	}

	/// <summary>
	/// Walks the whole tree depth first; with a worker, downloads are only queued and the recursion
	/// continues at once, so PackTileset must wait before serializing.
	/// </summary>
	private void PackTile(
		ProcessInfo processInfo,
		IProgressBar? progressBar,
		double pStep,
		Tile tile,
		string newDirectory,
		PackAndGoSettings packAndGoSettings,
		ThreadSafeCounter tileCounter)
	{
		if (processInfo.Canceled)
		{
			return;
		}
		if (tile.Content?.GetUri() is { } uri)
		{
			// The tile's own helper is used because its uri is relative to the sub-tileset that
			// held it, not to this helper's folder.
			var helper = (CesiumModelLoaderHelper)tile.ModelLoaderHelper!;
			if (helper.Worker is { } worker)
			{
				worker.QueueWorkItem(() =>
				{
					if (processInfo.Canceled)
					{
						return;
					}
					var fileName = Path.Combine(
						"Data",
						$"tile{tileCounter.Increment()}.glb");
					using (var tileData = helper.DownloadFile(
						uri,
						BufferAllocator<byte>.DefaultTempBufferAllocator,
						CompressionType.None))
					{
						packAndGoSettings.PackDataTo(
							tileData.Memory.Span,
							Path.Combine(newDirectory, fileName),
							null,
							CompressionType.None);
					}
					// Pointing Url at the packed relative path and clearing Uri makes the
					// serialized tileset reference the local copy.
					tile.Content.Url = fileName;
					tile.Content.Uri = null;
					progressBar?.IncrementProgress(pStep);
				});
			}
			else
			{
				if (processInfo.Canceled)
				{
					return;
				}
				var fileName = Path.Combine(
					"Data",
					$"tile{tileCounter.Increment()}.glb");
				using (var tileData = helper.DownloadFile(
					uri,
					BufferAllocator<byte>.DefaultTempBufferAllocator,
					CompressionType.None))
				{
					packAndGoSettings.PackDataTo(
						tileData.Memory.Span,
						Path.Combine(newDirectory, fileName),
						null,
						CompressionType.None);
				}
				tile.Content.Url = fileName;
				tile.Content.Uri = null;
				progressBar?.IncrementProgress(pStep);
			}
		}
		if (tile.Children != null)
		{
			foreach (var child in tile.Children)
			{
				PackTile(
					processInfo,
					progressBar,
					pStep,
					child,
					newDirectory,
					packAndGoSettings,
					tileCounter);
			}
		}
	}

	/// <summary>
	/// Decides one tile's fate: drop it, inline its sub-tileset, replace it by its children in the
	/// same list, or keep it. nodeToRootTransform is a by-value parameter, so the update below only
	/// affects this tile's subtree.
	/// </summary>
	private void AddCleanedAndExpandedTileToList(
		ProcessInfo processInfo,
		bool loadAllSubTrees,
		bool parentHasModel,
		List<Tile> targetList,
		Tile tile,
		double keepAllGeometricErrorStart,
		Boxed<DOrientedBoundingBox>? bbox,
		BoxedDInstanceMatrix? nodeToRootTransform,
		ThreadSafeCounter tileCounter)
	{
		if (processInfo.Canceled)
		{
			return;
		}
		TiledModel.GetCombinedTransform(ref nodeToRootTransform, ref nodeToRootTransform, tile);
		if (bbox != null)
		{
			var childBox = tile.BoundingVolume.GetBoundingBox(nodeToRootTransform);
			// A tile outside the filter box is dropped together with its whole subtree.
			if (!DOrientedBoundingBox.Intersects(ref bbox.Value, ref childBox))
			{
				return;
			}
		}
		var uri = tile.Content?.GetUri();
		var uriIsValid = !string.IsNullOrWhiteSpace(uri);
		// A content uri ending in .json names a sub-tileset rather than a model.
		var isSubTileset = uriIsValid && uri!
			.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
		var hasModel = uriIsValid && !isSubTileset;
		var hasChildren = tile.Children is { Length: > 0 };
		// Sub-tilesets are inlined when all are requested or no ancestor already shows a model;
		// otherwise the tile falls through and may be kept with its uri unexpanded.
		if (isSubTileset && (loadAllSubTrees || !parentHasModel))
		{
			if (tileCounter.GetCurrent() > MaxTileCount)
			{
				return;
			}
			using var subTilesetContents = DownloadFile(
				uri!,
				BufferAllocator<byte>.DefaultTempBufferAllocator,
				CompressionType.BrotliOptimal);
			using var subTilesetStream = new FixedLengthMemoryStream(
				subTilesetContents.Memory);
			var subTileset = Tileset.Deserialize(subTilesetStream);
			// The sub-helper resolves the sub-tileset's relative uris; its root is added to the
			// same list, replacing the referencing tile.
			var subHelper = GetSubHelper(uri!);
			subHelper.AddCleanedAndExpandedTileToList(
				processInfo,
				loadAllSubTrees,
				parentHasModel,
				targetList,
				subTileset.Root,
				keepAllGeometricErrorStart,
				bbox,
				nodeToRootTransform,
				tileCounter);
		}
		else if (hasChildren && (!uriIsValid || tile.GeometricError > keepAllGeometricErrorStart))
		{
			// Tiles without content, or coarser than the threshold, vanish and their children take
			// their place. At threshold 40, a tile with error 100 yields its children directly in
			// targetList.
			foreach (var child in tile.Children!)
			{
				AddCleanedAndExpandedTileToList(
					processInfo,
					loadAllSubTrees,
					parentHasModel,
					targetList,
					child,
					keepAllGeometricErrorStart,
					bbox,
					nodeToRootTransform,
					tileCounter);
			}
		}
		else if (uriIsValid)
		{
			// Kept tiles are counted against MaxTileCount and remember this helper for later
			// content loads.
			tileCounter.Increment();
			targetList.Add(tile);
			tile.ModelLoaderHelper = this;
			if (tile.ActualRefine != Tile.RefineEnum.REPLACE)
			{
				GlobalLog.LogWarning(
					$"Tile with uri {uri} in tileset {SubTilesetUri} has Refine {tile.ActualRefine}");
			}
			// Only a warning; the tile is kept whatever its geometric error.
			if (hasModel && tile.GeometricError > 625957)
			{
				GlobalLog.LogWarning(
					$"Tile with uri {uri} in tileset {SubTilesetUri} has unexpected geometric error {tile.GeometricError}"
					);
			}
			if (hasChildren)
			{
				if (!hasModel)
				{
					GlobalLog.LogWarning(
						$"Tile with uri {uri} in tileset {SubTilesetUri} has children but no model if itself");
				}
				// Below a kept tile, the extent filter and the error threshold are switched off,
				// so its descendants are only flattened when they lack content.
				parentHasModel |= hasModel;
				bbox = null;
				keepAllGeometricErrorStart = double.MaxValue;
				if (Worker != null)
				{
					// The lambda captures the locals just reset, so the queued call sees the
					// cleared filter and updated parentHasModel.
					Worker.QueueWorkItem(() => cleanChildren(
						processInfo,
						loadAllSubTrees,
						parentHasModel,
						tile,
						keepAllGeometricErrorStart,
						bbox,
						nodeToRootTransform,
						tileCounter));
				}
				else
				{
					cleanChildren(
						processInfo,
						loadAllSubTrees,
						parentHasModel,
						tile,
						keepAllGeometricErrorStart,
						bbox,
						nodeToRootTransform,
						tileCounter);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds tile.Children from the filtered, expanded list; needs non-null Children. Once the
	/// counter is past the limit, the children are removed instead.
	/// </summary>
	private void cleanChildren(
		ProcessInfo processInfo,
		bool loadAllSubTrees,
		bool parentHasModel,
		Tile tile,
		double keepAllGeometricErrorStart,
		Boxed<DOrientedBoundingBox>? bbox,
		BoxedDInstanceMatrix? nodeToRootTransform,
		ThreadSafeCounter tileCounter)
	{
		if (tileCounter.GetCurrent() > MaxTileCount)
		{
			tile.Children = null;
			return;
		}
		var newChildren = new List<Tile>(tile.Children!.Length);
		foreach (var child in tile.Children!)
		{
			AddCleanedAndExpandedTileToList(
				processInfo,
				loadAllSubTrees,
				parentHasModel,
				newChildren,
				child,
				keepAllGeometricErrorStart,
				bbox,
				nodeToRootTransform,
				tileCounter);
		}
		tile.Children = newChildren.ToArray();
	}

	/// <summary>
	/// Returns fixed estimates of 8192 primitives and 262144 bytes for every model path.
	/// </summary>
	public void GetApproxPrimitiveCountAndMemorySize(string modelPath, out int primitiveCount, out int bytesTotal)
	{
		primitiveCount = 1024 * 8;
		bytesTotal = 1024 * 256;
	}

	/// <summary>
	/// Caps the resolution at 0.25 and replaces non-positive input: 0 becomes 0.25, 0.5 becomes
	/// 0.25, 0.1 stays 0.1.
	/// </summary>
	public void CheckBestResolution(ref float bestResolution)
	{
		if (bestResolution <= 0)
		{
			bestResolution = 1f / 4;
		}
		else
		{
			bestResolution = Math.Min(bestResolution, 1f / 4);
		}
	}

	/// <summary>
	/// On the first load of a tile with unexpanded sub-trees, downloads each sub-tree, builds its
	/// model tiles and attaches them; then loads the tile's own glTF content, if any.
	/// </summary>
	public DrawableModel.Model? LoadModel(ModelTile tile)
	{
		if (tile.SubTreeUris != null && tile.SubTiles == null)
		{
			var tiledModel = tile.TiledModel;
			var newMaxTileLevel = 0;
			var minGeometricError = 0f;
			var newSubTiles = new List<ModelTile>(4);
			foreach (var subTreeUri in tile.SubTreeUris)
			{
				using var subTilesetContents = DownloadFile(
					subTreeUri,
					BufferAllocator<byte>.DefaultTempBufferAllocator,
					CompressionType.BrotliOptimal);
				using var subTilesetStream = new FixedLengthMemoryStream(
					subTilesetContents.Memory);
				var tileset = Tileset.Deserialize(subTilesetStream);
				var subHelper = GetSubHelper(subTreeUri);
				// Every tile of the sub-tree gets the sub-helper so its relative uris resolve in
				// the sub-tree's folder.
				TiledModel.SetTileHelperRecursive(tileset.Root, subHelper);
				var nodeToRootTransform = tile.nodeToRootTransform;
				var modelToRootTransform = tile.modelToRootTransform;
				Tile[]? newChildren;
				// A root without content is skipped and its children used, after folding in the
				// root's transform; a root with content is loaded as one tile.
				if (string.IsNullOrEmpty(tileset.Root.Content?.GetUri()))
				{
					newChildren = tileset.Root.Children;
					TiledModel.GetCombinedTransform(ref nodeToRootTransform, ref modelToRootTransform, tileset.Root);
				}
				else
				{
					newChildren = new[] { tileset.Root };
				}
				if (newChildren is { Length: > 0 })
				{
					foreach (var child in newChildren)
					{
						newMaxTileLevel = Math.Max(
							newMaxTileLevel,
							TiledModel.LoadTiles(
								tiledModel,
								tile.Level + 1,
								tile,
								ref newSubTiles,
								child,
								nodeToRootTransform,
								modelToRootTransform,
								0f,
								ref minGeometricError));
					}
				}
				foreach (var child in newSubTiles)
				{
					tiledModel.updateTileBoxesRecursive(child);
				}
			}
			// SubTiles stays null when nothing was produced, so the expansion is attempted again
			// on the next call.
			if (newSubTiles.Count > 0)
			{
				tile.SubTiles = newSubTiles;
				// Atomic max because several tiles may load concurrently and each can raise the
				// model's deepest level.
				Atomic.Max(ref tiledModel.MaxTileLevel, newMaxTileLevel);
			}
		}
		if (tile.ModelPath == null)
		{
			return null;
		}
		using var serializedModel = DownloadFile(
			tile.ModelPath,
			BufferAllocator<byte>.DefaultTempBufferAllocator,
			CompressionType.None);
		return GltfLoader.LoadModel(null!, serializedModel.Memory, null);
	}

	public virtual void Dispose()
	{
	}
}

/// <summary>
/// Reads the tileset from a folder path with no tile limit; no extent or origin is ever supplied,
/// so the whole tileset is used.
/// </summary>
public sealed class FileCesiumModelLoaderHelper : CesiumModelLoaderHelper
{
	private readonly SharedUsage<BinaryStorage>? binStorageUsage;

	public FileCesiumModelLoaderHelper(
		string subTilesetUri,
		string folderPath,
		bool checkForBinaryStorage,
		ActionQueueWorker? worker)
		: base(subTilesetUri, folderPath, worker, int.MaxValue)
	{
		// When the root file lies inside a .cmp archive, the archive storage is opened and held
		// until Dispose.
		if (checkForBinaryStorage)
		{
			if (FS.TryDetermineExistingArchivePath(
				PathEx.Combine(folderPath, subTilesetUri),
				out var archivePath,
				out var innerPath) &&
				innerPath != null &&
				archivePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
			{
				binStorageUsage = BinStoragePool.Default.OpenStorage(archivePath, false, 8, 0);
			}
		}
	}

	public override bool TryParseConnection(
		string connection,
		out Extent? ddExtent,
		out DVector3? ddOrigin)
	{
		ddExtent = null;
		ddOrigin = null;
		return true;
	}

	/// <summary>
	/// The allocator receives the file's bytes as stored; compressionType is not used here.
	/// </summary>
	public override IMemoryOwner<byte> DownloadFile(
		string uri,
		IBufferAllocator<byte> bufferAllocator,
		CompressionType compressionType)
	{
		using var streamHandler = FS.OpenFile(PathEx.Combine(
			FolderPath,
			uri));
		return streamHandler.Stream.ReadRestOfStream(bufferAllocator);
	}

	public override string GetRootTilesetContents()
	{
		using var streamHandler = FS.OpenFile(PathEx.Combine(
			FolderPath,
			SubTilesetUri));
		using var reader = new StreamReader(
			streamHandler.Stream);
		return reader.ReadToEnd();
	}

	/// <summary>
	/// The sub-helper's folder is the directory containing the sub-tileset file, so that file's
	/// relative uris resolve beside it.
	/// </summary>
	public override CesiumModelLoaderHelper GetSubHelper(string key)
	{
		return new FileCesiumModelLoaderHelper(
			key,
			PathEx.GetParentPath(
				PathEx.Combine(
					FolderPath,
					key)),
			false,
			Worker);
	}

	public override void Dispose()
	{
		base.Dispose();
		binStorageUsage?.Dispose();
	}
}

/// <summary>
/// Fetches tiles through a download helper and caches each one under a tree-dictionary path; at
/// most 524288 tiles are kept.
/// </summary>
public sealed class WebCesiumModelLoaderHelper : CesiumModelLoaderHelper
{
	private readonly Web3DTilesDownloadHelper helper;
	public readonly SharedUsage<TreeDictionaryCacheStorage>? CacheUsage;
	public readonly TreeDictionaryPath TreeDictionaryPath;
	
	public WebCesiumModelLoaderHelper(
		Web3DTilesDownloadHelper helper,
		SharedUsageOffer<TreeDictionaryCacheStorage>? cacheUsageOffer,
		string subTilesetUri,
		TreeDictionaryPath treeDictionaryPath,
		string folderPath,
		ActionQueueWorker? worker)
		: base(subTilesetUri, folderPath, worker, 1024 * 512)
	{
		this.helper = helper;
		// Only helpers given an offer own a cache usage; sub-helpers pass null and release nothing
		// on Dispose.
		CacheUsage = cacheUsageOffer?.Take();
		TreeDictionaryPath = treeDictionaryPath;
	}

	public override bool TryParseConnection(
		string connection,
		out Extent? ddExtent,
		out DVector3? ddOrigin)
	{
		return helper.TryParseConnection(connection, out ddExtent, out ddOrigin);
	}

	public override string GetRootTilesetContents()
	{
		return helper.GetRootTilesetContents();
	}

	public override IMemoryOwner<byte> DownloadFile(
		string uri,
		IBufferAllocator<byte> bufferAllocator,
		CompressionType compressionType)
	{
		using var compressedHandler = BufferHandler.Create<byte>(bufferAllocator);
		// A cache hit returns the stored bytes without touching the network.
		if (TreeDictionaryPath.Cache.GetTile(
				TreeDictionaryPath,
				uri,
				compressedHandler))
		{
			return compressedHandler.ReleaseMemoryOwner();
		}
		else
		{
			helper.GetContentData(FolderPath, uri, compressedHandler);
			// The fetched buffer is made shared so the same memory can be handed to the cache and
			// returned; compressionType only affects how the cache stores it.
			var onlyOnceCompresses = compressedHandler.ReleaseMemoryOwner().MakeShared();
			try
			{
				TreeDictionaryPath.Cache.SaveTile(
					TreeDictionaryPath,
					uri,
					onlyOnceCompresses.Share(),
					compressionType);
			}
			catch (Exception ex)
			{
				// A failed cache save is only logged, and the fetched data is still returned.
				GlobalLog.LogWarning(ex);
			}
			return onlyOnceCompresses;
		}
	}

	public override CesiumModelLoaderHelper GetSubHelper(string key)
	{
		// Sub-helpers reuse the download helper and worker but get their own cache sub-path and
		// remote folder.
		return new WebCesiumModelLoaderHelper(
			helper,
			null,
			key,
			TreeDictionaryPath.GetSubPath(key),
			helper.GetSubFolderPath(FolderPath, key),
			Worker);
	}

	public override void Dispose()
	{
		base.Dispose();
		CacheUsage?.Dispose();
	}
}
