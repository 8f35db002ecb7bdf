/*
 * Keeps a bounded key-to-value cache in which a dictionary holds the values and a parallel key
 * array holds the eviction order. Adding a key puts it at slot 0, and reading a key moves it one
 * slot toward the front. Eviction always takes the last used slot and disposes the value if it is
 * disposable.
 */
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;

namespace Garvelin.Common
{
    public class BubbleCache<T, TV>
    {

        /// <summary>
        /// Slots 0 to _nextFreeLocation - 1 are in use, and the end of that range is evicted first.
        /// After MaxItems is lowered, the array can be longer than _maxItems.
        /// </summary>
        private T[] _keys;
        [NotNull()]
        private readonly Dictionary<T, TV> _cachedItems = new Dictionary<T, TV>();
        private int _nextFreeLocation;
        private int _maxItems;

        public BubbleCache(int maxSize)
        {
            _maxItems = maxSize;
            _keys = new T[_maxItems];
        }

        public TV this[T index]
        {
            get
            {
                // Slot 0 is skipped because it has no earlier slot. A hit swaps the key one slot
                // forward, so [C,B,A] becomes [C,A,B] when A is read. A key that is not cached
                // still reaches the dictionary indexer, which throws KeyNotFoundException.
                for (int i = 1; i < _nextFreeLocation; i++)
                {
                    if (index.Equals(_keys[i]))
                    {
                        _keys[i] = _keys[i - 1];
                        _keys[i - 1] = index;
                        break;
                    }
                }
                return _cachedItems[index];
            }
        }

        public int Count => _nextFreeLocation;

        public int MaxItems
        {
            get
            {
                return _maxItems;
            }
            set
            {
                // The array only grows. When the limit is lowered, the array keeps its length and
                // FreeSpace evicts the extra entries.
                if (value > _keys.Length)
                {
                    T[] newKeys = new T[value];
                    Array.Copy(_keys, newKeys, _keys.Length);
                    _keys = newKeys;
                }

                _maxItems = value;
                FreeSpace();
            }
        }

        public bool ContainsKey(T key)
        {
            return _cachedItems.ContainsKey(key);
        }

        public bool IsFilled()
        {
            return _nextFreeLocation >= MaxItems;
        }

        public void Add(T key, TV value)
        {
            // An existing key is removed from its slot first so that it is never listed twice. Its
            // old value is disposed only if it is being replaced by a different object.
            if (_cachedItems.TryGetValue(key, out var oldValue))
            {
                int slot = Array.IndexOf(_keys, key, 0, _nextFreeLocation);
                Array.Copy(_keys, slot + 1, _keys, slot, _nextFreeLocation - slot - 1);
                _nextFreeLocation--;
                _cachedItems.Remove(key);
                if (!ReferenceEquals(oldValue, value) && oldValue is IDisposable oldDisposable)
                {
                    oldDisposable.Dispose();
                }
            }

            // Evicting before the shift keeps _nextFreeLocation below MaxItems, so the shift's
            // write at that index stays in range. With MaxItems 3 and [C,B,A], adding D evicts A
            // and gives [D,C,B].
            FreeSpace();
            for (int i = _nextFreeLocation; i > 0; i--)
            {
                _keys[i] = _keys[i - 1];
            }

            _nextFreeLocation++;

            _keys[0] = key;
            _cachedItems[key] = value;
        }

        private void FreeSpace()
        {
            while (_nextFreeLocation >= MaxItems)
            {
                var deadSlot = _nextFreeLocation - 1;
                //Dispose anything that can be disposable
                if (_cachedItems[_keys[deadSlot]] is IDisposable disposableItem)
                {
                    disposableItem.Dispose();
                }

                _cachedItems.Remove(_keys[deadSlot]);
                _nextFreeLocation = deadSlot;
            }
        }

        public void Clear()
        {
            // Stale keys stay in _keys after this, but setting the count to zero makes them
            // unreachable.
            foreach (var value in _cachedItems.Values)
            {
                //*********WARNING*********
                // It is up to the user to make sure that this isn't being called on a live object
                //Dispose anything that can be disposable
                if (value is IDisposable disposableItem)
                {
                    disposableItem.Dispose();
                }
            }

            _cachedItems.Clear();
            _nextFreeLocation = 0;
        }

        public void Clear(T itemToSave)
        {
            if (!ContainsKey(itemToSave))
            {
                Clear();
                return;
            }

            var saveValue = _cachedItems[itemToSave];

            // Removing the value before Clear keeps it from being disposed. Add then puts it back
            // at slot 0.
            _cachedItems.Remove(itemToSave);

            Clear();

            Add(itemToSave, saveValue);
        }
    }
}
