/*
 * Tracks the tiles missing for a set of index extents: it counts them, lists their extents and
 * reads them in one call through a ProcessInfo.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using System;
using System.Collections.Generic;


#nullable enable
namespace QUARONEX.LibGo.Data.Raster {

	public interface IAdviseReadHelper : IDisposable {
		int MissingTileCount {
			get;
		}

		IEnumerable<IndexExtent> EnumerateIndexExtentsOfMissingTiles();

		void ReadMissingTiles(ProcessInfo processInfo);
	}

}
