/*
 * Holds the editable settings for a multi-part point symbol: its name, category, preview angles
 * and an ordered list of per-part settings, each created with this object as its owner.
 * SymbolSettings stores the parts in reverse of the source symbol's index order, and
 * GetMultiSymbol reverses them back when rebuilding. Name tracking and caching follow the same
 * scheme as Material3DSettings: changes go through propertiesChanged, which drops the cached
 * MultiPointSymbol3D and stars the name on the first edit. IListSource exposes the list itself for
 * data binding.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public sealed class MultiPointSymbol3DSettings : IListSource
    {
        private bool isOrigName;
        private string name;
        private string category;
        private int previewAzimuth;
        private int previewElevation;

        public bool WasChanged => !isOrigName;

        public string Name
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;

                if (name != value)
                {
                    isOrigName = false;
                    this.name = value;
                    propertiesChanged();
                }
            }
            get => this.name;
        }

        public string Category
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = string.Empty;

                if (category != value)
                {
                    this.category = value;
                    propertiesChanged();
                }
            }
            get => this.category;
        }

        public int PreviewAzimuth
        {
            set
            {
                if (previewAzimuth != value)
                {
                    previewAzimuth = value;
                    propertiesChanged();
                }
            }
            get => this.previewAzimuth;
        }

        public int PreviewElevation
        {
            set
            {
                if (previewElevation != value)
                {
                    previewElevation = value;
                    propertiesChanged();
                }
            }
            get => this.previewElevation;
        }

        public System.Collections.Generic.List<PointSymbol3DSettings> SymbolSettings { get; } = new System.Collections.Generic.List<PointSymbol3DSettings>();

        public MultiPointSymbol3DSettings(MultiPointSymbol3D multiSymbol)
        {
            if (multiSymbol == null)
                multiSymbol = MultiPointSymbol3D.Default;

            this.name = multiSymbol.Name;
            this.isOrigName = true;
            this.category = multiSymbol.Category;
            this.previewAzimuth = multiSymbol.PreviewAzimuth;
            this.previewElevation = multiSymbol.PreviewElevation;
            this.cachedMultiSymbol = multiSymbol;

            // Walking from the last index down puts multiSymbol[SymbolCount-1] at
            // SymbolSettings[0]; for example, parts P0, P1, P2 become [P2, P1, P0].
            for (int a = multiSymbol.SymbolCount - 1; a >= 0; a--)
                SymbolSettings.Add(PointSymbol3DSettings.Create(this, multiSymbol[a]));
        }

        public void AddSymbol(PointSymbol3D symbol)
        {
            // Inserting at 0 makes the new symbol the last part once GetMultiSymbol reverses the
            // list.
            SymbolSettings.Insert(0, PointSymbol3DSettings.Create(this, symbol));
            propertiesChanged();
        }

        public void RemoveSymbol(int idx)
        {
            // An invalid index makes List.RemoveAt throw before propertiesChanged runs.
            SymbolSettings.RemoveAt(idx);
            propertiesChanged();
        }

        public void RemoveSymbol(PointSymbol3DSettings symbol)
        {
            // propertiesChanged runs even when the symbol was not in the list.
            SymbolSettings.Remove(symbol);
            propertiesChanged();
        }

        /// <summary>
        /// Moves a symbol one place within SymbolSettings and returns its new index, or -1 when it
        /// is already at that end. For example, moving A down in [A, B, C] gives idx 1; removing A
        /// leaves [B, C], and inserting at 1 gives [B, A, C].
        /// </summary>
        public int MovePointSymbol(PointSymbol3DSettings symbol, bool down)
        {
            int idx = SymbolSettings.IndexOf(symbol);
            if (down)
                idx++;
            else
                idx--;

            if (idx >= SymbolSettings.Count || idx < 0)
                return -1;

            SymbolSettings.Remove(symbol);
            SymbolSettings.Insert(idx, symbol);
            propertiesChanged();
            return idx;
        }

        private MultiPointSymbol3D cachedMultiSymbol;
        public MultiPointSymbol3D GetMultiSymbol()
        {
            if (cachedMultiSymbol == null)
            {
                // Element a takes list element Count-1-a, so [P2, P1, P0] goes back to P0, P1, P2,
                // the order the constructor read them in.
                var psArr = new PointSymbol3D[SymbolSettings.Count];
                for (var a = 0; a < psArr.Length; a++)
                    psArr[a] = SymbolSettings[psArr.Length - 1 - a].GetPointSymbol();

                cachedMultiSymbol = MultiPointSymbol3D.Create(name, category, previewAzimuth, previewElevation, psArr);
            }
            return cachedMultiSymbol;
        }

        /// <summary>
        /// Always clears the cached multi-symbol, but stars a non-empty, unstarred name only on the
        /// first change.
        /// </summary>
        public void propertiesChanged()
        {
            cachedMultiSymbol = null;
            if (isOrigName)
            {
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*'))
                    name = name + '*';
                isOrigName = false;
            }
        }

        public bool ContainsListCollection => true;

        /// <summary>
        /// Returns the live list, not a copy. Edits made straight through it do not call
        /// propertiesChanged, so the cached multi-symbol stays in place.
        /// </summary>
        public IList GetList()
        {
            return SymbolSettings;
        }
    }
}
