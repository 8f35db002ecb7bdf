/*
 * Describes one loading station for weight and balance: its arm, the weight assumed by default, an
 * hourly consumption and flags marking the weight as varying or fixed at takeoff.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    [Serializable]
    public class WeightBalanceArm
    {
        private Distance _arm;
        private Weight _defaultWeight;
        private Weight _consumptionPerHour;

        public WeightBalanceArm()
        {
            _arm = new Distance();
            _defaultWeight = new Weight();
            _consumptionPerHour = new Weight();
        }

        public String Description { get; set; }
        public Distance Arm { get { return _arm; } set { _arm = value; } }
        public Weight DefaultWeight { get { return _defaultWeight; } set { _defaultWeight = value; } }
        public Weight ConsumptionPerHour { get { return _consumptionPerHour; } set { _consumptionPerHour = value; } }
        public Boolean IsVaryingWeight { get; set; }
        public Boolean IsFixedDefaultTakeoffWeight { get; set; }

        /// <summary>
        /// Pairs this station's Arm with the weight passed in, not with DefaultWeight, so callers
        /// choose which weight the moment uses.
        /// </summary>
        public Moment GetMoment(Weight weight)
        {
            return new Moment(Arm, weight);
        }

        public override string ToString()
        {
            return string.Format("Description: {0}, Arm: {1}, DefaultWeight: {2}", Description, _arm, _defaultWeight);
        }
    }
}
