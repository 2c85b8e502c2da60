/*
 * When the user finishes drawing an extent, this tool turns the image files in the program's
 * PrintTemplates\NorthArrows folder into candidate north-arrow symbols. It then settles on one
 * image: a selection dialog when there are several, the only one automatically, or a file browser
 * when the folder is missing or yields none. The chosen image is added as a graphics image layer
 * placed in the drawn extent. Pressing Delete removes the selected layers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Controls;



namespace QUARONEX.LibViewer.MapTools
{
	public class NorthArrowTool : BaseExtentTool
	{
		public NorthArrowTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
			: base(_main, ResLibViewerStrings.AddNorthArrow, ResLibViewerImages.north_arrow_add, arrangeable, _button, _menuItem,
				true, 5, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed,
				_main.FeatureEditingSettings.CombinedSketchSymbology, false, false, requiredExtensions)
		{
			Category = ResLibViewerStrings.Graphics;
		}

		protected override void extentFinished(MapControl mapControl, Extent extent)
		{
			try
			{
				List<BaseSymbol> arrows = new List<BaseSymbol>();
				if (Directory.Exists(MiscHelpers.ProgramFolder + @"\PrintTemplates\NorthArrows"))
				{
					foreach (string f in Directory.GetFiles(MiscHelpers.ProgramFolder + @"\PrintTemplates\NorthArrows"))
					{
						// A file that cannot be loaded as an image is skipped silently by the
						// empty catch, so the folder may hold other files.
						try
						{
							ImageResource ir = ImageResource.Create(f);
							// Preview sizes keep the image's aspect ratio with the longer side at
							// 128; e.g. a 200×400 image gives la = 128·200/400 = 64 and la2 = 128.
							float la = 128, la2 = 128;
							if (ir.Height > ir.Width)
								la *= ir.Width / (float)ir.Height;
							else
								la2 *= ir.Height / (float)ir.Width;
							arrows.Add(MultiPointSymbol.Create(Path.GetFileNameWithoutExtension(f), "NorthArrows",
								ImagePointSymbol.Create(ir, la, la2, .5f, .5f)));
						}
						catch
						{
						}
					}
				}

				string f2 = null;
				if (arrows.Count > 1)
				{
					SelectSymbolForm ssform = new SelectSymbolForm(ResLibViewerStrings.AddNorthArrow, arrows, 128, GetType().FullName);
					if (ssform.ShowDialogEx() == DialogResult.OK && ssform.SelectedSymbol != null)
						f2 = ((ImagePointSymbol)((MultiPointSymbol)ssform.SelectedSymbol)[0]).Image.FilePath;
				}
				else if (arrows.Count == 1)
					f2 = ((ImagePointSymbol)((MultiPointSymbol)arrows[0])[0]).Image.FilePath;
				else
					f2 = GuiHelpers.BrowseFile(ImageLoader.Default.SupportedFormatsFilter, 1,
						main.OtherSettings.DefaultDataDirectory, @"NorthArrows");

				// A null path means the dialog or browser was cancelled, and nothing is added.
				if (f2 != null)
				{
					GraphicsImageLayer img = new GraphicsImageLayer(main, Path.GetFileName(f2), new DEnvelope(extent, main.SpatialReference), f2);
					img.SetRatioExtent();
					main.AddGraphicsLayers(img);
				}
			}
			catch (Exception ex)
			{
				// Any failure while building or adding the layer is logged rather than thrown into
				// the map control.
				GlobalLog.LogError(ex);
			}
		}


		/// <summary>
		/// Single clicks create nothing; only a finished extent places an arrow.
		/// </summary>
		protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
		{ }
		
		public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
		{
			// Delete is marked handled so it is not also processed elsewhere; all other keys fall
			// through to the base tool.
			if (e.KeyCode == Keys.Delete)
			{
				e.Handled = true;
				main.LayerSelection.RemoveSelected(true);
			}
			else
				base.OnKeyDown(mapControl, e);
		}
		
	}
}
