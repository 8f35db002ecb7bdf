/*
 * Describes one filter criterion on a named column, with a filter type, a value and a link to a
 * following filter combination. The overload taking an IList marks the filter as a list filter;
 * the other short overload marks it scalar.
 */
using System;
using System.Collections;

namespace PRITEDEX.Freedom.Domain
{
	internal class Filter : IFilter
	{
		#region Variables declaration

		private string _name;
		private string _columnName;
		private FilterType _type;
		private object _value;
		private FilterCombo _next;
		private bool _isList;

		#endregion

		/// <summary>
		/// Overload resolution picks this constructor when the argument's static type is IList, so
		/// IsList becomes true; the same list passed as object takes the scalar overload, and
		/// IsList is false.
		/// </summary>
		public Filter(string name, string columnName, FilterType type, IList criteria, FilterCombo next)
			: this(name, columnName, type, (object)criteria, next, true)
		{
		}

		public Filter(string name, string columnName, FilterType type, object criteria, FilterCombo next)
			: this(name, columnName, type, criteria, next, false)
		{
		}

		public Filter(string name, string columnName, FilterType type, object criteria, FilterCombo next, bool isList)
		{
			this._name = name;
			this._columnName = columnName;
			this._type = type;
			this._value = criteria;
			this._next = next;
            this._isList = isList;
		}



		#region Property declaration

		public string Name
		{
			get { return _name; }
		}

		public string ColumnName
		{
			get { return _columnName; }
		}

		public FilterType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public FilterCombo NextFilter
		{
			get { return _next; }
			set { _next = value; }
		}

        /// <summary>
        /// Fixed at construction; setting Value does not change it.
        /// </summary>
        public bool IsList
        {
            get { return _isList; }
        }

		#endregion
	}
}
