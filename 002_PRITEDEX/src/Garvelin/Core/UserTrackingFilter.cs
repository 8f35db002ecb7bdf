using System.Collections.Generic;

namespace Garvelin.Core
{
	/// <summary>
	/// Per-user choice of whether a tracked user is drawn on the map, keyed by the peer id. A user
	/// nobody has chosen for is drawn.
	/// </summary>
	public class UserTrackingFilter
	{
		public static readonly UserTrackingFilter Instance = new UserTrackingFilter();

		private readonly Dictionary<int, bool> _filters = new Dictionary<int, bool>();

		protected UserTrackingFilter()
		{
		}

		/// <summary>
		/// The choice for the user, or DefaultFilter when none was made.
		/// </summary>
		public bool GetFilter(int userId)
		{
			lock (_filters)
			{
				bool show;
				return _filters.TryGetValue(userId, out show) ? show : DefaultFilter;
			}
		}

		public void SetFilter(int userId, bool show)
		{
			lock (_filters)
				_filters[userId] = show;
		}

		/// <summary>
		/// Drops every per-user choice, so all users fall back to DefaultFilter.
		/// </summary>
		public void Reset()
		{
			lock (_filters)
				_filters.Clear();
		}

		protected virtual bool DefaultFilter
		{
			get { return true; }
		}
	}
}
