/*
 * Keeps values in insertion order in a list while a dictionary maps each key to its value's
 * position, so entries can be reached both by key and by integer index. Three parallel structures
 * stay in step: _keys and _list hold key and value at the same position, and _dict stores that
 * position for each key. Every mutator updates all three, and removal renumbers later positions.
 * AsReadOnly hands out a view that shares the same storage, so it sees later changes made through
 * its parent but throws on any change of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUARONEX.LibGo.Collections
{
    public class OrderedListDictionary<TKey, TValue> : IList<TValue>, IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Maps each key to the index of its entry in _keys and _list, which holds only while every
        /// insertion and removal goes through this class.
        /// </summary>
        readonly Dictionary<TKey, int> _dict;
        readonly List<TKey> _keys;
        readonly ReadOnlyCollection<TKey> _keysRead;
        readonly List<TValue> _list;
        readonly ReadOnlyCollection<TValue> _listRead;
        readonly bool _readonly;
        /// <summary>
        /// Read-only view created on first AsReadOnly call and returned again afterwards; it stays
        /// null on read-only instances.
        /// </summary>
        OrderedListDictionary<TKey, TValue> _read;

        public OrderedListDictionary() : this(0) {
        }

        public OrderedListDictionary(IEqualityComparer<TKey> comparer) : this(0, comparer) {
        }

        public OrderedListDictionary(int capacity) : this(capacity, null) {
        }

        public OrderedListDictionary(int capacity, IEqualityComparer<TKey> comparer) {
            _dict = new Dictionary<TKey, int>(capacity, comparer);
            _list = new List<TValue>(capacity);
            _keys = new List<TKey>(capacity);
            _listRead = _list.AsReadOnly();
            _keysRead = _keys.AsReadOnly();
        }

        /// <summary>
        /// Shares the parent's collections without copying them; setting _readonly is what makes
        /// every mutator here throw NotSupportedException.
        /// </summary>
        protected OrderedListDictionary(OrderedListDictionary<TKey, TValue> parent) {
            if (parent == null) {
                throw new ArgumentNullException(nameof(parent));
            }

            _readonly = true;
            _dict = parent._dict;
            _keys = parent._keys;
            _list = parent._list;
            _listRead = parent._listRead;
            _keysRead = parent._keysRead;
        }

        public TValue this[TKey key] {
            get => _list[_dict[key]];
            // An existing key keeps its position and only its value is replaced; a new key is
            // appended, recording the current Count as its index before the lists grow.
            set {
                if (_readonly) {
                    throw new NotSupportedException();
                }

                if (_dict.TryGetValue(key, out var i)) {
                    _list[i] = value;
                    return;
                }

                _dict.Add(key, _list.Count);
                _keys.Add(key);
                _list.Add(value);
            }
        }

        /// <summary>
        /// Writing by position changes only the value, so the key at that position and its
        /// dictionary mapping stay as they were.
        /// </summary>
        public TValue this[int index] {
            get => _list[index];
            set {
                if (_readonly) {
                    throw new NotSupportedException();
                }

                _list[index] = value;
            }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys => _keysRead;

        /// <summary>
        /// Keys and Values are read-only wrappers over the live lists, so they reflect later
        /// changes but cannot be used to make them.
        /// </summary>
        public ReadOnlyCollection<TKey> Keys => _keysRead;

        public ICollection<TValue> Values => _listRead;

        public int Count => _list.Count;

        public bool IsReadOnly => _readonly;

        public void Add(TKey key, TValue value) {
            if (_readonly) {
                throw new NotSupportedException();
            }

            // Dictionary.Add runs first so a duplicate key throws before either list is touched,
            // leaving the three structures in step.
            _dict.Add(key, _list.Count);
            _list.Add(value);
            _keys.Add(key);
        }

        public bool ContainsKey(TKey key) {
            return _dict.ContainsKey(key);
        }

        public bool Remove(TKey key) {
            if (_readonly) {
                throw new NotSupportedException();
            }

            if (!_dict.TryGetValue(key, out var index)) {
                return false;
            }

            return RemoveAt(index);
        }

        public bool TryGetValue(TKey key, out TValue value) {
            if (!_dict.TryGetValue(key, out var index)) {
                value = default;
                return false;
            }

            value = _list[index];
            return true;
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// The value is compared with object.Equals, not with the key comparer, and only at the
        /// position the key maps to.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item) {
            if (!_dict.TryGetValue(item.Key, out var index)) {
                return false;
            }

            return Equals(_list[index], item.Value);
        }

        /// <summary>
        /// Writes pairs in stored order from arrayIndex on, so the array needs room for Count
        /// entries after that index.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            for (var i = 0; i < _list.Count; i++) {
                array[arrayIndex + i] = new KeyValuePair<TKey, TValue>(_keys[i], _list[i]);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) {
            if (!_dict.TryGetValue(item.Key, out var index)) {
                return false;
            }

            if (!Equals(_list[index], item.Value)) {
                return false;
            }

            return RemoveAt(index);
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
            for (var idx = 0; idx < _list.Count; idx++) {
                yield return new KeyValuePair<TKey, TValue>(_keys[idx], _list[idx]);
            }
        }

        public int IndexOf(TValue item) {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// A bare value has no key to store with it, so inserting or adding one by value throws.
        /// </summary>
        void IList<TValue>.Insert(int index, TValue item) {
            throw new NotSupportedException();
        }

        void IList<TValue>.RemoveAt(int index) {
            RemoveAt(index);
        }

        void ICollection<TValue>.Add(TValue item) {
            throw new NotSupportedException();
        }

        public void Clear() {
            if (_readonly) {
                throw new NotSupportedException();
            }

            _dict.Clear();
            _keys.Clear();
            _list.Clear();
        }

        public bool Contains(TValue item) {
            return _list.Contains(item);
        }

        public void CopyTo(TValue[] array, int arrayIndex) {
            _list.CopyTo(array, arrayIndex);
        }

        public bool Remove(TValue item) {
            if (_readonly) {
                throw new NotSupportedException();
            }

            // Linear search with the list's default equality; only the first matching value and
            // its key are removed.
            var index = _list.IndexOf(item);
            if (index < 0) {
                return false;
            }

            return RemoveAt(index);
        }

        public IEnumerator<TValue> GetEnumerator() {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// An instance that is already read-only returns itself.
        /// </summary>
        public OrderedListDictionary<TKey, TValue> AsReadOnly() {
            if (_readonly) {
                return this;
            }

            return _read ?? (_read = new OrderedListDictionary<TKey, TValue>(this));
        }

        /// <summary>
        /// Removes the entry from all three structures, then rewrites the stored index of every
        /// later key, since each shifted down by one. For keys a, b, c at 0, 1, 2, RemoveAt(0)
        /// drops a and sets b to 0 and c to 1. The cost grows with the number of entries after
        /// index.
        /// </summary>
        public bool RemoveAt(int index) {
            if (_readonly) {
                throw new NotSupportedException();
            }

            _dict.Remove(_keys[index]);
            _list.RemoveAt(index);
            _keys.RemoveAt(index);
            for (var i1 = index; i1 < _keys.Count; i1++) {
                var k = _keys[i1];
                _dict[k] = i1;
            }

            return true;
        }

        /// <summary>
        /// Gives the key-value pairs without a cast, since the public GetEnumerator yields values
        /// only.
        /// </summary>
        public IEnumerable<KeyValuePair<TKey, TValue>> EnumeratePairs() {
            for (var i = 0; i < _list.Count; i++) {
                yield return new KeyValuePair<TKey, TValue>(_keys[i], _list[i]);
            }
        }
    }
}
