/*
 * Property-grid editor that opens a ColorPickerForm as a modal dialog for Color properties and
 * paints a swatch of the current color. While the dialog is open, each applied color is written
 * straight to the property through the stored context. OK returns the dialog's color; otherwise
 * the value passed in is returned. A ColorPickerModeAttribute on the property decides whether
 * alpha can be edited, with alpha allowed by default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.ColorPicker;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class ColorPickerEditor : UITypeEditor
	{
		/// <summary>
		/// Holds the context of the latest EditValue call, so ColorApplied can write to the
		/// instance being edited.
		/// </summary>
		private ITypeDescriptorContext context;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A null context or descriptor counts as editable. Only a read-only property gets no
			// editor.
			if (context?.PropertyDescriptor?.IsReadOnly != true)
				return UITypeEditorEditStyle.Modal;

			return UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			this.context = context;
			var curColor = Color.Black;
			// A null value opens the picker on black.
			if (value != null)
				curColor = (Color)value;

			var withAlpha = true;
			if (context.PropertyDescriptor.Attributes[typeof(ColorPickerModeAttribute)] is ColorPickerModeAttribute attr)
				withAlpha = attr.WithAlpha;

			var form = new ColorPickerForm(true, withAlpha) { Color = curColor };
			form.ColorApplied += Form_ColorChangedEvent;

			if (form.ShowDialogEx() == DialogResult.OK)
				value = form.Color;

			return value;
		}

		void Form_ColorChangedEvent(object sender, ARGB newColor)
		{
			context.PropertyDescriptor.SetValue(context.Instance, newColor.ToColor());
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(global::System.Drawing.Design.PaintValueEventArgs e)
		{
			try {
				if (e.Value != null) {
					var color = (Color)e.Value;
					using (var br = new SolidBrush(color)) {
						// Any color that is not fully opaque is first drawn over
						// DrawingHelpers.TranspBrush, so its transparency shows in the swatch.
						if (color.A != 255)
							e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, e.Bounds);

						e.Graphics.FillRectangle(br, e.Bounds);
					}
				}
			}
			catch {
				//ignore
			}
		}
	}

	/// <summary>
	/// Marks a Color property to tell ColorPickerEditor whether the picker offers an alpha channel.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ColorPickerModeAttribute : Attribute, PropertyBag.Helpers.ICombineableAttribute
	{
		public readonly bool WithAlpha;

		public ColorPickerModeAttribute(bool withAlpha)
		{
			WithAlpha = withAlpha;
		}
	}
}
