using System.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    /// <summary>
    /// The 3D labels of a set of items (e.g. the features of a layer), made on first use from the
    /// item's label text, 3D label priority and symbology, and kept so that their per-frame states
    /// survive between frames.
    /// </summary>
    public class DictLabelCache<T> : IDisposable where T : notnull
    {
        private readonly DXContent content;
        private readonly Func<T, string> getText;
        private readonly Func<T, float> getPriority;
        private readonly Func<T, Symbology> getSymbology;
        private readonly Func<T, bool>? isValid;
        private readonly Dictionary<T, Label3D?> labels = new();

        public DictLabelCache(DXContent content, Func<T, string> getText, Func<T, float> getPriority, Func<T, Symbology> getSymbology, Func<T, bool>? isValid = null)
        {
            this.content = content;
            this.getText = getText;
            this.getPriority = getPriority;
            this.getSymbology = getSymbology;
            this.isValid = isValid;
        }

        /// <summary>The item's label, or null when it has no text or no visible labeling.</summary>
        public Label3D? GetLabel(T item)
        {
            lock (labels)
            {
                if (labels.TryGetValue(item, out var label))
                    return label;
                label = isValid == null || isValid(item) ? CreateLabel(content, getText(item), getPriority(item), getSymbology(item)) : null;
                labels[item] = label;
                return label;
            }
        }

        public void Remove(T item)
        {
            lock (labels)
            {
                if (labels.Remove(item, out var label))
                    label?.Dispose();
            }
        }

        /// <summary>Drops all labels; they are made anew (with the current texts and symbology) when asked for.</summary>
        public void ReCreate() => ClearCache();

        public void ClearCache()
        {
            lock (labels)
            {
                foreach (var label in labels.Values)
                    label?.Dispose();
                labels.Clear();
            }
        }

        public void Dispose() => ClearCache();

        internal static Label3D? CreateLabel(DXContent content, string text, float priority, Symbology symbology)
        {
            if (string.IsNullOrEmpty(text) || symbology == null)
                return null;
            var labeling = symbology.Labeling;
            if (labeling.IsEmpty)
                return null;
            var key = new TextLabelTextureKey(text, labeling, labeling.FontColor, labeling.UseHalo ? labeling.HaloColor : Color.Transparent, GuiHelpers.DisplayDpi);
            return new Label3D(content.LabelTexturesPool, symbology.LabelPlacement3D, key, priority);
        }
    }
}
