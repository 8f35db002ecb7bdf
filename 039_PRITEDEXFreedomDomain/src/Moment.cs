/*
 * Holds a distance and a weight and multiplies them on demand, either in units the caller picks or
 * in SI values for equality and hashing. Two moments are equal when their SI products match, so
 * different pairs with the same product count as the same moment.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public struct Moment
    {
        public static readonly Moment Zero = new Moment(Distance.Zero, Weight.Zero);

        private readonly Distance _distance;
        private readonly Weight _weight;

        public Moment(Distance distance, Weight weight)
        {
            _distance = distance;
            _weight = weight;
        }

        public float GetMoment(DistanceUnit distanceUnit, WeightUnit weightUnit)
        {
            return _distance.GetValue(distanceUnit) * _weight.GetValue(weightUnit);
        }

        public static bool operator ==(Moment a, Moment b)
        {
            // The comparison is exact on the products, so 2 m by 3 kg equals 3 m by 2 kg. The hash
            // code uses the same product, which keeps it consistent with this operator.
            return a._distance.ValueInSi * a._weight.ValueInSi == b._distance.ValueInSi * b._weight.ValueInSi;
        }

        public static bool operator !=(Moment a, Moment b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Moment && (Moment) obj == this;
        }

        public override int GetHashCode()
        {
            return (_distance.ValueInSi * _weight.ValueInSi).GetHashCode();
        }
    }
}
