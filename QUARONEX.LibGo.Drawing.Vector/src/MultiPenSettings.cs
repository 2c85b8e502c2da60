/*
 * Keeps an editable list of per-pen settings for a MultiPen and exposes that list for data binding
 * through IListSource. PenSettings runs in the reverse order of the MultiPen's pens: the
 * constructor reads them last to first and GetMultiPen reverses them back. Add, remove and move
 * calls each end in propertiesChanged, which drops the cached MultiPen and preview and marks the
 * name with an asterisk once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class MultiPenSettings : IListSource
    {
        #region Private members

        private bool isOrigName = false;
        private string name;
        private string category;

        private MultiPen cachedMultiPen = null;
        private Image preview;

        #endregion

        #region Public Properties

        public List<SinglePenSettings> PenSettings { get; } = new List<SinglePenSettings>();

        /// <summary>
        /// False only while the settings still mirror the source MultiPen; any rename or edit makes
        /// it true.
        /// </summary>
        public bool WasChanged => !isOrigName;

        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (name != value)
                {
                    isOrigName = false;
                    name = value;
                    propertiesChanged();
                }
            }
        }

        public string Category
        {
            get { return category; }
            set
            {
                if (string.IsNullOrEmpty(value)) value = string.Empty;
                if (category != value)
                {
                    category = value;
                    propertiesChanged();
                }
            }
        }

        #endregion

        #region Constructors

        public MultiPenSettings(MultiPen multiPen)
        {
            // Null falls back to MultiPen.Default, so there is always a source to copy.
            if (multiPen == null) multiPen = MultiPen.Default;
            name = multiPen.Name;
            isOrigName = true;
            category = multiPen.Category;

            cachedMultiPen = multiPen;

            // Reading from the last pen down stores pens A, B, C as C, B, A.
            for (int i = multiPen.PenCount - 1; i >= 0; i--)
            {
                PenSettings.Add(new SinglePenSettings(this, multiPen[i]));
            }
        }

        #endregion

        #region Methods

        public void AddPen()
        {
            // Index 0 of the list is the last pen once GetMultiPen reverses it, so the new pen,
            // given a null source, ends up last in the built MultiPen.
            PenSettings.Insert(0, new SinglePenSettings(this, null));
            propertiesChanged();
        }

        public void RemovePen(int idx)
        {
            // An index outside the list makes List.RemoveAt throw before the cache is cleared.
            PenSettings.RemoveAt(idx);
            propertiesChanged();
        }
        public void RemovePen(SinglePenSettings singlePen)
        {
            // Invalidates the cache even when the pen was not in the list.
            PenSettings.Remove(singlePen);
            propertiesChanged();
        }

        /// <summary>
        /// Returns the pen's new index, or -1 when the move would go past either end; with 3 pens,
        /// moving the one at index 2 down gives 3, so -1 is returned and nothing changes.
        /// </summary>
        public int MovePen(SinglePenSettings pen, bool down)
        {
            int idx = PenSettings.IndexOf(pen);
            if (down)
            {
                idx++;
            }
            else
            {
                idx--;
            }

            if (idx >= PenSettings.Count || idx < 0) return -1;
            PenSettings.Remove(pen);
            PenSettings.Insert(idx, pen);
            propertiesChanged();
            return idx;
        }

        public MultiPen GetMultiPen()
        {
            if (cachedMultiPen == null)
            {
                // Reversing the list restores the MultiPen order, so list entry 0 becomes the last
                // pen.
                SinglePen[] pens = new SinglePen[PenSettings.Count];
                // Reverse the stack
                for (int i = 0; i < pens.Length; i++)
                    pens[i] = PenSettings[pens.Length - 1 - i].GetSinglePen();

                cachedMultiPen = MultiPen.Create(name, category, pens);
            }
            return cachedMultiPen;
        }

        #endregion

        #region Preview

        public Image Preview => GetPreview((int)(Symbology.DpiScaling * 335), (int)(Symbology.DpiScaling * 67));

        public Image GetPreview(int previewWidth, int previewHeight)
        {
            // Redrawn only when no bitmap is cached or the requested size differs.
            if (preview == null || preview.Width != previewWidth || preview.Height != previewHeight)
            {
                preview = new Bitmap(previewWidth, previewHeight);
                Graphics graphics = Graphics.FromImage(preview);
                graphics.Clear(Color.Transparent);

                GetMultiPen().DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, new Rectangle(0, 0, previewWidth, previewHeight), Symbology.DisplayDpi, 0f);

                graphics.Dispose();
            }

            return preview;
        }

        #endregion

        public void propertiesChanged()
        {
            cachedMultiPen = null;
            preview = null;
            if (isOrigName)
            {
                if (!string.IsNullOrEmpty(name) && !name.EndsWith('*')) name += "*";
                isOrigName = false;
            }
        }

        public bool ContainsListCollection => true;

        /// <summary>
        /// Hands out the live list itself, so edits made through binding change PenSettings
        /// directly without calling propertiesChanged.
        /// </summary>
        public System.Collections.IList GetList()
        {
            return PenSettings;
        }
    }
}
