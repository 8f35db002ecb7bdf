/*
 * Holds a set of integer ids and tests values against it, with Enabled and two constructor flags
 * deciding the outcome in the disabled, empty and null cases.
 */
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.General
{
    public class NumericIdFilter : INumericIdFilter
    {
        private readonly bool _passIfEmpty;
        private readonly bool _passIfNull;
        private readonly HashSet<int> _ids;

        public NumericIdFilter(bool passIfEmpty, bool passIfNull)
        {
            _passIfEmpty = passIfEmpty;
            _passIfNull = passIfNull;
            _ids = new HashSet<int>();
        }

        /// <summary>
        /// Starts false, so every id passes until it is set.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Checked in order: when disabled everything passes; an empty set passes everything if
        /// passIfEmpty; otherwise a value passes only when it is in the set, and null returns
        /// passIfNull. With ids {3,5}, 4 fails.
        /// </summary>
        public bool Passes(int? id)
        {
            if (!Enabled) return true;
            if (_ids.Count == 0 && _passIfEmpty) return true;
            if (id != null)
            {
                return _ids.Contains(id.Value);
            }
            return _passIfNull;
        }

        /// <summary>
        /// Replaces the whole set; duplicate ids collapse into one entry.
        /// </summary>
        public void Set(int[] userIds)
        {
            _ids.Clear();
            foreach (int id in userIds)
            {
                _ids.Add(id);
            }
        }

        public void Clear()
        {
            _ids.Clear();
        }
    }
}
