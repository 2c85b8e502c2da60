/*
 * Declares the contract of a control that supplies a feature edit constraint, its type and name,
 * and whether creation is allowed, plus a hook that draws constraint background graphics for a
 * layer.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.FeatureEditConstraints {
	public interface IFeatureEditUserControl {
		BaseFeatureEditConstraint GetFeatureEdit();

		/// <summary>
		/// false -> disable create button<para /> 
		/// true -> enable create button</summary>
		bool IsAllowed();

		Type GetFeatureEditType();

		string FeatureEditName { get; }
	}

	public interface IMapViewerFeatureEditConstraint {
		void DrawBgGraphics(DrawMapInfo mapInfo, Renderer renderer, FeatureLayer layer);
	}
}
