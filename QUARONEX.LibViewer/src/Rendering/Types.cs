using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.Rendering {
	/// <summary>
	/// Image interpolation mode for IDrawableBitmap drawing.
	/// Replaces System.Drawing.Drawing2D.InterpolationMode.
	/// </summary>
	public enum ImageInterpolationMode {
		/// <summary>Nearest neighbor (no interpolation)</summary>
		NearestNeighbor,
		/// <summary>Bilinear interpolation</summary>
		Bilinear,
		/// <summary>Bicubic interpolation</summary>
		Bicubic,
	}

	/// <summary>
	/// Interface for platform-independent bitmap operations.
	/// Allows the rendering code to work with different bitmap implementations
	/// (System.Drawing.Bitmap on Windows, or platform-independent alternatives).
	/// </summary>
	public interface IDrawableBitmap : IDisposable {
		int Width { get; }
		int Height { get; }
		RectangleF Bounds { get; }
		float Alpha { get; set; }
		void DrawImageUnscaled(Renderer renderer, int shiftX, int shiftY, ImageInterpolationMode interpolationMode);
		void DrawImage(Renderer renderer, RectangleF targetRect, ImageInterpolationMode interpolationMode);
		void DrawImage(Renderer renderer, RectangleF targetRect, RectangleF sourceRect, ImageInterpolationMode interpolationMode);
		/// <summary>
		/// The lock mode decides whether the returned data may be read, written or both; dispose it
		/// to release the lock.
		/// </summary>
		IDrawableBitmapData GetData(ImageLockMode lockMode);
	}

	/// <summary>
	/// Interface for accessing raw bitmap data during pixel manipulation.
	/// </summary>
	public interface IDrawableBitmapData : IDisposable {
		/// <summary>
		/// Rows are Stride bytes apart, which can be more than Width times the bytes per pixel;
		/// address a pixel as DataPointer + y * Stride + x * bytes per pixel.
		/// </summary>
		unsafe byte* DataPointer { get; }
		int Width { get; }
		int Height { get; }
		int Stride { get; }
	}

	/// <summary>
	/// Bit flags that turn on independent label placement options.
	/// </summary>
	[Flags]
	public enum LabelManagerMode {
		Nothing = 0,
		PreventOverlaps = 1 << 0,
		AllowShiftLabels = 1 << 1,
		AllowClipGeometry = 1 << 2,
		AllowLabelSubtract = 1 << 3,
		AllowSpatialIndex = 1 << 4,

		// names callers use
		OptimizeInLayer = PreventOverlaps,
		Fuzzy = Nothing,
	}
}

namespace QUARONEX.LibViewer.Rendering.Printing {
	public interface IBatchPrintObjects {
		void Initialize();
		/// <summary>
		/// Returns false when there are no more pages; name is the page name used for output.
		/// </summary>
		bool PrepareNextPage(BaseLayer mapLayer, out string name);
		void ResetMap();
		PrintToFileSettings PreparePrintToFile();
		int PageCount { get; }
		void Dispose();
	}

	public interface IDocumentPrinter {
		void SetTargetFile(string filePath);
		void Print(ProcessInfo processInfo);
	}

	public interface IFeatureAttributeLayer {
		/// <summary>
		/// Takes any number of layer and feature pairs in one call.
		/// </summary>
		void ApplyValue(params (FeatureLayer layer, FeatureRow feature)[] features);
		void ApplySelectedFeatureAttributes();
	}
}
