/*
 * Kinds of stored objects with fixed numeric codes; codes 2 and 3 are unassigned.
 */
#nullable enable




namespace QUARONEX.LibGo.Data.Helpers {
	public enum StoredObjectType {
		SingleBlob =		1,

		RasterLevels =		4,
		PointCloud =		5,
		TiledModel =		6,
		DataVolume =		7,
		LargeTileCache =	8,
		TreeDictionary =	9,
		TileInfoDictionary = 10
	}
}
