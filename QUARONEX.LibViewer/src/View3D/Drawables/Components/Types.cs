/*
 * Declares contracts for loading model tiles with size estimates and for a surface tile grid that
 * can create tiles on lookup, plus flags for morph preparation edges.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using static QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel.Model;

namespace QUARONEX.LibViewer.View3D.Drawables.Components {
	public interface IModelLoaderHelper : IDisposable {
		void GetApproxPrimitiveCountAndMemorySize(string modelPath, out int primitiveCount, out int bytesTotal);

		void CheckBestResolution(ref float bestResolution);

		DrawableModel.Model LoadModel(ModelTile tile);
	}

	public interface ISurfaceTileProvider {
		SurfaceTile GetTile(int x, int y, bool createIfNew, out bool isRealTile);
		System.Collections.Generic.IEnumerable<SurfaceTile> EnumerateTiles();
		void ResetCanBeDrawn();
		void RemoveTile(SurfaceTile tile);
	}

	/// <summary>
	/// One bit per edge, so edges combine: MinX | MaxY is 9.
	/// </summary>
	[Flags]
	public enum PrepareMorphFlags {
		MinX = 1,
		MaxX = 2,
		MinY = 4,
		MaxY = 8
	}
}
