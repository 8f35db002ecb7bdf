using System.Globalization;

namespace System
{
    /// <summary>
    /// The iOS native float. On the desktop it holds a double. Whole numbers and floats convert to
    /// it implicitly and it converts implicitly to double (and from there by cast to float or
    /// int); a double needs an explicit cast, so mixed sums such as nfloat + double stay double
    /// and are never ambiguous.
    /// </summary>
    public struct nfloat : IEquatable<nfloat>
    {
        private readonly double _value;

        public nfloat(double value)
        {
            _value = value;
        }

        #region Conversions
        public static implicit operator nfloat(float value) => new nfloat(value);

        public static explicit operator nfloat(double value) => new nfloat(value);

        public static implicit operator double(nfloat value) => value._value;
        #endregion

        #region Operators
        public static nfloat operator -(nfloat value) => new nfloat(-value._value);

        public static nfloat operator +(nfloat l, nfloat r) => new nfloat(l._value + r._value);

        public static nfloat operator -(nfloat l, nfloat r) => new nfloat(l._value - r._value);

        public static nfloat operator *(nfloat l, nfloat r) => new nfloat(l._value * r._value);

        public static nfloat operator /(nfloat l, nfloat r) => new nfloat(l._value / r._value);

        public static bool operator ==(nfloat l, nfloat r) => l._value == r._value;

        public static bool operator !=(nfloat l, nfloat r) => l._value != r._value;

        public static bool operator <(nfloat l, nfloat r) => l._value < r._value;

        public static bool operator >(nfloat l, nfloat r) => l._value > r._value;

        public static bool operator <=(nfloat l, nfloat r) => l._value <= r._value;

        public static bool operator >=(nfloat l, nfloat r) => l._value >= r._value;
        #endregion

        public bool Equals(nfloat other) => _value.Equals(other._value);

        public override bool Equals(object obj) => obj is nfloat other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value.ToString(CultureInfo.CurrentCulture);
    }
}
