/*
 * Lets data-bound controls sort a BindingList by clicking a column. ApplySortCore sorts the
 * wrapped list in place with PropertyComparer, which reads the named property by reflection and
 * orders values with Comparer.Default, swapping the arguments for descending order. It then raises
 * a Reset ListChanged event so bound views redraw. The sort happens only when the wrapped Items is
 * a List<T>.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _isSorted;
        private ListSortDirection _sortDirection = ListSortDirection.Ascending;
        private PropertyDescriptor _sortProperty;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return _sortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return _sortProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // BindingList keeps the list given to the constructor as Items, so sorting reorders
            // the caller's List<T> itself. Any other IList (an array, say) is left unsorted and
            // the sorted flag is cleared.
            List<T> itemsList = this.Items as List<T>;

            if (itemsList != null)
            {
                PropertyComparer<T> pc = new PropertyComparer<T>(prop.Name, direction);
                itemsList.Sort(pc);

                _isSorted = true;
                _sortDirection = direction;
                _sortProperty = prop;
            }
            else
            {
                _isSorted = false;
            }

            // Reset with index -1 tells bound controls to re-read every row. It is raised even
            // when no sort took place.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override bool IsSortedCore
        {
            get { return _isSorted; }
        }

        /// <summary>
        /// Only the flag is cleared. The items keep their sorted order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            _isSorted = false;
        }

        public SortableBindingList(IList<T> list) :
            base(list) { }
    }

    public class PropertyComparer<T> : IComparer<T>
    {
        private System.Reflection.PropertyInfo _property;
        private ListSortDirection _sortDirection;

        public PropertyComparer(string sortProperty, ListSortDirection sortDirection)
        {
            // sortProperty must name a public property of T. Otherwise GetProperty yields null and
            // every Compare call fails.
            _property = typeof(T).GetProperty(sortProperty);
            _sortDirection = sortDirection;
        }

        public int Compare(T x, T y)
        {
            object xValue = _property.GetValue(x, null);
            object yValue = _property.GetValue(y, null);

            if (_sortDirection == ListSortDirection.Ascending)
            {
                // Comparer.Default uses IComparable, and null sorts before any value, so ascending
                // values 3, null, 1 become null, 1, 3.
                return Comparer.Default.Compare(xValue, yValue);
            }
            else
            {
                // Swapping the arguments negates each result, which gives descending order without
                // a second comparer.
                return Comparer.Default.Compare(yValue, xValue);
            }
        }
    }
}
