using System.ComponentModel;
using System.Drawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Icon of a node: the bound value is an IIconDrawer (drawn by itself, so it may show the
    /// node's state) or an Image.
    /// </summary>
    public class NodeStateIcon : BindableControl
    {
        [DefaultValue(ImageScaleMode.Clip)]
        public ImageScaleMode ScaleMode { get; set; } = ImageScaleMode.Clip;

        protected virtual IIconDrawer GetIcon(TreeNodeAdv node)
        {
            return GetValue(node) switch
            {
                IIconDrawer drawer => drawer,
                Image image => new ImageIconDrawer(image),
                _ => null
            };
        }

        /// <summary>
        /// Icons taller than the row keep their aspect within the row height unless clipped.
        /// </summary>
        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            var size = GetIcon(node)?.IconSize ?? Size.Empty;
            var height = context.Bounds.Height;
            if (ScaleMode != ImageScaleMode.Clip && height > 0 && size.Height > height)
                return new Size(size.Width * height / size.Height, height);
            return size;
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            var icon = GetIcon(node);
            if (icon == null)
                return;

            var size = MeasureSize(node, context);
            var bounds = new Rectangle(context.Bounds.X, context.Bounds.Y + (context.Bounds.Height - size.Height) / 2,
                size.Width, size.Height);
            icon.DrawIcon(node, context.Graphics, bounds, ScaleMode);
        }
    }
}
