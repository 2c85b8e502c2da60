/*
 * Color converter that reports no standard values, so grids show no named-color list.
 */
using System.ComponentModel;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class ColorPickerConverter : ColorConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}
}
