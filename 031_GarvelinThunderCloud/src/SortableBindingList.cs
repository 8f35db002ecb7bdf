/*
 * A BindingList that bound controls can sort by a column. It sorts its items in place by a
 * property found through reflection and then tells listeners that the list was reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Garvelin.ThunderCloud
{
	public class SortableBindingList<T> : BindingList<T>
	{
		private bool _isSorted;
		private ListSortDirection _sortDirection;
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

		/// <summary>
		/// Sorting works only when the backing store is a List&lt;T&gt;; otherwise the items keep
		/// their order and the list reports itself unsorted. The Reset event is raised either way
		/// so that views redraw.
		/// </summary>
		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
		    var items = Items as List<T>;
			
			if (items != null)
			{
				PropertyComparer<T> pc = new PropertyComparer<T>(prop.Name, direction);
				items.Sort(pc);
				_isSorted = true;
				_sortDirection = direction;
				_sortProperty = prop;
			}
			else
			{
				_isSorted = false;
			}

			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		protected override bool IsSortedCore
		{
			get { return _isSorted; }
		}

		/// <summary>
		/// Only clears the flag; the current order stays.
		/// </summary>
		protected override void RemoveSortCore()
		{
			_isSorted = false;
		}

		public SortableBindingList(IList<T> list)
			: base(list)
		{
		}
	}

	public class PropertyComparer<T> : IComparer<T>
	{
		private PropertyInfo _property;
		private ListSortDirection _sortDirection;

		public PropertyComparer(string sortProperty, ListSortDirection sortDirection)
		{
			_property = typeof (T).GetProperty(sortProperty);
			_sortDirection = sortDirection;
		}

		/// <summary>
		/// Values are compared with Comparer.Default, so they must implement IComparable, and a
		/// null sorts before any value when ascending; descending swaps the arguments.
		/// </summary>
		public int Compare(T x, T y)
		{
			object xValue = _property.GetValue(x, null);
			object yValue = _property.GetValue(y, null);
			if (_sortDirection == ListSortDirection.Ascending)
			{
				return Comparer.Default.Compare(xValue, yValue);
			}
			else
			{
				return Comparer.Default.Compare(yValue, xValue);
			}
		}
	}
}
