using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    /// <summary>
    /// The 3D label of a single object (a point, a flight line): made on first use and made anew
    /// when its text, priority or symbology changes.
    /// </summary>
    public class SingleLabelCache : IDisposable
    {
        /// <summary>Indexes of the label's per-frame states.</summary>
        public static class Label3DState
        {
            public const int WillBeRendered = 0;
        }

        private readonly DXContent content;
        private readonly Func<object?, string> getText;
        private readonly Func<object?, float> getPriority;
        private readonly Func<object?, Symbology> getSymbology;

        private Label3D? label;
        private string? labelText;
        private float labelPriority;
        private Symbology? labelSymbology;

        public SingleLabelCache(DXContent content, Func<object?, string> getText, Func<object?, float> getPriority, Func<object?, Symbology> getSymbology)
        {
            this.content = content;
            this.getText = getText;
            this.getPriority = getPriority;
            this.getSymbology = getSymbology;
        }

        /// <summary>The label, or null when there is no text or no visible labeling.</summary>
        public Label3D? GetLabel()
        {
            string text = getText(null);
            float priority = getPriority(null);
            Symbology symbology = getSymbology(null);
            if (label == null || text != labelText || priority != labelPriority || !Equals(symbology, labelSymbology))
            {
                label?.Dispose();
                label = DictLabelCache<object>.CreateLabel(content, text, priority, symbology);
                labelText = text;
                labelPriority = priority;
                labelSymbology = symbology;
            }
            return label;
        }

        public void Dispose()
        {
            label?.Dispose();
            label = null;
        }
    }
}
