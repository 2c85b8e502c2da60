/*
 * Property-grid editor for FontSymbol values. It opens SelectFontSymbolForm as a modal dialog and
 * returns the chosen symbol on OK, or the original value otherwise. PaintValue draws the symbol's
 * character in a 10-point font of its family. The drawing is clipped to the swatch bounds and runs
 * inside a saved graphics state, so the clip does not affect later painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class FontSymbolEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context?.PropertyDescriptor?.IsReadOnly != true)
				return UITypeEditorEditStyle.Modal;

			return UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var form = new SelectFontSymbolForm(value as FontSymbol);

			if (form.ShowDialogEx() == DialogResult.OK)
				return form.fontSymbol;

			return value;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(global::System.Drawing.Design.PaintValueEventArgs e)
		{
			try {
				if (e.Value is FontSymbol fs) {
					var saveState = e.Graphics.Save();
					
					try {
						var r = e.Bounds;
						e.Graphics.IntersectClip(r);
						// Draws 3 pixels in from the left and 1 pixel above the top edge.
						e.Graphics.DrawString(fs.Character.ToString(), new Font(fs.FontFamily.FontFamily, 10), new SolidBrush(Color.Black), r.Left + 3, r.Top - 1);
					}
					finally {
						// Restores the clip even if drawing throws.
						e.Graphics.Restore(saveState);
					}
				}
			}
			catch (Exception) {
				//ignore
			}
		}
	}
}
