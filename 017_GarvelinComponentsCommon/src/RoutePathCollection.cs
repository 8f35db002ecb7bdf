/*
 * Keeps an ordered list of waypoints in an inner WaypointCollection and exposes it as an
 * IList<Waypoint>. Every mutating member except Clear renumbers each waypoint's PathOrder to its
 * current index. As a result, PathOrder follows position after adds, inserts, removals, swaps,
 * reversals and indexer assignments. Add, Insert, RemoveAt, Remove and Clear raise their matching
 * event after the list has changed, while Reverse, Swap and indexer assignments raise none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelin.Components.Common
{
	/// <summary>
	/// A container of waypoints (or a 'path'), with IndexOf implementation.
	/// </summary>
	[Serializable]
	public class RoutePathCollection : IRoutePathCollection, IList<Waypoint>
	{
		/// <summary>
		/// Handlers run after the list and the PathOrder values are already updated, so they see
		/// the new positions.
		/// </summary>
		public event EventHandler<WaypointEventArgs> WaypointAdded;
		public event EventHandler<WaypointEventArgs> WaypointInserted;
		public event EventHandler<WaypointEventArgs> WaypointDeleted;
		public event EventHandler RouteCleared;

		private readonly WaypointCollection _path;

		/// <summary>
		/// Initializes a new instance of the <see cref="RoutePathCollection"/> class.
		/// </summary>
		public RoutePathCollection()
		{
            _path = new WaypointCollection();
		}
		/// <summary>
		/// Replaces the contents item by item, so listeners get one RouteCleared followed by one
		/// WaypointAdded per waypoint.
		/// </summary>
		public void FromWayPointCollection(WaypointCollection wayPoints)
		{
			Clear();
			foreach (Waypoint wp in wayPoints)
				Add(wp);
		}
		/// <summary>
		/// Iterates through internal waypoints and sets their PathOrder property to match their location in the collection.
		/// </summary>
		private void UpdatePathOrder()
		{
			for (int i = 0; i < Count; i++)
				this[i].PathOrder = i;
		}

		[XmlIgnore]
		public Waypoint First
		{
			get { return _path.Count > 0 ? _path[0] : null; }
		}

		[XmlIgnore]
		public Waypoint Last
		{
			get { return _path.Count > 0 ? _path[_path.Count - 1] : null; }
		}

		/// <summary>
		/// Reverses the path.
		/// </summary>
		public void Reverse()
		{
			_path.Reverse();
			UpdatePathOrder();
		}

		/// <summary>
		/// Swaps the items at the given indexes.
		/// </summary>
		/// <param name="a">A.</param>
		/// <param name="b">The b.</param>
		public void Swap(int a, int b)
		{
			// Works through the indexer, so PathOrder is renumbered but no add, insert or delete
			// event fires.
			var item1 = this[a];
			var item2 = this[b];
			this[a] = item2;
			this[b] = item1;
			UpdatePathOrder();
		} 

		/// <summary>
		/// Inserts at position index + 1, and goes through Add only when that position lies beyond
		/// Count, in which case both WaypointAdded and WaypointInserted fire. For example, with 3
		/// waypoints, index 2 inserts at position 3 through Insert and raises only
		/// WaypointInserted, while index 3 appends through Add and raises both events.
		/// </summary>
		public void InsertAfter(int index, Waypoint wp)
		{
			// if inserting after the last item just call add as insert doesn't appear to work in that situation.
			if (index + 1 > Count)
			{
				Add(wp);
				if (WaypointInserted != null)
					WaypointInserted(this, new WaypointEventArgs(wp));
			}
			else
			{
				Insert(index + 1, wp);
			}
			UpdatePathOrder();
			
		}
        #region Collection members
        public int IndexOf(Waypoint item)
        {
            return _path.IndexOf(item);
        }
		
        public void Insert(int index, Waypoint item)
        {
            // A null waypoint is ignored: nothing is inserted and no event is raised.
            if (_path == null || item == null)
                return;
            _path.Insert(index, item);
            UpdatePathOrder();
            if (WaypointInserted != null)
                WaypointInserted(this, new WaypointEventArgs(item));
        }

        public void RemoveAt(int index)
        {
            // The waypoint is read before removal so that the WaypointDeleted event can carry it.
            var waypoint = _path[index];
            _path.RemoveAt(index);
            UpdatePathOrder();
            if (WaypointDeleted != null)
                WaypointDeleted(this, new WaypointEventArgs(waypoint));
        }

		public Waypoint this[int index]
		{
			get
			{
				return _path[index];
			}
			set
			{
				// Assigning renumbers the whole path and raises no event; a null value fails here
				// before the list is touched.
				value.PathOrder = index;
				_path[index] = value;
			    UpdatePathOrder();
			}
		}
        
        public void Add(Waypoint item)
        {
            _path.Add(item);
            UpdatePathOrder();
            if (WaypointAdded != null)
                WaypointAdded(this, new WaypointEventArgs(item));
        }

		/// <summary>
		/// Adds the whole batch but raises WaypointAdded only once, passing the batch's last
		/// waypoint, and raises nothing for an empty batch.
		/// </summary>
		public void AddRange(IList<Waypoint> waypoints)
		{
			_path.AddRange(waypoints);
		    UpdatePathOrder();
		    if (WaypointAdded != null && waypoints.Count > 0)
		        WaypointAdded(this, new WaypointEventArgs(waypoints[waypoints.Count - 1]));
        }

        public void Clear()
        {
            _path.Clear();
            if (RouteCleared != null)
                RouteCleared(this, EventArgs.Empty);
        }

		public bool Contains(Waypoint item)
		{
			return _path.Contains(item);
		}

		public void CopyTo(Waypoint[] array, int arrayIndex)
		{
			_path.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _path.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(Waypoint item)
		{
			var result = _path.Remove(item);
			UpdatePathOrder();
		    if (WaypointDeleted != null)
		        WaypointDeleted(this, new WaypointEventArgs(item));
		    return result;
		}
		#endregion

		#region IEnumerable Members
		public IEnumerator<Waypoint> GetEnumerator()
		{
			return _path.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _path.GetEnumerator();
		}
		#endregion
	}
}
