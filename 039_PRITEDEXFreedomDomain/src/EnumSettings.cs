/*
 * A fixed-size dictionary from enum values to settings, stored in an array indexed by each key's
 * integer value and pre-filled with a default. Removing or clearing writes the default back
 * instead of deleting, so every slot always holds a value and Count is the number of slots. Keys,
 * Values, CopyTo and enumeration throw NotImplementedException, so the object cannot be used in a
 * foreach.
 */
using System;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    public class EnumSettings<E,T> : IDictionary<E,T> where E : struct, IConvertible
    {
        private T[] _settings;
        private T _defaultValue;

        public EnumSettings(T defaultValue)
        {
            // Counts consecutive defined values from 0 upward. For an enum A=0, B=1, C=2, D=5 the
            // probe stops at 3 and gives three slots, so D falls outside the array and the indexer
            // throws IndexOutOfRangeException for it. The probe passes an int, which
            // Enum.IsDefined accepts only for enums whose underlying type is int.
            int max = -1;
            while (Enum.IsDefined(typeof(E), ++max));
            _settings = new T[max];
            _defaultValue = defaultValue;
            for (int i = 0; i < _settings.Length; i++)
            {
                _settings[i] = _defaultValue;
            }
        }

        public bool ContainsKey(E key)
        {
            // True for any key whose integer value is below the slot count. In the example above
            // it is false for D.
            return key.ToInt32(null) < _settings.Length;

        }

        public T this[E key]
        {
            get
            {
                return _settings[key.ToInt32(null)];
            }
            set
            {
                _settings[key.ToInt32(null)] = value;
            }
        }

        public void Add(E key, T value)
        {
            this[key] = value;
        }

        public void Remove(E key)
        {
            this[key] = _defaultValue;
        }

        public ICollection<E> Keys
        {
            get { throw new NotImplementedException("The keys are the Enum options..."); }
        }

        bool IDictionary<E, T>.Remove(E key)
        {
            this[key] = _defaultValue;
            return true;
        }

        /// <summary>
        /// Always returns true. A key outside the array throws from the indexer instead of
        /// returning false.
        /// </summary>
        public bool TryGetValue(E key, out T value)
        {
            value = this[key];
            return true;
        }

        public ICollection<T> Values
        {
            get { throw new NotImplementedException("Access using the enum values."); }
        }

        public void Add(KeyValuePair<E, T> item)
        {
            this[item.Key] = item.Value;
        }

        public void Clear()
        {
            for (int i = 0; i < _settings.Length; i++)
            {
                _settings[i] = _defaultValue;
            }
        }

        public bool Contains(KeyValuePair<E, T> item)
        {
            return ContainsKey(item.Key);
        }

        public void CopyTo(KeyValuePair<E, T>[] array, int arrayIndex)
        {
            throw new NotImplementedException("Not Needed ATM");
        }

        public int Count
        {
            get { return _settings.Length; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<E, T> item)
        {
            Remove(item.Key);
            return true;
        }

        public IEnumerator<KeyValuePair<E, T>> GetEnumerator()
        {
            throw new NotImplementedException("Implement if needed...");
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException("Implement if needed...");
        }

    }
}
