/*
 * Set of layers backed by a dictionary whose keys are the layers and whose values carry optional
 * feature info. Enumeration, CopyTo and Count see only the keys, while Entries exposes the layer
 * and value pairs.
 */
using System.Collections;
using System.Collections.Generic;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public sealed class LayerCollection : ICollection<BaseLayer>
    {
        private readonly Dictionary<BaseLayer, object> dict = new Dictionary<BaseLayer, object>();

        public LayerCollection()
        {
        }

        /// <summary>
        /// Each layer goes through Add, so a duplicate in the input throws just as Dictionary.Add
        /// does.
        /// </summary>
        public LayerCollection(IEnumerable<BaseLayer> layers)
        {
            foreach (BaseLayer layer in layers)
            {
                Add(layer);
            }
        }

        public IEnumerable<KeyValuePair<BaseLayer, object>> Entries
        {
            get
            {
                return dict;
            }
        }

        /// <summary>
        /// Stores the layer with null feature info; adding a layer that is already present throws
        /// rather than replacing it.
        /// </summary>
        public void Add(BaseLayer item)
        {
            dict.Add(item, null);
        }

        public void Add(BaseLayer item, object featureInfo)
        {
            dict.Add(item, featureInfo);
        }

        public void Clear()
        {
            dict.Clear();
        }

        public bool Contains(BaseLayer item)
        {
            return dict.ContainsKey(item);
        }

        public void CopyTo(BaseLayer[] array, int arrayIndex)
        {
            dict.Keys.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return dict.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(BaseLayer item)
        {
            return dict.Remove(item);
        }

        public IEnumerator<BaseLayer> GetEnumerator()
        {
            return dict.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return dict.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns the first key in the dictionary's enumeration order, or null when the collection
        /// is empty.
        /// </summary>
        public BaseLayer GetFirst()
        {
            foreach (BaseLayer layer in dict.Keys)
            {
                return layer;
            }
            return null;
        }
    }
}
