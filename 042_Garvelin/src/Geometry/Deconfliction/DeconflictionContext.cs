/*
 * Collects deconflictable items and groups overlapping ones in one greedy pass. Each item joins
 * the first existing group whose centred, object-sized box intersects its shape; otherwise it
 * starts a new group. Items are taken in insertion order, so reordering them can change the
 * grouping. The object width and height given here size the test box of every group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Geometry.Deconfliction
{
    public class DeconflictionContext<T> : IEnumerable<T> where T : IDeconflictable
    {
        private readonly IList<T> _items;
        private readonly float _objectWidth;
        private readonly float _objectHeight;

        public DeconflictionContext(float objectWidth, float objectHeight)
        {
            _items = new List<T>();
            _objectWidth = objectWidth;
            _objectHeight = objectHeight;
        }

        public void AddItem(T item)
        {
            _items.Add(item);
        }

        public void Remove(T item)
        {
            _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public IList<DeconflictionGroup<T>> DeconflictByStacking()
        {
            // Capacity of one group per three items is only a starting size; the list grows as
            // needed.
            List<DeconflictionGroup<T>> results = new List<DeconflictionGroup<T>>(_items.Count / 3);

            if (_items.Count == 0) {
                return results;
            }

            // The first item always seeds the first group, so the loop starts at index 1.
            results.Add(new DeconflictionGroup<T>(_objectWidth, _objectHeight, _items[0]));

            for (int ai = 1; ai < _items.Count; ai++) {
                T currentItem = _items[ai];

                bool added = false;

                // Groups are checked in creation order and the first hit wins. An item overlapping
                // two groups joins the earlier one, and groups are never merged afterwards.
                for (int ri = 0; ri < results.Count; ri++) {
                    DeconflictionGroup<T> existing = results[ri];

                    if (existing.Contains(currentItem.Shape)) {
                        existing.AddItem(currentItem);
                        added = true;
                        break;
                    }
                }

                if (!added) {
                    results.Add(new DeconflictionGroup<T>(_objectWidth, _objectHeight, currentItem));
                }
            }

            return results;
        }
    }
}
