/*
 * Holds an editable multi-layer point symbol: a name, a category and a list of per-layer
 * PointSymbolSettings. The list is kept in reverse layer order: index 0 is the last layer of the
 * MultiPointSymbol. The built MultiPointSymbol and one preview bitmap are cached. Every change
 * clears both caches through propertiesChanged, whether it comes from this class or from a child
 * layer. The first change also marks the name with a trailing '*'. GetList exposes the layer list
 * for data binding through IListSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class MultiPointSymbolSettings : IListSource
    {
        /// <summary>
        /// Stays true until the first change. After that, propertiesChanged no longer appends '*'
        /// and WasChanged reports true.
        /// </summary>
        private bool isOrigName;

        private string name;
        private string category;

        private MultiPointSymbol cachedMultiSymbol;
        private System.Drawing.Image preview;

        public bool WasChanged => !isOrigName;

        public string Name
        {
            get => name;

            set
            {
                // Null becomes an empty string, so the stored name is never null.
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                if (name != value)
                {
                    // Cleared before propertiesChanged so a name the user typed is not given a
                    // '*'.
                    isOrigName = false;
                    name = value;
                    propertiesChanged();
                }
            }
        }

        public string Category
        {
            get => category;

            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;
                if (category != value)
                {
                    category = value;
                    propertiesChanged();
                }
            }
        }

        public List<PointSymbolSettings> SymbolSettings { get; } = new List<PointSymbolSettings>();

        public MultiPointSymbolSettings(MultiPointSymbol multiSymbol)
        {
            // A null argument falls back to MultiPointSymbol.Default.
            if (multiSymbol == null)
                multiSymbol = MultiPointSymbol.Default;
            name = multiSymbol.Name;
            category = multiSymbol.Category;
            isOrigName = true;
            // Seeding the cache means GetMultiSymbol returns the source symbol itself until
            // something is edited.
            cachedMultiSymbol = multiSymbol;
            // Layers are read from last to first. For example, layers [A, B, C] become the list
            // [C, B, A]; GetMultiSymbol reverses them back.
            for (int i = multiSymbol.SymbolCount - 1; i >= 0; i--)
                SymbolSettings.Add(PointSymbolSettings.Create(this,
                    multiSymbol[i]));
        }

        public void AddSymbol(PointSymbol symbol)
        {
            // Index 0 in the list is the last layer, so an added symbol ends up as the last layer
            // of the built symbol.
            SymbolSettings.Insert(0, PointSymbolSettings.Create(this, symbol));
            propertiesChanged();
        }

        public void RemoveSymbol(int idx)
        {
            SymbolSettings.RemoveAt(idx);
            propertiesChanged();
        }

        public void RemoveSymbol(PointSymbolSettings symbol)
        {
            SymbolSettings.Remove(symbol);
            propertiesChanged();
        }

        /// <summary>
        /// Returns the new index, or -1 when the move would go past either end. For example, with 3
        /// items and the symbol at index 2, moving down gives 3, which is &gt;= 3, so it returns -1
        /// and nothing changes.
        /// </summary>
        public int MovePointSymbol(PointSymbolSettings symbol, bool down)
        {
            int index = SymbolSettings.IndexOf(symbol);

            if (down)
                index++;
            else
                index--;

            if (index >= SymbolSettings.Count)
                return -1;
            if (index < 0)
                return -1;

            // Remove followed by Insert at the target index works in both directions. For example,
            // moving A down in [A, B, C]: index 1, removing gives [B, C], inserting gives [B, A,
            // C].
            SymbolSettings.Remove(symbol);
            SymbolSettings.Insert(index, symbol);

            propertiesChanged();
            return index;
        }

        /// <summary>
        /// The logical size is 335x67, scaled by the display DPI factor.
        /// </summary>
        public Image Preview => GetPreview(
            (int) (Symbology.DpiScaling * 335), (int) (Symbology.DpiScaling * 67));

        public MultiPointSymbol GetMultiSymbol()
        {
            if (cachedMultiSymbol == null)
            {
                var symbolArray = new PointSymbol[SymbolSettings.Count];
                for (var i = 0; i < symbolArray.Length; i++)
                    symbolArray[i] = SymbolSettings[symbolArray.Length - 1 - i].GetPointSymbol();
                cachedMultiSymbol = MultiPointSymbol.Create(name, category, symbolArray);
            }

            return cachedMultiSymbol;
        }

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // Only one bitmap is kept. It is redrawn when the caches were cleared or when a
            // different size is asked for, so alternating between sizes redraws every time.
            if (preview == null || preview.Width != previewWidth ||
                preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                var g = Graphics.FromImage(preview);
                g.Clear(Color.Transparent);
                var multiSymbol = GetMultiSymbol();
                var rect = new Rectangle(0, 0, previewWidth, previewHeight);
                multiSymbol.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance,
                    g, rect, Symbology.DisplayDpi, 0, false);
                // The hot spot marker is drawn over the symbol preview.
                LabelingSettings.DrawHotSpotPreview(g, rect);
                g.Dispose();
            }

            return preview;
        }

        public void propertiesChanged()
        {
            cachedMultiSymbol = null;

            preview = null;

            if (isOrigName)
            {
                // The '*' is added at most once. Empty names and names already ending in '*' are
                // left as they are.
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*'))
                    name += "*";
                isOrigName = false;
            }
        }

        public bool ContainsListCollection => true;

        public IList GetList()
        {
            return SymbolSettings;
        }
    }
}
