/*
 * Supplies a NameValueCollection whose key comparer depends on hybrid globalization: when
 * GlobalizationUtilities reports it enabled, keys compare by lower-invariant text through
 * IgnoreCaseInvariantEqualityComparer; otherwise null is passed and the base class keeps its own
 * comparison.
 */
using System.Collections.Specialized;

namespace Garvelin.Components.Common
{
    public class CompatNameValueCollection : NameValueCollection
    {
        public CompatNameValueCollection() : base(GlobalizationUtilities.IsHybridGlobalizationEnabled() ? new IgnoreCaseInvariantEqualityComparer() : null)
        {
        }
    }
    public class IgnoreCaseInvariantEqualityComparer : System.Collections.IEqualityComparer
    {
        public new bool Equals(object x, object y)
        {
            if (x != null && !(x is string))
            {
                throw new System.Exception("string type elements are supported");
            }
            if (y != null && !(y is string))
            {
                throw new System.Exception("string type elements are supported");
            }
            // Two nulls compare equal and a null never matches a string; "ABC" and "abc" both
            // lower to "abc" and match.
            return x?.ToString()?.ToLowerInvariant() == y?.ToString()?.ToLowerInvariant();
        }
        public int GetHashCode(object obj)
        {
            if (obj is string text)
            {
                // Hashes the lowered text so keys that Equals treats as equal share a hash.
                return text.ToLowerInvariant().GetHashCode();
            }
            return obj.GetHashCode();
        }
    }
}
