using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
	/// <summary>
	/// Clips the cut lines of a raster catalog to a layer of usable areas: for every active item
	/// that has both a cut feature and a usable-area feature (matched by RelPath), the cut polygon
	/// becomes its intersection with the usable area. Items without either keep their cut line,
	/// as do those whose intersection is empty. The catalog picks up the changed cut lines itself.
	/// </summary>
	public partial class AdjustCutlineForm : Form
	{
		private readonly SimpleRasterCatalogLayer catalogLayer;
		private readonly FeatureLayer usableAreasLayer;

		public AdjustCutlineForm(SimpleRasterCatalogLayer catalogLayer, FeatureLayer usableAreasLayer)
		{
			InitializeComponent();
			GuiHelpers.FixDpiScalingIssues(this);
			this.catalogLayer = catalogLayer;
			this.usableAreasLayer = usableAreasLayer;
			label_info.Text = string.Format(label_info.Text, catalogLayer.Name, usableAreasLayer.Name);
		}

		private void button_ok_Click(object sender, EventArgs e)
		{
			FeatureLayer cutLineLayer = catalogLayer.GetCutLineLayer();
			if (cutLineLayer == null)
				return;

			Cursor = Cursors.WaitCursor;
			try
			{
				using (cutLineLayer.FeatureTable.Edit())
				{
					foreach (RasterCatalogItem item in catalogLayer.ActiveRasterCatalogItems)
					{
						FeatureRow cutFeature = catalogLayer.GetCutFeature(cutLineLayer, item);
						FeatureRow usableFeature = catalogLayer.GetCutFeature(usableAreasLayer, item);
						if (cutFeature?.Geometry == null || usableFeature?.Geometry == null)
							continue;

						DMultiPolygon clipped = cutFeature.Geometry.ComputeIntersection(usableFeature.Geometry).GetPolygonComponents();
						if (clipped != null)
							cutFeature.Geometry = clipped;
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
	}
}
