/*
 * Converts between fuel volume in litres and weight in kilograms for three fuel types, each using
 * its own constant.
 */
using System;

namespace Garvelin.Components.Common
{
    public static class FuelDensity
    {
        public const float AVGAS100LL_LITRES_PER_KILOGRAM = 0.721f;
        public const float AVTUR_LITRES_PER_KILOGRAM = 0.81f;
        public const float MOGAS_LITRES_PER_KILOGRAM = 0.77f;

        public static Weight GetFuelWeight(Volume volume, FuelType type)
        {
            switch (type)
            {
                case FuelType.Avgas100LL:
                    // The constant multiplies litres to give kilograms: 100 litres of Avgas100LL
                    // gives 100 * 0.721 = 72.1 kg.
                    return new Weight(volume.Litres * AVGAS100LL_LITRES_PER_KILOGRAM, WeightUnit.Kilograms);

                case FuelType.Avtur:
                    return new Weight(volume.Litres * AVTUR_LITRES_PER_KILOGRAM, WeightUnit.Kilograms);

                case FuelType.Mogas:
                    return new Weight(volume.Litres * MOGAS_LITRES_PER_KILOGRAM, WeightUnit.Kilograms);

                // Any other FuelType value throws instead of guessing a density.
                default:
                    throw new NotSupportedException("Unsupported fuel type density: " + type);
            }
        }

        public static Volume GetFuelVolume(Weight weight, FuelType type)
        {
            switch (type)
            {
                case FuelType.Avgas100LL:
                    // Divides by the same constant, so it reverses GetFuelWeight: 72.1 kg of
                    // Avgas100LL gives 100 litres.
                    return new Volume(weight.Kgs / AVGAS100LL_LITRES_PER_KILOGRAM, VolumeUnit.Litres);

                case FuelType.Avtur:
                    return new Volume(weight.Kgs / AVTUR_LITRES_PER_KILOGRAM, VolumeUnit.Litres);

                case FuelType.Mogas:
                    return new Volume(weight.Kgs / MOGAS_LITRES_PER_KILOGRAM, VolumeUnit.Litres);

                default:
                    throw new NotSupportedException("Unsupported fuel type density: " + type);
            }
        }
    }
}
