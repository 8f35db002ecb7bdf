/*
 * Describes a fuel by its type and stores any amount only as a volume. A weight is converted to
 * and from that volume through FuelDensity, using the current fuel type.
 */
using System;

namespace Garvelin.Components.Common
{
    public class Fuel
    {
        #region Fields

        private FuelType _type;

        private bool _priorRequest; // for NOTAMS

        private Volume _volume;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The volume stays unset here, and this is the only constructor that records the
        /// prior-request flag.
        /// </summary>
        public Fuel(FuelType type, bool priorRequest)
        {
            _type = type;
            _priorRequest = priorRequest;
        }

        public Fuel(FuelType type, float value, VolumeUnit unit)
        {
            _type = type;
            _volume = new Volume(value, unit);
        }

        public Fuel(Weight weight, FuelType fuelType)
        {
            _type = fuelType;

            // This goes through the Weight setter, so _type has to be assigned first because the
            // volume conversion depends on it.
            Weight = weight;
        }

        public Fuel(FuelType fuelType, Volume volume)
        {
            _type = fuelType;
            _volume = volume;
        }

        #endregion Constructors

        #region Properties

        public FuelType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool PriorRequest
        {
            get { return _priorRequest; }
        }

        public Volume Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public Weight Weight
        {
            // The weight is recomputed on every read, so changing Type afterwards changes the
            // reported weight while the stored volume stays the same.
            get
            {
                return FuelDensity.GetFuelWeight(_volume, _type);
            }
            set
            {
                _volume = FuelDensity.GetFuelVolume(value, _type);
            }
        }

        #endregion Properties
    }
}
