/*
 * Context menu whose item images are scaled to the shared default symbol icon size and which can
 * be built with collection-initializer syntax.
 */
using System.Collections;
using System.ComponentModel;

using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.Helpers
{
    public class LargeIconContextMenuStrip : ContextMenuStrip, IEnumerable
    {
        public LargeIconContextMenuStrip()
        {
            ImageScalingSize = new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
        }

        public LargeIconContextMenuStrip(IContainer container) : base(container)
        {
            ImageScalingSize = new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
        }

        /// <summary>
        /// Adds an item, so the menu can be written with a collection initializer.
        /// </summary>
        public ToolStripItem Add(string text, Image image, EventHandler onClick)
        {
            return Items.Add(text, image, onClick);
        }

        /// <summary>
        /// C# collection initializers need IEnumerable plus a public Add method; here enumeration
        /// simply walks Items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
